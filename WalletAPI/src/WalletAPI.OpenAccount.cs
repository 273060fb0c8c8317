/*
 * Keeps wallet accounts up to date using one shared SQL connection and several in-memory
 * hashtables of users, accounts, packages and risk limits. OPEN_AN_ACCOUNT looks up the profile
 * and package in these caches and refuses a second account in the same currency. It then builds a
 * risk-limit record from the package, picking the limit set by KYC status, saves it through
 * ADD_EDIT_USER_RISK and sends a notice email. MAKE_TRANS_ENTRY applies one transaction to the
 * user's cached and stored balance and pending amounts, then to the matching admin account row.
 * The other helpers find recipients by email or account number, take fees and process types from
 * cached risk records, and overwrite cached running totals; each catches and logs its own
 * exceptions and returns whatever result it had built so far.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using StructNxLib;
using LoggerNxLib;
using MailerNxLib;
using STRUCT_MASTER;
using System.Net.Http.Headers;
using System.Net.Http;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Applies one transaction to the user account's balance or pending amount, in the cache
        /// and in tbl_User_Account_Lmt, and then applies the same change to the admin account row
        /// for the user account's tag and currency. It returns Result false on null input or an
        /// account not in ht_User_Account_Info, and true once the user row update has run.
        /// </summary>
        StructNxLib.Ret_BOOL MAKE_TRANS_ENTRY(CMT_PARAM_USER_TRANS
        oUserTrans)
        {
            StructNxLib.Ret_BOOL oReturn = new Ret_BOOL();
            oReturn.Result = false;
            try
            {
                // Null input returns Result false and changes nothing.
                if (oUserTrans == null) return oReturn;

                // Every command below runs on the shared oConnection, so it is reopened first if
                // it is not open.
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // An account missing from the cache gets no entry at all, and the method still
                // returns Result false.
                if (ht_User_Account_Info.Contains(oUserTrans.Accouunt))
                {
                    CMT_USER_ACCOUNT_INFO oAcc =
                    (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oUserTrans.Accouunt];
                    // For a credit, INPROCESS adds the amount to Pending and COMPLETED adds it to
                    // Balance. Any other status changes neither.
                    if (oUserTrans.Trans_Type == CMT_DEBIT_CREDIT.Credit)
                    {
                        if (oUserTrans.Status == CMT_STATUS.INPROCESS) oAcc.Pending += oUserTrans.Amount;
                        if (oUserTrans.Status == CMT_STATUS.COMPLETED) oAcc.Balance += oUserTrans.Amount;
                    }
                    // For a debit, Amount comes off Pending or Balance as for credits, and Fee
                    // always comes off Balance whatever the status. Example: Balance 500, Pending
                    // 0, debit of 100 with fee 2. COMPLETED gives Balance 398, while INPROCESS
                    // gives Pending -100 and Balance 498.
                    if (oUserTrans.Trans_Type == CMT_DEBIT_CREDIT.Debit)
                    {
                        if (oUserTrans.Status == CMT_STATUS.INPROCESS) oAcc.Pending -= oUserTrans.Amount;
                        if (oUserTrans.Status == CMT_STATUS.COMPLETED) oAcc.Balance -= oUserTrans.Amount;
                        oAcc.Balance -= oUserTrans.Fee;
                    }
                    // The adjusted record is stored back under the same account key before the
                    // database write.
                    ht_User_Account_Info[oUserTrans.Accouunt] = oAcc;
                    //  UPDATE IN DB Login Balance                    
                    string Query = "Update tbl_User_Account_Lmt set Balance = @Balance, Pending = @Pending where Account = @Account and LoginId = @LoginId ";
                    // The row is matched on both account number and profile (LoginId). If no row
                    // matches, nothing changes in the table but the call still goes on.
                    using (SqlCommand oCmd = new SqlCommand(Query, oConnection))
                    {
                        #region SET_PARAM                    
                        oCmd.Parameters.Add("@Balance", oAcc.Balance);
                        oCmd.Parameters.Add("@Pending", oAcc.Pending);
                        oCmd.Parameters.Add("@Account", oUserTrans.Accouunt);
                        oCmd.Parameters.Add("@LoginId", oUserTrans.Profile);
                        #endregion
                        oCmd.ExecuteNonQuery();
                        // Result is already true here, so a failure in the admin step below is
                        // only logged and the caller still sees success.
                        oReturn.Result = true;
                        oReturn.MSG_USER = "User account updated ";
                    }

                    
                    // The admin key joins the user account's tag and currency with an underscore,
                    // e.g. tag "X" and currency "USD" give "X_USD". An unknown key skips the whole
                    // admin step.
                    string GET_ADMIN_ACCOUNT = oAcc.Tag + "_" + oAcc.Currency;
                    if (ht_Adm_Account_Info.Contains(GET_ADMIN_ACCOUNT))
                    {
                        CMT_ADM_ACCOUNT_INFO oInfo = (CMT_ADM_ACCOUNT_INFO)ht_Adm_Account_Info[GET_ADMIN_ACCOUNT];

                        double Balance = 0;
                        double Pending = 0;
                        double Fee = 0;

                        // Admin totals are read fresh from the table rather than from the cached
                        // oInfo, and the new values are computed from them.
                        string Query_0 = "Select [Balance], [Pending], [Fee] from tbl_WLT_Adm_Account with (nolock) where Tag = @Tag and [Currency] = @Currency ";
                        using (SqlCommand oCmd = new SqlCommand(Query_0, oConnection))
                        {
                            #region SET PARAMETERS                        
                            oCmd.Parameters.Add("@Tag", oAcc.Tag);
                            oCmd.Parameters.Add("@Currency", oAcc.Currency);
                            #endregion
                            using (SqlDataReader oReader = oCmd.ExecuteReader())
                            {
                                if (oReader.Read())
                                {
                                    // Only the Balance column is checked for NULL. If there is no
                                    // row, or Balance is NULL, all three totals stay 0 before the
                                    // change is applied.
                                    if (!oReader.IsDBNull(0))
                                    {
                                        Balance = Convert.ToDouble(oReader.GetValue(0));
                                        Pending = Convert.ToDouble(oReader.GetValue(1));
                                        Fee = Convert.ToDouble(oReader.GetValue(2));
                                    }
                                }
                            }
                        }

                        // Same credit and debit rules as for the user account, so the admin
                        // Balance and Pending follow each user transaction.
                        if (oUserTrans.Trans_Type == CMT_DEBIT_CREDIT.Credit)
                        {
                            if (oUserTrans.Status == CMT_STATUS.INPROCESS) { Pending += oUserTrans.Amount; }
                            if (oUserTrans.Status == CMT_STATUS.COMPLETED) { Balance += oUserTrans.Amount; }
                        }
                        if (oUserTrans.Trans_Type == CMT_DEBIT_CREDIT.Debit)
                        {
                            if (oUserTrans.Status == CMT_STATUS.INPROCESS) { Pending -= oUserTrans.Amount; }
                            if (oUserTrans.Status == CMT_STATUS.COMPLETED) { Balance -= oUserTrans.Amount; }
                            Balance -= oUserTrans.Fee;
                        }

                        // Fee builds up for every transaction, credits included. Example: a credit
                        // of 50 with fee 2 leaves Balance unchanged by the fee but raises the
                        // admin Fee by 2.
                        Fee += oUserTrans.Fee;

                        string Query_1 = "Update tbl_WLT_Adm_Account set Balance = @Balance, Pending = @Pending, [Fee] = @Fee where Tag = @Tag and [Currency] = @Currency ";
                        using (SqlCommand oCmd = new SqlCommand(Query_1, oConnection))
                        {
                            #region SET_PARAM                        
                            oCmd.Parameters.Add("@Fee", Fee);
                            oCmd.Parameters.Add("@Balance", Balance);
                            oCmd.Parameters.Add("@Pending", Pending);
                            oCmd.Parameters.Add("@Tag", oAcc.Tag);
                            oCmd.Parameters.Add("@Currency", oAcc.Currency);
                            #endregion
                            oCmd.ExecuteNonQuery();
                            // Only Balance and Pending are copied into the cached admin record;
                            // the accumulated Fee is written only to the table.
                            oInfo.Balance = Balance;
                            oInfo.Pending = Pending;
                            ht_Adm_Account_Info[GET_ADMIN_ACCOUNT] = oInfo;
                        }
                    }
                }
                return oReturn;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns Result as it stood when the
                // exception occurred.
                oLogMsg.logMsg("MAKE_USER_TRANS " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oReturn;
        }
     
        /// <summary>
        /// Returns the cached country settings for Country, or a new default CMT_SETTING_COUNTRY
        /// when the country is not cached. Key is not read.
        /// </summary>
        public STRUCT_MASTER.CMT_SETTING_COUNTRY GET_USER_ACCOUNT_BY_COUNTRY(string Key, string Country)
        {
            STRUCT_MASTER.CMT_SETTING_COUNTRY oReturn = new STRUCT_MASTER.CMT_SETTING_COUNTRY();
            try
            {
                if (ht_Country_Config.ContainsKey(Country))
                    oReturn = (STRUCT_MASTER.CMT_SETTING_COUNTRY)ht_Country_Config[Country];
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_ACCOUNT_BY_COUNTRY " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oReturn;
        }

        /// <summary>
        /// Opens one wallet account for a profile under a package. The profile must be in
        /// ht_Wallet_Users and the package in ht_Wallet_Pkg, and the profile must have no account
        /// yet in the package's currency. On success it saves a new risk-limit record, returns
        /// isOpened true with the account number and currency, and emails the user. Every refusal
        /// sets MSG_USER and leaves isOpened false.
        /// </summary>
        public STRUCT_MASTER.CMT_ACCOUNT_INFO OPEN_AN_ACCOUNT(STRUCT_MASTER.CMT_OPEN_ACCOUNT oAccountReq)
        {
            STRUCT_MASTER.CMT_ACCOUNT_INFO oReturn = new STRUCT_MASTER.CMT_ACCOUNT_INFO();
            oReturn.isOpened = false;
            try
            {
                // Null request returns isOpened false with no message.
                if (oAccountReq == null) return oReturn;
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                String UserName = "";
                String Email = "";
                String time = "";

                // Rows are ordered by CreatedOn descending, so the time comes from the profile's
                // most recently created limit row. A profile with no such row (its first account)
                // still gives the name and email, and the time stays empty.
                string Query_1 = "Select oUser.[First],oUser.[Email],oLmt.[CreatedOn] from tbl_Users oUser with (nolock) left join tbl_User_Account_Lmt oLmt with (nolock) on oLmt.LoginId = oUser.[ProfileID] where oUser.[ProfileID] = @ProfileID order by oLmt.[CreatedOn] desc";
                using (SqlCommand oCmd = new SqlCommand(Query_1, oConnection))
                {
                    oCmd.Parameters.Add("@ProfileID", oAccountReq.Profile);

                    using (SqlDataReader oReader = oCmd.ExecuteReader())
                    {
                        // Only the first row is used. If the first name is NULL, email and time
                        // are skipped too and stay empty.
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {
                                UserName = Convert.ToString(oReader.GetValue(0));
                                Email = Convert.ToString(oReader.GetValue(1));
                                // CreatedOn is formatted as text for the email's TIME placeholder.
                                if (!oReader.IsDBNull(2)) time = Convert.ToDateTime(oReader.GetValue(2)).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                        }
                    }
                }


                // The profile must be a cached wallet user, otherwise the request fails with
                // "Invalid sender id".
                if (ht_Wallet_Users.Contains(oAccountReq.Profile))
                {
                    CMT_USER_INFO oUser = (CMT_USER_INFO)ht_Wallet_Users[oAccountReq.Profile];
                    // The package supplies the currency, fee settings and all limit values for the
                    // new account.
                    if (ht_Wallet_Pkg.Contains(oAccountReq.PkgID))
                    {
                        CMT_ADM_ACT_TYPE oAcc = (CMT_ADM_ACT_TYPE)ht_Wallet_Pkg[oAccountReq.PkgID];

                        // checking multi account
                        int Chk = 0;
                        // The check counts existing limit rows for this profile in the package's
                        // currency. Any package with the same currency therefore blocks a new one:
                        // a profile with a USD account cannot open a second USD account under
                        // another package.
                        string Query_check = "Select count(*) from tbl_User_Account_Lmt with (nolock) where LoginId = @LoginId and [Currency] = @Currency ";
                        using (SqlCommand oCmd = new SqlCommand(Query_check, oConnection))
                        {
                            #region SET PARAMETERS                        
                            oCmd.Parameters.Add("@LoginId", oAccountReq.Profile);
                            oCmd.Parameters.Add("@Currency", oAcc.Currency);
                            #endregion
                            using (SqlDataReader oReader = oCmd.ExecuteReader())
                            {
                                if (oReader.Read())
                                {
                                    if (!oReader.IsDBNull(0))
                                        Chk = Convert.ToInt32(oReader.GetValue(0));
                                }
                            }
                        }
                        // Only a count of zero proceeds. A NULL count leaves Chk at 0 and also
                        // proceeds.
                        if (Chk <= 0)
                        {
                            // The new account number comes from GET_ACCOUNT and is used as the
                            // risk record's AccountID, in the reply and in the email.
                            Int64 Account = GET_ACCOUNT();

                            STRUCT_MASTER.CMT_USER_RISK_LMT oRisk = new STRUCT_MASTER.CMT_USER_RISK_LMT();
                            oRisk.AccountID = Account.ToString();
                            oRisk.Profile = oAccountReq.Profile;
                            oRisk.Balance = 0;
                            oRisk.Curr = oAcc.Currency;
                            // The new account starts with zero balance and the fixed tag
                            // "BALANCE".
                            oRisk.Tag = "BALANCE";
                            oRisk.Info_Dept = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                            oRisk.Info_Recv = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                            oRisk.Info_WDraw = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();
                            oRisk.Info_Send = new STRUCT_MASTER.CMT_ADM_ACT_TRANS();

                            // The deposit, withdraw, send and receive fee and process-type
                            // settings come straight from the package.
                            oRisk.Info_Dept = oAcc.Info_Dept;
                            oRisk.Info_WDraw = oAcc.Info_WDraw;
                            oRisk.Info_Send = oAcc.Info_Send;
                            oRisk.Info_Recv = oAcc.Info_Recv;

                            // The four limit holders are always created, but their Lmt_Stat is
                            // filled only for KYC status COMPLETED or INPROCESS. Any other status
                            // leaves Lmt_Stat unset on all four.
                            oRisk.oSend = new STRUCT_MASTER.CMT_LMT_CURR();
                            oRisk.oDeposit = new STRUCT_MASTER.CMT_LMT_CURR();
                            oRisk.oWithdraw = new STRUCT_MASTER.CMT_LMT_CURR();
                            oRisk.oRecv = new STRUCT_MASTER.CMT_LMT_CURR();


                            // Verified users get the package's full user limits for each of the
                            // four transaction types: overall, daily and per-transaction.
                            if (oUser.Status_KYC == STRUCT_MASTER.CMT_STATUS.COMPLETED)
                            {
                                oRisk.oSend.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oSend.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oSend.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.SEND;
                                oRisk.oSend.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oSend.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserSend_Overall;
                                oRisk.oSend.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserSend_Daily;
                                oRisk.oSend.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserSend_Single;

                                oRisk.oRecv.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oRecv.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oRecv.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.RECV;
                                oRisk.oRecv.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oRecv.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserRecv_Overall;
                                oRisk.oRecv.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserRecv_Daily;
                                oRisk.oRecv.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserRecv_Single;

                                oRisk.oDeposit.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oDeposit.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oDeposit.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT;
                                oRisk.oDeposit.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oDeposit.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserUpload_Overall;
                                oRisk.oDeposit.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserUpload_Daily;
                                oRisk.oDeposit.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserUpload_Single;

                                oRisk.oWithdraw.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oWithdraw.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oWithdraw.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW;
                                oRisk.oWithdraw.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oWithdraw.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserWDraw_Overall;
                                oRisk.oWithdraw.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserWDraw_Daily;
                                oRisk.oWithdraw.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserWDraw_Single;
                            }

                            // Users whose KYC is still in process get the package's Non limit set
                            // instead. For example, their send daily limit is
                            // Lmt_UserNonSend_Daily rather than Lmt_UserSend_Daily.
                            if (oUser.Status_KYC == STRUCT_MASTER.CMT_STATUS.INPROCESS)
                            {
                                oRisk.oSend.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oSend.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oSend.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.SEND;
                                oRisk.oSend.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oSend.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserNonSend_Overall;
                                oRisk.oSend.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserNonSend_Daily;
                                oRisk.oSend.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserNonSend_Single;

                                oRisk.oRecv.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oRecv.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oRecv.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.RECV;
                                oRisk.oRecv.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oRecv.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserNonRecv_Overall;
                                oRisk.oRecv.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserNonRecv_Daily;
                                oRisk.oRecv.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserNonRecv_Single;

                                oRisk.oDeposit.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oDeposit.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oDeposit.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT;
                                oRisk.oDeposit.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oDeposit.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserNonUpload_Overall;
                                oRisk.oDeposit.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserNonUpload_Daily;
                                oRisk.oDeposit.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserNonUpload_Single;

                                oRisk.oWithdraw.Lmt_Stat = new STRUCT_MASTER.CMT_ADM_LMT();
                                oRisk.oWithdraw.Lmt_Stat.Status = StructNxLib.ENABLE_DISABLE.ENABLED;
                                oRisk.oWithdraw.Lmt_Stat.oTransType = STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW;
                                oRisk.oWithdraw.Lmt_Stat.Profile = oAccountReq.Profile;
                                oRisk.oWithdraw.Lmt_Stat.Lmt_Overall = oAcc.Lmt_UserNonWDraw_Overall;
                                oRisk.oWithdraw.Lmt_Stat.Lmt_Daily = oAcc.Lmt_UserNonWDraw_Daily;
                                oRisk.oWithdraw.Lmt_Stat.Lmt_PerTrans = oAcc.Lmt_UserNonWDraw_Single;
                            }

                            // The account exists only once ADD_EDIT_USER_RISK reports success. On
                            // failure its message is logged and the user gets a generic failure
                            // message.
                            Ret_BOOL oUpdate = ADD_EDIT_USER_RISK(oRisk);
                            if (oUpdate.Result)
                            {

                                oReturn.isOpened = true;
                                oReturn.MSG_USER = "User account opened successfully ";
                                oLogMsg.logMsg("ADD_EDIT_USER_RISK: User account opened successfully ", LogItemSeverity.ERROR);

                                MAILER_PARAM oParam = new MAILER_PARAM();


                                // These keys are the placeholders the mailer fills in the
                                // WLT_ACCOUNT template.
                                Hashtable oTempl = new Hashtable();
                                oTempl.Add("[#User_Name]", UserName);
                                oTempl.Add("[#TIME]", time);
                                oTempl.Add("[#ACCOUNT]", Account);
                                // The reply and email use the currency from the request, while the
                                // duplicate check and risk record use the package's currency.
                                oTempl.Add("[#CURRENCY]", oAccountReq.Currency);
                                oReturn.Currency = oAccountReq.Currency;
                                oReturn.AccountNo = Account;

                                oParam.lstTo = new List<string>();
                                oParam.lstCc = new List<string>();
                                oParam.lstBcc = new List<string>();

                                // The address comes from the profile query at the start, so it is
                                // empty when that query returned no name.
                                oParam.lstTo.Add(Email);
                                oParam.htTemplate = new Hashtable();
                                oParam.htTemplate = oTempl;
                                oParam.MailType = "WLT_ACCOUNT";
                                oParam.Dealer = 1001;

                                // The email is sent only after the account has been saved.
                                oMailerObj.MAKE_EMAIL(oParam);
                            }
                            else
                            {
                                oReturn.MSG_USER = "Failed to open account";
                                oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + oUpdate.MSG_USER, LogItemSeverity.ERROR);
                            }
                        }
                        else
                        {
                            // The message speaks of the package, but the refusal comes from the
                            // currency count above.
                            oReturn.MSG_USER = "You already have account under this package";
                            oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + oReturn.MSG_USER, LogItemSeverity.ERROR);
                        }

                    }
                    else
                    {
                        oReturn.MSG_USER = "Invalid Package";
                        oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + oReturn.MSG_USER, LogItemSeverity.ERROR);
                    }

                }
                else
                {
                    oReturn.MSG_USER = "Invalid sender id";
                    oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + oReturn.MSG_USER, LogItemSeverity.ERROR);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("OPEN_AN_ACCOUNT " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oReturn;
        }

        /// <summary>
        /// Returns the account number of the first account listed for an email, or an empty string
        /// for input without "@", an email with no cached accounts, or null input (which throws
        /// inside the try and is logged).
        /// </summary>
        String GET_ACCOUNT_BY_EMAIL(string Receipt_Sender)
        {
            String oReturn = "";
            try
            {
                if (Receipt_Sender.IndexOf("@") > -1)
                {
                    // Cache keys are uppercase emails, so the input is uppercased before lookup.
                    string EMAIL_ID = Receipt_Sender.ToUpper();
                    if(ht_User_Accounts.Contains(EMAIL_ID))
                    {
                        ArrayList oList = (ArrayList)ht_User_Accounts[EMAIL_ID];
                        // The loop visits every entry, but only index 0 sets the result, so the
                        // first listed account always wins regardless of currency.
                        for(int Indx=0; Indx < oList.Count; Indx++)
                        {
                            CMT_USER_ACCOUNT_INFO oChk = (CMT_USER_ACCOUNT_INFO)oList[Indx];
                            if(Indx == 0)
                            {
                                STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oAcct = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)oList[Indx];
                                oReturn = oChk.Account;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ACCOUNT_BY_EMAIL: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oReturn;
        }

        /// <summary>
        /// Resolves a recipient given either an email or an account number. For an email, the first
        /// account whose Currency matches exactly is chosen, otherwise the first listed account. An
        /// unknown email or account number returns an empty Account, which callers refuse.
        /// </summary>
        STRUCT_MASTER.CMT_RECEIPT_ACCOUNT GET_ACCOUNT_BY_EMAIL_ID(string Value, string Currency)
        {
            // Account starts as an empty string so an unresolved recipient can be recognised by
            // callers.
            STRUCT_MASTER.CMT_RECEIPT_ACCOUNT oReturn = new STRUCT_MASTER.CMT_RECEIPT_ACCOUNT { Account = "" };
            try
            {
                STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oAccount = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO { Account = "" };
                // The value is uppercased before both branches, so an account number is also
                // looked up in uppercase form.
                Value = Value.ToUpper();
                if (Value.IndexOf("@") > -1)
                {
                    string EMAIL_ID = Value.ToUpper();
                    if (ht_User_Accounts.Contains(EMAIL_ID))
                    {
                        ArrayList oList = (ArrayList)ht_User_Accounts[EMAIL_ID];
                        for (int Indx = 0; Indx < oList.Count; Indx++)
                        {
                            CMT_USER_ACCOUNT_INFO oChk = (CMT_USER_ACCOUNT_INFO)oList[Indx];
                            // The first entry is kept as the fallback, and the first exact
                            // Currency match replaces it and stops the loop. Example: accounts
                            // [USD, EUR] with Currency "EUR" take USD at index 0, then match EUR
                            // at index 1 and stop. With "GBP", USD is returned.
                            if (Indx == 0)
                                oAccount = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)oList[Indx];

                            // The comparison is case-sensitive, so "usd" does not match "USD".
                            if (oChk.Currency == Currency)
                            {
                                oAccount = oChk;
                                break;
                            }
                        }
                    }
                    // For an email with no cached accounts these come from the blank placeholder,
                    // so Account is empty while Email still holds the uppercased input.
                    oReturn.Profile = oAccount.Profile;
                    oReturn.Currency = oAccount.Currency;
                    oReturn.Account = oAccount.Account;
                    oReturn.Email = Value;
                }
                else
                {
                    // Input without "@" is treated as an account number. If it is unknown, oReturn
                    // keeps only its empty Account.
                    if(ht_User_Account_Info.Contains(Value))
                    {
                        CMT_USER_ACCOUNT_INFO oTemp = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[Value];
                        oReturn.Profile = oTemp.Profile;
                        oReturn.Currency = oTemp.Currency;
                        oReturn.Account = oTemp.Account;
                        oReturn.Email = oTemp.Email;
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ACCOUNT_BY_EMAIL_ID: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oReturn;
        }

        /// <summary>
        /// Picks the fee and process type for a transaction from the cached risk records. Type
        /// starts as INPROCESS and becomes APOINT when a looked-up account's Info_Recv.Type is
        /// APOINT. Transaction types other than SEND, DEPOSIT and WITHDRAW return a default-built
        /// result.
        /// </summary>
        STRUCT_MASTER.CMT_USER_VALIDATE_FEE_PROCESS GET_USER_PROCESS_TYPE(string _AccountTo, string _AccountFrom, CMT_TRANS_TYPE oType)
        {
            STRUCT_MASTER.CMT_USER_VALIDATE_FEE_PROCESS oReturn = new STRUCT_MASTER.CMT_USER_VALIDATE_FEE_PROCESS();
            try
            {
                oLogMsg.logMsg("GET_USER_PROCESS_TYPE: " + _AccountTo + "  found " + oType.ToString(), LogItemSeverity.ERROR);
                // For SEND, both accounts are consulted. The receiver's Info_Recv fee is set
                // first, then the sender's Info_Send fee replaces it when the sender is cached, so
                // a cached sender's fee always wins.
                if (oType == STRUCT_MASTER.CMT_TRANS_TYPE.SEND)
                {
                    STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.NONE;
                    // INPROCESS is the default when neither account's record turns it into APOINT.
                    GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.INPROCESS;
                    if (ht_User_Account_Rsk.Contains(_AccountTo))
                    {
                        CMT_USER_RISK_LMT oUser = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[_AccountTo];
                        oReturn.Fee_Send = oUser.Info_Recv.Fee;
                        if (oUser.Info_Recv.Type == STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT)
                            GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT;
                    }

                    // Either account having APOINT is enough to make the result APOINT.
                    if (ht_User_Account_Rsk.Contains(_AccountFrom))
                    {
                        CMT_USER_RISK_LMT oUser = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[_AccountFrom];
                        oReturn.Fee_Send = oUser.Info_Send.Fee;
                        if (oUser.Info_Recv.Type == STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT)
                            GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT;
                    }
                    oReturn.Type = GET_RATE_TYPE;
                }

                // For DEPOSIT, only _AccountTo is looked up and its Info_Dept fee is used. An
                // uncached account is logged and leaves Fee_Send at its default.
                if (oType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                {
                    STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.NONE;
                    GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.INPROCESS;
                    if (ht_User_Account_Rsk.Contains(_AccountTo))
                    {
                        CMT_USER_RISK_LMT oUser = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[_AccountTo];
                        oReturn.Fee_Send = oUser.Info_Dept.Fee;
                        oLogMsg.logMsg("GET_USER_PROCESS_TYPE: " + _AccountTo + "  found " + oReturn.Fee_Send.ToString(), LogItemSeverity.ERROR);
                        if (oUser.Info_Recv.Type == STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT)
                            GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT;
                    }
                    else
                        oLogMsg.logMsg("GET_USER_PROCESS_TYPE: " + _AccountTo + " No rule", LogItemSeverity.ERROR);
                     oReturn.Type = GET_RATE_TYPE;
                }


                // For WITHDRAW, only _AccountTo is looked up and its Info_WDraw fee is used.
                // _AccountFrom is not read.
                if (oType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                {
                    STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.NONE;
                    GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.INPROCESS;
                    if (ht_User_Account_Rsk.Contains(_AccountTo))
                    {
                        CMT_USER_RISK_LMT oUser = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[_AccountTo];
                        oReturn.Fee_Send = oUser.Info_WDraw.Fee;
                        if (oUser.Info_Recv.Type == STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT)
                            GET_RATE_TYPE = STRUCT_MASTER.CMT_TRANS_PROCESS_TYPE.APOINT;
                    }
                    oReturn.Type = GET_RATE_TYPE;
                }
            }
            catch(Exception ex)
            {
                oLogMsg.logMsg("GET_USER_PROCESS_TYPE " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oReturn;
        }

        /// <summary>
        /// Overwrites the cached running send totals (Send_Recv 2: receive totals) with the given
        /// values rather than adding to them. Callers pass the already-summed overall and daily
        /// amounts. Unknown accounts are ignored, and nothing is written to the database.
        /// </summary>
        void UPDATE_RL_TRANS_LIMIT(string Account, double Overall,double Limit, int Send_Recv = 1)
        {
            try
            {
                if (ht_User_Account_Rsk.Contains(Account))
                {
                    CMT_USER_RISK_LMT oUser = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[Account];
                    // A Send_Recv of 2 selects the receive totals. Any other value, including the
                    // default 1 or e.g. 3, selects the send totals.
                    CMT_LMT_CURR oLmt = Send_Recv == 2 ? oUser.oRecv : oUser.oSend;
                    oLmt.Curr_Overall = Overall;
                    oLmt.Curr_Daily = Limit;
                    // The updated record is stored back under the same account key.
                    ht_User_Account_Rsk[Account] = oUser;
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_RL_TRANS_LIMIT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }
    }
}
