/*
 * Handles wallet operations on the shared SQL connection oConnection: opening a user account under
 * a package, reading per-currency deposit, withdrawal and internal totals, paging uploaded manual
 * receipts, and setting the status of a manual deposit. Each public method except the deposit
 * status update first calls InitializeDB when the connection is not open. Each method builds its
 * result object up front, fills it from the first row or from every row, and returns it.
 * Exceptions are caught and logged through oLogMsg, so callers get that object, possibly partly
 * filled. Account opening chains ht_Wallet_Pkg, a duplicate count, GET_ACCOUNT,
 * ADD_EDIT_USER_RISK_BY_TAG and a mail, and deposit approval chains a duplicate check,
 * MAKE_WALLET_TRANS_INSTANT and a row update.
 */
using LoggerNxLib;
using Newtonsoft.Json;
using STRUCT_MASTER;
using StructNxLib;
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Net.Http;
using MailerNxLib;
using CurrencyAPIRate;
using System.Collections.Generic;
using RemarkLib;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Returns isOpened true only when ADD_EDIT_USER_RISK_BY_TAG reports success. A null
        /// request returns the default object at once, and every other stop sets MSG_USER to the
        /// reason.
        /// </summary>
        public CMT_ACCOUNT_INFO a_OPEN_AN_ACCOUNT(CMT_OPEN_ACCOUNT oAccountReq)
        {
            CMT_ACCOUNT_INFO oStr = new CMT_ACCOUNT_INFO();
            oStr.isOpened = false;
            try
            {
                if (oAccountReq == null) return oStr;
                // The connection is a shared field, so it is reopened here before the first query
                // instead of opening a local one.
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                string sFName = ""; string sMail = ""; string sDt = "";
                // Only the first row is read and the rows are ordered newest first, so sDt is the
                // creation time of the user's latest limit row. A user with no limit row still
                // yields the name and mail, and sDt stays empty.
                string sSql = "Select oUser.[First],oUser.[Email],oLmt.[CreatedOn] from tbl_Users oUser with (nolock) left join tbl_User_Account_Lmt oLmt with (nolock) on oLmt.LoginId = oUser.[ProfileID] where oUser.[ProfileID] = @ProfileID order by oLmt.[CreatedOn] desc";
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@ProfileID", oAccountReq.Profile);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        if (oRdr.Read())
                        {
                            // The email column is converted without a null check. The date is
                            // null when the user has no limit row yet.
                            if (!oRdr.IsDBNull(0))
                            {
                                // Name and mail are taken only when the first-name column is not
                                // null. Otherwise both stay empty, and the mail later goes to an
                                // empty address entry.
                                sFName = Convert.ToString(oRdr.GetValue(0));
                                sMail = Convert.ToString(oRdr.GetValue(1));
                                // Stored as text in a 24-hour format because it is only used as a
                                // mail template value.
                                if (!oRdr.IsDBNull(2)) sDt = Convert.ToDateTime(oRdr.GetValue(2)).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                        }
                    }
                }
                // A missing or non-positive PkgID is replaced by defAccountTye. This writes into
                // the caller's request object, so the caller sees the default package id
                // afterwards.
                if (oAccountReq.PkgID <= 0) oAccountReq.PkgID = defAccountTye;
                if (ht_Wallet_Pkg.Contains(oAccountReq.PkgID))
                {
                    CMT_ADM_ACT_TYPE oPkg = (CMT_ADM_ACT_TYPE)ht_Wallet_Pkg[oAccountReq.PkgID];
                    // Stays 0 if the count query returns no row, which counts as no existing
                    // account.
                    int iTags = 0;
                    // This count enforces one account per package. When Multiple is disabled, it
                    // counts the login's accounts in the package's currency, the one the account is
                    // stored in. When Multiple is enabled, it counts accounts with the requested tag.
                    // For any other value, it counts every account of the login.
                    string sSql2 = "Select count(*) from tbl_User_Account_Lmt with (nolock) where LoginId = @LoginId ";
                    if (oPkg.Multiple == ENABLE_DISABLE.DISABLED){
                        sSql2 += " and [Currency] = @Currency "; 
                    }
                    if (oPkg.Multiple == ENABLE_DISABLE.ENABLED) {
                        sSql2 += " and [Tag] = @Tag ";
                    }
                    using (SqlCommand oCmd = new SqlCommand(sSql2, oConnection))
                    {
                        oCmd.Parameters.Add("@LoginId", oAccountReq.Profile);
                        // Parameters are added under the same two conditions that added the
                        // matching SQL clauses, so each placeholder in sSql2 has a value and no
                        // extra parameter is sent.
                        if (oPkg.Multiple == ENABLE_DISABLE.DISABLED)
                            oCmd.Parameters.Add("@Currency", oPkg.Currency);
                        if (oPkg.Multiple == ENABLE_DISABLE.ENABLED)
                        {
                            oCmd.Parameters.Add("@Tag", oAccountReq.Tag);
                        }
                        using (SqlDataReader oReader = oCmd.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (!oReader.IsDBNull(0)) iTags = Convert.ToInt32(oReader.GetValue(0));
                            }
                        }
                    }
                    // Any count above zero stops here with the already-have-account message. No
                    // new account number is taken in that case.
                    if (iTags <= 0)
                    {
                        // The new number is used three times: as the stored AccountID text, as
                        // AccountNo in the result, and as the mail's account value.
                        long slNo = GET_ACCOUNT();

                        CMT_USER_RISK_LMT oLmt = new CMT_USER_RISK_LMT();
                        oLmt.AccountID = slNo.ToString();
                        oLmt.Profile = oAccountReq.Profile;
                        oLmt.Balance = 0;
                        oLmt.Curr = oPkg.Currency;
                        oLmt.Tag = oAccountReq.Tag;
                        // The four new instances are overwritten by the package's settings a few
                        // lines below, so the saved record carries the package's transaction info.
                        oLmt.Info_Dept = new CMT_ADM_ACT_TRANS();
                        oLmt.Info_Recv = new CMT_ADM_ACT_TRANS();
                        oLmt.Info_WDraw = new CMT_ADM_ACT_TRANS();
                        oLmt.Info_Send = new CMT_ADM_ACT_TRANS();
                        oLmt.Info_Dept = oPkg.Info_Dept;
                        oLmt.Info_WDraw = oPkg.Info_WDraw;
                        oLmt.Info_Send = oPkg.Info_Send;
                        oLmt.Info_Recv = oPkg.Info_Recv;
                        oLmt.oSend = new CMT_LMT_CURR();
                        oLmt.oDeposit = new CMT_LMT_CURR();
                        oLmt.oWithdraw = new CMT_LMT_CURR();
                        oLmt.oRecv = new CMT_LMT_CURR();

                        // Each of the four limit sets starts enabled, is tagged with its
                        // transaction type and the requesting profile, and copies Overall, Daily
                        // and PerTrans from the package's matching fields.
                        oLmt.oSend.Lmt_Stat = new CMT_ADM_LMT();
                        oLmt.oSend.Lmt_Stat.Status = ENABLE_DISABLE.ENABLED;
                        oLmt.oSend.Lmt_Stat.oTransType = CMT_TRANS_TYPE.SEND;
                        oLmt.oSend.Lmt_Stat.Profile = oAccountReq.Profile;
                        oLmt.oSend.Lmt_Stat.Lmt_Overall = oPkg.Lmt_UserSend_Overall;
                        oLmt.oSend.Lmt_Stat.Lmt_Daily = oPkg.Lmt_UserSend_Daily;
                        oLmt.oSend.Lmt_Stat.Lmt_PerTrans = oPkg.Lmt_UserSend_Single;

                        oLmt.oRecv.Lmt_Stat = new CMT_ADM_LMT();
                        oLmt.oRecv.Lmt_Stat.Status = ENABLE_DISABLE.ENABLED;
                        oLmt.oRecv.Lmt_Stat.oTransType = CMT_TRANS_TYPE.RECEIVE;
                        oLmt.oRecv.Lmt_Stat.Profile = oAccountReq.Profile;
                        oLmt.oRecv.Lmt_Stat.Lmt_Overall = oPkg.Lmt_UserRecv_Overall;
                        oLmt.oRecv.Lmt_Stat.Lmt_Daily = oPkg.Lmt_UserRecv_Daily;
                        oLmt.oRecv.Lmt_Stat.Lmt_PerTrans = oPkg.Lmt_UserRecv_Single;

                        // Deposit limits come from the package's Upload fields, not from fields
                        // named after deposit.
                        oLmt.oDeposit.Lmt_Stat = new CMT_ADM_LMT();
                        oLmt.oDeposit.Lmt_Stat.Status = ENABLE_DISABLE.ENABLED;
                        oLmt.oDeposit.Lmt_Stat.oTransType = CMT_TRANS_TYPE.DEPOSIT;
                        oLmt.oDeposit.Lmt_Stat.Profile = oAccountReq.Profile;
                        oLmt.oDeposit.Lmt_Stat.Lmt_Overall = oPkg.Lmt_UserUpload_Overall;
                        oLmt.oDeposit.Lmt_Stat.Lmt_Daily = oPkg.Lmt_UserUpload_Daily;
                        oLmt.oDeposit.Lmt_Stat.Lmt_PerTrans = oPkg.Lmt_UserUpload_Single;

                        oLmt.oWithdraw.Lmt_Stat = new CMT_ADM_LMT();
                        oLmt.oWithdraw.Lmt_Stat.Status = ENABLE_DISABLE.ENABLED;
                        oLmt.oWithdraw.Lmt_Stat.oTransType = CMT_TRANS_TYPE.WITHDRAW;
                        oLmt.oWithdraw.Lmt_Stat.Profile = oAccountReq.Profile;
                        oLmt.oWithdraw.Lmt_Stat.Lmt_Overall = oPkg.Lmt_UserWDraw_Overall;
                        oLmt.oWithdraw.Lmt_Stat.Lmt_Daily = oPkg.Lmt_UserWDraw_Daily;
                        oLmt.oWithdraw.Lmt_Stat.Lmt_PerTrans = oPkg.Lmt_UserWDraw_Single;

                        // Nothing has been written for the account before this call. A failure
                        // here leaves no record from this method and only logs
                        // creationFlag.MSG_USER.
                        Ret_BOOL creationFlag = ADD_EDIT_USER_RISK_BY_TAG(oLmt);
                        if (creationFlag.Result)
                        {
                            oStr.isOpened = true;
                            oStr.MSG_USER = "User account opened successfully ";
                            oLogMsg.logMsg("ADD_EDIT_USER_RISK_BY_TAG: User account opened successfully ", LogItemSeverity.ERROR);
                            MAILER_PARAM oMailParam = new MAILER_PARAM();
                            Hashtable htMemo = new Hashtable();
                            htMemo.Add("[#User_Name]", sFName);
                            // sDt was read before the new row was saved, so it holds the time of
                            // the user's previous latest limit row, or is empty when the user had
                            // none.
                            htMemo.Add("[#TIME]", sDt);
                            htMemo.Add("[#ACCOUNT]", slNo);
                            // The mail and the result carry the request's Currency. The stored
                            // account uses the package currency set in oLmt.Curr, and the two
                            // values are not compared.
                            htMemo.Add("[#CURRENCY]", oAccountReq.Currency);
                            oStr.Currency = oAccountReq.Currency;
                            oStr.AccountNo = slNo;
                            oMailParam.lstTo = new List<string>();
                            oMailParam.lstCc = new List<string>();
                            oMailParam.lstBcc = new List<string>();
                            oMailParam.lstTo.Add(sMail);
                            oMailParam.htTemplate = new Hashtable();
                            // The empty table created just above is replaced by htMemo, so the
                            // template receives exactly the four keys added there.
                            oMailParam.htTemplate = htMemo;
                            // MailType selects the mail template and Dealer is a fixed value.
                            // MAKE_EMAIL runs after isOpened and AccountNo are set, so a failure
                            // inside it still returns an opened account.
                            oMailParam.MailType = "WLT_ACCOUNT";
                            oMailParam.Dealer = 1001;
                            oMailerObj.MAKE_EMAIL(oMailParam);
                        }
                        else
                        {
                            oStr.MSG_USER = "Failed to open account";
                            oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + creationFlag.MSG_USER, LogItemSeverity.ERROR);
                        }
                    }
                    else
                    {
                        oStr.MSG_USER = "You already have account under this package";
                        oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + oStr.MSG_USER, LogItemSeverity.ERROR);
                    }
                }
                else
                {
                    oStr.MSG_USER = "Invalid Package";
                    oLogMsg.logMsg("ADD_EDIT_USER_RISK: Failed to open an account " + oStr.MSG_USER, LogItemSeverity.ERROR);
                }
            }
            catch (Exception oEX)
            {
                // Only the message is logged. isOpened keeps whatever value it had, so it is true
                // if the failure came after a successful save.
                oLogMsg.logMsg("OPEN_AN_ACCOUNT " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oStr;
        }

        /// <summary>
        /// Reads the current Deposit, Withdraw and Internal totals for the currency in Field1 from
        /// the first matching row. When no row matches, or Deposit is null, all three stay at their
        /// defaults.
        /// </summary>
        public CMT_WLT_ADM_DW GET_ADM_DWI_SNAP(CMT_WLT_PARAM oParam)
        {
            CMT_WLT_ADM_DW oDP = new CMT_WLT_ADM_DW();
            try
            {
                if (oParam == null) return oDP;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                string sCurr = oParam.Field1;

                string sSql = "select [Deposit], [Withdraw], [Internal] from Stat_WLT_Adm_Dept with (nolock) where Curr = @Curr";
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@Curr", sCurr);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        if (oRdr.Read())
                        {
                            if (!oRdr.IsDBNull(0))
                            {
                                oDP.Dept = Convert.ToDouble(oRdr.GetValue(0));
                                oDP.WDraw = Convert.ToDouble(oRdr.GetValue(1));
                                oDP.ITC = Convert.ToDouble(oRdr.GetValue(2));
                            }
                        }
                    }
                }
            }
            catch (Exception oEX)
            {
                oLogMsg.logMsg("GET_ADM_DWI_SNAP: " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oDP;
        }
        /// <summary>
        /// Pairs a text form of dtTm with whole seconds since dtConstant. The cast truncates toward
        /// zero, so 90.7 seconds after gives 90, and 90.7 seconds before gives -90.
        /// </summary>
        private TIMESTAMP_INFO GET_TIMESTAMP_STRUCT(DateTime dtTm)
        {
            TIMESTAMP_INFO oRet = new TIMESTAMP_INFO();
            try
            {
                TimeSpan time = dtTm - dtConstant;
                oRet.Tm_Str = dtTm.ToString("yyyy-MM-dd HH:mm:ss");
                oRet.Tm_Secs = (long)time.TotalSeconds;
            }
            catch (Exception oEX)
            {
                oLogMsg.logMsg("GET_TIMESTAMP_STRUCT " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRet;
        }
        /// <summary>
        /// Reads the daily totals row whose Timestamp equals the time in Field2 exactly, including
        /// its time part. oTm is set only when such a row with a non-null Deposit exists; otherwise
        /// oTm keeps its default and oWLTSmr its zeros.
        /// </summary>
        public CMT_WLT_ADM_DW_TM GET_ADM_DWI_SNAP_TM(CMT_WLT_PARAM oParam)
        {
            CMT_WLT_ADM_DW_TM oRes = new CMT_WLT_ADM_DW_TM();
            oRes.oWLTSmr = new CMT_WLT_ADM_DW();
            try
            {
                if (oParam == null) return oRes;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                string sCurr = oParam.Field1;
                // A Field2 that cannot be parsed as a date throws here, before any query, and the
                // catch returns the empty result.
                DateTime dtTime = Convert.ToDateTime(oParam.Field2);
                string sSql = "select [Deposit], [Withdraw], [Internal] from Stat_WLT_Adm_Dept_Daily with (nolock) where Curr = @Curr and [Timestamp] = @dtTm";
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@Curr", sCurr);
                    oCmd.Parameters.Add("@dtTm", dtTime);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        if (oRdr.Read())
                        {
                            if (!oRdr.IsDBNull(0))
                            {
                                oRes.oWLTSmr.Dept = Convert.ToDouble(oRdr.GetValue(0));
                                oRes.oWLTSmr.WDraw = Convert.ToDouble(oRdr.GetValue(1));
                                oRes.oWLTSmr.ITC = Convert.ToDouble(oRdr.GetValue(2));
                                oRes.oTm = GET_TIMESTAMP_STRUCT(dtTime);
                            }
                        }
                    }
                }
            }
            catch (Exception oEX)
            {
                oLogMsg.logMsg("GET_ADM_DWI_SNAP_TM: " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRes;
        }
        /// <summary>
        /// Returns every daily totals row for the currency in Field1 whose Timestamp lies between
        /// Field2 and Field3, both ends included, newest first. Rows with a null Deposit are
        /// skipped.
        /// </summary>
        public List<CMT_WLT_ADM_DW_TM> GET_ADM_DWI_TM(CMT_WLT_PARAM oParam)
        {
            List<CMT_WLT_ADM_DW_TM> oRes = new List<CMT_WLT_ADM_DW_TM>();
            try
            {
                if (oParam == null) return oRes;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                string sCurr = oParam.Field1;
                DateTime oFrom = Convert.ToDateTime(oParam.Field2);
                // If either bound fails to parse, the exception is caught and the list comes back
                // empty. A From later than To simply matches nothing.
                DateTime oTo = Convert.ToDateTime(oParam.Field3);
                string sSql = "select [Deposit], [Withdraw], [Internal], [Timestamp] from Stat_WLT_Adm_Dept_Daily with (nolock) where Curr = @Curr and [Timestamp] >= @dtFrom";
                sSql += " and [Timestamp] <= @dtTo order by [Timestamp] desc";
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@Curr", sCurr);
                    oCmd.Parameters.Add("@dtFrom", oFrom);
                    oCmd.Parameters.Add("@dtTo", oTo);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        while (oRdr.Read())
                        {
                            if (!oRdr.IsDBNull(0))
                            {
                                CMT_WLT_ADM_DW_TM oTime = new CMT_WLT_ADM_DW_TM();
                                oTime.oWLTSmr = new CMT_WLT_ADM_DW();
                                oTime.oWLTSmr.Dept = Convert.ToDouble(oRdr.GetValue(0));
                                oTime.oWLTSmr.WDraw = Convert.ToDouble(oRdr.GetValue(1));
                                oTime.oWLTSmr.ITC = Convert.ToDouble(oRdr.GetValue(2));
                                DateTime dtTime = Convert.ToDateTime(oRdr.GetValue(3));
                                // Each row is stamped from its own Timestamp column, not from the
                                // requested range.
                                oTime.oTm = GET_TIMESTAMP_STRUCT(dtTime);
                                oRes.Add(oTime);
                            }
                        }
                    }
                }
            }
            catch (Exception oEX)
            {
                oLogMsg.logMsg("GET_ADM_DWI_TM: " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRes;
        }
        /// <summary>
        /// Runs two queries with the same filters. The first fills Count and Pending from all
        /// matching receipts, and the second returns one page of them newest first as oTrans.
        /// </summary>
        public WLT_MANUAL_TRANS_All GET_ADM_UPLOAD_TRANS_RECEIPT(FILTER_INFO oParam)
        {
            WLT_MANUAL_TRANS_All oData = new WLT_MANUAL_TRANS_All();
            oData.oTrans = new List<WLT_MANUAL_TRANS>();
            try
            {
                if (oParam == null) return oData;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();

                // iRemark comes from Reserve3 and filters oBank.[BankID]. iInfo comes from
                // Reserve2 and controls the remarks join. iStatus comes from Reserve1 and filters
                // oRecpt.[Status].
                int iRemark = 0;
                int iInfo = 0;
                if (oParam.Reserve2 != null)
                {
                    // Null or empty text leaves the value at 0, which turns that filter off.
                    // Non-numeric text throws, and the catch returns the empty result.
                    if (oParam.Reserve2.Length > 0) iInfo = Convert.ToInt32(oParam.Reserve2);
                }
                int iStatus = 0;
                if (oParam.Reserve1 != null)
                {
                    if (oParam.Reserve1.Length > 0) iStatus = Convert.ToInt32(oParam.Reserve1);
                }
                if (oParam.Reserve3 != null)
                {
                    if (oParam.Reserve3.Length > 0) iRemark = Convert.ToInt32(oParam.Reserve3);
                }
                // oParam.oType is narrowed through int and short to FILTER_TYPE. Values with no
                // matching branch below add no condition but still send @Value.
                FILTER_TYPE oType = (FILTER_TYPE)(short)Convert.ToInt32(oParam.oType);
                // A null search value becomes empty text, so LIKE '%' + '' + '%' matches every
                // non-null value in the chosen column.
                object oValue = (object)oParam.Value ?? "";
                // tbl_Cfg_Remarks is joined only together with its join condition (Reserve2 set).
                string sSql = "Select count(*), SUM(oRecpt.[Amount]) from tbl_Trans_Manual_Recpt oRecpt with (nolock),tbl_Users oUser, " + (iInfo > 0 ? "tbl_Cfg_Remarks oRemarkObj with (nolock) , " : "") + " tbl_Trans_Bank oBank with (nolock)  where oRecpt.[UserID] = oUser.[ProfileID] and oRecpt.[BankID] = oBank.[BankID] ";
                if (iInfo > 0) sSql += " and oRecpt.[RemarkID] = oRemarkObj.RemarkID";
                // The search text is bound as @Value, but % or _ typed by the user still act as
                // LIKE wildcards. NAME_ARABIC searches the UserCode column.
                if (oType != FILTER_TYPE.NONE)
                {
                    if (oType == FILTER_TYPE.EMAIL) sSql = sSql + " and oUser.[Email] LIKE '%' + @Value + '%'";
                    if (oType == FILTER_TYPE.PHONE) sSql = sSql + " and oUser.[Phone] LIKE '%' + @Value + '%'";
                    if (oType == FILTER_TYPE.NAME_EN) sSql = sSql + " and oUser.[First] LIKE '%' + @Value + '%'";
                    if (oType == FILTER_TYPE.NAME_ARABIC) sSql = sSql + " and oUser.[UserCode] LIKE '%' + @Value + '%'";
                }
                // Both numbers are ints, so they are written into the SQL text as digits and need
                // no parameter.
                if (iStatus > 0) sSql = sSql + " and oRecpt.[Status] = " + iStatus.ToString();
                if (iRemark > 0) sSql = sSql + " and oBank.[BankID] = " + iRemark.ToString();
                // Both bounds are exclusive, so a receipt stamped exactly at dtFrom or dtTo is
                // left out of both the count and the page.
                sSql += " and oRecpt.Timestamp > @dtFrom and oRecpt.Timestamp < @dtTo  ";
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@dtFrom", oParam.dtFrom);
                    oCmd.Parameters.Add("@dtTo", oParam.dtTo);
                    if (oType != FILTER_TYPE.NONE) oCmd.Parameters.Add("@Value", oValue);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        if (oRdr.Read())
                        {
                            // count(*) always returns a row. SUM is null when nothing matches, so
                            // Pending then keeps its default.
                            if (!oRdr.IsDBNull(0)) oData.Count = Convert.ToInt32(oRdr[0]);
                            if (!oRdr.IsDBNull(1)) oData.Pending = Convert.ToDouble(oRdr[1]);
                        }
                    }
                }

                // The inner query numbers all matching receipts from 1, newest first. The outer
                // WHERE keeps row numbers from Initial to MaxCount, both included, so Initial 21
                // and MaxCount 40 return the second page of 20.
                sSql = "SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, oRecpt.[RemarkID], oRecpt.[UserID], oRecpt.[BankID], oRecpt.[Source], oRecpt.[Status],  ";
                sSql += " oRecpt.[Amount], oRecpt.[Currency], oRecpt.[UTR], oRecpt.[Receipt], oRecpt.[Agent],oRecpt.[PayID],oUser.[Email],oUser.[First],oUser.[Last],oBank.[Bank], oRecpt.[Reference], oRecpt.[Timestamp], oUser.[UserCode] ";
                // Value 2 adds LastClntCount and value 1 adds LastAdmCount as column 19. Other
                // positive values join the remarks table but add no column.
                if (iInfo == 2) sSql += " , oRemarkObj.LastClntCount ";
                if (iInfo == 1) sSql += "  , oRemarkObj.LastAdmCount ";

                sSql += "from tbl_Trans_Manual_Recpt oRecpt with (nolock), tbl_Users oUser with (nolock), ";
                sSql += "   tbl_Trans_Bank oBank with (nolock) " + (iInfo > 0 ? ", tbl_Cfg_Remarks oRemarkObj with (nolock) " : "") + "where oRecpt.[UserID] = oUser.[ProfileID] and oRecpt.[BankID] = oBank.[BankID] ";
                // Same join condition as the count query, so the totals and the page are drawn
                // from the same rows.
                if (iInfo > 0) sSql += " and oRecpt.[RemarkID] = oRemarkObj.RemarkID";
                if (oType != FILTER_TYPE.NONE)
                {
                    if (oType == FILTER_TYPE.EMAIL) sSql = sSql + " and oUser.[Email] LIKE '%' + @Value + '%'";
                    if (oType == FILTER_TYPE.PHONE) sSql = sSql + " and oUser.[Phone] LIKE '%' + @Value + '%'";
                    if (oType == FILTER_TYPE.NAME_EN) sSql = sSql + " and oUser.[First] LIKE '%' + @Value + '%'";
                    if (oType == FILTER_TYPE.NAME_ARABIC) sSql = sSql + " and oUser.[UserCode] LIKE '%' + @Value + '%'";
                }
                if (iStatus > 0) sSql = sSql + " and oRecpt.[Status] = " + iStatus.ToString();
                if (iRemark > 0) sSql = sSql + " and oBank.[BankID] = " + iRemark.ToString();
                sSql += " and oRecpt.Timestamp > @dtFrom and oRecpt.Timestamp < @dtTo  ";
                // The page bounds are numbers and are written into the SQL text.
                sSql = sSql + " ) t WHERE RowNr BETWEEN " + oParam.Initial.ToString() + " AND " + oParam.MaxCount.ToString();
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@dtFrom", oParam.dtFrom);
                    oCmd.Parameters.Add("@dtTo", oParam.dtTo);
                    if (oType != FILTER_TYPE.NONE) oCmd.Parameters.Add("@Value", oValue);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        while (oRdr.Read())
                        {
                            // Column 0 is RowNr, which ROW_NUMBER always fills, so this check
                            // passes for every row returned.
                            if (!oRdr.IsDBNull(0))
                            {
                                WLT_MANUAL_TRANS oTx = new WLT_MANUAL_TRANS();
                                // Indexes start at 1 because column 0 is RowNr. The order here
                                // must follow the select list above.
                                oTx.RemarkID = Convert.ToInt32(oRdr.GetValue(1));
                                oTx.UserID = Convert.ToInt32(oRdr.GetValue(2));
                                oTx.BankID = Convert.ToInt32(oRdr.GetValue(3));
                                oTx.Source = (WLT_TRANS_SOURCE)Convert.ToInt32(oRdr.GetValue(4));
                                oTx.Status = (STATUS)Convert.ToInt32(oRdr.GetValue(5));
                                oTx.Amount = Convert.ToDouble(oRdr.GetValue(6));
                                oTx.Currency = Convert.ToString(oRdr.GetValue(7));
                                oTx.UTR = Convert.ToString(oRdr.GetValue(8));
                                oTx.Receipt = Convert.ToString(oRdr.GetValue(9));
                                oTx.Agent = Convert.ToInt32(oRdr.GetValue(10));
                                oTx.PayId = Convert.ToInt32(oRdr.GetValue(11));
                                oTx.Email = Convert.ToString(oRdr.GetValue(12));

                                string sFirst = Convert.ToString(oRdr.GetValue(13));
                                string sLast = Convert.ToString(oRdr.GetValue(14));
                                // Convert.ToString turns a null column into empty text, so a
                                // missing last name yields the first name followed by a space.
                                oTx.UserName = sFirst + " " + sLast;
                                oTx.BankName = Convert.ToString(oRdr.GetValue(15));
                                oTx.Reference = Convert.ToString(oRdr.GetValue(16));
                                DateTime dtTime = Convert.ToDateTime(oRdr.GetValue(17));
                                oTx.Timestamp = dtTime.ToString("yyyy-MM-dd HH:mm:ss");
                                oTx.UserCode = Convert.ToString(oRdr.GetValue(18));
                                // Column 19 exists only when iInfo selected one of the two count
                                // columns above.
                                if (iInfo > 0) oTx.UnReadCount = Convert.ToInt32(oRdr.GetValue(19));
                                oData.oTrans.Add(oTx);
                            }
                        }
                    }
                }
            }
            catch (Exception oEX)
            {
                oLogMsg.logMsg("GET_ADM_MANUAL_TRANS_RECEIPT " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oData;
        }

        /// <summary>
        /// Sets the status of the manual deposit found by PayID. When the new status is APPROVED,
        /// it first posts a wallet deposit and stores its ledger id. A null oUpdt throws on first
        /// use, which the catch logs, and Result stays false.
        /// </summary>
        public Ret_BOOL UPDT_WLT_MANUAL_DEP_REQ(WLT_ADM_MANUAL_DEPT_STATUS oUpdt)
        {
            Ret_BOOL oRet = new Ret_BOOL();
            oRet.Result = false;
            try
            {
                string sBankRef = "";
                int iBankID = 0;
                int iSrc = 0;
                int iRemark = 0;
                int iDealer = 0;
                long ledgerID = 0;
                int iCnt = 0;
                // Only the DeptSrcID and UserID columns are used afterwards: iSrc gates the
                // update, and iDealer picks the sender account.
                string sSql = "Select UTR, DeptSrcID, [Status], RemarkID, UserID from tbl_WLT_Manual_Dept with (nolock) where PayID = @PayID ";
                using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                {
                    oCmd.Parameters.Add("@PayID", oUpdt.PayID);
                    using (SqlDataReader oRdr = oCmd.ExecuteReader())
                    {
                        if (oRdr.Read())
                        {
                            if (!oRdr.IsDBNull(0))
                            {
                                sBankRef = Convert.ToString(oRdr.GetValue(0));
                                iSrc = Convert.ToInt32(oRdr.GetValue(1));
                                iBankID = Convert.ToInt32(oRdr.GetValue(2));
                                iRemark = Convert.ToInt32(oRdr.GetValue(3));
                                iDealer = Convert.ToInt32(oRdr.GetValue(4));
                            }
                        }
                    }
                }

                // An unknown PayID, or a row whose DeptSrcID is not positive, leaves iSrc at 0 and
                // ends with the invalid-receipt message.
                if (iSrc > 0)
                {
                    // Counts approved rows that have the new TransRef from the request and the
                    // same source. The row being updated is included, so approving again with the
                    // same UTR finds 1 and is refused.
                    sSql = "Select count(*) from tbl_WLT_Manual_Dept with (nolock) where UTR = @UTR and DeptSrcID = @DeptID and [Status] = @Approved";
                    using (SqlCommand oCmd = new SqlCommand(sSql, oConnection))
                    {
                        oCmd.Parameters.Add("@UTR", oUpdt.TransRef);
                        oCmd.Parameters.Add("@DeptID", iSrc);
                        oCmd.Parameters.Add("@Approved", (int)STATUS.APPROVED);
                        using (SqlDataReader oRdr = oCmd.ExecuteReader())
                        {
                            if (oRdr.Read())
                            {
                                if (!oRdr.IsDBNull(0)) iCnt = Convert.ToInt32(oRdr.GetValue(0));
                            }
                        }
                    }
                    // The update proceeds only when no approved row with this UTR and source exists.
                    if (iCnt <= 0)
                    {
                        bool isDone = false;
                        // Only approval moves money. Any other status skips the transaction and
                        // goes straight to the update with LedgerID 0.
                        if (oUpdt.oStatus == STATUS.APPROVED)
                        {
                            CMT_TRANS_REQ oTxReq = new CMT_TRANS_REQ();
                            oTxReq.Amount = oUpdt.Amt;
                            oTxReq.ReceiptID = "";
                            oTxReq.Remarks = "";
                            oTxReq.Type = CMT_TRANS_TYPE.DEPOSIT;
                            // The sender is the account tagged BALANCE of the user in the deposit
                            // row's UserID column.
                            CMT_USER_ACCOUNT_INFO oPdt = GET_USER_ACCOUNT_BY_TAG(iDealer, "BALANCE");
                            oTxReq.SenderID = oPdt.Account; // Bank balance
                            oTxReq.ReceiptID = "";
                            CMT_TRANS_RESP oTxRes = MAKE_WALLET_TRANS_INSTANT(oTxReq);
                            // Success is judged only by a non-empty TransRef. LedgerID is kept to
                            // be written into the deposit row.
                            if (oTxRes.TransRef.Length > 0)
                            {
                                isDone = true;
                                ledgerID = oTxRes.LedgerID;
                            }
                        }
                        else isDone = true;
                        if (isDone)
                        {
                            // Amount is rewritten only when a positive Amt is sent. With Amt 0 the
                            // stored amount is kept, while an approval still posts a transaction
                            // for 0.
                            string sTime = oUpdt.Amt > 0 ? " , Amount = @Amt " : "";
                            string sSql2 = "Update tbl_WLT_Manual_Dept set [Status] = @Status, UTR = @UTR, LedgerID = @LedgerID " + sTime + " where PayID = @PayID ";
                            using (SqlCommand oCmd = new SqlCommand(sSql2, oConnection))
                            {
                                oCmd.Parameters.Add("@Status", (int)oUpdt.oStatus);
                                oCmd.Parameters.Add("@UTR", oUpdt.TransRef);
                                oCmd.Parameters.Add("@PayID", oUpdt.PayID);
                                // Stays 0 for non-approved statuses, which clears any earlier
                                // ledger link on the row.
                                oCmd.Parameters.Add("@LedgerID", ledgerID);
                                if (oUpdt.Amt > 0) oCmd.Parameters.Add("@Amt", oUpdt.Amt);
                                // The wallet deposit has already been posted at this point. If
                                // this update throws, the money has moved, the row keeps its old
                                // status, and Result stays false.
                                oCmd.ExecuteNonQuery();

                                oRet.Result = true;
                                oRet.MSG_USER = "Transaction status updated ";
                            }
                        }
                        else
                        {
                            oRet.MSG_USER = "Failed to make wallet deposit";
                        }
                    }
                    else
                    {
                        // Reached when the duplicate check finds an approved row with this UTR and
                        // source. Nothing is posted or updated.
                        oRet.MSG_USER = "Transaction already been added approved approved ";
                    }
                }
                else
                {
                    oRet.MSG_USER = "Invalid deposit receipt has been uploaded ";
                }
            }
            catch (Exception oEX)
            {
                oLogMsg.logMsg("UPDT_WLT_MANUAL_DEP_REQ " + oEX.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRet;
        }
    }
}
