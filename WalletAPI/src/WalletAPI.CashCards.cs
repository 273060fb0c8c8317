/*
 * Cash-card operations for the wallet: admin listing, creation, PIN and status changes, and
 * redemption into a user's account, all run as parameterised SQL on the shared oConnection. Most
 * entry points call InitializeDB first when that connection is not open, and each one catches
 * every exception, logs it at CRITICAL and returns a result object with whatever fields were
 * already set. Redemption checks the account against the in-memory ht_User_Account_Info table,
 * reads the card, claims it with a conditional update, writes a ledger credit and a transaction
 * entry, records the ledger id on the card and sends a template email. Redemption always finishes
 * by posting its Ret_BOOL as JSON to a callback URL built from URL_Fenrivel, and that POST's
 * outcome text is what the caller receives.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using StructNxLib;
using STRUCT_MASTER;
using System.Collections;
using System.Threading.Tasks;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Returns the newest cash card created by ProfileID, with the creator's email and first
        /// name; if the profile created no card, the returned MG_DETAILS keeps its constructor
        /// defaults.
        /// </summary>
        private MG_DETAILS GET_CREATEDON(int ProfileID)
        {
            MG_DETAILS oRetObj = new MG_DETAILS();
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();


                // The card and user tables are joined on CreatedFrom = ProfileID, and TOP 1 with
                // ORDER BY CreatedOn DESC keeps only the most recently created card.
                string SQL = "SELECT top 1 oCard.[CreatedOn],oUser.Email,oUser.[First] FROM tbl_CashCard oCard WITH (NOLOCK),tbl_Users oUser with (nolock) WHERE oUser.ProfileID = oCard.CreatedFrom and  oCard.[CreatedFrom] = @UserID ORDER BY oCard.[CreatedOn] DESC";
                using (SqlCommand oCommand = new SqlCommand(SQL, oConnection))
                {
                    oCommand.Parameters.Add("@UserID", System.Data.SqlDbType.Int).Value = ProfileID;
                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            // When CreatedOn is null, none of the three fields is filled,
                            // including email and name.
                            if (!oReader.IsDBNull(0))
                            {
                                DateTime CreatedOn = Convert.ToDateTime(oReader.GetValue(0));
                                // The timestamp is stored as text in 24-hour form with seconds and
                                // no time zone.
                                oRetObj.CreatedOn = CreatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                                oRetObj.User_Email = Convert.ToString(oReader.GetValue(1));
                                oRetObj.First = Convert.ToString(oReader.GetValue(2));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failed query is only logged, so callers get an object that may be empty or
                // partly filled, with no error flag.
                oLogMsg.logMsg("GET_BULK_FILE_BY_USER_ID: " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }

        /// <summary>
        /// POSTs the serialized CASH_CARD_DETAILS to the callback endpoint and returns a short text
        /// describing the outcome, not the response body.
        /// </summary>
        private async Task<string> CREATE_CASH_CARD_Callback(CMT_CASH_CARD oCashCard_Req, CASH_CARD_DETAILS oRetObj)
        {

            string Callback = "Default value";
            try
            {

                // Callback_URL is appended after uid= exactly as received, so it arrives as a
                // query-string value on the fixed ctr_cc path under URL_Fenrivel.
                string url = URL_Fenrivel + "apiGatway/ctr_cc?uid=" + oCashCard_Req.Callback_URL;

                // A new HttpClient is created for each call and disposed when the using block
                // ends.
                using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
                {

                    // Serialize the request data object to JSON
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(oRetObj);
                    System.Net.Http.StringContent content = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");

                    // Send the POST request
                    System.Net.Http.HttpResponseMessage response = await httpClient.PostAsync(url, content);

                    // A non-success status does not throw; it is reported in the returned text, so
                    // for example a 404 yields "POST Callback failed. Status code: NotFound".
                    if (response.IsSuccessStatusCode)
                    {
                        Callback = "Send data Callback successful";
                    }
                    else
                    {
                        Callback = string.Format("POST Callback failed. Status code: {0}", response.StatusCode);

                    }
                }

            }
            catch (Exception ex)
            {
                // Network errors and timeouts end here, and the method then returns "Default
                // value".
                oLogMsg.logMsg("PostCallbackAsync: " + ex.Message.ToString(), LogItemSeverity.CRITICAL);

            }
            return Callback;
        }

        /// <summary>
        /// Sets a new PIN on an existing card, returning Result true only after the update ran; an
        /// unknown card number gives Result false with an explanatory message.
        /// </summary>
        public Ret_BOOL CHANGE_CASH_CARD_PIN(CMT_CC_PIN_CHNG oChangePin)
        {
            Ret_BOOL oRetObj = new Ret_BOOL();
            oRetObj.Result = false;
            try
            {
                int Count = 0;

                // This existence check runs on oConnection as it is, without the open-state check
                // the other methods use, so a closed connection ends in the catch with Result
                // false.
                string SQL = "Select count(*) from tbl_CashCard with (nolock) where Cashcard = @Cashcard ";
                using (SqlCommand oCommand = new SqlCommand(SQL, oConnection))
                {
                    oCommand.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar, 50).Value = oChangePin.Cashcard;
                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        if (oReader.Read())
                        {

                            if (!oReader.IsDBNull(0))
                                Count = Convert.ToInt32(oReader.GetValue(0));

                        }

                    }
                }
                // The update below matches on card number alone, so every row carrying that number
                // gets the new PIN.
                if (Count > 0)
                {
                    string SQL_Upadte = "Update tbl_CashCard set [Pin] = @Pin where Cashcard = @Cashcard ";
                    using (SqlCommand cmd = new SqlCommand(SQL_Upadte, oConnection))
                    {
                        cmd.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar, 50).Value = oChangePin.Cashcard;
                        cmd.Parameters.Add("@Pin", System.Data.SqlDbType.Int).Value = oChangePin.Pin;

                        // The affected-row count is not read; Result becomes true as soon as the
                        // statement runs without an exception.
                        cmd.ExecuteNonQuery();
                        oRetObj.Result = true;
                        oRetObj.MSG_USER = "Cash card pin changed successfully";
                    }
                }
                else
                {
                    oRetObj.MSG_USER = "Invalid cash card number ";
                }

            }
            catch (Exception ex)
            {
                // After an exception Result stays false and MSG_USER may be left unset.
                oLogMsg.logMsg("CHANGE_CASH_CARD_PIN " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }

        /// <summary>
        /// Checks against the cached account data, with no database call, that an account holds at
        /// least ValidateAmt.
        /// </summary>
        private Ret_BOOL VALIDATE_USER_ACCOUNT(CMT_PARAM_USER_ACCOUNT_VALIDATE oValid)
        {

            Ret_BOOL oRetObj = new Ret_BOOL();
            oRetObj.Result = false;
            try
            {
                // An account missing from the cache returns Result false with no message.
                if (ht_User_Account_Info.Contains(oValid.Account))
                {
                    CMT_USER_ACCOUNT_INFO oAcc_Info = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oValid.Account];

                    // The comparison is inclusive: a balance of 100 against a ValidateAmt of 100
                    // passes, while a balance of 99.99 fails.
                    if (oAcc_Info.Balance >= oValid.ValidateAmt)
                    {
                        oRetObj.Result = true;
                        oRetObj.MSG_USER = "Your wallet has enough balance ";
                    }

                }
            }
            catch (Exception oEx)
            {
                oLogMsg.logMsg("VALIDATE_USER_ACCOUNT " + oEx.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }

        /// <summary>
        /// Returns one page of cash cards for the admin view, newest first, together with a
        /// separate total Count for paging.
        /// </summary>
        public CMT_CASH_CARD_ALL GET_ADM_CASH_CARD(CMT_FILTER oFilter)
        {
            CMT_CASH_CARD_ALL oRetObj = new CMT_CASH_CARD_ALL();
            // The list is created before the try so callers always receive a list, empty after any
            // failure.
            oRetObj.lstCash = new List<CMT_CASH_CARD_INFO>();
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();


                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                // Both bounds are widened to whole days: the From date moves to 00:00:01 and the
                // To date to 23:59:59 of the dates given.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                // Only a ProfileID filter carries a number; the other filters count every card.
                string sql_Count = "Select count(*) from tbl_CashCard with (nolock) where [Status]=1";
                if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID) sql_Count += " and [CreatedFrom] =@createdFrom";
                using (SqlCommand cmd = new SqlCommand(sql_Count, oConnection))
                {
                    if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID)
                        cmd.Parameters.Add("@createdFrom", System.Data.SqlDbType.Int).Value = Convert.ToInt32(oFilter.Value);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {

                        // count(*) returns exactly one row, so Count is set once; it ignores the
                        // date, status and text filters, so it need not match the length of
                        // lstCash.
                        while (reader.Read())
                        {

                            if (!reader.IsDBNull(0))
                                oRetObj.Count = Convert.ToInt32(reader.GetValue(0));

                        }
                    }

                }

                // ROW_NUMBER is computed inside the derived table after the WHERE filters, so rows
                // are numbered 1, 2, 3 in newest-first order within the filtered set only.
                string SQL = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oCard.[CreatedOn] desc) RowNr, oCard.[CashCardID], oCard.[Cashcard], oCard.[Source], oCard.[Status], oCard.[Amount], oCard.[Currency], oCard.[Pin], oCard.[CreatedTo], ";
                       SQL = SQL + " oCard.[CreatedFrom], oCard.[LedgerTo], oCard.[LedgerFrom], oCard.[Remarks], oCard.[CreatedOn], oCard.[UpdatedOn], oUsers.[First], oUsers.[Last], oUsers.[Email] from tbl_CashCard oCard with (nolock), ";
                       SQL = SQL + " tbl_Users oUsers with (nolock) where oUsers.ProfileID = oCard.CreatedFrom ";

                // The filter value is always sent as NVarChar, so for ProfileID it is compared
                // with the integer ProfileID column.
                if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID)
                    SQL = SQL + " and oUsers.ProfileID = @FilterValue";

                // The value is wrapped in wildcards, so any email containing it matches.
                if (oFilter.oFilter == CMT_FILTER_TYPE.Email)
                    SQL = SQL + " and oUsers.[Email] LIKE '%' + @FilterValue + '%'";

                if (oFilter.oFilter == CMT_FILTER_TYPE.UserName)
                {
                    // A value with a space must equal "First Last" exactly; a single word matches
                    // any first or last name containing it. A null Value throws here and the
                    // method returns an empty page.
                    if (oFilter.Value.IndexOf(' ') > -1)
                        SQL = SQL + " and oUsers.[First] + ' ' + oUsers.[Last] = @FilterValue";
                    else
                        SQL = SQL + " and (oUsers.[First] LIKE '%' + @FilterValue + '%' OR oUsers.[Last] LIKE '%' + @FilterValue + '%')";
                }


                // A Status of 0 means no status filter is applied.
                if (oFilter.Status != 0) SQL += " and oCard.[Status] = @Status ";
                SQL += " and oCard.CreatedOn >= @dtStart and oCard.CreatedOn<= @dtEnd ";
                // Initial and MaxCount are both inclusive row numbers, not an offset and a size:
                // Initial 21 and MaxCount 40 return rows 21 to 40, which is 20 cards.
                SQL = SQL + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();

                using (SqlCommand oCommand = new SqlCommand(SQL, oConnection))
                {
                    // Parameters are added only when the SQL text references them, matching the
                    // conditions used to build the query above.
                    if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID || oFilter.oFilter == CMT_FILTER_TYPE.Email || oFilter.oFilter == CMT_FILTER_TYPE.UserName)
                        oCommand.Parameters.Add("@FilterValue", System.Data.SqlDbType.NVarChar).Value = (object)oFilter.Value ?? DBNull.Value;
                    if (oFilter.Status != 0) oCommand.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = (int)oFilter.Status;
                    oCommand.Parameters.Add("@dtStart", System.Data.SqlDbType.DateTime).Value = dtFrom;
                    oCommand.Parameters.Add("@dtEnd", System.Data.SqlDbType.DateTime).Value = dtTo;

                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            // Column 0 is RowNr, so the card fields start at index 1, in the order
                            // listed in the SELECT.
                            if (!oReader.IsDBNull(0))
                            {
                                CMT_CASH_CARD_INFO oCC_Info = new CMT_CASH_CARD_INFO();
                                oCC_Info.CashCardID = Convert.ToInt32(oReader.GetValue(1));
                                oCC_Info.Cashcard = Convert.ToString(oReader.GetValue(2));
                                // The stored integers are cast directly to the enums, with no
                                // check that the value is a defined member.
                                oCC_Info.Source_CreatedBy = (CMT_CC_SOURCE)Convert.ToInt32(oReader.GetValue(3));
                                oCC_Info.Status = (CMT_STATUS)Convert.ToInt32(oReader.GetValue(4));
                                oCC_Info.Amount = Convert.ToDouble(oReader.GetValue(5));
                                oCC_Info.Currency = Convert.ToString(oReader.GetValue(6));
                                oCC_Info.Pin = Convert.ToInt32(oReader.GetValue(7));
                                oCC_Info.CC_CreatedTo = Convert.ToInt32(oReader.GetValue(8));
                                oCC_Info.CC_CreatedFrom = Convert.ToInt32(oReader.GetValue(9));
                                oCC_Info.LedgerID_To = Convert.ToInt32(oReader.GetValue(10));
                                oCC_Info.LedgerID_From = Convert.ToInt32(oReader.GetValue(11));
                                oCC_Info.Remarks = Convert.ToString(oReader.GetValue(12));
                                oCC_Info.oTimestamp = new TIMESTAMP_INFO();

                                DateTime dt_CreatedOn = Convert.ToDateTime(oReader.GetValue(13));
                                // Only CreatedOn goes into the timestamp, formatted like the other
                                // date strings in this class.
                                oCC_Info.oTimestamp.Tm_Str = dt_CreatedOn.ToString("yyyy-MM-dd HH:mm:ss");

                                DateTime dt_UpdatedOn = Convert.ToDateTime(oReader.GetValue(14));

                                oRetObj.lstCash.Add(oCC_Info);

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_CASH_CARD " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }

        /// <summary>
        /// Inserts one card row and reports success in CASH_CARD_DETAILS; the new card's id is not
        /// read back.
        /// </summary>
        private CASH_CARD_DETAILS ADD_CASH_CARD_DB(CMT_CASH_CARD_INFO oCC_Info)
        {
            CASH_CARD_DETAILS oRetObj = new CASH_CARD_DETAILS();
            oRetObj.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();


                string sql_Insert = " Insert into tbl_CashCard ([Cashcard], [Source], [Status], [Amount], [Currency], [Pin], [CreatedTo], [CreatedFrom], [LedgerTo], [LedgerFrom], [Remarks], [CreatedOn], [UpdatedOn]) values (@Cashcard, @Source, @Status, @Amount, ";
                sql_Insert += " @Currency, @Pin, @CreatedTo, @CreatedFrom, @LedgerTo, @LedgerFrom, @Remarks, @CreatedOn, @UpdatedOn )";
                // One UTC instant is taken so CreatedOn and UpdatedOn start equal.
                DateTime dtNow = DateTime.Now.ToUniversalTime();
                using (SqlCommand oCommand = new SqlCommand(sql_Insert, oConnection))
                {
                    oCommand.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar).Value = oCC_Info.Cashcard;
                    oCommand.Parameters.Add("@Source", System.Data.SqlDbType.Int).Value = (int)oCC_Info.Source_CreatedBy;
                    oCommand.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = (int)oCC_Info.Status;
                    // Amount is a double on the model but is sent as a Decimal parameter, so
                    // ADO.NET converts it.
                    oCommand.Parameters.Add("@Amount", System.Data.SqlDbType.Decimal).Value = oCC_Info.Amount;
                    oCommand.Parameters.Add("@Currency", System.Data.SqlDbType.VarChar).Value = oCC_Info.Currency;
                    oCommand.Parameters.Add("@Pin", System.Data.SqlDbType.Int).Value = oCC_Info.Pin;
                    oCommand.Parameters.Add("@CreatedTo", System.Data.SqlDbType.Int).Value = oCC_Info.CC_CreatedTo;
                    oCommand.Parameters.Add("@CreatedFrom", System.Data.SqlDbType.Int).Value = oCC_Info.CC_CreatedFrom;
                    oCommand.Parameters.Add("@LedgerTo", System.Data.SqlDbType.BigInt).Value = oCC_Info.LedgerID_To;
                    oCommand.Parameters.Add("@LedgerFrom", System.Data.SqlDbType.BigInt).Value = oCC_Info.LedgerID_From;
                    oCommand.Parameters.Add("@Remarks", System.Data.SqlDbType.VarChar).Value = oCC_Info.Remarks;
                    oCommand.Parameters.Add("@CreatedOn", System.Data.SqlDbType.DateTime).Value = dtNow;
                    oCommand.Parameters.Add("@UpdatedOn", System.Data.SqlDbType.DateTime).Value = dtNow;
                    oCommand.ExecuteNonQuery();
                    // Result becomes true only when ExecuteNonQuery returns without an exception.
                    oRetObj.Result = true;
                    oRetObj.MSG_USER = "Cash card added successfully ";

                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_CASH_CARD_DB " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }

        /// <summary>
        /// Loads a card's id, source, status, amount, currency and PIN by card number; a null
        /// filter or an unknown card returns an object left at its constructor defaults.
        /// </summary>
        private CMT_CASH_CARD_INFO GET_CASH_CARD_INFO(CMT_CC_FILTER oFilter)
        {

            CMT_CASH_CARD_INFO oRetObj = new CMT_CASH_CARD_INFO();
            try
            {
                if (oFilter == null) return oRetObj;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();
                string SQL = "select [CashCardID], [Source], [Status], [Amount], [Currency], [Pin] from tbl_CashCard with (nolock) where  ";
                SQL = SQL + " [Cashcard] = @Cashcard";
                using (SqlCommand oCommand = new SqlCommand(SQL, oConnection))
                {
                    oCommand.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar).Value = oFilter.Cashcard;
                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        // Only the first matching row is read, even if the card number appears
                        // more than once.
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {
                                oRetObj.CashCardID = Convert.ToInt32(oReader.GetValue(0));
                                oRetObj.Source_CreatedBy = (CMT_CC_SOURCE)Convert.ToInt32(oReader.GetValue(1));
                                oRetObj.Status = (CMT_STATUS)Convert.ToInt32(oReader.GetValue(2));
                                oRetObj.Amount = Convert.ToDouble(oReader.GetValue(3));
                                oRetObj.Currency = Convert.ToString(oReader.GetValue(4));
                                oRetObj.Pin = Convert.ToInt32(oReader.GetValue(5));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_CASH_CARD_INFO " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }


        /// <summary>
        /// Returns true only when the account is in the cache and its Profile equals the given
        /// profile; unknown accounts and exceptions give false.
        /// </summary>
        private bool VALIDATE_PROFILE_ACCOUNT(int Profile, string Account)
        {
            bool IsProfile = false;
            try
            {
                if (ht_User_Account_Info.Contains(Account))
                {
                    CMT_USER_ACCOUNT_INFO oAcc_Info = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[Account];

                    if (oAcc_Info.Profile == Profile)
                        IsProfile = true;

                }
            }
            catch (Exception oEx)
            {
                oLogMsg.logMsg("VALIDATE_PROFILE_ACCOUNT " + oEx.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return IsProfile;
        }


        /// <summary>
        /// Redeems a card into the redeemer's account, then always posts the Ret_BOOL outcome to
        /// the make_cc callback and returns that POST's result text.
        /// </summary>
        public async Task<string> MAKE_CASH_CARD_TRANS(CMT_CC_REDEEM oCC_Redeem)
        {
            Ret_BOOL oRetObj = new Ret_BOOL();
            oRetObj.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();
                // The target account must belong to Profile_To in the cache before the card is
                // touched at all.
                bool isAccount = VALIDATE_PROFILE_ACCOUNT(oCC_Redeem.Profile_To, oCC_Redeem.Account);
                if (isAccount)
                {
                    CMT_CC_FILTER oFilter = new CMT_CC_FILTER();
                    oFilter.Cashcard = oCC_Redeem.Cashcard;

                    CMT_CASH_CARD_INFO oCC_Info = GET_CASH_CARD_INFO(oFilter);
                    // Only a card still in PENDING status can be redeemed; any other status,
                    // including the defaults of an unknown card, gets the already-redeemed
                    // message.
                    if (oCC_Info.Status == CMT_STATUS.PENDING)
                    {

                        // The PIN is compared as an integer with the value loaded from the card
                        // row.
                        if (oCC_Info.Pin == oCC_Redeem.Pin)
                        {
                            // The card is claimed before the credit: of two redeems of one card,
                            // only the one whose claim changes the row goes on to credit it.
                            int Claimed = 0;
                            // The [Status] = @Pending condition makes this update change the row
                            // only while the card is still pending, and ExecuteNonQuery returns
                            // how many rows it changed.
                            string sql_Claim = "Update tbl_CashCard set [Status] = @Status where Cashcard = @Cashcard and [Status] = @Pending ";
                            using (SqlCommand cmd = new SqlCommand(sql_Claim, oConnection))
                            {
                                cmd.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = (int)CMT_CC_SUCCESS.CC_SUCCESS_REDEEM;
                                cmd.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar).Value = oCC_Redeem.Cashcard;
                                cmd.Parameters.Add("@Pending", System.Data.SqlDbType.Int).Value = (int)CMT_STATUS.PENDING;
                                Claimed = cmd.ExecuteNonQuery();
                            }
                            // When the claim changed no rows, only the message is set here; the
                            // ledger credit below is skipped because ADD_USER_LEDGER runs only
                            // when Claimed is positive.
                            if (Claimed <= 0) oRetObj.MSG_USER = "Cash card already been redeemed";

                            CMT_USER_TRANS oLedgerFrom = new CMT_USER_TRANS();
                            oLedgerFrom.Account = oCC_Redeem.Account;
                            // The credited amount comes from the card row, not from the request.
                            oLedgerFrom.Amount = oCC_Info.Amount;
                            oLedgerFrom.Status = CMT_STATUS.SUCCESS;
                            oLedgerFrom.Reference = GET_TRANS_REFERENCE();
                            oLedgerFrom.Fee = 0;
                            oLedgerFrom.LoginId = oCC_Redeem.Profile_To;
                            oLedgerFrom.Remarks_Admin = "CC: Redeem#" + oCC_Redeem.Cashcard;
                            oLedgerFrom.Remarks_Trans = "";
                            oLedgerFrom.Remarks_Client = "";
                            oLedgerFrom.Source = CMT_SOURCE.API;
                            oLedgerFrom.Trans_Source = CMT_DEBIT_CREDIT.CREDIT;
                            oLedgerFrom.Trans_type = CMT_TRANS_TYPE.LW_FUNDS_WITHDRAW;

                            // With no claim, an empty Ret_BIGINT_W is tested, so no ledger entry
                            // is written for this redeem.
                            Ret_BIGINT_W oRetBig = Claimed > 0 ? ADD_USER_LEDGER(oLedgerFrom) : new Ret_BIGINT_W();
                            // A positive Result is the new ledger id, which is later stored on the
                            // card as LedgerTo.
                            if (oRetBig.Result > 0)
                            {
                                CMT_PARAM_USER_TRANS oUserTrans = new CMT_PARAM_USER_TRANS();
                                oUserTrans.Accouunt = oCC_Redeem.Account;
                                oUserTrans.Amount = oLedgerFrom.Amount;
                                oUserTrans.Status = CMT_STATUS.SUCCESS;
                                oUserTrans.Profile = oCC_Redeem.Profile_To;
                                oUserTrans.Trans_Type = CMT_DEBIT_CREDIT.CREDIT;
                                // The balance-side entry uses the same account, amount and profile
                                // as the ledger row; if it fails, the card stays claimed and
                                // Result stays false.
                                Ret_BOOL oRetObjTrans = MAKE_TRANS_ENTRY(oUserTrans);
                                if (oRetObjTrans.Result)
                                {
                                    oRetObj.MSG_USER = "You cash card has been redeem ";
                                    oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                                    int Sucess_Int = (int)CMT_CC_SUCCESS.CC_SUCCESS_REDEEM;
                                    // This second update records the redeeming profile and the
                                    // ledger id. It must run before GET_CASH_CARD, which joins the
                                    // card to the ledger through LedgerTo.
                                    string sql_Count = "Update tbl_CashCard set [Status] = @Status, CreatedTo = @CreatedTo , LedgerTo = @LedgerTo where Cashcard = @Cashcard ";
                                    using (SqlCommand cmd = new SqlCommand(sql_Count, oConnection))
                                    {
                                        cmd.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = Sucess_Int;
                                        cmd.Parameters.Add("@CreatedTo", System.Data.SqlDbType.Int).Value = oCC_Redeem.Profile_To;
                                        cmd.Parameters.Add("@LedgerTo", System.Data.SqlDbType.BigInt).Value = oRetBig.Result;
                                        cmd.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar).Value = oCC_Redeem.Cashcard;
                                        cmd.ExecuteNonQuery();
                                        oRetObj.MSG_USER = "You cash card redeem successfully ";
                                        oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                                        MG_DETAILS oCash = new MG_DETAILS();
                                        // The mail details come from that join, so the email
                                        // reports the ledger entry's time, reference, account and
                                        // amount.
                                        oCash = GET_CASH_CARD(oCC_Redeem.Cashcard);
                                        MAILER_PARAM oMailer = new MAILER_PARAM();
                                        Hashtable oHashT = new Hashtable();
                                        // The keys are placeholders in the WLT_CASHCARD_REDEEM
                                        // template; Hashtable.Add throws on a repeated key, and
                                        // every key here is distinct.
                                        oHashT.Add("[#TIME]", oCash.CreatedOn);
                                        oHashT.Add("[#REFERENCE]", oCash.Reference);
                                        oHashT.Add("[#User_Name]", oCash.First);
                                        oHashT.Add("[#WLT_CREDIT_ACCOUNT]", oCash.Account);
                                        oHashT.Add("[#AMOUNT]", oCash.Amount);
                                        oHashT.Add("[#CURRENCY]", oCash.Currency);
                                        oMailer.lstTo = new List<string>();
                                        oMailer.lstCc = new List<string>();
                                        oMailer.lstBcc = new List<string>();

                                        // Fetching the email address for the selected user
                                        string ToAddress = oCash.User_Email;
                                        oMailer.lstTo.Add(ToAddress);
                                        oMailer.htTemplate = new Hashtable();
                                        oMailer.htTemplate = oHashT;
                                        oMailer.MailType = "WLT_CASHCARD_REDEEM";
                                        oMailer.Dealer = 1001;
                                        oMailerObj.MAKE_EMAIL(oMailer);

                                    }

                                    // Reached only when the card update and the mail call both
                                    // return without an exception; an exception from either leaves
                                    // Result false.
                                    oRetObj.Result = true;
                                }
                                else
                                {
                                    oRetObj.MSG_USER = "Failed to redeem cash card";
                                    oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                                }
                            }
                        }
                        else
                        {
                            oRetObj.MSG_USER = "Invalid for cash card pin";
                            oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                        }
                    }
                    else
                    {
                        oRetObj.MSG_USER = "Cash card already been redeemed";
                        oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                    }
                }
                else
                {
                    oRetObj.MSG_USER = "Account is not linked with mentioned profile ";
                    oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                }


            }
            catch (Exception ex)
            {
                // An exception anywhere above leaves Result false and keeps whatever MSG_USER was
                // already set, and the callback still runs.
                oLogMsg.logMsg("MAKE_CASH_CARD_TRANS " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }

            // The callback runs on every path: success, rejection or exception. The Ret_BOOL
            // reaches the outside only as the JSON body of this POST.
            string CashRedeemCallback = await MAKE_CASH_CARD_TRANSCallback(oCC_Redeem, oRetObj);
            return CashRedeemCallback;
        }



        /// <summary>
        /// Collects the details for the redemption email by following a card to its ledger entry,
        /// the owning user and the account's currency.
        /// </summary>
        private MG_DETAILS GET_CASH_CARD(string Cashcard)
        {

            MG_DETAILS oRetObj = new MG_DETAILS();
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();


                // The inner joins require LedgerTo to match a ledger row and the ledger account to
                // have a tbl_User_Account_Lmt row; if any link is missing, no row returns and the
                // result stays at its defaults.
                string SQL = "select oUser.Email,oUser.[First],oLedger.CreatedOn,oLedger.Reference,oLedger.Account,oLedger.Amount,oLimt.Currency from tbl_CashCard oCard with (nolock),tbl_UserLedger oLedger with (nolock),tbl_Users oUser with (nolock), [dbo].[tbl_User_Account_Lmt] oLimt with (nolock) where oCard.LedgerTo =oLedger.LedgerId and oLedger.LoginId = oUser.ProfileID and oLimt.Account = oLedger.Account and oCard.Cashcard = @Cashcard";
                using (SqlCommand oCommand = new SqlCommand(SQL, oConnection))
                {
                    oCommand.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar).Value = Cashcard;
                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        // With several matching rows, each read overwrites the fields, so the last
                        // row wins.
                        while (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {
                                oRetObj.User_Email = Convert.ToString(oReader.GetValue(0));
                                oRetObj.First = Convert.ToString(oReader.GetValue(1));
                                DateTime CreatedOn = Convert.ToDateTime(oReader.GetValue(2));
                                oRetObj.CreatedOn = CreatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                                oRetObj.Reference = Convert.ToString(oReader.GetValue(3));
                                oRetObj.Account = Convert.ToString(oReader.GetValue(4));
                                oRetObj.Amount = Convert.ToDouble(oReader.GetValue(5));
                                oRetObj.Currency = Convert.ToString(oReader.GetValue(6));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller then mails with whatever fields were filled.
                oLogMsg.logMsg("GET_BULK_FILE_BY_USER_ID: " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }


        /// <summary>
        /// Same flow as the card-creation callback, but on the make_cc path with the redemption
        /// Ret_BOOL as the JSON body.
        /// </summary>
        private async Task<string> MAKE_CASH_CARD_TRANSCallback(CMT_CC_REDEEM oCC_Redeem, Ret_BOOL oRetObj)
        {

            string Callback = "Default value";
            try
            {

                // Callback_URL is again appended as the uid query value exactly as received.
                string url = URL_Fenrivel + "apiGatway/make_cc?uid=" + oCC_Redeem.Callback_URL;

                using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
                {
                    // Serialize the request data object to JSON
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(oRetObj);
                    System.Net.Http.StringContent content = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");

                    // Send the POST request
                    System.Net.Http.HttpResponseMessage response = await httpClient.PostAsync(url, content);

                    // Non-success codes are turned into text, not exceptions, such as "POST
                    // Callback failed. Status code: InternalServerError" for a 500.
                    if (response.IsSuccessStatusCode)
                    {
                        Callback = "Send data Callback successful";
                    }
                    else
                    {
                        Callback = string.Format("POST Callback failed. Status code: {0}", response.StatusCode);

                    }
                }

            }
            catch (Exception ex)
            {
                // Transport failures are logged and "Default value" is returned to
                // MAKE_CASH_CARD_TRANS.
                oLogMsg.logMsg("PostCallbackAsync: " + ex.Message.ToString(), LogItemSeverity.CRITICAL);

            }
            return Callback;
        }


        /// <summary>
        /// Sets a card's status and UpdatedOn, but only for the profile that created the card.
        /// </summary>
        public Ret_BOOL UPDATE_CASH_CARD_STATUS(CMT_CC_STATUS oStatus)
        {

            Ret_BOOL oRetObj = new Ret_BOOL();
            oRetObj.Result = false;
            try
            {
                // A null request returns Result false with no message and no database call.
                if (oStatus == null) return oRetObj;
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();
                int Count = 0;

                // Ownership is checked by matching CreatedFrom: if profile 5 asks about a card
                // created by profile 7, Count is 0 and the update is refused.
                string SQL = "Select count(*) from tbl_CashCard with (nolock) where CreatedFrom = @profile and Cashcard = @Cashcard";
                using (SqlCommand oCommand = new SqlCommand(SQL, oConnection))
                {
                    oCommand.Parameters.Add("@profile", System.Data.SqlDbType.Int).Value = oStatus.Profile;
                    oCommand.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar, 255).Value = oStatus.Cashcard;
                    using (SqlDataReader oReader = oCommand.ExecuteReader())
                    {
                        if (oReader.Read())
                        {

                            if (!oReader.IsDBNull(0))
                            {
                                Count = Convert.ToInt32(oReader.GetValue(0));
                            }

                        }

                    }
                }
                if (Count > 0)
                {
                    DateTime dtNow = DateTime.Now.ToUniversalTime();
                    // The update itself filters only on card number, so the ownership rule rests
                    // entirely on the count check above.
                    string SQL_Upadte = "Update tbl_CashCard set [Status] = @Status, UpdatedOn = @UpdatedOn where Cashcard = @Cashcard ";
                    using (SqlCommand cmd = new SqlCommand(SQL_Upadte, oConnection))
                    {
                        cmd.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = (int)oStatus.Status;
                        cmd.Parameters.Add("@Cashcard", System.Data.SqlDbType.VarChar, 255).Value = oStatus.Cashcard;
                        cmd.Parameters.Add("@UpdatedOn", System.Data.SqlDbType.DateTime).Value = dtNow;
                        // Rows affected are not checked; Result is true once the statement runs
                        // without an exception.
                        cmd.ExecuteNonQuery();
                        oRetObj.Result = true;
                        oRetObj.MSG_USER = "You cash card status updated ";
                        oLogMsg.logMsg("UPDATE_CASH_CARD_STATUS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                    }
                }
                else
                {
                    // The same message covers both an unknown card and a card owned by another
                    // profile.
                    oRetObj.MSG_USER = "Cash card does not exits ";
                    oLogMsg.logMsg("UPDATE_CASH_CARD_STATUS " + oRetObj.MSG_USER.ToString(), LogItemSeverity.CRITICAL);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_CASH_CARD_STATUS " + ex.Message.ToString(), LogItemSeverity.CRITICAL);
            }
            return oRetObj;
        }

    }
}
