/*
 * Keeps a user's outgoing transfers, withdrawal pay sources and internal ledger-to-ledger transfer
 * rows in SQL Server, and creates cash cards funded from a wallet account. Every database method
 * runs on the shared oConnection field, reopening it through InitializeDB when it is not open.
 * Each method catches its own exceptions, logs them through oLogMsg and returns a result object
 * instead of throwing, so callers must check Result. Cash card creation chains several steps:
 * account lookup in ht_User_Account_Info, balance validation, a debit ledger row, the card row,
 * the balance entry, then an email and a callback.
 */
using GenerateRefLib;
using LoggerNxLib;
using MailerNxLib;
using Newtonsoft.Json;
using RemarkLib;
using STRUCT_MASTER;
using StructNxLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Deletes one withdrawal pay source, but only when a row matches both the profile and the
        /// withdrawal ID. Matching on both columns means a caller cannot remove another profile's
        /// source by its ID alone.
        /// </summary>
        public Ret_BOOL DEL_USER_WDRAW_PAY_SOURCE(string Key, int ProfileID, int UserWdrawID)
        {

            Ret_BOOL oRetObj = new Ret_BOOL();
            // Result starts false, so every early exit and every caught exception reports failure
            // unless a later step sets it true.
            oRetObj.Result = false;
            try
            {

                // Reopens the shared connection before the first command; the other methods in
                // this class run the same check.
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int Count = 0;

                // The count runs WITH (NOLOCK), so it can see uncommitted rows; it only decides
                // whether the delete runs or the not-exist message is returned.
                string sql_Select = "Select count(*) from tbl_User_WDraw with (nolock) where LoginID = @profileID and UserWdrawID = @userWdrawID ";
                using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                {
                    cmd.Parameters.Add("@profileID", ProfileID);
                    cmd.Parameters.Add("@userWdrawID", UserWdrawID);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0)) Count = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                // A zero count skips the delete and returns Result false with the not-exist
                // message rather than running a delete that would affect no rows.
                if (Count > 0)
                {
                    string sql = " DELETE FROM tbl_User_WDraw  WHERE LoginID = @profileID and UserWdrawID = @userWdrawID ";
                    using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                    {

                        cmd.Parameters.Add("@profileID", ProfileID);
                        cmd.Parameters.Add("@userWdrawID", UserWdrawID);

                        cmd.ExecuteNonQuery();
                        oRetObj.Result = true;
                        oRetObj.MSG_USER = " USER WDRAW PAY SOURCE Deleted successfully ";
                    }
                }
                else
                {
                    oRetObj.MSG_USER = " ProfileID/UserWdrawID Not Exist  ";
                }
            }
            catch (Exception Exp)
            {
                // The exception text is only logged; the caller gets Result false and a generic
                // message.
                oLogMsg.logMsg("DEL_USER_WDRAW_PAY_SOURCE: " + Exp.Message.ToString(), LogItemSeverity.Error);
                oRetObj.MSG_USER = "Failed to delete withdraw source ";
            }

            return oRetObj;
        }
                

            /// <summary>
            /// Upserts an outgoing transfer keyed on TransID. If no row has that TransID a new row
            /// is inserted; otherwise every column except CreatedOn is overwritten from oTrans.
            /// </summary>
            public Ret_BOOL ADD_USER_OUT_TRANS(CMT_USER_OUT_TRANS oTrans)
            {
                Ret_BOOL oRetObj = new Ret_BOOL();
                oRetObj.Result = false;
                try
                {
                    // A null argument returns Result false with no message and no database call.
                    if (oTrans == null) return oRetObj;
                    if (oConnection.State != ConnectionState.Open) InitializeDB();

                    // The creation time is stored in UTC.
                    DateTime now = DateTime.Now.ToUniversalTime();
                    int Count = 0;
                    // An existence check by TransID picks between insert and update; for example
                    // TransID 0, when no row carries it, takes the insert branch.
                    string sql_Select = "Select count(*) from tbl_User_Out_Trans with (nolock) where TransID = @TransID ";
                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        cmd.Parameters.Add("@TransID", oTrans.TransID);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (!reader.IsDBNull(0)) Count = Convert.ToInt32(reader.GetValue(0));
                            }
                        }
                    }
                    if (!(Count > 0))
                    {
                        // TransID is not in the insert column list, so the table assigns it and
                        // the TransID on oTrans is not written.
                        string sql = "INSERT INTO tbl_User_Out_Trans (LoginID, LedgerID, TransType, Dept_WDrawID, [Status], Reserve1, Reserve2, Reserve3, Reserve4, Reserve5, Reserve6, CreatedOn, Reserve7, Reserve8, Reserve9, Reserve10)";
                        sql += "VALUES (@loginId, @ledgerID, @oTransType, @dept_WDraw_ID, @status, @reserve1, @reserve2, @reserve3, @reserve4, @reserve5, @reserve6, @createdOn, @reserve7, @reserve8, @reserve9, @reserve10); SELECT @@IDENTITY as TransID";
                        using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                        {
                            cmd.Parameters.Add("@loginId", oTrans.Profile);
                            cmd.Parameters.Add("@ledgerID", oTrans.LedgerID);
                            cmd.Parameters.Add("@oTransType", oTrans.oTransType);
                            cmd.Parameters.Add("@dept_WDraw_ID", oTrans.Dept_WDraw_ID);
                            cmd.Parameters.Add("@status", oTrans.Status);
                            cmd.Parameters.Add("@reserve1", oTrans.Reserve1);
                            cmd.Parameters.Add("@reserve2", oTrans.Reserve2);
                            cmd.Parameters.Add("@reserve3", oTrans.Reserve3);
                            cmd.Parameters.Add("@reserve4", oTrans.Reserve4);
                            cmd.Parameters.Add("@reserve5", oTrans.Reserve5);
                            cmd.Parameters.Add("@reserve6", oTrans.Reserve6);
                            // CreatedOn is only set here, so the update branch keeps the original
                            // creation time and the row's place in the CreatedOn ordering that
                            // GET_USER_OUT_TRANS pages by.
                            cmd.Parameters.Add("@createdOn", now);
                            cmd.Parameters.Add("@reserve7", oTrans.Reserve7);
                            cmd.Parameters.Add("@reserve8", oTrans.Reserve8);
                            cmd.Parameters.Add("@reserve9", oTrans.Reserve9);
                            cmd.Parameters.Add("@reserve10", oTrans.Reserve10);
                            cmd.ExecuteNonQuery();
                            oRetObj.Result = true;
                            oRetObj.MSG_USER = "USER_OUT_TRANS Created successfully";

                        }
                    }
                    else
                    {
                        // Every column except TransID and CreatedOn is replaced, so fields left
                        // unset on oTrans overwrite the stored values.
                        string sql = "UPDATE tbl_User_Out_Trans SET LoginID = @loginId, LedgerID = @ledgerID, TransType = @oTransType, Dept_WDrawID = @dept_WDraw_ID, [Status] = @status, Reserve1 = @reserve1,Reserve2 = @reserve2, Reserve3 = @reserve3, Reserve4 = @reserve4, Reserve5 = @reserve5, Reserve6 = @reserve6, Reserve7 = @reserve7, Reserve8 = @reserve8, Reserve9 = @reserve9, Reserve10 = @reserve10  where TransID = @TransID ";
                        using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                        {
                            cmd.Parameters.Add("@TransID", oTrans.TransID);
                            cmd.Parameters.Add("@loginId", oTrans.Profile);
                            cmd.Parameters.Add("@ledgerID", oTrans.LedgerID);
                            cmd.Parameters.Add("@oTransType", oTrans.oTransType);
                            cmd.Parameters.Add("@dept_WDraw_ID", oTrans.Dept_WDraw_ID);
                            cmd.Parameters.Add("@status", oTrans.Status);
                            cmd.Parameters.Add("@reserve1", oTrans.Reserve1);
                            cmd.Parameters.Add("@reserve2", oTrans.Reserve2);
                            cmd.Parameters.Add("@reserve3", oTrans.Reserve3);
                            cmd.Parameters.Add("@reserve4", oTrans.Reserve4);
                            cmd.Parameters.Add("@reserve5", oTrans.Reserve5);
                            cmd.Parameters.Add("@reserve6", oTrans.Reserve6);
                            cmd.Parameters.Add("@reserve7", oTrans.Reserve7);
                            cmd.Parameters.Add("@reserve8", oTrans.Reserve8);
                            cmd.Parameters.Add("@reserve9", oTrans.Reserve9);
                            cmd.Parameters.Add("@reserve10", oTrans.Reserve10);
                            cmd.ExecuteNonQuery();
                            oRetObj.Result = true;
                            oRetObj.MSG_USER = "USER_OUT_TRANS Updated successfully ";

                        }
                    }


                }
                catch (Exception Exp)
                {
                    // Any SQL or conversion error lands here with Result false.
                    oLogMsg.logMsg("ADD_USER_OUT_TRANS: " + Exp.Message.ToString(), LogItemSeverity.Error);
                    oRetObj.MSG_USER = "Failed to add user transaction";
                }

                return oRetObj;
            }

            /// <summary>
            /// Deletes one outgoing transfer after checking that a matching row exists. The LoginID
            /// parameter is compared with the LoginID column and the ProfileID parameter with the
            /// TransID column.
            /// </summary>
            public Ret_BOOL DEL_USER_OUT_TRANS(string Key, int ProfileID, int LoginID)
            {
                Ret_BOOL oRetObj = new Ret_BOOL();
                oRetObj.Result = false;
                try
                {

                    if (oConnection.State != ConnectionState.Open) InitializeDB();

                    int Count = 0;
                    // Both the count and the delete below use the same two conditions, so a
                    // transfer is found only when it pairs with that LoginID.
                    string sql_Select = "Select count(*) from tbl_User_Out_Trans with (nolock) where LoginID = @loginID and TransID = @profileID ";
                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        cmd.Parameters.Add("@loginID", LoginID);
                        cmd.Parameters.Add("@profileID", ProfileID);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (!reader.IsDBNull(0)) Count = Convert.ToInt32(reader.GetValue(0));
                            }
                        }
                    }

                    // When nothing matches, Result stays false and the not-exist message is
                    // returned.
                    if (Count > 0)
                    {
                        string sql = " DELETE FROM tbl_User_Out_Trans  WHERE LoginID = @loginID and TransID = @profileID ";
                        using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                        {

                            cmd.Parameters.Add("@loginID", LoginID);
                            cmd.Parameters.Add("@profileID", ProfileID);

                            cmd.ExecuteNonQuery();
                            oRetObj.Result = true;
                            oRetObj.MSG_USER = " USER OUT TRANS Deleted successfully ";
                        }
                    }
                    else
                    {
                        oRetObj.MSG_USER = " ProfileID/UserTransID Not Exist  ";
                    }
                }
                catch (Exception Exp)
                {
                    oLogMsg.logMsg("USER_OUT_TRANS " + Exp.Message.ToString(), LogItemSeverity.Error);
                    oRetObj.MSG_USER = "Failed to USER_OUT_TRANS ";
                }

                return oRetObj;
            }

            /// <summary>
            /// Returns one page of outgoing transfers plus the total count for a filter. The count
            /// query runs first; the page query runs only when that count is above zero, and both
            /// build the same WHERE clause from the filter type.
            /// </summary>
            public CMT_USER_OUT_TRANS_ALL GET_USER_OUT_TRANS(WLT_FILTER_INFO oFilter)
            {
                CMT_USER_OUT_TRANS_ALL oRetData = new CMT_USER_OUT_TRANS_ALL();
                oRetData.lstTrans = new List<CMT_USER_OUT_TRANS>();
                try
                {

                    // A null filter returns Count 0 and an empty, non-null list.
                    if (oFilter == null) return oRetData;
                    if (oConnection.State != ConnectionState.Open) InitializeDB();

                    string sql_Select = "select count(*) ";
                    // The inner join to tbl_Users means a transfer whose LoginID has no user row
                    // is neither counted nor listed.
                    sql_Select += " from tbl_User_Out_Trans oTrans with(nolock), tbl_Users oUsers with(nolock) where oUsers.ProfileID = oTrans.LoginID ";
                    // Only the ProfileID, Email and User_Name filter types add a condition; any
                    // other type lists all joined transfers.
                    if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID)
                        sql_Select += " and oTrans.LoginID = @LoginID ";
                    if (oFilter.oFilter == CMT_FILTER_TYPE.Email)
                        sql_Select += " and oUsers.[Email] LIKE '%' + @Value + '%'";
                    if (oFilter.oFilter == CMT_FILTER_TYPE.User_Name)
                        sql_Select += " and oUsers.[NAME] LIKE '%' + @Value + '%'";

                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID)
                        {
                            // Value must convert to an int here; a non-numeric value throws, is
                            // caught and logged, and the caller gets Count 0 and an empty list.
                            int iProf = Convert.ToInt32(oFilter.Value);
                            cmd.Parameters.Add("@LoginID", iProf);
                        }
                        // Email and name filters match any substring through LIKE with the value
                        // bound as a parameter; a null value binds as an empty string, which makes
                        // the pattern '%%' and matches every joined row.
                        if (oFilter.oFilter == CMT_FILTER_TYPE.Email || oFilter.oFilter == CMT_FILTER_TYPE.User_Name)
                            cmd.Parameters.Add("@Value", Convert.ToString(oFilter.Value) ?? "");
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (!reader.IsDBNull(0)) oRetData.Count = Convert.ToInt32(reader.GetValue(0));
                            }

                        }
                    }
                    // With a zero count the page query is skipped and the list stays empty.
                    if (oRetData.Count > 0)
                    {
                        // ROW_NUMBER numbers the filtered rows newest first by CreatedOn, so row 1
                        // is the latest transfer.
                        string sql = " SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oTrans.[CreatedOn] desc) RowNr,oTrans.[TransID], oTrans.[LoginID], oTrans.[LedgerID], oTrans.[TransType], oTrans.[Dept_WDrawID], oTrans.[Status], oTrans.[Reserve1], oTrans.[Reserve2], oTrans.[Reserve3], ";
                        sql += " oTrans.[Reserve4], oTrans.[Reserve5], oTrans.[Reserve6], oTrans.[CreatedOn], oTrans.[Reserve7],  oTrans.[Reserve8], oTrans.[Reserve9], oTrans.[Reserve10] from tbl_User_Out_Trans oTrans with (nolock), tbl_Users oUsers with (nolock) where oUsers.ProfileID = oTrans.LoginID ";
                        if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID)
                        {
                            int iProf = Convert.ToInt32(oFilter.Value);
                            sql += " and oTrans.LoginID = @LoginID ";
                        }
                        if (oFilter.oFilter == CMT_FILTER_TYPE.Email)
                            sql += " and oUsers.[Email] LIKE '%' + @Value + '%'";
                        if (oFilter.oFilter == CMT_FILTER_TYPE.User_Name)
                            sql += " and oUsers.[NAME] LIKE '%' + @Value + '%'";
                        // BETWEEN is inclusive and MaxCount is the last row number, not a page
                        // size: Initial 21 and MaxCount 40 return rows 21 to 40, which is 20 rows,
                        // while Initial 1 and MaxCount 20 return the first 20.
                        sql += " ) t  WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString();
                        using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                        {
                            if (oFilter.oFilter == CMT_FILTER_TYPE.ProfileID)
                            {
                                int iProf = Convert.ToInt32(oFilter.Value);
                                cmd.Parameters.Add("@LoginID", iProf);
                            }
                            if (oFilter.oFilter == CMT_FILTER_TYPE.Email || oFilter.oFilter == CMT_FILTER_TYPE.User_Name)
                                cmd.Parameters.Add("@Value", Convert.ToString(oFilter.Value) ?? "");

                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                // Rows are added in RowNr order as the outer query returns them.
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        // Ordinal 0 is RowNr and 13 is CreatedOn.
                                        CMT_USER_OUT_TRANS UserITC = new CMT_USER_OUT_TRANS();
                                        UserITC.TransID = Convert.ToInt32(reader.GetValue(1));
                                        UserITC.Profile = Convert.ToInt32(reader.GetValue(2));
                                        UserITC.LedgerID = Convert.ToInt64(reader.GetValue(3));
                                        // The stored integers are cast straight to the enums, so a
                                        // value the enum does not name still casts without error.
                                        UserITC.oTransType = (CMT_DEBIT_CREDIT)Convert.ToInt32(reader.GetValue(4));
                                        UserITC.Dept_WDraw_ID = Convert.ToInt32(reader.GetValue(5));
                                        UserITC.Status = (CMT_STATUS)Convert.ToInt32(reader.GetValue(6));
                                        // Reserve columns are read with ToString, so a NULL column
                                        // comes back as an empty string rather than null.
                                        UserITC.Reserve1 = reader.GetValue(7).ToString();
                                        UserITC.Reserve2 = reader.GetValue(8).ToString();
                                        UserITC.Reserve3 = reader.GetValue(9).ToString();
                                        UserITC.Reserve4 = reader.GetValue(10).ToString();
                                        UserITC.Reserve5 = reader.GetValue(11).ToString();
                                        UserITC.Reserve6 = reader.GetValue(12).ToString();
                                        UserITC.Reserve7 = reader.GetValue(14).ToString();
                                        UserITC.Reserve8 = reader.GetValue(15).ToString();
                                        UserITC.Reserve9 = reader.GetValue(16).ToString();
                                        UserITC.Reserve10 = reader.GetValue(17).ToString();
                                        oRetData.lstTrans.Add(UserITC);
                                    }
                                }
                            }
                        }
                    }
                }

                catch (Exception Exp)
                {
                    // An error after some rows were read keeps them: the caller can get a partial
                    // list with the full Count.
                    oLogMsg.logMsg("GET_USER_OUT_TRANS: " + Exp.Message.ToString(), LogItemSeverity.Error);
                }

                return oRetData;
            }


            /// <summary>
            /// Records an internal transfer between a sending and a receiving ledger, stamped with
            /// the current UTC time.
            /// </summary>
            public Ret_BOOL ADD_USER_ITC_LEDGER(CMT_USER_ITC oUserITC)
            {
                Ret_BOOL oRetObj = new Ret_BOOL();
                oRetObj.Result = false;
                try
                {

                    if (oUserITC == null) return oRetObj;
                    if (oConnection.State != ConnectionState.Open) InitializeDB();

                    // Every new row gets status 1; UPDATE_USER_ITC_LEDGER changes it later.
                    int Status = 1;
                    DateTime now = DateTime.Now.ToUniversalTime();

                    // No duplicate check is made, so two calls with the same ledger pair insert
                    // two rows.
                    string sql = "Insert into tbl_Internal_Transfer ([Timestamp], [LedgerId_Send], [LedgerId_Recv], [Status]) values (@Timestamp, @LedgerId_Send, @LedgerId_Recv, @Status)";
                    using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                    {
                        cmd.Parameters.Add("@Timestamp", now);
                        cmd.Parameters.Add("@LedgerId_Send", oUserITC.LedgerFrom);
                        cmd.Parameters.Add("@LedgerId_Recv", oUserITC.LedgerTo);
                        cmd.Parameters.Add("@Status", Status);
                        cmd.ExecuteNonQuery();
                        oRetObj.Result = true;
                        oRetObj.MSG_USER = "ITC Ledger added successfully ";
                    }
                }
                catch (Exception Exp)
                {
                    // On failure only the log gets the reason; Result stays false and MSG_USER is
                    // left unset.
                    oLogMsg.logMsg("ADD_USER_ITC_LEDGER " + Exp.Message.ToString(), LogItemSeverity.Error);
                }

                return oRetObj;
            }

            /// <summary>
            /// Sets the status on internal transfer rows for a sender and receiver ledger pair,
            /// after a count confirms at least one exists.
            /// </summary>
            public Ret_BOOL UPDATE_USER_ITC_LEDGER(CMT_USER_ITC_STATUS oITC_Status)
            {
                Ret_BOOL oRetObj = new Ret_BOOL();
                oRetObj.Result = false;
                try
                {

                    if (oITC_Status == null) return oRetObj;
                    if (oConnection.State != ConnectionState.Open) InitializeDB();
                    int Count = 0;
                    // With no matching pair the method returns Result false without a message.
                    string sql_Select = "select count(*) from tbl_Internal_Transfer with (nolock) where LedgerId_Send = @LedgerId_Send and LedgerId_Recv = @LedgerId_Recv";
                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        cmd.Parameters.Add("@LedgerId_Send", oITC_Status.LedgerFROM);
                        cmd.Parameters.Add("@LedgerId_Recv", oITC_Status.LedgerTO);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (!reader.IsDBNull(0)) Count = Convert.ToInt32(reader.GetValue(0));
                            }
                        }
                    }
                    if (Count > 0)
                    {
                        int Status = (int)oITC_Status.Status;
                        DateTime now = DateTime.Now.ToUniversalTime();                      
                        // The update matches on the ledger pair alone, so every row sharing that
                        // pair takes the new status.
                        string sql = " Update tbl_Internal_Transfer set [Status] = @Status where LedgerId_Send = @LedgerId_Send and LedgerId_Recv = @LedgerId_Recv";
                        using (SqlCommand cmd = new SqlCommand(sql, oConnection))
                        {
                            cmd.Parameters.Add("@LedgerId_Send", oITC_Status.LedgerFROM);
                            cmd.Parameters.Add("@LedgerId_Recv", oITC_Status.LedgerTO);
                            cmd.Parameters.Add("@Status", Status);
                            cmd.ExecuteNonQuery();
                            oRetObj.Result = true;
                            oRetObj.MSG_USER = "ITC Ledger added successfully ";
                        }
                    }


                }
                catch (Exception Exp)
                {
                    oLogMsg.logMsg("ADD_USER_ITC_LEDGER " + Exp.Message.ToString(), LogItemSeverity.Error);
                }
                return oRetObj;
            }

            public Ret_BOOL ADD_USER_OUT_TRANS(CMT_USER_ITC_INFO oUser_ITC)
            {
                Ret_BOOL oRetObj = new Ret_BOOL();
                oRetObj.Result = false;

                return oRetObj;
            }

            /// <summary>
            /// Builds a random cash card reference of 16 characters drawn from the alphabet in
            /// chars, written as four blocks of four separated by single spaces, 19 characters in
            /// all.
            /// </summary>
            private string GENERATE_CASH_CARD_REF()
            {
                var chars = "ABCDEFGHIJKLNOPRSTY1234567890";
                string Ref_Num = "";
                try
                {

                    // Four random bytes are drawn per character from the cryptographic generator.
                    var stringChars = new char[16];
                    var buffer = new byte[4];

                    using (var rng = new RNGCryptoServiceProvider())
                    {
                        for (int i = 0; i < stringChars.Length; i++)
                        {
                            rng.GetBytes(buffer);
                            // Each 4-byte value is read as an unsigned int and reduced modulo the
                            // alphabet length of 29; a value of 100 gives 100 % 29 = 13, which
                            // picks 'O'.
                            stringChars[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                        }
                    }
                    var tmp = new string(stringChars);
                    tmp = tmp.ToLower();
                    // After the two case conversions the reference is upper case.
                    tmp = tmp.ToUpper();
                    var blocka = tmp.Substring(0, 4);
                    var blockb = tmp.Substring(4, 4);
                    var blockc = tmp.Substring(8, 4);
                    var blockd = tmp.Substring(12, 4);

                    // The spaces are part of the returned string, so anything that stores or
                    // compares the reference must keep them.
                    Ref_Num = blocka + " " + blockb + " " + blockc + " " + blockd;


                }
                catch (Exception Exp)
                {
                    // If anything fails, the empty string set at the start is returned.
                    oLogMsg.logMsg("GENERATE_CASH_CARD_REF: " + Exp.Message.ToString(), LogItemSeverity.Error);
                }
                return Ref_Num;
            }

            /// <summary>
            /// Creates a cash card funded from a wallet account and returns the string produced by
            /// CREATE_CASH_CARD_Callback. The account must be cached in ht_User_Account_Info,
            /// belong to the requesting profile and pass VALIDATE_USER_ACCOUNT for the amount. A
            /// debit ledger row is then added, the card is stored, the balance entry is made and a
            /// creation email is sent, each step running only when the one before it succeeded.
            /// </summary>
            public async Task<string> CREATE_CASH_CARD(CMT_CASH_CARD oCashCard_Req)
            {
                CASH_CARD_DETAILS oRetObj = new CASH_CARD_DETAILS();
                oRetObj.Result = false;
                try
                {
                    if (oConnection.State != ConnectionState.Open) InitializeDB();
                    string Account = "";
                    CMT_STATUS Status = 0;
                    CMT_SOURCE Source = CMT_SOURCE.API;
                    string Reference = "";
                    string CreatedOn = "";
                    string name = "";
                    string Email = "";

                    // Reads the newest TransType 4 ledger row for the account joined with its
                    // owner into the local variables below; when no row matches they keep their
                    // starting values.
                    string sql_Select = "Select top 1 oSubMaster.[Account], oSubMaster.[Status], oSubMaster.[Source], oSubMaster.[Reference],oSubMaster.[CreatedOn],oMaster.[First],oMaster.[Email]";
                    sql_Select += " from tbl_UserLedger oSubMaster with (nolock), tbl_Users oMaster with (nolock)";
                    sql_Select += " where oMaster.[ProfileID] = oSubMaster.LoginId and oSubMaster.[Account] =@Account and [TransType] =4 order by CreatedOn DESC";
                    using (SqlCommand cmd = new SqlCommand(sql_Select, oConnection))
                    {
                        cmd.Parameters.Add("@Account", oCashCard_Req.Account);
                        cmd.Parameters.Add("@ProfileID", oCashCard_Req.ProfileID);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                if (!reader.IsDBNull(0))
                                {
                                    Account = Convert.ToString(reader.GetValue(0));
                                    Status = (CMT_STATUS)(Convert.ToInt32(reader.GetValue(1)));
                                    Source = (CMT_SOURCE)(Convert.ToInt32(reader.GetValue(2)));
                                    Reference = Convert.ToString(reader.GetValue(3));
                                    DateTime dtCreatedOn = Convert.ToDateTime(reader.GetValue(4));
                                    CreatedOn = dtCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                                    name = Convert.ToString(reader.GetValue(5));
                                    Email = Convert.ToString(reader.GetValue(6));
                                }
                            }
                        }
                    }

                    // The account must be present in the in-memory ht_User_Account_Info table;
                    // otherwise the call fails with an invalid-account message and touches no
                    // further data.
                    if (ht_User_Account_Info.Contains(oCashCard_Req.Account))
                    {
                        CMT_USER_ACCOUNT_INFO oAccountObj = (CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oCashCard_Req.Account];
                        // The cached account's Login must equal the requesting ProfileID, so one
                        // profile cannot spend another's account.
                        if (oAccountObj.Login == oCashCard_Req.ProfileID)
                        {

                            CMT_PARAM_USER_ACCOUNT_VALIDATE oValid = new CMT_PARAM_USER_ACCOUNT_VALIDATE();
                            oValid.Account = oCashCard_Req.Account;
                            oValid.ValidateAmt = oCashCard_Req.Amount;
                            oValid.Profile = oCashCard_Req.ProfileID;
                            
                            // A false validation result is reported to the caller as insufficient
                            // balance.
                            if (VALIDATE_USER_ACCOUNT(oValid).Result)
                            {
                                // The debit ledger row is Approved with zero fee and cashcard
                                // remarks; its amount is the full card amount.
                                CMT_USER_TRANS oLedger_From = new CMT_USER_TRANS();
                                oLedger_From.Account = oCashCard_Req.Account;
                                oLedger_From.Status = CMT_STATUS.Approved;
                                oLedger_From.Amount = oCashCard_Req.Amount;
                                oLedger_From.Source = CMT_SOURCE.Client;
                                oLedger_From.Trans_Source = CMT_DEBIT_CREDIT.Debit;
                                oLedger_From.Fee = 0;
                                oLedger_From.LoginId = oCashCard_Req.ProfileID;
                                // The transaction reference is reused in the card's remarks, which
                                // link the card back to this ledger row.
                                oLedger_From.Reference = GET_TRANS_REFERENCE();
                                oLedger_From.Remarks_Admin = "Cashcard";
                                oLedger_From.Remarks_Client = oCashCard_Req.Remarks;
                                oLedger_From.Remarks_Trans = "CC";
                                oLedger_From.Trans_type = CMT_TRANS_TYPE.Cashcard;

                                // A result above zero is the new ledger row ID; at zero or below
                                // the card step is skipped and the method returns Result false
                                // with no message.
                                Ret_BIGINT_W oRet_BIG_FROM = ADD_USER_LEDGER(oLedger_From);
                                if (oRet_BIG_FROM.Result > 0)
                                {
                                    // The card starts Pending with CC_CreatedTo 0 and
                                    // LedgerID_From pointing at the debit row, and takes its
                                    // currency from the cached account.
                                    CMT_CASH_CARD_INFO oCC_Info = new CMT_CASH_CARD_INFO();
                                    oCC_Info.Status = CMT_STATUS.Pending;
                                    oCC_Info.Amount = oCashCard_Req.Amount;
                                    oCC_Info.Remarks = "Cashcard #" + oLedger_From.Reference;
                                    oCC_Info.LedgerID_From = oRet_BIG_FROM.Result;
                                    oCC_Info.Cashcard = GENERATE_CASH_CARD_REF();
                                    oCC_Info.CC_CreatedFrom = oCashCard_Req.ProfileID;
                                    oCC_Info.CC_CreatedTo = 0;
                                    oCC_Info.Currency = oAccountObj.Currency;
                                    oCC_Info.Pin = oCashCard_Req.Pin;
                                    oCC_Info.Source_CreatedBy = oCashCard_Req.Source;
                                    // ADD_CASH_CARD_DB's result replaces oRetObj, so its Result
                                    // and message are what the caller sees unless the later steps
                                    // overwrite MSG_USER.
                                    oRetObj = ADD_CASH_CARD_DB(oCC_Info);
                                    oRetObj.Amount = oCC_Info.Amount;
                                    oRetObj.Currency = oCC_Info.Currency;
                                    oRetObj.Cashcard = oCC_Info.Cashcard;

                                    // This entry debits the account balance by the card amount.
                                    CMT_PARAM_USER_TRANS oUserTrans = new CMT_PARAM_USER_TRANS();
                                    oUserTrans.Accouunt = oCashCard_Req.Account;
                                    oUserTrans.Amount = oCashCard_Req.Amount;
                                    oUserTrans.Status = CMT_STATUS.Approved;
                                    oUserTrans.Profile = oCashCard_Req.ProfileID;
                                    oUserTrans.Trans_Type = CMT_DEBIT_CREDIT.Debit;

                                    // The balance is debited only once the card is stored.
                                    Ret_BOOL oRetObjTrans = oRetObj.Result ? MAKE_TRANS_ENTRY(oUserTrans) : new Ret_BOOL();

                                    // A false result here covers both a card that could not be
                                    // stored and a balance entry that failed; either way the email
                                    // is skipped.
                                    if (oRetObjTrans.Result == true)
                                    {
                                        oRetObj.MSG_USER = "You cash card been created ";
                                        oLogMsg.logMsg("CREATE_CASH_CARD " + oRetObj.MSG_USER.ToString(), LogItemSeverity.Error);

                                        // GET_CREATEDON supplies the time, first name and email
                                        // address used in the message.
                                        MG_DETAILS date_Time = GET_CREATEDON(oCashCard_Req.ProfileID);

                                        MAILER_PARAM oMailer;
                                        oMailer = new MAILER_PARAM();
                                        // The template maps placeholder tokens to this card's
                                        // time, remarks, account, amount, currency and user name.
                                        Hashtable oTemplate = new Hashtable();
                                        oTemplate.Add("[#TIME]", date_Time.CreatedOn);
                                        oTemplate.Add("[#REFERENCE]", oCC_Info.Remarks);
                                        oTemplate.Add("[#WLT_ACCOUNT]", oCashCard_Req.Account);
                                        oTemplate.Add("[#AMOUNT]", oCashCard_Req.Amount);
                                        oTemplate.Add("[#CURRENCY]", oAccountObj.Currency);
                                        oTemplate.Add("[#User_Name]", date_Time.First);

                                        oMailer.lstTo = new List<string>();
                                        oMailer.lstCc = new List<string>();
                                        oMailer.lstBcc = new List<string>();
                                        oMailer.lstTo.Add(date_Time.User_Email);

                                        oMailer.htTemplate = new Hashtable();
                                        oMailer.htTemplate = oTemplate;
                                        oMailer.MailType = "WLT_CASHCARD_CREATE";
                                        // The email goes to the user's address only, as type
                                        // WLT_CASHCARD_CREATE with Dealer fixed at 1001.
                                        oMailer.Dealer = 1001;
                                        oMailerObj.MAKE_EMAIL(oMailer);
                                    }
                                    else
                                    {
                                        oRetObj.MSG_USER = "Failed to redeem cash card";
                                        oLogMsg.logMsg("CREATE_CASH_CARD " + oRetObj.MSG_USER.ToString(), LogItemSeverity.Error);

                                    }

                                }
                            }
                            else
                            {
                                // No ledger row or card has been written on this path.
                                oRetObj.Result = false;
                                oRetObj.MSG_USER = "You do not have enough balance to create cash card";
                                oLogMsg.logMsg("CREATE_CASH_CARD " + oRetObj.MSG_USER.ToString(), LogItemSeverity.Error);
                            }
                        }
                        else
                        {
                            // Result is still false from initialisation, so only the message is
                            // set.
                            oRetObj.MSG_USER = "Invalid Paramater: Account & Profile does not match ";
                            oLogMsg.logMsg("CREATE_CASH_CARD " + oRetObj.MSG_USER.ToString(), LogItemSeverity.Error);
                        }
                    }
                    else
                    {
                        // The request's account was not in the in-memory account table.
                        oRetObj.Result = false;
                        oRetObj.MSG_USER = "Invalid User account";
                        oLogMsg.logMsg("CREATE_CASH_CARD " + oRetObj.MSG_USER.ToString(), LogItemSeverity.Error);
                    }
                }
                catch (Exception Exp)
                {
                    // An exception leaves oRetObj in whatever state the last completed step left
                    // it, and the method still goes on to the callback.
                    oLogMsg.logMsg("CREATE_CASH_CARD " + Exp.Message.ToString(), LogItemSeverity.Error);
                }

                // The callback runs on every path, including failures and caught exceptions, and
                // its string is the method's return value.
                var response = await CREATE_CASH_CARD_Callback(oCashCard_Req, oRetObj);
                return response;
            }

    }
}
