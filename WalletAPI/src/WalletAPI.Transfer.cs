/*
 * Moves value between wallet accounts and reports account ledgers and balances from a SQL Server
 * store. MAKE_WALLET_TRANS checks limits and balance against cached account info and works out
 * fees from the configured fee side. It then writes ledger rows and transaction entries through
 * helper methods of the partial class, and posts the resulting response as JSON to a callback URL
 * through MAKE_WALLET_TRANSCallback, returning that call's status text. GET_USER_LEDGER_INSTANT
 * pages a ledger while carrying a running balance forward from the latest stored snapshot, and
 * GET_WLT_ACCOUNT_SNAP_v2 reads opening and closing balances from snapshots. Both readers share
 * oConnection and reopen it through InitializeDB when it isn't open.
 */
using Newtonsoft.Json;
using StructNxLib;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using STRUCT_MASTER;
using System.Collections.Generic;
using LoggerNxLib;
namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Runs one transfer request. The MERCHANT and BINANCE cases are separate if blocks, so a
        /// request of any other type goes straight to the callback with a default response. Nothing
        /// is thrown to the caller: exceptions are logged, and on every path the response in its
        /// current state goes to the callback. The value returned is the callback's status text,
        /// not the transfer result itself.
        /// </summary>
        public async Task<string> MAKE_WALLET_TRANS(CMT_TRANS_REQ oReq)
        {
            // Starts with default fields. Whatever is filled in before a check or write fails is
            // exactly what the callback receives.
            CMT_TRANS_RESP oRespObj = new CMT_TRANS_RESP();
            try
            {
                // The MERCHANT case writes a single REFILL_CREDIT row to the sender's own account.
                // It makes no balance check and no recipient lookup. A failed check or write here
                // leaves the response at its defaults with no MSG set.
                if (oReq.Type == CMT_TRANS_TYPE.MERCHANT)
                {
                    // _AdminFee stays 0 unless the sender side carries the fee, and it is what the
                    // response reports as Fee.
                    double _AdminFee = 0.0, _AdminAmount = 0.0;
                    // The sender must be present in the in-memory ht_User_Account_Info table,
                    // keyed by SenderID; otherwise nothing is written.
                    if (ht_User_Account_Info.Contains(oReq.SenderID))
                    {
                        CMT_USER_ACCOUNT_INFO oAccountObj = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oReq.SenderID];
                        // The trailing 1 selects the sender-side limit check. Its Overall and
                        // Daily values are what UPDATE_RL_TRANS_LIMIT records for the sender just
                        // below, ahead of any ledger write.
                        CMT_TRANS_LIMIT_VALIDATE oValidSender = VALIDATE_TRANS_LIMIT(oReq.SenderID, oReq.Amount, 1);
                        if (oValidSender.Valid == true)
                        {
                            UPDATE_RL_TRANS_LIMIT(oReq.SenderID, oValidSender.Overall, oValidSender.Daily);
                            // Fee percentages and the maker type come from this lookup, called
                            // with the sender as first argument and the BINANCE type.
                            CMT_USER_VALIDATE_FEE_PROCESS oValidation = GET_USER_PROCESS_TYPE(oReq.SenderID, oReq.ReceiptID, CMT_TRANS_TYPE.BINANCE);
                            CMT_USER_TRANS oLedgerFrom = new CMT_USER_TRANS();
                            oLedgerFrom.Account = oReq.SenderID;
                            oLedgerFrom.Amount = oReq.Amount;
                            oLedgerFrom.Status = CMT_STATUS.SUCCESS;
                            // A MAKER process type leaves the ledger row PENDING.
                            // GET_USER_LEDGER_INSTANT then counts it toward Pending rather than
                            // Balance.
                            if (oValidation.Type == CMT_TRANS_PROCESS_TYPE.MAKER) oLedgerFrom.Status = CMT_STATUS.PENDING;            
                            oLedgerFrom.Reference = GET_TRANS_REFERENCE();
                            // Setting 1 charges the fee to the sender side. Example: Amount 200
                            // with Fee_Send 1.5 gives Fee 3.00 and a ledger Amount of 197.
                            if (oSettings.oURL_Config.WL_Source_Sender_Receipt == 1)
                            {
                                // Math.Round with two digits rounds midpoints to even by default,
                                // so a computed 0.125 becomes 0.12.
                                double Fee = (oLedgerFrom.Amount * oValidation.Fee_Send) / 100;
                                oLedgerFrom.Fee = Math.Round(Fee, 2);
                                oLedgerFrom.Amount = oLedgerFrom.Amount - oLedgerFrom.Fee;
                                _AdminFee = oLedgerFrom.Fee;
                            }
                            _AdminAmount = oLedgerFrom.Amount;
                            oLedgerFrom.LoginId = oAccountObj.Profile;
                            oLedgerFrom.Remarks_Admin = "";
                            oLedgerFrom.Remarks_Trans = "";
                            oLedgerFrom.Remarks_Client = "";
                            oLedgerFrom.Source = CMT_SOURCE.MERCHANT;
                            oLedgerFrom.Trans_Source = CMT_DEBIT_CREDIT.REFILL_CREDIT;
                            oLedgerFrom.Trans_type = CMT_TRANS_TYPE.MERCHANT;
                            // ADD_USER_LEDGER returns the new ledger id in Result, and only a
                            // value above 0 is treated as success. Its Timestamp becomes the
                            // response time.
                            Ret_BIGINT_W oRetBigFrom = ADD_USER_LEDGER(oLedgerFrom);
                            if (oRetBigFrom.Result > 0)
                            {
                                // The transaction entry carries the fee-reduced amount and is
                                // marked SUCCESS even when the ledger row above is PENDING.
                                CMT_PARAM_USER_TRANS oUserTransF = new CMT_PARAM_USER_TRANS();
                                oUserTransF.Accouunt = oReq.SenderID;
                                oUserTransF.Amount = oLedgerFrom.Amount;
                                oUserTransF.Status = CMT_STATUS.SUCCESS;
                                oUserTransF.Profile = oAccountObj.Profile;
                                oUserTransF.Trans_Type = CMT_DEBIT_CREDIT.REFILL_CREDIT;
                                oUserTransF.Fee = oLedgerFrom.Fee;
                                Ret_BOOL oRetObjTrans = MAKE_TRANS_ENTRY(oUserTransF);
                                // The response is filled only when both writes succeed, and
                                // TransRef is the sender ledger reference.
                                if (oRetObjTrans.Result)
                                {
                                    oRespObj.TransRef = oLedgerFrom.Reference;
                                    oRespObj.Fee = _AdminFee;
                                    oRespObj.Amount = oLedgerFrom.Amount;
                                    oRespObj.oTransTime = new TIMESTAMP_INFO();
                                    oRespObj.oTransTime.Tm_Str = oRetBigFrom.Timestamp;
                                }
                            }
                        }
                    }
                }
                // The BINANCE case is a wallet-to-wallet transfer. It debits the sender, credits
                // the recipient (possibly in another currency) and links both ledger rows with an
                // ITC record. Checks run in this order: sender in cache, sender profile,
                // recipient, sender limit, recipient limit, balance.
                if (oReq.Type == CMT_TRANS_TYPE.BINANCE)
                {
                    oLogMsg.logMsg("MAKE_WALLET_TRANS : Fee source: " + oSettings.oURL_Config.WL_Source_Sender_Receipt.ToString(), LogItemSeverity.VERBOSE);
                    double _AdminFee = 0.0, _AdminAmount = 0.0;
                    if (ht_User_Account_Info.Contains(oReq.SenderID))
                    {
                        CMT_USER_ACCOUNT_INFO oAccountObj = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oReq.SenderID];
                        // A Profile of 0 or less is treated as a missing sender profile.
                        if (oAccountObj.Profile > 0)
                        {
                            // The recipient is resolved from ReceiptID together with the sender's
                            // currency. An empty Account means not found; that path sets no MSG
                            // and leaves the response at its defaults.
                            CMT_RECEIPT_ACCOUNT oReceipt_Account = GET_ACCOUNT_BY_EMAIL_ID(oReq.ReceiptID, oAccountObj.Currency);
                            if (oReceipt_Account.Account.Length>0)
                            {
                                // The sender limit is checked on the request amount in the
                                // sender's own currency.
                                CMT_TRANS_LIMIT_VALIDATE oValidSender = VALIDATE_TRANS_LIMIT(oReq.SenderID, oReq.Amount, 1);
                                if (oValidSender.Valid == true)
                                {
                                    // The rate stays 1 for a same-currency transfer, so the
                                    // multiplications further down leave amounts unchanged.
                                    double Exch_Rate = 1;
                                    if(oAccountObj.Currency != oReceipt_Account.Currency)
                                    {
                                        oLogMsg.logMsg("WALLET_TRANS: Cross currency tranasaction ", LogItemSeverity.VERBOSE);
                                        // The rate goes from the sender's currency to the
                                        // recipient's, and sender amounts are multiplied by it to
                                        // give recipient amounts.
                                        Exch_Rate = CALC_CREATE_RATE(oAccountObj.Currency, oReceipt_Account.Currency);
                                        oLogMsg.logMsg("WALLET_TRANS (ExchRate: " + Exch_Rate.ToString() + ", Base " + oReq.Amount.ToString(), LogItemSeverity.VERBOSE);
                                    }
                                    else
                                    {
                                        oLogMsg.logMsg("WALLET_TRANS: Same currency tranasaction ", LogItemSeverity.VERBOSE);
                                    }
                                    // Mode 2 checks the recipient limit on the converted gross
                                    // amount, before any fee. Example: 100 at a rate of 3.67 is
                                    // checked as 367.
                                    CMT_TRANS_LIMIT_VALIDATE oValidReceipt = VALIDATE_TRANS_LIMIT(oReceipt_Account.Account, oReq.Amount * Exch_Rate, 2);
                                    if (oValidReceipt.Valid == true)
                                    {
                                        // This is a strict comparison against the cached balance,
                                        // so a balance of 100 rejects a transfer of exactly 100.
                                        // The fee is taken out of Amount rather than added to it,
                                        // so only the gross Amount has to fit.
                                        if (oReq.Amount < oAccountObj.Balance)
                                        {
                                            // Both limit totals are recorded only once every check
                                            // has passed, and before any ledger write.
                                            UPDATE_RL_TRANS_LIMIT(oReq.SenderID, oValidSender.Overall, oValidSender.Daily);
                                            UPDATE_RL_TRANS_LIMIT(oReceipt_Account.Account, oValidReceipt.Overall, oValidReceipt.Daily, 2);
                                            // Here the recipient is the first argument, the
                                            // reverse of the MERCHANT lookup. One result supplies
                                            // Fee_Send, Fee_Recv and the PENDING decision for both
                                            // ledger rows.
                                            CMT_USER_VALIDATE_FEE_PROCESS oValidation = GET_USER_PROCESS_TYPE(oReceipt_Account.Account, oReq.SenderID, CMT_TRANS_TYPE.BINANCE);
                                            CMT_USER_TRANS oLedgerFrom = new CMT_USER_TRANS();
                                            oLedgerFrom.Account = oReq.SenderID;
                                            oLedgerFrom.Amount = oReq.Amount;
                                            oLedgerFrom.Status = CMT_STATUS.SUCCESS;
                                            if (oValidation.Type == CMT_TRANS_PROCESS_TYPE.MAKER) oLedgerFrom.Status = CMT_STATUS.PENDING;
                                            oLedgerFrom.Reference = GET_TRANS_REFERENCE();
                                            // Sender-side fee. Example: Amount 500 with Fee_Send 2
                                            // gives Fee 10, a debit row of 490, and the recipient
                                            // is later credited the same 490.
                                            if (oSettings.oURL_Config.WL_Source_Sender_Receipt == 1)
                                            {
                                                double Fee = (oLedgerFrom.Amount * oValidation.Fee_Send) / 100;
                                                oLedgerFrom.Fee = Math.Round(Fee, 2);
                                                oLedgerFrom.Amount = oLedgerFrom.Amount - oLedgerFrom.Fee;
                                                _AdminFee = oLedgerFrom.Fee;
                                            }
                                            _AdminAmount = oLedgerFrom.Amount;
                                            oLedgerFrom.LoginId = oAccountObj.Profile;
                                            oLedgerFrom.Remarks_Admin = "";
                                            oLedgerFrom.Remarks_Trans = "";
                                            oLedgerFrom.Remarks_Client = "";
                                            oLedgerFrom.Source = CMT_SOURCE.TRANSFERS;
                                            oLedgerFrom.Trans_Source = CMT_DEBIT_CREDIT.WALLET_DEBIT;
                                            oLedgerFrom.Trans_type = CMT_TRANS_TYPE.BINANCE;
                                            // The sender row is written first, and its id later
                                            // becomes LedgerFrom of the ITC record.
                                            Ret_BIGINT_W oRetBigFrom = ADD_USER_LEDGER(oLedgerFrom);
                                            if (oRetBigFrom.Result > 0)
                                            {
                                                // The debit is recorded as a WALLET_DEBIT
                                                // transaction entry for the net amount, with the fee
                                                // passed separately.
                                                CMT_PARAM_USER_TRANS oUserTransF = new CMT_PARAM_USER_TRANS();
                                                oUserTransF.Accouunt = oReq.SenderID;
                                                oUserTransF.Amount = oLedgerFrom.Amount;
                                                oUserTransF.Status = CMT_STATUS.SUCCESS;
                                                oUserTransF.Profile = oAccountObj.Profile;
                                                oUserTransF.Trans_Type = CMT_DEBIT_CREDIT.WALLET_DEBIT;
                                                oUserTransF.Fee = oLedgerFrom.Fee;
                                                Ret_BOOL oRetObjTrans = MAKE_TRANS_ENTRY(oUserTransF);
                                                if (oRetObjTrans.Result)
                                                {
                                                    // The recipient row gets its own reference from a
                                                    // second GET_TRANS_REFERENCE call; only the sender's
                                                    // reference reaches the response.
                                                    CMT_USER_TRANS oLedgerTo = new CMT_USER_TRANS();
                                                    oLedgerTo.Account = oReceipt_Account.Account;
                                                    oLedgerTo.Status = CMT_STATUS.SUCCESS;
                                                    if (oValidation.Type == CMT_TRANS_PROCESS_TYPE.MAKER) oLedgerTo.Status = CMT_STATUS.PENDING;
                                                    oLedgerTo.Reference = GET_TRANS_REFERENCE();
                                                    oLedgerTo.Fee = 0;
                                                    // Setting 2 charges the fee to the recipient,
                                                    // computed on the gross request amount in the
                                                    // sender's currency. Otherwise the recipient gets
                                                    // the sender's net amount with a fee of 0. Example:
                                                    // Amount 200 with Fee_Recv 2 gives Fee 4 and an
                                                    // Amount of 196.
                                                    if (oSettings.oURL_Config.WL_Source_Sender_Receipt == 2)
                                                    {
                                                        double Fee = (oReq.Amount * oValidation.Fee_Recv) / 100;
                                                        oLedgerTo.Fee = Math.Round(Fee, 2);
                                                        oLedgerTo.Amount = oReq.Amount - oLedgerTo.Fee;
                                                        // _AdminFee takes the fee before currency
                                                        // conversion, so the response Fee stays in the
                                                        // sender's currency.
                                                        _AdminFee = oLedgerTo.Fee;
                                                    }
                                                    else oLedgerTo.Amount = oLedgerFrom.Amount;
                                                    // Conversion comes after the fee. Example: 196 with
                                                    // fee 4 at rate 0.5 becomes 98 with fee 2. The
                                                    // products are not rounded again.
                                                    oLedgerTo.Amount = oLedgerTo.Amount * Exch_Rate;
                                                    oLedgerTo.Fee = oLedgerTo.Fee * Exch_Rate;
                                                    _AdminAmount = oLedgerTo.Amount;
                                                    oLedgerTo.LoginId = oReceipt_Account.Profile;
                                                    oLedgerTo.Remarks_Admin = "";
                                                    oLedgerTo.Remarks_Trans = "";
                                                    oLedgerTo.Remarks_Client = "";
                                                    oLedgerTo.Source = CMT_SOURCE.TRANSFERS;
                                                    oLedgerTo.Trans_Source = CMT_DEBIT_CREDIT.REFILL_CREDIT;
                                                    oLedgerTo.Trans_type = CMT_TRANS_TYPE.REFILL;
                                                    // The recipient row is REFILL_CREDIT, which
                                                    // GET_USER_LEDGER_INSTANT adds to the running total.
                                                    Ret_BIGINT_W oRetBigTo = ADD_USER_LEDGER(oLedgerTo);
                                                    if (oRetBigTo.Result > 0)
                                                    {
                                                        CMT_PARAM_USER_TRANS oUserTransT = new CMT_PARAM_USER_TRANS();
                                                        oUserTransT.Accouunt = oReceipt_Account.Account;
                                                        oUserTransT.Amount = oLedgerTo.Amount;
                                                        oUserTransT.Status = CMT_STATUS.SUCCESS;
                                                        oUserTransT.Profile = oReceipt_Account.Profile;
                                                        oUserTransT.Trans_Type = CMT_DEBIT_CREDIT.REFILL_CREDIT;
                                                        oUserTransT.Fee = oLedgerTo.Fee;
                                                        Ret_BOOL oRetObjTransTo = MAKE_TRANS_ENTRY(oUserTransT);
                                                        if (oRetObjTransTo.Result)
                                                        {
                                                            // Logs the figures for each side: profile, fee
                                                            // percent, amount and fee.
                                                            oLogMsg.logMsg("MAKE_WALLET_TRANS : [Send - " + oAccountObj.Profile.ToString() + "," + oValidation.Fee_Send.ToString() + "," + oUserTransF.Amount.ToString() + "," + oLedgerFrom.Fee.ToString() + "]", LogItemSeverity.ERROR);
                                                            oLogMsg.logMsg("MAKE_WALLET_TRANS : [Recv - " + oReceipt_Account.Profile.ToString() + "," + oValidation.Fee_Recv.ToString() + "," + oLedgerTo.Amount.ToString() + "," + oLedgerTo.Fee.ToString() + "]", LogItemSeverity.ERROR);
                                                            // The ITC record ties the two ledger ids and
                                                            // profiles together. The response is filled only
                                                            // after this fifth write succeeds, so a failure at
                                                            // any earlier write leaves the response without a
                                                            // reference.
                                                            CMT_USER_ITC oUserITC = new CMT_USER_ITC();
                                                            oUserITC.ProfileFrom = oAccountObj.Profile;
                                                            oUserITC.ProfileTo = oReceipt_Account.Profile;
                                                            oUserITC.LedgerFrom = oRetBigFrom.Result;
                                                            oUserITC.LedgerTo = oRetBigTo.Result;
                                                            oUserITC.Status = CMT_STATUS.SUCCESS;
                                                            Ret_BOOL oRetObj = ADD_USER_ITC_LEDGER(oUserITC);
                                                            if (oRetObj.Result)
                                                            {
                                                                oRespObj.TransRef = oLedgerFrom.Reference;
                                                                oRespObj.Fee = _AdminFee;
                                                                // Amount is the sender's ledger amount: net of the
                                                                // fee under setting 1, and the full request amount
                                                                // under setting 2.
                                                                oRespObj.Amount = oLedgerFrom.Amount;
                                                                oRespObj.oTransTime = new TIMESTAMP_INFO();
                                                                oRespObj.oTransTime.Tm_Str = oRetBigFrom.Timestamp;
                                                                oLogMsg.logMsg("MAKE_WALLET_TRANS " + oRetObj.MSG_USER, LogItemSeverity.VERBOSE);
                                                            }
                                                            else oLogMsg.logMsg("MAKE_WALLET_TRANS " + oRetObj.MSG_USER, LogItemSeverity.ERROR);

                                                        }

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the sender ledger write returns an id
                                                // of 0 or less. Failures of the later writes set no
                                                // message.
                                                oRespObj.TransRef = "";
                                                oRespObj.Fee = -1;
                                                oRespObj.MSG = "Invalid Receipt Account";
                                                oLogMsg.logMsg("MAKE_WALLET_TRANS: " + oRespObj.MSG, LogItemSeverity.ERROR);
                                            }
                                        }
                                        else
                                        {
                                            // Fee -1 with an empty TransRef marks a rejected
                                            // transfer in the callback payload.
                                            oRespObj.TransRef = "";
                                            oRespObj.Fee = -1;
                                            oRespObj.MSG = "Not enough balance to make transfer";
                                            oLogMsg.logMsg("MAKE_WALLET_TRANS: Not enough balance to make transfer ", LogItemSeverity.ERROR);
                                        }
                                    }
                                    else
                                    {
                                        // The limit validator supplies its own error text, which
                                        // is passed on as MSG.
                                        oRespObj.TransRef = "";
                                        oRespObj.Fee = -1;
                                        oRespObj.MSG = oValidReceipt.ERR_MSG;
                                        oLogMsg.logMsg("MAKE_WALLET_TRANS: " + oRespObj.MSG, LogItemSeverity.ERROR);
                                    }
                                }
                                else
                                {
                                    oRespObj.TransRef = "";
                                    oRespObj.Fee = -1;
                                    oRespObj.MSG = oValidSender.ERR_MSG;
                                    oLogMsg.logMsg("MAKE_WALLET_TRANS: " + oRespObj.MSG, LogItemSeverity.ERROR);
                                }
                            }
                        }
                        else
                        {
                            oRespObj.TransRef = "";
                            oRespObj.Fee = -1;
                            oRespObj.MSG = "Sender profile does not exists ";
                            oLogMsg.logMsg("MAKE_WALLET_TRANS: " + oRespObj.MSG, LogItemSeverity.ERROR);
                        }
                    }
                    else
                    {
                        // The sender is not in the account cache, so the SenderID is echoed in the
                        // message.
                        oRespObj.TransRef = "";
                        oRespObj.Fee = -1;
                        oRespObj.MSG = "Invalid Sender Account #" + oReq.SenderID;
                        oLogMsg.logMsg("MAKE_WALLET_TRANS: " + oRespObj.MSG, LogItemSeverity.ERROR);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and control still reaches the callback below with
                // the partly filled response.
                oLogMsg.logMsg("MAKE_WALLET_TRANS " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            // Call the Callback API
            string response = await MAKE_WALLET_TRANSCallback(oReq, oRespObj);
            return response;
        }

        /// <summary>
        /// Posts the response as JSON to the gateway endpoint, with the request's CallBack value as
        /// the uid query parameter, and turns the outcome into a status string.
        /// </summary>
        private async Task<string> MAKE_WALLET_TRANSCallback(CMT_TRANS_REQ oReq, CMT_TRANS_RESP oRespObj)
        {
            // This text is returned unchanged when the post throws, for example on a network error
            // or an invalid URL; the exception itself is only logged.
            string Callback = "Default value";
            try
            {
                // URL_Fenrivel is joined to the path with no separator added, so it needs to end
                // with a slash for the path to join correctly.
                string url = URL_Fenrivel+"apiGatway/get_wal_trans?uid="+oReq.CallBack;
                // Create an instance of HttpClient
                using (HttpClient httpClient = new HttpClient())
                {
                    
                   
                    //Set payload as JSON
                    string json = JsonConvert.SerializeObject(oRespObj);
                    // Newtonsoft serializes the response's public members, so the receiver sees
                    // TransRef, Fee, Amount, MSG and oTransTime as they were left above.
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
               
                    // Send the POST request and await the response
                    HttpResponseMessage response = await httpClient.PostAsync(url, content);

                    // Check if the request was successful
                    if (response.IsSuccessStatusCode)
                    {                     
                        // Only a 2xx status counts as success, and the reply body is not read.
                        Callback = "Send data Callback successful";
                    }
                    else
                    {
                        // The status code is formatted through its enum name, for example
                        // "NotFound".
                        Callback = string.Format("POST Callback failed. Status code: {0}", response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("PostCallbackAsync: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return Callback;
        }
 

        /// <summary>
        /// Returns one page of an account's ledger over a date range, with each row carrying
        /// balance and pending totals that run on from the opening snapshot. Opening and closing
        /// figures come from tbl_WLT_User_Bal_Snap, and Count covers every row in the range. Rows
        /// before the page are folded into the running totals first, so a later page picks up
        /// exactly where an earlier one stopped.
        /// </summary>
        public CMT_USER_LEDGER_ALL GET_USER_LEDGER_INSTANT(CMT_FILTER_LEDGER oFilter)
        {
            // lstLedger is created before the try, so callers get an empty list rather than null
            // when the filter is null or a query throws.
            CMT_USER_LEDGER_ALL s = new CMT_USER_LEDGER_ALL();
            s.lstLedger = new List<CMT_USER_LEDGER>();
            try
            {
                if (oFilter == null) return s;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                // A value that can't be converted throws here, and the catch then returns the
                // empty result.
                DateTime oDateFrom = Convert.ToDateTime(oFilter.dtFrom);
                // The range covers whole days, from 00:00:01 on the start day to 23:59:59 on the
                // end day. Rows are later taken with CreatedOn greater than the start, so a row
                // stamped exactly 00:00:01 falls outside the range.
                oDateFrom = new DateTime(oDateFrom.Year, oDateFrom.Month, oDateFrom.Day, 0, 0, 1);
                DateTime oDateTo = Convert.ToDateTime(oFilter.dtTo);
                oDateTo = new DateTime(oDateTo.Year, oDateTo.Month, oDateTo.Day, 23, 59, 59);
                double _OpenBal = 0;
                double _OpenPen = 0;
                // Opening figures come from the last snapshot strictly before the start time; with
                // no such snapshot both stay 0.
                string SQL = "Select top 1 Balance, Pending from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] < @dtTime  and [Account] = @Account order by [Timestamp] desc ";
                using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                {
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtTime", oDateFrom);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // Only the Balance column is tested for NULL; Pending is read along
                            // with it.
                            if (!dr.IsDBNull(0))
                            {
                                _OpenBal = Convert.ToDouble(dr.GetValue(0));
                                _OpenPen = Convert.ToDouble(dr.GetValue(1));
                            }
                        }
                    }
                }

                // Uses <=, so a snapshot stamped exactly 23:59:59 counts as the closing one.
                // Without any snapshot the Close fields keep their defaults.
                SQL = "Select top 1 Balance, Pending from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] <= @dtTime  and [Account] = @Account order by [Timestamp] desc ";
                using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                {                    
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtTime", oDateTo);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                s.CloseBalance = Convert.ToDouble(dr.GetValue(0));
                                s.ClosePending = Convert.ToDouble(dr.GetValue(1));
                            }
                        }
                    }
                }
                // The Open fields are copied now, before _OpenBal and _OpenPen turn into running
                // totals in the loops below.
                s.OpenBalance = _OpenBal;
                s.OpenPending = _OpenPen;

                // Count includes rows of every status, while the list keeps only SUCCESS and
                // PENDING rows, so a page can hold fewer rows than its row-number range.
                SQL = "Select count(*) from tbl_UserLedger with (nolock) where [LoginId] = @LoginId and [Account] = @Account and [CreatedOn] > @dtFrom and [CreatedOn] <= @dtTo ";
                using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                {
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtFrom", oDateFrom);
                    cmd.Parameters.Add("@dtTo", oDateTo);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) s.Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                {
                    // Initial is the 1-based number of the page's first row. The Initial-1 rows
                    // before it are replayed into the running totals, in the same CreatedOn,
                    // LedgerId order the page query numbers by, so the first listed row continues
                    // from the right balance. Example: Initial 11 replays rows 1 to 10.
                    if (oFilter.Initial > 0)
                    {
                        // Initial 1 gives TOP 0, which reads nothing, so a first page starts from
                        // the opening snapshot alone.
                        int UpperBoundInit = oFilter.Initial - 1;
                        SQL = "SELECT TOP " + UpperBoundInit.ToString() + " [Status], [Amount], [Debit_Credit] from tbl_UserLedger with (nolock) where " 
                            + " [LoginId] = @LoginId and [Account] = @Account and [CreatedOn] > @dtFrom and ";
                        SQL += " [CreatedOn] <= @dtTo order by [CreatedOn] asc, [LedgerId] asc ";
                        using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                        {
                            cmd.Parameters.Add("@LoginId", oFilter.Profile);
                            cmd.Parameters.Add("@Account", oFilter.Account);
                            cmd.Parameters.Add("@dtFrom", oDateFrom);
                            cmd.Parameters.Add("@dtTo", oDateTo);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    if (!dr.IsDBNull(0))
                                    {
                                        CMT_STATUS _Status = (CMT_STATUS)Convert.ToInt32(dr.GetValue(0));
                                        double _Amount = Convert.ToDouble(dr.GetValue(1));
                                        CMT_DEBIT_CREDIT _DC = (CMT_DEBIT_CREDIT)Convert.ToInt32(dr.GetValue(2)); 
                                        // Rows with other statuses move neither total. SUCCESS
                                        // rows change the balance and PENDING rows the pending
                                        // total. Debit_Credit values other than these two change
                                        // neither.
                                        if(_Status == CMT_STATUS.SUCCESS || _Status == CMT_STATUS.PENDING)
                                        { 
                                            if (_DC == CMT_DEBIT_CREDIT.WALLET_DEBIT)
                                            {
                                                if (_Status == CMT_STATUS.SUCCESS) _OpenBal -= _Amount;
                                                if (_Status == CMT_STATUS.PENDING) _OpenPen -= _Amount; 
                                            }
                                            if (_DC == CMT_DEBIT_CREDIT.REFILL_CREDIT)
                                            {
                                                if (_Status == CMT_STATUS.SUCCESS) _OpenBal += _Amount;
                                                if (_Status == CMT_STATUS.PENDING) _OpenPen += _Amount;
                                            }
                                        }
                                    
                                    }
                                }
                            }
                        }
                    
                    }
                }
                // ROW_NUMBER numbers every row in the range regardless of status. The page is rows
                // Initial through MaxCount inclusive, so MaxCount is the last row number, not a
                // page size. Example: Initial 11 and MaxCount 20 return at most 10 rows; Initial 0
                // returns rows 1 to MaxCount with no replay.
                SQL = " SELECT * FROM (SELECT ROW_NUMBER() OVER(ORDER BY [CreatedOn] asc, [LedgerId] asc) RowNr, [LedgerId], [Status], [Amount], [Fee], [Debit_Credit], [Reference], Remarks_Trans, [CreatedOn], [LoginId], Remarks_Client ";
                SQL += " from tbl_UserLedger with (nolock)  where [LoginId] = @LoginId and [Account] = @Account and [CreatedOn] > @dtFrom and [CreatedOn] <= @dtTo ";
                SQL = SQL + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();
                using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                {
                    cmd.Parameters.Add("@LoginId", oFilter.Profile);
                    cmd.Parameters.Add("@Account", oFilter.Account);
                    cmd.Parameters.Add("@dtFrom", oDateFrom);
                    cmd.Parameters.Add("@dtTo", oDateTo);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                CMT_USER_LEDGER oLedger = new CMT_USER_LEDGER();
                                oLedger.LedgerId = Convert.ToInt32(dr.GetValue(1));
                                oLedger.Status = (CMT_STATUS)Convert.ToInt32(dr.GetValue(2));
                                // Filtered rows are left out of both the list and the running
                                // totals, matching the replay step above.
                                if (oLedger.Status == CMT_STATUS.SUCCESS || oLedger.Status == CMT_STATUS.PENDING)
                                {
                                    oLedger.Amount = Convert.ToDouble(dr.GetValue(3));
                                    oLedger.Fee = Convert.ToDouble(dr.GetValue(4));
                                    oLedger.Trans_type = (CMT_DEBIT_CREDIT)Convert.ToInt32(dr.GetValue(5));
                                    oLedger.Reference = Convert.ToString(dr.GetValue(6));
                                    oLedger.Remarks_Trans = Convert.ToString(dr.GetValue(7));
                                    oLedger.Remarks_Client = Convert.ToString(dr.GetValue(10));
                                    DateTime dt = Convert.ToDateTime(dr.GetValue(8));
                                    // CreatedOn is returned as text in yyyy-MM-dd HH:mm:ss form,
                                    // using a 24-hour clock.
                                    oLedger.CreatedOn = dt.ToString("yyyy-MM-dd HH:mm:ss");
                                    int LoginId = Convert.ToInt32(dr.GetValue(9));
                                    // Name and Email come from the in-memory ht_Wallet_Users
                                    // table, keyed by the row's LoginId; a user missing from it
                                    // leaves both unset.
                                    if (ht_Wallet_Users.Contains(LoginId))
                                    {
                                        CMT_USER_INFO oUserInfo = (CMT_USER_INFO)ht_Wallet_Users[LoginId];
                                        oLedger.Name = oUserInfo.First;
                                        oLedger.Email = oUserInfo.oContact.Email;
                                    }
                                    if (oLedger.Trans_type == CMT_DEBIT_CREDIT.WALLET_DEBIT)
                                    {
                                        if (oLedger.Status == CMT_STATUS.SUCCESS) _OpenBal -= oLedger.Amount;
                                        if (oLedger.Status == CMT_STATUS.PENDING) _OpenPen -= oLedger.Amount;
                                    }
                                    if (oLedger.Trans_type == CMT_DEBIT_CREDIT.REFILL_CREDIT)
                                    {
                                        if (oLedger.Status == CMT_STATUS.SUCCESS) _OpenBal += oLedger.Amount;
                                        if (oLedger.Status == CMT_STATUS.PENDING) _OpenPen += oLedger.Amount;
                                    }
                                    // Each row shows the totals after its own amount is applied.
                                    // Example: opening 100/0, then a SUCCESS debit of 30 and a
                                    // PENDING credit of 50, show 70/0 and then 70/50.
                                    oLedger.Balance = _OpenBal;
                                    oLedger.Pending = _OpenPen;
                                    s.lstLedger.Add(oLedger);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and whatever was gathered so far, possibly a partial page, is
                // still returned.
                oLogMsg.logMsg("GET_USER_LEDGER_INSTANT " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return s;
        }



        /// <summary>
        /// Reads opening and closing balances for one account: Field1 is the account, Field2 the
        /// start date and Field3 the end date. Only Balance is read, and any failure leaves the
        /// fields at their defaults.
        /// </summary>
        public CMT_WLT_ACCOUNT_SNAP GET_WLT_ACCOUNT_SNAP_v2(CMT_WLT_PARAM oParam)
        {
            CMT_WLT_ACCOUNT_SNAP s = new CMT_WLT_ACCOUNT_SNAP();
            try
            {
                if (oParam == null) return s;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                string sAccount = oParam.Field1;
                DateTime oDateFrom = Convert.ToDateTime(oParam.Field2);
                // The start is truncated to midnight, while the end date from Field3 is used with
                // its time as given.
                oDateFrom = new DateTime(oDateFrom.Year, oDateFrom.Month, oDateFrom.Day, 0, 0, 0);
                DateTime oDateTo = Convert.ToDateTime(oParam.Field3);
                // The opening balance is the latest snapshot strictly before midnight of the start
                // day; with none, Bal_Open keeps its default.
                string SQL = "select top 1 Balance, Pending from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] < @dtTime  and [Account] = @Account ";
                SQL += " order by [Timestamp] desc ";
                using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                {
                    cmd.Parameters.Add("@dtTime", oDateFrom);
                    cmd.Parameters.Add("@Account", sAccount);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) s.Bal_Open = Convert.ToDouble(dr.GetValue(0));
                        }
                    }
                }

                // The close is the first snapshot from the end date on, as in GET_WLT_ACCOUNT_SNAP, and
                // the current balance while the end date has no snapshot yet.
                SQL = " select isnull((select top 1 oSnap.Balance from tbl_WLT_User_Bal_Snap oSnap with (nolock) where oSnap.[Timestamp] >= @dtTime and oSnap.[Account] = @Account order by oSnap.[Timestamp] asc), Balance) from tbl_User_Account_Lmt with (nolock) where Account = @Account ";
                using (SqlCommand cmd = new SqlCommand(SQL, oConnection))
                {
                    cmd.Parameters.Add("@dtTime", oDateTo);
                    cmd.Parameters.Add("@Account", sAccount);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) s.Bal_Close = Convert.ToDouble(dr.GetValue(0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under the GET_WLT_ACCOUNT_SNAP name, and the partly filled result is
                // still returned.
                oLogMsg.logMsg("GET_WLT_ACCOUNT_SNAP " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return s;
        }
    }
}
