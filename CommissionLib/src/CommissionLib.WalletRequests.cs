/*
 * Handles wallet withdrawal requests, admin and client listings of them, commission and status
 * changes for affiliate users, and forwards manual-deposit and deposit-source calls to oWalletAPI.
 * The database methods share the class's oConnection, call InitializeDB first whenever it is not
 * open, catch every exception, log it through oLogMsg and return whatever result they had built. A
 * client withdrawal (MAKE_WALLET_WDRAW) debits the wallet through MAKE_WALLET_TRANS_INSTANT and
 * only then inserts a tbl_WLT_WDraw row with status 1. UPDATE_ADM_WITHDRAW_REQ later rewrites that
 * status, and for status 3 first deposits the amount back into the same wallet account. The admin
 * listings run a count query, then a ROW_NUMBER page query that reuses the same filter text and
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using LoggerNxLib;
using MailerNxLib;
using MT5ManagerAPI;
using STRUCT_MASTER;
using StructCRMLib;
using StructNxLib;
using WalletAPI;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        #region "ADMN"

        /// <summary>
        /// Returns one page of withdrawal requests joined to their users, newest first, plus the
        /// total number of matches. Both ends of the time range are exclusive (Timestamp &gt;
        /// dtFrom and &lt; dtTo), so a row stamped exactly at dtFrom is left out. On a null filter
        /// or any exception the object comes back as far as it was filled; lstWDraw is still null
        /// if the failure happens before it is created.
        /// </summary>
        public AFL_WITHDRAW_ADM_ALL GET_ADM_WITHDRAW_REQ(STRUCT_MASTER.WLT_FILTER_INFO oFilter)
        {
            AFL_WITHDRAW_ADM_ALL ret_Val = new AFL_WITHDRAW_ADM_ALL();

            try
            {
                if (oFilter == null) return ret_Val;
                // Every database method in this file begins with this check, so a dropped
                // connection is reopened before the first command runs.
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Convert.ToDateTime turns both bounds into DateTime values; one it cannot convert
                // throws, and the catch below then returns the object with Count at its default
                // and no list.
                DateTime dt_From = Convert.ToDateTime(oFilter.dtFrom);
                DateTime dt_To = Convert.ToDateTime(oFilter.dtTo);

                ret_Val.lstWDraw = new List<AFL_WITHDRAW_ADM_REQ_GET>();

                // The count uses the same join, range and filter as the page query below, so Count
                // is the total the caller pages through.
                string str_Query = "  Select count(*)  from tbl_WLT_WDraw oWdraw with(nolock), tbl_Users oUser with (nolock) where oUser.ProfileID = oWdraw.ProfileID and oWdraw.[Timestamp] > @dtFrom and ";

                str_Query += " oWdraw.[Timestamp] < @dtTo ";

                // Only EMAIL and ACCNUM add a condition; ACCNUM matches the value against the
                // [First] column. Any other filter type lists every request in the range, and
                // @Value is then bound but not referenced.
                if (oFilter.oFilter == STRUCT_MASTER.CMT_FILTER_TYPE.EMAIL)  str_Query += "  and oUser.Email LIKE '%' + @Value + '%'";
                if (oFilter.oFilter == STRUCT_MASTER.CMT_FILTER_TYPE.ACCNUM) str_Query += "  and oUser.[First] LIKE '%' + @Value + '%'";

                int Count = 0;

                using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dt_From;
                    cmd.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dt_To;
                    // A null Value is sent as an empty string, so the pattern becomes '%%' and
                    // matches every non-null column value.
                    cmd.Parameters.Add("@Value", SqlDbType.NVarChar).Value = oFilter.Value ?? "";
                 
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {                     
                        if (oReader.Read())
                        {
                            // count(*) returns one row; the DBNull guard only leaves Count at its
                            // default if that value were NULL.
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false) ret_Val.Count=Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }

                // ROW_NUMBER over Timestamp descending gives the newest request RowNr 1. The outer
                // query then cuts the page out by number, which the reader indices below depend
                // on.
                string str_Data = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oWdraw.[Timestamp] desc) RowNr, oWdraw.WDrawReq, oWdraw.[ProfileID], oUser.[First], oUser.Email, oUser.Phone, ";

                str_Data += " oWdraw.[Amt], oWdraw.[Comment], oWdraw.[Timestamp], oWdraw.[Status]  from tbl_WLT_WDraw oWdraw with (nolock), tbl_Users oUser with (nolock) ";

                str_Data += " where oUser.ProfileID = oWdraw.ProfileID and oWdraw.[Timestamp] > @dtFrom and oWdraw.[Timestamp] < @dtTo ";

                if (oFilter.oFilter == STRUCT_MASTER.CMT_FILTER_TYPE.EMAIL) str_Data += "  and oUser.Email LIKE '%' + @Value + '%'";
                if (oFilter.oFilter == STRUCT_MASTER.CMT_FILTER_TYPE.ACCNUM) str_Data += "  and oUser.[First] LIKE '%' + @Value + '%'";

                // Initial and MaxCount are both row numbers, inclusive, so MaxCount is the last
                // row and not a page size. For example, Initial 11 and MaxCount 20 return rows 11
                // to 20, ten requests.
                str_Data = str_Data + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();

                using (SqlCommand cmd = new SqlCommand(str_Data, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dt_From;
                    cmd.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dt_To;
                    cmd.Parameters.Add("@Value", SqlDbType.NVarChar).Value = oFilter.Value ?? "";
                    
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        #region READ DATA

                        while (oReader.Read())
                        { //0.RowNr, 1.WReqID,  2.ProfId,  3.Name, 4.Email, 5.Phone, 6.Amt, 7.Comment, 8.Timestamp, 9.Status
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false)
                            {
                                // The outer item carries the request id and the user fields, while
                                // the nested oReq carries amount, comment, time and status.
                                AFL_WITHDRAW_ADM_REQ_GET oTrade = new AFL_WITHDRAW_ADM_REQ_GET();
                                oTrade.oReq = new AFL_WITHDRAW_REQ();
                                // Columns 1 to 9 have no DBNull guard, and Convert on DBNull
                                // throws. A NULL in one of them ends the loop through the catch,
                                // keeping the rows already added.
                                oTrade.ReqID = Convert.ToInt64(oReader.GetValue(1));
                                oTrade.Profile = Convert.ToInt32(oReader.GetValue(2));
                                oTrade.Name = Convert.ToString(oReader.GetValue(3));
                                oTrade.Email = Convert.ToString(oReader.GetValue(4));

                                oTrade.oReq.Amt = Convert.ToDouble(oReader.GetValue(6));
                                oTrade.oReq.Comment = Convert.ToString(oReader.GetValue(7));

                                oTrade.oReq.oTime = new TIMESTAMP_INFO();
                                DateTime dt_Req = Convert.ToDateTime(oReader.GetValue(8));
                                // The row's DateTime is passed to GET_TIMESTAMP, and its result
                                // replaces the empty TIMESTAMP_INFO created on the line before.
                                oTrade.oReq.oTime = GET_TIMESTAMP(dt_Req);
                                oTrade.oReq.Status = Convert.ToInt32(oReader.GetValue(9));                                

                                ret_Val.lstWDraw.Add(oTrade);
                            }
                        }
                        #endregion
                    }
                }



            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and swallowed, so callers see only
                // a short or empty result and cannot tell it from a real empty page.
                oLogMsg.logMsg("GET_ADM_WITHDRAW_REQ " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }

        

        #endregion

        #region "CLNT"


        /// <summary>
        /// Lists every withdrawal request of one profile for the client view, with no paging and no
        /// ORDER BY, so row order is left to SQL Server. The list is created before the try, so the
        /// caller never receives null.
        /// </summary>
        public List<AFL_WITHDRAW_REQ_GET> GET_USER_WITHDRAW_REQ(TRX_IN_PARAM oParam)
        {
            List<AFL_WITHDRAW_REQ_GET> ret_Val = new List<AFL_WITHDRAW_REQ_GET>();

            try
            {
                if (oParam == null) return ret_Val;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Reserve1 carries the profile id as text. A value Convert.ToInt64 cannot read
                // throws, and the method then returns the empty list.
                long Profile = Convert.ToInt64(oParam.Reserve1);

                string str_Query = "Select [WDrawReq],  [Amt], [Comment], [Timestamp], [Status] ";

                str_Query += " from tbl_WLT_WDraw with (nolock) where ProfileID = @ProfileID ";

                
                using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                {
                    cmd.Parameters.Add("@ProfileID", SqlDbType.BigInt).Value = Profile;
                    
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {

                        // Unlike the admin listing, there is no DBNull guard here. A NULL Amt or
                        // Timestamp makes Convert throw, and the caught exception returns the rows
                        // read so far.
                        while (oReader.Read())
                        {
                            AFL_WITHDRAW_REQ_GET oTrade = new AFL_WITHDRAW_REQ_GET();
                            oTrade.oReq = new AFL_WITHDRAW_REQ();
                            oTrade.ReqID = Convert.ToInt64(oReader.GetValue(0));

                            oTrade.oReq.Amt = Convert.ToDouble(oReader.GetValue(1));
                            oTrade.oReq.Comment = Convert.ToString(oReader.GetValue(2));

                            oTrade.oReq.oTime = new TIMESTAMP_INFO();
                            DateTime dt_Req = Convert.ToDateTime(oReader.GetValue(3));
                            oTrade.oReq.oTime = GET_TIMESTAMP(dt_Req);
                            oTrade.oReq.Status = Convert.ToInt32(oReader.GetValue(4));                             

                            ret_Val.Add(oTrade);
                        }
                        
                    }
                    return ret_Val;
                }

            



            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_WITHDRAW_REQ " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }

      

      


        /// <summary>
        /// Sets the status of one withdrawal request for an admin. It reads the request's profile
        /// and amount, and for status 3 deposits that amount into the profile's BALANCE wallet
        /// account before writing the status. Result is true only when the UPDATE has run; an
        /// unknown request, a missing wallet account or a failed deposit leaves the status
        /// untouched.
        /// </summary>
        public Ret_BOOL UPDATE_ADM_WITHDRAW_REQ(TRX_IN_PARAM oParam)
        {
            Ret_BOOL ret_Val = new Ret_BOOL();
            ret_Val.Result = false;

            try
            {
                if (oParam == null) return ret_Val;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int Accnt = 0;
                long ProfileId = 0;
                // Reserve1 is the request id and Reserve2 the new status. Both go through
                // Convert.ToInt32, so they must be integer text within Int32 range, or the catch
                // returns Result false with no message.
                long Req = Convert.ToInt32(oParam.Reserve1);
                double dbl_Amt =0;
                int iStatus = Convert.ToInt32(oParam.Reserve2);

                // No matching row leaves ProfileId at 0, which sends the method to "Invalid
                // profile", so an unknown id never reaches the wallet or the UPDATE.
                string str_Query = "Select [ProfileID], [Amt] from tbl_WLT_WDraw with (nolock) where WDrawReq = @Req";
                using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                {
                    cmd.Parameters.Add("@Req", SqlDbType.BigInt).Value = Req;
                 

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            // A NULL ProfileID also counts as an invalid profile. A NULL Amt
                            // leaves dbl_Amt at 0, which is then the amount a status-3 deposit
                            // would send.
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false) ProfileId = Convert.ToInt64(oReader.GetValue(0));
                            if (Convert.IsDBNull(oReader.GetValue(1)) == false) dbl_Amt = Convert.ToDouble(oReader.GetValue(1));
                        }
                    }

                }

                if (ProfileId > 0)
                {
                    bool b_IsSuccess = false;
                    // Status 3 is the only value that moves money here. For example, request 42
                    // with Amt 150 and status 3 deposits 150 into the profile's BALANCE account
                    // and then writes Status 3, while status 2 writes Status 2 with no wallet
                    // call.
                    if (iStatus == 3)
                    {
                        #region BALACANCED WALLET
                        // The profile id is narrowed to int for this lookup. An empty Account
                        // string means no wallet account was found, and the status then stays as
                        // it was.
                        CMT_USER_ACCOUNT_INFO oInfo = GET_USER_ACCOUNT_BY_TAG((int)ProfileId, "BALANCE");
                        if (oInfo.Account.Length > 0)
                        {
                            // The user's account goes into SenderID, the same field
                            // MAKE_WALLET_WDRAW fills for its debit; only Type differs, DEPOSIT
                            // here and WITHDRAW there.
                            CMT_TRANS_REQ oTrans = new CMT_TRANS_REQ();
                            oTrans.Amount = dbl_Amt;
                            oTrans.ReceiptID = "";
                            oTrans.SenderID = oInfo.Account;
                            oTrans.Remarks = "";
                            oTrans.Type = STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT;

                            CMT_TRANS_RESP oResp = oWalletAPI.MAKE_WALLET_TRANS_INSTANT(oTrans);
                            // A non-empty TransRef is the only success signal checked. A null or
                            // empty one leaves b_IsSuccess false, so MSG_USER becomes "Withdraw
                            // status failed".
                            if (!string.IsNullOrEmpty(oResp.TransRef))
                            {
                                b_IsSuccess = true;
                                oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ: Wallet balance deposited ", LogItemSeverity.MAX);
                            }
                            else
                            {
                                oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ: Failed to make deposit", LogItemSeverity.MAX_MIN);
                            }

                        }
                        else  oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ: Failed to get wallet account", LogItemSeverity.MAX_MIN);
                        #endregion
                    }
                    else
                    {
                        b_IsSuccess = true;
                        oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ: Success request", LogItemSeverity.MAX);
                    }

                    // The status row is written only after the wallet step has succeeded, or when
                    // no wallet step is needed. A failed deposit therefore leaves the request at
                    // its previous status, where it can be set again.
                    if (b_IsSuccess == true)
                    {

                        string str_Update = "Update tbl_WLT_WDraw set [Status] = @Status where WDrawReq = @Req";

                        using (SqlCommand cmd = new SqlCommand(str_Update, oConnection))
                        {
                            cmd.Parameters.Add("@Status", SqlDbType.Int).Value = iStatus;
                            cmd.Parameters.Add("@Req", SqlDbType.BigInt).Value = Req;
                            
                            cmd.ExecuteNonQuery();
                            ret_Val.Result = true;
                            ret_Val.MSG_USER = "Withdraw status updated";
                            oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ " + ret_Val.MSG_USER, LogItemSeverity.MAX);
                        }
                        
                    }
                    else
                    {
                        ret_Val.MSG_USER = "Withdraw status failed";
                        oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                    }
                }
                else
                {
                    ret_Val.MSG_USER = "Invalid profile ";
                    oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                }

                
                   

            

        }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_ADM_WITHDRAW_REQ " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }


        /// <summary>
        /// Places a client withdrawal. It checks the amount against the BALANCE account, debits the
        /// wallet through the wallet API, and only when that returns a reference inserts a
        /// tbl_WLT_WDraw row with status 1. For example, with Bal_CB 1, balance 500 and Amt 200,
        /// the method withdraws 200 and stores a row with CB_BL 1. Amt 600 instead fails with
        /// "[600,500]" in the message.
        /// </summary>
        public Ret_BOOL MAKE_WALLET_WDRAW(AFL_WLT_WDRAW oWDraw)
        {
            Ret_BOOL ret_Val = new Ret_BOOL();
            ret_Val.Result = false;

            try
            {
                if (oWDraw == null) return ret_Val;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // The request time is stored in UTC; UPDATE_ADM_WITHDRAW_REQ and the listings read
                // it back unchanged.
                DateTime dt_Req = DateTime.Now.ToUniversalTime();
                // Every new request starts at status 1; UPDATE_ADM_WITHDRAW_REQ is what changes it
                // afterwards.
                int iStatus = 1;

               
                
                // The account is loaded only when Bal_CB is 1. Any other flag keeps this empty
                // object with Balance 0, so every positive amount then fails the balance check
                // below.
                CMT_USER_ACCOUNT_INFO oInfo = new CMT_USER_ACCOUNT_INFO();
                oInfo.Balance = 0;
                if (oWDraw.Bal_CB == 1) oInfo = GET_USER_ACCOUNT_BY_TAG(oWDraw.Profile, "BALANCE");
                

                // Zero or negative amounts are rejected before any balance or wallet call.
                if (oWDraw.Amt > 0)
                {
                    
                    // An amount equal to the balance is allowed; only a larger one is refused.
                    if (oWDraw.Amt <= oInfo.Balance)
                    {
                        #region MAKE WITHDRAW
                        CMT_TRANS_REQ oTrans = new CMT_TRANS_REQ();
                        oTrans.Amount = oWDraw.Amt;
                        oTrans.ReceiptID = "";
                        oTrans.SenderID = oInfo.Account;
                        oTrans.Remarks = "";
                        oTrans.Type = STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW;

                        // The debit comes before the insert, so a wallet failure leaves no request
                        // row. In that case the wallet's own MSG is appended to MSG_USER.
                        CMT_TRANS_RESP oResp = oWalletAPI.MAKE_WALLET_TRANS_INSTANT(oTrans);
                        if (!string.IsNullOrEmpty(oResp.TransRef))
                        {
                            string str_Query = "Insert into tbl_WLT_WDraw ([ProfileID], [Amt], [CB_BL], [Comment], [Timestamp], [Status] ) values (@ProfileID, @Amt, @CB_BL, @Comment, @Time, @Status) ";

                            using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                            {
                                cmd.Parameters.Add("@ProfileID", SqlDbType.BigInt).Value = oWDraw.Profile;                                
                                // The amount is bound as Money and the Bal_CB flag is stored in
                                // CB_BL, recording which source the request was checked against.
                                cmd.Parameters.Add("@Amt", SqlDbType.Money).Value = oWDraw.Amt;
                                cmd.Parameters.Add("@CB_BL", SqlDbType.Int).Value = oWDraw.Bal_CB;
                                cmd.Parameters.Add("@Comment", SqlDbType.VarChar).Value = oWDraw.Comment;
                                cmd.Parameters.Add("@Time", SqlDbType.DateTime).Value = dt_Req;
                                cmd.Parameters.Add("@Status", SqlDbType.Int).Value = iStatus;


                                cmd.ExecuteNonQuery();
                               
                            }

                            // The log line lists amount, Bal_CB flag and profile, comma-separated,
                            // in that order.
                            oLogMsg.logMsg("MAKE_WALLET_WDRAW " + oWDraw.Amt.ToString() + "," + oWDraw.Bal_CB.ToString() + "," + oWDraw.Profile.ToString(), LogItemSeverity.MAX);
                            ret_Val.Result = true;
                        }
                        else
                        {
                            ret_Val.MSG_USER = "Failed to make withdraw from wallet " + oResp.MSG;
                            oLogMsg.logMsg("MAKE_WALLET_WDRAW: " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                        }
                        #endregion
                    }
                    else
                    {
                        ret_Val.MSG_USER = "Not enouch balance to make withdraw [" + oWDraw.Amt.ToString() + "," + oInfo.Balance.ToString() + "]";
                        oLogMsg.logMsg("MAKE_WALLET_WDRAW: " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                    }
                }
                else
                {
                    ret_Val.MSG_USER = "Invalid amount to make withdraw ";
                    oLogMsg.logMsg("MAKE_WALLET_WDRAW: " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                }
            

        }
            catch (Exception ex)
            {
                oLogMsg.logMsg("MAKE_WALLET_WDRAW " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }






        #endregion
        #region WALLET
        /// <summary>
        /// The methods in this region forward straight to oWalletAPI with no connection check, null
        /// check or try/catch, so any exception the wallet API throws reaches the caller unlogged.
        /// </summary>
        public Ret_BOOL MAKE_MANUAL_DEPT_RECEIPT(WLT_MANUAL_TRANS_ADD oTrans)
        {

            return oWalletAPI.MAKE_MANUAL_TRANS_RECEIPT(oTrans);
        }

        public Ret_BOOL UPDATE_TRANS_MANUAL_TRANS_RECEIPT(WLT_UPD_RECEIPT oUpdate)
        {
            return oWalletAPI.UPDATE_TRANS_MANUAL_TRANS_RECEIPT(oUpdate);
        }

        public Ret_STRING MAKE_WLT_MANUAL_DEP_REQ(WLT_MANUAL_DEPT_REQ_ADD oReq)
        {
            return oWalletAPI.MAKE_WLT_MANUAL_DEP_REQ(oReq);
        }



        public Ret_BOOL UPDT_WLT_MANUAL_DEP_REQ(WLT_ADM_MANUAL_DEPT_STATUS oUpdt)
        {
            return oWalletAPI.UPDT_WLT_MANUAL_DEP_REQ(oUpdt);
        }



        public WLT_MANUAL_DEPT_REQ_CLNT_GET_ALL GET_WLT_CLNT_MANUAL_DEPT_REQ(FILTER_INFO oParam)
        {
            return oWalletAPI.GET_WLT_CLNT_MANUAL_DEPT_REQ(oParam);
        }

        public WLT_MANUAL_DEPT_REQ_ADM_GET_ALL GET_WLT_ADM_MANUAL_DEPT_REQ(WLT_ADM_FILTER_INFO oParam)
        {
            return oWalletAPI.GET_WLT_ADM_MANUAL_DEPT_REQ(oParam);
        }

        public Ret_BOOL ADD_WLT_ADM_DEPT_SOURCE(WLT_DEPT_SOURCE_ADD oSource)
        {
            return oWalletAPI.ADD_WLT_ADM_DEPT_SOURCE(oSource);
        }

        public WLT_DEPT_SOURCE_GET_ALL GET_WLT_ADM_DEPT_SOURCE(CMT_WALLET_PARAM_IN oParam)
        {
            return oWalletAPI.GET_WLT_ADM_DEPT_SOURCE(oParam);
        }
        public Ret_BOOL DEL_WLT_ADM_DEPT_SOURCE(CMT_WALLET_PARAM_IN oParam)
        {
            return oWalletAPI.DEL_WLT_ADM_DEPT_SOURCE(oParam);
        }
        /// <summary>
        /// The exchange-rate update, like the deposit-source calls around it, takes its values
        /// through CMT_WALLET_PARAM_IN and returns the wallet API's Ret_BOOL unchanged.
        /// </summary>
        public Ret_BOOL UPDATE_WLT_ADM_DEPT_EXCH_RATE(CMT_WALLET_PARAM_IN oParam)
        {
            return oWalletAPI.UPDATE_WLT_ADM_DEPT_EXCH_RATE(oParam);
        }



        #endregion

        #region "AFL USERS ADMIN"

        /// <summary>
        /// Sets a commission package for a profile in two tables: every tbl_IBReferal row whose
        /// MasterId is the profile gets CommissionPlan, and the profile's tbl_AFL_Users row gets
        /// PkgID. Each UPDATE runs only after a count shows matching rows. For example, with
        /// Reserve1 "17" and Reserve2 "3", both referral rows of master 17 get plan 3, then user 17
        /// gets PkgID 3, and MSG_USER ends as "User status been updated".
        /// </summary>
        public Ret_BOOL UPDATE_AFL_USR_COMM(CMT_WALLET_PARAM_IN oParam)
        {
            Ret_BOOL ret_Val = new Ret_BOOL();
            ret_Val.Result = false;

            try
            {
                if (oParam == null) return ret_Val;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // A null or empty Reserve1 or Reserve2 leaves the value at 0. Non-numeric text
                // throws in Convert.ToInt32 and returns Result false through the catch.
                int Profile = 0;
                int Pkg = 0;

                if (oParam != null)
                {
                    if (oParam.Reserve1 != null)
                    {
                        if (oParam.Reserve1.Length > 0) Profile = Convert.ToInt32(oParam.Reserve1);
                    }
                }

                if (oParam != null)
                {
                    if (oParam.Reserve2 != null)
                    {
                        if (oParam.Reserve2.Length > 0) Pkg = Convert.ToInt32(oParam.Reserve2);
                    }
                }

                int Count = 0;
                // This referral step runs even when Profile is 0, and then counts rows whose
                // MasterId is 0.
                string str_Query = "Select count(*) from tbl_IBReferal with (nolock) where [MasterId] = @Profile ";
                using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                {
                    cmd.Parameters.Add("@Profile", SqlDbType.Int).Value = Profile;
                    

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false) Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }

                if (Count > 0)
                {
                    string str_Update = "Update tbl_IBReferal set [CommissionPlan] = @PkgID where [MasterId] = @Profile ";
                    using (SqlCommand cmd = new SqlCommand(str_Update, oConnection))
                    {
                        cmd.Parameters.Add("@PkgID", SqlDbType.Int).Value = Pkg;
                        cmd.Parameters.Add("@Profile", SqlDbType.Int).Value = Profile;
                        

                        cmd.ExecuteNonQuery();
                        // Result can become true here even if the tbl_AFL_Users step below finds
                        // no user. In that case it stays true, while MSG_USER is overwritten with
                        // "Profile does not exists".
                        ret_Val.Result = true;
                        ret_Val.MSG_USER = "Referral commission plan updated ";
                        oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                    }
                }

                // The affiliate-user step needs a positive profile. With Profile 0 only the
                // referral step can have set the result.
                if (Profile > 0)
                {
                    int Count2 = 0;
                    string str_Query2 = "Select count(*) from tbl_AFL_Users with (nolock) where [ProfileID] = @Profile ";
                    using (SqlCommand cmd = new SqlCommand(str_Query2, oConnection))
                    {
                        cmd.Parameters.Add("@Profile", SqlDbType.Int).Value = Profile;
                        

                        using (SqlDataReader oReader = cmd.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (Convert.IsDBNull(oReader.GetValue(0)) == false) Count2 = Convert.ToInt32(oReader.GetValue(0));
                            }
                        }
                    }

                    if (Count2 > 0)
                    {
                        string str_Update = "Update tbl_AFL_Users set [PkgID] = @PkgID where [ProfileID] = @Profile ";
                        using (SqlCommand cmd = new SqlCommand(str_Update, oConnection))
                        {
                            cmd.Parameters.Add("@PkgID", SqlDbType.Int).Value = Pkg;
                            cmd.Parameters.Add("@Profile", SqlDbType.Int).Value = Profile;
                            
                            cmd.ExecuteNonQuery();
                            ret_Val.Result = true;
                            ret_Val.MSG_USER = "User status been updated ";
                            oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                        }
                    }
                    else
                    {
                        ret_Val.MSG_USER = "Profile does not exists ";
                        oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                    }
                }



            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }


        /// <summary>
        /// Switches one status column of an affiliate user. Login_Trans 2 selects Status_Trade and
        /// any other value Status_Login; the column name comes from these two fixed strings, and
        /// only the value is bound as a parameter. The UPDATE runs only if a count finds the
        /// profile, otherwise MSG_USER reports that the profile does not exist.
        /// </summary>
        public Ret_BOOL UPDATE_AFL_USR_STATUS(AFL_USER_STATUS_UPT oParam)
        {
            Ret_BOOL ret_Val = new Ret_BOOL();
            ret_Val.Result = false;

            try
            {
                if (oParam == null) return ret_Val;
                if (oConnection.State != ConnectionState.Open) InitializeDB();               
                
                int Count = 0;
                string str_Query = "Select count(*) from tbl_AFL_Users with (nolock) where [ProfileID] = @Profile ";
                using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                {
                    cmd.Parameters.Add("@Profile", SqlDbType.Int).Value = oParam.Profile;
                    

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {                       
                        if (oReader.Read())
                        {
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false) Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }

                if (Count > 0)
                {
                    string str_Update_Item = " [Status_Login] = @Value ";
                    // For example, Login_Trans 2 with Value 0 builds "Update tbl_AFL_Users set
                    // [Status_Trade] = @Value ..." and writes 0 for that profile.
                    if (oParam.Login_Trans == 2) str_Update_Item = " [Status_Trade] = @Value ";

                    string str_Update = "Update tbl_AFL_Users set " + str_Update_Item + " where [ProfileID] = @Profile ";
                    using (SqlCommand cmd = new SqlCommand(str_Update, oConnection))
                    {
                        cmd.Parameters.Add("@Value", SqlDbType.Int).Value = oParam.Value;
                        cmd.Parameters.Add("@Profile", SqlDbType.Int).Value = oParam.Profile;
                        
                        cmd.ExecuteNonQuery();
                        ret_Val.Result = true;
                        ret_Val.MSG_USER = "User status been updated ";
                        oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                    }
                }
                else
                {
                    ret_Val.MSG_USER = "Profile does not exists ";
                    oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ret_Val.MSG_USER, LogItemSeverity.MAX_MIN);
                }



            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_AFL_USR_STATUS " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }

      

        /// <summary>
        /// Returns one page of affiliate users, newest CreatedOn first, with the total match count.
        /// The count and page queries share the same WHERE text and parameters. The list is created
        /// before the try, so even on a null filter or an error the caller gets an empty list with
        /// Count at its default.
        /// </summary>
        public AFL_ADM_USER_ALL GET_ADM_AFL_USERS(FILTER_INFO oParam)
        {
            AFL_ADM_USER_ALL ret_Val = new AFL_ADM_USER_ALL();
            ret_Val.lstUsers = new List<AFL_USER_SIGNUP_GET>();
            try
            {
                if (oParam == null) return ret_Val;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int iStart = oParam.Initial;
                int iCount = oParam.MaxCount;
                int iStatus = 0;
                if (oParam.Reserve1 != null)
                {
                    // Reserve1 is an optional Status_Login filter; 0, null or empty applies none.
                    if (oParam.Reserve1.Length > 0) iStatus = Convert.ToInt32(oParam.Reserve1);
                }
               

                string str_Input = "";
                int nProfile = 0;

                if (oParam.oType == FILTER_TYPE.ID)
                {
                    // The ID filter parses Value as an int; non-numeric text throws and returns
                    // the empty result.
                    nProfile = Convert.ToInt32(oParam.Value);
                    str_Input += " where [ProfileID] = @LoginId ";
                }
                // oType holds one value, so at most one of these filters sets the WHERE. The name
                // filter matches the value in either First or Last.
                if (oParam.oType == FILTER_TYPE.EMAIL) str_Input = str_Input + " where [Email] LIKE '%' + @Value + '%'";
                if (oParam.oType == FILTER_TYPE.WORD_PHONE) str_Input = str_Input + " where [Phone] LIKE '%' + @Value + '%'";

                if (oParam.oType == FILTER_TYPE.NAME_DETAIL) str_Input = str_Input + " where ([First] LIKE '%' + @Value + '%' OR [Last] LIKE '%' + @Value + '%')";

                // The status condition joins with AND when a type filter already opened the WHERE,
                // and opens one itself otherwise. For example, EMAIL with Value "abc" and Reserve1
                // "1" gives "where [Email] LIKE '%' + @Value + '%' and [Status_Login] = @Status".
                if (iStatus > 0)
                {
                    if (str_Input.Length > 0) str_Input += " and [Status_Login] = @Status ";
                    else str_Input += " where [Status_Login] = @Status ";
                }

                string str_Query = "Select count(*) from tbl_AFL_Users with (nolock) " ;

                if (str_Input.Length > 0) str_Query += str_Input;

                using (SqlCommand cmd = new SqlCommand(str_Query, oConnection))
                {
                    if (iStatus > 0) cmd.Parameters.Add("@Status", SqlDbType.Int).Value = iStatus;
                    if (oParam.oType == FILTER_TYPE.ID) cmd.Parameters.Add("@LoginId", SqlDbType.Int).Value = nProfile;
                    // @Value is always bound, even when the WHERE does not reference it, and a
                    // null Value is sent as an empty string.
                    cmd.Parameters.Add("@Value", SqlDbType.NVarChar).Value = oParam.Value ?? "";

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false) ret_Val.Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }

                // This column order fixes the reader indices below: RowNr is 0, so ProfileID is 1
                // and ReferBy is 19. Inserting a column shifts every later index.
                string str_Item = " [ProfileID], [First], [Last], [Phone], [Email], [Password], [Status_Login], [Status_Trade], ";

                str_Item += " [Source], [Addr], [City], [State], [Country], [Zipcode], [CreatedOn], [LastLogin], [PkgID], [ReferCode], [ReferBy] ";

                string str_Data = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY CreatedOn desc) RowNr, " + str_Item ;

                str_Data += " from tbl_AFL_Users with (nolock) ";
                if (str_Input.Length > 0) str_Data += str_Input;

                // As in the withdrawal listing, Initial and MaxCount are inclusive row numbers: 1
                // and 25 return the 25 newest users.
                str_Data = str_Data + " ) t WHERE RowNr BETWEEN " + iStart.ToString() + " AND " + iCount.ToString();

                using (SqlCommand cmd = new SqlCommand(str_Data, oConnection))
                {
                    if (iStatus > 0) cmd.Parameters.Add("@Status", SqlDbType.Int).Value = iStatus;
                    if (oParam.oType == FILTER_TYPE.ID) cmd.Parameters.Add("@LoginId", SqlDbType.Int).Value = nProfile;
                    cmd.Parameters.Add("@Value", SqlDbType.NVarChar).Value = oParam.Value ?? "";

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        #region READ DATA

                        while (oReader.Read())
                        {// 0.Rw, 1.ProfileID, 2.First, 3.Last, 4.Phone, 5.Email, 6.Pass, 7.StatusL, 8.StatusT, 9.Source, 10.Address, 11.City, 12.State, 13.Country, 14.Zipcode, 
                            //15.CreateOn, 16.LastLogin, 17.PkgId, 18.ReferCode, 19.ReferBy
                            if (Convert.IsDBNull(oReader.GetValue(0)) == false)
                            {
                                AFL_USER_SIGNUP_GET oTrade = new AFL_USER_SIGNUP_GET();
                                oTrade.Profile = Convert.ToInt32(oReader.GetValue(1));
                                oTrade.oUsrInfo = new AFL_USER_SIGNUP_INFO();
                                oTrade.oUsrInfo.oContact = new USER_CONTACT();
                                oTrade.oUsrInfo.First = Convert.ToString(oReader.GetValue(2));
                                oTrade.oUsrInfo.Last = Convert.ToString(oReader.GetValue(3));
                                oTrade.oUsrInfo.oContact.Phone = Convert.ToString(oReader.GetValue(4));
                                oTrade.oUsrInfo.oContact.Email = Convert.ToString(oReader.GetValue(5));
                                // The stored password (column 6) is not handed out in the listing.
                                oTrade.oUsrInfo.Password = "";

                                // The integer is cast straight to ENABLE_DISABLE; a C# enum cast
                                // does not check that the value is a defined member.
                                oTrade.sLogin = (ENABLE_DISABLE)Convert.ToInt32(oReader.GetValue(7));
                                oTrade.sTrans = (ENABLE_DISABLE)Convert.ToInt32(oReader.GetValue(8));
                                oTrade.oUsrInfo.Source = Convert.ToInt32(oReader.GetValue(9));
                                oTrade.oUsrInfo.oAddr = new USER_ADDR();
                                oTrade.oUsrInfo.oAddr.Address = Convert.ToString(oReader.GetValue(10));
                                oTrade.oUsrInfo.oAddr.City = Convert.ToString(oReader.GetValue(11));
                                oTrade.oUsrInfo.oAddr.State = Convert.ToString(oReader.GetValue(12));
                                oTrade.oUsrInfo.oAddr.Country = Convert.ToString(oReader.GetValue(13));
                                oTrade.oUsrInfo.oAddr.Zipcode = Convert.ToString(oReader.GetValue(14));                                   
                                // Columns 1 to 19 have no DBNull guard. A NULL, for instance a
                                // LastLogin never set, makes Convert throw and ends the listing
                                // through the catch, keeping the users already added.
                                DateTime dtCreate = Convert.ToDateTime(oReader.GetValue(15));
                                DateTime dtLogin = Convert.ToDateTime(oReader.GetValue(16));
                                oTrade.oUsrInfo.CommissionID = Convert.ToInt32(oReader.GetValue(17));
                                // ht_Commission is class state shared with the rest of the class.
                                // When PkgID is not one of its keys, Commission keeps its default,
                                // and the user is still listed.
                                if (ht_Commission.Contains(oTrade.oUsrInfo.CommissionID) == true)
                                {
                                    AFL_COMISSION_PLAN_GET oComm = (AFL_COMISSION_PLAN_GET)ht_Commission[oTrade.oUsrInfo.CommissionID];
                                    oTrade.Commission = oComm.oCommmission.Commission;
                                }

                                oTrade.ReferCode = Convert.ToString(oReader.GetValue(18));
                                oTrade.ReferBy = Convert.ToInt32(oReader.GetValue(19));
                                oTrade.oCreated = GET_TIMESTAMP(dtCreate);
                                oTrade.oLastLogin = GET_TIMESTAMP(dtLogin);

                                ret_Val.lstUsers.Add(oTrade);
                            }
                        }
                        #endregion
                    }
                }

            }


            catch (Exception ex)
            {
                // The exception is logged and swallowed; the caller gets the Count from the first
                // query and whatever users were read before the failure.
                oLogMsg.logMsg("GET_ADM_AFL_USERS " + ex.Message.ToString(), LogItemSeverity.MAX_MIN);
            }

            return ret_Val;
        }

        #endregion




    }

}
