/*
 * Builds admin and client commission reports from SQL Server tables, adjusts the stored overall
 * affiliate commission totals, and runs backfill jobs that turn past wallet balance snapshots and
 * trading deals into queued earning and statistics records. Readers share one open connection,
 * oConnection, and reopen it through InitializeDB when it is not open; only ADD_AFL_OVL_COMMISSION
 * also holds oDBLock. The paged reports first count every matching row, then fetch one window of
 * rows numbered newest first. The backfill methods do not write results themselves: they put
 * records on queues (quReferObj, quAFL_DB, quUser_Stat) for other code to persist. Wallet calls
 * pass straight through to oWalletAPI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Linq;
using StructNxLib;
using StructCRMLib;
using MailerNxLib;
using System.Threading;
using System.Security;
using System.Net.Mail;
using System.Data;
using System.Security.Cryptography;


namespace CommissionLib
{
    /// <summary>
    /// Event payload that carries one wallet transaction to handlers of the IBWLT_Trans_Hdlr
    /// delegate type.
    /// </summary>
    public class IB_WLTDEPT_Args : EventArgs
    {
        /// <summary>
        /// Set only by the constructor below, which accepts null without a check.
        /// </summary>
        public StructCRMLib.IBNx_WALT_TRANS oTrans;

        public IB_WLTDEPT_Args(StructCRMLib.IBNx_WALT_TRANS oTransObj)
        {
            oTrans = oTransObj;
        }
    }

    /// <summary>
    /// Handler signature for events that carry an IB_WLTDEPT_Args wallet transaction.
    /// </summary>
    public delegate void IBWLT_Trans_Hdlr(object o, IB_WLTDEPT_Args e);


    public partial class CommissionLib
    {
        /// <summary>
        /// Adds oComm.Val to the one overall total picked by oComm.Type, from 1 to 7 in column
        /// order DailyCash, LvlIncome, Val1 to Val5. It reads the current totals, builds an UPDATE
        /// for that column only, and writes old plus delta. For example, with DailyCash at 150,
        /// Type 1 and Val 25, DailyCash is set to 175. Result stays false on null input or on any
        /// exception, which is only logged.
        /// </summary>
        public Ret_BOOL ADD_AFL_OVL_COMMISSION(AFL_OVL_COMMISSION_UPD oComm)
        {
            Ret_BOOL oRet = new Ret_BOOL();
            oRet.Result = false;
            try
            {
                if (oComm == null) return oRet;
                // Both the read and the write happen inside oDBLock, so no other caller holding
                // the lock can change the totals between them.
                lock (oDBLock)
                {

                    if (oConnection.State != ConnectionState.Open)
                        InitializeDB();

                    double Value = 0;
                    double DailyCash = 0;
                    double LvlIncome = 0;
                    double Val1 = 0;
                    double Val2 = 0;
                    double Val3 = 0;
                    double Val4 = 0;
                    double Val5 = 0;

                    // Takes only the first row; the UPDATE below has no WHERE clause, so the table
                    // is used as one row of totals.
                    string strQry = "Select DailyCash, LvlIncome,Val1,Val2,Val3,Val4,Val5 from tbl_AFL_Adm_Ovl_Com with (nolock) ";

                    using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                    {
                        using (SqlDataReader oRead = oCmd.ExecuteReader())
                        {
                            if (oRead.Read())
                            {
                                // A NULL DailyCash leaves all seven locals at 0, so the update
                                // then writes oComm.Val alone as the new total.
                                if (!oRead.IsDBNull(0))
                                {
                                    DailyCash = Convert.ToDouble(oRead.GetValue(0));
                                    LvlIncome = Convert.ToDouble(oRead.GetValue(1));
                                    Val1 = Convert.ToDouble(oRead.GetValue(2));
                                    Val2 = Convert.ToDouble(oRead.GetValue(3));
                                    Val3 = Convert.ToDouble(oRead.GetValue(4));
                                    Val4 = Convert.ToDouble(oRead.GetValue(5));
                                    Val5 = Convert.ToDouble(oRead.GetValue(6));
                                }
                            }
                        }
                    }


                    // Only one of the Type branches below can match, so at most one column is
                    // added to the SET clause.
                    strQry = "Update tbl_AFL_Adm_Ovl_Com set ";

                    if (oComm.Type == 1)
                    {
                        Value = DailyCash + oComm.Val;
                        strQry += " DailyCash = @Value ";
                    }

                    if (oComm.Type == 2)
                    {
                        Value = LvlIncome + oComm.Val;
                        strQry += " LvlIncome = @Value ";
                    }

                    if (oComm.Type == 3)
                    {
                        Value = Val1 + oComm.Val;
                        strQry += " Val1 = @Value ";
                    }

                    if (oComm.Type == 4)
                    {
                        Value = Val2 + oComm.Val;
                        strQry += " Val2 = @Value ";
                    }

                    if (oComm.Type == 5)
                    {
                        Value = Val3 + oComm.Val;
                        strQry += " Val3 = @Value ";
                    }

                    if (oComm.Type == 6)
                    {
                        Value = Val4 + oComm.Val;
                        strQry += " Val4 = @Value ";
                    }

                    if (oComm.Type == 7)
                    {
                        Value = Val5 + oComm.Val;
                        strQry += " Val5 = @Value ";
                    }

                    // The new value is computed in code from the earlier read and then written back,
                    // under the lock, so two callers at once do not both read the same old value.
                    using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                    {
                        oCmd.Parameters.Add("@Value", Value);
                        oCmd.ExecuteNonQuery();

                        oRet.Result = true;
                        oRet.MSG_USER = "Overall commission been updated ";
                    }
                }

            }
            catch (Exception e1)
            {
                oLogMsg.logMsg("ADD_AFL_OVL_COMMISSION " + e1.Message.ToString(), LogItemSeverity.Error);

            }

            return oRet;
        }

        /// <summary>
        /// Reads the overall totals and the last update time from the first row of
        /// tbl_AFL_Adm_Ovl_Com. It takes no lock and does not check the connection, so the caller
        /// must open it first. With no row or a NULL DailyCash, the totals stay at their defaults
        /// and oLastUpdt is left unset. On an exception it logs and returns whatever it has filled
        /// so far.
        /// </summary>
        private AFL_OVL_COMMISSION GET_ADM_AFL_OVL_COMMISSION()
        {
            AFL_OVL_COMMISSION oComm = new AFL_OVL_COMMISSION();
            try
            {

                string strQry =
                 "Select [DailyCash], [LvlIncome], [Val1], [Val2], [Val3], [Val4], [Val5], [LastTm] " +
                 "from tbl_AFL_Adm_Ovl_Com with (nolock) ";

                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                oComm.DailyCash = Convert.ToDouble(oRead.GetValue(0));
                                oComm.LvlIncome = Convert.ToDouble(oRead.GetValue(1));
                                oComm.Val1 = Convert.ToDouble(oRead.GetValue(2));
                                oComm.Val2 = Convert.ToDouble(oRead.GetValue(3));
                                oComm.Val3 = Convert.ToDouble(oRead.GetValue(4));
                                oComm.Val4 = Convert.ToDouble(oRead.GetValue(5));
                                oComm.Val5 = Convert.ToDouble(oRead.GetValue(6));

                                // LastTm is read only when DailyCash is not NULL, and
                                // Convert.ToDateTime raises on a NULL value, which sends control
                                // to the catch.
                                DateTime dt = Convert.ToDateTime(oRead.GetValue(7));
                                oComm.oLastUpdt = GET_TIMESTAMP(dt);
                            }
                        }

                    }
                }




            }
            catch (Exception e0)
            {
                oLogMsg.logMsg("GET_ADM_AFL_OVL_COMMISSION " + e0.Message.ToString(), LogItemSeverity.Error);
            }

            return oComm;
        }

        /// <summary>
        /// Returns the overall totals plus one page of daily admin earning rows. oSrc 1 reads
        /// tbl_AFL_Adm_Earn_Daily, with Source, Comment and an optional Source filter. oSrc 2 reads
        /// tbl_AFL_Adm_Lvl_Daily, with commission and time only. Any other oSrc returns only the
        /// totals, an empty list and Count 0. Count covers the whole date range, not just the page
        /// returned.
        /// </summary>
        public AFL_ADM_COMMISSION_DAILY GET_ADM_AFL_DAILY_COMM(AFL_ADM_COMM_TYPE oComm)
        {
            AFL_ADM_COMMISSION_DAILY oRet = new AFL_ADM_COMMISSION_DAILY();
            oRet.ovlCommission = new AFL_OVL_COMMISSION();
            try
            {
                if (oComm == null) return oRet;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                DateTime dtFrom = Convert.ToDateTime(oComm.dtFrom);
                // The range runs from after 00:00:01 on the from day through 23:59:59 on the to
                // day, since the queries use > for the start and <= for the end.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oComm.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                oRet.ovlCommission = GET_ADM_AFL_OVL_COMMISSION();
                oRet.lstComm = new List<AFL_OVL_COMM_DAILY>();

                if (oComm.oSrc == 1)
                {
                    string strQry =
                       "Select count(*) from tbl_AFL_Adm_Earn_Daily with (nolock) where " +
                       " [Timestamp] > @dtFrom and [Timestamp] <= @dtTo ";

                    // A Filter of 0 or below means all sources; a positive value is added to the
                    // SQL text as a number.
                    if (oComm.Filter > 0)
                        strQry = strQry + " and [Source] = " + oComm.Filter.ToString();

                    using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                    {
                        oCmd.Parameters.Add("@dtFrom", dtFrom);
                        oCmd.Parameters.Add("@dtTo", dtTo);
                        using (SqlDataReader oRead = oCmd.ExecuteReader())
                        {
                            while (oRead.Read())
                            {
                                if (!oRead.IsDBNull(0))
                                    oRet.Count = Convert.ToInt32(oRead.GetValue(0));
                            }
                        }
                    }

                    // Initial and MaxCount are inclusive row positions, newest first, not a page
                    // size. For example, Initial 11 and MaxCount 20 return rows 11 to 20, the
                    // second page of ten.
                    strQry = "SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Commission], [Timestamp], [Source], [Comment] ";
                    strQry += " from tbl_AFL_Adm_Earn_Daily with (nolock) ";
                    strQry += " where [Timestamp] > @dtFrom and [Timestamp] <= @dtTo ";
                    if (oComm.Filter > 0)
                        strQry = strQry + " and [Source] = " + oComm.Filter.ToString();
                    strQry = strQry + " ) t WHERE RowNr BETWEEN " + oComm.Initial.ToString() + " AND " + oComm.MaxCount.ToString();

                    using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                    {
                        oCmd.Parameters.Add("@dtFrom", dtFrom);
                        oCmd.Parameters.Add("@dtTo", dtTo);
                        using (SqlDataReader oRead = oCmd.ExecuteReader())
                        {
                            while (oRead.Read())
                            {
                                // The check is on RowNr, which is never NULL, so every row in the
                                // window is added.
                                if (!oRead.IsDBNull(0))
                                {
                                    AFL_OVL_COMM_DAILY oDailyComm = new AFL_OVL_COMM_DAILY();
                                    oDailyComm.Comm = Convert.ToDouble(oRead.GetValue(1));
                                    DateTime dt = Convert.ToDateTime(oRead.GetValue(2));
                                    oDailyComm.oTm = GET_TIMESTAMP(dt);
                                    oDailyComm.Src = Convert.ToInt32(oRead.GetValue(3));
                                    oDailyComm.Comment = Convert.ToString(oRead.GetValue(4));

                                    oRet.lstComm.Add(oDailyComm);
                                }
                            }
                        }
                    }
                }


                // This branch sets no Src or Comment, so those fields keep their defaults for
                // level-income rows.
                if (oComm.oSrc == 2)
                {
                    string strQry =
                       "Select count(*) from tbl_AFL_Adm_Lvl_Daily with (nolock) where " +
                       " [Timestamp] > @dtFrom and [Timestamp] <= @dtTo ";

                    using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                    {
                        oCmd.Parameters.Add("@dtFrom", dtFrom);
                        oCmd.Parameters.Add("@dtTo", dtTo);
                        using (SqlDataReader oRead = oCmd.ExecuteReader())
                        {
                            while (oRead.Read())
                            {
                                if (!oRead.IsDBNull(0))
                                    oRet.Count = Convert.ToInt32(oRead.GetValue(0));
                            }
                        }
                    }


                    strQry = "SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Commission], [Timestamp]  ";
                    strQry += " from tbl_AFL_Adm_Lvl_Daily with (nolock) ";
                    strQry += " where [Timestamp] > @dtFrom and [Timestamp] <= @dtTo ";
                    strQry = strQry + " ) t WHERE RowNr BETWEEN " + oComm.Initial.ToString() + " AND " + oComm.MaxCount.ToString();

                    using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                    {
                        oCmd.Parameters.Add("@dtFrom", dtFrom);
                        oCmd.Parameters.Add("@dtTo", dtTo);
                        using (SqlDataReader oRead = oCmd.ExecuteReader())
                        {
                            while (oRead.Read())
                            {
                                if (!oRead.IsDBNull(0))
                                {
                                    AFL_OVL_COMM_DAILY oDailyComm = new AFL_OVL_COMM_DAILY();
                                    oDailyComm.Comm = Convert.ToDouble(oRead.GetValue(1));
                                    DateTime dt = Convert.ToDateTime(oRead.GetValue(2));
                                    oDailyComm.oTm = GET_TIMESTAMP(dt);

                                    oRet.lstComm.Add(oDailyComm);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e0)
            {
                oLogMsg.logMsg("GET_ADM_AFL_DAILY_COMM " + e0.Message.ToString(), LogItemSeverity.Error);
            }

            return oRet;
        }

        /// <summary>
        /// Passes the request straight to the wallet API and returns its response unchanged.
        /// </summary>
        public STRUCT_MASTER.CMT_TRANS_RESP MAKE_WALLET_TRANS_INSTANT(STRUCT_MASTER.CMT_TRANS_REQ oReq)
        {
            return oWalletAPI.MAKE_WALLET_TRANS_INSTANT(oReq);
        }


        /// <summary>
        /// Takes the transaction list from the wallet API's snapshot call and puts one referral
        /// record per entry on quReferObj, with Busi and Profile copied and Refer, Referby and Lot
        /// set to 0. The queue consumer does the real work. There is no try block here, so a
        /// failure in the API call or a null list reaches the caller.
        /// </summary>
        public void INTIALIZE_WLT_SNAP()
        {
            List<STRUCT_MASTER.WLT_RET_USER_TRANS> lstTran = oWalletAPI.INTIALIZE_WLT_SNAP1();

            for (int Cnt = 0; Cnt < lstTran.Count; Cnt++)
            {
                STRUCT_MASTER.WLT_RET_USER_TRANS oTrans = lstTran[Cnt];
                StructCRMLib.TRX_IB_REFER oRefer = new StructCRMLib.TRX_IB_REFER();
                oRefer.Refer = 0;
                oRefer.Referby = 0;
                oRefer.Busi = oTrans.Busi;
                oRefer.Lot = 0;
                oRefer.Profile = oTrans.Profile;
                quReferObj.Enqueue(oRefer);

                // Waits 100 ms after each entry, so 50 entries take at least 5 seconds on the
                // calling thread.
                Thread.Sleep(100);
            }

        }

        /// <summary>
        /// Loads the referral business figures for the profile whose id is in oParam.Reserve1,
        /// matched on MasterId in tbl_IBReferal. Both lists are created empty and nothing here
        /// fills them. With no matching row the figures stay at their defaults. A Reserve1 that
        /// cannot convert to an int throws, is logged, and the object is returned with its lists
        /// already created.
        /// </summary>
        public AFL_CLNT_DSH_BCH GET_CLNT_DSH_BCH(AFL_IN_PARAM oParam)
        {
            AFL_CLNT_DSH_BCH oClntDshBch = new AFL_CLNT_DSH_BCH();
            try
            {
                if (oParam == null) return oClntDshBch;

                // Convert.ToInt32 on a string such as "1024" gives 1024; a null string gives 0,
                // which then matches MasterId 0.
                int Login = Convert.ToInt32(oParam.Reserve1);

                oClntDshBch.lstChrt = new List<AFL_CLNT_CHRT_COMM>();
                oClntDshBch.lstComm = new List<AFL_CLNT_OVL_COMM>();

                string strQry =
                  "Select [TotalBusiness], [TotalRefer], [SelfBusiness], [DirectBusiness], [DirectRefer] from tbl_IBReferal with (nolock) ";
                strQry += " where MasterId = @Profile";

                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    oCmd.Parameters.Add("@Profile", Login);
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            oClntDshBch.T_Business = Convert.ToDouble(oRead.GetValue(0));
                            oClntDshBch.T_Refer = Convert.ToInt32(oRead.GetValue(1));
                            oClntDshBch.S_Business = Convert.ToDouble(oRead.GetValue(2));
                            oClntDshBch.D_Business = Convert.ToDouble(oRead.GetValue(3));
                            oClntDshBch.D_Refer = Convert.ToInt32(oRead.GetValue(4));
                        }
                    }
                }
            }
            catch (Exception e0)
            {
                oLogMsg.logMsg("GET_CLNT_DSH_BCH " + e0.Message.ToString(), LogItemSeverity.Error);
            }

            return oClntDshBch;
        }

        /// <summary>
        /// Replays cash-back earnings for every day of balance snapshots. It starts at the earliest
        /// snapshot timestamp and steps forward one day at a time until the next step would reach
        /// 00:10 UTC today. Each day it reads positive-balance rows for accounts tagged BALANCE and
        /// queues one CASH_BACK commission per row on quAFL_DB. Nothing here records which days
        /// were already processed, so each call queues earnings again from the earliest snapshot.
        /// There is no try block, so a database error ends the run and reaches the caller.
        /// </summary>
        public void BACKFILL_CALC_CB_LVL()
        {
            // Tier table keyed by the lower bound of each balance band (1, 20001, 50001, 100001,
            // 500001) with rates from 0.10 to 0.20. The keys are doubles because the lookup below
            // compares them with a balance.
            Hashtable htBCkLvl = new Hashtable();
            htBCkLvl.Add(1d, 0.10);
            htBCkLvl.Add(20001d, 0.12);
            htBCkLvl.Add(50001d, 0.14);
            htBCkLvl.Add(100001d, 0.16);
            htBCkLvl.Add(500001d, 0.20);

            // Stays false when the snapshot table is empty, and then nothing is queued.
            bool isThere = false;

            DateTime balDate = DateTime.Now.ToUniversalTime();
            string strQry = "Select TOP 1 [timestamp] from tbl_WLT_User_Bal_Snap_T with (nolock) ORDER BY [timestamp] ASC";
            using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
            {
                using (SqlDataReader oRead = oCmd.ExecuteReader())
                {
                    if (oRead.Read())
                    {
                        balDate = Convert.ToDateTime(oRead.GetValue(0));
                        isThere = true;
                    }
                }
            }

            if (isThere)
            {
                DateTime dtToday = DateTime.Now.ToUniversalTime();
                dtToday = new DateTime(dtToday.Year, dtToday.Month, dtToday.Day, 0, 10, 0);

                // The day step keeps the time of day of the earliest snapshot. If it was taken at
                // 00:05, every later day is matched at exactly 00:05, and the loop ends at today's
                // 00:05 because that is before 00:10.
                while (true)
                {
                    if (balDate < dtToday)
                    {
                        strQry = " Select oLmt.Loginid, oLmt.Account, oUserSnap.Balance, oUserSnap.Min_Bal, oUserSnap.Max_Bal from tbl_User_Account_Lmt oLmt, tbl_WLT_User_Bal_Snap_T oUserSnap where ";
                        // The timestamp must match exactly, so snapshots taken at any other time
                        // of day are skipped.
                        strQry += " oLmt.Account = oUserSnap.Account and oLmt.Tag = 'BALANCE' AND oUserSnap.Balance > 0 and oUserSnap.[Timestamp] = @Timestamp ";
                        strQry += " order by LoginId asc ";
                        using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                        {
                            oCmd.Parameters.Add("@Timestamp", balDate);
                            using (SqlDataReader oRead = oCmd.ExecuteReader())
                            {
                                while (oRead.Read())
                                {
                                    if (!oRead.IsDBNull(0))
                                    {
                                        STRUCT_MASTER.WLT_CB_INFO oCBInfo = new STRUCT_MASTER.WLT_CB_INFO();
                                        oCBInfo.Login = Convert.ToInt32(oRead.GetValue(0));
                                        oCBInfo.Account = Convert.ToString(oRead.GetValue(1));
                                        // Convert.ToInt32 rounds to the nearest whole number, so a
                                        // minimum of 20000.6 becomes 20001 and falls in the next
                                        // tier.
                                        oCBInfo.Bal = Convert.ToInt32(oRead.GetValue(2));
                                        oCBInfo.Min = Convert.ToInt32(oRead.GetValue(3));
                                        oCBInfo.Max = Convert.ToInt32(oRead.GetValue(4));
                                        oCBInfo.dtTm = balDate;

                                        // The tier of the snapshot minimum sets the rate; each
                                        // snapshot row yields at most one earning.
                                        double bkPer;
                                        double bkAmt = GET_TIER_BELOW(htBCkLvl, oCBInfo.Min, out bkPer);
                                            if (bkAmt > 0)
                                            {
                                                // The earning is the snapshot minimum times the
                                                // rate, divided by 100 and rounded to cents. If
                                                // bkPer came back as 0.12, a minimum of 30000 would
                                                // give 30000 * 0.12 / 100 = 36.
                                                double EarnComm = Math.Round((oCBInfo.Min * bkPer) / 100, 2);

                                                if (EarnComm > 0)
                                                {
                                                    StructCRMLib.AFL_USER_EARN oEarn = new AFL_USER_EARN();
                                                    oEarn.Profile = oCBInfo.Login;
                                                    // The comment shows the snapshot maximum, while the
                                                    // amount is based on the minimum.
                                                    oEarn.Comment = "Commission generated on balance @" + oCBInfo.Max.ToString();
                                                    oEarn.oSource = AFL_COMMISSION_SOURCE.CASH_BACK;
                                                    oEarn.oTm = GET_TIMESTAMP(balDate);
                                                    oEarn.Comm = EarnComm;

                                                    StructCRMLib.ADL_DB_CFG oQry = new ADL_DB_CFG();
                                                    oQry.Type = AFL_DB_TYPE.COMMISSION_AFFILIATE;
                                                    oQry.Data = oEarn;

                                                    // Queued rather than written here; the record is
                                                    // stamped with the snapshot time, not the time of
                                                    // the run.
                                                    quAFL_DB.Enqueue(oQry);
                                                }
                                            }

                                    }
                                }
                            }
                        }

                        balDate = balDate.AddDays(1); //Add 1 day for next loop
                    }
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Returns one page of per-profile IB earnings between dtFrom and dtTo, both used as given
        /// and both inclusive. Count covers every row in the range, and Tm is the end of the range.
        /// Email and first name come from the in-memory ht_UserProfile cache; profiles not in it
        /// keep those fields unset. A null oFilter throws at the first line, is logged, and the
        /// result comes back with lstEarn still null.
        /// </summary>
        public TRX_IB_ADM_PRO_EARN_DAILY_ALL GET_ADM_IB_PROFILE_COMM_BY_RANGE(FILTER_INFO oFilter)
        {
            TRX_IB_ADM_PRO_EARN_DAILY_ALL oEarnArry = new TRX_IB_ADM_PRO_EARN_DAILY_ALL();
            try
            {
                Int64 FilterValue = 0;
                if (oFilter.oType == FILTER_TYPE.PROFILE)
                    FilterValue = Convert.ToInt64(oFilter.Value);

                oEarnArry.lstEarn = new List<TRX_IB_ADM_PROFILE_EARN_DAILY>();
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);

                string strQry =
                   " SELECT count(*) from tbl_IB_Earn with (nolock)  where [Timestamp] >= @dtFrom and  [Timestamp] <= @dtTo  ";

                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    oCmd.Parameters.Add("@dtFrom", dtFrom);
                    oCmd.Parameters.Add("@dtTo", dtTo);
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            oEarnArry.Count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }
                oEarnArry.Tm = GET_TIMESTAMP(dtTo);

                strQry = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Profile], Commission, FromCount from tbl_IB_Earn with (nolock) ";
                strQry += "  where [Timestamp] >= @dtFrom and  [Timestamp] <= @dtTo ";
                // Same inclusive, newest-first row window as the other reports: Initial 1 and
                // MaxCount 25 give the 25 latest rows.
                strQry = strQry + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();


                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    oCmd.Parameters.Add("@dtFrom", dtFrom);
                    oCmd.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                TRX_IB_ADM_PROFILE_EARN_DAILY oEarn = new TRX_IB_ADM_PROFILE_EARN_DAILY();
                                oEarn.oUser = new TRX_USER_SNAP();
                                oEarn.oUser.UserID = Convert.ToInt32(oRead.GetValue(1));

                                if (ht_UserProfile.Contains(oEarn.oUser.UserID))
                                {
                                    StructCRMLib.TRX_PROFILE oProfile = (StructCRMLib.TRX_PROFILE)ht_UserProfile[oEarn.oUser.UserID];
                                    oEarn.oUser.Email = oProfile.Email;
                                    oEarn.oUser.Name = oProfile.First;
                                }

                                oEarn.Comm = Convert.ToDouble(oRead.GetValue(2));
                                oEarn.Count = Convert.ToInt32(oRead.GetValue(3));

                                oEarnArry.lstEarn.Add(oEarn);
                            }
                        }
                    }
                }
            }
            catch (Exception e0)
            {
                oLogMsg.logMsg("GET_ADM_IB_PROFILE_COMM_BY_RANGE " + e0.Message.ToString(), LogItemSeverity.Error);
            }
            return oEarnArry;
        }


        /// <summary>
        /// Returns the overall IB admin commission, the number of daily earning rows in the range,
        /// and one page of those rows. Total is summed only over the returned page while Count
        /// covers the whole range. For example, a range of 40 days read 10 at a time gives Count 40
        /// and Total for just those 10 days. A null filter returns the empty list with every number
        /// at 0.
        /// </summary>
        public TRX_IB_ADM_EARN_ALL GET_ADM_IB_COMM_BY_RANGE(FILTER_INFO oFilter)
        {
            TRX_IB_ADM_EARN_ALL oEarnArry = new TRX_IB_ADM_EARN_ALL();
            oEarnArry.lstEarn = new List<TRX_IB_ADM_EARN>();
            try
            {
                if (oFilter == null) return oEarnArry;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                // Only the end is pushed to 23:59:59; dtFrom keeps whatever time of day the
                // caller's string held.
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                string strQry = "select Commission from [tbl_IB_Adm_Earn_Ovl] with (nolock) ";

                //---------- overall -----------------
                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        // Only the first row of tbl_IB_Adm_Earn_Ovl is read.
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                oEarnArry.OvlAll = Convert.ToDouble(oRead.GetValue(0));
                        }
                    }
                }

                //-------- counter 
                strQry = "Select count(*) from tbl_IB_Adm_Daily_Earn with (nolock) where [Timestamp] >= @dtFrom and [Timestamp] <= @dtTo";

                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    oCmd.Parameters.Add("@dtFrom", dtFrom);
                    oCmd.Parameters.Add("@dtTo", dtTo);
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                oEarnArry.Count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }

                // Daily commission
                strQry = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, Commission, FromCount, [Timestamp] from tbl_IB_Adm_Daily_Earn ";
                strQry += " with (nolock) ";
                strQry += "  where [Timestamp] >= @dtFrom and [Timestamp] <= @dtTo ";
                strQry = strQry + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();

                using (SqlCommand oCmd = new SqlCommand(strQry, oConnection))
                {
                    oCmd.Parameters.Add("@dtFrom", dtFrom);
                    oCmd.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                TRX_IB_ADM_EARN oEarn = new TRX_IB_ADM_EARN();

                                oEarn.Comm = Convert.ToDouble(oRead.GetValue(1));
                                oEarn.Count = Convert.ToInt32(oRead.GetValue(2));

                                // Summed in the order rows are read, newest first, as each row is
                                // added to the page.
                                oEarnArry.Total += oEarn.Comm;


                                DateTime dt = Convert.ToDateTime(oRead.GetValue(3));

                                oEarn.Tm = GET_TIMESTAMP(dt);


                                oEarnArry.lstEarn.Add(oEarn);
                            }
                        }
                    }
                }
            }
            catch (Exception e0)
            {
                oLogMsg.logMsg("GET_ADM_IB_COMM_BY_RANGE " + e0.Message.ToString(), LogItemSeverity.Error);
            }

            return oEarnArry;
        }

        /// <summary>
        /// Rebuilds per-day trading statistics for every account in ht_IB_Profile_Account over
        /// about the last 60 days. For each account it walks from 00:01 sixty days ago to 23:59
        /// today UTC, one day per step, asks the MT5 manager for that day's deals, and totals them
        /// into a CMT_USER_STAT. Days with at least one deal are put on quUser_Stat with the day's
        /// start as their time. The whole run is in one try, so a failure on any account stops all
        /// the accounts after it.
        /// </summary>
        public void IMPORT_USER_STAT_FROM_START()
        {
            try
            {
                DateTime dtTo = DateTime.Now.ToUniversalTime();
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 0);
                DateTime dtFrom = dtTo.AddDays(-60);
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 1, 0);

                foreach (DictionaryEntry oLogin in ht_IB_Profile_Account)
                {
                    Int64 Account = Convert.ToInt64(oLogin.Key);

                    StructCRMLib.IB_PROFILE_ACCOUNT oProAcc = (StructCRMLib.IB_PROFILE_ACCOUNT)oLogin.Value;

                    DateTime StartDtTo = dtFrom;

                    // Sixty days back through today is 61 steps, and with the one-second pause
                    // each account takes at least 61 seconds.
                    while (dtFrom < dtTo)
                    {
                        StructCRMLib.CMT_USER_STAT_TM oStatTm = new StructCRMLib.CMT_USER_STAT_TM();
                        oStatTm.oStat = new StructCRMLib.CMT_USER_STAT();
                        oStatTm.dtTm = dtTo;
                        oStatTm.oStat.Dept = 0;
                        oStatTm.oStat.Lot = 0;
                        oStatTm.oStat.NetPL = 0;
                        oStatTm.oStat.WDraw = 0;
                        oStatTm.oStat.Loss = 0;

                        oStatTm.oStat.Account = Account;
                        oStatTm.oStat.Profile = oProAcc.Profile;

                        // Each query covers one calendar day, from 00:01 of the current day to
                        // 23:59 of the same day.
                        DateTime dtToLoop = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 23, 59, 0);

                        StructNxLib.USER_DEAL_ALL oTrans = oMT5Manager.GET_IB_USER_DEALS(Account,  dtFrom.ToString("yyyy-MM-dd HH:mm:ss"), dtToLoop.ToString("yyyy-MM-dd HH:mm:ss"), ManagerIndex);

                        for (int Count = 0; Count < oTrans.lstDeal.Count; Count++)
                        {
                            StructNxLib.USER_DEAL oDeal = oTrans.lstDeal[Count];
                            // Deals of this sub type add their lots and split profit by sign. For
                            // example, deals of +50 and -20 give Profit 50, Loss -20 and NetPL 30.
                            // Volume 25000 gives 2.5 lots after dividing by 10000 and rounding to
                            // two places.
                            if (oDeal.oSubType == StructNxLib.BALANCE_CREDIT.TYPE_WRITEUP)
                            {
                                double lot = oDeal.Volume / 10000.0;
                                lot = Math.Round(lot, 2);

                                // A profit of exactly 0 goes to Loss, which leaves both totals
                                // unchanged.
                                if (oDeal.Profit <= 0)
                                    oStatTm.oStat.Loss += oDeal.Profit;
                                else
                                    oStatTm.oStat.Profit += oDeal.Profit;

                                oStatTm.oStat.Lot += lot;

                                oStatTm.oStat.NetPL = oStatTm.oStat.Profit + oStatTm.oStat.Loss;
                            }

                            // Deals of this sub type are split by sign into Dept for positive
                            // amounts and WDraw for zero or negative ones; they do not change lots
                            // or NetPL.
                            if (oDeal.oSubType == StructNxLib.BALANCE_CREDIT.TYPE_DEPOSIT)
                            {
                                double profit = oDeal.Profit;

                                if (oDeal.Profit <= 0)
                                    oStatTm.oStat.WDraw += oDeal.Profit;
                                else
                                    oStatTm.oStat.Dept += oDeal.Profit;
                            }
                        }

                        // Days with no deals are not queued, so the queue gets no zero rows for
                        // quiet days.
                        if (oTrans.lstDeal.Count > 0)
                        {
                            // Replaces the range end set earlier with the start of the day being
                            // reported.
                            oStatTm.dtTm = dtFrom;
                            quUser_Stat.Enqueue(oStatTm);
                        }

                        dtFrom = dtFrom.AddDays(1);
                        Thread.Sleep(1000);
                    }

                    dtFrom = StartDtTo;
                }

            }
            catch (Exception e0)
            {
                oLogMsg.logMsg("IMPORT_USER_STAT_FROM_START " + e0.Message.ToString(), LogItemSeverity.Error);
            }
        }

    }
}
