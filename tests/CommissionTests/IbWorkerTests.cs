using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NxTests;
using StructCRMLib;
using StructNxLib;
using Xunit;

namespace CommissionTests
{
    /// <summary>
    /// The IB workers the program starts (CommissionLib in IB mode, INITIALIZE_IB_COMM called by
    /// NxService): deals in the MT5 stand-in become multi-level commission, statistics, referral
    /// business and a wallet credit of the referrer. Chain 300 &lt;- 301 &lt;- 302, the top-level
    /// trader 303 and the chain 305 &lt;- 306 are seeded in Seeds/ib.sql.
    /// </summary>
    [Collection("service")]
    public class IbWorkerTests
    {
        private static readonly object oLock = new object();
        private static DateTime dtDeal;
        private static readonly List<IBNx_WALT_TRANS> lstEvt = new List<IBNx_WALT_TRANS>();
        private readonly ServiceFixture fx;

        public IbWorkerTests(ServiceFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Once for the class, as a caller of the running program would (the start has handed the
        /// wallet the referrer 300 of tbl_Users with its account): register the MT5 accounts of 302 and 303,
        /// start the history import and give the stand-in the accounts and deals. The trade worker's
        /// cursor starts at the schema's StatTm and moves one hour a second, so the deal is put a few
        /// windows ahead of it; a second deal of each account, 59 days back, is only in the import's range.
        /// </summary>
        private DateTime Trade()
        {
            lock (oLock)
            {
                if (dtDeal != DateTime.MinValue)
                    return dtDeal;
                CommissionLib.CommissionLib oIB = fx.Service.oCommissionIB;
                oIB.Evt_WLT_Trans += (o, e) => { lock (lstEvt) lstEvt.Add(e.oTrans); };
                oIB.ADD_PROFILE_REFER_ACCOUNT(302, 5302);
                oIB.ADD_PROFILE_REFER_ACCOUNT(303, 5303);
                // a plan added while the program runs, re-pointed at sharing plan 302, and 306 moved onto it
                var oPlan = new IBNx_COMISSION_ADD_GET { oCommmission = new IBNx_COMISSION { Commission = "IB-P2", Broker_ShareID = 301, Broker_Share = 8 } };
                oIB.ADD_IBNx_COMMISSION_PLAN(oPlan);
                oPlan.CommissionId = Convert.ToInt32(fx.Scalar("SELECT CommissionId FROM tbl_IBCommission_Plan WHERE CommissionName = 'IB-P2'"));
                oPlan.oCommmission.Broker_ShareID = 302;
                oIB.ADD_IBNx_COMMISSION_PLAN(oPlan);
                oIB.UPDATE_REFERAL_COMM_PLAN(new TRX_IN_PARAM { Reserve1 = "306", Reserve2 = oPlan.CommissionId.ToString() });
                oIB.ADD_PROFILE_REFER_ACCOUNT(306, 5306);

                DateTime dtCursor = Convert.ToDateTime(fx.Scalar("SELECT StatTm FROM tbl_Stat_CalcTm"));
                DateTime dtTrade = dtCursor.AddHours(3).AddMinutes(30);
                Assert.True(dtTrade < DateTime.UtcNow.AddHours(-2), "the trade worker's cursor must lag behind the clock");
                string sOld = DateTime.UtcNow.Date.AddDays(-59).AddHours(12).ToString("yyyy-MM-dd HH:mm:ss");
                File.WriteAllText(Path.Combine(fx.Mt5Dir, "accounts.txt"), "5302 1000 1010\n5303 500 495\n");
                File.WriteAllText(Path.Combine(fx.Mt5Dir, "deals.txt"),
                    "5302 " + dtTrade.ToString("yyyy-MM-dd HH:mm:ss") + " TRADE EURUSD BUY 4000 10\n" +
                    "5303 " + dtTrade.ToString("yyyy-MM-dd HH:mm:ss") + " TRADE GBPUSD SELL 2000 -5\n" +
                    "5306 " + dtTrade.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + " TRADE EURUSD BUY 4000 10\n" +
                    "5302 " + sOld + " TRADE EURUSD SELL 2500 7\n" +
                    "5303 " + sOld + " TRADE EURUSD SELL 2500 7\n");
                oIB.INITIALIZE_USR_STAT();
                dtDeal = dtTrade;
                return dtDeal;
            }
        }

        private object Val(string sSql, params object[] args)
        {
            return fx.Scalar(sSql, args);
        }

        [Fact]
        public void StartUp_ConnectsBothSeededManagersAndRunsTheTradeCursor()
        {
            List<TRX_MANAGER> lstMan = fx.Service.oCommissionIB.GET_CRM_MANAGER();
            Assert.Equal(new[] { 1001, 1002 }, lstMan.Select(x => x.ManagerID).OrderBy(x => x));
            TRX_MANAGER oMan = lstMan.Single(x => x.ManagerID == 1001);
            Assert.Equal(1, oMan.ManagerIndex);
            Assert.Equal("host:443", oMan.Server);
            // the stand-in numbers the managers in the order they connect; the last one's index is kept
            Assert.True(ServiceFixture.WaitFor(() => (int)typeof(CommissionLib.CommissionLib).GetField("ManagerIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fx.Service.oCommissionIB) == 2));

            DateTime dtStat = Convert.ToDateTime(Val("SELECT StatTm FROM tbl_Stat_CalcTm"));
            Stopwatch oWatch = Stopwatch.StartNew();
            Assert.True(ServiceFixture.WaitFor(() => Convert.ToDateTime(Val("SELECT StatTm FROM tbl_Stat_CalcTm")) > dtStat, 10));
            // one trade worker moves the cursor one window a pass and sleeps a second between passes
            Thread.Sleep(5000);
            double dblWindows = (Convert.ToDateTime(Val("SELECT StatTm FROM tbl_Stat_CalcTm")) - dtStat).TotalMinutes / Convert.ToInt32(Val("SELECT Duration_Min FROM tbl_Stat_CalcTm"));
            Assert.True(dblWindows <= oWatch.Elapsed.TotalSeconds + 1, dblWindows + " windows in " + oWatch.Elapsed.TotalSeconds + " s");
        }

        [Fact]
        public void TradeCommission_PaysEachUplineLevelFromTheSharingPlan()
        {
            DateTime dtDay = Trade().AddMinutes(30).Date;
            // the event of the second level is raised after all its rows are written
            Assert.True(ServiceFixture.WaitFor(() => { lock (lstEvt) return lstEvt.Any(e => e.ReferBy == 300); }, 60));

            // 0.4 lot: level 1 (301) at 5 per lot, level 2 (300) at the fractional 2.5 of the plan's second row
            Assert.Equal(2.0, (double)Val("SELECT [Commission] FROM tbl_IB_SubIB_Earn WHERE [Profile] = 302 AND [Referral] = 301 AND [Level] = 1 AND [Timestamp] = @p0 AND [Lot] = 0.4 AND [Status] = 0", dtDay), 6);
            Assert.Equal(1.0, (double)Val("SELECT [Commission] FROM tbl_IB_SubIB_Earn WHERE [Profile] = 302 AND [Referral] = 300 AND [Level] = 2 AND [Timestamp] = @p0", dtDay), 6);
            // two managers are connected, and the deal is still paid once
            Assert.Equal(1, Convert.ToInt32(Val("SELECT count(*) FROM tbl_IB_SubIB_Earn WHERE [Profile] = 302 AND [Referral] = 301 AND [Timestamp] = @p0", dtDay)));
            Assert.Equal(2L, Convert.ToInt64(Val("SELECT count(*) FROM tbl_IB_SubIB_Comm WHERE [Account] = 5302 AND [Profile] = 302")));
            Assert.Equal(2.0, (double)Val("SELECT [Commission] FROM tbl_IB_Earn WHERE [Profile] = 301 AND [FromCount] = 1 AND [Status] = 1"), 6);
            Assert.Equal(1.0, (double)Val("SELECT [Commission] FROM tbl_IB_Earn WHERE [Profile] = 300"), 6);
            Assert.Equal(3.0, (double)Val("SELECT [Commission] FROM tbl_IB_Adm_Daily_Earn WHERE [Timestamp] = @p0 AND [FromCount] = 2", dtDay), 6);
            lock (lstEvt)
            {
                Assert.Contains(lstEvt, e => e.MasterID == 302 && e.ReferBy == 301 && Math.Abs(e.Amt - 2.0) < 1e-9 && e.Remarks == "IB Commission from 301");
                Assert.Contains(lstEvt, e => e.MasterID == 302 && e.ReferBy == 300 && Math.Abs(e.Amt - 1.0) < 1e-9);
                Assert.Single(lstEvt, e => e.MasterID == 302 && e.ReferBy == 301);
                Assert.DoesNotContain(lstEvt, e => e.MasterID == 303);
            }
            Assert.True(Convert.ToDateTime(Val("SELECT StatTm FROM tbl_Stat_CalcTm")) > dtDeal);
        }

        /// <summary>
        /// The plan added and changed in Trade() while the program runs is named in the package mapping,
        /// and 306's 0.4 lot of the next day is paid through its sharing plan 302: 10 per lot to 305.
        /// </summary>
        [Fact]
        public void RunTimePlan_IsNamedInThePackageMappingAndPaysTheReferralMovedOntoIt()
        {
            DateTime dtDay = Trade().AddDays(1).AddMinutes(30).Date;
            CommissionLib.CommissionLib oIB = fx.Service.oCommissionIB;
            var oMap = new IB_PKG_COMM_ADD { PkgID = 306, CommID = Convert.ToInt32(Val("SELECT CommissionId FROM tbl_IBCommission_Plan WHERE CommissionName = 'IB-P2'")) };
            Assert.True(oIB.ADD_ADM_DEF_PKG_COMM(oMap).Result);
            Assert.Equal("IB-P2", oIB.GET_ADM_DEF_PLG_COMM(new TRX_IN_PARAM()).Single(x => x.PkgID == 306).Comm);
            Assert.True(oIB.DEL_ADM_DEF_PKG_COMM(oMap).Result);

            Assert.True(ServiceFixture.WaitFor(() => Convert.ToInt32(Val("SELECT count(*) FROM tbl_IB_Earn WHERE [Profile] = 305")) == 1, 90));
            Assert.Equal(4.0, (double)Val("SELECT [Commission] FROM tbl_IB_Earn WHERE [Profile] = 305"), 6);
            Assert.Equal(4.0, (double)Val("SELECT [Commission] FROM tbl_IB_SubIB_Earn WHERE [Profile] = 306 AND [Referral] = 305 AND [Level] = 1 AND [Timestamp] = @p0", dtDay), 6);
        }

        /// <summary>
        /// The worker stamps its commission at midnight of the deal's day: the client and admin
        /// reports over that day find it (301's 2.0 and 300's 1.0).
        /// </summary>
        [Fact]
        public void TradeCommission_IsInTheReportsOverItsOwnDay()
        {
            string sDay = Trade().AddMinutes(30).Date.ToString("yyyy-MM-dd");
            Assert.True(ServiceFixture.WaitFor(() => { lock (lstEvt) return lstEvt.Any(e => e.ReferBy == 300); }, 60));
            CommissionLib.CommissionLib oIB = fx.Service.oCommissionIB;
            TRX_IB_EARN_ALL oClnt = oIB.GET_CLNT_IB_COMM(new FILTER_INFO { Value = "301", dtFrom = sDay, dtTo = sDay, Initial = 1, MaxCount = 10 });
            Assert.Equal(1, oClnt.Count);
            Assert.Equal(2.0, Assert.Single(oClnt.lstEarn).Comm, 6);
            TRX_IB_EARN_ADM_GET_ALL oAdm = oIB.GET_ADM_IB_COMM(new FILTER_INFO { oType = FILTER_TYPE.NONE, Value = "", dtFrom = sDay, dtTo = sDay, Initial = 1, MaxCount = 10 });
            Assert.Equal(2, oAdm.Count);
            Assert.Equal(new[] { 1.0, 2.0 }, oAdm.lstEarn.Select(x => x.oEarn.Comm).OrderBy(x => x));
            TRX_IB_ADM_PRO_EARN_DAILY_ALL oByProfile = oIB.GET_ADM_IB_PROFILE_COMM_BY_RANGE(new FILTER_INFO { oType = FILTER_TYPE.NONE, dtFrom = sDay, dtTo = sDay + " 23:59:59", Initial = 1, MaxCount = 10 });
            Assert.Equal(2, oByProfile.Count);
            Assert.Equal(2, oByProfile.lstEarn.Count);
        }

        [Fact]
        public void TradeCommission_IsCreditedToTheReferrersWalletByTheProgram()
        {
            Trade();
            Assert.True(ServiceFixture.WaitFor(() => (double)Val("SELECT Balance FROM tbl_User_Account_Lmt WHERE Account = '3000000300'") > 0, 60));
            Assert.Equal(1.0, (double)Val("SELECT Balance FROM tbl_User_Account_Lmt WHERE Account = '3000000300'"), 6);
            Assert.Equal(1.0, Convert.ToDouble(Val("SELECT Amount FROM tbl_UserLedger WHERE LoginId = 300 AND Account = '3000000300'")), 6);
        }

        [Fact]
        public void TradingStatistics_AreWrittenForTheWindowAndByTheHistoryImport()
        {
            DateTime dtDay = Trade().AddMinutes(30).Date;
            Assert.True(ServiceFixture.WaitFor(() => Convert.ToInt32(Val("SELECT count(*) FROM tbl_Stat_Daily_User WHERE [Profile] IN (302, 303) AND [Timestamp] = @p0", dtDay)) == 2, 60));
            Assert.Equal(0.6, (double)Val("SELECT [Lots] FROM tbl_Stat_Daily_Snap WHERE [Timestamp] = @p0", dtDay), 6);
            Assert.Equal(5.0, (double)Val("SELECT [NetPL] FROM tbl_Stat_Daily_Snap WHERE [Timestamp] = @p0 AND [Profit] = 10 AND [Loss] = -5", dtDay), 6);
            Assert.Equal(0.4, (double)Val("SELECT [TradedLot] FROM tbl_Stat_Overall_User WHERE [MasterID] = 302 AND [Account] = 5302"), 6);
            Assert.Equal(1010.0, (double)Val("SELECT [Equity] FROM tbl_Stat_Daily_User WHERE [Profile] = 302 AND [Account] = 5302 AND [Timestamp] = @p0 AND [Balance] = 1000", dtDay), 6);

            // the import walks 61 days per account, one a second
            DateTime dtOld = DateTime.UtcNow.Date.AddDays(-59);
            Assert.True(ServiceFixture.WaitFor(() => Convert.ToInt32(Val("SELECT count(*) FROM tbl_Stat_Daily_User WHERE [Account] = 5302 AND [Timestamp] = @p0", dtOld)) == 1, 150));
            Assert.Equal(0.25, (double)Val("SELECT [TradedLot] FROM tbl_Stat_Daily_User WHERE [Account] = 5302 AND [Timestamp] = @p0 AND [Profit] = 7", dtOld), 6);
        }

        [Fact]
        public void ReferralStatistics_AddTheLotsUpTheChain_AlsoForATraderWithoutReferrer()
        {
            Trade();
            Assert.True(ServiceFixture.WaitFor(() => (double)Val("SELECT SelfLots FROM tbl_IBReferal WHERE MasterId = 302") > 0
                && (double)Val("SELECT SelfLots FROM tbl_IBReferal WHERE MasterId = 303") > 0, 150));
            Assert.Equal(0.4, (double)Val("SELECT SelfLots FROM tbl_IBReferal WHERE MasterId = 302"), 6);
            Assert.Equal(0.4, (double)Val("SELECT Directlot FROM tbl_IBReferal WHERE MasterId = 301"), 6);
            Assert.Equal(0.4, (double)Val("SELECT TotalLots FROM tbl_IBReferal WHERE MasterId = 301"), 6);
            Assert.Equal(0.4, (double)Val("SELECT TotalLots FROM tbl_IBReferal WHERE MasterId = 300 AND Directlot = 0"), 6);
            Assert.Equal(0.2, (double)Val("SELECT SelfLots FROM tbl_IBReferal WHERE MasterId = 303"), 6);
        }

        /// <summary>
        /// The affiliate sharing engine (in affiliate mode), fed by the backfill of balance snapshots:
        /// 344 and 348 earn 400 cash-back each (250000 in tier 100001 at 0.16%), 10% of it is shared through a one-level plan although
        /// their chains (-> 347 -> 346) are two levels deep.
        /// </summary>
        [Fact]
        public void SharingEngine_PaysTheLevelsOfTheDeepestTierWhenTheChainIsDeeperThanThePlan()
        {
            DateTime dtSnap = new DateTime(2026, 1, 5);
            foreach (string sAccount in new[] { "IB344", "IB348" })
                fx.Exec("INSERT INTO tbl_WLT_User_Bal_Snap_T ([Timestamp], Account, Balance, Min_Bal, Max_Bal) VALUES (@p0, @p1, 250000, 250000, 250000)", dtSnap, sAccount);
            fx.Service.oCommissionAFL.BACKFILL_CALC_CB_LVL();

            string sPaid = "SELECT count(*) FROM tbl_AFL_Lvl_Prm_Src_Lvl_Comm WHERE Profile = 347 AND [From] IN (344, 348) AND [Level] = 1 AND Commission = 2 AND [Timestamp] = @p0";
            Assert.True(ServiceFixture.WaitFor(() => Convert.ToInt32(Val(sPaid, dtSnap)) == 2, 90));
            Assert.Equal(0, Convert.ToInt32(Val("SELECT count(*) FROM tbl_AFL_Lvl_Prm_Src_Lvl_Comm WHERE Profile = 346")));
            // both level payments of the same time add up in the admin's daily level income
            Assert.True(ServiceFixture.WaitFor(() => Convert.ToDouble(Val("SELECT [Value] FROM tbl_AFL_Adm_Lvl_Daily WHERE [Timestamp] = @p0", dtSnap) ?? 0.0) == 80, 20));
            Assert.Equal(4.0, (double)Val("SELECT [Commission] FROM tbl_AFL_Adm_Lvl_Daily WHERE [Timestamp] = @p0", dtSnap), 6);
        }
    }
}
