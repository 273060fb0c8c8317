/*
 * Creates, reads, deletes and picks the default for account-type rows in tbl_Adm_AccountType,
 * keeping the in-memory caches ht_Wallet_Pkg, ht_Adm_Account_Info and defAccountTye in step where
 * a method changes them. Every method works on the shared oConnection and calls InitializeDB first
 * when that connection is not Open. Each method wraps its whole body in a catch-all, logs failures
 * through oLogMsg and never rethrows. ADD_ADM_ACCOUNT_TYPE inserts or updates depending on whether
 * the id already exists, and on insert it also seeds zero-balance admin accounts for the currency.
 * GET_ADM_ACCOUNT_TYPE maps rows back by column ordinal. UPDATE_ADM_ACCOUNT_DEFAULT sets one row
 * as the default and clears the flag on all the others.
 */
using System;
using System.Data.SqlClient;
using StructNxLib;
using LoggerNxLib;
using System.Data;
using System.Collections.Generic;
using STRUCT_MASTER;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Upserts one account type. A positive id that matches an existing row selects the UPDATE
        /// branch. Otherwise the row is inserted, gets a new identity id, is cached, and one
        /// zero-balance admin account is created for each wallet tag in arrWalletType that has no
        /// account for this currency yet. It returns a Ret_BOOL whose MSG_USER tells which branch
        /// ran.
        /// </summary>
        public Ret_BOOL ADD_ADM_ACCOUNT_TYPE(CMT_ADM_ACT_TYPE oAccountType)
        {
            Ret_BOOL oRetVal = new Ret_BOOL();
            oRetVal.Result = false;
            try
            {
                // A null argument returns Result false before any database call or cache change.
                if (oAccountType == null) return oRetVal;
                // This reinitialises unless the connection is Open, the same test as in
                // UPDATE_ADM_ACCOUNT_DEFAULT.
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // The UTC time is taken once, so CreatedOn and UpdatedOn get the same value on
                // insert. Only UpdatedOn is written on update.
                DateTime dtEntryDate = DateTime.Now.ToUniversalTime();

                // The flag starts as Disable and can only change on the insert branch. The UPDATE
                // branch never writes the Default column.
                int isDefault = (int)ENABLE_DISABLE.Disable;

                // This holds the matched AccountTypeId itself, not a row count. If id 7 exists it
                // becomes 7 and the update branch runs. If no row matches it stays 0 and the
                // insert branch runs.
                int accountTypeCount = 0;
                string strQueryCount = "Select AccountTypeId from tbl_Adm_AccountType with (nolock) where AccountTypeId = @accountTypeId ";
                using (SqlCommand sqlCommandCount = new SqlCommand(strQueryCount, oConnection))
                {
                    sqlCommandCount.Parameters.Add("@accountTypeId", oAccountType.AccountTypeId);
                    using (SqlDataReader readerCount = sqlCommandCount.ExecuteReader())
                    {
                        if (readerCount.Read())
                        {
                            if (!readerCount.IsDBNull(0)) accountTypeCount = Convert.ToInt32(readerCount.GetValue(0));
                        }
                    }
                }

                if (accountTypeCount <= 0)
                {
                    string oCurrency = oAccountType.Currency;

                    // Columns and VALUES placeholders pair up by position across these
                    // concatenated strings. A new column must go into both lists at the same
                    // place, and it also needs a matching parameter name below.
                    string strQuery = "Insert into tbl_Adm_AccountType (AccountType,Currency,Lmt_UserNonSend_Overall,Lmt_UserNonSend_Single,Lmt_UserNonSend_Daily,Lmt_UserSend_Overall,Lmt_UserSend_Single,Lmt_UserSend_Daily,Lmt_UserNonRecv_Overall,Lmt_UserNonRecv_Single,Lmt_UserNonRecv_Daily,Lmt_UserRecv_Overall,Lmt_UserRecv_Single,Lmt_UserRecv_Daily,Lmt_UserNonUpload_Overall,Lmt_UserNonUpload_Single,Lmt_UserNonUpload_Daily,Lmt_UserUpload_Overall,Lmt_UserUpload_Single,Lmt_UserUpload_Daily,Lmt_UserNonTurnOver_Overall,Lmt_UserNonTurnOver_Daily,Lmt_UserTurnOver_Overall,Lmt_UserTurnOver_Daily,[Default],CreatedOn,UpdatedOn,Fee_Dept,Fee_WDraw,Fee_Send,Fee_Recv,";
                    strQuery+=" Lmt_UserNonWDraw_Overall, Lmt_UserNonWDraw_Single, Lmt_UserNonWDraw_Daily, Lmt_UserWDraw_Overall, Lmt_UserWDraw_Single, Lmt_UserWDraw_Daily , Process_Dept, Process_WDraw, Process_Send, Process_Recv, Multiple)";
                    strQuery+="values (@accountType,@currency,@lmt_UserNonSend_Overall,@lmt_UserNonSend_Single,@lmt_UserNonSend_Daily,@lmt_UserSend_Overall,@lmt_UserSend_Single,@lmt_UserSend_Daily,@lmt_UserNonRecv_Overall,@lmt_UserNonRecv_Single,@lmt_UserNonRecv_Daily,@lmt_UserRecv_Overall,@lmt_UserRecv_Single,@lmt_UserRecv_Daily,@lmt_UserNonUpload_Overall,@lmt_UserNonUpload_Single,@lmt_UserNonUpload_Daily,@lmt_UserUpload_Overall,@lmt_UserUpload_Single,@lmt_UserUpload_Daily,@lmt_UserNonTurnOver_Overall,@lmt_UserNonTurnOver_Daily,@lmt_UserTurnOver_Overall, ";
                    // The trailing SELECT @@IDENTITY returns the new id, read by ExecuteScalar.
                    strQuery+=" @lmt_UserTurnOver_Daily,@Endefault,@createdOn,@updatedOn,@fee_Dept,@fee_WDraw,@fee_Send,@fee_Recv, @Lmt_UserNonWDraw_Overall, @Lmt_UserNonWDraw_Single, @Lmt_UserNonWDraw_Daily, @Lmt_UserWDraw_Overall, @Lmt_UserWDraw_Single, @Lmt_UserWDraw_Daily, @Process_Dept, @Process_WDraw, @Process_Send, @Process_Recv, @Multiple); SELECT @@IDENTITY as AccountTypeId ";
               
                    // The batch runs the INSERT and then the SELECT, so ExecuteScalar returns the
                    // identity value from the SELECT.
                    using (SqlCommand sqlCommand = new SqlCommand(strQuery, oConnection))
                    {
                        sqlCommand.Parameters.Add("@accountType", oAccountType.AccountType);
                        sqlCommand.Parameters.Add("@currency", oCurrency);
                        sqlCommand.Parameters.Add("@lmt_UserNonSend_Overall", oAccountType.Lmt_UserNonSend_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonSend_Single", oAccountType.Lmt_UserNonSend_Single);
                        sqlCommand.Parameters.Add("@lmt_UserNonSend_Daily", oAccountType.Lmt_UserNonSend_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserSend_Overall", oAccountType.Lmt_UserSend_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserSend_Single", oAccountType.Lmt_UserSend_Single);
                        sqlCommand.Parameters.Add("@lmt_UserSend_Daily", oAccountType.Lmt_UserSend_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserNonRecv_Overall", oAccountType.Lmt_UserNonRecv_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonRecv_Single", oAccountType.Lmt_UserNonRecv_Single);
                        sqlCommand.Parameters.Add("@lmt_UserNonRecv_Daily", oAccountType.Lmt_UserNonRecv_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserRecv_Overall", oAccountType.Lmt_UserRecv_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserRecv_Single", oAccountType.Lmt_UserRecv_Single);
                        sqlCommand.Parameters.Add("@lmt_UserRecv_Daily", oAccountType.Lmt_UserRecv_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserNonUpload_Overall", oAccountType.Lmt_UserNonUpload_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonUpload_Single", oAccountType.Lmt_UserNonUpload_Single);
                        sqlCommand.Parameters.Add("@lmt_UserNonUpload_Daily", oAccountType.Lmt_UserNonUpload_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserUpload_Overall", oAccountType.Lmt_UserUpload_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserUpload_Single", oAccountType.Lmt_UserUpload_Single);
                        sqlCommand.Parameters.Add("@lmt_UserUpload_Daily", oAccountType.Lmt_UserUpload_Daily);




                        sqlCommand.Parameters.Add("@lmt_UserNonTurnOver_Overall", oAccountType.Lmt_UserNonTurnOver_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonTurnOver_Daily", oAccountType.Lmt_UserNonTurnOver_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserTurnOver_Overall", oAccountType.Lmt_UserTurnOver_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserTurnOver_Daily", oAccountType.Lmt_UserTurnOver_Daily);

                        bool isDef = VALIDATE_ACCOUNT_TYPE_DEF();

                        if (isDef)
                        isDefault = (int)ENABLE_DISABLE.Enable;
                        
                        sqlCommand.Parameters.Add("@Endefault", isDefault);
                        sqlCommand.Parameters.Add("@createdOn", dtEntryDate);
                        sqlCommand.Parameters.Add("@updatedOn", dtEntryDate);

                       
                        // Info_Dept, Info_WDraw, Info_Send and Info_Recv must be non-null. A null
                        // one throws here, before ExecuteScalar, so nothing is inserted and the
                        // catch returns Result false.
                        sqlCommand.Parameters.Add("@fee_Dept", oAccountType.Info_Dept.Fee);
                        sqlCommand.Parameters.Add("@fee_WDraw", oAccountType.Info_WDraw.Fee);
                        sqlCommand.Parameters.Add("@fee_Send", oAccountType.Info_Send.Fee);
                        sqlCommand.Parameters.Add("@fee_Recv", oAccountType.Info_Recv.Fee);

                        // The process-type enums are stored as their integer values.
                        // GET_ADM_ACCOUNT_TYPE casts them back to CMT_TRANS_PROCESS_TYPE.
                        sqlCommand.Parameters.Add("@Process_Dept", (int)oAccountType.Info_Dept.Type);
                        sqlCommand.Parameters.Add("@Process_WDraw", (int)oAccountType.Info_WDraw.Type);
                        sqlCommand.Parameters.Add("@Process_Send", (int)oAccountType.Info_Send.Type);
                        sqlCommand.Parameters.Add("@Process_Recv", (int)oAccountType.Info_Recv.Type);

                        sqlCommand.Parameters.Add("@Lmt_UserNonWDraw_Overall", oAccountType.Lmt_UserNonWDraw_Overall);
                        sqlCommand.Parameters.Add("@Lmt_UserNonWDraw_Single", oAccountType.Lmt_UserNonWDraw_Single);
                        sqlCommand.Parameters.Add("@Lmt_UserNonWDraw_Daily", oAccountType.Lmt_UserNonWDraw_Daily);

                        sqlCommand.Parameters.Add("@Lmt_UserWDraw_Overall", oAccountType.Lmt_UserWDraw_Overall);
                        sqlCommand.Parameters.Add("@Lmt_UserWDraw_Single", oAccountType.Lmt_UserWDraw_Single);
                        sqlCommand.Parameters.Add("@Lmt_UserWDraw_Daily", oAccountType.Lmt_UserWDraw_Daily);

                        // Multiple is stored as the integer value of its ENABLE_DISABLE value,
                        // matching the cast in GET_ADM_ACCOUNT_TYPE.
                        sqlCommand.Parameters.Add("@Multiple", (int)oAccountType.Multiple);

                        // The new package joins the package cache (and becomes the cached default
                        // when it is the first), so accounts can be opened on it at once.
                        oAccountType.AccountTypeId = Convert.ToInt32(sqlCommand.ExecuteScalar());
                        // The cache is keyed by the new identity id. Assigning through the indexer
                        // adds the entry, or replaces one that is already under that id.
                        ht_Wallet_Pkg[oAccountType.AccountTypeId] = oAccountType;
                        if (isDefault == (int)ENABLE_DISABLE.Enable) defAccountTye = oAccountType.AccountTypeId;
                        // Result is set to true before the wallet-account loop runs. If the loop
                        // throws, the account type row is already committed and Result stays true,
                        // while the catch replaces MSG_USER with the failure text.
                        oRetVal.Result = true;
                        oRetVal.MSG_USER = "ADM_ACCOUNT Created successfully ";

                        //AccountType / ADM_ACCOUNT added.. Now update account info with balance..
                        for (int i = 0; i < arrWalletType.Count; i++)
                        {
                            // The list elements must be strings. Any other element type throws
                            // InvalidCastException, which ends the loop through the catch.
                            string strWalletType = (string)arrWalletType[i];
                            //check the account exists.
                            int accountCount = 0;
                            string stringCountQuery = "Select count(*) from tbl_WLT_Adm_Account with (nolock) where [Currency] = @Curr and Tag = @Tag";
                            using (SqlCommand sqlCommandCount = new SqlCommand(stringCountQuery, oConnection))
                            {
                                sqlCommandCount.Parameters.Add("@Curr", oCurrency);
                                sqlCommandCount.Parameters.Add("@Tag", strWalletType);
                                using (SqlDataReader readerCount = sqlCommandCount.ExecuteReader())
                                {
                                    if (readerCount.Read())
                                    {
                                        if (!readerCount.IsDBNull(0)) accountCount = Convert.ToInt32(readerCount.GetValue(0));
                                    }
                                }
                            }
                            // The insert runs only when the count is zero, so at most one admin
                            // account is created for each (tag, currency) pair per call.
                            if (accountCount <= 0)
                            {
                                //account not existed.. add account..
                                double dBalance = 0.0;
                                
                                // Balance, Pending and Fee all start at the same 0.0 value taken
                                // from dBalance.
                                string strQueryAcct = "Insert into tbl_WLT_Adm_Account([Tag], [Currency], [Balance], [Pending], [Fee] ) values(@Tag, @Curr, @Bal, @Pending, @Fee) ";
                                using (SqlCommand oCommand = new SqlCommand(strQueryAcct, oConnection))
                                {
                                    oCommand.Parameters.Add("@Curr", oCurrency);
                                    oCommand.Parameters.Add("@Tag", strWalletType);
                                    oCommand.Parameters.Add("@Bal", dBalance);
                                    oCommand.Parameters.Add("@Pending", dBalance);
                                    oCommand.Parameters.Add("@Fee", dBalance);
                                    oCommand.ExecuteNonQuery();

                                    // This cache object mirrors the row just inserted, with zero
                                    // Balance and Pending for the same tag and currency.
                                    CMT_ADM_ACCOUNT_INFO oAdmAccount = new CMT_ADM_ACCOUNT_INFO();
                                    oAdmAccount.Currency = oCurrency;
                                    oAdmAccount.Tag = strWalletType;
                                    oAdmAccount.Balance = 0.0;
                                    oAdmAccount.Pending = 0.0;
                                    // The cache key is the tag, an underscore, then the currency.
                                    // For example, tag "A" with currency "USD" gives "A_USD".
                                    string strKey = strWalletType + "_" + oCurrency;

                                    // If an entry already exists under the same key, it is
                                    // replaced by the fresh zero-balance object rather than added
                                    // a second time.
                                    if (!ht_Adm_Account_Info.Contains(strKey))
                                        ht_Adm_Account_Info.Add(strKey, oAdmAccount);
                                    else ht_Adm_Account_Info[strKey] = oAdmAccount;
                                }

                            }
                        }
                    }

                }

                if (accountTypeCount > 0)
                {
                    // The SET list writes the name, the limits, the fees, the process types,
                    // Multiple and UpdatedOn. Currency, Default and CreatedOn keep their stored
                    // values; the Default flag is changed through UPDATE_ADM_ACCOUNT_DEFAULT.
                    string strQuery = "UPDATE tbl_Adm_AccountType SET [AccountType] =@accountType, Lmt_UserNonSend_Overall =@lmt_UserNonSend_Overall, Lmt_UserNonSend_Single =@lmt_UserNonSend_Single, Lmt_UserNonSend_Daily =@lmt_UserNonSend_Daily, ";
                    strQuery += " Lmt_UserSend_Overall =@lmt_UserSend_Overall, Lmt_UserSend_Single =@lmt_UserSend_Single, Lmt_UserSend_Daily =@lmt_UserSend_Daily, Lmt_UserNonRecv_Overall =@lmt_UserNonRecv_Overall, Lmt_UserNonRecv_Single =@lmt_UserNonRecv_Single, ";
                    strQuery += " Lmt_UserNonRecv_Daily =@lmt_UserNonRecv_Daily, Lmt_UserRecv_Overall =@lmt_UserRecv_Overall, Lmt_UserRecv_Single =@lmt_UserRecv_Single, Lmt_UserRecv_Daily =@lmt_UserRecv_Daily, Lmt_UserNonUpload_Overall =@lmt_UserNonUpload_Overall, ";
                    strQuery += " Lmt_UserNonUpload_Single =@lmt_UserNonUpload_Single, Lmt_UserNonUpload_Daily =@lmt_UserNonUpload_Daily, Lmt_UserUpload_Overall =@lmt_UserUpload_Overall, Lmt_UserUpload_Single =@lmt_UserUpload_Single, ";
                    strQuery += " Lmt_UserUpload_Daily =@lmt_UserUpload_Daily, Lmt_UserNonTurnOver_Overall =@lmt_UserNonTurnOver_Overall, Lmt_UserNonTurnOver_Daily =@lmt_UserNonTurnOver_Daily, Lmt_UserTurnOver_Overall =@lmt_UserTurnOver_Overall, ";
                    strQuery += " Lmt_UserTurnOver_Daily =@UserTurnOver_Daily, UpdatedOn =@updatedOn, Fee_Dept =@fee_Dept, Fee_WDraw =@fee_WDraw, Fee_Send =@fee_Send, Fee_Recv =@fee_Recv, ";
                    strQuery += " Lmt_UserNonWDraw_Overall = @Lmt_UserNonWDraw_Overall, Lmt_UserNonWDraw_Single = @Lmt_UserNonWDraw_Single, Lmt_UserNonWDraw_Daily = @Lmt_UserNonWDraw_Daily, Lmt_UserWDraw_Overall = @Lmt_UserWDraw_Overall, ";
                    strQuery += " Lmt_UserWDraw_Single = @Lmt_UserWDraw_Single, Lmt_UserWDraw_Daily = @Lmt_UserWDraw_Daily , Process_Dept = @Process_Dept, Process_WDraw = @Process_WDraw, Process_Send = @Process_Send, Process_Recv = @Process_Recv, [Multiple] = @Multiple ";
                    strQuery += " WHERE AccountTypeId = @accountTypeId";

                    using (SqlCommand sqlCommand = new SqlCommand(strQuery, oConnection))
                    {
                        // The WHERE clause uses the caller's id, which the lookup above has just
                        // matched to a row.
                        sqlCommand.Parameters.Add("@accountTypeId", oAccountType.AccountTypeId);
                        sqlCommand.Parameters.Add("@accountType", oAccountType.AccountType);
                       
                        sqlCommand.Parameters.Add("@lmt_UserNonSend_Overall", oAccountType.Lmt_UserNonSend_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonSend_Single", oAccountType.Lmt_UserNonSend_Single);
                        sqlCommand.Parameters.Add("@lmt_UserNonSend_Daily", oAccountType.Lmt_UserNonSend_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserSend_Overall", oAccountType.Lmt_UserSend_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserSend_Single", oAccountType.Lmt_UserSend_Single);
                        sqlCommand.Parameters.Add("@lmt_UserSend_Daily", oAccountType.Lmt_UserSend_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserNonRecv_Overall", oAccountType.Lmt_UserNonRecv_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonRecv_Single", oAccountType.Lmt_UserNonRecv_Single);
                        sqlCommand.Parameters.Add("@lmt_UserNonRecv_Daily", oAccountType.Lmt_UserNonRecv_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserRecv_Overall", oAccountType.Lmt_UserRecv_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserRecv_Single", oAccountType.Lmt_UserRecv_Single);
                        sqlCommand.Parameters.Add("@lmt_UserRecv_Daily", oAccountType.Lmt_UserRecv_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserNonUpload_Overall", oAccountType.Lmt_UserNonUpload_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonUpload_Single", oAccountType.Lmt_UserNonUpload_Single);
                        sqlCommand.Parameters.Add("@lmt_UserNonUpload_Daily", oAccountType.Lmt_UserNonUpload_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserUpload_Overall", oAccountType.Lmt_UserUpload_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserUpload_Single", oAccountType.Lmt_UserUpload_Single);
                        sqlCommand.Parameters.Add("@lmt_UserUpload_Daily", oAccountType.Lmt_UserUpload_Daily);

                        sqlCommand.Parameters.Add("@Lmt_UserNonWDraw_Overall", oAccountType.Lmt_UserNonWDraw_Overall);
                        sqlCommand.Parameters.Add("@Lmt_UserNonWDraw_Single", oAccountType.Lmt_UserNonWDraw_Single);
                        sqlCommand.Parameters.Add("@Lmt_UserNonWDraw_Daily", oAccountType.Lmt_UserNonWDraw_Daily);

                        sqlCommand.Parameters.Add("@Lmt_UserWDraw_Overall", oAccountType.Lmt_UserWDraw_Overall);
                        sqlCommand.Parameters.Add("@Lmt_UserWDraw_Single", oAccountType.Lmt_UserWDraw_Single);
                        sqlCommand.Parameters.Add("@Lmt_UserWDraw_Daily", oAccountType.Lmt_UserWDraw_Daily);

                        sqlCommand.Parameters.Add("@lmt_UserNonTurnOver_Overall", oAccountType.Lmt_UserNonTurnOver_Overall);
                        sqlCommand.Parameters.Add("@lmt_UserNonTurnOver_Daily", oAccountType.Lmt_UserNonTurnOver_Daily);
                        sqlCommand.Parameters.Add("@lmt_UserTurnOver_Overall", oAccountType.Lmt_UserTurnOver_Overall);
                        sqlCommand.Parameters.Add("@UserTurnOver_Daily", oAccountType.Lmt_UserTurnOver_Daily);

                        sqlCommand.Parameters.Add("@createdOn", dtEntryDate);
                        sqlCommand.Parameters.Add("@updatedOn", dtEntryDate);

                        sqlCommand.Parameters.Add("@fee_Dept", oAccountType.Info_Dept.Fee);
                        sqlCommand.Parameters.Add("@fee_WDraw", oAccountType.Info_WDraw.Fee);
                        sqlCommand.Parameters.Add("@fee_Send", oAccountType.Info_Send.Fee);
                        sqlCommand.Parameters.Add("@fee_Recv", oAccountType.Info_Recv.Fee);
                        sqlCommand.Parameters.Add("@Process_Dept", (int)oAccountType.Info_Dept.Type);
                        sqlCommand.Parameters.Add("@Process_WDraw", (int)oAccountType.Info_WDraw.Type);
                        sqlCommand.Parameters.Add("@Process_Send", (int)oAccountType.Info_Send.Type);
                        sqlCommand.Parameters.Add("@Process_Recv", (int)oAccountType.Info_Recv.Type);
                        sqlCommand.Parameters.Add("@Multiple", (int)oAccountType.Multiple);
                        
                        // Result becomes true once the statement runs without throwing. The
                        // affected-row count is not read, and none of the caches are changed on
                        // this branch.
                        sqlCommand.ExecuteNonQuery();
                        oRetVal.Result = true;
                        oRetVal.MSG_USER = "ADM_ACCOUNT Updated successfully ";
                    }

                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_ADM_ACCOUNT_TYPE: " + ex.Message.ToString(), LogItemSeverity.Error);
                oRetVal.MSG_USER = "Failed to ADM ACCOUNT";

            }
            return oRetVal;
        }



        /// <summary>
        /// Returns the account types for one currency, or for all currencies when the currency
        /// string is empty. Each row is mapped by ordinal into a CMT_ADM_ACT_TYPE with four freshly
        /// built CMT_ADM_ACT_TRANS fee/type pairs. Failures return whatever rows were read before
        /// the error.
        /// </summary>
        public List<CMT_ADM_ACT_TYPE> GET_ADM_ACCOUNT_TYPE( CMT_ADM_ACT_TYPE_INFO oCurrency )
        {
            List<CMT_ADM_ACT_TYPE> oRetList = new List<CMT_ADM_ACT_TYPE>();
            Ret_BOOL oRetVal = new Ret_BOOL();
            oRetVal.Result = false;
            try
            {
                // A null filter returns an empty list without touching the database.
                if (oCurrency == null) return oRetList;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                string outCurrency = oCurrency.Currency;

                string strQy = "Select [AccountTypeId], [AccountType], [Currency], [Lmt_UserNonSend_Overall], [Lmt_UserNonSend_Single], [Lmt_UserNonSend_Daily], [Lmt_UserSend_Overall], [Lmt_UserSend_Single], [Lmt_UserSend_Daily], [Lmt_UserNonRecv_Overall],"; 
                strQy += " [Lmt_UserNonRecv_Single], [Lmt_UserNonRecv_Daily], [Lmt_UserRecv_Overall], [Lmt_UserRecv_Single], [Lmt_UserRecv_Daily], [Lmt_UserNonWDraw_Overall], [Lmt_UserNonWDraw_Single], [Lmt_UserNonWDraw_Daily], [Lmt_UserWDraw_Overall], ";
                strQy += " [Lmt_UserWDraw_Single], [Lmt_UserWDraw_Daily], [Lmt_UserNonUpload_Overall], [Lmt_UserNonUpload_Single], [Lmt_UserNonUpload_Daily], [Lmt_UserUpload_Overall], [Lmt_UserUpload_Single], [Lmt_UserUpload_Daily], ";
                strQy += " [Lmt_UserNonTurnOver_Overall], [Lmt_UserNonTurnOver_Daily], [Lmt_UserTurnOver_Overall], [Lmt_UserTurnOver_Daily],[Default], [CreatedOn], [UpdatedOn], [Fee_Dept], [Fee_WDraw], [Fee_Send], [Fee_Recv], "; 
                strQy += " Process_Dept, Process_WDraw, Process_Send, Process_Recv, [Multiple] from tbl_Adm_AccountType ";

                // An empty Currency adds no WHERE clause and no nolock hint, so every account type
                // is returned. A null Currency throws on Length, and the catch returns an empty
                // list.
                if (oCurrency.Currency.Length>0) strQy += " with (nolock) where Currency = @currency ";

                using (SqlCommand oCommand = new SqlCommand(strQy, oConnection))
                {
                    // The parameter is added under the same test as the WHERE clause, so the
                    // placeholder and its value appear together or not at all.
                    if (oCurrency.Currency.Length > 0) oCommand.Parameters.Add("@currency", outCurrency);

                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {

                        while (oReader.Read())
                        {

                            // A row whose AccountTypeId is NULL is skipped entirely rather than
                            // returned with defaults.
                            if (!oReader.IsDBNull(0))
                            {
                                CMT_ADM_ACT_TYPE oItem = new CMT_ADM_ACT_TYPE();

                                // The ordinals follow the SELECT list, not the INSERT column
                                // order. Send and receive limits are at 3-14, withdraw limits at
                                // 15-20 and upload limits at 21-26, so reordering the SELECT means
                                // renumbering here.
                                oItem.AccountTypeId = Convert.ToInt32(oReader.GetValue(0));
                                oItem.AccountType = oReader.GetValue(1).ToString();
                                oItem.Currency = oReader.GetValue(2).ToString();
                                oItem.Lmt_UserNonSend_Overall = Convert.ToDouble(oReader.GetValue(3));
                                oItem.Lmt_UserNonSend_Single = Convert.ToDouble(oReader.GetValue(4));
                                oItem.Lmt_UserNonSend_Daily = Convert.ToDouble(oReader.GetValue(5));
                                oItem.Lmt_UserSend_Overall = Convert.ToDouble(oReader.GetValue(6));
                                oItem.Lmt_UserSend_Single = Convert.ToDouble(oReader.GetValue(7));
                                oItem.Lmt_UserSend_Daily = Convert.ToDouble(oReader.GetValue(8));
                                oItem.Lmt_UserNonRecv_Overall = Convert.ToDouble(oReader.GetValue(9));
                                oItem.Lmt_UserNonRecv_Single = Convert.ToDouble(oReader.GetValue(10));
                                oItem.Lmt_UserNonRecv_Daily = Convert.ToDouble(oReader.GetValue(11));
                                oItem.Lmt_UserRecv_Overall = Convert.ToDouble(oReader.GetValue(12));
                                oItem.Lmt_UserRecv_Single = Convert.ToDouble(oReader.GetValue(13));
                                oItem.Lmt_UserRecv_Daily = Convert.ToDouble(oReader.GetValue(14));

                                oItem.Lmt_UserNonWDraw_Overall = Convert.ToDouble(oReader.GetValue(15));
                                oItem.Lmt_UserNonWDraw_Single = Convert.ToDouble(oReader.GetValue(16));
                                oItem.Lmt_UserNonWDraw_Daily = Convert.ToDouble(oReader.GetValue(17));

                                oItem.Lmt_UserWDraw_Overall = Convert.ToDouble(oReader.GetValue(18));
                                oItem.Lmt_UserWDraw_Single = Convert.ToDouble(oReader.GetValue(19));
                                oItem.Lmt_UserWDraw_Daily = Convert.ToDouble(oReader.GetValue(20));

                                oItem.Lmt_UserNonUpload_Overall = Convert.ToDouble(oReader.GetValue(21));
                                oItem.Lmt_UserNonUpload_Single = Convert.ToDouble(oReader.GetValue(22));
                                oItem.Lmt_UserNonUpload_Daily = Convert.ToDouble(oReader.GetValue(23));
                                oItem.Lmt_UserUpload_Overall = Convert.ToDouble(oReader.GetValue(24));
                                oItem.Lmt_UserUpload_Single = Convert.ToDouble(oReader.GetValue(25));
                                oItem.Lmt_UserUpload_Daily = Convert.ToDouble(oReader.GetValue(26));

                                






                                // The turnover limits are at ordinals 27-30 and Default is at 31.
                                // Ordinals 32 and 33 are CreatedOn and UpdatedOn and are not read.
                                oItem.Lmt_UserNonTurnOver_Overall = Convert.ToDouble(oReader.GetValue(27));
                                oItem.Lmt_UserNonTurnOver_Daily = Convert.ToDouble(oReader.GetValue(28));
                                oItem.Lmt_UserTurnOver_Overall = Convert.ToDouble(oReader.GetValue(29));
                                oItem.Lmt_UserTurnOver_Daily = Convert.ToDouble(oReader.GetValue(30));
                                oItem.Default = (ENABLE_DISABLE)Convert.ToInt32(oReader.GetValue(31));
                                // New transaction-info objects are built for each row, so items in
                                // the list never share fee or type data.
                                oItem.Info_Dept = new CMT_ADM_ACT_TRANS();
                                oItem.Info_WDraw = new CMT_ADM_ACT_TRANS();
                                oItem.Info_Recv = new CMT_ADM_ACT_TRANS();
                                oItem.Info_Send = new CMT_ADM_ACT_TRANS();
                                oItem.Info_Dept.Fee = Convert.ToDouble(oReader.GetValue(34));
                                oItem.Info_WDraw.Fee = Convert.ToDouble(oReader.GetValue(35));
                                oItem.Info_Send.Fee = Convert.ToDouble(oReader.GetValue(36));
                                oItem.Info_Recv.Fee = Convert.ToDouble(oReader.GetValue(37));

                                // The process types are read from ordinals 38-41. A C# enum cast
                                // does not check whether the stored integer is a defined member,
                                // so an unexpected value passes through unchanged.
                                oItem.Info_Dept.Type = (CMT_TRANS_PROCESS_TYPE) Convert.ToInt32(oReader.GetValue(38));
                                oItem.Info_WDraw.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oReader.GetValue(39));
                                oItem.Info_Send.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oReader.GetValue(40));
                                oItem.Info_Recv.Type = (CMT_TRANS_PROCESS_TYPE)Convert.ToInt32(oReader.GetValue(41));
                                oItem.Multiple = (ENABLE_DISABLE)Convert.ToInt32(oReader.GetValue(42));

                                oRetList.Add(oItem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error reaches only the log. The caller receives just the list, which is
                // empty or partly filled depending on where the failure happened.
                oLogMsg.logMsg("ADM ACCOUNT " + ex.Message.ToString(), LogItemSeverity.Error);
                oRetVal.MSG_USER = "Failed to ADM_ACCOUNT";

            }
            return oRetList;
        }


        /// <summary>
        /// Deletes the account type whose id is in oParam after checking that the row exists. It
        /// reports "AccountType Not Valid" when the lookup finds no positive id.
        /// </summary>
        public Ret_BOOL DEL_ADM_ACCOUNT_TYPE(CMT_PARAM_INFO oParam)
        {
            Ret_BOOL oRetVal = new Ret_BOOL();
            oRetVal.Result = false;
            try
            {
                if (oParam == null) return oRetVal;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // The id comes only from oParam.AccountTypeId; no other field of the argument is
                // used.
                int intAccountType = oParam.AccountTypeId;

                // This is the same lookup as in ADD_ADM_ACCOUNT_TYPE: the variable holds the
                // matched id, and it stays 0 when no row is found.
                int accountTypeCount = 0;
                string strQueryCount = "Select AccountTypeId from tbl_Adm_AccountType with (nolock) where AccountTypeId = @AccountType ";
                using (SqlCommand sqlCommandCount = new SqlCommand(strQueryCount, oConnection))
                {
                    sqlCommandCount.Parameters.Add("@AccountType", intAccountType);
                    using (SqlDataReader readerCount = sqlCommandCount.ExecuteReader())
                    {
                        if (readerCount.Read())
                        {
                            if (!readerCount.IsDBNull(0)) accountTypeCount = Convert.ToInt32(readerCount.GetValue(0));
                        }
                    }
                }

                // The DELETE removes only the tbl_Adm_AccountType row. Rows in tbl_WLT_Adm_Account
                // and the in-memory caches are not changed here.
                if (accountTypeCount > 0)
                {
                    string strQuery = " DELETE FROM tbl_Adm_AccountType  WHERE AccountTypeId = @AccountType";
                    using (SqlCommand sqlCommand = new SqlCommand(strQuery, oConnection))
                    {

                        sqlCommand.Parameters.Add("@AccountType", intAccountType);
                        sqlCommand.ExecuteNonQuery();
                        oRetVal.Result = true;
                        oRetVal.MSG_USER = "ADM_ACCOUNT Deleted successfully ";
                    }
                }

                else
                {
                    // When no row is found, Result stays false and the rejection is logged at
                    // Error severity like a real failure.
                    string strErrorMsg = "AccountType Not Valid ";
                    oRetVal.MSG_USER = strErrorMsg;
                    oLogMsg.logMsg("DEL_ADM_ACCOUNT_TYPE " + oRetVal.MSG_USER.ToString(), LogItemSeverity.Error);

                }
            }

            catch (Exception)
            {
                // Only this fixed text is logged. The exception itself is not captured, so the log
                // does not show the database error.
                string strErrorMsg = "Failed to delete account package";
                oRetVal.MSG_USER = strErrorMsg;
                oLogMsg.logMsg("DEL_ADM_ACCOUNT_TYPE: " + oRetVal.MSG_USER.ToString(), LogItemSeverity.Error);

            }


            return oRetVal;

        }


        /// <summary>
        /// Marks one account type as the default and then sets every other row to not default,
        /// updating defAccountTye in between. The two statements run separately, with no existence
        /// check on the id.
        /// </summary>
        public Ret_BOOL UPDATE_ADM_ACCOUNT_DEFAULT(CMT_ACC_FILTER oFilter)
        {
            Ret_BOOL oRetVal = new Ret_BOOL();
            oRetVal.Result = false;
            try
            {
                if (oFilter == null) return oRetVal;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                string oCurrency = oFilter.Currency;  
                // The filter's AccountType field is used as the AccountTypeId in both WHERE
                // clauses.
                int intAccountType = oFilter.AccountType;

                int intDefaultNo = (int)ENABLE_DISABLE.Disable;
                int intDefaultYes = (int)ENABLE_DISABLE.Enable;

                // Nothing checks that the id exists. With an unknown id this statement changes no
                // rows, defAccountTye still takes that id, and the next statement clears the flag
                // on every row.
                string strQuery = "UPDATE tbl_Adm_AccountType SET [Default] = @default WHERE  AccountTypeId =@AccountTypeId";
                using (SqlCommand sqlCommand = new SqlCommand(strQuery, oConnection))
                {
                    sqlCommand.Parameters.Add("@currency", oCurrency);
                    sqlCommand.Parameters.Add("@default", intDefaultYes);
                    sqlCommand.Parameters.Add("@AccountTypeId", intAccountType);
                    sqlCommand.ExecuteNonQuery();

                    // The cached default is switched right after the enabling statement and before
                    // the other rows are cleared.
                    defAccountTye = intAccountType;
                    // The new default id is written to the log at Error severity.
                    oLogMsg.logMsg("PROCESS_UPLOAD: Default Pkg ID " + defAccountTye.ToString(), LogItemSeverity.Error);
                    oRetVal.Result = true;
                }

                #region Updating Other Account Type to Default NO

                // Because this uses !=, the row enabled above keeps Enable. For example, with rows
                // 1, 2 and 3 and row 1 as the default, calling with 3 first enables 3 and then
                // disables 1 and 2.
                string strUpQuery = "UPDATE tbl_Adm_AccountType SET [Default] = @default WHERE  AccountTypeId != @AccountTypeId";
                using (SqlCommand sqlCommand = new SqlCommand(strUpQuery, oConnection))
                {
                    sqlCommand.Parameters.Add("@AccountTypeId", intAccountType);
                    sqlCommand.Parameters.Add("@default", intDefaultNo);
                    
                    sqlCommand.ExecuteNonQuery();
                    oRetVal.Result = true;
                    oRetVal.MSG_USER = "Default Enable successfully ";

                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text is logged, but MSG_USER gets a fixed message with no detail.
                oLogMsg.logMsg("ADM ACCOUNT " + ex.Message.ToString(), LogItemSeverity.Error);
                oRetVal.MSG_USER = "Failed to ADM ACCOUNT";

            }
            return oRetVal;
        }
 
    }
}
