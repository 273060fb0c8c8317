/*
 * Admin views and updates bulk payout files, credits wallets and pages through user ledger rows,
 * all on the class's shared oConnection, which the query methods reopen through InitializeDB when
 * it is not open. GET_BULK_ADM_FILES and the two ledger readers each run a COUNT query and then a
 * ROW_NUMBER paged query built from the same filter clauses, so callers get a total plus one page
 * addressed by row numbers. UPDATE_BULK_FILE_STATUS either moves a file and its payout rows to the
 * pre-credit state or recomputes the file's totals and outcome from its payout rows.
 * MAKE_WALLET_CREDIT writes a ledger row through ADD_USER_LEDGER and only then posts the balance
 * change through MAKE_TRANS_ENTRY. Each method catches every exception, logs it through oLogMsg
 * and returns whatever result object it had built by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Data.SqlClient;
using System.Data;
using STRUCT_MASTER;


using StructNxLib;
using LoggerNxLib;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using GenerateRefLib;
using Newtonsoft.Json;


namespace WalletAPI
{
    public partial class WalletAPI
    {
        #region BULK PAYMENT  ADMIN -- STATUS  
  

        /// <summary>
        /// Returns one page of bulk files with the uploader's name and email and the currency's
        /// logo, plus Count, the number of files matching the filters. The page query also joins
        /// tbl_Adm_Curr_ExchRate on the file currency, which the count query does not.
        /// </summary>
        public CMT_BULK_ADM_FILE_INFO_ALL GET_BULK_ADM_FILES(CMT_FILTER oFilter)
        {
            // The list is created up front so that callers get an empty list, not null, on a null
            // filter or after a logged exception.
            CMT_BULK_ADM_FILE_INFO_ALL oRet = new CMT_BULK_ADM_FILE_INFO_ALL();
            oRet.lstBulkFiles = new List<CMT_BULK_ADM_FILE_INFO>();

            try
            {
                // A null filter returns Count 0 and an empty list without touching the database.
                if (oFilter == null) return oRet;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);


                // The filter clauses are appended in the same order here and in the page query
                // below, so both queries share the same parameter set.
                string sql_count = " select count(*) from tbl_WLT_Bulk_File oFile , tbl_Users oUsers with (nolock) where oFile.UserID = oUsers.ProfileID ";
                if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_EMAIL)
                    sql_count = sql_count + " and oUsers.[Email] LIKE '%' + @Value + '%'";

                if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_NAME)
                {
                    // A value containing a space is matched exactly against "First Last". For
                    // example, "Ann Lee" needs both names to match, while "Lee" alone matches any
                    // first or last name containing it. A null Value throws here, and the catch
                    // block then logs it and returns the empty result.
                    if (oFilter.Value.IndexOf(' ') > -1)
                        sql_count = sql_count + " and oUsers.[First] + ' ' +  oUsers.[Last] = @Value";
                    else
                        sql_count = sql_count + " and (oUsers.[First] LIKE '%' + @Value + '%' OR oUsers.[Last] LIKE '%' + @Value + '%')";
                }
                // The window excludes its start and includes its end: a file created exactly at
                // dtFrom is left out, and one created exactly at dtTo is counted. The dates are
                // used as given, with no change to the time of day.
                sql_count += " and oFile.CreatedOn > @dtFrom and oFile.CreatedOn <= @dtTo ";

                using (SqlCommand CmdCell = new SqlCommand(sql_count, oConnection))
                {
                    CmdCell.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dtFrom;
                    CmdCell.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dtTo;
                    // @Value is added only for the two filters that reference it. A null value
                    // becomes an empty string, so an email filter of LIKE '%%' matches every
                    // non-null email.
                    if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_EMAIL || oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_NAME)
                        CmdCell.Parameters.Add("@Value", SqlDbType.NVarChar).Value = oFilter.Value ?? "";
                    using (SqlDataReader reader2 = CmdCell.ExecuteReader())
                    {
                        // COUNT(*) always returns one row, so the null check only guards the
                        // conversion.
                        if (reader2.Read())
                        {
                            if (reader2.IsDBNull(0) == false)
                                oRet.Count = Convert.ToInt32(reader2.GetValue(0));
                        }
                    }
                }

                // RowNr numbers matching files newest first. Column 0 is RowNr, so the reader
                // below reads the file fields from index 1 onwards.
                string sql = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oFile.[CreatedOn] desc) RowNr, oFile.[WalletFileID], oFile.[Reference], oFile.[FileName], " +
                                                "oFile.[Total_Amt_Req], oFile.[Total_Amt_Success], oFile.[Total_Amt_Failed], ";
                sql = sql + " oFile.[Total_Trans_Req], oFile.[Total_Trans_Success], ";
                sql = sql + " oFile.[Total_Trans_Failed], oFile.[Currency], oFile.[WalletID], oFile.[WDraw_Source], oFile.[Status], oFile.[UserID], " +
                            "  oFile.[CreatedOn], oFile.[UpdatedOn], oUsers.[First], oUsers.Email, oLogo.[Logo]  ";
                sql += " from  tbl_Adm_Curr_ExchRate oLogo with (nolock), " +
                                "tbl_WLT_Bulk_File oFile  , tbl_Users oUsers with (nolock)  where oFile.UserID = oUsers.ProfileID " +
                                "and oFile.[Currency] = oLogo.[BaseCurr] ";
                if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_EMAIL)
                    sql = sql + " and  oUsers.[Email] LIKE '%' + @Value + '%'";

                if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_NAME)
                {
                    if (oFilter.Value.IndexOf(' ') > -1)
                        sql = sql + " and  oUsers.[First] + ' ' +  oUsers.[Last] = @Value";
                    else
                        sql = sql + " and (oUsers.[First] LIKE '%' + @Value + '%' OR " +
                             " oUsers.[Last] LIKE '%' + @Value + '%')";
                }
                sql += " and oFile.CreatedOn > @dtFrom and oFile.CreatedOn <= @dtTo ";

                // Initial and MaxCount are both inclusive row numbers, not an offset and a size.
                // For example, Initial 11 and MaxCount 20 return the 11th to 20th newest files, up
                // to ten rows.
                sql = sql + " ) t WHERE RowNr BETWEEN " +
                                            oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();
                using (SqlCommand CmdCell = new SqlCommand(sql, oConnection))
                {                  
                    CmdCell.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dtFrom;
                    CmdCell.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dtTo;
                    if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_EMAIL || oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_NAME)
                        CmdCell.Parameters.Add("@Value", SqlDbType.NVarChar).Value = oFilter.Value ?? "";
                    using (SqlDataReader reader2 = CmdCell.ExecuteReader())
                    {
                        while (reader2.Read())
                        {
                            // Index 0 is RowNr, which ROW_NUMBER always fills, so every row read
                            // here is added.
                            if (reader2.IsDBNull(0) == false)
                            {
                                CMT_BULK_ADM_FILE_INFO oBulkFile = new CMT_BULK_ADM_FILE_INFO();
                                oBulkFile.Timestamp = new TIMESTAMP_INFO();
                                // The indexes follow the SELECT list: 1 WalletFileID through 16
                                // UpdatedOn, then 17 First, 18 Email and 19 Logo.
                                oBulkFile.BulkFileID = Convert.ToInt32(reader2.GetValue(1));
                                oBulkFile.Reference = Convert.ToString(reader2.GetValue(2));
                                oBulkFile.FileName = Convert.ToString(reader2.GetValue(3));                               
                                oBulkFile.Amount_Req = Convert.ToDouble(reader2.GetValue(4));
                                oBulkFile.Amount_Success = Convert.ToDouble(reader2.GetValue(5));
                                oBulkFile.Amount_Failed = Convert.ToDouble(reader2.GetValue(6));
                                oBulkFile.Trans_Req = Convert.ToInt32(reader2.GetValue(7));
                                oBulkFile.Trans_Success = Convert.ToInt32(reader2.GetValue(8));
                                oBulkFile.Trans_Failed = Convert.ToInt32(reader2.GetValue(9));
                                oBulkFile.Currency = Convert.ToString(reader2.GetValue(10));
                                oBulkFile.WalletID = Convert.ToString(reader2.GetValue(11));
                                // WDraw_Source and Status are stored as integers and cast straight
                                // to their enums, so any stored number is accepted even if it has
                                // no named value.
                                oBulkFile.BulkType = (CMT_WLT_BULK_TYPE)Convert.ToInt32(reader2.GetValue(12));
                                oBulkFile.oStatus = (WLT_TRANS_STATUS)Convert.ToInt32(reader2.GetValue(13));
                                oBulkFile.Profile = Convert.ToInt32(reader2.GetValue(14));
                                DateTime createdOn = Convert.ToDateTime(reader2.GetValue(15));
                                DateTime updatedOn = Convert.ToDateTime(reader2.GetValue(16));
                                // Only the creation time is exposed, formatted as sortable text
                                // with a 24-hour clock.
                                oBulkFile.Timestamp.Tm_Str = createdOn.ToString("yyyy-MM-dd HH:mm:ss");
                                oBulkFile.Name = Convert.ToString(reader2.GetValue(17));
                                oBulkFile.Email = Convert.ToString(reader2.GetValue(18));
                                oBulkFile.Logo = Convert.ToString(reader2.GetValue(19));


                                oRet.lstBulkFiles.Add(oBulkFile);
                            }
                        }
                    }
                }
            } 
            catch (Exception ex)
            {                
                // Rows read before the failure stay in oRet, so a partly filled list can be
                // returned after an error.
                oLogMsg.logMsg("GET_BULK_ADM_FILES: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRet;
        }



        /// <summary>
        /// Applies a status change to a bulk file. PRECRED_COMPLETE marks the file and all its
        /// payout rows. BENE_CREDIT_COMPLETE sums the file's payout amounts and writes the totals
        /// and an overall outcome back to the file. Any other status changes nothing and returns
        /// Result false.
        /// </summary>
        public Ret_BOOL UPDATE_BULK_FILE_STATUS(CMT_BULK_FILE_STAT_PARAM oFileParam)
        {
            Ret_BOOL oRet = new Ret_BOOL();
            oRet.Result = false;

            try
            {
                // Result stays false unless one of the branches below completes an update.
                if (oFileParam == null) return oRet;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                if (oFileParam.Status == CMT_BULK_STATUS.PRECRED_COMPLETE)
                {

                    // The file row is updated first and its payout rows second, each in its own
                    // command with no transaction around them.
                    string sql_2 = "Update tbl_WLT_Bulk_File set Status = @Status where WalletFileID = @WalletFileID ";
                    using (SqlCommand cmd = new SqlCommand(sql_2, oConnection))
                    {
                        cmd.Parameters.Add("@WalletFileID", SqlDbType.BigInt).Value = oFileParam.FileID;
                        cmd.Parameters.Add("@Status", SqlDbType.Int).Value = (int)CMT_BULK_STATUS.PRECRED_COMPLETE;
                        cmd.ExecuteNonQuery();
                        oRet.Result = true;
                        oRet.MSG_USER = "File status updated successfully ";
                    }

                    // Payout rows are linked to their file through FileID, which holds the file's
                    // WalletFileID.
                    string sql = "Update tbl_WLT_Bulk_Payout set Status = @Status where [FileID] = @WalletFileID ";
                    using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                    {
                        cmd.Parameters.Add("@WalletFileID", SqlDbType.BigInt).Value = oFileParam.FileID;
                        cmd.Parameters.Add("@Status", SqlDbType.Int).Value = (int)CMT_BULK_STATUS.PRECRED_COMPLETE;
                        cmd.ExecuteNonQuery();
                        oRet.Result = true;
                        oRet.MSG_USER = "File status updated successfully ";
                    }
                }

                // Both sums below read with NOLOCK from tbl_WLT_Bulk_Payout, then one UPDATE
                // writes the totals and the derived status to the file.
                if (oFileParam.Status == CMT_BULK_STATUS.BENE_CREDIT_COMPLETE)
                {
                    double dbTotal = 0.0;
                    // SUM returns NULL when the file has no payout rows, and the null check then
                    // leaves dbTotal at 0.
                    string sql = "select SUM(Amount) from tbl_WLT_Bulk_Payout with (nolock) where [FileID] = @FileID";
                    using (SqlCommand Cmd = new SqlCommand(sql, oConnection))
                    {
                        Cmd.Parameters.Add("@FileID", SqlDbType.BigInt).Value = oFileParam.FileID;
                        using (SqlDataReader reader = Cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (reader.IsDBNull(0) == false)
                                {
                                    dbTotal = Convert.ToDouble(reader.GetValue(0));
                                }
                            }
                        }
                    }


                    double dbFail = 0.0;
                    // Sums the amounts of payout rows whose Status equals the requested status
                    // value, and counts that sum as the failed amount.
                    string sql_1 = "select SUM(Amount) from tbl_WLT_Bulk_Payout with (nolock) where [FileID] = @FileID and [Status] = @Status";
                    using (SqlCommand Cmd = new SqlCommand(sql_1, oConnection))
                    {
                        Cmd.Parameters.Add("@FileID", SqlDbType.BigInt).Value = oFileParam.FileID;
                        Cmd.Parameters.Add("@Status", SqlDbType.Int).Value = oFileParam.Status;
                        using (SqlDataReader reader = Cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (reader.IsDBNull(0) == false)
                                {
                                    dbFail = Convert.ToDouble(reader.GetValue(0));
                                }
                            }
                        }
                    }

                    // The success amount is whatever is left of the total after the failed sum is
                    // taken out.
                    double dbSuccessAmt = dbTotal - dbFail;
                    // The checks run in order, so a later one can override an earlier one. With a
                    // total of 100 and 30 failed, success is 70, giving PARTIAL_SUCCESS. With 100
                    // failed, success is 0 and the status stays ALL_FAIL. With no rows, total and
                    // success are both 0, so ALL_SUCCESS wins over ALL_FAIL.
                    WLT_TRANS_STATUS status = WLT_TRANS_STATUS.ALL_FAIL;

                    if (dbSuccessAmt == 0.0)
                        status = WLT_TRANS_STATUS.ALL_FAIL;

                    if (dbSuccessAmt == dbTotal)
                        status = WLT_TRANS_STATUS.ALL_SUCCESS;

                    if (dbSuccessAmt != dbTotal && dbTotal != dbFail)
                        status = WLT_TRANS_STATUS.PARTIAL_SUCCESS;


                    // Only the amount totals and Status are rewritten. The transaction counts on
                    // the file row are left as they are.
                    string sql_2 = "Update tbl_WLT_Bulk_File set [Total_Amt_Req] = @Total_Amt_Req, Total_Amt_Success =@Total_Amt_Success, " +
                                                                "Total_Amt_Failed = @Total_Amt_Failed, [Status] = @Status where  [WalletFileID] = @FileID  ";
                    using (SqlCommand cmd = new SqlCommand(sql_2, oConnection))
                    {
                        cmd.Parameters.Add("@Total_Amt_Req", SqlDbType.Decimal).Value = dbTotal;
                        cmd.Parameters.Add("@Total_Amt_Success", SqlDbType.Decimal).Value = dbSuccessAmt;
                        cmd.Parameters.Add("@Total_Amt_Failed", SqlDbType.Decimal).Value = dbFail;
                        cmd.Parameters.Add("@Status", SqlDbType.Int).Value = (int)status;
                        cmd.Parameters.Add("@FileID", SqlDbType.BigInt).Value = oFileParam.FileID;
                        cmd.ExecuteNonQuery();
                        oRet.Result = true;
                        oRet.MSG_USER = "File status updated successfully ";

                    }
                }

            }
            catch (Exception ex)
            {
                // The return value reflects only the updates that finished before the exception.
                oLogMsg.logMsg("UPDATE_BULK_FILE_STATUS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRet;
        }
        #endregion

        #region WALLET SERVICE - USER TRANSACTIONS

        /// <summary>
        /// Credits Amount to the Account of the given Profile as a completed admin fund transfer.
        /// It returns the new transaction reference, or an empty string if any step fails.
        /// </summary>
        public Ret_STRING MAKE_WALLET_CREDIT(int Profile, string Account, double Amount)
        {
            Ret_STRING oRet = new Ret_STRING();
            // The empty string is the failure signal that callers receive whenever the credit is
            // not fully posted.
            oRet.Result = "";

            try
            {
                CMT_USER_TRANS oTrans = new CMT_USER_TRANS();
                oTrans.Account = Account;
                oTrans.Amount = Amount;
                oTrans.Status = CMT_STATUS.COMPLETED;
                // A fresh reference from GET_TRANS_REFERENCE ties the ledger row to the returned
                // result and the log line.
                oTrans.Reference = GET_TRANS_REFERENCE();
                oTrans.LoginId = Profile;
                oTrans.Remarks_Admin = "";
                oTrans.Remarks_Trans = "";
                oTrans.Remarks_Client = "";
                // The entry is recorded as an admin-sourced credit of type fund transfer, so it
                // shows as a credit in ledger listings.
                oTrans.Source = CMT_SOURCE.ADMIN;
                oTrans.Trans_Source = CMT_DEBIT_CREDIT.CREDIT;
                oTrans.Trans_type = CMT_TRANS_TYPE.FUND_TRANSFER;

                // The ledger row is written before the balance entry. An id of 0 or less stops the
                // credit before MAKE_TRANS_ENTRY is called.
                Ret_BIGINT_W retID = ADD_USER_LEDGER(oTrans);
                if (retID.Result > 0)
                {
                    CMT_PARAM_USER_TRANS param = new CMT_PARAM_USER_TRANS();
                    param.Accouunt = Account;
                    param.Amount = oTrans.Amount;
                    param.Status = CMT_STATUS.COMPLETED;
                    param.Profile = Profile;
                    param.Trans_Type = CMT_DEBIT_CREDIT.CREDIT;
                    param.Fee = oTrans.Fee;
                    // MAKE_TRANS_ENTRY receives the same account, amount, profile and credit
                    // direction as the ledger row, along with oTrans.Fee, which is never set here.
                    Ret_BOOL ret = MAKE_TRANS_ENTRY(param);
                    if (ret.Result)
                    {
                        // The reference is returned only when both the ledger write and the
                        // transaction entry succeed.
                        oRet.Result = oTrans.Reference;
                        oRet.MSG_USER = "Credited to wallet #" + oRet.Result;
                        oLogMsg.logMsg("MAKE_WALLET_CREDIT " + oRet.MSG_USER, LogItemSeverity.INFORMATION);
                    }
                }
            }
            catch (Exception ex)
            {

                // Exceptions are logged and the empty Result is returned to the caller.
                oLogMsg.logMsg("MAKE_WALLET_CREDIT " + ex.Message.ToString(), LogItemSeverity.INFORMATION);
            }
            return oRet;
        }

        /// <summary>
        /// Asynchronous ledger reader. It counts the ledger rows of one transaction type in a date
        /// window, optionally for one LoginId, and fills a page of them only when the filter value
        /// parses to a positive number.
        /// </summary>
        public async Task<CMT_USER_TRANS_ALL> GET_USER_TRANS_TEST(WLT_FILTER_INFO oFilter)
        {
            CMT_USER_TRANS_ALL oLedger = new CMT_USER_TRANS_ALL();
            oLedger.lstLedger = new List<CMT_USER_TRANS>();

            try
            {
                // There is no null check on oFilter here. A null filter throws on the next line
                // and is caught, so an empty result is returned.
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Convert dates and set time
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                // The window is widened to whole days: dtFrom becomes 00:00:01 on its day and dtTo
                // 23:59:59 on its day. Combined with the strict > and < below, rows stamped at
                // 00:00:00 or 00:00:01, or exactly at 23:59:59, fall outside it.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                // The transaction type is compared as its integer value stored in the TransType
                // column.
                int TransType1 = (int)oFilter.oTransType;

                // Parameterized SQL query to count results
                string sql_Count = "SELECT COUNT(*) FROM tbl_UserLedger WITH (NOLOCK) ";
                sql_Count += " WHERE [TransType] = @TransType ";

                if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                    sql_Count += " AND [LoginId] = @LoginId ";
                // Both the count and the page query use the same three or four conditions, so
                // Count is the total for the same filter the page is drawn from.
                sql_Count += " AND [CreatedOn] > @dtFrom AND [CreatedOn] < @dtTo ";

                using (SqlCommand cmd = new SqlCommand(sql_Count, oConnection))
                {
                    cmd.Parameters.AddWithValue("@TransType", TransType1);
                    cmd.Parameters.AddWithValue("@dtFrom", dtFrom);
                    cmd.Parameters.AddWithValue("@dtTo", dtTo);

                    if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                    {
                        int LoginID = Convert.ToInt32(oFilter.Value);
                        cmd.Parameters.AddWithValue("@LoginId", LoginID); // Parameterize LoginId
                    }

                    // Each using block ends its command before the next one runs on the shared
                    // connection.
                    object countResult = await cmd.ExecuteScalarAsync();
                    if (countResult != null)
                        oLedger.Count = Convert.ToInt32(countResult);
                }

                // Convert.ToInt32 turns a null string into 0, which skips the page query, and a
                // non-numeric value throws, which ends the method through the catch. This check
                // applies to every filter type, not only FILTER_BY_WALLETID.
                int Filter_value = Convert.ToInt32(oFilter.Value);

                if (Filter_value > 0)
                {
                    // Parameterized SQL query to select ledger records
                    string sql_Select = "SELECT * FROM (SELECT ROW_NUMBER() OVER(ORDER BY CreatedOn DESC) RowNr, [LedgerId], [LoginId], [Account], " +
                        "[Status], [Source], [TransType], [Amount], [Fee], [Debit_Credit], [Reference], [Remarks_Client], [Remarks_Admin], Remarks_Trans, [CreatedOn], [ScheduledOn] FROM tbl_UserLedger ";
                    sql_Select += "WITH (NOLOCK) ";
                    sql_Select += "WHERE [TransType] = @TransType ";
                    if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                        sql_Select += " AND [LoginId] = @LoginId ";
                    sql_Select += " AND [CreatedOn] > @dtFrom AND [CreatedOn] < @dtTo ";
                    // Paging is by inclusive row numbers, newest first. For example, Initial 1 and
                    // MaxCount 25 return the 25 latest matching rows.
                    sql_Select += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                    int TransType = (int)oFilter.oTransType;

                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        cmd.Parameters.AddWithValue("@TransType", TransType);
                        cmd.Parameters.AddWithValue("@dtFrom", dtFrom);
                        cmd.Parameters.AddWithValue("@dtTo", dtTo);
                        cmd.Parameters.AddWithValue("@Initial", oFilter.Initial);
                        cmd.Parameters.AddWithValue("@MaxCount", oFilter.MaxCount);

                        if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                        {
                            int LoginID = Convert.ToInt32(oFilter.Value);
                            cmd.Parameters.AddWithValue("@LoginId", LoginID); // Parameterize LoginId
                        }

                        // Column 0 is RowNr, and columns 1 to 14 map in SELECT order onto the
                        // fields below. ScheduledOn, at index 15, is selected but not read.
                        using (SqlDataReader reader = await cmd.ExecuteReaderAsync())
                        {
                            while (await reader.ReadAsync())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    // CreatedOn is read with GetDateTime, so a NULL in that column
                                    // throws and ends the read with the rows gathered so far.
                                    CMT_USER_TRANS oLedgerID = new CMT_USER_TRANS
                                    {
                                        LedgerId = Convert.ToInt32(reader.GetValue(1)),
                                        LoginId = Convert.ToInt32(reader.GetValue(2)),
                                        Account = Convert.ToString(reader.GetValue(3)),
                                        Status = (CMT_STATUS)Convert.ToInt32(reader.GetValue(4)),
                                        Source = (CMT_SOURCE)Convert.ToInt32(reader.GetValue(5)),
                                        Trans_type = (CMT_TRANS_TYPE)Convert.ToInt32(reader.GetValue(6)),
                                        Amount = Convert.ToDouble(reader.GetValue(7)),
                                        Fee = Convert.ToDouble(reader.GetValue(8)),
                                        Trans_Source = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(9)),
                                        Reference = Convert.ToString(reader.GetValue(10)),
                                        Remarks_Client = Convert.ToString(reader.GetValue(11)),
                                        Remarks_Admin = Convert.ToString(reader.GetValue(12)),
                                        Remarks_Trans = Convert.ToString(reader.GetValue(13)),
                                        CreatedOn = reader.GetDateTime(14).ToString("yyyy-MM-dd HH:mm:ss")
                                    };
                                    oLedger.lstLedger.Add(oLedgerID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_TRANS: " + ex.Message, LogItemSeverity.ERROR);
            }

            return oLedger;
        }

        /// <summary>
        /// Synchronous counterpart of GET_USER_TRANS_TEST, with the same queries, window, paging
        /// and column mapping. It additionally returns an empty result at once when the filter is
        /// null.
        /// </summary>
        public CMT_USER_TRANS_ALL GET_USER_TRANS_DEMO(WLT_FILTER_INFO oFilter)
        {
            CMT_USER_TRANS_ALL oLedger = new CMT_USER_TRANS_ALL();
            oLedger.lstLedger = new List<CMT_USER_TRANS>();

            try
            {
                // A null filter returns Count 0 and an empty list without opening the connection.
                if (oFilter == null) return oLedger;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Convert and format the date strings
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                // dtFrom is set to 00:00:01 of the from-day and dtTo to 23:59:59 of the to-day,
                // and both are then compared strictly.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);

                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                int TransType1 = (int)oFilter.oTransType;

                string sql_Count = "SELECT COUNT(*) FROM tbl_UserLedger WITH (NOLOCK) ";
                sql_Count += " WHERE [TransType] = @TransType ";

                if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                    sql_Count += " AND [LoginId] = @LoginId ";
                // The optional LoginId condition comes before the date window, the same as in the
                // page query, so both queries filter identical rows.
                sql_Count += " AND [CreatedOn] > @dtFrom AND [CreatedOn] < @dtTo ";


                using (SqlCommand CmdCell = new SqlCommand(sql_Count, oConnection))
                {
                    CmdCell.Parameters.AddWithValue("@TransType", TransType1);
                    CmdCell.Parameters.AddWithValue("@dtFrom", dtFrom);
                    CmdCell.Parameters.AddWithValue("@dtTo", dtTo);

                    if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                    {
                        int LoginID = Convert.ToInt32(oFilter.Value);
                        CmdCell.Parameters.AddWithValue("@LoginId", LoginID);
                    }

                    object countResult = CmdCell.ExecuteScalar();
                    if (countResult != null)
                        oLedger.Count = Convert.ToInt32(countResult);
                }

                // Only a Value that converts to a number above zero loads rows. Otherwise the
                // result carries just the Count.
                int Filter_value = Convert.ToInt32(oFilter.Value);

                if (Filter_value > 0)
                {
                    string sql_sel = "SELECT * FROM (SELECT ROW_NUMBER() OVER(ORDER BY CreatedOn DESC) RowNr, [LedgerId], [LoginId], [Account], " +
                        "[Status], [Source], [TransType], [Amount], [Fee], [Debit_Credit], [Reference], [Remarks_Client], [Remarks_Admin], Remarks_Trans, [CreatedOn], [ScheduledOn] FROM tbl_UserLedger ";
                    sql_sel += "WITH (NOLOCK) ";
                    sql_sel += "WHERE [TransType] = @TransType ";
                    if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                        sql_sel += " AND [LoginId] = @LoginId ";
                    sql_sel += " AND [CreatedOn] > @dtFrom AND [CreatedOn] < @dtTo ";
                    // Initial and MaxCount are passed as parameters and compared inclusively
                    // against RowNr.
                    sql_sel += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                    int TransType = (int)oFilter.oTransType;

                    using (SqlCommand CmdCell = new SqlCommand(sql_sel, oConnection))
                    {
                        CmdCell.Parameters.AddWithValue("@TransType", TransType);
                        CmdCell.Parameters.AddWithValue("@dtFrom", dtFrom);
                        CmdCell.Parameters.AddWithValue("@dtTo", dtTo);
                        CmdCell.Parameters.AddWithValue("@Initial", oFilter.Initial);
                        CmdCell.Parameters.AddWithValue("@MaxCount", oFilter.MaxCount);

                        if (oFilter.oFilter == CMT_FILTER_TYPE.FILTER_BY_WALLETID)
                        {
                            int LoginID = Convert.ToInt32(oFilter.Value);
                            CmdCell.Parameters.AddWithValue("@LoginId", LoginID);
                        }

                        using (SqlDataReader reader = CmdCell.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    CMT_USER_TRANS oLedgerID = new CMT_USER_TRANS
                                    {
                                        LedgerId = Convert.ToInt32(reader.GetValue(1)),
                                        LoginId = Convert.ToInt32(reader.GetValue(2)),
                                        Account = Convert.ToString(reader.GetValue(3)),
                                        Status = (CMT_STATUS)Convert.ToInt32(reader.GetValue(4)),
                                        Source = (CMT_SOURCE)Convert.ToInt32(reader.GetValue(5)),
                                        Trans_type = (CMT_TRANS_TYPE)Convert.ToInt32(reader.GetValue(6)),
                                        Amount = Convert.ToDouble(reader.GetValue(7)),
                                        Fee = Convert.ToDouble(reader.GetValue(8)),
                                        Trans_Source = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(9)),
                                        Reference = Convert.ToString(reader.GetValue(10)),
                                        Remarks_Client = Convert.ToString(reader.GetValue(11)),
                                        Remarks_Admin = Convert.ToString(reader.GetValue(12)),
                                        Remarks_Trans = Convert.ToString(reader.GetValue(13)),
                                        CreatedOn = reader.GetDateTime(14).ToString("yyyy-MM-dd HH:mm:ss")
                                    };
                                    oLedger.lstLedger.Add(oLedgerID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This log line uses the same GET_USER_TRANS label as the asynchronous reader.
                oLogMsg.logMsg("GET_USER_TRANS: " + ex.Message, LogItemSeverity.ERROR);
            }

            return oLedger;
        }


        #endregion

    }
}
