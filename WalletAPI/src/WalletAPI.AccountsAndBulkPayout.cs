/*
 * Handles admin ledger reporting, cached account lookups and bulk payout records for the partial
 * WalletAPI class, using the shared connection oConnection and in-memory hashtables filled
 * elsewhere in the class. Every database method first calls InitializeDB when the connection state
 * is not Open, then runs parameterized SqlCommands one after another on that single connection.
 * Every public method wraps its work in try/catch, logs any exception through oLogMsg and returns
 * whatever result object it had built so far, so callers get default or partial results rather
 * than exceptions. Bulk payouts flow through MAKE_BULK_PAYOUT (one file row plus payout rows),
 * GET_BULK_FILE_BY_USER_ID and GET_BULK_PAYOUT_BY_USER_ID (listing them), and
 * UPDATE_ADM_BULK_TRANS (changing one payout's status, receipt and out reference by ID).
 */
using System;
using System.Data.SqlClient;
using LoggerNxLib;
using System.Collections;
using System.Data;
using System.IO;
using Newtonsoft.Json;

using MailerNxLib;
using System.IO.IsolatedStorage;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Returns one page of ledger rows for all accounts carrying a given tag, each row stamped
        /// with the running Balance and Pending after it is applied. It starts from a snapshot
        /// taken after the window start, replays the rows before the page to carry those totals
        /// forward, then applies the page rows. Count holds the total number of ledger rows in the
        /// window, for the caller's paging.
        /// </summary>
        public STRUCT_MASTER.CMT_USER_LEDGER_ADM_ALL GET_ADM_LEDGER_BY_TAG(STRUCT_MASTER.WLT_FILTER_INFO oFilter)
        {
            STRUCT_MASTER.CMT_USER_LEDGER_ADM_ALL oStatus = new STRUCT_MASTER.CMT_USER_LEDGER_ADM_ALL();
            // The list is created before any check, so a null filter or a failed query still gives
            // callers an empty list instead of null.
            oStatus.lstLedgerADM = new System.Collections.Generic.List<STRUCT_MASTER.CMT_USER_LEDGER_ADM>();
            try
            {
                if (oFilter == null) return oStatus;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // The from day is clamped to 00:00:01 and the to day to 23:59:59; because the
                // queries below use strict > and <, only rows strictly between those two instants
                // are included.
                DateTime FromDate = Convert.ToDateTime(oFilter.dtFrom);
                FromDate = new DateTime(FromDate.Year, FromDate.Month, FromDate.Day, 0, 0, 1);

                DateTime ToDate = Convert.ToDateTime(oFilter.dtTo);
                ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day, 23, 59, 59);

                // A null Reserve1 becomes an empty string so the @Tag parameter always carries a
                // string value.
                string Tag = oFilter.Reserve1 ?? "";
                double Balance = 0;
                double Pending = 0;
                // Opening totals come from the earliest snapshot for this tag taken strictly after
                // FromDate; when no snapshot row exists, Balance and Pending stay at 0.
                string sqlbal = "select top 1 Balance, Pending from tbl_WLT_Adm_Snap_TM with (nolock) where [Timestamp] > @dtTime ";
                sqlbal = sqlbal + " and [TAG] = @Tag";
                sqlbal += " ORDER BY [Timestamp] asc";
                using (SqlCommand cmd1 = new SqlCommand(sqlbal, oConnection))
                {
                    cmd1.Parameters.Add("@dtTime", FromDate);
                    cmd1.Parameters.Add("@Tag", Tag);
                    using (SqlDataReader oReader = cmd1.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            // Only column 0 is null-checked; Pending is read only when Balance is
                            // present.
                            if (!oReader.IsDBNull(0))
                            {
                                Balance = Convert.ToDouble(oReader.GetValue(0));
                                Pending = Convert.ToDouble(oReader.GetValue(1));
                            }
                        }
                    }
                }
                oStatus.OpenBalance = Balance;
                oStatus.OpenPending = Pending;
                // Counts ledger rows of every status in the window, while the page below keeps
                // only SUCCESS and PENDING rows, so Count can exceed the number of rows the caller
                // can page through.
                string sqlCount = "Select count(*) from tbl_UserLedger oLedger with(nolock), tbl_User_Account_Lmt oUsrLmt with (nolock) where ";
                sqlCount = sqlCount + " oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo and oUsrLmt.Account = oLedger.Account and oUsrLmt.[TAG] = @Tag";
                using (SqlCommand cmd2 = new SqlCommand(sqlCount, oConnection))
                {
                    cmd2.Parameters.Add("@dtFrom", FromDate);
                    cmd2.Parameters.Add("@dtTo", ToDate);
                    cmd2.Parameters.Add("@Tag", Tag);
                    using (SqlDataReader oReader = cmd2.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0)) oStatus.Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                //initial
                if (oFilter.Initial > 0)
                {
                    // Initial is the 1-based row number where the page starts, so the Initial - 1
                    // rows before it are replayed to bring the totals up to the page start; for
                    // example Initial 21 replays the first 20 rows, and Initial 1 gives TOP 0 and
                    // replays nothing. The ORDER BY here matches the ROW_NUMBER ordering below,
                    // which keeps the replayed rows exactly those ahead of the page.
                    int Count1 = oFilter.Initial - 1;
                    string sql_bal = "select top " + Count1.ToString() + " oLedger.[Status], oLedger.[Amount], oLedger.[Debit_Credit] from tbl_UserLedger oLedger, tbl_User_Account_Lmt oLim where oLedger.Account = oLim.Account ";
                    sql_bal += " and oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo ";
                    sql_bal = sql_bal + "and oLim.Tag = @Tag order by oLedger.CreatedOn asc, oLedger.LedgerId asc";
                    using (SqlCommand cmd4 = new SqlCommand(sql_bal, oConnection))
                    {
                        cmd4.Parameters.Add("@dtFrom", FromDate);
                        cmd4.Parameters.Add("@dtTo", ToDate);
                        cmd4.Parameters.Add("@Tag", Tag);
                        using (SqlDataReader oRead = cmd4.ExecuteReader())
                        {
                            while (oRead.Read())
                            {
                                if (!oRead.IsDBNull(0))
                                {
                                    STRUCT_MASTER.CMT_STATUS oSts = (STRUCT_MASTER.CMT_STATUS)Convert.ToInt32(oRead.GetValue(0));
                                    double Amt = Convert.ToDouble(oRead.GetValue(1));
                                    STRUCT_MASTER.CMT_DEBIT_CREDIT oDbt = (STRUCT_MASTER.CMT_DEBIT_CREDIT)Convert.ToInt32(oRead.GetValue(2));
                                    // Only SUCCESS rows move Balance and only PENDING rows move
                                    // Pending; rows of any other status leave both totals
                                    // unchanged.
                                    if (oSts == STRUCT_MASTER.CMT_STATUS.SUCCESS || oSts == STRUCT_MASTER.CMT_STATUS.PENDING)
                                    {
                                        if (oDbt == STRUCT_MASTER.CMT_DEBIT_CREDIT.DEBIT)
                                        {
                                            if (oSts == STRUCT_MASTER.CMT_STATUS.SUCCESS)
                                                Balance = Balance - Amt;
                                            if (oSts == STRUCT_MASTER.CMT_STATUS.PENDING)
                                                Pending = Pending - Amt;
                                        }
                                        if (oDbt == STRUCT_MASTER.CMT_DEBIT_CREDIT.CREDIT)
                                        {
                                            if (oSts == STRUCT_MASTER.CMT_STATUS.SUCCESS)
                                                Balance = Balance + Amt;
                                            if (oSts == STRUCT_MASTER.CMT_STATUS.PENDING)
                                                Pending = Pending + Amt;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Pages by ROW_NUMBER over CreatedOn then LedgerId. BETWEEN is inclusive and
                // MaxCount is the last row number, not a page size: Initial 21 with MaxCount 40
                // returns rows 21 through 40. Both values are integers written straight into the
                // SQL text; the dates and tag go in as parameters.
                string sql = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oLedger.CreatedOn asc, oLedger.LedgerId asc) RowNr, oLedger.[LedgerId], oLedger.[LoginId], oLedger.[Account], oLedger.[Status], oLedger.[Source], ";
                sql += " oLedger.[TransType], oLedger.[Amount], oLedger.[Fee], oLedger.[Debit_Credit], oLedger.[Reference],oLedger.[Remarks_Client], oLedger.[Remarks_Admin], ";
                sql += "oLedger.[Remarks_Trans], oLedger.[CreatedOn], oLedger.[ScheduledOn],  ";
                sql += " oLedger.[ExchRate], oUser.First, oUser.Last, oUser.Email, oUser.[Phone] from tbl_UserLedger oLedger , tbl_Users oUser, tbl_User_Account_Lmt oUsrLmt ";
                sql = sql + " where oLedger.LoginId = oUser.ProfileID and oUsrLmt.Account = oLedger.Account and oUsrLmt.[TAG] = @Tag and ";
                sql += " oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn < @dtTo  ";
                sql = sql + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();

                using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", FromDate);
                    cmd.Parameters.Add("@dtTo", ToDate);
                    cmd.Parameters.Add("@Tag", Tag);
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            // Column 0 is RowNr, which ROW_NUMBER always fills, so this check lets
                            // every row through.
                            if (!oReader.IsDBNull(0))
                            {
                                STRUCT_MASTER.CMT_USER_LEDGER_ADM oStatsData = new STRUCT_MASTER.CMT_USER_LEDGER_ADM();
                                oStatsData.oTrans = new STRUCT_MASTER.CMT_USER_TRANS();
                                oStatsData.oTrans.LedgerId = Convert.ToInt32(oReader.GetValue(1));
                                oStatsData.oTrans.LoginId = Convert.ToInt32(oReader.GetValue(2));
                                oStatsData.oTrans.Account = Convert.ToString(oReader.GetValue(3));
                                oStatsData.oTrans.Status = (STRUCT_MASTER.CMT_STATUS)Convert.ToInt32(oReader.GetValue(4));
                                // Rows of other statuses still take up a row number but are not
                                // added, so a page can hold fewer than MaxCount - Initial + 1
                                // entries.
                                if (oStatsData.oTrans.Status == STRUCT_MASTER.CMT_STATUS.SUCCESS || oStatsData.oTrans.Status == STRUCT_MASTER.CMT_STATUS.PENDING)
                                {
                                    oStatsData.oTrans.Source = (STRUCT_MASTER.CMT_SOURCE)Convert.ToInt32(oReader.GetValue(5));
                                    oStatsData.oTrans.Trans_type = (STRUCT_MASTER.CMT_TRANS_TYPE)Convert.ToInt32(oReader.GetValue(6));
                                    oStatsData.oTrans.Amount = Convert.ToDouble(oReader.GetValue(7));
                                    oStatsData.oTrans.Fee = Convert.ToDouble(oReader.GetValue(8));
                                    oStatsData.oTrans.Trans_Source = (STRUCT_MASTER.CMT_DEBIT_CREDIT)Convert.ToInt32(oReader.GetValue(9));
                                    oStatsData.oTrans.Reference = Convert.ToString(oReader.GetValue(10));
                                    oStatsData.oTrans.Remarks_Client = Convert.ToString(oReader.GetValue(11));
                                    oStatsData.oTrans.Remarks_Admin = Convert.ToString(oReader.GetValue(12));
                                    oStatsData.oTrans.Remarks_Trans = Convert.ToString(oReader.GetValue(13));
                                    // Column 15 (ScheduledOn), column 16 (ExchRate) and column 18
                                    // (Last) are selected but not read; Name is filled from column
                                    // 17 (First) alone.
                                    DateTime dt1 = Convert.ToDateTime(oReader.GetValue(14));
                                    oStatsData.oTrans.CreatedOn = dt1.ToString("yyyy-MM-dd HH:mm:ss");
                                    oStatsData.Name = Convert.ToString(oReader.GetValue(17));
                                    oStatsData.Email = Convert.ToString(oReader.GetValue(19));
                                    oStatsData.Phone = Convert.ToString(oReader.GetValue(20));
                                    // Applies the same debit/credit rule as the replay loop, so
                                    // totals continue seamlessly from the replayed rows into the
                                    // page.
                                    if (oStatsData.oTrans.Trans_Source == STRUCT_MASTER.CMT_DEBIT_CREDIT.DEBIT)
                                    {
                                        if (oStatsData.oTrans.Status == STRUCT_MASTER.CMT_STATUS.SUCCESS)
                                            Balance = Balance - oStatsData.oTrans.Amount;
                                        if (oStatsData.oTrans.Status == STRUCT_MASTER.CMT_STATUS.PENDING)
                                            Pending = Pending - oStatsData.oTrans.Amount;
                                    }
                                    if (oStatsData.oTrans.Trans_Source == STRUCT_MASTER.CMT_DEBIT_CREDIT.CREDIT)
                                    {
                                        if (oStatsData.oTrans.Status == STRUCT_MASTER.CMT_STATUS.SUCCESS)
                                            Balance = Balance + oStatsData.oTrans.Amount;
                                        if (oStatsData.oTrans.Status == STRUCT_MASTER.CMT_STATUS.PENDING)
                                            Pending = Pending + oStatsData.oTrans.Amount;
                                    }
                                    // Each entry stores the totals after its own amount is
                                    // applied: with an opening Balance of 100, a replayed SUCCESS
                                    // credit of 50 gives 150, and a page SUCCESS debit of 30 is
                                    // returned with Balance 120.
                                    oStatsData.Balance = Balance;
                                    oStatsData.Pending = Pending;
                                    oStatus.lstLedgerADM.Add(oStatsData);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {

                // If an exception occurs partway through reading, the rows already added are still
                // returned, along with whatever Count and opening totals had been set.
                oLogMsg.logMsg("GET_ADM_LEDGER " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oStatus;
        }

        /// <summary>
        /// Looks the account up only in the ht_User_Account_Info cache, with no database query.
        /// Balance -1 and an empty Account mark the not-found result, which is also returned for a
        /// null request or any exception.
        /// </summary>
        public STRUCT_MASTER.CMT_USER_ACCOUNT_INFO GET_USER_ACCOUNT(STRUCT_MASTER.CMT_PARAM_USER_ACCOUNT oAccountInfo)
        {
            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oUserInfo = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO();
            oUserInfo.Balance = -1;
            oUserInfo.Account = "";
            try
            {
                if (oAccountInfo == null) return oUserInfo;
                // A null Account key makes Hashtable.Contains throw ArgumentNullException; the
                // catch logs it and the not-found default is returned.
                if (ht_User_Account_Info.Contains(oAccountInfo.Account))
                    oUserInfo = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oAccountInfo.Account];
            }
            catch (Exception Ex)
            {

                oLogMsg.logMsg("GET_USER_ACCOUNT: " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oUserInfo;
        }

        /// <summary>
        /// Picks the user's wallet in the requested currency, falling back to the user's USD
        /// wallet, and returns an empty string when neither exists. ExchCurr is set to the chosen
        /// wallet's currency and is left as the caller passed it when nothing is found. The lookup
        /// chains ht_Wallet_Users by UserID to the user's email, upper-cased, then to that email's
        /// account list in ht_User_Accounts.
        /// </summary>
        public string GET_USER_DEFAULT_WALLET(int UserID, string Currency, ref string ExchCurr)
        {
            string Account = "";
            try
            {
                string AccountUSD = "";
                string AccountPOC = "";
                if (ht_Wallet_Users.Contains(UserID))
                {
                    STRUCT_MASTER.CMT_USER_INFO oUserInfo = (STRUCT_MASTER.CMT_USER_INFO)ht_Wallet_Users[UserID];
                    string strUser = oUserInfo.oContact.Email.ToUpper();
                    if (ht_User_Accounts.Contains(strUser))
                    {
                        ArrayList alAccounts = (ArrayList)ht_User_Accounts[strUser];
                        // Every account is checked with no early exit, so when several accounts
                        // share a currency the last one in the list wins. Currency comparison
                        // ignores case through ToUpper on both sides.
                        for (int i = 0; i < alAccounts.Count; i++)
                        {
                            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oAccountInfo = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)alAccounts[i];
                            // A null Currency throws here; the exception is logged and an empty
                            // account is returned.
                            if (oAccountInfo.Currency.ToUpper() == Currency.ToUpper())
                                AccountPOC = oAccountInfo.Account;
                            if (oAccountInfo.Currency.ToUpper() == "USD")
                                AccountUSD = oAccountInfo.Account;
                        }
                    }

                }
                // Example: with EUR and USD accounts, a request for EUR returns the EUR account
                // with ExchCurr "EUR", while a request for GBP returns the USD account with
                // ExchCurr "USD".
                if (AccountPOC.Length > 0)

                {
                    Account = AccountPOC;
                    ExchCurr = Currency;
                }
                else
                {
                    if (AccountUSD.Length > 0)
                    {
                        Account = AccountUSD;
                        ExchCurr = "USD";
                    }
                }

            }

            catch (Exception Ex)
            {
                oLogMsg.logMsg("GET_USER_DEFAULT_WALLET: " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return Account;
        }

        /// <summary>
        /// Records a bulk payout file and its payout lines without moving any money. It rejects a
        /// FileName the same user has already used, inserts one tbl_WLT_Bulk_File header row, and
        /// then inserts one tbl_WLT_Bulk_Payout row per request linked by FileID. Result counts the
        /// payout rows inserted, and MSG_USER reports success, "No Data" or a duplicate file name.
        /// </summary>
        public StructNxLib.Ret_INT MAKE_BULK_PAYOUT(STRUCT_MASTER.CMT_BULK_PAYOUT_ALL oBulkPayout)
        {
            StructNxLib.Ret_INT oResult = new StructNxLib.Ret_INT();
            oResult.Result = 0;
            try
            {
                if (oBulkPayout == null) return oResult;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // Every payout row is written with RemarkID 1, the same Status 1 as the file, and
                // an empty Receipt and OutReference; UPDATE_ADM_BULK_TRANS later changes these per
                // row.
                int Remarkid = 1;
                int Count = 0;
                string Receipt = "";
                string sqlupdate = "select count(*) from tbl_WLT_Bulk_File with (nolock) where [FileName] = @FileName and UserID = @UserID ";
                using (SqlCommand cmd1 = new SqlCommand(sqlupdate, oConnection))
                {
                    cmd1.Parameters.Add("@FileName", oBulkPayout.FileName);
                    cmd1.Parameters.Add("@UserID", oBulkPayout.Profile);
                    using (SqlDataReader oReader = cmd1.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                                Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                // count(*) is never negative, so this branch runs only when no file with this name
                // exists for this user.
                if (Count <= 0)
                {
                    if (oBulkPayout.lstPayout != null && oBulkPayout.lstPayout.Count != 0)
                    {
                        string Reference = GENERATE_REF();

                        // One UTC timestamp is shared by the file's CreatedOn and UpdatedOn and by
                        // every payout row's CreatedOn.
                        DateTime UpdatedOn = DateTime.Now.ToUniversalTime();
                        int FileID = 0;
                        string SQLBulk = "Insert into tbl_WLT_Bulk_File ( [Reference], [FileName], [Total_Amt_Req], [Total_Amt_Success], [Total_Amt_Failed], [Total_Trans_Req], [Total_Trans_Success], [Total_Trans_Failed], [Currency], [WalletID], ";
                        SQLBulk += " [WDraw_Source], [UserID], [CreatedOn], Status,[UpdatedOn] ) values (@Reference, @FileName, @Total_Amt_Req, @Total_Amt_Success, @Total_Amt_Failed, @Total_Trans_Req, @Total_Trans_Success, @Total_Trans_Failed, @Currency, @WalletID, ";
                        // SELECT @@IDENTITY returns the last identity value generated on this
                        // connection, which becomes FileID and ties each payout row to this file.
                        SQLBulk += " @WDraw_Source, @UserID, @CreatedOn, @Status,@UpdatedOn) ; SELECT @@IDENTITY as BulkID";

                        double Amount = 0;
                        int Status = 1;
                        using (SqlCommand cmd39 = new SqlCommand(SQLBulk, oConnection))
                        {
                            cmd39.Parameters.Add("@Reference", Reference);
                            cmd39.Parameters.Add("@FileName", oBulkPayout.FileName);
                            // All totals start at zero: Amount is 0, and Count must be 0 here
                            // because this branch requires Count <= 0.
                            cmd39.Parameters.Add("@Total_Amt_Req", Amount);
                            cmd39.Parameters.Add("@Total_Amt_Success", Amount);
                            cmd39.Parameters.Add("@Total_Amt_Failed", Amount);
                            cmd39.Parameters.Add("@Total_Trans_Req", Count);
                            cmd39.Parameters.Add("@Total_Trans_Success", Count);
                            cmd39.Parameters.Add("@Total_Trans_Failed", Count);
                            cmd39.Parameters.Add("@Status", Status);
                            cmd39.Parameters.Add("@Currency", oBulkPayout.Currency);
                            cmd39.Parameters.Add("@WalletID", oBulkPayout.WalletID);
                            cmd39.Parameters.Add("@WDraw_Source", (int)oBulkPayout.BulkType);
                            cmd39.Parameters.Add("@UserID", oBulkPayout.Profile);
                            cmd39.Parameters.Add("@CreatedOn", UpdatedOn);
                            cmd39.Parameters.Add("@UpdatedOn", UpdatedOn);
                            object InsertID = cmd39.ExecuteScalar();
                            FileID = System.Convert.ToInt32(InsertID);
                        }

                        string SQLPayout = " Insert into tbl_WLT_Bulk_Payout([Reference], [Amount], [UserID], [WDrawSource], FileID, [Status], [RemarkID], [Reserve1], [Reserve2], [Reserve3], [Reserve4], [Reserve5], [Reserve6], [Reserve7], [Reserve8], [OutReference], ";
                        SQLPayout += " [Receipt], [CreatedOn], [Name], [Email], [Phone]) values(@Reference, @Amount, @UserID, @WDrawSource, @FileID, @Status, @RemarkID, @Reserve1, @Reserve2, @Reserve3, @Reserve4, @Reserve5, @Reserve6, @Reserve7, @Reserve8, ";
                        SQLPayout += " @OutReference, @Receipt, @CreatedOn, @Name, @Email, @Phone) ";

                        // Each line gets its own reference from GENERATE_REF and is inserted by
                        // its own command. If one insert throws, the loop stops, the file row and
                        // the lines already executed are not undone by this method, and Result
                        // holds how many lines were added before the failure.
                        for (int i = 0; i < oBulkPayout.lstPayout.Count; i++)
                        {
                            STRUCT_MASTER.CMT_BULK_PAYOUT_REQ oPayout = oBulkPayout.lstPayout[i];

                            using (SqlCommand cmd37 = new SqlCommand(SQLPayout, oConnection))
                            {
                                string Reference1 = GENERATE_REF();
                                cmd37.Parameters.Add("@Reference", Reference1);
                                cmd37.Parameters.Add("@Amount", oPayout.Amount);
                                cmd37.Parameters.Add("@UserID", oBulkPayout.Profile);
                                cmd37.Parameters.Add("@WDrawSource", (int)oPayout.WDraw_Source);
                                cmd37.Parameters.Add("@FileID",FileID);
                                cmd37.Parameters.Add("@Status", Status);
                                cmd37.Parameters.Add("@RemarkID", Remarkid);
                                cmd37.Parameters.Add("@Reserve1", oPayout.Reserve1);
                                cmd37.Parameters.Add("@Reserve2", oPayout.Reserve2);
                                cmd37.Parameters.Add("@Reserve3", oPayout.Reserve3);
                                cmd37.Parameters.Add("@Reserve4", oPayout.Reserve4);
                                cmd37.Parameters.Add("@Reserve5", oPayout.Reserve5);
                                cmd37.Parameters.Add("@Reserve6", oPayout.Reserve6);
                                cmd37.Parameters.Add("@Reserve7", oPayout.Reserve7);
                                cmd37.Parameters.Add("@Reserve8", oPayout.Reserve8);
                                // Receipt is still empty at this point, so both OutReference and
                                // Receipt are stored empty.
                                cmd37.Parameters.Add("@OutReference", Receipt);
                                cmd37.Parameters.Add("@Receipt", Receipt);
                                cmd37.Parameters.Add("@CreatedOn", UpdatedOn);
                                cmd37.Parameters.Add("@Name", oPayout.Name);
                                cmd37.Parameters.Add("@Email", oPayout.Email);
                                cmd37.Parameters.Add("@Phone", oPayout.Phone);
                                cmd37.ExecuteNonQuery();
                                oResult.Result++;
                                oLogMsg.logMsg("MAKE_BULK_PAYOUT: Transaction added " + oResult.Result.ToString() + " successfully ", StructNxLib.LogItemSeverity.ERROR);
                            }
                        }
                        oResult.MSG_USER = "Bulk Payout Added Successfully";
                    }
                    else
                    {
                        oResult.MSG_USER = "No Data";
                    }
                     
                }
                else
                {
                    oResult.MSG_USER = " File Name Already Exist";
                }
            }

            catch (Exception Ex)
            {

                oLogMsg.logMsg("MAKE_BULK_PAYOUT: " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oResult;
        }

        /// <summary>
        /// Lists every bulk file of one user, newest first, joined with tbl_Adm_Curr_ExchRate on
        /// Currency = BaseCurr to attach a currency logo. Because this is an inner join, a file
        /// whose currency has no BaseCurr row is left out, and several rate rows for one base
        /// currency would repeat the file.
        /// </summary>
        public System.Collections.Generic.List<STRUCT_MASTER.CMT_BULK_FILE_INFO> GET_BULK_FILE_BY_USER_ID(STRUCT_MASTER.CMT_BULK_FILE_BYUSER oFileReq)
        {
            System.Collections.Generic.List<STRUCT_MASTER.CMT_BULK_FILE_INFO> oFile = new System.Collections.Generic.List<STRUCT_MASTER.CMT_BULK_FILE_INFO>();
            try
            {
                if (oFileReq == null) return oFile;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                string SQLFILE = "select oFile.[WalletFileID], oFile.[Reference], oFile.[FileName], oFile.[Total_Amt_Req], oFile.[Total_Amt_Success], oFile.[Total_Amt_Failed], oFile.[Total_Trans_Req], oFile.[Total_Trans_Success], oFile.[Total_Trans_Failed], oFile.[Currency], oFile.[WalletID], ";
                SQLFILE += " oFile.[WDraw_Source], oFile.[Status], oFile.[CreatedOn], oFile.[UpdatedOn], oLogo.[Logo] from tbl_WLT_Bulk_File oFile with (nolock), tbl_Adm_Curr_ExchRate oLogo with (nolock) where oFile.[Currency] = oLogo.[BaseCurr] and  oFile.[UserID] = @UserID order by [CreatedOn] desc ";
                using (SqlCommand cmdMp = new SqlCommand(SQLFILE, oConnection))
                {
                    cmdMp.Parameters.Add("@UserID", oFileReq.UserID);
                    using (SqlDataReader oRead = cmdMp.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                STRUCT_MASTER.CMT_BULK_FILE_INFO oStatsData = new STRUCT_MASTER.CMT_BULK_FILE_INFO();
                                oStatsData.Timestamp = new StructNxLib.TIMESTAMP_INFO();
                                oStatsData.BulkFileID = Convert.ToInt32(oRead.GetValue(0));
                                oStatsData.Reference = Convert.ToString(oRead.GetValue(1));
                                oStatsData.FileName = Convert.ToString(oRead.GetValue(2));
                                oStatsData.Amount_Req = Convert.ToDouble(oRead.GetValue(3));
                                oStatsData.Amount_Success = Convert.ToDouble(oRead.GetValue(4));
                                oStatsData.Amount_Failed = Convert.ToDouble(oRead.GetValue(5));
                                oStatsData.Trans_Req = Convert.ToInt32(oRead.GetValue(6));
                                oStatsData.Trans_Success = Convert.ToInt32(oRead.GetValue(7));
                                oStatsData.Trans_Failed = Convert.ToInt32(oRead.GetValue(8));
                                oStatsData.Currency = Convert.ToString(oRead.GetValue(9));
                                oStatsData.WalletID = Convert.ToString(oRead.GetValue(10));
                                oStatsData.BulkType = (STRUCT_MASTER.CMT_WLT_BULK_TYPE)Convert.ToInt32(oRead.GetValue(11));
                                oStatsData.oStatus = (STRUCT_MASTER.WLT_TRANS_STATUS)Convert.ToInt32(oRead.GetValue(12));
                                // Only CreatedOn is copied into Timestamp.Tm_Str, formatted as
                                // yyyy-MM-dd HH:mm:ss; UpdatedOn is read into Updated but not
                                // stored in the result.
                                DateTime dt0 = Convert.ToDateTime(oRead.GetValue(13));
                                DateTime Updated = Convert.ToDateTime(oRead.GetValue(14));
                                oStatsData.Timestamp.Tm_Str = dt0.ToString("yyyy-MM-dd HH:mm:ss");
                                oStatsData.Logo = Convert.ToString(oRead.GetValue(15));
                                oFile.Add(oStatsData);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {

                oLogMsg.logMsg("GET_BULK_FILE_BY_USER_ID: " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oFile;
        }

        /// <summary>
        /// Returns the payout lines of one bulk file, matching both UserID and FileId, so a file ID
        /// that belongs to another user gives an empty list. Profile echoes the requested user ID
        /// even when nothing matches. The query has no ORDER BY, so line order is whatever the
        /// database returns.
        /// </summary>
        public STRUCT_MASTER.CMT_BULK_PAYOUT_RESP_ALL GET_BULK_PAYOUT_BY_USER_ID(STRUCT_MASTER.CMT_BULK_USER oBulkID) 
        {
            STRUCT_MASTER.CMT_BULK_PAYOUT_RESP_ALL oResult = new STRUCT_MASTER.CMT_BULK_PAYOUT_RESP_ALL();
            oResult.lstPayout = new System.Collections.Generic.List<STRUCT_MASTER.CMT_BULK_PAYOUT>();
            try
            {
                if (oBulkID == null) return oResult;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                oResult.Profile = oBulkID.UserID;
                string strBulkPayout = "Select [WalletPayoutID], [Reference], [Amount], [WDrawSource], [Status], [RemarkID], [Reserve1], [Reserve2], [Reserve3], [Reserve4], [Reserve5], [Reserve6], [Reserve7], [Reserve8], [OutReference], [Receipt], ";
                strBulkPayout += " [CreatedOn], [Name], [Email], [Phone] from tbl_WLT_Bulk_Payout with (nolock) where [UserID] = @UserID and [FileID] = @FileId";
                using (SqlCommand cmdMp = new SqlCommand(strBulkPayout, oConnection))
                {
                    cmdMp.Parameters.Add("@UserID", oBulkID.UserID);
                    cmdMp.Parameters.Add("@FileId", oBulkID.FileId);
                    using (SqlDataReader oRead = cmdMp.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                STRUCT_MASTER.CMT_BULK_PAYOUT oPayout = new STRUCT_MASTER.CMT_BULK_PAYOUT();
                                oPayout.PayoutID = Convert.ToInt32(oRead.GetValue(0));
                                oPayout.Reference = Convert.ToString(oRead.GetValue(1));
                                oPayout.Amount = Convert.ToDouble(oRead.GetValue(2));
                                // Status and WDrawSource come back as their stored integers cast
                                // to the enums, so the values UPDATE_ADM_BULK_TRANS writes show up
                                // here.
                                oPayout.WDraw_Source = (STRUCT_MASTER.CMT_BULK_TRANS_SOURCE)Convert.ToInt32(oRead.GetValue(3));
                                oPayout.Trans_Status = (STRUCT_MASTER.WLT_TRANS_STATUS)Convert.ToInt32(oRead.GetValue(4));
                                oPayout.RemarkID = Convert.ToInt32(oRead.GetValue(5));
                                oPayout.Reserve1 = Convert.ToString(oRead.GetValue(6));
                                oPayout.Reserve2 = Convert.ToString(oRead.GetValue(7));
                                oPayout.Reserve3 = Convert.ToString(oRead.GetValue(8));
                                oPayout.Reserve4 = Convert.ToString(oRead.GetValue(9));
                                oPayout.Reserve5 = Convert.ToString(oRead.GetValue(10));
                                oPayout.Reserve6 = Convert.ToString(oRead.GetValue(11));
                                oPayout.Reserve7 = Convert.ToString(oRead.GetValue(12));
                                oPayout.Reserve8 = Convert.ToString(oRead.GetValue(13));
                                oPayout.Reference_OUT = Convert.ToString(oRead.GetValue(14));
                                oPayout.Receipt = Convert.ToString(oRead.GetValue(15));
                                DateTime dt0 = Convert.ToDateTime(oRead.GetValue(16));
                                oPayout.CreatedOn = dt0.ToString("yyyy-MM-dd HH:mm:ss");
                                oPayout.Name = Convert.ToString(oRead.GetValue(17));
                                oPayout.Email = Convert.ToString(oRead.GetValue(18));
                                oPayout.Phone = Convert.ToString(oRead.GetValue(19));
                                oResult.lstPayout.Add(oPayout);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {

                oLogMsg.logMsg("MAKE_BULK_PAYOUT: " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oResult;
        }

        /// <summary>
        /// Sets one payout line's status by WalletPayoutID and, when provided, its OutReference and
        /// Receipt. It first checks that the line exists; if it does not, Result stays false and
        /// MSG_USER is left unset.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_ADM_BULK_TRANS(STRUCT_MASTER.CMT_BULK_TRANS_UPDATE oDetails)
        {
            StructNxLib.Ret_BOOL oResult = new StructNxLib.Ret_BOOL();
            oResult.Result = false;
            try
            {
                if (oDetails == null) return oResult;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                int Count = 0;
                string sqlupdate = "select count(*) from tbl_WLT_Bulk_Payout with (nolock) where WalletPayoutID = @WalletPayoutID  ";
                using (SqlCommand cmd1 = new SqlCommand(sqlupdate, oConnection))
                {
                    cmd1.Parameters.Add("@WalletPayoutID", oDetails.WalletPayoutID);
                    using (SqlDataReader oReader = cmd1.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                                Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                if (Count > 0)
                {
                    // Status is always written; the optional SET clauses and their parameters are
                    // added under the same Length tests, so each placeholder in the SQL has a
                    // value. For example, OutReference "A1" with an empty Receipt produces "set
                    // [Status] = @Status , OutReference = @OutReference where WalletPayoutID =
                    // @WalletPayoutID", and the stored Receipt is kept unchanged.
                    string sqlupdate1 = "Update tbl_WLT_Bulk_Payout set [Status] = @Status ";
                    // Receipt and OutReference must not be null, because .Length is read on both;
                    // a null throws and is logged. Each one is written only when it is set.
                    if (oDetails.OutReference.Length > 0)
                        sqlupdate1 += ", OutReference = @OutReference ";
                   if (oDetails.Receipt.Length > 0)
                        sqlupdate1 += ", Receipt = @Receipt ";
                    sqlupdate1 += " where  WalletPayoutID = @WalletPayoutID";
                    using (SqlCommand cmd1 = new SqlCommand(sqlupdate1, oConnection))
                    {
                        if (oDetails.OutReference.Length > 0)
                            cmd1.Parameters.Add("@OutReference", oDetails.OutReference);
                        if (oDetails.Receipt.Length > 0)
                            cmd1.Parameters.Add("@Receipt", oDetails.Receipt);                        
                        cmd1.Parameters.Add("@Status", (int)oDetails.Status);
                        cmd1.Parameters.Add("@WalletPayoutID", oDetails.WalletPayoutID);
                        cmd1.ExecuteNonQuery();
                        // Result becomes true once the update runs without an exception; the
                        // rows-affected count returned by ExecuteNonQuery is not checked.
                        oResult.Result = true;
                        oResult.MSG_USER = "trans Updated Successfully ";
                    }
                }


            }
            catch  (Exception Ex)
            {
                oLogMsg.logMsg("UPDATE_BULK_TRANS: " + Ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oResult;
        }
    }
}
