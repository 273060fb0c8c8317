/*
 * Tests the IB commission library of the shared service fixture against its database: manual
 * commission entry, the client and admin report queries, and the affiliate level recorders. Each
 * test calls library methods and then reads the resulting rows with raw SQL through fx.Scalar. The
 * expected numbers therefore rest on the seeded rows and on what other tests in the "service"
 * collection have already written. The June helper builds the June 2024 filter that most report
 * calls share.
 */
using System;
using System.Linq;
using NxTests;
using StructCRMLib;
using StructNxLib;
using Xunit;

namespace CommissionTests
{
    /// <summary>
    /// Manual IB commission entry (310, 311), the IB reports over the June 2024 commission of IB 340
    /// from client 341 seeded in Seeds/ib.sql, and the running totals of the level recorders.
    /// </summary>
    [Collection("service")]
    public class IbReportTests
    {
        /// <summary>
        /// Shared through the "service" collection, so the database and running service outlive a
        /// single test; Scalar runs a query and returns its first value.
        /// </summary>
        private readonly ServiceFixture fx;
        /// <summary>
        /// The IB-mode instance; the affiliate recorders use the separate oCommissionAFL instance.
        /// </summary>
        private readonly CommissionLib.CommissionLib oIB;

        public IbReportTests(ServiceFixture fixture)
        {
            fx = fixture;
            oIB = fixture.Service.oCommissionIB;
        }

        private static FILTER_INFO June(string Value, string Reserve1 = "")
        {
            // Dates are whole-day strings; Initial 1 and MaxCount 10 ask for the first page of up
            // to ten rows; Reserve1 narrows the account report to one client.
            return new FILTER_INFO { oType = FILTER_TYPE.NONE, Value = Value, Reserve1 = Reserve1, dtFrom = "2024-06-01", dtTo = "2024-06-30", Initial = 1, MaxCount = 10 };
        }

