/*
 * Validates and books instant wallet transactions against account data held in in-memory tables.
 * MAKE_WALLET_TRANS_INSTANT is the entry point and picks one of three paths by request type. Each
 * path checks the amount against the account's send or receive limits with VALIDATE_TRANS_LIMIT,
 * commits the new limit totals, writes ledger rows, queues a statistics request and records a
 * transaction entry, and each step runs only when the one before succeeded. The internal path
 * moves money between two accounts: it converts with CALC_CREATE_RATE when their currencies
 * differ, checks the sender's cached balance, and links the debit and credit ledger rows.
 * ht_User_Account_Info, ht_User_Account_Rsk, quStat_Trans and oSettings are state shared with the
 * rest of the class.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using STRUCT_MASTER;
using StructNxLib;
using LoggerNxLib;
using GenerateRefLib;
using RemarkLib;
using MailerNxLib;
using CurrencyAPIRate;
using System.Runtime.Remoting.Messaging;

namespace WalletAPI
{
    public partial class WalletAPI
    {

        /// <summary>
        /// Checks an amount against one account's per-transaction, daily and overall limits, for
        /// sending (Send_Recv 1) or receiving (Send_Recv 2). When all three pass, it returns the
        /// daily and overall totals the account would reach. It only reads the current totals; the
        /// caller must pass Daily and Overall to UPDATE_RL_TRANS_LIMIT to commit them. Any failure,
        /// including an exception, returns Valid false.
        /// </summary>
        private CMT_TRANS_LIMIT_VALIDATE VALIDATE_TRANS_LIMIT(string Account, double Amount, int Send_Recv)
        {
            CMT_TRANS_LIMIT_VALIDATE Ret = new CMT_TRANS_LIMIT_VALIDATE();
            // Starts invalid, so every path that does not reach the full success branch reports a
            // rejection.
            Ret.Valid = false;

            try
            {
                // The negated test rejects zero, negative amounts and NaN before any table lookup.
                if (!(Amount > 0))
                {
                    Ret.ERR_MSG = "Invalid Transaction Amount: " + Amount.ToString();
                    oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);
                    return Ret;
                }


                // An account with no risk entry falls through with Valid false and no error text
                // set by this method.
                if (ht_User_Account_Rsk.Contains(Account))
                {
                    CMT_USER_RISK_LMT Acct = (CMT_USER_RISK_LMT)ht_User_Account_Rsk[Account];

                    string TransType = "";

                    // Sender side. If the send limits are not enabled, no check runs and the
                    // result stays invalid with no message.
                    if (Send_Recv == 1)
                    {
                        TransType = "Sender ";

                        if (Acct.oSend.Lmt_Stat.Status == ENABLE_DISABLE.ENABLE)
                        {
                            // Limits are tested in a fixed order: per-transaction first, then
                            // daily, then overall. The first check that fails sets the error
                            // message and stops the others.
                            if (Amount <= Acct.oSend.Lmt_Stat.Lmt_PerTrans)
                            {
                                // Projected daily total. Example: Curr_Daily 1500, Amount 600 and
                                // Lmt_Daily 2000 give 2100, which exceeds the limit and produces
                                // the daily error even though a per-transaction limit of 1000 was
                                // met.
                                double D_Temp = Amount + Acct.oSend.Curr_Daily;

                                if (D_Temp <= Acct.oSend.Lmt_Stat.Lmt_Daily)
                                {
                                    double O_Temp = Amount + Acct.oSend.Curr_Overall;

                                    if (O_Temp <= Acct.oSend.Lmt_Stat.Lmt_Overall)
                                    {
                                        // On success the projected totals are returned; Curr_Daily
                                        // and Curr_Overall are left as they were.
                                        Ret.Valid = true;
                                        Ret.Daily = D_Temp;
                                        Ret.Overall = O_Temp;
                                        // Stores the entry back into the risk table, keyed by the
                                        // AccountID it carries.
                                        ht_User_Account_Rsk[Acct.AccountID] = Acct;
                                    }
                                    else
                                    {
                                        Ret.ERR_MSG = TransType + "Overall Limit Reached: [Curr Value: " + Acct.oSend.Curr_Overall.ToString() + ", Max Limit: " + Acct.oSend.Lmt_Stat.Lmt_Overall.ToString();
                                        oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);
                                    }
                                }
                                else
                                {
                                    Ret.ERR_MSG = TransType + "Daily Limit Reached: [Curr Value: " + Acct.oSend.Curr_Daily.ToString() + ", Max Limit: " + Acct.oSend.Lmt_Stat.Lmt_Daily.ToString();
                                    oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);

                                }
                            }
                            else
                            {
                                Ret.ERR_MSG = TransType + "Transaction Limit Reached: [Curr Value: " + Amount.ToString() + ", Exp Limit: " + Acct.oSend.Lmt_Stat.Lmt_PerTrans.ToString();
                                oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);
                            }
                        }

                    }

                    // Receiving side, with the same three checks in the same order on oRecv. A
                    // Send_Recv value other than 1 or 2 matches neither block and returns invalid.
                    if (Send_Recv == 2)
                    {
                        TransType = "Receipt ";

                        if (Acct.oRecv.Lmt_Stat.Status == ENABLE_DISABLE.ENABLE)
                        {
                            if (Amount <= Acct.oRecv.Lmt_Stat.Lmt_PerTrans)
                            {
                                double D_Temp = Amount + Acct.oRecv.Curr_Daily;

                                if (D_Temp <= Acct.oRecv.Lmt_Stat.Lmt_Daily)
                                {
                                    double O_Temp = Amount + Acct.oRecv.Curr_Overall;

                                    if (O_Temp <= Acct.oRecv.Lmt_Stat.Lmt_Overall)
                                    {
                                        Ret.Valid = true;
                                        Ret.Daily = D_Temp;
                                        Ret.Overall = O_Temp;
                                        ht_User_Account_Rsk[Acct.AccountID] = Acct;
                                    }
                                    else
                                    {
                                        Ret.ERR_MSG = TransType + "Overall Limit Reached: [Curr Value: " + Acct.oRecv.Curr_Overall.ToString() + ", Max Limit: " + Acct.oRecv.Lmt_Stat.Lmt_Overall.ToString();
                                        oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);
                                    }
                                }
                                else
                                {
                                    Ret.ERR_MSG = TransType + "Daily Limit Reached: [Curr Value: " + Acct.oRecv.Curr_Daily.ToString() + ", Max Limit: " + Acct.oRecv.Lmt_Stat.Lmt_Daily.ToString();
                                    oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);

                                }
                            }
                            else
                            {
                                Ret.ERR_MSG = TransType + "Transaction Limit Reached: [Curr Value: " + Amount.ToString() + ", Exp Limit: " + Acct.oRecv.Lmt_Stat.Lmt_PerTrans.ToString();
                                oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + Ret.ERR_MSG, LogItemSeverity.Error);
                            }
                        }

                    }


                }

            }
            catch (Exception e1)
            {
                // The exception is logged and the result is returned as it stood, normally still
                // invalid.
                oLogMsg.logMsg("VALIDATE_TRANS_LIMIT: " + e1.Message.ToString(), LogItemSeverity.Error);
            }

            return Ret;
        }

        /// <summary>
        /// Returns the factor that turns an amount in Base into Sub, using only prices quoted as
        /// USD followed by another code. A direct pair is used when either side is USD; otherwise
        /// the rate is crossed through USD.
        /// </summary>
        private double CALC_CREATE_RATE(string Base,string Sub)
        {
            double Rate = 0;

            try
            {

                // With USD as base, the quoted USD+Sub price is already the number of Sub units
                // per USD.
                if (Base == "USD")
                {
                    string Pair = Base + Sub;
                    Rate = oCurrencyWLT.GET_SYMBOL_PRICE(Pair);
                }
                else
                {
                    // With USD as target, the quote for the base is inverted. Example: USDEUR at
                    // 0.9 gives an EUR to USD rate of 1 / 0.9, about 1.111.
                    if (Sub == "USD")
                    {
                        string Pair = Sub + Base;
                        Rate = oCurrencyWLT.GET_SYMBOL_PRICE(Pair);
                        Rate = 1.0 / Rate;
                    }
                    else
                    {
                        // Cross rate through USD. Example: USDEUR at 0.9 and USDGBP at 0.8 give (1
                        // / 0.9) * 0.8, about 0.889 GBP per EUR.
                        string Pair = "USD" + Base;
                        string Pair1 = "USD" + Sub;
                        double Base_USD = 1.0 /oCurrencyWLT.GET_SYMBOL_PRICE(Pair);
                        double USD_Sub = oCurrencyWLT.GET_SYMBOL_PRICE(Pair1);

                        Rate = Base_USD * USD_Sub;
                    }
                }
                

            }
            catch (Exception e1) { oLogMsg.logMsg("CALC_CREATE_RATE: " + e1.Message.ToString(), LogItemSeverity.Error); }

            // When a price lookup throws, Rate is still 0 here, because every assignment to it
            // comes after the lookups. A caller that multiplies by it then gets zero.
            return Rate;
        }


        /// <summary>
        /// Books one instant transaction described by oReq and returns its reference, amount, fee,
        /// ledger ID and time. The debit and credit types post a single row to the sender's
        /// account. The internal type debits the sender and credits a receiver found by ReceiptID.
        /// On success TransRef holds the generated reference. Rejections on the internal path set
        /// Fee to -1 and a message, while other failures return the reset defaults.
        /// </summary>
        public CMT_TRANS_RESP MAKE_WALLET_TRANS_INSTANT(CMT_TRANS_REQ oReq)
        {
            CMT_TRANS_RESP Ret = new CMT_TRANS_RESP();

            try
            {
                // A null request returns the response type's own defaults, because the reset below
                // is skipped.
                if (oReq == null) return Ret;

                // Reopens the shared connection before any helper that may use it.
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Known empty values that stay in place whenever a later step fails on the debit
                // or credit path.
                Ret.Amount = 0;
                Ret.MSG = "";
                Ret.TransRef = "";
                Ret.LedgerID = 0;
                Ret.oTransTime = new TIMESTAMP_INFO();
                Ret.Fee = 0;

                // Debit path: one row on the sender's account, net of any fee.
                if (oReq.Type == CMT_TRANS_TYPE.TRANS_INSTANT_DEBIT)
                {
                    double OutFee = 0,ToWLFee = 0 ;
                    // An unknown sender leaves the reset response in place, with no message.
                    if (ht_User_Account_Info.Contains(oReq.SenderID))
                    {
                        CMT_USER_ACCOUNT_INFO Profile = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oReq.SenderID];

                        // Checked against the sender's send limits (code 1).
                        CMT_TRANS_LIMIT_VALIDATE D_Ret = VALIDATE_TRANS_LIMIT(oReq.SenderID, oReq.Amount, 1);

                        if (D_Ret.Valid)
                        {
                            // The new totals are committed here, before the ledger row is written,
                            // so they stay counted even if a later step fails.
                            UPDATE_RL_TRANS_LIMIT(oReq.SenderID, D_Ret.Overall, D_Ret.Daily);

                            // Gets the fee rates and process type for this sender, receiver and
                            // type. DIRECT_EX makes the row confirmed at once instead of awaited.
                            CMT_USER_VALIDATE_FEE_PROCESS FeeDef = GET_USER_PROCESS_TYPE(oReq.SenderID, oReq.ReceiptID, CMT_TRANS_TYPE.TRANS_INSTANT_DEBIT);
                            CMT_USER_TRANS D_Trans = new CMT_USER_TRANS();

                            D_Trans.Account = oReq.SenderID;
                            D_Trans.Amount = oReq.Amount;
                            D_Trans.Status = CMT_STATUS.TRANS_STATUS_AWAITED;
                            if (FeeDef.Type == CMT_TRANS_PROCESS_TYPE.DIRECT_EX) D_Trans.Status = CMT_STATUS.TRANS_STATUS_CONFIRMED;
                            D_Trans.Reference = GET_TRANS_REFERENCE();

                            bool Deduct = false;

                            // The fee is taken when the global setting asks for it or, failing
                            // that, when the request picks fee source 1.
                            if (oSettings.oURL_Config.WL_Source_Sender_Receipt == 1) Deduct = true;
                            else if (oReq.Fee_Source_Dest == 1) Deduct = true;

                            if (Deduct)
                            {
                                double T_Val = 0;
                                // Fee_Type 0 is a percentage and 1 is a flat amount; any other
                                // value gives no fee. Example: Amount 200 with Fee_Send 1.5 gives
                                // a fee of 3 and a net of 197 under type 0, and a fee of 1.5 and a
                                // net of 198.5 under type 1.
                                if (oReq.Fee_Type == 0) T_Val = D_Trans.Amount * FeeDef.Fee_Send / 100.0;
                                if (oReq.Fee_Type == 1) T_Val = FeeDef.Fee_Send;

                                // The fee is rounded to two decimals before it is subtracted. The
                                // row then stores the net amount and the fee separately.
                                D_Trans.Fee = Math.Round(T_Val, 2);
                            
                                D_Trans.Amount = D_Trans.Amount - D_Trans.Fee;
                                OutFee = D_Trans.Fee;
                                oLogMsg.logMsg("MAKE_WALLET_TRANS_INSTANT: fee recieve " + D_Trans.Amount.ToString() + "," + FeeDef.Fee_Send.ToString()+ "," + D_Trans.Fee.ToString(), LogItemSeverity.Error);

                            }
                            else oLogMsg.logMsg("MAKE_WALLET_TRANS_INSTANT: No fee configured ", LogItemSeverity.Error);
                            ToWLFee = D_Trans.Amount;

                            D_Trans.LoginId = Profile.Profile;
                            D_Trans.Remarks_Admin = "";
                            D_Trans.Remarks_Trans = "";
                            D_Trans.Remarks_Client = oReq.Remarks;

                            // This row is flagged as web-sourced with CREDIT as its Trans_Source,
                            // although its type is the debit type.
                            D_Trans.Source = CMT_SOURCE.TRANS_SOURCE_WEB;
                            D_Trans.Trans_Source = CMT_DEBIT_CREDIT.CREDIT;
                            D_Trans.Trans_type = CMT_TRANS_TYPE.TRANS_INSTANT_DEBIT;

                            // A positive Result is the new ledger row's ID; zero or less stops the
                            // path here and leaves the reset response.
                            Ret_BIGINT_W D_Ledger = ADD_USER_LEDGER(D_Trans);

                            if (D_Ledger.Result > 0)
                            {

                                // The statistics request carries the net amount and the ledger
                                // timestamp, and is queued rather than processed in this method.
                                CMT_STAT_TRANS_REQ STAT_REQ = new CMT_STAT_TRANS_REQ();
                                STAT_REQ.Account = D_Trans.Account;
                                STAT_REQ.Amt = D_Trans.Amount;
                                STAT_REQ.oTransType = CMT_TRANS_TYPE.TRANS_INSTANT_DEBIT;
                                STAT_REQ.dtTime = D_Ledger.Timestamp;

                                quStat_Trans.Enqueue(STAT_REQ);


                                CMT_PARAM_USER_TRANS D_Param = new CMT_PARAM_USER_TRANS();
                                D_Param.Accouunt = oReq.SenderID;
                                D_Param.Amount = D_Trans.Amount;
                                D_Param.Status = D_Trans.Status;
                                D_Param.Profile = Profile.Profile;
                                D_Param.Trans_Type = CMT_DEBIT_CREDIT.CREDIT;
                                D_Param.Fee = D_Trans.Fee;

                                // The transaction entry gets the same net amount, status and fee
                                // as the ledger row.
                                Ret_BOOL BF_1 = MAKE_TRANS_ENTRY(D_Param);


                                // The response gets the reference, fee, net amount, ledger time
                                // and ID only when the entry was recorded.
                                if (BF_1.Result)
                                {

                                    Ret.TransRef = D_Trans.Reference;
                                    Ret.Fee = OutFee;

                                    Ret.Amount = D_Trans.Amount;
                                    Ret.oTransTime = new TIMESTAMP_INFO();
                                    Ret.oTransTime.Tm_Str = D_Ledger.Timestamp;
                                    Ret.LedgerID = D_Ledger.Result;
                                }

                            }

                        }

                    }

                }


                // Credit path. It follows the same steps as the debit path with three differences:
                // the fee depends only on the global setting, and the rows are marked as
                // API-sourced and DEBIT.
                if (oReq.Type == CMT_TRANS_TYPE.TRANS_INSTANT_CREDIT)
                {
                    double OutFee = 0,ToWLFee = 0;
                    if (ht_User_Account_Info.Contains(oReq.SenderID))
                    {
                        CMT_USER_ACCOUNT_INFO Profile = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oReq.SenderID];

                        // The limits checked are again the sender's send limits (code 1).
                        CMT_TRANS_LIMIT_VALIDATE D_Ret = VALIDATE_TRANS_LIMIT(oReq.SenderID, oReq.Amount, 1);

                        if (D_Ret.Valid)
                        {
                            UPDATE_RL_TRANS_LIMIT(oReq.SenderID, D_Ret.Overall, D_Ret.Daily);

                            CMT_USER_VALIDATE_FEE_PROCESS FeeDef = GET_USER_PROCESS_TYPE(oReq.SenderID,oReq.ReceiptID, CMT_TRANS_TYPE.TRANS_INSTANT_CREDIT);
                            CMT_USER_TRANS D_Trans = new CMT_USER_TRANS();

                            D_Trans.Account = oReq.SenderID;
                            D_Trans.Amount = oReq.Amount;
                            D_Trans.Status = CMT_STATUS.TRANS_STATUS_AWAITED;
                            if (FeeDef.Type == CMT_TRANS_PROCESS_TYPE.DIRECT_EX) D_Trans.Status = CMT_STATUS.TRANS_STATUS_CONFIRMED;
                            D_Trans.Reference = GET_TRANS_REFERENCE();

                            // Unlike the debit path, the request's Fee_Source_Dest has no effect
                            // here.
                            if (oSettings.oURL_Config.WL_Source_Sender_Receipt == 1)
                            {
                                double T_Val = 0;
                                if (oReq.Fee_Type == 0) T_Val = D_Trans.Amount * FeeDef.Fee_Send / 100.0;
                                if (oReq.Fee_Type == 1) T_Val = FeeDef.Fee_Send;

                                 
                                D_Trans.Fee = Math.Round(T_Val, 2);
                                D_Trans.Amount = D_Trans.Amount - D_Trans.Fee;
                                OutFee = D_Trans.Fee;

                            }
                            ToWLFee = D_Trans.Amount;

                            D_Trans.LoginId = Profile.Profile;
                            D_Trans.Remarks_Admin = "";
                            D_Trans.Remarks_Trans = "";
                            D_Trans.Remarks_Client = oReq.Remarks;

                            D_Trans.Source = CMT_SOURCE.TRANS_SOURCE_API;
                            D_Trans.Trans_Source = CMT_DEBIT_CREDIT.DEBIT;
                            D_Trans.Trans_type = CMT_TRANS_TYPE.TRANS_INSTANT_CREDIT;

                            Ret_BIGINT_W D_Ledger = ADD_USER_LEDGER(D_Trans);

                            // Without a positive ledger ID the path stops, and the response keeps
                            // its reset values.
                            if (D_Ledger.Result > 0)
                            {

                                CMT_STAT_TRANS_REQ STAT_REQ = new CMT_STAT_TRANS_REQ();
                                STAT_REQ.Account = D_Trans.Account;
                                STAT_REQ.Amt = D_Trans.Amount;
                                STAT_REQ.oTransType = CMT_TRANS_TYPE.TRANS_INSTANT_CREDIT;
                                STAT_REQ.dtTime = D_Ledger.Timestamp;

                                quStat_Trans.Enqueue(STAT_REQ);


                                CMT_PARAM_USER_TRANS D_Param = new CMT_PARAM_USER_TRANS();
                                D_Param.Accouunt = oReq.SenderID;
                                D_Param.Amount = D_Trans.Amount;
                                D_Param.Status = D_Trans.Status;
                                D_Param.Profile = Profile.Profile;
                                D_Param.Trans_Type = CMT_DEBIT_CREDIT.DEBIT ;
                                D_Param.Fee = D_Trans.Fee;
                                Ret_BOOL BF_1 = MAKE_TRANS_ENTRY(D_Param);


                                // The response is filled only after the transaction entry
                                // succeeded.
                                if (BF_1.Result)
                                {

                                    Ret.TransRef = D_Trans.Reference;
                                    Ret.Fee = OutFee;

                                    Ret.Amount = D_Trans.Amount;
                                    Ret.oTransTime = new TIMESTAMP_INFO();
                                    Ret.oTransTime.Tm_Str = D_Ledger.Timestamp;
                                    Ret.LedgerID = D_Ledger.Result;
                                }

                            }

                        }

                    }
                }

                // Internal transfer path: debit the sender, credit the receiver in the receiver's
                // own currency, then link the two ledger rows. Every rejection before the debit
                // row sets Fee to -1 and MSG.
                if (oReq.Type == CMT_TRANS_TYPE.TRANS_INSTANT_INTERNAL)
                {
                    // Logs the configured fee source. This path decides the fee from the request's
                    // Fee_Source_Dest alone.
                    oLogMsg.logMsg("MAKE_WALLET_TRANS : Fee source: " + oSettings.oURL_Config.WL_Source_Sender_Receipt.ToString(), LogItemSeverity.Info);
                    
                    double OutFee = 0, ToWLFee = 0;
                    
                    if (ht_User_Account_Info.Contains(oReq.SenderID))
                    {
                        CMT_USER_ACCOUNT_INFO Profile = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oReq.SenderID];
                        
                        // A zero or negative profile number is treated as a missing sender
                        // profile.
                        if (Profile.Profile > 0)
                        {
                            // The receiver is looked up by the request's ReceiptID, with the
                            // sender's currency passed in; an empty Account means no match.
                            CMT_RECEIPT_ACCOUNT Recv_Acct = GET_ACCOUNT_BY_EMAIL_ID(oReq.ReceiptID, Profile.Currency);

                            if (Recv_Acct.Account.Length > 0)
                            {
                                // The sender's limits are checked with the amount in the sender's
                                // currency.
                                CMT_TRANS_LIMIT_VALIDATE D_Ret_Send = VALIDATE_TRANS_LIMIT(oReq.SenderID, oReq.Amount, 1);

                                if (D_Ret_Send.Valid)
                                {
                                    // Stays 1 for same-currency transfers, so the multiplications
                                    // below leave the amounts unchanged.
                                    double conv_rate = 1;
                                    if (Profile.Currency != Recv_Acct.Currency)
                                    {
                                        oLogMsg.logMsg("WALLET_TRANS: Cross currency tranasaction ", LogItemSeverity.Info);
                                        conv_rate = CALC_CREATE_RATE(Profile.Currency, Recv_Acct.Currency);
                                        oLogMsg.logMsg("WALLET_TRANS (ExchRate: " + conv_rate.ToString()+", Base "+oReq.Amount.ToString(), LogItemSeverity.Info);

                                    }
                                    else
                                    {
                                        oLogMsg.logMsg("WALLET_TRANS: Same currency tranasaction ", LogItemSeverity.Info);
                                    }

                                    // The receiver's limits are checked with the converted amount.
                                    // Example: 100 sent from EUR to GBP at 0.889 is checked as
                                    // 88.9 against the receiver's receive limits.
                                    CMT_TRANS_LIMIT_VALIDATE D_Ret_Recv = VALIDATE_TRANS_LIMIT(Recv_Acct.Account, oReq.Amount * conv_rate, 2);

                                    if (D_Ret_Recv.Valid)
                                    {
                                        CMT_USER_TRANS D_User_Debit_Trans = new CMT_USER_TRANS();

                                        D_User_Debit_Trans.Account = oReq.SenderID;
                                        D_User_Debit_Trans.Amount = oReq.Amount;

                                        // The total the sender must cover: the amount, plus the
                                        // sender fee when the sender pays it.
                                        double V_Check_Balance = D_User_Debit_Trans.Amount;
                                        // The receiver account is passed first and the sender
                                        // second here, the reverse of the order on the debit and
                                        // credit paths.
                                        CMT_USER_VALIDATE_FEE_PROCESS Fee_Def = GET_USER_PROCESS_TYPE(Recv_Acct.Account, oReq.SenderID, CMT_TRANS_TYPE.TRANS_INSTANT_INTERNAL);

                                        // Fee_Source_Dest 1 puts the fee on the sender, 2 puts it
                                        // on the receiver below, and any other value charges no
                                        // fee. The debit row keeps the full amount, with the fee
                                        // stored beside it.
                                        if (oReq.Fee_Source_Dest == 1 )
                                        {

                                            double T_Val = 0;
                                            if (oReq.Fee_Type == 0) T_Val = D_User_Debit_Trans.Amount * Fee_Def.Fee_Send / 100.0;
                                            if (oReq.Fee_Type == 1) T_Val = Fee_Def.Fee_Send;
                                            D_User_Debit_Trans.Fee = Math.Round(T_Val, 2);
                                            OutFee = D_User_Debit_Trans.Fee;
                                            // Example: Amount 100 with Fee_Send 2 and Fee_Type 0
                                            // gives a fee of 2, so the cached balance must be at
                                            // least 102.
                                            V_Check_Balance += OutFee;


                                        }

                                        // Compared with the balance held in the cached profile;
                                        // the balance is not re-read here.
                                        if (V_Check_Balance <= Profile.Balance)
                                        {

                                            // The limit totals for both sides are committed only
                                            // after every check has passed, and before any ledger
                                            // row exists.
                                            UPDATE_RL_TRANS_LIMIT(oReq.SenderID, D_Ret_Send.Overall, D_Ret_Send.Daily);
                                            // The receiver's totals are passed with an extra
                                            // argument of 2, the same code used to validate its
                                            // receive limits.
                                            UPDATE_RL_TRANS_LIMIT(Recv_Acct.Account, D_Ret_Recv.Overall, D_Ret_Recv.Daily, 2);

                                            D_User_Debit_Trans.Status = CMT_STATUS.TRANS_STATUS_AWAITED;
                                            // The debit row and the credit row both take their
                                            // status from this one fee definition.
                                            if (Fee_Def.Type == CMT_TRANS_PROCESS_TYPE.DIRECT_EX) D_User_Debit_Trans.Status = CMT_STATUS.TRANS_STATUS_CONFIRMED;

                                            D_User_Debit_Trans.Reference = GET_TRANS_REFERENCE();
                                            ToWLFee = D_User_Debit_Trans.Amount;

                                            D_User_Debit_Trans.LoginId = Profile.Profile;
                                            D_User_Debit_Trans.Remarks_Admin = "";
                                            D_User_Debit_Trans.Remarks_Trans = "";
                                            D_User_Debit_Trans.Remarks_Client = oReq.Remarks;

                                            D_User_Debit_Trans.Source = CMT_SOURCE.TRANS_SOURCE_API;
                                            D_User_Debit_Trans.Trans_Source = CMT_DEBIT_CREDIT.DEBIT;
                                            D_User_Debit_Trans.Trans_type = CMT_TRANS_TYPE.TRANS_INSTANT_INTERNAL;

                                            // The debit row is written first. The credit row is
                                            // written only if both the debit row and its
                                            // transaction entry succeed.
                                            Ret_BIGINT_W D_Debit_Ledger = ADD_USER_LEDGER(D_User_Debit_Trans);

                                            if (D_Debit_Ledger.Result > 0)
                                            {

                                                CMT_STAT_TRANS_REQ STAT_REQ_1 = new CMT_STAT_TRANS_REQ();
                                                STAT_REQ_1.Account = D_User_Debit_Trans.Account;
                                                STAT_REQ_1.Amt = D_User_Debit_Trans.Amount;
                                                STAT_REQ_1.oTransType = CMT_TRANS_TYPE.TRANS_INSTANT_INTERNAL;
                                                STAT_REQ_1.dtTime = D_Debit_Ledger.Timestamp;

                                                // The sender's statistics carry the full amount, not
                                                // the amount plus fee.
                                                quStat_Trans.Enqueue(STAT_REQ_1);


                                                CMT_PARAM_USER_TRANS D_Debit_Param = new CMT_PARAM_USER_TRANS();
                                                D_Debit_Param.Accouunt = oReq.SenderID;
                                                D_Debit_Param.Amount = D_User_Debit_Trans.Amount;
                                                D_Debit_Param.Status = D_User_Debit_Trans.Status;
                                                D_Debit_Param.Profile = Profile.Profile;
                                                D_Debit_Param.Trans_Type = CMT_DEBIT_CREDIT.DEBIT;
                                                D_Debit_Param.Fee = D_User_Debit_Trans.Fee;

                                                Ret_BOOL BF_1 = MAKE_TRANS_ENTRY(D_Debit_Param);

                                                if (BF_1.Result)
                                                {


                                                    // The credit row gets its own reference and the
                                                    // receiver's profile, with the same
                                                    // awaited-or-confirmed rule as the debit row.
                                                    CMT_USER_TRANS D_User_Credit_Trans = new CMT_USER_TRANS();

                                                    D_User_Credit_Trans.Account = Recv_Acct.Account;

                                                    D_User_Credit_Trans.Status = CMT_STATUS.TRANS_STATUS_AWAITED;
                                                    if (Fee_Def.Type == CMT_TRANS_PROCESS_TYPE.DIRECT_EX) D_User_Credit_Trans.Status = CMT_STATUS.TRANS_STATUS_CONFIRMED;

                                                    D_User_Credit_Trans.Reference = GET_TRANS_REFERENCE();

                                                    D_User_Credit_Trans.Fee = 0;
                                                    // A fee paid by the receiver is taken from the
                                                    // request amount at the Fee_Recv rate, still in the
                                                    // sender's currency.
                                                    if (oReq.Fee_Source_Dest == 2)
                                                    {
                                                        double T_Val = 0;
                                                        if (oReq.Fee_Type == 0) T_Val = oReq.Amount * Fee_Def.Fee_Recv / 100.0;
                                                        if (oReq.Fee_Type == 1) T_Val = Fee_Def.Fee_Recv;

                                                        D_User_Credit_Trans.Fee = Math.Round(T_Val, 2);
                                                        // Example: Amount 100 with Fee_Recv 1 and Fee_Type 0
                                                        // gives a fee of 1 and a credit of 99 before
                                                        // conversion.
                                                        D_User_Credit_Trans.Amount = oReq.Amount - D_User_Credit_Trans.Fee;
                                                        // From here OutFee reports the receiver's fee, in
                                                        // the sender's currency.
                                                        OutFee = D_User_Credit_Trans.Fee;
                                                    }
                                                    else D_User_Credit_Trans.Amount = D_User_Debit_Trans.Amount;

                                                    // Conversion happens after the fee step, so the fee
                                                    // was rounded in the sender's currency. Example: 99
                                                    // and 1 at a rate of 0.9 become 89.1 and 0.9. At a
                                                    // rate of 0.889 the converted fee is 0.889, which
                                                    // has three decimals.
                                                    D_User_Credit_Trans.Amount = D_User_Credit_Trans.Amount * conv_rate;
                                                    D_User_Credit_Trans.Fee = D_User_Credit_Trans.Fee * conv_rate;
                                                    ToWLFee = D_User_Credit_Trans.Amount;


                                                    // The credit row carries the receiver's profile, not
                                                    // the sender's.
                                                    D_User_Credit_Trans.LoginId = Recv_Acct.Profile;
                                                    D_User_Credit_Trans.Remarks_Admin = "";
                                                    D_User_Credit_Trans.Remarks_Trans = "";
                                                    D_User_Credit_Trans.Remarks_Client = oReq.Remarks;

                                                    D_User_Credit_Trans.Source = CMT_SOURCE.TRANS_SOURCE_API;
                                                    D_User_Credit_Trans.Trans_Source = CMT_DEBIT_CREDIT.CREDIT;
                                                    // Uses the internal credit type, unlike the debit
                                                    // row, which carries TRANS_INSTANT_INTERNAL.
                                                    D_User_Credit_Trans.Trans_type = CMT_TRANS_TYPE.TRANS_INSTANT_INTERNAL_CREDIT;

                                                    Ret_BIGINT_W D_Credit_Ledger = ADD_USER_LEDGER(D_User_Credit_Trans);

                                                    if (D_Credit_Ledger.Result > 0)
                                                    {

                                                        CMT_STAT_TRANS_REQ STAT_REQ_2 = new CMT_STAT_TRANS_REQ();
                                                        STAT_REQ_2.Account = D_User_Credit_Trans.Account;
                                                        STAT_REQ_2.Amt = D_User_Credit_Trans.Amount;
                                                        STAT_REQ_2.oTransType = CMT_TRANS_TYPE.TRANS_INSTANT_INTERNAL_CREDIT;
                                                        STAT_REQ_2.dtTime = D_Credit_Ledger.Timestamp;

                                                        // The receiver's statistics carry the converted
                                                        // credit amount.
                                                        quStat_Trans.Enqueue(STAT_REQ_2);


                                                        CMT_PARAM_USER_TRANS D_Credit_Param = new CMT_PARAM_USER_TRANS();
                                                        D_Credit_Param.Accouunt = Recv_Acct.Account;
                                                        D_Credit_Param.Amount = D_User_Credit_Trans.Amount;
                                                        D_Credit_Param.Status = D_User_Credit_Trans.Status;
                                                        D_Credit_Param.Profile = Recv_Acct.Profile;
                                                        D_Credit_Param.Trans_Type = CMT_DEBIT_CREDIT.CREDIT;
                                                        D_Credit_Param.Fee = D_User_Credit_Trans.Fee;

                                                        // The receiver's transaction entry gets the
                                                        // converted amount and the converted fee.
                                                        Ret_BOOL BF = MAKE_TRANS_ENTRY(D_Credit_Param);


                                                        if (BF.Result)
                                                        {
                                                            // Both sides are logged at Error severity once the
                                                            // credit entry is recorded.
                                                            oLogMsg.logMsg("MAKE_WALLET_TRANS : [Send - " + Profile.Profile.ToString() + "," + Fee_Def.Fee_Send.ToString() + "," + D_Debit_Param.Amount.ToString() + "," + D_User_Debit_Trans.Fee.ToString() + "]", LogItemSeverity.Error);
                                                            oLogMsg.logMsg("MAKE_WALLET_TRANS : [Recv - " + Recv_Acct.Profile.ToString() + "," + Fee_Def.Fee_Recv.ToString() + "," + D_Credit_Param.Amount.ToString() + "," + D_User_Credit_Trans.Fee.ToString() + "]", LogItemSeverity.Error);

                                                            // The link row ties the debit and credit ledger IDs
                                                            // to both profiles. It starts as awaited whatever
                                                            // status the two rows have.
                                                            CMT_USER_ITC D_ITC = new CMT_USER_ITC();
                                                            D_ITC.ProfileFrom = Profile.Profile;
                                                            D_ITC.ProfileTo = Recv_Acct.Profile;
                                                            D_ITC.LedgerFrom = D_Debit_Ledger.Result;
                                                            D_ITC.LedgerTo = D_Credit_Ledger.Result;
                                                            D_ITC.Status = CMT_STATUS.TRANS_STATUS_AWAITED;
                                                            Ret_BOOL BFA = ADD_USER_ITC_LEDGER(D_ITC);

                                                            // If this or any step after the debit row fails, the
                                                            // response keeps its reset values. The rows, limit
                                                            // totals and queued statistics already written stay
                                                            // as they are.
                                                            if (BFA.Result)
                                                            {

                                                                // The response describes the sender's side: the
                                                                // debit reference, the full amount before any sender
                                                                // fee, and the debit ledger's time and ID. Fee is
                                                                // whichever fee applied.
                                                                Ret.TransRef = D_User_Debit_Trans.Reference;
                                                                Ret.Fee = OutFee;

                                                                Ret.Amount = D_User_Debit_Trans.Amount;
                                                                Ret.oTransTime = new TIMESTAMP_INFO();
                                                                Ret.oTransTime.Tm_Str = D_Debit_Ledger.Timestamp;
                                                                Ret.LedgerID = D_Debit_Ledger.Result;
                                                              

                                                                oLogMsg.logMsg("MAKE_WALLET_TRANS " + BFA.MSG_USER, LogItemSeverity.Info);
                                                            }else oLogMsg.logMsg("MAKE_WALLET_TRANS " + BFA.MSG_USER, LogItemSeverity.Error);
                                                        }


                                                    }


                                                }



                                            }

                                        }
                                        else
                                        {
                                            // At this point no limit total has changed and no row
                                            // has been written.
                                            Ret.TransRef = "";
                                            Ret.Fee = -1;
                                            Ret.MSG = "Not enough balance to make transfer";

                                            oLogMsg.logMsg("MAKE_WALLET_TRANS: Not enough balance to make transfer ", LogItemSeverity.Error);
                                        }
                                    }
                                    else
                                    {
                                        // The receiver's limit message is passed through. The
                                        // sender's projected totals are not committed.
                                        Ret.TransRef = "";
                                        Ret.Fee = -1;
                                        Ret.MSG = D_Ret_Recv.ERR_MSG;
                                        oLogMsg.logMsg("MAKE_WALLET_TRANS: " + Ret.MSG, LogItemSeverity.Error);
                                    }

                                }
                                else
                                {
                                    // The sender's limit message is passed through, and the
                                    // receiver has not yet been checked.
                                    Ret.TransRef = "";
                                    Ret.Fee = -1;
                                    Ret.MSG = D_Ret_Send.ERR_MSG;
                                    oLogMsg.logMsg("MAKE_WALLET_TRANS: " + Ret.MSG, LogItemSeverity.Error);
                                }

                            }
                            else
                            {
                                // Reached when the ReceiptID lookup returns an empty account.
                                Ret.TransRef = "";
                                Ret.Fee = -1;
                                Ret.MSG = "Invalid Receipt Account";

                                oLogMsg.logMsg("MAKE_WALLET_TRANS: " + Ret.MSG, LogItemSeverity.Error);


                            }
                        }
                        else
                        {
                            // Reached when the sender's cached profile number is zero or negative.
                            Ret.TransRef = "";
                            Ret.Fee = -1;
                            Ret.MSG = "Sender profile does not exists ";

                            oLogMsg.logMsg("MAKE_WALLET_TRANS: " + Ret.MSG, LogItemSeverity.Error);
                        }


                    }
                    else
                    {
                        // Reached when the sender ID has no entry in the account table.
                        Ret.TransRef = "";
                        Ret.Fee = -1;
                        Ret.MSG = "Invalid Sender Account #" + oReq.SenderID;

                        oLogMsg.logMsg("MAKE_WALLET_TRANS: " + Ret.MSG, LogItemSeverity.Error);
                    }

                }
            }
            catch (Exception e1) { oLogMsg.logMsg("MAKE_WALLET_TRANS " + e1.Message.ToString(), LogItemSeverity.Error); }

            // Any exception thrown above was logged, and the response is returned as far as it had
            // been filled.
            return Ret;
        }



    }
}
