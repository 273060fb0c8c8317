/*
 * Reads and updates the per-account transaction limits of a wallet profile, stored in
 * tbl_User_Account_Lmt. GET_USER_RISK turns each joined row into a CMT_USER_RISK_LMT with four
 * direction blocks: receive, send, deposit and withdraw. Each block holds a status,
 * per-transaction, daily and overall limits, and the running daily and overall amounts. The two
 * update methods first check that the profile has a row, then write to the table and call
 * REFRESH_USER_RISK so the cached ht_User_Account_Rsk entries pick up the new values. Every method
 * shares the class's oConnection, reopens it through InitializeDB when it is not open, and on
 * failure logs the error and returns a default result instead of throwing.
 */
using System;
using System.Collections.Generic;
using LoggerNxLib;
using STRUCT_MASTER;
using StructNxLib;
using System.Data.SqlClient;
using System.Data;
using MailerNxLib;
using Newtonsoft.Json.Linq;
using CurrencyAPIRate;
using RemarkLib;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Returns one item per limit row of the filter's profile, optionally narrowed to one
        /// currency. It never throws: a null filter gives an empty list, and an error gives
        /// whatever items were built before it.
        /// </summary>
        public List<CMT_USER_RISK_LMT> GET_USER_RISK(CMT_ADM_PARAM_FILTER oFilterObj)
        {
            List<CMT_USER_RISK_LMT> UserRisk_list = new List<CMT_USER_RISK_LMT>();
            Ret_BOOL oReturn = new Ret_BOOL();
            oReturn.Result = false;
            try
            {
                // A null filter returns the empty list before the database is touched.
                if (oFilterObj == null)
                    return UserRisk_list;

                // The connection is a shared field, so any state other than Open, such as Closed
                // or Broken, triggers InitializeDB before the command is built.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int iProfile = oFilterObj.Profile;
                // The column order in this SELECT fixes the reader indexes used below: 0 is
                // LoginId, 6 to 11 are receive, 12 to 17 send, 18 to 23 deposit and 24 to 29
                // withdraw. The inner join keeps only accounts whose currency has a row in
                // tbl_Adm_Curr_ExchRate, and each matching rate row yields its own item. NOLOCK
                // reads without shared locks, so the values may include changes that are not yet
                // committed.
                string SqlQuery = "Select oLmt.[LoginId], oLmt.[Account], oLmt.[Currency], oLmt.[Status], oLmt.[Balance], oLmt.[Pending], oLmt.[Status_PerTrans_Recv], oLmt.[Lmt_PerTrans_Recv], oLmt.[Lmt_Daily_Recv], oLmt.[Curr_Daily_Recv], oLmt.[Lmt_Overall_Recv], oLmt.[Curr_Overall_Recv], oLmt.[Status_PerTrans_Send], ";
                SqlQuery = SqlQuery + " oLmt.[Lmt_PerTrans_Send], oLmt.[Lmt_Daily_Send], oLmt.[Curr_Daily_Send], oLmt.[Lmt_Overall_Send], oLmt.[Curr_Overall_Send], oLmt.[Status_PerTrans_Dept], oLmt.[Lmt_PerTrans_Dept], oLmt.[Lmt_Daily_Dept], oLmt.[Curr_Daily_Dept], oLmt.[Lmt_Overall_Dept], oLmt.[Curr_Overall_Dept], ";
                SqlQuery = SqlQuery + " oLmt.[Status_PerTrans_WDraw], oLmt.[Lmt_PerTrans_WDraw], oLmt.[Lmt_Daily_WDraw], oLmt.[Curr_Daily_WDraw], oLmt.[Lmt_Overall_WDraw], oLmt.[Curr_Overall_WDraw], oLmt.[CreatedOn], oLmt.[UpdatedOn], oLmt.[Fee_Dept], oLmt.[Fee_WDraw], oLmt.[Fee_Send], oLmt.[Fee_Recv], oLmt.[Process_Dept], ";
                SqlQuery = SqlQuery + " oLmt.[Process_WDraw], oLmt.[Process_Send], oLmt.[Process_Recv], oLmt.Debit, oLmt.Credit,oLogo.[Logo],oLmt.[CreatedOn], oLmt.[Tag] from tbl_User_Account_Lmt oLmt with (nolock),tbl_Adm_Curr_ExchRate oLogo with (nolock) where oLogo.BaseCurr = oLmt.Currency and oLmt.LoginId = @profile ";

                // An empty Currency string adds no currency condition, so every currency of the
                // profile is returned. The same test decides whether the matching parameter is
                // added, which keeps the SQL and its parameters in step.
                if (oFilterObj.Currency.Length > 0)
                    SqlQuery = SqlQuery + " and oLmt.[Currency] = @Currency ";

                using (SqlCommand oCommand = new SqlCommand(SqlQuery, oConnection))
                {
                    // Values are passed as parameters and not spliced into the SQL text.
                    oCommand.Parameters.Add("@profile", iProfile);

                    if (oFilterObj.Currency.Length > 0)
                        oCommand.Parameters.Add("@Currency", oFilterObj.Currency);

                    using (SqlDataReader oSQLDataReader = oCommand.ExecuteReader())
                    {
                        while (oSQLDataReader.Read())
                        {
                            // A row whose LoginId is NULL is skipped and adds nothing to the list.
                            if (!oSQLDataReader.IsDBNull(0))
                            {
                                // Every nested object is created before any field is set, because
                                // the assignments below write straight into oRecv.Lmt_Stat,
                                // Info_Dept and similar members, which would otherwise be null.
                                CMT_USER_RISK_LMT oUserRisk = new CMT_USER_RISK_LMT();
                                oUserRisk.oRecv = new CMT_LMT_CURR();
                                oUserRisk.oRecv.Lmt_Stat = new CMT_ADM_LMT();
                                oUserRisk.oSend = new CMT_LMT_CURR();
                                oUserRisk.oSend.Lmt_Stat = new CMT_ADM_LMT();
                                oUserRisk.oDeposit = new CMT_LMT_CURR();
                                oUserRisk.oDeposit.Lmt_Stat = new CMT_ADM_LMT();
                                oUserRisk.oWithdraw = new CMT_LMT_CURR();
                                oUserRisk.oWithdraw.Lmt_Stat = new CMT_ADM_LMT();
                                oUserRisk.Info_Dept = new CMT_ADM_ACT_TRANS();
                                oUserRisk.Info_Recv = new CMT_ADM_ACT_TRANS();
                                oUserRisk.Info_Send = new CMT_ADM_ACT_TRANS();
                                oUserRisk.Info_WDraw = new CMT_ADM_ACT_TRANS();
                                oUserRisk.oTimestamp = new TIMESTAMP_INFO();

                                oUserRisk.Profile = Convert.ToInt32(oSQLDataReader.GetValue(0));
                                oUserRisk.AccountID = oSQLDataReader.GetValue(1).ToString();
                                oUserRisk.Curr = oSQLDataReader.GetValue(2).ToString();
                                // Enum.Parse accepts either a member name or a numeric string, so
                                // a stored value such as "1" maps to the member whose value is 1.
                                // Text that is neither throws, which ends the whole read through
                                // the catch block.
                                oUserRisk.Risk_Status = (ENABLE_DISABLE)Enum.Parse(typeof(ENABLE_DISABLE), oSQLDataReader.GetValue(3).ToString());
                                oUserRisk.Balance = Convert.ToDouble(oSQLDataReader.GetValue(4));
                                oUserRisk.Pending = Convert.ToDouble(oSQLDataReader.GetValue(5));

                                // The receive block reads six consecutive columns: status,
                                // per-transaction limit, daily limit, daily usage, overall limit
                                // and overall usage. Send, deposit and withdraw repeat the same
                                // pattern, each starting six columns later.
                                oUserRisk.oRecv.Lmt_Stat.Status = (ENABLE_DISABLE)Enum.Parse(typeof(ENABLE_DISABLE), oSQLDataReader.GetValue(6).ToString());
                                oUserRisk.oRecv.Lmt_Stat.Lmt_PerTrans = Convert.ToDouble(oSQLDataReader.GetValue(7));
                                oUserRisk.oRecv.Lmt_Stat.Lmt_Daily = Convert.ToDouble(oSQLDataReader.GetValue(8));
                                oUserRisk.oRecv.Curr_Daily = Convert.ToDouble(oSQLDataReader.GetValue(9));

                                oUserRisk.oRecv.Lmt_Stat.Lmt_Overall = Convert.ToDouble(oSQLDataReader.GetValue(10));
                                oUserRisk.oRecv.Curr_Overall = Convert.ToDouble(oSQLDataReader.GetValue(11));

                                oUserRisk.oSend.Lmt_Stat.Status = (ENABLE_DISABLE)Enum.Parse(typeof(ENABLE_DISABLE), oSQLDataReader.GetValue(12).ToString());
                                oUserRisk.oSend.Lmt_Stat.Lmt_PerTrans = Convert.ToDouble(oSQLDataReader.GetValue(13));
                                oUserRisk.oSend.Lmt_Stat.Lmt_Daily = Convert.ToDouble(oSQLDataReader.GetValue(14));
                                oUserRisk.oSend.Curr_Daily = Convert.ToDouble(oSQLDataReader.GetValue(15));

                                oUserRisk.oSend.Lmt_Stat.Lmt_Overall = Convert.ToDouble(oSQLDataReader.GetValue(16));
                                oUserRisk.oSend.Curr_Overall = Convert.ToDouble(oSQLDataReader.GetValue(17));

                                oUserRisk.oDeposit.Lmt_Stat.Status = (ENABLE_DISABLE)Enum.Parse(typeof(ENABLE_DISABLE), oSQLDataReader.GetValue(18).ToString());
                                oUserRisk.oDeposit.Lmt_Stat.Lmt_PerTrans = Convert.ToDouble(oSQLDataReader.GetValue(19));
                                oUserRisk.oDeposit.Lmt_Stat.Lmt_Daily = Convert.ToDouble(oSQLDataReader.GetValue(20));
                                oUserRisk.oDeposit.Curr_Daily = Convert.ToDouble(oSQLDataReader.GetValue(21));

                                oUserRisk.oDeposit.Lmt_Stat.Lmt_Overall = Convert.ToDouble(oSQLDataReader.GetValue(22));
                                oUserRisk.oDeposit.Curr_Overall = Convert.ToDouble(oSQLDataReader.GetValue(23));

                                oUserRisk.oWithdraw.Lmt_Stat.Status = (ENABLE_DISABLE)Enum.Parse(typeof(ENABLE_DISABLE), oSQLDataReader.GetValue(24).ToString());
                                oUserRisk.oWithdraw.Lmt_Stat.Lmt_PerTrans = Convert.ToDouble(oSQLDataReader.GetValue(25));
                                oUserRisk.oWithdraw.Lmt_Stat.Lmt_Daily = Convert.ToDouble(oSQLDataReader.GetValue(26));
                                oUserRisk.oWithdraw.Curr_Daily = Convert.ToDouble(oSQLDataReader.GetValue(27));

                                oUserRisk.oWithdraw.Lmt_Stat.Lmt_Overall = Convert.ToDouble(oSQLDataReader.GetValue(28));
                                oUserRisk.oWithdraw.Curr_Overall = Convert.ToDouble(oSQLDataReader.GetValue(29));

                                // Columns 30 and 31 (CreatedOn, UpdatedOn) are not read here. The
                                // fee columns 32 to 35 follow the SELECT order Dept, WDraw, Send,
                                // Recv, which differs from the receive-first order of the limit
                                // blocks.
                                oUserRisk.Info_Dept.Fee = Convert.ToDouble(oSQLDataReader.GetValue(32));
                                oUserRisk.Info_WDraw.Fee = Convert.ToDouble(oSQLDataReader.GetValue(33));
                                oUserRisk.Info_Send.Fee = Convert.ToDouble(oSQLDataReader.GetValue(34));
                                oUserRisk.Info_Recv.Fee = Convert.ToDouble(oSQLDataReader.GetValue(35));

                                // Process columns are cast directly from int, so any stored
                                // integer becomes a CMT_TRANS_PROCESS_TYPE value, whether or not
                                // the enum names it.
                                oUserRisk.Info_Dept.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oSQLDataReader.GetValue(36));
                                oUserRisk.Info_WDraw.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oSQLDataReader.GetValue(37));
                                oUserRisk.Info_Send.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oSQLDataReader.GetValue(38));
                                oUserRisk.Info_Recv.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oSQLDataReader.GetValue(39));

                                // Debit and Credit are integer columns cast to ENABLE_DISABLE,
                                // unlike the status columns above, which go through Enum.Parse.
                                oUserRisk.Debit = (ENABLE_DISABLE)Convert.ToInt32(oSQLDataReader.GetValue(40));
                                oUserRisk.Credit = (ENABLE_DISABLE)Convert.ToInt32(oSQLDataReader.GetValue(41));

                                oUserRisk.Logo = Convert.ToString(oSQLDataReader.GetValue(42));
                                // Index 43 is the second CreatedOn in the select list, formatted
                                // with a 24-hour clock and seconds.
                                DateTime date = Convert.ToDateTime(oSQLDataReader.GetValue(43));
                                oUserRisk.oTimestamp.Tm_Str = date.ToString("yyyy-MM-dd HH:mm:ss");

                                // Tag is the last column, index 44, and Convert.ToString turns a
                                // DBNull into an empty string.
                                oUserRisk.Tag = Convert.ToString(oSQLDataReader.GetValue(44));
                                UserRisk_list.Add(oUserRisk);
                            }

                        }
                    }
                }



            }
            catch (Exception err)
            {
                // The error is only logged, and the message set on the local oReturn never reaches
                // the caller, who receives the list as it stood when the exception was thrown.
                oLogMsg.logMsg("USER RISK " + err.Message.ToString(), LogItemSeverity.error);
                oReturn.MSG_USER = "Failed to USER RISK";
            }

            return UserRisk_list;
        }

        /// <summary>
        /// Sets the overall Status on every limit row of a profile, then refreshes the cached
        /// copies. Result is true only when a row exists and the update and refresh both finish
        /// without an exception.
        /// </summary>
        public Ret_BOOL UPDATE_USER_RISK_STATUS(CMT_PARAM_USER_STATUS oUserStatus)
        {
            Ret_BOOL oReturn = new Ret_BOOL();
            oReturn.Result = false;

            try
            {
                // A null argument returns Result false with no message and no database access.
                if (oUserStatus == null)
                    return oReturn;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int iProfile = oUserStatus.Profile;
                ENABLE_DISABLE Status = oUserStatus.Status;
                int iProfile_Exist = 0;

                // This existence check reads only the first row, which is enough because any row
                // for the LoginID proves the profile exists.
                string SqlQuery = "Select LoginID from tbl_User_Account_Lmt with (nolock) where LoginID = @profile ";

                using (SqlCommand oCommand = new SqlCommand(SqlQuery, oConnection))
                {
                    oCommand.Parameters.Add("@profile", iProfile);

                    // The reader is disposed before the UPDATE runs. A SqlConnection without
                    // multiple active result sets allows only one open reader, so the next command
                    // on the same connection needs it closed.
                    using (SqlDataReader oSQLDataReader = oCommand.ExecuteReader())
                    {
                        if (oSQLDataReader.Read())
                            if (!oSQLDataReader.IsDBNull(0))
                            {
                                iProfile_Exist = Convert.ToInt32(oSQLDataReader.GetValue(0));
                            }

                    }
                }

                // The stored LoginID, not the argument, decides the branch, so a profile with no
                // rows, or a LoginID of zero or below, takes the not-exist path.
                if (iProfile_Exist > 0)
                {
                    // The WHERE clause matches every row of the LoginID, so the status changes for
                    // all of the profile's currency accounts at once.
                    string UpdateSql = "UPDATE tbl_User_Account_Lmt SET Status =@status WHERE LoginID = @Profile";

                    using (SqlCommand UpdateCom = new SqlCommand(UpdateSql, oConnection))
                    {
                        UpdateCom.Parameters.Add("@Profile", iProfile);
                        UpdateCom.Parameters.Add("@status", Status);
                        UpdateCom.ExecuteNonQuery();
                        // Refreshing after ExecuteNonQuery lets cached entries read the new
                        // Risk_Status. If the refresh throws, the catch block runs even though the
                        // update has already executed, and Result stays false.
                        REFRESH_USER_RISK(iProfile);

                        oReturn.Result = true;
                        oReturn.MSG_USER = "USER RISK STATUS Updated successfully ";
                    }
                }
                else
                {
                    oReturn.MSG_USER = "User ID Not Exist  ";
                }
            }
            catch (Exception err)
            {
                oLogMsg.logMsg("USER RISK STATUS " + err.Message.ToString(), LogItemSeverity.error);
                oReturn.MSG_USER = "Failed to USER RISK STATUS";
            }
            return oReturn;
        }

        /// <summary>
        /// Writes the status and the per-transaction, daily and overall limits of one direction,
        /// chosen by oTransType, to every row of the profile. It then refreshes the cache. Result
        /// becomes true only when the profile exists and oTransType is Send, Receive, Withdraw or
        /// Deposit.
        /// </summary>
        public Ret_BOOL UPDATE_USER_RISK_LIMIT(CMT_ADM_LMT oADMLmt)
        {
            Ret_BOOL oReturn = new Ret_BOOL();
            oReturn.Result = false;
            try
            {
                // A null argument returns Result false before any query or cache refresh.
                if (oADMLmt == null)
                    return oReturn;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int iProfile_Exist = 0;
                // Same existence check as UPDATE_USER_RISK_STATUS; its reader closes before any
                // UPDATE is issued on the shared connection.
                string SqlQuery = "Select LoginID from tbl_User_Account_Lmt with (nolock) where LoginId = @loginID ";

                using (SqlCommand oCommand = new SqlCommand(SqlQuery, oConnection))
                {
                    oCommand.Parameters.Add("@loginID", oADMLmt.Profile);

                    using (SqlDataReader oSQLDataReader = oCommand.ExecuteReader())
                    {
                        if (oSQLDataReader.Read())
                            if (!oSQLDataReader.IsDBNull(0))
                            {
                                iProfile_Exist = Convert.ToInt32(oSQLDataReader.GetValue(0));
                            }
                    }
                }


                // The four blocks test oTransType against different values, so at most one of them
                // runs. Any other type leaves Result false with no message, but the refresh below
                // still runs.
                if (iProfile_Exist > 0 && oADMLmt.oTransType == CMT_TRANS_TYPE.Send)
                {
                    // The single Status value from the argument is written to both the
                    // account-wide Status and the direction's own status column. Setting the send
                    // limits for a profile therefore also changes its overall status.
                    string UpdateSql = "UPDATE tbl_User_Account_Lmt SET Status = @status , Status_PerTrans_Send = @status_PerTrans_Send, Lmt_PerTrans_Send = @lmt_PerTrans_Send, Lmt_Daily_Send = @lmt_Daily_Send, Lmt_Overall_Send = @lmt_Overall_Send where LoginId = @profile";

                    using (SqlCommand UpdateCom = new SqlCommand(UpdateSql, oConnection))
                    {
                        UpdateCom.Parameters.Add("@profile", oADMLmt.Profile);
                        UpdateCom.Parameters.Add("@status", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@status_PerTrans_Send", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@lmt_PerTrans_Send", oADMLmt.Lmt_PerTrans);
                        UpdateCom.Parameters.Add("@lmt_Daily_Send", oADMLmt.Lmt_Daily);
                        UpdateCom.Parameters.Add("@lmt_Overall_Send", oADMLmt.Lmt_Overall);
                        UpdateCom.ExecuteNonQuery();

                        oReturn.Result = true;
                        oReturn.MSG_USER = "USER RISK LIMIT updated successfully.";
                    }
                }

                // Receive follows the send pattern, writing the *_Recv columns and the overall
                // Status.
                if (iProfile_Exist > 0 && oADMLmt.oTransType == CMT_TRANS_TYPE.Receive)
                {
                    string UpdateSql = "UPDATE tbl_User_Account_Lmt SET [Status] = @status ,Status_PerTrans_Recv = @status_PerTrans_Recv, Lmt_PerTrans_Recv = @lmt_PerTrans_Recv, Lmt_Daily_Recv = @lmt_Daily_Recv, Lmt_Overall_Recv = @lmt_Overall_Recv where LoginId = @profile";

                    using (SqlCommand UpdateCom = new SqlCommand(UpdateSql, oConnection))
                    {
                        UpdateCom.Parameters.Add("@profile", oADMLmt.Profile);
                        UpdateCom.Parameters.Add("@status", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@status_PerTrans_Recv", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@lmt_PerTrans_Recv", oADMLmt.Lmt_PerTrans);
                        UpdateCom.Parameters.Add("@lmt_Daily_Recv", oADMLmt.Lmt_Daily);
                        UpdateCom.Parameters.Add("@lmt_Overall_Recv", oADMLmt.Lmt_Overall);
                        UpdateCom.ExecuteNonQuery();

                        oReturn.Result = true;
                        oReturn.MSG_USER = "USER RISK LIMIT updated successfully.";
                    }
                }

                // Withdraw follows the same pattern on the *_WDraw columns.
                if (iProfile_Exist > 0 && oADMLmt.oTransType == CMT_TRANS_TYPE.Withdraw)
                {
                    string UpdateSql = "UPDATE tbl_User_Account_Lmt SET [Status] = @status, Status_PerTrans_WDraw = @status_PerTrans_WDraw, Lmt_PerTrans_WDraw = @lmt_PerTrans_WDraw, Lmt_Daily_WDraw = @lmt_Daily_WDraw, Lmt_Overall_WDraw = @lmt_Overall_WDraw where LoginId = @profile";

                    using (SqlCommand UpdateCom = new SqlCommand(UpdateSql, oConnection))
                    {
                        UpdateCom.Parameters.Add("@profile", oADMLmt.Profile);
                        UpdateCom.Parameters.Add("@status", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@status_PerTrans_WDraw", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@lmt_PerTrans_WDraw", oADMLmt.Lmt_PerTrans);
                        UpdateCom.Parameters.Add("@lmt_Daily_WDraw", oADMLmt.Lmt_Daily);
                        UpdateCom.Parameters.Add("@lmt_Overall_WDraw", oADMLmt.Lmt_Overall);
                        UpdateCom.ExecuteNonQuery();

                        oReturn.Result = true;
                        oReturn.MSG_USER = "USER RISK LIMIT updated successfully.";
                    }
                }

                // Deposit follows the same pattern on the *_Dept columns.
                if (iProfile_Exist > 0 && oADMLmt.oTransType == CMT_TRANS_TYPE.Deposit)
                {
                    string UpdateSql = "UPDATE tbl_User_Account_Lmt SET [Status] = @status , Status_PerTrans_Dept = @status_PerTrans_Dept, Lmt_PerTrans_Dept = @lmt_PerTrans_Dept, Lmt_Daily_Dept = @lmt_Daily_Dept, Lmt_Overall_Dept = @lmt_Overall_Dept  where LoginId = @profile";

                    using (SqlCommand UpdateCom = new SqlCommand(UpdateSql, oConnection))
                    {
                        UpdateCom.Parameters.Add("@profile", oADMLmt.Profile);
                        UpdateCom.Parameters.Add("@status", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@status_PerTrans_Dept", oADMLmt.Status);
                        UpdateCom.Parameters.Add("@lmt_PerTrans_Dept", oADMLmt.Lmt_PerTrans);
                        UpdateCom.Parameters.Add("@lmt_Daily_Dept", oADMLmt.Lmt_Daily);
                        UpdateCom.Parameters.Add("@lmt_Overall_Dept", oADMLmt.Lmt_Overall);
                        UpdateCom.ExecuteNonQuery();

                        oReturn.Result = true;
                        oReturn.MSG_USER = "USER RISK LIMIT updated successfully.";
                    }
                }
                // The refresh runs after whichever branch ran, and also when the profile was not
                // found or no branch matched. In those cases it copies the stored values back
                // unchanged.
                REFRESH_USER_RISK(oADMLmt.Profile);
            }
            catch (Exception err)
            {
                oLogMsg.logMsg("USER RISK LIMIT " + err.Message.ToString(), LogItemSeverity.error);
                oReturn.MSG_USER = "Failed to USER RISK LIMIT";
            }
            return oReturn;
        }

        /// <summary>
        /// Copies a profile's stored limits and statuses into its cached rows, which
        /// VALIDATE_TRANS_LIMIT reads. The running usage, held only in the cache, is kept.
        /// </summary>
        void REFRESH_USER_RISK(int Profile)
        {
            // Key and Currency are empty so the lookup covers every currency account of the
            // profile.
            foreach (CMT_USER_RISK_LMT oRsk in GET_USER_RISK_BY_CURR(new CMT_ADM_PARAM_FILTER { Profile = Profile, Key = "", Currency = "" }))
            {
                // Only accounts already in the cache are updated. An account that is not cached
                // stays uncached, and this loop never adds it.
                if (!ht_User_Account_Rsk.Contains(oRsk.AccountID)) continue;
                CMT_USER_RISK_LMT oCached = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[oRsk.AccountID];
                // Fields are copied onto the existing cached object instead of replacing it in the
                // table, so code holding a reference to that entry sees the change.
                oCached.Risk_Status = oRsk.Risk_Status;
                // Each Lmt_Stat is replaced by the freshly read object, while the cached
                // Curr_Daily and Curr_Overall on the same direction block are left untouched.
                oCached.oRecv.Lmt_Stat = oRsk.oRecv.Lmt_Stat;
                oCached.oSend.Lmt_Stat = oRsk.oSend.Lmt_Stat;
                oCached.oDeposit.Lmt_Stat = oRsk.oDeposit.Lmt_Stat;
                oCached.oWithdraw.Lmt_Stat = oRsk.oWithdraw.Lmt_Stat;
            }
        }
    }
}
