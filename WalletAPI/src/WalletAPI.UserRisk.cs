/*
 * Keeps per-login, per-currency limit rows in tbl_User_Account_Lmt and reads them back, and also
 * lists admin account balances. ADD_EDIT_USER_RISK looks up the login and currency to choose
 * between insert and update. It writes the receive, send, deposit and withdraw blocks of limits
 * and running totals, plus fees and process types, then mirrors the result in the hashtables
 * shared with the rest of the partial class. GET_USER_RISK_BY_CURR reads the same columns back
 * into the same nested structure, so its results can be passed back to ADD_EDIT_USER_RISK. Each
 * method calls InitializeDB when the shared oConnection is not open. None of them rethrows:
 * failures show up as Result false or as an empty or partial list, with the message logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using LoggerNxLib;
using STRUCT_MASTER;
using StructNxLib;
using RemarkLib;
using GenerateRefLib;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MailerNxLib;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        #region Users

        #region ADD_EDIT_USER_RISK
        /// <summary>
        /// Inserts a limit row when the login has none for this currency, otherwise updates it,
        /// then refreshes the caches. Result is true only once the SQL statement has run. A null
        /// argument returns Result false with no message. The method reads oRecv, oSend, oDeposit,
        /// oWithdraw, each one's Lmt_Stat and the four Info_ objects, so a null among them throws
        /// inside the try and ends in the catch.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_EDIT_USER_RISK(STRUCT_MASTER.CMT_USER_RISK_LMT oRiskLMT)
        {
            StructNxLib.Ret_BOOL res = new StructNxLib.Ret_BOOL();
            // Starts false so that the null-argument return and any exception thrown before the
            // statement runs both report failure.
            res.Result = false;
            try
            {
                if (oRiskLMT == null)
                    return res;

                // Every command below runs on this one shared connection, so it must be open
                // before the first query.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // Debit and Credit are forced to ENABLE whatever the caller sent. The insert
                // writes them to the row and the cache. The update leaves those columns alone, but
                // the cached object still carries ENABLE.
                oRiskLMT.Debit = StructNxLib.ENABLE_DISABLE.ENABLE;
                oRiskLMT.Credit = StructNxLib.ENABLE_DISABLE.ENABLE;



                string sCurrency = oRiskLMT.Curr;
                // New rows always start with a balance of 0, and the cached account info uses the
                // same 0.
                double fBalance = 0;
                DateTime tCreate = DateTime.Now.ToUniversalTime();
                // Picks the branch below. It receives the LoginID value of the first matching row,
                // not a row count. For example, a row with LoginID 1005 gives 1005 and leads to
                // the update, while no row leaves 0 and leads to the insert.
                int iCount = 0;

                // The nolock hint reads without taking shared locks, so uncommitted rows from
                // other connections can be seen.
                String sQuery_ct_user = "Select LoginID from tbl_User_Account_Lmt with (nolock) where LoginID = @loginID and [Currency] = @Currency ";
                using (SqlCommand cmd_ct_user = new SqlCommand(sQuery_ct_user, oConnection))
                {
                    cmd_ct_user.Parameters.Add("@loginID", oRiskLMT.Profile);
                    cmd_ct_user.Parameters.Add("@Currency", oRiskLMT.Curr);
                    using (SqlDataReader reader_ct_user = cmd_ct_user.ExecuteReader())
                    {
                        if (reader_ct_user.Read())
                        {
                            // A NULL LoginID leaves iCount at 0, so the call goes to the insert
                            // branch.
                            if (!reader_ct_user.IsDBNull(0))
                                iCount = System.Convert.ToInt32(reader_ct_user.GetValue(0));
                        }
                    }
                }

                // iCount is not changed inside this branch, so at most one of this block and the
                // update block below runs.
                if (iCount <= 0)
                {
                    oRiskLMT.Debit = StructNxLib.ENABLE_DISABLE.ENABLE;
                    oRiskLMT.Credit = StructNxLib.ENABLE_DISABLE.ENABLE;
                    DateTime tCre = DateTime.Now.ToUniversalTime();
                    // The column list and the values list are matched by position. A new column
                    // needs an entry in both strings and a matching parameter.
                    String sQuery = "Insert into tbl_User_Account_Lmt (LoginId, Account, Currency, [Status], Balance, Pending, Status_PerTrans_Recv, Lmt_PerTrans_Recv, Lmt_Daily_Recv, Curr_Daily_Recv, Lmt_Overall_Recv, Curr_Overall_Recv, Status_PerTrans_Send, Lmt_PerTrans_Send, Lmt_Daily_Send, Curr_Daily_Send, Lmt_Overall_Send, Curr_Overall_Send,Status_PerTrans_Dept, Lmt_PerTrans_Dept, Lmt_Daily_Dept, Curr_Daily_Dept, Lmt_Overall_Dept, Curr_Overall_Dept, Status_PerTrans_WDraw, Lmt_PerTrans_WDraw, Lmt_Daily_WDraw, Curr_Daily_WDraw, Lmt_Overall_WDraw, Curr_Overall_WDraw, CreatedOn, UpdatedOn, Fee_Dept, Fee_WDraw, Fee_Send, Fee_Recv, Process_Dept, Process_WDraw, Process_Send, Process_Recv, Debit, Credit, [Tag])";
                    // Appending this gives "[Tag])values (", which SQL Server accepts without a
                    // space.
                    sQuery += "values (@profile, @account, @Curr, @status, @balance, @pending, @status_PerTrans_Recv, @lmt_PerTrans_Recv, @lmt_Daily_Recv, @curr_Daily_Recv, @lmt_Overall_Recv, @curr_Overall_Recv, @status_PerTrans_Send, @lmt_PerTrans_Send, @lmt_Daily_Send, @curr_Daily_Send, @lmt_Overall_Send, @curr_Overall_Send, @status_PerTrans_Dept, @lmt_PerTrans_Dept, @lmt_Daily_Dept, @curr_Daily_Dept, @lmt_Overall_Dept, @curr_Overall_Dept, @status_PerTrans_WDraw, @lmt_PerTrans_WDraw, @lmt_Daily_WDraw, @curr_Daily_WDraw, @lmt_Overall_WDraw, @curr_Overall_WDraw, @createdOn, @updatedOn, @fee_Dept, @fee_WDraw, @fee_Send, @fee_Recv, @Process_Dept, @Process_WDraw, @Process_Send, @Process_Recv, @Debit, @Credit, @Tag)";

                    using (SqlCommand cmd = new SqlCommand(sQuery, oConnection))
                    {
                        cmd.Parameters.Add("@profile", oRiskLMT.Profile);
                        cmd.Parameters.Add("@account", oRiskLMT.AccountID);
                        cmd.Parameters.Add("@Curr", sCurrency);

                        // The row's overall Status comes from Risk_Status, while each direction's
                        // status comes from its own Lmt_Stat.Status.
                        cmd.Parameters.Add("@status", oRiskLMT.Risk_Status);
                        cmd.Parameters.Add("@balance", fBalance);
                        cmd.Parameters.Add("@pending", oRiskLMT.Pending);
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
                        cmd.Parameters.Add("@createdOn", tCre);
                        cmd.Parameters.Add("@updatedOn", tCre);
                        // Fees are stored as given. Process types, Debit and Credit are stored as
                        // their integer enum values, and GET_USER_RISK_BY_CURR casts those
                        // integers back.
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

                        // If the insert throws, none of the cache updates below run and Result
                        // stays false.
                        cmd.ExecuteNonQuery();

                        // Result is set before the cache updates. An exception in them is caught
                        // afterwards, so the caller gets Result true together with the failure
                        // message.
                        res.Result = true;
                        res.MSG_USER = "User Created successfully ";

                        // The cached account info mirrors the new row. Pending is cached as 0 even
                        // though the row was written with oRiskLMT.Pending.
                        STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oUser = new CMT_USER_ACCOUNT_INFO();
                        oUser.Balance = fBalance;
                        oUser.Pending = 0;
                        oUser.Account = oRiskLMT.AccountID;
                        oUser.Currency = oRiskLMT.Curr;
                        oUser.Login = oRiskLMT.Profile;
                        // Login and Profile both take oRiskLMT.Profile.
                        oUser.Profile = oRiskLMT.Profile;
                        oUser.Tag = oRiskLMT.Tag;

                        // Keyed by account ID. An existing entry is replaced, so the last write
                        // for an account wins.
                        if (!ht_User_Account_Info.Contains(oUser.Account))
                            ht_User_Account_Info.Add(oUser.Account, oUser);
                        else
                            ht_User_Account_Info[oUser.Account] = oUser;

                        // The risk cache, also keyed by account ID, stores the input including the
                        // forced Debit and Credit values.
                        if (!ht_User_Account_Rsk.Contains(oUser.Account))
                            ht_User_Account_Rsk.Add(oUser.Account, oRiskLMT);
                        else
                            ht_User_Account_Rsk[oUser.Account] = oRiskLMT;

                        // Each profile maps to an ArrayList of account infos. The new entry is
                        // appended without checking whether that account is already in the list.
                        if (!ht_User_Account_BY_ID.Contains(oUser.Profile))
                        {
                            ArrayList arrAcc = new ArrayList();
                            arrAcc.Add(oUser);
                            ht_User_Account_BY_ID.Add(oUser.Profile, arrAcc);
                        }
                        else
                        {
                            ArrayList arrAcc = (ArrayList)ht_User_Account_BY_ID[oUser.Profile];
                            arrAcc.Add(oUser);
                            ht_User_Account_BY_ID[oUser.Profile] = arrAcc;
                        }

                        // Per-tag account set: arrAccount keeps the IDs without duplicates.
                        // Accounts is the quoted, comma-separated list PROCESS_UPLOAD builds.
                        // Example: adding A1 then B2 gives "'A1','B2',".
                        if (!ht_Tag_Accounts.Contains(oRiskLMT.Tag))
                        {
                            // A tag seen for the first time gets a fresh entry whose list holds
                            // only this account ID.
                            STRUCT_MASTER.CMT_WLT_CURR_ALL canAccount = new STRUCT_MASTER.CMT_WLT_CURR_ALL();
                            canAccount.arrAccount = new ArrayList();
                            canAccount.arrAccount.Add(oRiskLMT.AccountID);
                            // On a new entry Accounts starts as null, and string += treats null as
                            // empty, so the first append gives "'A1',".
                            canAccount.Accounts += "'" + oRiskLMT.AccountID + "',";
                            ht_Tag_Accounts.Add(oRiskLMT.Tag, canAccount);
                        }
                        else
                        {
                            STRUCT_MASTER.CMT_WLT_CURR_ALL canAccount = (STRUCT_MASTER.CMT_WLT_CURR_ALL)ht_Tag_Accounts[oRiskLMT.Tag];
                            // ArrayList.Contains compares with Equals, so string IDs match by
                            // value. A repeated ID leaves both arrAccount and Accounts unchanged.
                            if (!canAccount.arrAccount.Contains(oRiskLMT.AccountID))
                            {
                                canAccount.arrAccount.Add(oRiskLMT.AccountID);
                                canAccount.Accounts += "'" + oRiskLMT.AccountID + "',";
                                // The entry is written back to the table only when an ID was
                                // added.
                                ht_Tag_Accounts[oRiskLMT.Tag] = canAccount;
                            }
                        }
                    }
                }

                // Taken when the lookup found a row with a positive LoginID.
                if (iCount > 0)
                {
                    DateTime upd = DateTime.Now.ToUniversalTime();
                    // The update writes only limits, running totals, UpdatedOn, fees and process
                    // types. Status, Balance, Pending, Debit, Credit, Tag and CreatedOn keep their
                    // stored values.
                    String sQuery = "UPDATE tbl_User_Account_Lmt SET  Status_PerTrans_Recv = @status_PerTrans_Recv, Lmt_PerTrans_Recv = @lmt_PerTrans_Recv, Lmt_Daily_Recv = @lmt_Daily_Recv, Curr_Daily_Recv = @curr_Daily_Recv, ";
                    sQuery += " Lmt_Overall_Recv = @lmt_Overall_Recv, Curr_Overall_Recv = @curr_Overall_Recv, Status_PerTrans_Send = @status_PerTrans_Send, Lmt_PerTrans_Send = @lmt_PerTrans_Send, Lmt_Daily_Send = @lmt_Daily_Send, ";
                    sQuery += " Curr_Daily_Send = @curr_Daily_Send, Lmt_Overall_Send = @lmt_Overall_Send, Curr_Overall_Send = @curr_Overall_Send, Status_PerTrans_Dept = @status_PerTrans_Dept, Lmt_PerTrans_Dept = @lmt_PerTrans_Dept, ";
                    sQuery += " Lmt_Daily_Dept = @lmt_Daily_Dept, Curr_Daily_Dept = @curr_Daily_Dept, Lmt_Overall_Dept = @lmt_Overall_Dept, Curr_Overall_Dept = @curr_Overall_Dept, Status_PerTrans_WDraw = @status_PerTrans_WDraw, ";
                    sQuery += " Lmt_PerTrans_WDraw = @lmt_PerTrans_WDraw, Lmt_Daily_WDraw = @lmt_Daily_WDraw, Curr_Daily_WDraw = @curr_Daily_WDraw, Lmt_Overall_WDraw = @lmt_Overall_WDraw, Curr_Overall_WDraw = @curr_Overall_WDraw, ";
                    sQuery += " UpdatedOn = @updatedOn, Fee_Dept = @fee_Dept, Fee_WDraw = @fee_WDraw, Fee_Send = @fee_Send, Fee_Recv = @fee_Recv , ";
                    sQuery += " Process_Dept = @Process_Dept, Process_WDraw = @Process_WDraw, Process_Send = @Process_Send, Process_Recv = @Process_Recv ";
                    // This WHERE matches LoginId and Account, while the lookup above matched
                    // LoginID and Currency. Every row with this login and account is updated,
                    // whatever its currency.
                    sQuery += " where LoginId = @profile and Account = @account";
                    using (SqlCommand cmd = new SqlCommand(sQuery, oConnection))
                    {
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
                        cmd.Parameters.Add("@updatedOn", upd);
                        cmd.Parameters.Add("@fee_Dept", oRiskLMT.Info_Dept.Fee);
                        cmd.Parameters.Add("@fee_WDraw", oRiskLMT.Info_WDraw.Fee);
                        cmd.Parameters.Add("@fee_Send", oRiskLMT.Info_Send.Fee);
                        cmd.Parameters.Add("@fee_Recv", oRiskLMT.Info_Recv.Fee);
                        cmd.Parameters.Add("@Process_Dept", (int)oRiskLMT.Info_Dept.Type);
                        cmd.Parameters.Add("@Process_WDraw", (int)oRiskLMT.Info_WDraw.Type);
                        cmd.Parameters.Add("@Process_Send", (int)oRiskLMT.Info_Send.Type);
                        cmd.Parameters.Add("@Process_Recv", (int)oRiskLMT.Info_Recv.Type);

                        // The number of affected rows is not checked, so Result becomes true even
                        // when no row matches the login and account.
                        cmd.ExecuteNonQuery();

                        // Only the risk cache is refreshed on update. The account info, profile
                        // and tag tables keep what they held before.
                        if (!ht_User_Account_Rsk.Contains(oRiskLMT.AccountID))
                            ht_User_Account_Rsk.Add(oRiskLMT.AccountID, oRiskLMT);
                        else
                            ht_User_Account_Rsk[oRiskLMT.AccountID] = oRiskLMT;

                        res.Result = true;
                        res.MSG_USER = "User updated successfully.";
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text goes to the log and MSG_USER gets a fixed failure text.
                // Result stays false unless it was already set true after the insert.
                oLogMsg.logMsg("KYC Status " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
                res.MSG_USER = "Failed to KYC_Status";
            }
            return res;
        }
        #endregion 
        #region GET_ADM_CURRENT_BY_CURR
        /// <summary>
        /// Returns every row of tbl_WLT_Adm_Account, with no parameters or filter, and skips rows
        /// whose Tag is NULL. An error returns whatever rows were read before it, or an empty list
        /// if it came before the first row.
        /// </summary>
        public List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO> GET_ADM_CURRENT_BY_CURR()
        {
            List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO> res = new List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO>();
            try
            {
                // Reconnects the shared connection when it is not open, as the other methods do.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                String query = "select [Tag], [Currency], [Balance], [Pending] from tbl_WLT_Adm_Account with (nolock)";

                using (SqlCommand dbCommand = new SqlCommand(query, oConnection))
                {
                    using (SqlDataReader reader = dbCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO oBalance = new STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO();
                                // Convert.ToString turns a non-null value into its text form. Tag
                                // and Currency are taken as text whatever their column types.
                                oBalance.Tag = System.Convert.ToString(reader.GetValue(0));
                                oBalance.Currency = System.Convert.ToString(reader.GetValue(1));
                                oBalance.Balance = System.Convert.ToDouble(reader.GetValue(2));
                                oBalance.Pending = System.Convert.ToDouble(reader.GetValue(3));

                                res.Add(oBalance);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_CURRENT_BY_CURR " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return res;
        }
        #endregion
        #region GET_USER_RISK_BY_CURR
        /// <summary>
        /// Reads all limit rows for the filter's Profile, narrowed to one currency when Currency is
        /// non-empty. Each row becomes a fully built CMT_USER_RISK_LMT in the same shape
        /// ADD_EDIT_USER_RISK writes. The result is empty for a null filter or an early error, and
        /// partial if a later row fails.
        /// </summary>
        public List<STRUCT_MASTER.CMT_USER_RISK_LMT> GET_USER_RISK_BY_CURR(STRUCT_MASTER.CMT_ADM_PARAM_FILTER oFilterObj)
        {
            List<STRUCT_MASTER.CMT_USER_RISK_LMT> res = new List<STRUCT_MASTER.CMT_USER_RISK_LMT>();
            StructNxLib.Ret_BOOL obj = new StructNxLib.Ret_BOOL();
            obj.Result = false;
            try
            {
                if (oFilterObj == null)
                    return res;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // The login ID goes in as a parameter, so it is never spliced into the SQL text.
                int iProf = oFilterObj.Profile;

                String query = "Select oLmt.[LoginId], oLmt.[Account], oLmt.[Currency], oLmt.[Status], oLmt.[Balance], oLmt.[Pending], oLmt.[Status_PerTrans_Recv], oLmt.[Lmt_PerTrans_Recv], oLmt.[Lmt_Daily_Recv], oLmt.[Curr_Daily_Recv], oLmt.[Lmt_Overall_Recv], oLmt.[Curr_Overall_Recv], oLmt.[Status_PerTrans_Send], ";
                query += " oLmt.[Lmt_PerTrans_Send], oLmt.[Lmt_Daily_Send], oLmt.[Curr_Daily_Send], oLmt.[Lmt_Overall_Send], oLmt.[Curr_Overall_Send], oLmt.[Status_PerTrans_Dept], oLmt.[Lmt_PerTrans_Dept], oLmt.[Lmt_Daily_Dept], oLmt.[Curr_Daily_Dept], oLmt.[Lmt_Overall_Dept], oLmt.[Curr_Overall_Dept], ";
                query += "oLmt.[Status_PerTrans_WDraw], oLmt.[Lmt_PerTrans_WDraw], oLmt.[Lmt_Daily_WDraw], oLmt.[Curr_Daily_WDraw], oLmt.[Lmt_Overall_WDraw], oLmt.[Curr_Overall_WDraw],  oLmt.[CreatedOn], oLmt.[UpdatedOn], oLmt.[Fee_Dept], oLmt.[Fee_WDraw], oLmt.[Fee_Send], oLmt.[Fee_Recv], oLmt.[Process_Dept], ";
                // This select order fixes the reader indexes used below. CreatedOn appears twice,
                // at 30 and 42, with UpdatedOn at 31. The code reads index 42 for the creation
                // time and never reads 30 or 31. Tag is index 43.
                query += " oLmt.[Process_WDraw], oLmt.[Process_Send], oLmt.[Process_Recv], oLmt.Debit, oLmt.Credit,oLmt.[CreatedOn], oLmt.[Tag]  from tbl_User_Account_Lmt oLmt with(nolock)  where oLmt.LoginId =  @Profile ";

                // An empty Currency returns rows for every currency. A null Currency throws here,
                // and the catch returns the empty list.
                if (oFilterObj.Currency.Length > 0)
                    query += " and oLmt.[Currency] = @Currency ";

                using (SqlCommand dbCommand = new SqlCommand(query, oConnection))
                {
                    dbCommand.Parameters.Add("@Profile", iProf);
                    // Repeats the same test so that @Currency is added exactly when the query text
                    // refers to it. A parameter the SQL text names but the command lacks would
                    // fail at execution.
                    if (oFilterObj.Currency.Length > 0)
                        dbCommand.Parameters.Add("@Currency", oFilterObj.Currency);

                    using (SqlDataReader reader = dbCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a NULL LoginId are skipped.
                            if (!reader.IsDBNull(0))
                            {
                                // All nested objects are created before they are filled, so the
                                // assignments below never hit a null member. ADD_EDIT_USER_RISK
                                // dereferences each of them if the result is passed back.
                                STRUCT_MASTER.CMT_USER_RISK_LMT temp = new STRUCT_MASTER.CMT_USER_RISK_LMT();
                                temp.oRecv = new STRUCT_MASTER.CMT_LMT_CURR();
                                temp.oRecv.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                temp.oSend = new STRUCT_MASTER.CMT_LMT_CURR();
                                temp.oSend.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                temp.oDeposit = new STRUCT_MASTER.CMT_LMT_CURR();
                                temp.oDeposit.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                temp.oWithdraw = new STRUCT_MASTER.CMT_LMT_CURR();
                                temp.oWithdraw.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                temp.Info_Dept = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                                temp.Info_Recv = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                                temp.Info_Send = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                                temp.Info_WDraw = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                                temp.oTimestamp = new StructNxLib.TIMESTAMP_INFO();

                                temp.Profile = System.Convert.ToInt32(reader.GetValue(0));
                                temp.AccountID = reader.GetValue(1).ToString();
                                temp.Curr = reader.GetValue(2).ToString();
                                // Enum.Parse accepts either a member name or a numeric string. A
                                // stored 1 therefore maps to the member whose value is 1, and a
                                // number with no named member is still accepted.
                                temp.Risk_Status = (StructNxLib.ENABLE_DISABLE)(Enum.Parse(typeof(StructNxLib.ENABLE_DISABLE), reader.GetValue(3).ToString()));
                                temp.Balance = System.Convert.ToDouble(reader.GetValue(4));
                                temp.Pending = System.Convert.ToDouble(reader.GetValue(5));

                                temp.oRecv.Lmt_Stat.Status = (StructNxLib.ENABLE_DISABLE)(Enum.Parse(typeof(STRUCT_MASTER.CMT_TRANS_TYPE), reader.GetValue(6).ToString()));
                                // Each direction block follows the same six-column pattern:
                                // status, per-transaction limit, daily limit, current daily total,
                                // overall limit, current overall total. Receive starts at 6, send
                                // at 12, deposit at 18 and withdraw at 24.
                                temp.oRecv.Lmt_Stat.Lmt_PerTrans = System.Convert.ToDouble(reader.GetValue(7));
                                temp.oRecv.Lmt_Stat.Lmt_Daily = System.Convert.ToDouble(reader.GetValue(8));
                                temp.oRecv.Curr_Daily = System.Convert.ToDouble(reader.GetValue(9));
                                temp.oRecv.Lmt_Stat.Lmt_Overall = System.Convert.ToDouble(reader.GetValue(10));
                                temp.oRecv.Curr_Overall = System.Convert.ToDouble(reader.GetValue(11));

                                temp.oSend.Lmt_Stat.Status = (StructNxLib.ENABLE_DISABLE)(Enum.Parse(typeof(STRUCT_MASTER.CMT_TRANS_TYPE), reader.GetValue(12).ToString()));
                                temp.oSend.Lmt_Stat.Lmt_PerTrans = System.Convert.ToDouble(reader.GetValue(13));
                                temp.oSend.Lmt_Stat.Lmt_Daily = System.Convert.ToDouble(reader.GetValue(14));
                                temp.oSend.Curr_Daily = System.Convert.ToDouble(reader.GetValue(15));
                                temp.oSend.Lmt_Stat.Lmt_Overall = System.Convert.ToDouble(reader.GetValue(16));
                                temp.oSend.Curr_Overall = System.Convert.ToDouble(reader.GetValue(17));

                                temp.oDeposit.Lmt_Stat.Status = (StructNxLib.ENABLE_DISABLE)(Enum.Parse(typeof(STRUCT_MASTER.CMT_TRANS_TYPE), reader.GetValue(18).ToString()));
                                temp.oDeposit.Lmt_Stat.Lmt_PerTrans = System.Convert.ToDouble(reader.GetValue(19));
                                temp.oDeposit.Lmt_Stat.Lmt_Daily = System.Convert.ToDouble(reader.GetValue(20));
                                temp.oDeposit.Curr_Daily = System.Convert.ToDouble(reader.GetValue(21));
                                temp.oDeposit.Lmt_Stat.Lmt_Overall = System.Convert.ToDouble(reader.GetValue(22));
                                temp.oDeposit.Curr_Overall = System.Convert.ToDouble(reader.GetValue(23));

                                temp.oWithdraw.Lmt_Stat.Status = (StructNxLib.ENABLE_DISABLE)(Enum.Parse(typeof(STRUCT_MASTER.CMT_TRANS_TYPE), reader.GetValue(24).ToString()));
                                temp.oWithdraw.Lmt_Stat.Lmt_PerTrans = System.Convert.ToDouble(reader.GetValue(25));
                                temp.oWithdraw.Lmt_Stat.Lmt_Daily = System.Convert.ToDouble(reader.GetValue(26));
                                temp.oWithdraw.Curr_Daily = System.Convert.ToDouble(reader.GetValue(27));
                                temp.oWithdraw.Lmt_Stat.Lmt_Overall = System.Convert.ToDouble(reader.GetValue(28));
                                temp.oWithdraw.Curr_Overall = System.Convert.ToDouble(reader.GetValue(29));

                                // Fees sit at 32 to 35 in the order deposit, withdraw, send,
                                // receive. Process types at 36 to 39 follow the same order.
                                temp.Info_Dept.Fee = System.Convert.ToDouble(reader.GetValue(32));
                                temp.Info_WDraw.Fee = System.Convert.ToDouble(reader.GetValue(33));
                                temp.Info_Send.Fee = System.Convert.ToDouble(reader.GetValue(34));
                                temp.Info_Recv.Fee = System.Convert.ToDouble(reader.GetValue(35));

                                temp.Info_Dept.Type = (STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE)(System.Convert.ToInt32(reader.GetValue(36)));
                                temp.Info_WDraw.Type = (STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE)(System.Convert.ToInt32(reader.GetValue(37)));
                                temp.Info_Send.Type = (STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE)(System.Convert.ToInt32(reader.GetValue(38)));
                                temp.Info_Recv.Type = (STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE)(System.Convert.ToInt32(reader.GetValue(39)));
                                // Debit and Credit are read back as integers and cast to the enum,
                                // matching the integer casts used when they were written.
                                temp.Debit = (StructNxLib.ENABLE_DISABLE)(System.Convert.ToInt32(reader.GetValue(40)));
                                temp.Credit = (StructNxLib.ENABLE_DISABLE)(System.Convert.ToInt32(reader.GetValue(41)));
                                DateTime tCreated = System.Convert.ToDateTime(reader.GetValue(42));
                                // Formats the time as stored, with a 24-hour clock, no fractional
                                // seconds and no zone marker. ADD_EDIT_USER_RISK writes this
                                // column in UTC.
                                temp.oTimestamp.Tm_Str = tCreated.ToString("yyyy-MM-dd HH:mm:ss");

                                // Convert.ToString turns a NULL Tag into an empty string.
                                temp.Tag = System.Convert.ToString(reader.GetValue(43));
                                res.Add(temp);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Rows added before the exception stay in the returned list. The caller cannot
                // tell a partial read from a complete one.
                oLogMsg.logMsg("USER RISK " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
                obj.MSG_USER = "Failed to USER RISK";
            }
            return res;
        }
        #endregion
        #endregion
    }
}