        [Fact]
        public void ManualEntry_AddsCommissionAndSumsTheDailySubIbRow()
        {
            Ret_BOOL oRet = oIB.ADD_IB_COMM(new TRX_IB_EARN_ADD { Profile = 310, oEarn = new TRX_IB_EARN { Comm = 12.5, From = 3, Status = STATUS.PENDING } });
            // The message is compared exactly, so any change to the library's text fails this
            // check.
            Assert.Equal("IB Commion Added successfully", oRet.MSG_USER);
            // PENDING is looked up as [Status] = 1, and the timestamp must lie within five minutes
            // of UtcNow, so the entry is expected in UTC.
            DateTime dtAdded = Convert.ToDateTime(fx.Scalar("SELECT [Timestamp] FROM tbl_IB_Earn WHERE [Profile] = 310 AND [Commission] = 12.5 AND [FromCount] = 3 AND [Status] = 1"));
            Assert.True(Math.Abs((dtAdded - DateTime.UtcNow).TotalMinutes) < 5);

            oRet = oIB.ADD_IB_SUBIB_COMM(new TRX_IB_SUBIB_EARN_ADD { EarnID = 78, Profile = 311, Referal = 310, Comm = 1.5, Level = 1, Lot = 0.3, Status = 1 });
            Assert.Equal("Sub IB Commion Added successfully", oRet.MSG_USER);
            Assert.Equal(1.5, (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_SubIB_Earn WHERE [EarNID] = 78 AND [Profile] = 311"));

            // The overall admin row may be missing or already hold other tests' totals, so its
            // commission and count are read first and only the growth is checked; with no row both
            // start at 0.
            double dOvl = Convert.ToDouble(fx.Scalar("SELECT count(*) FROM tbl_IB_Adm_Earn_Ovl")) > 0 ? (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_Adm_Earn_Ovl") : 0;
            int nOvl = dOvl > 0 ? Convert.ToInt32(fx.Scalar("SELECT [FromCount] FROM tbl_IB_Adm_Earn_Ovl")) : 0;
            // dtScan keeps its time of day, while the daily sub-IB row is keyed by dtDay, the
            // midnight of that day.
            var oEarn = new IB_REFERAL_COMM_INFO { Account = 5311, Profile = 311, ReferBy = 310, Lvl = 1, Comm = 1.5, Lot = 0.3, dtScan = new DateTime(2024, 5, 1, 14, 37, 0) };
            // Two identical calls: the daily row merges them into one row, 1.5 + 1.5 = 3.0
            // commission and 0.3 + 0.3 = 0.6 lot, while tbl_IB_SubIB_Comm gets one row per call.
            oIB.ADD_IB_SUBIB_EARN(oEarn, null);
            oIB.ADD_IB_SUBIB_EARN(oEarn, null);
            DateTime dtDay = new DateTime(2024, 5, 1);
            Assert.Equal(1, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_IB_SubIB_Earn WHERE [Profile] = 311 AND [Referral] = 310 AND [Timestamp] = @p0", dtDay)));
            Assert.Equal(3.0, (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_SubIB_Earn WHERE [Profile] = 311 AND [Timestamp] = @p0", dtDay), 6);
            Assert.Equal(0.6, (double)fx.Scalar("SELECT [Lot] FROM tbl_IB_SubIB_Earn WHERE [Profile] = 311 AND [Timestamp] = @p0", dtDay), 6);
            Assert.Equal(2, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_IB_SubIB_Comm WHERE [Account] = 5311 AND [Timestamp] = @p0", oEarn.dtScan)));
            // 15.5 is the 12.5 entered above plus the 3.0 credited to referrer 310 by the two
            // sub-IB earnings.
            Assert.Equal(15.5, (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_Earn WHERE [Profile] = 310"), 6);
            // FromCount 2 counts both calls in the admin's row for the day.
            Assert.Equal(3.0, (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_Adm_Daily_Earn WHERE [Timestamp] = @p0 AND [FromCount] = 2", dtDay), 6);
            Assert.Equal(dOvl + 3.0, (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_Adm_Earn_Ovl"), 6);
            Assert.Equal(nOvl + 2, Convert.ToInt32(fx.Scalar("SELECT [FromCount] FROM tbl_IB_Adm_Earn_Ovl")));

            // a day's row without lots is still the day's row: a second commission adds to it
            oEarn = new IB_REFERAL_COMM_INFO { Account = 5311, Profile = 311, ReferBy = 310, Lvl = 2, Comm = 1, Lot = 0, dtScan = new DateTime(2024, 5, 2, 9, 0, 0) };
            // Level 2 with zero lot: the second call still adds to the same row, 1 + 1 = 2.0.
            oIB.ADD_IB_SUBIB_EARN(oEarn, null);
            oIB.ADD_IB_SUBIB_EARN(oEarn, null);
            Assert.Equal(2.0, (double)fx.Scalar("SELECT [Commission] FROM tbl_IB_SubIB_Earn WHERE [Profile] = 311 AND [Level] = 2 AND [Timestamp] = @p0", new DateTime(2024, 5, 2)), 6);
        }

        [Fact]
        public void ClientReports_ListTheIbsCommissionByClientAccountAndEntry()
        {
            // Value "340" selects the IB whose client commission is listed.
            TRX_IB_EARN_ALL_v2 oByRefer = oIB.GET_CLIENT_IB_COMM(June("340"));
            Assert.Equal(9.75, oByRefer.Commission);
            // the IB's own totals (its referral row), not its client's
            Assert.Equal(new[] { 50.5, 1.25, 1 }, new[] { oByRefer.T_Business, oByRefer.T_Lots, oByRefer.T_Referred });
            // A single client row, for client 341.
            Assert.Equal(1, oByRefer.Count);
            TRX_IB_EARN_BY_REFER oRow = Assert.Single(oByRefer.lstEarn);
            Assert.Equal(341L, oRow.Profile);
            Assert.Equal("Rita", oRow.Name);
            Assert.Equal(1.5, oRow.Lot);
            Assert.Equal("2024-06-10", oRow.Tm.Tm_Str);

            // Reserve1 "341" limits the accounts to that client of IB 340.
            TRX_IB_BY_REFER_ACCOUNT oAcc = Assert.Single(oIB.GET_CLIENT_ACCOUNT_BY_IB_COMM(June("340", "341")).lstAccount);
            Assert.Equal(5341L, oAcc.Account);
            Assert.Equal(1, oAcc.Lvl);
            Assert.Equal("2024-06-10 12:00:00", oAcc.Tm.Tm_Str);

            // the IB's own commission entries, newest first
            TRX_IB_EARN_ALL oOwn = oIB.GET_CLNT_IB_COMM(June("340"));
            Assert.Equal(2, oOwn.Count);
            // 2.25 + 7.5 = 9.75, the same total the by-client report gives above.
            Assert.Equal(new[] { 2.25, 7.5 }, oOwn.lstEarn.Select(x => x.Comm));
            Assert.Equal("2024-06-30 10:00:00", oOwn.lstEarn[0].Tm.Tm_Str);
            Assert.Equal(STATUS.PENDING, oOwn.lstEarn[0].Status);
            Assert.True(oOwn.lstEarn[0].CommID > 0);

            // Selects the seeded commission entry 77; its sub-IB rows name referral 341.
            TRX_IB_SUBIB_EARN_ALL oSub = oIB.GET_CNLT_IB_SUBIB_COMM(new IBNx_SUBID_FILTER_INFO { CommID = 77 });
            Assert.Equal(77, oSub.CommID);
            Assert.Equal(341, Assert.Single(oSub.lstEarn_SubIB).Referal.UserID);
        }

        /// <summary>Commission is stamped at midnight: a range includes its first and its last day.</summary>
        [Fact]
        public void DayRanges_IncludeTheCommissionOfTheirFirstAndLastDay()
        {
            FILTER_INFO oDay = June("340");
            // With dtFrom equal to dtTo, only the 7.5 of June 10 matches, not the 2.25 entry.
            oDay.dtFrom = oDay.dtTo = "2024-06-10";
            TRX_IB_EARN_ALL_v2 oByRefer = oIB.GET_CLIENT_IB_COMM(oDay);
            Assert.Equal(1, oByRefer.Count);
            Assert.Equal(7.5, Assert.Single(oByRefer.lstEarn).Comm);

            oDay = June("340", "341");
            // A one-day range outside June still finds the account row of that day, worth 1.0.
            oDay.dtFrom = oDay.dtTo = "2024-07-01";
            Assert.Equal(1.0, Assert.Single(oIB.GET_CLIENT_ACCOUNT_BY_IB_COMM(oDay).lstAccount).Comm);

            // A two-day range returns both amounts, in the same order as the month's daily report
            // below.
            TRX_IB_ADM_EARN_ALL oDaily = oIB.GET_ADM_IB_COMM_BY_RANGE(new FILTER_INFO { dtFrom = "2024-06-10", dtTo = "2024-06-11", Initial = 1, MaxCount = 10 });
            Assert.Equal(2, oDaily.Count);
            Assert.Equal(new[] { 2.25, 7.5 }, oDaily.lstEarn.Select(x => x.Comm));
        }

        [Fact]
        public void AdminReports_CoverEveryDayOfTheRange()
        {
            // An empty Value applies no profile filter, so every IB's entry is listed; both rows
            // belong to the same user.
            TRX_IB_EARN_ADM_GET_ALL oAdm = oIB.GET_ADM_IB_COMM(June(""));
            Assert.Equal(2, oAdm.Count);
            Assert.Equal(new[] { 2.25, 7.5 }, oAdm.lstEarn.Select(x => x.oEarn.Comm));
            Assert.All(oAdm.lstEarn, x => Assert.Equal("rex@ib.test", x.UserInfo.Email));

            // dtTo carries 23:59:59 so the last day's rows fall inside; the two profile rows count
            // 1 and 2 entries.
            TRX_IB_ADM_PRO_EARN_DAILY_ALL oByProfile = oIB.GET_ADM_IB_PROFILE_COMM_BY_RANGE(new FILTER_INFO { dtFrom = "2024-06-01", dtTo = "2024-06-30 23:59:59", Initial = 1, MaxCount = 10 });
            Assert.Equal(2, oByProfile.Count);
            Assert.Equal(new[] { 1, 2 }, oByProfile.lstEarn.Select(x => x.Count));

            TRX_IB_ADM_EARN_ALL oDaily = oIB.GET_ADM_IB_COMM_BY_RANGE(new FILTER_INFO { dtFrom = "2024-06-01", dtTo = "2024-06-30", Initial = 1, MaxCount = 10 });
            Assert.Equal(2, oDaily.Count);
            Assert.Equal(9.75, oDaily.Total, 6);
            Assert.Equal("2024-06-11 00:00:00", oDaily.lstEarn[0].Tm.Tm_Str);
            // OvlAll is compared with the live overall row, which other tests change; a missing
            // row counts as 0.0.
            Assert.Equal(Convert.ToDouble(fx.Scalar("SELECT [Commission] FROM tbl_IB_Adm_Earn_Ovl") ?? 0.0), oDaily.OvlAll, 6);
        }

        [Fact]
        public void LevelRecorders_KeepFractionsInTheirRunningTotals()
        {
            CommissionLib.CommissionLib oAFL = fx.Service.oCommissionAFL;
            var oTm = new TIMESTAMP_INFO { Tm_Str = "2024-07-13 10:00:00" };
            DateTime dtTm = new DateTime(2024, 7, 13, 10, 0, 0);
            // Two identical calls per recorder: each row for the timestamp sums them, 2.5 + 2.5 =
            // 5.0.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(oAFL.ADD_AFL_SRC_COMM(new AFL_REFR_PRM_SRC_COMM { Profile = 345, Source = 1, Comm = 2.5, Value = 50, oTm = oTm }).Result);
                oAFL.ADD_AFL_LVL_SRC_COMM(new AFL_REFR_PRM_LVL_SRC_COMM { Profile = 345, Source = 1, Level = 1, Comm = 2.5, Value = 50, oTm = oTm });
            }
            Assert.Equal(5.0, (double)fx.Scalar("SELECT [Commission] FROM tbl_AFL_Lvl_Prm_Src_Comm WHERE [Profile] = 345 AND [Timestamp] = @p0", dtTm), 6);
            Assert.Equal(5.0, (double)fx.Scalar("SELECT [Commission] FROM tbl_AFL_Lvl_Prm_Src_Lvl_Comm WHERE [Profile] = 345 AND [Timestamp] = @p0", dtTm), 6);

            // each earning also goes to the admin's daily row and overall row; whole amounts that the
            // affiliate workers may add to the overall row meanwhile leave its fraction as it is
            double dCash = (double)fx.Scalar("SELECT [DailyCash] FROM tbl_AFL_Adm_Ovl_Com");
            // 12.37 twice gives 24.74 in the admin's daily row.
            for (int i = 0; i < 2; i++)
                Assert.True(oAFL.ADD_AFL_EARN(new AFL_USER_EARN { Profile = 345, Comm = 12.37, Comment = "ib", oSource = AFL_COMMISSION_SOURCE.CASHBACK, oTm = oTm }).Result);
            // The admin daily row is stamped at the last second of the day, 2024-07-13 23:59:59.
            Assert.Equal(24.74, (double)fx.Scalar("SELECT [Commission] FROM tbl_AFL_Adm_Earn_Daily WHERE [Timestamp] = @p0", dtTm.Date.AddDays(1).AddSeconds(-1)), 6);
            // Taking the change modulo 1 keeps only its fraction, so a change of 24.74 or 30.74
            // both give 0.74.
            Assert.Equal(0.74, ((double)fx.Scalar("SELECT [DailyCash] FROM tbl_AFL_Adm_Ovl_Com") - dCash) % 1, 6);
        }
    }
}
