/*
 * Turns trading-server deal history into commission and statistics records, and keeps running
 * totals for a referral tree in SQL Server tables, all through the shared connection oConnection.
 * PROCESS_TRADE_TRANS and PROCESS_REFERRAL_STAT are endless loops, and each takes oDBLock for a
 * pass. The first walks fixed time windows from the dtCalc cursor, reads each mapped account's
 * deals through oMT5Manager and pushes results onto quIB_Raw and quUser_Stat. The second drains
 * quReferObj and adds business, lots and referral counts up a referral chain.
 * ADD_PROFILE_REFER_ACCOUNT fills the account-to-profile table that the trade loop copies on each
 * pass. ADD_IB_SUBIB_EARN and ADD_IB_SUBID_BUSINESS add one commission or one amount into per-day,
 * per-profile and overall totals, while GET_CRM_MANAGER and GET_IB_PROFILE_INFO load manager
 * logins and profile settings as lists.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Net.Mail;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using MailerNxLib;
using MT5ManagerAPI;
using LoggerNxLib;
using StructNxLib;
using StructCRMLib;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        /// <summary>
        /// Adds Dept and Lot to the stored totals of the profiles in lstRefer, leaving index 0
        /// alone. The entry at index 1 gets both SelfBusiness/SelfLots and TotalBusiness/TotalLots
        /// raised, and every later entry gets only TotalBusiness/TotalLots. Example: lstRefer [A,
        /// B, C], Dept 100, Lot 0.5: B's Self and Total columns and C's Total columns each grow by
        /// 100 and 0.5, and A is untouched. A list with fewer than two entries changes nothing.
        /// </summary>
        public void ADD_IB_SUBID_BUSINESS(long Profile1, List<long> lstRefer, double Dept, double Lot)
        {
            try
            {
                for (int i = 1; i < lstRefer.Count; i++)
                {
                    long ReferBy = lstRefer[i];

                    // Only the first entry after index 0 has its Self columns raised; it then
                    // falls through to the Total update below like every other entry.
                    if (i == 1)
                    {
                        bool bFound = false;
                        double TotalBusi = 0;
                        double TotalLot = 0;

                        // The nolock hint reads without waiting on other sessions' locks, so the
                        // value read can include changes that are not yet committed.
                        string strSQLQ = "Select SelfBusiness, SelfLots from tbl_IBReferal with (nolock) where MasterId = @ReferBy ";
                        using (SqlCommand oSqlCmdQ = new SqlCommand(strSQLQ, this.oConnection))
                        {
                            oSqlCmdQ.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;

                            using (SqlDataReader oSqlResultQ = oSqlCmdQ.ExecuteReader())
                            {
                                if (oSqlResultQ.Read())
                                {
                                    // Only column 0 is checked for NULL. A missing row, or a row
                                    // with NULL SelfBusiness, leaves bFound false, so nothing is
                                    // written for that profile.
                                    if (!oSqlResultQ.IsDBNull(0))
                                    {
                                        TotalBusi = Convert.ToDouble(oSqlResultQ.GetValue(0));
                                        TotalLot = Convert.ToDouble(oSqlResultQ.GetValue(1));
                                        bFound = true;
                                    }
                                }
                            }
                        }

                        // No row is created for a profile that is not in tbl_IBReferal; the
                        // amounts are added only to rows that already exist.
                        if (bFound == true)
                        {
                            // The sum is done in C# and written back whole. Example: stored
                            // SelfBusiness 250 and Dept 100 write 350.
                            TotalBusi = TotalBusi + Dept;
                            TotalLot = TotalLot + Lot;
                            string strMAX = "";

                            strMAX = "Update tbl_IBReferal set SelfBusiness = @SelfBusiness, SelfLots = @SelfLots  where MasterID = @ReferBy";

                            using (SqlCommand oSqlCmdLP = new SqlCommand(strMAX, oConnection))
                            {
                                oSqlCmdLP.Parameters.Add("@SelfBusiness", SqlDbType.Float).Value = TotalBusi;
                                oSqlCmdLP.Parameters.Add("@SelfLots", SqlDbType.Float).Value = TotalLot;
                                oSqlCmdLP.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;
                                oSqlCmdLP.ExecuteNonQuery();
                            }
                        }
                    }

                    bool bFoundx = false;
                    double TotalBusix = 0;
                    double TotalLotx = 0;

                    // Read with its own query even for index 1, because these are other columns of
                    // the same row that the Self update did not touch.
                    string strSQLQx = "Select TotalBusiness, TotalLots from tbl_IBReferal with (nolock) where MasterID = @ReferBy ";
                    using (SqlCommand oSqlCmdQx = new SqlCommand(strSQLQx, this.oConnection))
                    {
                        oSqlCmdQx.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;

                        using (SqlDataReader oSqlResultQx = oSqlCmdQx.ExecuteReader())
                        {
                            if (oSqlResultQx.Read())
                            {
                                if (!oSqlResultQx.IsDBNull(0))
                                {
                                    TotalBusix = Convert.ToDouble(oSqlResultQx.GetValue(0));
                                    TotalLotx = Convert.ToDouble(oSqlResultQx.GetValue(1));
                                    bFoundx = true;
                                }
                            }
                        }
                    }

                    if (bFoundx == true)
                    {
                        TotalBusix = TotalBusix + Dept;
                        TotalLotx = TotalLotx + Lot;

                        string strMAX = "";
                        strMAX = "Update tbl_IBReferal set TotalBusiness = @TotalBusiness, TotalLots = @TotalLots  where MasterId = @ReferBy ";

                        using (SqlCommand oSqlCmdLP = new SqlCommand(strMAX, oConnection))
                        {
                            oSqlCmdLP.Parameters.Add("@TotalBusiness", SqlDbType.Float).Value = TotalBusix;
                            oSqlCmdLP.Parameters.Add("@TotalLots", SqlDbType.Float).Value = TotalLotx;
                            oSqlCmdLP.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;
                            oSqlCmdLP.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception oErr)
            {
                // A failure stops the walk at the current entry. Entries already updated keep
                // their new totals, since nothing here rolls back, and the exception does not
                // reach the caller.
                oLogMsg.logMsg("ADD_IB_SUBID_BUSINESS: " + oErr.Message.ToString(), LogItemSeverity.S_ERROR);
            }
        }

        /// <summary>
        /// Books one commission, oReferObj.Comm, earned by oReferObj.ReferBy from oReferObj.Profile
        /// at level Lvl. It writes five places in order: the per-day row in tbl_IB_SubIB_Earn, a
        /// detail row in tbl_IB_SubIB_Comm, ReferBy's running total in tbl_IB_Earn, the per-day
        /// admin row in tbl_IB_Adm_Daily_Earn and the overall row in tbl_IB_Adm_Earn_Ovl. Each step
        /// reads the stored value, adds in C# and writes back. A failure midway therefore leaves
        /// the earlier tables updated and the later ones unchanged.
        /// </summary>
        public void ADD_IB_SUBIB_EARN(IB_REFERAL_COMM_INFO oReferObj, List<long> lstRefer)
        {
            try
            {
                // A commission of zero or less writes nothing and is only logged at info level.
                if (oReferObj.Comm > 0)
                {
                    // Cuts dtScan to midnight so that all commissions of one calendar day share
                    // one key; a scan at 14:35:10 becomes 00:00:00 of the same day.
                    DateTime dtMin = new DateTime(oReferObj.dtScan.Year, oReferObj.dtScan.Month, oReferObj.dtScan.Day, 0, 0, 0);

                    double ExistCommx = 0;
                    double ExistVlot = 0;
                    int Exist = 0;
                    // The key is Profile, Referral, day and Level.
                    string strSQLEarnx = "Select [Commission], [Lot]  from tbl_IB_SubIB_Earn with (nolock) where [Profile] = @Profile and [Referral] = @Referral and [Timestamp] = @Timestamp and [Level] = @Level ";
                    using (SqlCommand oSqlCmdEarnx = new SqlCommand(strSQLEarnx, this.oConnection))
                    {
                        oSqlCmdEarnx.Parameters.Add("@Account", SqlDbType.BigInt).Value = oReferObj.Account;
                        oSqlCmdEarnx.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.Profile;
                        oSqlCmdEarnx.Parameters.Add("@Referral", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                        oSqlCmdEarnx.Parameters.Add("@Level", SqlDbType.Int).Value = oReferObj.Lvl;
                        oSqlCmdEarnx.Parameters.Add("@Timestamp", SqlDbType.DateTime).Value = dtMin;
                        using (SqlDataReader oSqlResult = oSqlCmdEarnx.ExecuteReader())
                        {
                            if (oSqlResult.Read())
                            {
                                if (!oSqlResult.IsDBNull(0))
                                    ExistCommx = Convert.ToDouble(oSqlResult[0]);

                                if (!oSqlResult.IsDBNull(1))
                                    ExistVlot = Convert.ToDouble(oSqlResult[1]);
                                // Set for any row read, even one whose Commission or Lot is NULL;
                                // such a value counts as 0 and the update path is taken.
                                Exist = 1;
                            }
                        }
                    }

                    // An existing row for the day is updated, whatever its Lot, so a commission
                    // without lots adds to it too.
                    if (Exist > 0)
                    {
                        // Example: a stored commission of 4.0 and lot of 0.2, plus Comm 1.5 and
                        // Lot 0.1, write back 5.5 and about 0.3.
                        ExistCommx += oReferObj.Comm;
                        ExistVlot += oReferObj.Lot;
                        // Level is part of the key, so each level keeps its own day row for the
                        // same profile pair.
                        string strSQL = "Update tbl_IB_SubIB_Earn set [Commission] = @Comm, [Lot] = @Lot where [Profile] = @Profile and [Referral] = @Referral and [Timestamp] = @Timestamp ";
                        strSQL += " and [Level] = @Level ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.Profile;
                            oSqlCmd.Parameters.Add("@Referral", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                            oSqlCmd.Parameters.Add("@Timestamp", SqlDbType.DateTime).Value = dtMin;
                            oSqlCmd.Parameters.Add("@Comm", SqlDbType.Float).Value = ExistCommx;
                            oSqlCmd.Parameters.Add("@Lot", SqlDbType.Float).Value = ExistVlot;
                            oSqlCmd.Parameters.Add("@Level", SqlDbType.Int).Value = oReferObj.Lvl;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // New day rows start with Status 0.
                        int Cntx = 0;
                        ExistCommx = oReferObj.Comm;
                        ExistVlot = oReferObj.Lot;
                        string strSQL = "Insert into tbl_IB_SubIB_Earn ([Profile], [Referral], [Commission], [Timestamp], [Level], [Lot], [Status] ) values (@Profile, @Referral, @Comm, @Timestamp, @Lvl, @Lot, @Status )";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.Profile;
                            oSqlCmd.Parameters.Add("@Referral", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                            oSqlCmd.Parameters.Add("@Lvl", SqlDbType.Int).Value = oReferObj.Lvl;
                            oSqlCmd.Parameters.Add("@Comm", SqlDbType.Float).Value = ExistCommx;
                            oSqlCmd.Parameters.Add("@Timestamp", SqlDbType.DateTime).Value = dtMin;
                            oSqlCmd.Parameters.Add("@Lot", SqlDbType.Float).Value = ExistVlot;
                            oSqlCmd.Parameters.Add("@Status",  SqlDbType.Int).Value = Cntx;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }

                    // This detail row is inserted on every call with a positive commission. Unlike
                    // the day row, it keeps the full dtScan time and the Account.
                    string strSQLCOMM = "Insert into tbl_IB_SubIB_Comm ([Account], [Profile], [Referral], [Commission], [Timestamp], [Level], [Lot] ) values (@Account, @Profile, @Referral, @Commission, @Timestamp, @Level,  @Lot)";
                    using (SqlCommand oSqlCmdCOMM = new SqlCommand(strSQLCOMM, oConnection))
                    {
                        oSqlCmdCOMM.Parameters.Add("@Account", SqlDbType.BigInt).Value = oReferObj.Account;
                        oSqlCmdCOMM.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.Profile;
                        oSqlCmdCOMM.Parameters.Add("@Referral", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                        oSqlCmdCOMM.Parameters.Add("@Commission", SqlDbType.Float).Value = oReferObj.Comm;
                        oSqlCmdCOMM.Parameters.Add("@Timestamp", SqlDbType.DateTime).Value = oReferObj.dtScan;
                        oSqlCmdCOMM.Parameters.Add("@Level", SqlDbType.Int).Value = oReferObj.Lvl;
                        oSqlCmdCOMM.Parameters.Add("@Lot", SqlDbType.Float).Value = oReferObj.Lot;
                        oSqlCmdCOMM.ExecuteNonQuery();
                    }

                    double ExistComm = 0;
                    // tbl_IB_Earn is keyed only by Profile, and the receiving profile ReferBy is
                    // used as that key here, not oReferObj.Profile.
                    string strSQLEarn = "Select [Commission] from tbl_IB_Earn with (nolock) where [Profile] = @Profile ";
                    using (SqlCommand oSqlCmdEarn = new SqlCommand(strSQLEarn, this.oConnection))
                    {
                        oSqlCmdEarn.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                        using (SqlDataReader oSqlResult = oSqlCmdEarn.ExecuteReader())
                        {
                            if (oSqlResult.Read())
                            {
                                if (!oSqlResult.IsDBNull(0))
                                    ExistComm = Convert.ToDouble(oSqlResult.GetValue(0));
                            }
                        }
                    }

                    // A missing row and a row whose stored Commission is zero or less both take
                    // the insert path, because ExistComm stays 0 or below in both cases. The
                    // insert sets FromCount and Status to 1 and Timestamp to the day's midnight.
                    // The update path changes only Commission, so Timestamp keeps the first
                    // booking day.
                    if (ExistComm <= 0)
                    {
                        int FromCount = 1;
                        string strSQL = " Insert into tbl_IB_Earn ([Profile], [Commission], [Timestamp], [FromCount], [Status]) values (@Profile, @Commission, @Timestamp, @FromCount, @Status) ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                            oSqlCmd.Parameters.Add("@Commission", SqlDbType.Float).Value = oReferObj.Comm;
                            oSqlCmd.Parameters.Add("@Timestamp", SqlDbType.DateTime).Value = dtMin;
                            oSqlCmd.Parameters.Add("@FromCount", SqlDbType.Int).Value = FromCount;
                            oSqlCmd.Parameters.Add("@Status", SqlDbType.Int).Value = FromCount;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // Example: a stored 40.0 plus Comm 2.5 writes 42.5.
                        ExistComm += oReferObj.Comm;
                        string strSQL = "Update tbl_IB_Earn set [Commission] = @Commission where [Profile] = @Profile ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@Profile", SqlDbType.BigInt).Value = oReferObj.ReferBy;
                            oSqlCmd.Parameters.Add("@Commission", SqlDbType.Float).Value = ExistComm;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }

                    double ExistCommds = 0;
                    // Defaults to 1, so the first insert of a day records a count of 1.
                    int Cntx1 = 1;
                    // There is one admin row per day, found by its midnight timestamp; FromCount
                    // counts the commissions booked on that day.
                    string strSQLDaily = "Select [Commission], [FromCount] from tbl_IB_Adm_Daily_Earn with (nolock) where [Timestamp] = @dtTm ";
                    using (SqlCommand oSqlCmdDaily = new SqlCommand(strSQLDaily, this.oConnection))
                    {
                        oSqlCmdDaily.Parameters.Add("@dtTm", SqlDbType.DateTime).Value = dtMin;
                        using (SqlDataReader oSqlResult = oSqlCmdDaily.ExecuteReader())
                        {
                            if (oSqlResult.Read())
                            {
                                if (!oSqlResult.IsDBNull(0))
                                    ExistCommds = Convert.ToDouble(oSqlResult.GetValue(0));
                                if (!oSqlResult.IsDBNull(1))
                                    Cntx1 = Convert.ToInt32(oSqlResult.GetValue(1));
                            }
                        }
                    }

                    // On this path Cntx1 is 1 when no row exists, or the stored FromCount when a
                    // row exists with Commission of zero or less.
                    if (ExistCommds <= 0)
                    {
                        string strSQL = "Insert into tbl_IB_Adm_Daily_Earn ([Commission], [Timestamp], [FromCount]) values (@Comm, @dtTm, @Count) ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@dtTm", SqlDbType.DateTime).Value = dtMin;
                            oSqlCmd.Parameters.Add("@Comm", SqlDbType.Float).Value = oReferObj.Comm;
                            oSqlCmd.Parameters.Add("@Count", SqlDbType.Int).Value = Cntx1;

                            oSqlCmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // Example: a stored 12.5 with FromCount 3, plus Comm 2.5, is written as
                        // 15.0 with FromCount 4.
                        ExistCommds += oReferObj.Comm;
                        Cntx1++;
                        string strSQL = "Update tbl_IB_Adm_Daily_Earn set [Commission] = @Comm, [FromCount] = @Count where [Timestamp] = @dtTm ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@dtTm", SqlDbType.DateTime).Value = dtMin;
                            oSqlCmd.Parameters.Add("@Comm", SqlDbType.Float).Value = ExistCommds;
                            oSqlCmd.Parameters.Add("@Count", SqlDbType.Int).Value = Cntx1;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }

                    double ExistCommt = 0;
                    int Cntt1 = 1;
                    // There is no filter, so the first row the reader returns is used. The update
                    // below also has no WHERE and writes the same totals to every row of the
                    // table.
                    string strSQLt = "Select [Commission], [FromCount] from tbl_IB_Adm_Earn_Ovl with (nolock) ";
                    using (SqlCommand oSqlCmdEarnt = new SqlCommand(strSQLt, this.oConnection))
                    {
                        using (SqlDataReader oSqlResult = oSqlCmdEarnt.ExecuteReader())
                        {
                            if (oSqlResult.Read())
                            {
                                if (!oSqlResult.IsDBNull(0))
                                    ExistCommt = Convert.ToDouble(oSqlResult.GetValue(0));
                                if (!oSqlResult.IsDBNull(1))
                                    Cntt1 = Convert.ToInt32(oSqlResult.GetValue(1));
                            }
                        }
                    }

                    // The overall row keeps its own FromCount, as the daily row does.
                    if (ExistCommt <= 0)
                    {
                        // Count is 1 on a first insert, because Cntt1 defaults to 1.
                        string strSQL = "Insert into tbl_IB_Adm_Earn_Ovl ([Commission], [FromCount]) values (@Comm,  @Count) ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@Comm", SqlDbType.Float).Value = oReferObj.Comm;
                            oSqlCmd.Parameters.Add("@Count", SqlDbType.Int).Value = Cntt1;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // Each call adds one to FromCount, so this row counts commissions across
                        // all days, while the daily row counts them per day.
                        ExistCommt += oReferObj.Comm;
                        Cntt1++;
                        string strSQL = "Update tbl_IB_Adm_Earn_Ovl set [Commission] = @Comm, [FromCount] = @Count  ";
                        using (SqlCommand oSqlCmd = new SqlCommand(strSQL, oConnection))
                        {
                            oSqlCmd.Parameters.Add("@Comm", SqlDbType.Float).Value = ExistCommt;
                            oSqlCmd.Parameters.Add("@Count", SqlDbType.Int).Value = Cntt1;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }
                }
                else
                {
                    // The log line lists Profile, Account and ReferBy in that order.
                    oLogMsg.logMsg("ADD_IB_SUBIB_EARN(): No commission generated [" + oReferObj.Profile.ToString() + "," 
                        + oReferObj.Account.ToString() + "," + oReferObj.ReferBy.ToString() + "]", LogItemSeverity.S_INFO);
                }
            }
            catch (Exception oErr)
            {
                // Steps that already ran keep their writes, and the exception is not passed on to
                // the caller.
                oLogMsg.logMsg("ADD_IB_SUBIB_EARN(): " + oErr.Message.ToString(), LogItemSeverity.S_INFO);
            }
        }

        /// <summary>
        /// Endless worker that takes oDBLock about once a second. It checks whether the window from
        /// dtCalc to dtCalc plus Duration_Hr minutes has fully passed on the trading server's
        /// clock. If so, it reads every mapped account's deals in that window, builds one
        /// IB_COMMISSION_DATA and one CMT_USER_STAT per account, queues those that qualify, and
        /// moves dtCalc to the window's end. Only one window is handled per pass, so a cursor that
        /// is far behind catches up by one window a second.
        /// </summary>
        void PROCESS_TRADE_TRANS()
        {
            // The accounts already queued for the window that ends at dtDone, so that a pass
            // repeated after a failure queues each of them only once.
            DateTime dtDone = DateTime.MinValue;
            ArrayList arrDone = new ArrayList();
            while (true)
            {
                // The lock covers the whole pass, including the trading-server calls, and is
                // released before the one-second sleep, so other users of oDBLock can run between
                // passes.
                lock (oDBLock)
                try
                {
                    DateTime dtMin = dtCalc;
                    // Duration_Hr is added as minutes: dtCalc 10:00 with Duration_Hr 60 gives a
                    // window from 10:00 to 11:00.
                    DateTime dtMax = dtCalc.AddMinutes(Duration_Hr);

                    // Hashtable.Clone makes a shallow copy, so entries that
                    // ADD_PROFILE_REFER_ACCOUNT adds during the pass do not disturb this
                    // enumeration. Accounts added meanwhile are first read in a later window.
                    Hashtable ht_IB_Profile_AccountX = (Hashtable)ht_IB_Profile_Account.Clone();
                    double DTTM_IndexServerTime = oMT5Manager.GET_SERVER_TIME(ManagerIndex);
                    // GET_SERVER_TIME's value is used as seconds after dtConstant. Adjustment then
                    // shifts the result by whole minutes, forward or back.
                    DateTime dtServer = dtConstant.AddSeconds(DTTM_IndexServerTime);

                    if (Adjustment != 0)
                        dtServer = dtServer.AddMinutes(Adjustment);

                    // A window is processed only once its end lies strictly before server time;
                    // otherwise the pass does nothing and dtCalc stays where it is. Example: a
                    // window ending at 11:00 waits while the server shows 10:59:30 and runs at
                    // 11:00:01.
                    if (dtMax < dtServer)
                    {
                        // Set before any account is handled, so dtLastIBCalc shows this window's
                        // end even if the pass then fails.
                        dtLastIBCalc = dtMax;
                        // A new window end empties arrDone. When the same end is seen again after
                        // a failed pass, the list is kept, so accounts already handled are
                        // skipped.
                        if (dtDone != dtMax)
                        {
                            dtDone = dtMax;
                            arrDone.Clear();
                        }
                        foreach (DictionaryEntry oDict in ht_IB_Profile_AccountX)
                        {
                            long Account = (long)oDict.Key;
                            IB_PROFILE_ACCOUNT IBAccount = (IB_PROFILE_ACCOUNT)oDict.Value;
                            if (arrDone.Contains(Account)) continue;

                            // An account whose profile has no entry in ht_Profile_IB_Info, or
                            // whose plan CommID has no entry in ht_Commission, produces nothing
                            // but is still marked done below.
                            if (ht_Profile_IB_Info.Contains(IBAccount.Profile))
                            {
                                IB_PROFILE_INFO oProfile = (IB_PROFILE_INFO)ht_Profile_IB_Info[IBAccount.Profile];

                                if (ht_Commission.Contains(oProfile.CommID))
                                {
                                    IBNx_COMISSION_ADD_GET oCommData = (IBNx_COMISSION_ADD_GET)ht_Commission[oProfile.CommID];

                                    // Starts from zero for each account; the deal loop adds into
                                    // Lot and the CommData fields.
                                    IB_COMMISSION_DATA oTrade = new IB_COMMISSION_DATA();
                                    oTrade.Profile = IBAccount.Profile;
                                    oTrade.Account = Account;
                                    // Every record is stamped with the window end, not with the
                                    // deal times.
                                    oTrade.dtTm = dtMax;

                                    CMT_USER_STAT oUserStat = new CMT_USER_STAT();
                                    oUserStat.Dept = 0;
                                    oUserStat.Lot = 0;
                                    oUserStat.NetPL = 0;
                                    oUserStat.WDraw = 0;
                                    oUserStat.Loss = 0;
                                    oUserStat.Account = Account;
                                    oUserStat.Profile = IBAccount.Profile;

                                    // Both window bounds are passed as text in the yyyy-MM-dd
                                    // HH:mm:ss form.
                                    USER_DEAL_ALL oUserDeal = oMT5Manager.GET_IB_USER_DEALS(Account, dtMin.ToString("yyyy-MM-dd HH:mm:ss"), dtMax.ToString("yyyy-MM-dd HH:mm:ss"), ManagerIndex); 

                                    // Writes to the console and the log only when the account had
                                    // deals in the window.
                                    if (oUserDeal.lstDeal.Count > 0)
                                    {
                                        string strA = Account.ToString() + "," + dtMax.ToString("yyyy-MM-dd HH:mm:ss");
                                        string strEX = "Trigger time Profile: " + IBAccount.Profile.ToString() + ": Account " + strA + " : Count " + oUserDeal.lstDeal.Count.ToString();
                                        Console.WriteLine(strEX);
                                        oLogMsg.logMsg("PROCESS_TRADE_TRANS " + strEX, LogItemSeverity.S_INFO);
                                    }

                                    // Holds per-symbol figures for this account and window only,
                                    // keyed by the symbol text.
                                    Hashtable ht_Symbol = new Hashtable();
                                    for(int i1=0;i1<oUserDeal.lstDeal.Count;i1++)
                                    {
                                        USER_DEAL oDeal = oUserDeal.lstDeal[i1];

                                        // Deals of subtype CREDIT_DEPOSIT are handled as trades:
                                        // their Volume gives the lot size and their Profit the
                                        // result.
                                        if (oDeal.oSubType == BALANCE_CREDIT.CREDIT_DEPOSIT)
                                        {
                                            // Example: Volume 25000 gives 2.5, and Volume 12345
                                            // gives 1.2345, rounded to 1.23.
                                            double Dept = ((double)oDeal.Volume) / 10000;
                                            Dept = Math.Round(Dept, 2);

                                            // Broker commission builds up only when the plan has a
                                            // positive Broker_ShareID. Example: 2.5 lots with
                                            // Broker_Share 3 add 7.5 to CommDataBrok and 2.5 to
                                            // oTrade.Lot.
                                            if(oCommData.oCommmission.Broker_ShareID > 0)
                                            {
                                                oTrade.Lot += Dept;
                                                oTrade.CommDataBrok += Dept * oCommData.oCommmission.Broker_Share;

                                                oTrade.oSource = IBNx_COMMISSION_SOURCE_TYPE.TRADE;
                                                oTrade.SharingBrokID = oCommData.oCommmission.Broker_ShareID;
                                            }

                                            // A profit of exactly 0 is counted as a loss of 0.
                                            if (oDeal.Profit <= 0)
                                                oUserStat.Loss = oUserStat.Loss + oDeal.Profit;
                                            else
                                                oUserStat.Profit = oUserStat.Profit + oDeal.Profit;

                                            oUserStat.Lot += Dept;
                                            // NetPL is recomputed after each deal as the running
                                            // Profit plus the running Loss, which is zero or
                                            // negative.
                                            oUserStat.NetPL = oUserStat.Profit + oUserStat.Loss;

                                            if (!ht_Symbol.Contains (oDeal.Symbol))
                                            {
                                                TRX_STAT_SYMBOL_INFO oSymbol = new TRX_STAT_SYMBOL_INFO();
                                                oSymbol.Symbol = oDeal.Symbol;
                                                oSymbol.Lt += Dept;
                                                oSymbol.PL += oUserStat.NetPL;

                                                // A deal that is neither BUY nor SELL raises neither
                                                // count.
                                                if (oDeal.Buy_Sell == BUY_SELL_I.BUY)
                                                    oSymbol.Buy++;

                                                if (oDeal.Buy_Sell == BUY_SELL_I.SELL)
                                                    oSymbol.Sell++;

                                                if (oDeal.Profit <= 0)
                                                {
                                                    oSymbol.Loss++;
                                                    oSymbol.Loss_V += oDeal.Profit;
                                                }
                                                else
                                                {
                                                    oSymbol.Pro++;
                                                    oSymbol.Pro_V += oDeal.Profit;
                                                }

                                                ht_Symbol.Add(oDeal.Symbol, oSymbol);
                                            }
                                            else
                                            {
                                                TRX_STAT_SYMBOL_INFO oSymbol = (TRX_STAT_SYMBOL_INFO)ht_Symbol[oDeal.Symbol];
                                                oSymbol.Lt += Dept;
                                                oSymbol.PL += oUserStat.NetPL;

                                                if (oDeal.Buy_Sell == BUY_SELL_I.BUY)
                                                    oSymbol.Buy++;

                                                if (oDeal.Buy_Sell == BUY_SELL_I.SELL)
                                                    oSymbol.Sell++;

                                                if (oDeal.Profit <= 0)
                                                {
                                                    oSymbol.Loss++;
                                                    oSymbol.Loss_V += oDeal.Profit;
                                                }
                                                else
                                                {
                                                    oSymbol.Pro++;
                                                    oSymbol.Pro_V += oDeal.Profit;
                                                }

                                                ht_Symbol[oDeal.Symbol] = oSymbol;
                                            }
                                        }

                                        // CREDIT_BALANCE deals are money movements, and the sign
                                        // of Profit separates deposits from withdrawals. oSource
                                        // ends up with whatever value the last deal that set it
                                        // chose.
                                        if (oDeal.oSubType == BALANCE_CREDIT.CREDIT_BALANCE)
                                        {
                                            oTrade.oSource = IBNx_COMMISSION_SOURCE_TYPE.BALANCE;
                                            double Balance = oDeal.Profit;

                                            if (oDeal.Profit <= 0)
                                            {
                                                // Example: a withdrawal with Profit -50 gives a
                                                // Balance of 50 for CommDataWdraw, while WDraw below
                                                // adds the signed -50.
                                                Balance = oDeal.Profit * -1;
                                                oTrade.oSource = IBNx_COMMISSION_SOURCE_TYPE.BALANCE_WITHDRAW;

                                                if (oCommData.oCommmission.WDraw_ShareID > 0)
                                                {
                                                    oTrade.SharingWdrawID = oCommData.oCommmission.WDraw_ShareID;
                                                    oTrade.CommDataWdraw += Balance;
                                                }

                                                oUserStat.WDraw += oDeal.Profit;
                                            }
                                            else
                                            {
                                                // Deposits always add to CommDataDept, and
                                                // Dept_ShareID is copied even when it is zero. The
                                                // broker and withdrawal shares, by contrast, are
                                                // copied only when their IDs are positive.
                                                oUserStat.Dept += oDeal.Profit;
                                                oTrade.CommDataDept += Balance;
                                                oTrade.SharingDeptID = oCommData.oCommmission.Dept_ShareID;
                                            }
                                        }
                                    }

                                    // Statistics are queued only for an account that traded lots
                                    // in the window, and only when GET_ACCOUNT_INFO returns a
                                    // positive MT4Accont. Deposits or withdrawals alone queue no
                                    // statistics.
                                    if (oUserStat.Lot > 0)
                                    {
                                        MQ_ACCOUNT_INFO oInfo = oMT5Manager.GET_ACCOUNT_INFO(Account, ManagerIndex);

                                        if (oInfo.MT4Accont > 0)
                                        {
                                            oUserStat.Bal = oInfo.Balance;
                                            oUserStat.Equ = oInfo.Equity;

                                            CMT_USER_STAT_TM oUserStatTm = new CMT_USER_STAT_TM();
                                            oUserStatTm.oStat = oUserStat; 
                                            oUserStatTm.dtTm = dtMax;
                                            quUser_Stat.Enqueue(oUserStatTm);
                                        }
                                    }

                                    // A window that holds only withdrawals queues no trade record,
                                    // even when CommDataWdraw was set.
                                    if ((oTrade.CommDataBrok > 0) | (oTrade.CommDataDept > 0))
                                        quIB_Raw.Enqueue(oTrade);
                                }                                
                            }
                            // The account is marked done whether or not anything was queued, so a
                            // retried pass does not queue it twice for this window.
                            arrDone.Add(Account);
                        }//COMM PLAN

                        // The cursor moves forward, in memory and in the database, only after
                        // every account has been handled. An exception earlier leaves dtCalc
                        // unchanged, so the same window is read again on the next pass, for the
                        // accounts not yet queued for it.
                        dtCalc = dtMax;

                        // This update has no WHERE, so every row of tbl_Stat_CalcTm gets the new
                        // time. dtCalc has already moved above, so if this write fails, the next
                        // pass goes on to the next window while the stored time stays behind.
                        string strMAX = "Update tbl_Stat_CalcTm set StatTm = @dtStat ";

                        using (SqlCommand oSqlCmd = new SqlCommand(strMAX, this.oConnection))
                        {
                            oSqlCmd.Parameters.Add("@dtStat", SqlDbType.DateTime).Value = dtMax;
                            oSqlCmd.ExecuteNonQuery();
                        }
                    }
                }//Try
                catch (Exception oErr)
                {
                    // The error is logged and the loop carries on; the same window is read again
                    // on the next pass unless dtCalc had already moved.
                    oLogMsg.logMsg("PROCESS_TRADE_TRANS(): " + oErr.Message.ToString(), LogItemSeverity.S_INFO);
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Maps Account to Profile for the trade loop, but only when Profile is listed in
        /// arrProfile. An account that is already mapped keeps its first profile, so a later call
        /// for the same account with a different profile is ignored. This method does not take
        /// oDBLock; the trade loop works on a copy of the table made at the start of each pass.
        /// </summary>
        public void ADD_PROFILE_REFER_ACCOUNT(long Profile, long Account)
        {
            try
            {
                IB_PROFILE_ACCOUNT oIB_PROFILE_ACCOUNT = new IB_PROFILE_ACCOUNT();
                oIB_PROFILE_ACCOUNT.Profile = Profile;
                oIB_PROFILE_ACCOUNT.Account = Account;

                if(arrProfile.Contains(Profile))
                {
                    if (!ht_IB_Profile_Account.Contains(Account))
                        ht_IB_Profile_Account.Add(Account, oIB_PROFILE_ACCOUNT);
                }
            }
            catch (Exception oErr)
            {
                oLogMsg.logMsg("ADD_PROFILE_REFER_ACCOUNT(): " + oErr.Message.ToString(), LogItemSeverity.S_INFO);
            }
        }

        /// <summary>
        /// Loads every manager login from tbl_Manager, first calling InitializeDB when the
        /// connection is not Open. Rows with a NULL ManagerIndex are skipped. On any failure the
        /// error is logged and the rows read so far are returned, so the caller gets an empty or
        /// partial list rather than an exception.
        /// </summary>
        public List<TRX_MANAGER> GET_CRM_MANAGER()
        {
            List<TRX_MANAGER> lstManager = new List<TRX_MANAGER>();

            try
            {
                if (this.oConnection.State != ConnectionState.Open)
                    InitializeDB();

                string strMAX = "Select [ManagerIndex], [ManagerID], [Password], [ServerConfig],[DEMO_LIVE] from tbl_Manager with (nolock) ";

                using (SqlCommand oSqlCmd = new SqlCommand(strMAX, this.oConnection))
                {
                    using (SqlDataReader oSqlResult = oSqlCmd.ExecuteReader())
                    {
                        while (oSqlResult.Read())
                        {
                            if (!oSqlResult.IsDBNull(0))
                            {
                                TRX_MANAGER oManager = new TRX_MANAGER();
                                oManager.ManagerIndex = Convert.ToInt32(oSqlResult.GetValue(0));
                                oManager.ManagerID = Convert.ToInt32(oSqlResult.GetValue(1));
                                oManager.Password = Convert.ToString(oSqlResult.GetValue(2));
                                oManager.Server = Convert.ToString (oSqlResult.GetValue(3));
                                // DEMO_LIVE is read as a 16-bit integer and cast to the enum; a
                                // value that has no named member still casts without error.
                                oManager.oDemo = (DEMO_LIVE)Convert.ToInt16(oSqlResult.GetValue(4));
                                lstManager.Add(oManager);
                            }
                        }
                    }
                }
            }
            catch (Exception oErr)
            {
                oLogMsg.logMsg("GET_CRM_MANAGER " + oErr.Message.ToString(), LogItemSeverity.S_ERROR);
            }

            return lstManager;
        }

        /// <summary>
        /// Builds one IB_PROFILE_INFO for each tbl_IBReferal row with a non-NULL MasterID, without
        /// checking the connection state first. Failures are logged and the list read so far is
        /// returned.
        /// </summary>
        public List<IB_PROFILE_INFO> GET_IB_PROFILE_INFO()
        {
            List<IB_PROFILE_INFO> lstReValue = new List<IB_PROFILE_INFO>();

            try
            {
                string strMAX = "Select MasterID, CommissionPlan, [Status], ReferredBy from tbl_IBReferal with (nolock) ";

                using (SqlCommand oSqlCmd = new SqlCommand(strMAX, this.oConnection))
                {
                    using (SqlDataReader oSqlResult = oSqlCmd.ExecuteReader())
                    {
                        while (oSqlResult.Read())
                        {
                            if (!oSqlResult.IsDBNull(0))
                            {
                                IB_PROFILE_INFO oProfileInfo = new IB_PROFILE_INFO();
                                oProfileInfo.Profile = Convert.ToInt64(oSqlResult.GetValue(0));
                                oProfileInfo.CommID = Convert.ToInt32(oSqlResult.GetValue(1));
                                // The columns are read out of order: index 3 is ReferredBy and
                                // index 2 is Status, as in the select list.
                                oProfileInfo.ReferBy = Convert.ToInt64(oSqlResult.GetValue(3));
                                oProfileInfo.Status = (STATUS)Convert.ToInt32(oSqlResult.GetValue(2));
                                lstReValue.Add(oProfileInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception oErr)
            {
                oLogMsg.logMsg("GET_IB_PROFILE_INFO " + oErr.Message.ToString(), LogItemSeverity.S_ERROR);
            }

            return lstReValue;
        }

        /// <summary>
        /// Endless worker that takes oDBLock every 60 seconds and drains quReferObj. For each
        /// TRX_IB_REFER it adds Busi and Lot to the profile's own Self columns, then walks the
        /// chain returned by GET_IBX_Lvl_REFEREAL_REVER. The entry at index 1 also gets Busi, Lot
        /// and Refer in its Direct columns, and every entry from index 1 on gets them in its Total
        /// columns. Example: chain [P, A, B] with Busi 100, Lot 1 and Refer 1 adds 100 and 1 to P's
        /// Self columns, and 100, 1 and 1 to A's Direct and Total columns and to B's Total columns.
        /// </summary>
        void PROCESS_REFERRAL_STAT()
        {
            while (true)
            {
                lock (oDBLock)
                try
                {
                    // The whole queue is drained under the lock with a 100 ms pause per item, so
                    // 600 queued items hold oDBLock for at least a minute.
                    while(quReferObj.Count>0)
                    {
                        Thread.Sleep(100);
                        TRX_IB_REFER oIB_StatX = (TRX_IB_REFER)quReferObj.Dequeue();

                        oLogMsg.logMsg("PROCESS_REFERRAL_STAT " + oIB_StatX.Profile.ToString()
                            + "," + oIB_StatX.Busi.ToString() + "," + oIB_StatX.Lot.ToString()
                            + "," + oIB_StatX.Refer.ToString(), LogItemSeverity.S_INFO);

                        TRX_IN_PARAM oInput = new TRX_IN_PARAM();
                        oInput.Reserve1 = oIB_StatX.Profile.ToString();
                        // The chain lookup sits outside the inner try. If it throws, the item
                        // already taken off the queue is dropped, the drain stops, and the
                        // remaining items wait for the next pass.
                        List<long> lstRefer = GET_IBX_Lvl_REFEREAL_REVER(oInput);

                        // A failure inside this try is logged and the drain goes on with the next
                        // item; updates already made for the failed item stay in place.
                        try
                        {
                            long Profile = oIB_StatX.Profile;

                            bool bFound = false;
                            double TotalBusi = 0;
                            double TotalLot = 0;

                            // The nolock hint reads without waiting on other sessions' locks, so
                            // it can see changes that are not yet committed.
                            string strSQLQ = "Select SelfBusiness, SelfLots from tbl_IBReferal with (nolock) where MasterId = @MasterId ";
                            using (SqlCommand oSqlCmdQ = new SqlCommand(strSQLQ, this.oConnection))
                            {
                                oSqlCmdQ.Parameters.Add("@MasterId", SqlDbType.BigInt).Value = Profile;

                                using (SqlDataReader oSqlResultQ = oSqlCmdQ.ExecuteReader())
                                {
                                    if (oSqlResultQ.Read())
                                    {
                                        if (!oSqlResultQ.IsDBNull(0))
                                        {
                                            TotalBusi = Convert.ToDouble(oSqlResultQ.GetValue(0));
                                            TotalLot = Convert.ToDouble(oSqlResultQ.GetValue(1));
                                            bFound = true;
                                        }
                                    }
                                }
                            }

                            // A profile with no row, or with a NULL SelfBusiness, is not updated,
                            // but its chain is still walked below.
                            if (bFound == true)
                            {
                                TotalBusi = TotalBusi + oIB_StatX.Busi;
                                TotalLot = TotalLot + oIB_StatX.Lot;

                                string strMAX = "Update tbl_IBReferal set [SelfBusiness] = @SelfB, [SelfLots] = @SelfL where MasterId = @MasterId ";
                                using (SqlCommand oSqlCmdLP = new SqlCommand(strMAX, oConnection))
                                {
                                    oSqlCmdLP.Parameters.Add("@SelfB", SqlDbType.Float).Value = TotalBusi;
                                    oSqlCmdLP.Parameters.Add("@SelfL", SqlDbType.Float).Value = TotalLot;
                                    oSqlCmdLP.Parameters.Add("@MasterId", SqlDbType.BigInt).Value = Profile;
                                    oSqlCmdLP.ExecuteNonQuery();
                                }
                            }
                            oLogMsg.logMsg("PROCESS_REFERRAL_STAT: " + Profile.ToString() + ": Lenght " + lstRefer.Count.ToString(), LogItemSeverity.S_INFO);

                            // Index 0 is skipped; with fewer than two entries only the Self update
                            // above takes place.
                            for(int i=1;i<lstRefer.Count;i++)
                            {
                                long ReferBy = lstRefer[i];
                                oLogMsg.logMsg("PROCESS_REFERRAL_STAT: " + Profile.ToString() + ": refer " + ReferBy.ToString(), LogItemSeverity.S_INFO);

                                // Only index 1 gets the Direct columns; the Refer count is added
                                // there and to every Total update below.
                                if(i==1)
                                {
                                    bool bFoundB = false;
                                    int CntRefer = 0;
                                    double TotalBusiA = 0;
                                    double TotalLotA = 0;

                                    string strSQLQA = "Select [DirectBusiness], [Directlot], [DirectRefer] from tbl_IBReferal with (nolock) where MasterId = @ReferBy ";
                                    using (SqlCommand oSqlCmdQA = new SqlCommand(strSQLQA, this.oConnection))
                                    {
                                        oSqlCmdQA.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;

                                        using (SqlDataReader oSqlResultQA = oSqlCmdQA.ExecuteReader())
                                        {
                                            if (oSqlResultQA.Read())
                                            {
                                                // Only DirectBusiness is checked for NULL before the
                                                // three columns are read.
                                                if (!oSqlResultQA.IsDBNull(0))
                                                {
                                                    TotalBusiA = Convert.ToDouble(oSqlResultQA.GetValue(0));
                                                    TotalLotA = Convert.ToDouble(oSqlResultQA.GetValue(1));
                                                    CntRefer = Convert.ToInt32(oSqlResultQA.GetValue(2));
                                                    bFoundB = true;
                                                }
                                            }
                                        }
                                    }

                                    if (bFoundB == true)
                                    {
                                        TotalBusiA = TotalBusiA + oIB_StatX.Busi;
                                        TotalLotA = TotalLotA + oIB_StatX.Lot;
                                        CntRefer = CntRefer + oIB_StatX.Refer;

                                        string strMAXX = "Update tbl_IBReferal set [DirectBusiness] = @DirectB, [Directlot] = @DirectL, [DirectRefer] = @DirectR  where MasterId = @ReferBy ";

                                        using (SqlCommand oSqlCmdLPA = new SqlCommand(strMAXX, oConnection))
                                        {
                                            oSqlCmdLPA.Parameters.Add("@DirectB", SqlDbType.Float).Value = TotalBusiA;
                                            oSqlCmdLPA.Parameters.Add("@DirectR", SqlDbType.Int).Value = CntRefer;
                                            oSqlCmdLPA.Parameters.Add("@DirectL", SqlDbType.Float).Value = TotalLotA;
                                            oSqlCmdLPA.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;
                                            oSqlCmdLPA.ExecuteNonQuery();
                                        }
                                    }
                                }

                                bool bFoundx = false;
                                int CntReferx = 0;
                                double TotalBusix = 0;
                                double TotalLotx = 0;

                                string strSQLQx = "Select TotalBusiness, TotalLots, TotalRefer from tbl_IBReferal with (nolock) where MasterID = @ReferBy ";
                                using (SqlCommand oSqlCmdQx = new SqlCommand(strSQLQx, this.oConnection))
                                {
                                    oSqlCmdQx.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;

                                    using (SqlDataReader oSqlResultQx = oSqlCmdQx.ExecuteReader())
                                    {
                                        if (oSqlResultQx.Read())
                                        {
                                            if (!oSqlResultQx.IsDBNull(0))
                                            {
                                                TotalBusix = Convert.ToDouble(oSqlResultQx.GetValue(0));
                                                TotalLotx = Convert.ToDouble(oSqlResultQx.GetValue(1));
                                                CntReferx = Convert.ToInt32(oSqlResultQx.GetValue(2));
                                                bFoundx = true;
                                            }
                                        }
                                    }
                                }

                                if (bFoundx == true)
                                {
                                    TotalBusix = TotalBusix + oIB_StatX.Busi;
                                    TotalLotx = TotalLotx + oIB_StatX.Lot;
                                    CntReferx = CntReferx + oIB_StatX.Refer;

                                    string strMAX = "Update tbl_IBReferal set TotalBusiness = @TotalBusi, TotalLots = @TotalLot, TotalRefer = @TotalRefer where MasterID = @ReferBy ";

                                    using (SqlCommand oSqlCmdLP = new SqlCommand(strMAX, oConnection))
                                    {
                                        oSqlCmdLP.Parameters.Add("@TotalLot", SqlDbType.Float).Value = TotalLotx;
                                        oSqlCmdLP.Parameters.Add("@TotalBusi", SqlDbType.Float).Value = TotalBusix;
                                        oSqlCmdLP.Parameters.Add("@TotalRefer", SqlDbType.BigInt).Value = CntReferx;
                                        oSqlCmdLP.Parameters.Add("@ReferBy", SqlDbType.BigInt).Value = ReferBy;
                                        oSqlCmdLP.ExecuteNonQuery();
                                    }
                                }

                                // Profile now follows the chain, so each later refer log line
                                // names the previous entry. The Self update has already run and
                                // does not read Profile again.
                                Profile = ReferBy;
                            }
                        }
                        catch (Exception oErr)
                        {
                            oLogMsg.logMsg("PROCESS_REFERRAL_STAT: " + oErr.Message.ToString(), LogItemSeverity.S_ERROR);
                        }
                    }//Queue
                }
                catch (Exception oErr)
                {
                    oLogMsg.logMsg("PROCESS_REFERRAL_STAT " + oErr.Message.ToString(), LogItemSeverity.S_ERROR);
                }

                // A full minute passes after each drain, so a newly queued item can wait up to
                // about a minute before it is handled.
                Thread.Sleep(60 * 1000);
            }
        }
    }
}
