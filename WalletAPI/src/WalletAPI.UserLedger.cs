/*
 * Maintains per-account risk limits and a user ledger in SQL Server, and mirrors newly created
 * accounts into in-memory hashtables. ADD_EDIT_USER_RISK_BY_TAG looks up tbl_User_Account_Lmt by
 * login and tag. If no row is found it inserts a fresh limits row and seeds three caches;
 * otherwise it rewrites the limit, fee and process columns and refreshes the risk cache.
 * ADD_USER_LEDGER writes a ledger row only when the account is paired with the login, and returns
 * the new identity. GET_USER_TRANS counts and pages ledger rows for one transaction type and date
 * window, then hands the result to GET_USER_TRANSCallback, which posts it as JSON to a remote
 * endpoint and reports the outcome. The three public methods share oConnection and call
 * InitializeDB when it is not open; all four catch exceptions and log them through oLogMsg instead
 * of throwing.
 */
using LoggerNxLib;
using Newtonsoft.Json;
using GenerateRefLib;
using STRUCT_MASTER;
using StructNxLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using RemarkLib;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Creates or updates the limits row for one profile and tag, and returns Result true with
        /// a message when a statement runs. A null argument returns Result false with no message. A
        /// caught exception is logged with a KYC Status prefix and sets the failure message.
        /// </summary>
        public Ret_BOOL ADD_EDIT_USER_RISK_BY_TAG(CMT_USER_RISK_LMT oRiskLMT)
        {
            // Result starts false so that the null-argument return reports failure without further
            // work.
            Ret_BOOL s = new Ret_BOOL();
            s.Result = false;
            try
            {
                if (oRiskLMT == null)
                    return s;

                // Any state other than Open, such as Closed or Broken, sends the shared connection
                // back through InitializeDB before the first command runs.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                // Debit and Credit are forced to ENABLE on the caller's object, whatever it held.
                // The insert then writes these values, and both branches put this same object into
                // ht_User_Account_Rsk.
                oRiskLMT.Debit = ENABLE_DISABLE.ENABLE;
                oRiskLMT.Credit = ENABLE_DISABLE.ENABLE;

                string curr = oRiskLMT.Curr;
                // Used only by the insert, so every newly created account row starts with a zero
                // balance.
                double balance = 0;
                DateTime date = DateTime.Now.ToUniversalTime();

                // account_found receives the stored LoginID value, not a row count. Any row whose
                // LoginID converts to a positive number counts as existing. No row, a NULL, or a
                // LoginID of 0 or below leads to the insert branch.
                int account_found = 0;
                // The nolock hint reads without taking shared locks, so a row being written at the
                // same moment may or may not be seen.
                string check_acc = "Select LoginID from tbl_User_Account_Lmt with (nolock) where LoginID = @loginID and [Tag] = @Tag ";
                using (SqlCommand cmd = new SqlCommand(check_acc, oConnection))
                {
                    cmd.Parameters.Add("@loginID", oRiskLMT.Profile);
                    cmd.Parameters.Add("@Tag", oRiskLMT.Tag);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is read; any further rows with the same
                        // login and tag have no effect.
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                account_found = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                if(account_found <= 0)
                {
                    oRiskLMT.Debit = ENABLE_DISABLE.ENABLE;
                    oRiskLMT.Credit = ENABLE_DISABLE.ENABLE;

                    DateTime now = DateTime.Now.ToUniversalTime();
                    // The new row takes Status, Pending, every limit, every running total, the
                    // fees and the process types from the argument. CreatedOn and UpdatedOn get
                    // the same UTC instant.
                    string sql_Curr_Insert = "Insert into tbl_User_Account_Lmt (LoginId, Account, Currency, [Status], Balance, Pending, Status_PerTrans_Recv, Lmt_PerTrans_Recv, Lmt_Daily_Recv, Curr_Daily_Recv, Lmt_Overall_Recv, Curr_Overall_Recv, Status_PerTrans_Send, Lmt_PerTrans_Send, Lmt_Daily_Send, Curr_Daily_Send, Lmt_Overall_Send, Curr_Overall_Send,Status_PerTrans_Dept, Lmt_PerTrans_Dept, Lmt_Daily_Dept, Curr_Daily_Dept, Lmt_Overall_Dept, Curr_Overall_Dept, Status_PerTrans_WDraw, Lmt_PerTrans_WDraw, Lmt_Daily_WDraw, Curr_Daily_WDraw, Lmt_Overall_WDraw, Curr_Overall_WDraw, CreatedOn, UpdatedOn, Fee_Dept, Fee_WDraw, Fee_Send, Fee_Recv, Process_Dept, Process_WDraw, Process_Send, Process_Recv, Debit, Credit, [Tag])";
                    // The values list must stay in the same order and count as the column list
                    // above, because SQL pairs them by position.
                    sql_Curr_Insert += "values (@profile, @account, @Curr, @status, @balance, @pending, @status_PerTrans_Recv, @lmt_PerTrans_Recv, @lmt_Daily_Recv, @curr_Daily_Recv, @lmt_Overall_Recv, @curr_Overall_Recv, @status_PerTrans_Send, @lmt_PerTrans_Send, @lmt_Daily_Send, @curr_Daily_Send, @lmt_Overall_Send, @curr_Overall_Send, @status_PerTrans_Dept, @lmt_PerTrans_Dept, @lmt_Daily_Dept, @curr_Daily_Dept, @lmt_Overall_Dept, @curr_Overall_Dept, @status_PerTrans_WDraw, @lmt_PerTrans_WDraw, @lmt_Daily_WDraw, @curr_Daily_WDraw, @lmt_Overall_WDraw, @curr_Overall_WDraw, @createdOn, @updatedOn, @fee_Dept, @fee_WDraw, @fee_Send, @fee_Recv, @Process_Dept, @Process_WDraw, @Process_Send, @Process_Recv, @Debit, @Credit, @Tag)";
                    using (SqlCommand cmd = new SqlCommand(sql_Curr_Insert, oConnection))
                    {
                        cmd.Parameters.Add("@profile", oRiskLMT.Profile);
                        cmd.Parameters.Add("@account", oRiskLMT.AccountID);
                        cmd.Parameters.Add("@Curr", curr);
                        cmd.Parameters.Add("@status", oRiskLMT.Risk_Status);
                        cmd.Parameters.Add("@balance", balance);
                        cmd.Parameters.Add("@pending", oRiskLMT.Pending);
                        // Each direction (Recv, Send, Dept from oDeposit, WDraw from oWithdraw)
                        // writes the status and the per-transaction, daily and overall limits from
                        // Lmt_Stat, plus the current daily and overall totals. A null direction or
                        // Lmt_Stat raises NullReferenceException, which lands in the catch.
                        cmd.Parameters.Add("@status_PerTrans_Recv", oRiskLMT.oRecv.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_Recv", oRiskLMT.oRecv.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_Recv", oRiskLMT.oRecv.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_Recv", oRiskLMT.oRecv.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_Recv", oRiskLMT.oRecv.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_Recv", oRiskLMT.oRecv.Curr_Overall);
                        cmd.Parameters.Add("@status_PerTrans_Send", oRiskLMT.oSend.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_Send", oRiskLMT.oSend.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_Send", oRiskLMT.oSend.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_Send", oRiskLMT.oSend.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_Send", oRiskLMT.oSend.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_Send", oRiskLMT.oSend.Curr_Overall);
                        cmd.Parameters.Add("@status_PerTrans_Dept", oRiskLMT.oDeposit.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_Dept", oRiskLMT.oDeposit.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_Dept", oRiskLMT.oDeposit.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_Dept", oRiskLMT.oDeposit.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_Dept", oRiskLMT.oDeposit.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_Dept", oRiskLMT.oDeposit.Curr_Overall);
                        cmd.Parameters.Add("@status_PerTrans_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_WDraw", oRiskLMT.oWithdraw.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_WDraw", oRiskLMT.oWithdraw.Curr_Overall);
                        cmd.Parameters.Add("@createdOn", now);
                        cmd.Parameters.Add("@updatedOn", now);
                        // Fees and process types come from the four Info_* objects; the process
                        // type enums are stored as their int values.
                        cmd.Parameters.Add("@fee_Dept", oRiskLMT.Info_Dept.Fee);
                        cmd.Parameters.Add("@fee_WDraw", oRiskLMT.Info_WDraw.Fee);
                        cmd.Parameters.Add("@fee_Send", oRiskLMT.Info_Send.Fee);
                        cmd.Parameters.Add("@fee_Recv", oRiskLMT.Info_Recv.Fee);
                        cmd.Parameters.Add("@Process_Dept", (int)oRiskLMT.Info_Dept.Type);
                        cmd.Parameters.Add("@Process_WDraw", (int)oRiskLMT.Info_WDraw.Type);
                        cmd.Parameters.Add("@Process_Send", (int)oRiskLMT.Info_Send.Type);
                        cmd.Parameters.Add("@Process_Recv", (int)oRiskLMT.Info_Recv.Type);
                        cmd.Parameters.Add("@Debit", (int)oRiskLMT.Debit);
                        cmd.Parameters.Add("@Credit", (int)oRiskLMT.Credit);
                        cmd.Parameters.Add("@Tag", oRiskLMT.Tag);
                        cmd.ExecuteNonQuery();

                        // Success is set once ExecuteNonQuery returns without throwing; the
                        // in-memory caches are filled only after that.
                        s.Result = true;
                        s.MSG_USER = "User Created successfully ";

                        //Account Information Update in RAM
                        CMT_USER_ACCOUNT_INFO oAccInfo = new CMT_USER_ACCOUNT_INFO();
                        oAccInfo.Balance = 0;
                        oAccInfo.Pending = 0;
                        oAccInfo.Account = oRiskLMT.AccountID;
                        oAccInfo.Currency = oRiskLMT.Curr;
                        oAccInfo.Login = oRiskLMT.Profile;
                        oAccInfo.Profile = oRiskLMT.Profile;
                        oAccInfo.Tag = oRiskLMT.Tag;

                        // ht_User_Account_Info and ht_User_Account_Rsk are keyed by account id. An
                        // existing entry for the same account is replaced, so the most recent call
                        // decides what is cached.
                        if (!ht_User_Account_Info.Contains(oAccInfo.Account))
                            ht_User_Account_Info.Add(oAccInfo.Account, oAccInfo);
                        else
                            ht_User_Account_Info[oAccInfo.Account] = oAccInfo;

                        if (!ht_User_Account_Rsk.Contains(oAccInfo.Account))
                            ht_User_Account_Rsk.Add(oAccInfo.Account, oRiskLMT);
                        else
                            ht_User_Account_Rsk[oAccInfo.Account] = oRiskLMT;

                        // ht_User_Account_BY_ID maps a profile to an ArrayList of its account
                        // infos. The first account for a profile creates the list; later ones are
                        // appended without checking whether the list already holds that account.
                        if (!ht_User_Account_BY_ID.Contains(oAccInfo.Profile))
                        {
                            ArrayList lst = new ArrayList();
                            lst.Add(oAccInfo);
                            ht_User_Account_BY_ID.Add(oAccInfo.Profile, lst);
                        }
                        else
                        {
                            // The stored list is cast back to ArrayList and extended in place;
                            // writing it back under the same key keeps the same list object.
                            ArrayList lst = (ArrayList)ht_User_Account_BY_ID[oAccInfo.Profile];
                            lst.Add(oAccInfo);
                            ht_User_Account_BY_ID[oAccInfo.Profile] = lst;
                        }
                    }
                }

                // Reached only when the lookup found a row. It rewrites the limits, current
                // totals, fees, process types and UpdatedOn, and leaves Status, Balance, Pending,
                // Currency, Debit, Credit, Tag and CreatedOn as stored.
                if (account_found > 0)
                {
                    DateTime now = DateTime.Now.ToUniversalTime();
                    string sql_user_risk = "UPDATE tbl_User_Account_Lmt SET  Status_PerTrans_Recv = @status_PerTrans_Recv, Lmt_PerTrans_Recv = @lmt_PerTrans_Recv, Lmt_Daily_Recv = @lmt_Daily_Recv, Curr_Daily_Recv = @curr_Daily_Recv, ";
                    sql_user_risk += " Lmt_Overall_Recv = @lmt_Overall_Recv, Curr_Overall_Recv = @curr_Overall_Recv, Status_PerTrans_Send = @status_PerTrans_Send, Lmt_PerTrans_Send = @lmt_PerTrans_Send, Lmt_Daily_Send = @lmt_Daily_Send, ";
                    sql_user_risk += " Curr_Daily_Send = @curr_Daily_Send, Lmt_Overall_Send = @lmt_Overall_Send, Curr_Overall_Send = @curr_Overall_Send, Status_PerTrans_Dept = @status_PerTrans_Dept, Lmt_PerTrans_Dept = @lmt_PerTrans_Dept, ";
                    sql_user_risk += " Lmt_Daily_Dept = @lmt_Daily_Dept, Curr_Daily_Dept = @curr_Daily_Dept, Lmt_Overall_Dept = @lmt_Overall_Dept, Curr_Overall_Dept = @curr_Overall_Dept, Status_PerTrans_WDraw = @status_PerTrans_WDraw, ";
                    sql_user_risk += " Lmt_PerTrans_WDraw = @lmt_PerTrans_WDraw, Lmt_Daily_WDraw = @lmt_Daily_WDraw, Curr_Daily_WDraw = @curr_Daily_WDraw, Lmt_Overall_WDraw = @lmt_Overall_WDraw, Curr_Overall_WDraw = @curr_Overall_WDraw, ";
                    sql_user_risk += " UpdatedOn = @updatedOn, Fee_Dept = @fee_Dept, Fee_WDraw = @fee_WDraw, Fee_Send = @fee_Send, Fee_Recv = @fee_Recv , ";
                    sql_user_risk += " Process_Dept = @Process_Dept, Process_WDraw = @Process_WDraw, Process_Send = @Process_Send, Process_Recv = @Process_Recv ";
                    // The row to change is matched on LoginId and Account, whereas the lookup
                    // matched on LoginID and Tag, so the argument's AccountID selects the updated
                    // row.
                    sql_user_risk += " where LoginId = @profile and Account = @account";

                    using (SqlCommand cmd = new SqlCommand(sql_user_risk, oConnection))
                    {

                        // The parameter set mirrors the insert, minus the account-level fields
                        // that the update leaves alone.
                        cmd.Parameters.Add("@profile", oRiskLMT.Profile);
                        cmd.Parameters.Add("@account", oRiskLMT.AccountID);
                        cmd.Parameters.Add("@status_PerTrans_Recv", oRiskLMT.oRecv.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_Recv", oRiskLMT.oRecv.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_Recv", oRiskLMT.oRecv.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_Recv", oRiskLMT.oRecv.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_Recv", oRiskLMT.oRecv.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_Recv", oRiskLMT.oRecv.Curr_Overall);
                        cmd.Parameters.Add("@status_PerTrans_Send", oRiskLMT.oSend.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_Send", oRiskLMT.oSend.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_Send", oRiskLMT.oSend.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_Send", oRiskLMT.oSend.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_Send", oRiskLMT.oSend.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_Send", oRiskLMT.oSend.Curr_Overall);
                        cmd.Parameters.Add("@status_PerTrans_Dept", oRiskLMT.oDeposit.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_Dept", oRiskLMT.oDeposit.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_Dept", oRiskLMT.oDeposit.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_Dept", oRiskLMT.oDeposit.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_Dept", oRiskLMT.oDeposit.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_Dept", oRiskLMT.oDeposit.Curr_Overall);
                        cmd.Parameters.Add("@status_PerTrans_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Status);
                        cmd.Parameters.Add("@lmt_PerTrans_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Lmt_PerTrans);
                        cmd.Parameters.Add("@lmt_Daily_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Lmt_Daily);
                        cmd.Parameters.Add("@curr_Daily_WDraw", oRiskLMT.oWithdraw.Curr_Daily);
                        cmd.Parameters.Add("@lmt_Overall_WDraw", oRiskLMT.oWithdraw.Lmt_Stat.Lmt_Overall);
                        cmd.Parameters.Add("@curr_Overall_WDraw", oRiskLMT.oWithdraw.Curr_Overall);
                        cmd.Parameters.Add("@updatedOn", now);
                        cmd.Parameters.Add("@fee_Dept", oRiskLMT.Info_Dept.Fee);
                        cmd.Parameters.Add("@fee_WDraw", oRiskLMT.Info_WDraw.Fee);
                        cmd.Parameters.Add("@fee_Send", oRiskLMT.Info_Send.Fee);
                        cmd.Parameters.Add("@fee_Recv", oRiskLMT.Info_Recv.Fee);
                        cmd.Parameters.Add("@Process_Dept", (int)oRiskLMT.Info_Dept.Type);
                        cmd.Parameters.Add("@Process_WDraw", (int)oRiskLMT.Info_WDraw.Type);
                        cmd.Parameters.Add("@Process_Send", (int)oRiskLMT.Info_Send.Type);
                        cmd.Parameters.Add("@Process_Recv", (int)oRiskLMT.Info_Recv.Type);
                        cmd.ExecuteNonQuery();

                        // Only the risk cache is refreshed here. ht_User_Account_Info and
                        // ht_User_Account_BY_ID keep whatever entries they already had for this
                        // account.
                        if (!ht_User_Account_Rsk.Contains(oRiskLMT.AccountID))
                            ht_User_Account_Rsk.Add(oRiskLMT.AccountID, oRiskLMT);
                        else
                            ht_User_Account_Rsk[oRiskLMT.AccountID] = oRiskLMT;

                        s.Result = true;
                        s.MSG_USER = "User updated successfully.";
                    }
                }
            }
            catch (Exception ex)
            {
                // The log text and the returned MSG_USER mention KYC status whichever step failed:
                // lookup, insert, update or cache.
                oLogMsg.logMsg("KYC Status " + ex.Message.ToString(), LogItemSeverity.Error);
                s.MSG_USER = "Failed to KYC_Status";
            }
            return s;
        }
        /// <summary>
        /// Appends one ledger entry for an account that belongs to the given login, and returns the
        /// new LedgerId in Result. Result stays -1 with no message when the argument is null or the
        /// account and login are not paired in tbl_User_Account_Lmt. It also stays -1, with a
        /// failure message, when an exception is caught.
        /// </summary>
        public Ret_BIGINT_W ADD_USER_LEDGER(CMT_USER_TRANS oLedgE)
        {
            Ret_BIGINT_W s = new Ret_BIGINT_W();
            s.Result = -1;
            try
            {
                if (oLedgE == null)
                    return s;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                int account_found = 0;
                // count(*) always returns a row, even when nothing matches. The check is therefore
                // whether at least one limits row links this account to this login.
                string check_acc = "Select count(*) from tbl_User_Account_Lmt with (nolock) where [Account] = @Account and [LoginId] = @LoginId";
                using (SqlCommand cmd = new SqlCommand(check_acc, oConnection))
                {
                    cmd.Parameters.Add("@Account", oLedgE.Account);
                    cmd.Parameters.Add("@LoginId", oLedgE.LoginId);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                account_found = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }
                if (account_found > 0)
                {
                    // Every entry is recorded with an exchange rate of 1.
                    double ExchRate = 1;
                    DateTime now = DateTime.Now.ToUniversalTime();
                    // CreatedOn and ScheduledOn both receive the same UTC time. The trailing
                    // SELECT @@IDENTITY returns the identity value generated in this session,
                    // which is read back as the new LedgerId.
                    string sql_Ledger = "Insert into tbl_UserLedger (LoginId, Account, [Status], Source, TransType, Amount, Fee, Debit_Credit, Reference, Remarks_Client, Remarks_Admin, CreatedOn, ScheduledOn, Remarks_Trans, ExchRate)";
                    sql_Ledger += "values (@loginId, @account, @status, @source, @transType, @amount, @fee, @debit_Credit, @reference, @remarks_Client, @remarks_Admin, @createdOn, @scheduledOn, @Remarks_Trans, @ExchRate); SELECT @@IDENTITY as LedgerId";
                    using (SqlCommand cmd = new SqlCommand(sql_Ledger, oConnection))
                    {
                        cmd.Parameters.Add("@loginId", oLedgE.LoginId);
                        cmd.Parameters.Add("@account", (string)oLedgE.Account);
                        cmd.Parameters.Add("@status", oLedgE.Status);
                        cmd.Parameters.Add("@source", oLedgE.Source);
                        cmd.Parameters.Add("@transType", oLedgE.Trans_type);
                        cmd.Parameters.Add("@amount", (double)oLedgE.Amount);
                        cmd.Parameters.Add("@fee", (double)oLedgE.Fee);
                        // The entry's Trans_Source fills the Debit_Credit column.
                        cmd.Parameters.Add("@debit_Credit", oLedgE.Trans_Source);
                        // A null reference or remark is sent as DBNull, because a parameter whose
                        // value is null is treated as not supplied; the column then stores SQL
                        // NULL.
                        cmd.Parameters.Add("@reference", (object)oLedgE.Reference ?? DBNull.Value);
                        cmd.Parameters.Add("@remarks_Client", (object)oLedgE.Remarks_Client ?? DBNull.Value);
                        cmd.Parameters.Add("@remarks_Admin", (object)oLedgE.Remarks_Admin ?? DBNull.Value);
                        cmd.Parameters.Add("@Remarks_Trans", (object)oLedgE.Remarks_Trans ?? DBNull.Value);
                        cmd.Parameters.Add("@createdOn", (DateTime)now);
                        cmd.Parameters.Add("@scheduledOn", (DateTime)now);
                        cmd.Parameters.Add("@ExchRate", (double)ExchRate);
                        // ExecuteScalar returns the first column of the first row the batch
                        // yields, which is the identity from the SELECT. Convert.ToInt64 then
                        // turns that numeric value into the long Result.
                        object insertedId = cmd.ExecuteScalar();
                        s.Result = Convert.ToInt64(insertedId);
                        s.MSG_USER = "User created added succesfully ";
                        // Timestamp is the same UTC instant stored in CreatedOn, formatted as
                        // yyyy-MM-dd HH:mm:ss with sub-seconds dropped.
                        s.Timestamp = now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADM ACCOUNT " + ex.Message.ToString(), LogItemSeverity.Error);
                s.MSG_USER = "Failed to ADM ACCOUNT";
            }
            return s;
        }
        /// <summary>
        /// Returns the outcome string of posting one page of ledger rows, not the rows themselves.
        /// A null filter returns an empty string without posting anything. Every other path,
        /// including a caught database error, still posts whatever Count and rows were gathered.
        /// </summary>
        public async Task<string> GET_USER_TRANS(WLT_FILTER_INFO oFilter)
        {
            CMT_USER_TRANS_ALL oLedger = new CMT_USER_TRANS_ALL();
            oLedger.lstLedger = new List<CMT_USER_TRANS>();

            try
            {
                if (oFilter == null)
                    return "";

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // The window is widened to whole days. A dtFrom at 14:30 becomes 00:00:01 of that
                // day, and a dtTo at 09:15 becomes 23:59:59 of its day. Because the query uses
                // strict > and <, rows stamped at or before 00:00:01 on the first day, or exactly
                // at 23:59:59 on the last, fall outside.
                DateTime dtFrom1 = Convert.ToDateTime(oFilter.dtFrom);
                DateTime dtFrom = new DateTime(dtFrom1.Year, dtFrom1.Month, dtFrom1.Day, 0, 0, 1);

                DateTime dtTo1 = Convert.ToDateTime(oFilter.dtTo);
                DateTime dtTo = new DateTime(dtTo1.Year, dtTo1.Month, dtTo1.Day, 23, 59, 59);

                int TransType1 = (int)oFilter.oTransType;

                // Count is the total number of rows matching the type, the window and the optional
                // login, regardless of paging, so it can exceed the number of rows returned.
                string sql_Count = "Select count(*) from tbl_UserLedger with (nolock) ";
                sql_Count += " where [TransType] = @TransType ";

                // The LoginId condition is added only for the LoginID filter type, and both
                // queries must add the matching @LoginId parameter under the same test.
                if (oFilter.oFilter == CMT_FILTER_TYPE.LoginID)
                    sql_Count += " and [LoginId] = @LoginId ";

                sql_Count += " and [CreatedOn] > @dtFrom and [CreatedOn] < @dtTo ";

                using (SqlCommand cmd = new SqlCommand(sql_Count, oConnection))
                {
                    cmd.Parameters.Add("@TransType", TransType1);
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);

                    if (oFilter.oFilter == CMT_FILTER_TYPE.LoginID)
                    {
                        // For the LoginID filter, Value must parse as an int. A non-numeric value
                        // throws FormatException, which is caught below and leaves Count at 0 and
                        // the list empty.
                        int LoginID = Convert.ToInt32(oFilter.Value);
                        cmd.Parameters.Add("@LoginId", LoginID);
                    }

                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                oLedger.Count = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                // Rows are fetched only when Value converts to a positive int, whatever the filter
                // type. A Value of 0 or below returns Count alone with an empty list, and a
                // non-numeric Value throws here even for other filter types.
                int Filter_value = Convert.ToInt32(oFilter.Value);

                if (Filter_value > 0)
                {
                    // ROW_NUMBER numbers the matches newest first, and the outer BETWEEN keeps
                    // RowNr from Initial to MaxCount inclusive. MaxCount is therefore the last row
                    // number, not a page size: Initial 11 and MaxCount 20 return the 11th to 20th
                    // newest rows, ten at most.
                    string sql_Select = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY CreatedOn desc) RowNr, [LedgerId], [LoginId], [Account], [Status], [Source], [TransType], [Amount], [Fee], [Debit_Credit], [Reference], [Remarks_Client], [Remarks_Admin], Remarks_Trans, [CreatedOn], [ScheduledOn] from tbl_UserLedger ";
                    sql_Select += " with (nolock) ";
                    sql_Select += " where [TransType] = @TransType ";
                    if (oFilter.oFilter == CMT_FILTER_TYPE.LoginID)
                        sql_Select += " and [LoginId] = @LoginId ";
                    sql_Select += "  and [CreatedOn] > @dtFrom and [CreatedOn] < @dtTo ";
                    sql_Select += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                    int TransType = (int)oFilter.oTransType;
                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        cmd.Parameters.Add("@TransType", TransType);
                        cmd.Parameters.Add("@dtFrom", dtFrom);
                        cmd.Parameters.Add("@dtTo", dtTo);
                        // Initial and MaxCount are bound as strings, so SQL Server converts them
                        // when comparing with the integer RowNr.
                        cmd.Parameters.Add("@Initial", oFilter.Initial.ToString());
                        cmd.Parameters.Add("@MaxCount", oFilter.MaxCount.ToString());
                        if (oFilter.oFilter == CMT_FILTER_TYPE.LoginID)
                        {
                            int LoginID = Convert.ToInt32(oFilter.Value);
                            cmd.Parameters.Add("@LoginId", LoginID);
                        }

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Column 0 is RowNr, which ROW_NUMBER never leaves null, so every
                                // row read is added. Columns 1 to 14 map onto the entry, and
                                // ScheduledOn at column 15 is not read.
                                if (!reader.IsDBNull(0))
                                {
                                    CMT_USER_TRANS oLedgerID = new CMT_USER_TRANS();
                                    // Convert.ToString turns NULL reference and remark columns
                                    // into empty strings. A NULL in any numeric or date column
                                    // throws InvalidCastException instead; that is caught below,
                                    // and the rows already added are kept.
                                    oLedgerID.LedgerId = Convert.ToInt32(reader.GetValue(1));
                                    oLedgerID.LoginId = Convert.ToInt32(reader.GetValue(2));
                                    oLedgerID.Account = Convert.ToString(reader.GetValue(3));
                                    oLedgerID.Status = (CMT_STATUS)Convert.ToInt32(reader.GetValue(4));
                                    oLedgerID.Source = (CMT_SOURCE)Convert.ToInt32(reader.GetValue(5));
                                    oLedgerID.Trans_type = (CMT_TRANS_TYPE)Convert.ToInt32(reader.GetValue(6));
                                    oLedgerID.Amount = Convert.ToDouble(reader.GetValue(7));
                                    oLedgerID.Fee = Convert.ToDouble(reader.GetValue(8));
                                    oLedgerID.Trans_Source = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(9));
                                    oLedgerID.Reference = Convert.ToString(reader.GetValue(10));
                                    oLedgerID.Remarks_Client = Convert.ToString(reader.GetValue(11));
                                    oLedgerID.Remarks_Admin = Convert.ToString(reader.GetValue(12));
                                    oLedgerID.Remarks_Trans = Convert.ToString(reader.GetValue(13));
                                    DateTime dtCreatedOn = Convert.ToDateTime(reader.GetValue(14));
                                    // CreatedOn is returned as yyyy-MM-dd HH:mm:ss text, with
                                    // sub-second precision dropped.
                                    oLedgerID.CreatedOn = dtCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");

                                    oLedger.lstLedger.Add(oLedgerID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_TRANS: " + ex.Message, LogItemSeverity.Error);
            }
            // The callback sits after the try/catch, so it also runs after a database failure,
            // posting whatever was gathered; its status string becomes this method's result.
            string response = await GET_USER_TRANSCallback(oFilter, oLedger);
            return response;	
        }
        /// <summary>
        /// Posts the ledger page as JSON and reports the outcome. It returns a success text for a
        /// 2xx reply, or a failure text carrying the HTTP status code otherwise. When an exception
        /// such as a malformed URL or a network error is caught and logged, it returns Default
        /// value.
        /// </summary>
        private async Task<string> GET_USER_TRANSCallback(WLT_FILTER_INFO oFilter, CMT_USER_TRANS_ALL oLedger)
        {
            string Callback = "Default value";

            try
            {
                // oFilter is never null here, because GET_USER_TRANS returns before posting in
                // that case. The filter's Callback_URL is percent-encoded into the acc query
                // value, and a null becomes an empty value.
                string url = URL_Fenrivel;
                url += "apiGatway/get_usr_trans?acc=" + Uri.EscapeDataString(oFilter.Callback_URL ?? string.Empty);

                // A new HttpClient is created and disposed for each post.
                using (var httpClient = new HttpClient())
                {
                    // The whole CMT_USER_TRANS_ALL is serialized with default Newtonsoft settings,
                    // so the receiver gets both Count and lstLedger.
                    string json = JsonConvert.SerializeObject(oLedger);
                    
                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    
                    var response = await httpClient.PostAsync(url, content);
                    
                    // IsSuccessStatusCode is true for 2xx codes only. The response body is never
                    // read, so anything the endpoint returns is ignored.
                    if (response.IsSuccessStatusCode)
                    {
                        Callback = $"Send data Callback successful";
                    }
                    else
                    {
                        Callback = string.Format("POST Callback failed. Status code: {0}", response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("PostCallbackAsync: " + ex.Message, LogItemSeverity.Error);
            }
            return Callback;
        }
    }
}
