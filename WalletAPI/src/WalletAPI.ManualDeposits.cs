/*
 * Handles manual deposits against SQL Server through the shared oConnection, reopening it with
 * InitializeDB whenever it is not open. User-facing methods first create a remark through
 * oRemarkObj and insert a row only when that remark ID is positive, so each row carries its remark
 * and a reference from GENERATE_REF. UPDATE_TRANS_MANUAL_TRANS_RECEIPT changes a receipt's status,
 * and on approval it first posts a wallet deposit through MAKE_WALLET_TRANS_INSTANT and saves the
 * resulting ledger ID. The two listing methods page through tbl_WLT_Manual_Dept and fill in extra
 * fields from the in-memory tables ht_Dept_Info and ht_Wallet_Users. ADD_WLT_ADM_DEPT_SOURCE
 * inserts or updates a deposit source and adds new ones to ht_Dept_Info. Every method catches all
 * exceptions, logs them through oLogMsg and returns its result object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        #region MANUAL_REQ_DEPOSIT_FUNCTION_USER

        /// <summary>
        /// This function is used to make manual deposit requests from the users.
        /// </summary>
        /// <param name="oReq">STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADD</param>
        /// <returns type="StructNxLib.Ret_STRING">Returns Reference code string. if return is empty then user got an error </returns>
        public StructNxLib.Ret_STRING MAKE_WLT_MANUAL_DEP_REQ(STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADD oReq)
        {
            // Result starts empty, and callers read an empty Result as failure, so it stays "" on
            // every path except a completed insert.
            StructNxLib.Ret_STRING oRet = new StructNxLib.Ret_STRING();
            oRet.Result = "";
            try
            {
                // A null request returns the empty result before any database or remark call is
                // made.
                if (oReq == null) return oRet;
                //Check DB status
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // User requests always store an exchange rate of 0, and Amount_Orig receives the
                // same value as Amount further down.
                double nExchRate = 0;

                //Generate Transaction Ref
                string sRef = GENERATE_REF();

                //Default values of Remark Info for Initial Messages
                StructNxLib.RMK_INITIAL_MESSAGE_ADD_v2 oRMK = new StructNxLib.RMK_INITIAL_MESSAGE_ADD_v2();
                Int64 nUID = Convert.ToInt64(oReq.oReq.UserID);
                // The remark message is " #" followed by the reference, so the remark thread and
                // the deposit row share the reference that is returned to the user.
                oRMK.Subject = "";
                oRMK.Message = " #" + sRef;
                oRMK.Source = StructNxLib.RMK_SOURCE.CLIENT;
                oRMK.Attachment = oReq.oReq.Receipt;
                oRMK.UserID = oReq.oReq.UserID;
                oRMK.Reference = sRef;
                oRMK.CreatedBy = StructNxLib.RMK_CREATED_BY.USER;

                //Call Remark DLL to get RemarkID
                StructNxLib.Ret_INT rRet = oRemarkObj.ADD_USER_INITIAL_v2(oRMK);

                // The insert runs only when the remark call returns a positive ID. Otherwise no
                // row is written and Result stays "", with MSG_USER not set.
                if (rRet.Result > 0)
                {
                    // Timestamps are stored in UTC. Both listing methods sort and page on this
                    // column.
                    DateTime dtNow = System.DateTime.Now.ToUniversalTime();
                    // nAgent stays 0 and fills LedgerID for the new row, while the Agent column
                    // takes the Agent value from the request.
                    int nAgent = 0;

                    // The column list and the VALUES list are built as two strings whose parameter
                    // names must match the Parameters.Add calls below. Adding a column needs a
                    // change in all three places.
                    string sQuery = "Insert into tbl_WLT_Manual_Dept ([RemarkID], [UserID], [DeptSrcID], [Status], [Amount], [UTR], [Receipt], [Timestamp], [Reference], [Agent], [LedgerID], Amount_Orig , ExchRate)";
                    sQuery += " values(@RemarkID, @UserID, @DeptSrcID, @Status, @Amount, @UTR, @Receipt, @Timestamp, @Reference, @Agent, @LedgerID, @Amount_Orig, @ExchRate)";
                    using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                    {
                        oCmd.Parameters.Add("@RemarkID", SqlDbType.Int).Value = rRet.Result; //Remark
                        oCmd.Parameters.Add("@UserID", SqlDbType.Int).Value = oReq.oReq.UserID;
                        oCmd.Parameters.Add("@DeptSrcID", SqlDbType.Int).Value = oReq.oReq.DeptSrcID;
                        // New requests get status 1. This is also the default status filter in
                        // GET_WLT_CLNT_MANUAL_DEPT_REQ, so they appear under that default.
                        oCmd.Parameters.Add("@Status", SqlDbType.Int).Value = 1;
                        // The submitted amount goes into both Amount and Amount_Orig. For example,
                        // 500 is stored as 500 in both columns, with ExchRate 0.
                        oCmd.Parameters.Add("@Amount", SqlDbType.Float).Value = oReq.oReq.Amount;
                        oCmd.Parameters.Add("@Amount_Orig", SqlDbType.Float).Value = oReq.oReq.Amount;
                        oCmd.Parameters.Add("@UTR", SqlDbType.NVarChar).Value = oReq.oReq.UTR;
                        oCmd.Parameters.Add("@Receipt", SqlDbType.NVarChar).Value = oReq.oReq.Receipt;
                        oCmd.Parameters.Add("@Timestamp", SqlDbType.DateTime).Value = dtNow;
                        oCmd.Parameters.Add("@Reference", SqlDbType.NVarChar).Value = sRef;
                        oCmd.Parameters.Add("@Agent", SqlDbType.Int).Value = oReq.oReq.Agent;
                        oCmd.Parameters.Add("@LedgerID", SqlDbType.Int).Value = nAgent;
                        oCmd.Parameters.Add("@ExchRate", SqlDbType.Float).Value = nExchRate;


                        // If this insert throws, the catch logs the message and Result stays "",
                        // even though the remark has already been created by then.
                        oCmd.ExecuteNonQuery();

                        // Result receives the reference only after ExecuteNonQuery returns, so a
                        // non-empty Result means the row was written.
                        oRet.Result = sRef;
                        oRet.MSG_USER = "Your transaction Ref: " + sRef + " been submitted successfully ";
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller gets the empty Result and
                // whatever MSG_USER the constructor left.
                oLogMsg.logMsg("MAKE_WLT_MANUAL_DEP_REQ " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oRet;
        }
        #endregion

        #region ADD_MANUAL_TRANSF

        /// <summary>
        /// This function is to add new transaction MANUAL_TRANS_RECEIPT.
        /// </summary>
        /// <param name="oTrans">STRUCT_MASTER.WLT_MANUAL_TRANS_ADD</param>
        /// <returns type="StructNxLib.Ret_BOOL">True or False</returns>
        public StructNxLib.Ret_BOOL MAKE_MANUAL_TRANS_RECEIPT(STRUCT_MASTER.WLT_MANUAL_TRANS_ADD oTrans)
        {
            // False until the insert completes, so every early return and every caught exception
            // reports failure.
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {
                // A null request returns false without touching the database or the remark
                // service.
                if (oTrans == null) return oRet;
                //Check DB status
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                //Generate Transaction Ref
                string sRef = GENERATE_REF();

                //Default values of Remark Info for Initial Messages
                StructNxLib.RMK_INITIAL_MESSAGE_ADD_v2 oRMK = new StructNxLib.RMK_INITIAL_MESSAGE_ADD_v2();
                Int64 nUID = Convert.ToInt64(oTrans.oTrans.UserID);
                oRMK.Subject = "";
                oRMK.Message = " #" + sRef;
                oRMK.Source = StructNxLib.RMK_SOURCE.CLIENT;
                oRMK.Attachment = oTrans.oTrans.Receipt;
                // Here UserID is converted to Int32 for the remark, while MAKE_WLT_MANUAL_DEP_REQ
                // assigns it directly.
                oRMK.UserID = Convert.ToInt32(oTrans.oTrans.UserID);
                oRMK.Reference = sRef;
                oRMK.CreatedBy = StructNxLib.RMK_CREATED_BY.USER;
                // The status is forced to NEW on the caller's own object before the insert, so any
                // status the caller sent is replaced and the caller sees NEW afterwards.
                oTrans.oTrans.Status = StructNxLib.STATUS.NEW;

                //Call Remark DLL to get RemarkID
                StructNxLib.Ret_INT rRet = oRemarkObj.ADD_USER_INITIAL_v2(oRMK);

                // As in the user deposit request, a non-positive remark ID skips the insert and
                // leaves Result false.
                if (rRet.Result > 0)
                {
                    DateTime dtNow = System.DateTime.Now.ToUniversalTime();
                    // nAgent 0 fills both Agent and LedgerID. UPDATE_TRANS_MANUAL_TRANS_RECEIPT
                    // later overwrites both when the status changes.
                    int nAgent = 0;

                    // The VALUES list uses the names @type and @dateTime, which differ from the
                    // column names; the Parameters.Add calls below must use the same names.
                    string sQuery = "Insert into tbl_Trans_Manual_Recpt ([RemarkID], [UserID], [BankID], [Source], [Type], [Status], [Amount], [Currency], [UTR], [Receipt], [Timestamp], [Reference], [Agent], [LedgerID])";
                    sQuery += " values(@RemarkID, @UserID,@BankID,@Source,@type,@Status,@Amount,@Currency,@UTR,@Receipt,@dateTime,@Reference,@Agent, @LedgerID)";

                    using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                    {
                        oCmd.Parameters.Add("@RemarkID", SqlDbType.Int).Value = rRet.Result; //Remark
                        oCmd.Parameters.Add("@UserID", SqlDbType.Int).Value = oTrans.oTrans.UserID;
                        oCmd.Parameters.Add("@BankID", SqlDbType.Int).Value = oTrans.oTrans.BankID;
                        oCmd.Parameters.Add("@Source", SqlDbType.Int).Value = oTrans.oTrans.Source;
                        // Every receipt added here is typed as a deposit, whatever the caller
                        // supplies.
                        oCmd.Parameters.Add("@type", SqlDbType.Int).Value = (int)STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT;
                        // This carries the NEW status set on the request object above.
                        oCmd.Parameters.Add("@Status", SqlDbType.Int).Value = oTrans.oTrans.Status;
                        oCmd.Parameters.Add("@Amount", SqlDbType.Float).Value = oTrans.oTrans.Amount;
                        oCmd.Parameters.Add("@Currency", SqlDbType.NVarChar).Value = oTrans.oTrans.Currency;
                        oCmd.Parameters.Add("@UTR", SqlDbType.NVarChar).Value = oTrans.oTrans.UTR;
                        oCmd.Parameters.Add("@Receipt", SqlDbType.NVarChar).Value = oTrans.oTrans.Receipt;
                        oCmd.Parameters.Add("@dateTime", SqlDbType.DateTime).Value = dtNow;
                        oCmd.Parameters.Add("@Reference", SqlDbType.NVarChar).Value = sRef;
                        oCmd.Parameters.Add("@Agent", SqlDbType.Int).Value = nAgent;
                        oCmd.Parameters.Add("@LedgerID", SqlDbType.Int).Value = nAgent;

                        oCmd.ExecuteNonQuery();
                        // True is set only after the insert returns.
                        oRet.Result = true;
                        oRet.MSG_USER = "Trans Receipt Added successfully";
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the method name and the caller receives false.
                oLogMsg.logMsg("MAKE_MANUAL_TRANS_RECEIPT " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }

            // Returns true only when the remark was created and the receipt row was inserted.
            return oRet;
        }
        #endregion

        #region MANUAL_REQ_DEPOSIT_FUNCTION_ADMIN

        /// <summary>
        /// This function is to update the status of a manual transaction receipt
        /// </summary>
        /// <param name="oUpdate">STRUCT_MASTER.WLT_UPD_RECEIPT</param>
        /// <returns type="StructNxLib.Ret_BOOL">True or False</returns>   
        public StructNxLib.Ret_BOOL UPDATE_TRANS_MANUAL_TRANS_RECEIPT(STRUCT_MASTER.WLT_UPD_RECEIPT oUpdate)
        {
            // Starts false; only a completed UPDATE sets it to true.
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {
                if (oUpdate == null) return oRet;
                //Check DB status
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // nCur stays 0 when no receipt matches PayID, which sends control to the "Invalid
                // payment request" branch.
                int nCur = 0;
                int nCurStatus = 0;
                Int64 nUserID = 0;
                double dAmount = 0;
                DateTime dtTime = System.DateTime.Now.ToUniversalTime();

                // Loads the current amount, owner, time and status of the receipt so the approval
                // checks below can compare against them.
                string sCopy = "Select PayID, Amount, [UserID], [Timestamp], [Status] from tbl_Trans_Manual_Recpt with (nolock) where [PayID] =@PayID";
                using (SqlCommand oComm2 = new SqlCommand(sCopy, oConnection))
                {
                    oComm2.Parameters.Add("@PayID", SqlDbType.Int).Value = oUpdate.PayID;

                    using (SqlDataReader oRead = oComm2.ExecuteReader())
                    {
                        // The row counts only when PayID is non-null. A null Status leaves
                        // nCurStatus at 0.
                        if (oRead.Read() && !oRead.IsDBNull(0))
                        {
                            nCur = Convert.ToInt32(oRead.GetValue(0));
                            dAmount = Convert.ToDouble(oRead.GetValue(1));
                            nUserID = Convert.ToInt64(oRead.GetValue(2));
                            dtTime = Convert.ToDateTime(oRead.GetValue(3));
                            if (!oRead.IsDBNull(4)) nCurStatus = Convert.ToInt32(oRead.GetValue(4));
                        }
                    }
                }
                // nLedger stays 0 unless an approval posts a wallet transaction. Status changes
                // other than approval therefore write LedgerID 0.
                Int64 nLedger = 0;

                if (nCur > 0)
                {
                    // bProceed gates the UPDATE. For approval it becomes true only when the wallet
                    // transaction returns a reference; for any other status it is set
                    // unconditionally.
                    bool bProceed = false;

                    if (oUpdate.Status == StructNxLib.STATUS.APPROVED)
                    {
                        // A receipt already stored as APPROVED is refused, so a second approval
                        // does not post another deposit. Other status changes are not checked
                        // against the current status.
                        if (nCurStatus == (int)StructNxLib.STATUS.APPROVED)
                        {
                            oRet.MSG_USER = "Receipt is already approved ";
                            oLogMsg.logMsg("UPDATE_TRANS_MANUAL_TRANS_RECEIPT " + oRet.MSG_USER.ToString() + " #" + oUpdate.PayID.ToString(), StructNxLib.LogItemSeverity.ERROR);
                        }
                        else if (Convert.ToDouble(oUpdate.Amount) != dAmount)
                        {
                            // The submitted amount must equal the stored amount exactly after
                            // conversion to double. For example, 100 against a stored 100 passes,
                            // while 99.5 fails and nothing is updated.
                            oRet.MSG_USER = "Amount does not match the receipt ";
                            oLogMsg.logMsg("UPDATE_TRANS_MANUAL_TRANS_RECEIPT " + oRet.MSG_USER.ToString() + " #" + oUpdate.PayID.ToString(), StructNxLib.LogItemSeverity.ERROR);
                        }
                        else
                        {
                            // Builds a DEPOSIT for the submitted amount, with empty ReceiptID and
                            // Remarks.
                            STRUCT_MASTER.CMT_TRANS_REQ oReq = new STRUCT_MASTER.CMT_TRANS_REQ();
                            oReq.Amount = oUpdate.Amount;
                            oReq.ReceiptID = "";
                            oReq.Remarks = "";
                            oReq.Type = STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT; //DEPOSIT

                            // The BALANCE account is looked up from oUpdate.Profile as the caller
                            // supplies it; the UserID read from the receipt row does not select
                            // it.
                            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oBal = GET_USER_ACCOUNT_BY_TAG(oUpdate.Profile, "BALANCE");
                            oReq.SenderID = oBal.Account;
                            oReq.ReceiptID = "";

                            //Call Transaction function
                            STRUCT_MASTER.CMT_TRANS_RESP oTrans = MAKE_WALLET_TRANS_INSTANT(oReq);

                            // A non-empty TransRef counts as success. An empty one leaves bProceed
                            // false, so the status is unchanged and Result stays false with no
                            // message.
                            if (oTrans.TransRef.Length > 0)
                            {
                                bProceed = true;
                                // The ledger ID from the wallet transaction is written into the
                                // receipt row, linking the receipt to its posting.
                                nLedger = oTrans.LedgerID;
                            }
                        }
                    }
                    else bProceed = true;

                    if (bProceed)
                    {
                        // One statement writes Status, LedgerID and Agent, so non-approval updates
                        // also reset LedgerID to 0 and record the acting agent.
                        string sQuery = "UPDATE tbl_Trans_Manual_Recpt SET [Status] = @Status, LedgerID = @LedgerID, [Agent] = @Agent WHERE [PayID] = @PayID ";
                        using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                        {
                            oCmd.Parameters.Add("@PayID", SqlDbType.Int).Value = oUpdate.PayID;
                            oCmd.Parameters.Add("@Agent", SqlDbType.Int).Value = oUpdate.AgentID;
                            // LedgerID is sent as BigInt here, while the insert methods send it as
                            // Int.
                            oCmd.Parameters.Add("@LedgerID", SqlDbType.BigInt).Value = nLedger;
                            oCmd.Parameters.Add("@Status", SqlDbType.Int).Value = oUpdate.Status;
                            oCmd.ExecuteNonQuery();
                            // True is reported only after the UPDATE returns; a failed approval
                            // never reaches this point.
                            oRet.Result = true;
                            oRet.MSG_USER = "Receipt status updated sucecssfully ";
                        }
                    }
                }
                else
                {
                    // No receipt row exists for this PayID, so nothing is changed and the reason
                    // is both returned and logged.
                    oRet.MSG_USER = "Invalid payment request ";
                    oLogMsg.logMsg("UPDATE_TRANS_MANUAL_TRANS_RECEIPT " + oRet.MSG_USER.ToString() + " #" + oUpdate.PayID.ToString(), StructNxLib.LogItemSeverity.ERROR);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, the wallet transaction or the update all end here
                // and return false. If the wallet transaction succeeded before the failure, it
                // stays posted.
                oLogMsg.logMsg("UPDATE_TRANS_MANUAL_TRANS_RECEIPT " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            // Returns true only when the UPDATE ran.
            return oRet;
        }

        /// <summary>
        /// This function is to Get manual deposit request form user
        /// </summary>
        /// <param name="oParam">StructNxLib.FILTER_INFO</param>
        /// <returns type="STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET_ALL">lstReq, Count</returns>   
        public STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET_ALL GET_WLT_CLNT_MANUAL_DEPT_REQ(StructNxLib.FILTER_INFO oParam)
        {
            // On a null filter this object is returned with lstReq never created and Count unset.
            STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET_ALL oResp = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET_ALL();
            try
            {
                if (oParam == null) return oResp;
                //Check DB status
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // For a non-null filter the list always exists, even if empty.
                oResp.lstReq = new List<STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET>();
                // Reserve1 carries the user ID as text. When it is null or empty, 0 is used.
                int nUserID = 0;
                // The status filter defaults to 1, the status new requests are inserted with.
                // Value overrides it only when non-empty.
                int nStatus = 1;
                if (oParam.Reserve1 != null)
                {
                    if(oParam.Reserve1.Length > 0) nUserID = Convert.ToInt32(oParam.Reserve1);
                }
                if(oParam.Value != null)
                {
                    // Non-numeric text makes Convert.ToInt32 throw; the catch logs it and returns
                    // an empty list with Count 0.
                    if (oParam.Value.Length > 0) nStatus = Convert.ToInt32(oParam.Value);
                }

                // Count uses the same user and status filter as the page query, so it reports all
                // matching rows rather than the page size.
                string sCopy = "Select count(*) from tbl_WLT_Manual_Dept with (nolock) where UserID = @UserID ";
                // The status filter applies only when oType is STATUS. Otherwise all of the user's
                // requests are counted.
                if(oParam.oType == StructNxLib.FILTER_TYPE.STATUS)  sCopy += " and [Status] = " + nStatus.ToString();
                using (SqlCommand oComm2 = new SqlCommand(sCopy, oConnection))
                {
                    oComm2.Parameters.Add("@UserID", SqlDbType.Int).Value = nUserID;

                    using (SqlDataReader oRead = oComm2.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0)) oResp.Count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }

                // ROW_NUMBER numbers the rows from 1, newest first. The outer BETWEEN keeps rows
                // Initial through MaxCount inclusive, so MaxCount is the last row number rather
                // than a page length. For example, Initial 11 and MaxCount 20 return the 11th to
                // 20th newest requests.
                sCopy = " SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [PayID], [RemarkID], [UserID], [DeptSrcID], [Status], [Amount], [UTR], [Receipt], [Timestamp], ";
                sCopy += " [Reference], [Agent], [LedgerID], Amount_Orig, ExchRate from tbl_WLT_Manual_Dept with (nolock) where UserID = @UserID ";
                if (oParam.oType == StructNxLib.FILTER_TYPE.STATUS) sCopy += " and [Status] = " + nStatus.ToString();
                // Initial and MaxCount are numbers printed into the SQL text, so they take part in
                // the query only through their digits.
                sCopy += " ) t WHERE RowNr BETWEEN " + oParam.Initial.ToString() + " AND " + oParam.MaxCount.ToString();
                

                using (SqlCommand oComm2 = new SqlCommand(sCopy, oConnection))
                {
                    oComm2.Parameters.Add("@UserID", SqlDbType.Int).Value = nUserID;
                    
                    using (SqlDataReader oRead = oComm2.ExecuteReader())
                    {
                        // Column 0 is RowNr from the outer SELECT *, so every table column sits
                        // one index later than in the table itself.
                        while (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET oCurr = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_CLNT_GET();

                                oCurr.PayID = Convert.ToInt32(oRead.GetValue(1));
                                oCurr.oInfo = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ();
                                oCurr.oInfo.RemarkID = Convert.ToInt32(oRead.GetValue(2));
                                oCurr.oInfo.UserID = Convert.ToInt32(oRead.GetValue(3));

                                oCurr.oInfo.DeptSrcID = Convert.ToInt32(oRead.GetValue(4));
                                // Source details come from the in-memory ht_Dept_Info. A DeptSrcID
                                // missing from it leaves oSrcInfo unset.
                                if(ht_Dept_Info.Contains(oCurr.oInfo.DeptSrcID)) oCurr.oSrcInfo = (STRUCT_MASTER.WLT_DEPT_SOURCE_INITIAL)ht_Dept_Info[oCurr.oInfo.DeptSrcID];
                                
                                oCurr.oInfo.Status = (StructNxLib.STATUS)Convert.ToInt32(oRead.GetValue(5));
                                // Convert.ToInt32 on a stored float rounds to the nearest integer,
                                // with halves going to the even neighbour. For example, 100.5
                                // becomes 100 and 101.5 becomes 102, while Amount_Orig below keeps
                                // the full value.
                                oCurr.oInfo.Amount = Convert.ToInt32(oRead.GetValue(6));
                                oCurr.oInfo.UTR = Convert.ToString(oRead.GetValue(7));
                                oCurr.oInfo.Receipt = Convert.ToString(oRead.GetValue(8));

                                DateTime dtTime = Convert.ToDateTime(oRead.GetValue(9));
                                // The stored UTC timestamp is passed on unchanged to
                                // GET_TIMESTAMP_STRUCT.
                                oCurr.oTm = GET_TIMESTAMP_STRUCT(dtTime);

                                oCurr.Reference = Convert.ToString(oRead.GetValue(10));
                                oCurr.oInfo.Agent = Convert.ToInt32(oRead.GetValue(11));
                                // LedgerID is read as Int32 here, although the receipt update
                                // writes it as BigInt.
                                oCurr.LedgerID = Convert.ToInt32(oRead.GetValue(12));
                                oCurr.Amount_Orig = Convert.ToDouble(oRead.GetValue(13));
                                oCurr.ExchRate = Convert.ToDouble(oRead.GetValue(14));
                                oResp.lstReq.Add(oCurr);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs partway through, the rows already added stay in lstReq
                // and are returned with the count.
                oLogMsg.logMsg("GET_WLT_CLNT_MANUAL_DEPT_REQ " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oResp;
        }

        /// <summary>
        /// This function is to Get manual deposit request form user
        /// </summary>
        /// <param name="oParam">STRUCT_MASTER.WLT_ADM_FILTER_INFO</param>
        /// <returns type="STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET_ALL">lstReq, Count</returns>   
        public STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET_ALL GET_WLT_ADM_MANUAL_DEPT_REQ(STRUCT_MASTER.WLT_ADM_FILTER_INFO oParam)
        {
            // On a null filter this object is returned with lstReq never created and Count unset.
            STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET_ALL oResp = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET_ALL();
            try
            {
                if (oParam == null) return oResp;
                //Check DB status
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // The range is widened to whole days: from becomes 00:00:01 of its day and to
                // becomes 23:59:59 of its day. Combined with > and <= below, a row stamped at
                // 00:00:01 or earlier on the first day falls outside the range.
                DateTime dtFr = Convert.ToDateTime(oParam.dtFrom);
                dtFr = new DateTime(dtFr.Year, dtFr.Month,  dtFr.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oParam.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                oResp.lstReq = new List<STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET>();
                int nUserID = 0;
                int nStatus = 1;
                // Profile IDs are joined into a comma list for the IN clause, and the trailing
                // comma is removed. For example, 3, 7 and 9 become "3,7,9". A null or empty list
                // adds no user filter, so all users are included.
                string sProfiles = "";
                if (oParam.lstProfile != null)
                {
                    for (int i = 0; i < oParam.lstProfile.Count; i++)
                    {
                        int nPid = oParam.lstProfile[i];
                        sProfiles += nPid.ToString() + ",";
                    }
                    if(sProfiles.Length > 0) sProfiles = sProfiles.Substring(0, sProfiles.Length - 1);
                }
                // As in the client listing, the status defaults to 1 and is applied only when
                // oType is STATUS.
                if (oParam.Value != null)
                {
                    if (oParam.Value.Length > 0) nStatus = Convert.ToInt32(oParam.Value);
                }

                // The count and the page query must carry identical filters, or Count will not
                // match the rows that can be paged.
                string sCopy = "Select count(*) from tbl_WLT_Manual_Dept with (nolock) where [Timestamp] > @dtFrom and [Timestamp] <= @dtTo ";
                if (oParam.oType == StructNxLib.FILTER_TYPE.STATUS) sCopy += " and [Status] = " + nStatus.ToString();
                if (sProfiles.Length > 0) sCopy += " and UserID IN ( " + sProfiles + ")";
                using (SqlCommand oComm2 = new SqlCommand(sCopy, oConnection))
                {
                    oComm2.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dtFr;
                    oComm2.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dtTo;

                    using (SqlDataReader oRead = oComm2.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0)) oResp.Count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }

                // Uses the same newest-first numbering and inclusive Initial to MaxCount window as
                // the client listing.
                sCopy = " SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [PayID], [RemarkID], [UserID], [DeptSrcID], [Status], [Amount], [UTR], [Receipt], [Timestamp], ";
                sCopy += " [Reference], [Agent], [LedgerID], Amount_Orig, ExchRate from tbl_WLT_Manual_Dept with (nolock) where [Timestamp] > @dtFrom and [Timestamp] <= @dtTo ";
                if (oParam.oType == StructNxLib.FILTER_TYPE.STATUS) sCopy += " and [Status] = " + nStatus.ToString();
                if(sProfiles.Length > 0) sCopy += " and [UserID] IN ( " + sProfiles + ") ";
                sCopy += " ) t WHERE RowNr BETWEEN " + oParam.Initial.ToString() + " AND " + oParam.MaxCount.ToString();
                
                using (SqlCommand oComm2 = new SqlCommand(sCopy, oConnection))
                {
                    oComm2.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dtFr;
                    oComm2.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dtTo;

                    using (SqlDataReader oRead = oComm2.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET oCurr = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADM_GET();

                                oCurr.PayID = Convert.ToInt32(oRead.GetValue(1));
                                oCurr.oInfo = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ();
                                oCurr.oInfo.RemarkID = Convert.ToInt32(oRead.GetValue(2));
                                oCurr.oInfo.UserID = Convert.ToInt32(oRead.GetValue(3));

                                // Name and Email come from the in-memory ht_Wallet_Users table. A
                                // user missing from it leaves both unset.
                                if (ht_Wallet_Users.Contains(oCurr.oInfo.UserID))
                                {
                                    STRUCT_MASTER.CMT_USER_INFO oUsr = (STRUCT_MASTER.CMT_USER_INFO)ht_Wallet_Users[oCurr.oInfo.UserID];
                                    oCurr.Name = oUsr.First + " " + oUsr.Last;
                                    oCurr.Email = oUsr.oContact.Email;
                                }

                                oCurr.oInfo.DeptSrcID = Convert.ToInt32(oRead.GetValue(4));
                                // As in the client listing, source details come from ht_Dept_Info
                                // only when the ID is present in it.
                                if (ht_Dept_Info.Contains(oCurr.oInfo.DeptSrcID)) oCurr.oSrcInfo = (STRUCT_MASTER.WLT_DEPT_SOURCE_INITIAL)ht_Dept_Info[oCurr.oInfo.DeptSrcID];

                                oCurr.oInfo.Status = (StructNxLib.STATUS)Convert.ToInt32(oRead.GetValue(5));
                                // The same rounding to Int32 applies here, while Amount_Orig keeps
                                // the stored double.
                                oCurr.oInfo.Amount = Convert.ToInt32(oRead.GetValue(6));
                                oCurr.oInfo.UTR = Convert.ToString(oRead.GetValue(7));
                                oCurr.oInfo.Receipt = Convert.ToString(oRead.GetValue(8));

                                DateTime dtTime = Convert.ToDateTime(oRead.GetValue(9));
                                oCurr.oTm = GET_TIMESTAMP_STRUCT(dtTime);

                                oCurr.Reference = Convert.ToString(oRead.GetValue(10));
                                oCurr.oInfo.Agent = Convert.ToInt32(oRead.GetValue(11));
                                oCurr.LedgerID = Convert.ToInt32(oRead.GetValue(12));
                                oCurr.Amount_Orig = Convert.ToDouble(oRead.GetValue(13));
                                oCurr.ExchRate = Convert.ToDouble(oRead.GetValue(14));
                                oResp.lstReq.Add(oCurr);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows read before an exception remain in the returned list.
                oLogMsg.logMsg("GET_WLT_ADM_MANUAL_DEPT_REQ " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            return oResp;
        }

        #endregion

        #region DEPT_MGT_FUNCTIONS

        /// <summary>
        /// This function is to Add and update deposit sources.
        /// </summary>
        /// <param name="oSource">STRUCT_MASTER.WLT_DEPT_SOURCE_ADD</param>
        /// <returns type="StructNxLib.Ret_BOOL">True or False</returns>   
        public StructNxLib.Ret_BOOL ADD_WLT_ADM_DEPT_SOURCE(STRUCT_MASTER.WLT_DEPT_SOURCE_ADD oSource)
        {
            // The same method both creates and edits; the outcome depends on whether the SrcID and
            // DeptName pair already exists.
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            try
            {
                oRet.Result = false;
                if (oSource == null) return oRet;
                //Check DB status
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // nCur holds the number of sources matching both SrcID and DeptName. That pair is
                // the key that decides between insert and update.
                int nCur = 0;
                //Check for Existing source
                string sCopy = "Select count(*) from tbl_WLT_Dept_Source with (nolock) where [SrcID] = @Source and [DeptName] = @DeptName";
                using (SqlCommand oComm2 = new SqlCommand(sCopy, oConnection))
                {
                    oComm2.Parameters.Add("@Source", SqlDbType.Int).Value = (int)oSource.oSource.Source;
                    oComm2.Parameters.Add("@DeptName", SqlDbType.NVarChar).Value = oSource.oSource.DeptName;

                    using (SqlDataReader oRead = oComm2.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                            {
                                nCur = Convert.ToInt32(oRead.GetValue(0));
                            }
                        }
                    }
                }

                // No match means a new source; any count above zero updates the existing row or
                // rows with that pair.
                if (nCur <= 0)
                {
                    DateTime dtNow = System.DateTime.Now.ToUniversalTime();
                    string sQuery = "Insert into tbl_WLT_Dept_Source ([SrcID], [Status], [CreatedBy], [Fee], [Processing], [Currency], [Reserve1], [Reserve2], [Reserve3], [Reserve4], [Reserve5], [Reserve6], [Reserve7], [CreatedOn], DeptName, [BaseCurr], [ExchRate], AUTO_MANUAL)";
                    // SELECT @@IDENTITY returns the last identity value created in the session.
                    // ExecuteScalar hands it back as the new DeptSrcID.
                    sQuery += " values(@SrcID, @Status, @CreatedBy, @Fee,@Processing,@Currency,@Reserve1, @Reserve2,@Reserve3,@Reserve4,@Reserve5,@Reserve6,@Reserve7,@dateTime, @DeptName, @BaseCurr, @ExchRate, @AUTO_MANUAL); SELECT @@IDENTITY as UserId ";
                    using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                    {
                        oCmd.Parameters.Add("@SrcID", SqlDbType.Int).Value = (int)oSource.oSource.Source;
                        // New sources are created with status 1.
                        oCmd.Parameters.Add("@Status", SqlDbType.Int).Value = 1;
                        // CreatedBy receives the same Source value as SrcID.
                        oCmd.Parameters.Add("@CreatedBy", SqlDbType.Int).Value = (int)oSource.oSource.Source;
                        oCmd.Parameters.Add("@Fee", SqlDbType.Float).Value = oSource.oSource.Fee;
                        oCmd.Parameters.Add("@Processing", SqlDbType.NVarChar).Value = oSource.oSource.Processing;
                        oCmd.Parameters.Add("@Currency", SqlDbType.NVarChar).Value = oSource.oSource.Currency;
                        oCmd.Parameters.Add("@Reserve1", SqlDbType.NVarChar).Value = oSource.oSource.Reserve1;
                        oCmd.Parameters.Add("@Reserve2", SqlDbType.NVarChar).Value = oSource.oSource.Reserve2;
                        oCmd.Parameters.Add("@Reserve3", SqlDbType.NVarChar).Value = oSource.oSource.Reserve3;
                        oCmd.Parameters.Add("@Reserve4", SqlDbType.NVarChar).Value = oSource.oSource.Reserve4;
                        oCmd.Parameters.Add("@Reserve5", SqlDbType.NVarChar).Value = oSource.oSource.Reserve5;
                        oCmd.Parameters.Add("@Reserve6", SqlDbType.NVarChar).Value = oSource.oSource.Reserve6;
                        oCmd.Parameters.Add("@Reserve7", SqlDbType.NVarChar).Value = oSource.oSource.Reserve7;
                        oCmd.Parameters.Add("@dateTime", SqlDbType.DateTime).Value = dtNow;
                        oCmd.Parameters.Add("@DeptName", SqlDbType.NVarChar).Value = oSource.oSource.DeptName;
                        oCmd.Parameters.Add("@BaseCurr", SqlDbType.NVarChar).Value = oSource.oSource.BaseCurr;
                        oCmd.Parameters.Add("@ExchRate", SqlDbType.Float).Value = oSource.oSource.ExchRate;
                        oCmd.Parameters.Add("@AUTO_MANUAL", SqlDbType.NVarChar).Value = oSource.oSource.AUTO_MANUAL;
                        // Only the first column of the first result set is read, which here is the
                        // identity value from the trailing SELECT.
                        object obj = oCmd.ExecuteScalar();

                        // Success is reported before the cache is updated. An exception during the
                        // cache step still returns true, because the catch does not reset Result.
                        oRet.Result = true;
                        oRet.MSG_USER = "Source Added successfully";

                        //Add it to the hashtable
                        STRUCT_MASTER.WLT_DEPT_SOURCE_INITIAL oIn = new STRUCT_MASTER.WLT_DEPT_SOURCE_INITIAL();
                        // The cache entry holds only Source, DeptSrcID and DeptName. These are the
                        // fields the listing methods attach as oSrcInfo.
                        oIn.Source = oSource.oSource.Source;
                        oIn.DeptSrcID = Convert.ToInt32(obj);
                        oIn.DeptName = oSource.oSource.DeptName;
                        // The Contains check avoids the exception Hashtable.Add raises on a
                        // duplicate key, and keeps any existing entry in place.
                        if (!ht_Dept_Info.Contains(oIn.DeptSrcID)) ht_Dept_Info.Add(oIn.DeptSrcID, oIn);
                    }
                }
                else
                {
                    //Update Existing source
                    string sQuery = "Update tbl_WLT_Dept_Source set [Fee] = @Fee, [Processing] = @Processing, [Currency] = @Currency, [Reserve1] = @Reserve1, [Reserve2] = @Reserve2,";
                    sQuery += " [Reserve3] = @Reserve3, [Reserve4] = @Reserve4, [Reserve5] = @Reserve5, [Reserve6] = @Reserve6, [Reserve7] = @Reserve7 where [SrcID] = @Source and [DeptName] = @DeptName";
                    // Only Fee, Processing, Currency and Reserve1 to Reserve7 change. Status,
                    // BaseCurr, ExchRate, AUTO_MANUAL and CreatedOn keep their inserted values,
                    // and ht_Dept_Info needs no change because its fields are the match key and
                    // the identity.
                    using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                    {
                        oCmd.Parameters.Add("@Source", SqlDbType.Int).Value = (int)oSource.oSource.Source;
                        oCmd.Parameters.Add("@Fee", SqlDbType.Float).Value = oSource.oSource.Fee;
                        oCmd.Parameters.Add("@Processing", SqlDbType.NVarChar).Value = oSource.oSource.Processing;
                        oCmd.Parameters.Add("@Currency", SqlDbType.NVarChar).Value = oSource.oSource.Currency;
                        oCmd.Parameters.Add("@Reserve1", SqlDbType.NVarChar).Value = oSource.oSource.Reserve1;
                        oCmd.Parameters.Add("@Reserve2", SqlDbType.NVarChar).Value = oSource.oSource.Reserve2;
                        oCmd.Parameters.Add("@Reserve3", SqlDbType.NVarChar).Value = oSource.oSource.Reserve3;
                        oCmd.Parameters.Add("@Reserve4", SqlDbType.NVarChar).Value = oSource.oSource.Reserve4;
                        oCmd.Parameters.Add("@Reserve5", SqlDbType.NVarChar).Value = oSource.oSource.Reserve5;
                        oCmd.Parameters.Add("@Reserve6", SqlDbType.NVarChar).Value = oSource.oSource.Reserve6;
                        oCmd.Parameters.Add("@Reserve7", SqlDbType.NVarChar).Value = oSource.oSource.Reserve7;
                        oCmd.Parameters.Add("@DeptName", SqlDbType.NVarChar).Value = oSource.oSource.DeptName;
                        oCmd.ExecuteNonQuery();

                        // True is reported once the UPDATE returns, even if it changed no rows.
                        oRet.Result = true;
                        oRet.MSG_USER = "Source Updated successfully";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during the lookup, insert, update or cache step is logged with the
                // method name.
                oLogMsg.logMsg("ADD_WLT_ADM_DEPT_SOURCE: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.ERROR);
            }
            // Returns false only for a null request or an exception raised before Result was set
            // to true.
            return oRet;
        }
        #endregion

        }
}
