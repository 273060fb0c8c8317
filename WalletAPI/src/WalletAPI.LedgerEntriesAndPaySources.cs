/*
 * The methods read and change wallet data in SQL Server through the shared oConnection field. They
 * cover a paged admin view of user ledger rows joined to user records, status change and deletion
 * of single ledger rows, and add-or-update, list and delete of each user's deposit and withdraw
 * pay sources. All methods except UPDATE_LEDGER_ENTRY_STATUS call InitializeDB when the connection
 * is not open. The write methods first run a parameterized count or lookup and use its result to
 * choose insert, update, delete or refusal. Exceptions inside each try block are logged through
 * oLogMsg and become a false Ret_BOOL or an empty or partial result.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LoggerNxLib;
using GenerateRefLib;
using StructNxLib;
using RemarkLib;
using CurrencyAPIRate;
using STRUCT_MASTER;
using System.Data;
using System.Net.Http;
using System.Linq;
using MailerNxLib;
using Newtonsoft.Json;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        #region::Admin Ledger Get::

        /// <summary>
        /// Runs two queries with the same filters. The first counts every matching row into Count,
        /// so a caller can size its pager. The second numbers the matching rows newest first and
        /// keeps row numbers Initial through MaxCount, both inclusive and counted from 1, as
        /// lstLedger. MaxCount is the last row number, not a page size: Initial 11 and MaxCount 20
        /// give the 11th to 20th newest rows. A null filter or any failure returns whatever was
        /// built so far.
        /// </summary>
        public CMT_ADM_USER_TRANS_ALL GET_ADM_USER_TRANS(WLT_FILTER_INFO oFilter)
        {
            // The result and its list are created before the try block, so every return path, the
            // catch included, hands back a non-null object with a non-null list.
            CMT_ADM_USER_TRANS_ALL oDataList = new CMT_ADM_USER_TRANS_ALL();
            oDataList.lstLedger = new List<CMT_ADM_USER_TRANS>();
            try
            {
                if (oFilter == null) return oDataList;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                // Any time on the start day becomes 00:00:01 of that day. With the strict
                // greater-than in both queries, rows count from after that second onward.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                // The end becomes 23:59:59 of its day and is compared with less-or-equal, so the
                // last day is included up to that second.
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);
                // Each optional clause ends in "and", so the date clause appended last always
                // closes the WHERE, whichever filter type is chosen.
                string Query = "Select count(*) from tbl_UserLedger oLedger with (nolock) JOIN tbl_Users oUserObj WITH (NOLOCK) ON oLedger.[LoginId] = oUserObj.[ProfileID] where";
                Query = Query + " oLedger.[TransType] = @TransType and ";
                // BYPROFILEID needs Value to parse as an int. Otherwise Convert.ToInt32 throws
                // before the count runs, and the catch returns Count 0 with an empty list.
                if (oFilter.oFilter == CMT_FILTER_TYPE.BYPROFILEID)
                    Query = Query + "  oLedger.[LoginId] = @LoginId and";
                // The count applies the same filters as the page query.
                if (oFilter.oFilter == CMT_FILTER_TYPE.BYEMAIL)
                    Query = Query + "  oUserObj.Email LIKE @Value and";
                // This filter matches on the user's [NAME] column, while the page query returns
                // [First] as the displayed name.
                if (oFilter.oFilter == CMT_FILTER_TYPE.BYCUSTOMERNAME)
                    Query = Query + "  oUserObj.[NAME] LIKE @Value and";
                Query = Query + "  oLedger.CreatedOn > @dtFrom and oLedger.CreatedOn <= @dtTo ";
                using (SqlCommand oCmd = new SqlCommand(Query, oConnection))
                {
                    if (oFilter.oFilter == CMT_FILTER_TYPE.BYPROFILEID)
                    {
                        int LoginId = Convert.ToInt32(oFilter.Value);
                        oCmd.Parameters.Add("@LoginId", SqlDbType.Int).Value = LoginId;
                    }
                    // Value is wrapped in % signs for a contains match, so "ann" matches "joanna".
                    // Any % or _ typed in Value also acts as a LIKE wildcard.
                    if (oFilter.oFilter == CMT_FILTER_TYPE.BYEMAIL || oFilter.oFilter == CMT_FILTER_TYPE.BYCUSTOMERNAME)
                        oCmd.Parameters.Add("@Value", SqlDbType.NVarChar).Value = "%" + oFilter.Value + "%";
                    // The count query binds @TransType while the page query binds @oTransType.
                    // Each command must add the name its own text uses.
                    oCmd.Parameters.Add("@TransType", SqlDbType.Int).Value = oFilter.oTransType;
                    oCmd.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dtFrom;
                    oCmd.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dtTo;

                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        // count(*) always returns exactly one row. The DBNull check only guards
                        // the conversion.
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                oDataList.Count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }

                // The select list fixes the ordinals read below: 0 is RowNr, 1 through 14 are the
                // ledger columns in listed order, 15 is First and 16 is Email. Adding or
                // reordering columns here means shifting every GetValue index.
                string Query1 = (" SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY oLedger.[CreatedOn] DESC) RowNr,oLedger.[LedgerId], oLedger.[LoginId], oLedger.[Account], oLedger.[Status], oLedger.[Source], " +
                " oLedger.[TransType], oLedger.[Amount], oLedger.[Fee], oLedger.[Debit_Credit], oLedger.[Reference], oLedger.[Remarks_Client], oLedger.[Remarks_Admin],  " +
                " oLedger.Remarks_Trans, oLedger.[CreatedOn],oUserObj.[First], oUserObj.[Email] FROM tbl_UserLedger oLedger WITH (NOLOCK) JOIN tbl_Users oUserObj WITH (NOLOCK) ON" +
                " oLedger.[LoginId] = oUserObj.[ProfileID] WHERE oLedger.[TransType] = @oTransType and oLedger.[CreatedOn] > @dtFrom and oLedger.[CreatedOn] <= @dtTo ");
                // The filter clauses below mirror those of the count query. If they differ, Count
                // and the returned page stop describing the same row set.
                if (oFilter.oFilter == CMT_FILTER_TYPE.BYPROFILEID)
                {
                    int LoginId = Convert.ToInt32(oFilter.Value);
                    Query1 = Query1 + " and oLedger.[LoginId] = @LoginId ";
                }
                if (oFilter.oFilter == CMT_FILTER_TYPE.BYEMAIL)
                {
                    Query1 = Query1 + "  and oUserObj.Email LIKE @Value";
                }
                if (oFilter.oFilter == CMT_FILTER_TYPE.BYCUSTOMERNAME)
                {
                    Query1 = Query1 + "  and oUserObj.[NAME] LIKE @Value";
                }
                // The bounds are placed into the SQL as text. BETWEEN includes both ends, and
                // Initial greater than MaxCount yields an empty page while Count stays set.
                Query1 = Query1 + " ) t WHERE RowNr BETWEEN " + oFilter.Initial.ToString() + " AND " + oFilter.MaxCount.ToString() + "";

                using (SqlCommand oCmd1 = new SqlCommand(Query1, oConnection))
                {
                    if (oFilter.oFilter == CMT_FILTER_TYPE.BYPROFILEID)
                    {
                        int LoginId = Convert.ToInt32(oFilter.Value);
                        oCmd1.Parameters.Add("@LoginId", SqlDbType.Int).Value = LoginId;
                    }
                    if (oFilter.oFilter == CMT_FILTER_TYPE.BYEMAIL || oFilter.oFilter == CMT_FILTER_TYPE.BYCUSTOMERNAME)
                        oCmd1.Parameters.Add("@Value", SqlDbType.NVarChar).Value = "%" + oFilter.Value + "%";
                    oCmd1.Parameters.Add("@oTransType", SqlDbType.Int).Value = oFilter.oTransType;
                    oCmd1.Parameters.Add("@dtFrom", SqlDbType.DateTime).Value = dtFrom;
                    oCmd1.Parameters.Add("@dtTo", SqlDbType.DateTime).Value = dtTo;

                    // Rows arrive ordered by RowNr only if the server keeps the inner order. The
                    // outer query has no ORDER BY of its own.
                    using (SqlDataReader oRead1 = oCmd1.ExecuteReader())
                    {
                        while (oRead1.Read())
                        {
                            // Ordinal 0 is RowNr, which ROW_NUMBER always fills, so this check
                            // passes for every row.
                            if (!oRead1.IsDBNull(0))
                            {
                                CMT_ADM_USER_TRANS oObj = new CMT_ADM_USER_TRANS();
                                oObj.oTrans = new CMT_USER_TRANS();
                                // Ordinals start at 1 here because 0 holds RowNr.
                                oObj.oTrans.LedgerId = Convert.ToInt32(oRead1.GetValue(1));
                                oObj.oTrans.LoginId = Convert.ToInt32(oRead1.GetValue(2));
                                oObj.oTrans.Account = Convert.ToString(oRead1.GetValue(3));
                                // The integer columns are cast to enums without a range check. A
                                // value outside the enum's members is kept as an undefined enum
                                // value rather than rejected.
                                oObj.oTrans.Status = (CMT_STATUS)Convert.ToInt32(oRead1.GetValue(4));
                                oObj.oTrans.Source = (CMT_SOURCE)Convert.ToInt32(oRead1.GetValue(5));
                                oObj.oTrans.Trans_type = (CMT_TRANS_TYPE)Convert.ToInt32(oRead1.GetValue(6));
                                oObj.oTrans.Amount = Convert.ToDouble(oRead1.GetValue(7));
                                oObj.oTrans.Fee = Convert.ToDouble(oRead1.GetValue(8));
                                // The Debit_Credit column is stored in Trans_Source.
                                oObj.oTrans.Trans_Source = (CMT_DEBIT_CREDIT)Convert.ToInt32(oRead1.GetValue(9));
                                oObj.oTrans.Reference = Convert.ToString(oRead1.GetValue(10));
                                // Convert.ToString turns a NULL remark into an empty string, so
                                // the remark fields are never null.
                                oObj.oTrans.Remarks_Client = Convert.ToString(oRead1.GetValue(11));
                                oObj.oTrans.Remarks_Admin = Convert.ToString(oRead1.GetValue(12));
                                oObj.oTrans.Remarks_Trans = Convert.ToString(oRead1.GetValue(13));
                                // A NULL CreatedOn makes Convert.ToDateTime throw. The method then
                                // returns the rows mapped before it.
                                DateTime TransferDate = Convert.ToDateTime(oRead1.GetValue(14));
                                // CreatedOn is handed out as 24-hour text in year-month-day order,
                                // so string sorting matches time order.
                                oObj.oTrans.CreatedOn = TransferDate.ToString("yyyy-MM-dd HH:mm:ss");
                                // The user's First column becomes Name, not the [NAME] column used
                                // by the name filter.
                                oObj.Name = Convert.ToString(oRead1.GetValue(15));
                                oObj.Email = Convert.ToString(oRead1.GetValue(16));


                                oDataList.lstLedger.Add(oObj);

                            }
                        }
                    }
                }
                return oDataList;
            }
            catch (Exception Ex)
            {
                // After a failure the caller still receives oDataList, possibly with Count set but
                // with fewer rows than expected.
                oLogMsg.logMsg("GET_ADM_USER_TRANS: " + Ex.Message.ToString(), LogItemSeverity.ERROR);
                return oDataList;
            }
        }
        #endregion

        #region :: UPDATE_LEDGER_ENTRY_STATUS ::
        /// <summary>
        /// Confirms the ledger row exists with a lookup, then overwrites its Status. It returns
        /// true with a success message when the UPDATE runs, and false with a not-found message
        /// when the lookup finds nothing. Unlike the other methods here, it relies on oConnection
        /// already being open.
        /// </summary>
        public Ret_BOOL UPDATE_LEDGER_ENTRY_STATUS(string Key, int LedgerId, CMT_STATUS Status)
        {
            Ret_BOOL RetObj = new Ret_BOOL();
            RetObj.Result = false;
            try
            {

                // ledeafg stays 0 when no row matches, so any result of 0 or below is treated as a
                // missing entry.
                int ledeafg = 0;
                string query = "Select LedgerId from tbl_UserLedger with (nolock) where LedgerId = @ledgerId ";
                using (SqlCommand oCmd = new SqlCommand(query, oConnection))
                {
                    oCmd.Parameters.Add("@ledgerId", SqlDbType.Int).Value = LedgerId;
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                ledeafg = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }
                // The lookup and the UPDATE are separate commands with no transaction between
                // them. Result becomes true once the UPDATE runs, and the affected-row count is
                // not read.
                if (ledeafg > 0)
                {
                    // The enum is converted to its integer value to match the Int column type.
                    int status = (int)Status;
                    string Query3 = "UPDATE tbl_UserLedger SET Status =@status WHERE LedgerId = @ledgerId";
                    using (SqlCommand oCmd = new SqlCommand(Query3, oConnection))
                    {
                        oCmd.Parameters.Add("@ledgerId", SqlDbType.Int).Value = LedgerId;
                        oCmd.Parameters.Add("@status", SqlDbType.Int).Value = status;
                        oCmd.ExecuteNonQuery();
                        RetObj.Result = true;
                        RetObj.MSG_USER = "LEDGER ENTRY STATUS Updated successfully ";
                    }
                }
                else
                {
                    // On this path Result keeps the false set at the start.
                    RetObj.MSG_USER = "Ledger Id  Not Exist  ";
                }
                return RetObj;
            }
            catch (Exception Ex)
            {
                // Any database or conversion error ends here with Result false.
                oLogMsg.logMsg("LEDGER ENTRY STATUS " + Ex.Message.ToString(), LogItemSeverity.ERROR);
                RetObj.MSG_USER = "Failed to LEDGER ENTRY STATUS";
                return RetObj;
            }
        }
        #endregion

        #region :: DEL_LEDGER_ENTRY ::
        /// <summary>
        /// Checks that the ledger row exists, then removes it with a hard DELETE. The row is gone
        /// from the table, not marked, so later ledger listings no longer show it. A missing id
        /// returns false with a not-found message.
        /// </summary>
        public Ret_BOOL DEL_LEDGER_ENTRY(string Key, int LedgerId)
        {
            Ret_BOOL RetObj = new Ret_BOOL();
            RetObj.Result = false;
            try
            {
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                int Ledid = 0;
                string query = "Select LedgerId from tbl_UserLedger with (nolock) where LedgerId = @ledgerId ";
                using (SqlCommand oCmd = new SqlCommand(query, oConnection))
                {
                    oCmd.Parameters.Add("@ledgerId", SqlDbType.Int).Value = LedgerId;
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                Ledid = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }
                // As in the status update, Result turns true once the DELETE runs, whatever count
                // ExecuteNonQuery returns.
                if (Ledid > 0)
                {
                    string Query3 = " DELETE FROM tbl_UserLedger  WHERE LedgerId = @ledgerId";
                    using (SqlCommand oCmd = new SqlCommand(Query3, oConnection))
                    {
                        oCmd.Parameters.Add("@ledgerId", SqlDbType.Int).Value = LedgerId;
                        oCmd.ExecuteNonQuery();
                        RetObj.Result = true;
                        RetObj.MSG_USER = "LEDGER ENTRY Deleted successfully ";
                    }
                }
                else
                {
                    RetObj.MSG_USER = " Ledger Id Not Exist  ";
                }
                return RetObj;
            }
            catch (Exception Ex)
            {
                oLogMsg.logMsg("LEDGER ENTRY " + Ex.Message.ToString(), LogItemSeverity.ERROR);
                RetObj.MSG_USER = "Failed to LEDGER ENTRY";
                return RetObj;
            }
        }
        #endregion

        #region ::ADD_USER_DEPT_PAY_SOURCE::
        /// <summary>
        /// Counts the profile's rows with the same SourceID and SourceType. With none it inserts a
        /// new row. Otherwise it updates the row named by UserSourceID, but only if that row also
        /// belongs to Profile. If no row matches both keys, the update affects nothing and the
        /// method returns false with an invalid-source message.
        /// </summary>
        public Ret_BOOL ADD_USER_DEPT_PAY_SOURCE(CMT_USER_PAY_DEPT_SOURCE oUser_Pay)
        {
            Ret_BOOL RetObj = new Ret_BOOL();
            RetObj.Result = false;
            try
            {
                if (oUser_Pay == null) return RetObj;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // One UTC value feeds both timestamps, so a new row starts with CreatedOn equal to
                // UpdatedOn.
                DateTime UTC = System.DateTime.Now.ToUniversalTime();
                int count = 0;
                string query = "Select count(*) from tbl_User_Dept with (nolock) where LoginID = @profile and [SourceID] = @SourceID and [SourceType] = @SourceType ";
                using (SqlCommand oCmd = new SqlCommand(query, oConnection))
                {
                    // The enum is cast to int for the count. The insert and update below bind the
                    // enum value directly to an Int parameter, which ADO.NET converts to the same
                    // integer.
                    int mode = (int)oUser_Pay.oSource_Type;
                    oCmd.Parameters.Add("@profile", SqlDbType.Int).Value = oUser_Pay.Profile;
                    oCmd.Parameters.Add("@SourceID", SqlDbType.Int).Value = oUser_Pay.SourceID;
                    oCmd.Parameters.Add("@SourceType", SqlDbType.Int).Value = mode;
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }
                // A count of zero or less means no matching source yet, so the insert path is
                // taken.
                if (count <= 0)
                {
                    int status = (int)oUser_Pay.Status;
                    // The trailing SELECT @@IDENTITY returns the new UserSourceID, but
                    // ExecuteNonQuery discards result sets. A caller needing the id has to read it
                    // back through GET_USER_DEPT_PAY_SOURCE.
                    string Query1 = "Insert into tbl_User_Dept (LoginID, SourceID, USER_ADMIN,[Status], SourceType, Reserve1, Reserve2, Reserve3, Reserve4,Reserve5,Reserve6,Reserve7,Reserve8,Reserve9, Reserve10, CreatedOn,UpdatedOn)";
                    Query1 = Query1 + "values (@profile,@sourceID,@cLIENT_ADMIN,@status, @oSource_Type,@reserve1,@reserve2,@reserve3,@reserve4,@reserve5,@reserve6,@reserve7,@reserve8,@reserve9,@reserve10,@createdOn,@update); SELECT @@IDENTITY as UserSourceID";
                    using (SqlCommand oCmd = new SqlCommand(Query1, oConnection))
                    {
                        oCmd.Parameters.Add("@profile", SqlDbType.Int).Value = oUser_Pay.Profile;
                        oCmd.Parameters.Add("@sourceID", SqlDbType.Int).Value = oUser_Pay.SourceID;
                        // The input's CLIENT_ADMIN value is written to the USER_ADMIN column.
                        oCmd.Parameters.Add("@cLIENT_ADMIN", SqlDbType.Int).Value = oUser_Pay.CLIENT_ADMIN;
                        oCmd.Parameters.Add("@status", SqlDbType.Int).Value = status;
                        oCmd.Parameters.Add("@oSource_Type", SqlDbType.Int).Value = oUser_Pay.oSource_Type;
                        // The Reserve strings are sent as NVarChar. A null parameter Value counts
                        // as not supplied in ADO.NET, so a null Reserve field makes the command
                        // fail and the method return false through the catch. Use empty strings
                        // instead.
                        oCmd.Parameters.Add("@reserve1", SqlDbType.NVarChar).Value = oUser_Pay.Reserve1;
                        oCmd.Parameters.Add("@reserve2", SqlDbType.NVarChar).Value = oUser_Pay.Reserve2;
                        oCmd.Parameters.Add("@reserve3", SqlDbType.NVarChar).Value = oUser_Pay.Reserve3;
                        oCmd.Parameters.Add("@reserve4", SqlDbType.NVarChar).Value = oUser_Pay.Reserve4;
                        oCmd.Parameters.Add("@reserve5", SqlDbType.NVarChar).Value = oUser_Pay.Reserve5;
                        oCmd.Parameters.Add("@reserve6", SqlDbType.NVarChar).Value = oUser_Pay.Reserve6;
                        oCmd.Parameters.Add("@reserve7", SqlDbType.NVarChar).Value = oUser_Pay.Reserve7;
                        oCmd.Parameters.Add("@reserve8", SqlDbType.NVarChar).Value = oUser_Pay.Reserve8;
                        oCmd.Parameters.Add("@reserve9", SqlDbType.NVarChar).Value = oUser_Pay.Reserve9;
                        oCmd.Parameters.Add("@reserve10", SqlDbType.NVarChar).Value = oUser_Pay.Reserve10;
                        oCmd.Parameters.Add("@createdOn", System.Data.SqlDbType.DateTime).Value = UTC;
                        oCmd.Parameters.Add("@update", System.Data.SqlDbType.DateTime).Value = UTC;
                        oCmd.ExecuteNonQuery();
                        RetObj.Result = true;
                        RetObj.MSG_USER = "USER DEPT PAY SOURCE Created successfully ";
                    }
                }
                else
                {
                    // The update overwrites every listed column from the input object, in a row of
                    // the caller's own profile. The caller must send the full record, not only the
                    // changed fields.
                    string Query2 = "UPDATE tbl_User_Dept set LoginID = @profile, SourceID = @sourceID, USER_ADMIN = @cLIENT_ADMIN, SourceType = @oSource_Type, Reserve1 = @reserve1,Reserve2 = @reserve2, Reserve3 = @reserve3, Reserve4 = @reserve4, Reserve5 = @reserve5, Reserve6 = @reserve6, Reserve7 = @reserve7, Reserve8 = @reserve8, Reserve9 = @reserve9, Reserve10 = @reserve10, UpdatedOn = @update WHERE UserSourceID = @userSourceID and LoginID = @profile";
                    using (SqlCommand oCmd = new SqlCommand(Query2, oConnection))
                    {
                        oCmd.Parameters.Add("@profile", SqlDbType.Int).Value = oUser_Pay.Profile;
                        oCmd.Parameters.Add("@sourceID", SqlDbType.Int).Value = oUser_Pay.SourceID;
                        oCmd.Parameters.Add("@userSourceID", SqlDbType.Int).Value = oUser_Pay.UserSourceID;
                        oCmd.Parameters.Add("@cLIENT_ADMIN", SqlDbType.Int).Value = oUser_Pay.CLIENT_ADMIN;
                        oCmd.Parameters.Add("@oSource_Type", SqlDbType.Int).Value = oUser_Pay.oSource_Type;
                        oCmd.Parameters.Add("@reserve1", SqlDbType.NVarChar).Value = oUser_Pay.Reserve1;
                        oCmd.Parameters.Add("@reserve2", SqlDbType.NVarChar).Value = oUser_Pay.Reserve2;
                        oCmd.Parameters.Add("@reserve3", SqlDbType.NVarChar).Value = oUser_Pay.Reserve3;
                        oCmd.Parameters.Add("@reserve4", SqlDbType.NVarChar).Value = oUser_Pay.Reserve4;
                        oCmd.Parameters.Add("@reserve5", SqlDbType.NVarChar).Value = oUser_Pay.Reserve5;
                        oCmd.Parameters.Add("@reserve6", SqlDbType.NVarChar).Value = oUser_Pay.Reserve6;
                        oCmd.Parameters.Add("@reserve7", SqlDbType.NVarChar).Value = oUser_Pay.Reserve7;
                        oCmd.Parameters.Add("@reserve8", SqlDbType.NVarChar).Value = oUser_Pay.Reserve8;
                        oCmd.Parameters.Add("@reserve9", SqlDbType.NVarChar).Value = oUser_Pay.Reserve9;
                        oCmd.Parameters.Add("@reserve10", SqlDbType.NVarChar).Value = oUser_Pay.Reserve10;
                        oCmd.Parameters.Add("@createdOn", System.Data.SqlDbType.DateTime).Value = UTC;
                        oCmd.Parameters.Add("@update", System.Data.SqlDbType.DateTime).Value = UTC;
                        // Here Result reflects the affected-row count. Zero rows means
                        // UserSourceID did not name a row owned by Profile.
                        RetObj.Result = oCmd.ExecuteNonQuery() > 0;
                        RetObj.MSG_USER = RetObj.Result ? "USER DEPT PAY SOURCE Updated successfully " : "Invalid deposit pay source";
                    }
                }
                return RetObj;
            }
            catch (Exception Ex)
            {
                // The log prefix is shared with the other pay-source getter, so these two log
                // entries are told apart only by their message text.
                oLogMsg.logMsg("ADM ACCOUNT " + Ex.Message.ToString(), LogItemSeverity.ERROR);
                RetObj.MSG_USER = "Failed to USER DEPT PAY SOURCE";
                return RetObj;
            }
        }
        #endregion

        #region ::GET USER DEPT PAY SOURCE::
        /// <summary>
        /// Reads every deposit source of one profile with SELECT * and maps the columns by
        /// position. The mapping holds only while tbl_User_Dept keeps its column order: LoginID at
        /// 0, SourceID, UserSourceID, source type and admin id at 1 to 4, Reserve1 to Reserve10 at
        /// 5 to 14, and an integer at 15. Status is not mapped. On failure the rows read so far are
        /// returned.
        /// </summary>
        public List<CMT_USER_PAY_DEPT_SOURCE> GET_USER_DEPT_PAY_SOURCE(int Profile)
        {
            List<CMT_USER_PAY_DEPT_SOURCE> PayObj = new List<CMT_USER_PAY_DEPT_SOURCE>();
            try
            {
                if (oConnection.State != ConnectionState.Open) InitializeDB();               
                string Query1 = "Select * from tbl_User_Dept with (nolock) where LoginID = @LoginID";
                using (SqlCommand oCmd = new SqlCommand(Query1, oConnection))
                {
                    oCmd.Parameters.Add("@LoginID", SqlDbType.Int).Value = Profile;
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            // Ordinal 0 is matched by the LoginID filter, so for a NOT NULL column
                            // this check passes for every row.
                            if (!oRead.IsDBNull(0))
                            {
                                CMT_USER_PAY_DEPT_SOURCE PayObj1 = new CMT_USER_PAY_DEPT_SOURCE();
                                TIMESTAMP_INFO oTime = new TIMESTAMP_INFO();
                                // The timestamp object is attached before the column reads,
                                // because the assignment at the end of the loop writes into it.
                                PayObj1.oTimestamp = oTime;

                                PayObj1.Profile = Convert.ToInt32(oRead.GetValue(0));
                                PayObj1.SourceID = Convert.ToInt32(oRead.GetValue(1));
                                PayObj1.UserSourceID = Convert.ToInt32(oRead.GetValue(2));
                                PayObj1.oSource_Type = (CMT_PAYMENT_OUT_SOURCE)Convert.ToInt32(oRead.GetValue(3));
                                PayObj1.CLIENT_ADMIN = Convert.ToInt32(oRead.GetValue(4));
                                // GetValue on a NULL column returns DBNull, whose ToString gives
                                // an empty string, so the Reserve fields come back empty rather
                                // than null.
                                PayObj1.Reserve1 = oRead.GetValue(5).ToString();
                                PayObj1.Reserve2 = oRead.GetValue(6).ToString();
                                PayObj1.Reserve3 = oRead.GetValue(7).ToString();
                                PayObj1.Reserve4 = oRead.GetValue(8).ToString();
                                PayObj1.Reserve5 = oRead.GetValue(9).ToString();
                                PayObj1.Reserve6 = oRead.GetValue(10).ToString();
                                PayObj1.Reserve7 = oRead.GetValue(11).ToString();
                                PayObj1.Reserve8 = oRead.GetValue(12).ToString();
                                PayObj1.Reserve9 = oRead.GetValue(13).ToString();
                                PayObj1.Reserve10 = oRead.GetValue(14).ToString();
                                // Column 15 must hold integer text. A value that is not an integer
                                // throws in Convert.ToInt64, which stops the loop and returns only
                                // the rows already added.
                                string Time = oRead.GetValue(15).ToString();
                                PayObj1.oTimestamp.Tm_Secs = Convert.ToInt64(Time);
                                PayObj.Add(PayObj1);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                oLogMsg.logMsg("ADM ACCOUNT " + Ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            // The list is returned after the catch, so a failure yields a partial or empty list
            // rather than null.
            return PayObj;
        }

        #endregion

        #region :: DEL_USER_PAY_SOURCE ::
        /// <summary>
        /// Deletes one deposit source, but only when it belongs to ProfileID. The same pair of keys
        /// guards both the count and the DELETE, so another profile's UserSourceID is refused with
        /// the not-found message.
        /// </summary>
        public Ret_BOOL DEL_USER_PAY_SOURCE(string Key, int ProfileID, int UserSourceID)
        {
            Ret_BOOL RetObj = new Ret_BOOL();
            RetObj.Result = false;
            try
            {
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int profileIDcheck = 0;
                string query = "Select count(*) from tbl_User_Dept with (nolock) where LoginID = @profileID and UserSourceID = @userSourceID ";
                using (SqlCommand oCmd = new SqlCommand(query, oConnection))
                {
                    oCmd.Parameters.Add("@profileID", SqlDbType.Int).Value = ProfileID;
                    oCmd.Parameters.Add("@userSourceID", SqlDbType.Int).Value = UserSourceID;
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                profileIDcheck = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }
                // A zero count covers both an unknown UserSourceID and one that belongs to another
                // profile. Both get the same message.
                if (profileIDcheck > 0)
                {
                    string Query3 = " DELETE FROM tbl_User_Dept  WHERE LoginID = @profileID and UserSourceID = @userSourceID ";
                    using (SqlCommand oCmd = new SqlCommand(Query3, oConnection))
                    {
                        oCmd.Parameters.Add("@profileID", SqlDbType.Int).Value = ProfileID;
                        oCmd.Parameters.Add("@userSourceID", SqlDbType.Int).Value = UserSourceID;
                        // Result is set once the DELETE runs. Its row count is not read.
                        oCmd.ExecuteNonQuery();
                        RetObj.Result = true;
                        RetObj.MSG_USER = "User source deleted successfully";
                    }
                }
                else
                    RetObj.MSG_USER = "Profile does not exists ";
                return RetObj;
            }
            catch (Exception Ex)
            {
                oLogMsg.logMsg("DEL_USER_PAY_SOURCE: " + Ex.Message.ToString(), LogItemSeverity.ERROR);
                RetObj.MSG_USER = "Failed to delete pay source";
                return RetObj;
            }
        }
        #endregion

        #region ::ADD_USER_WDRAW_PAY_SOURCE::
        /// <summary>
        /// Allows one withdraw source per profile and source type on the insert path. With none
        /// yet, the source is inserted. With one present and a positive UserWdrawID, the row with
        /// that id and Profile is overwritten. With one present and no id, the call is refused.
        /// Unlike the deposit version, SourceID plays no part in the duplicate check.
        /// </summary>
        public Ret_BOOL ADD_USER_WDRAW_PAY_SOURCE(CMT_USER_PAY_WDRAW_SOURCE oUser_Pay)
        {
            Ret_BOOL RetObj = new Ret_BOOL();
            RetObj.Result = false;
            try
            {
                if (oUser_Pay == null) return RetObj;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // As in the deposit method, one UTC value is used for both CreatedOn and UpdatedOn
                // on insert, and for UpdatedOn alone on update.
                DateTime UTC = System.DateTime.Now.ToUniversalTime();
                int count = 0;
                string query1 = "Select count(*) from tbl_User_WDraw with (nolock) where LoginID = @LoginID and SourceType = @SourceType ";
                using (SqlCommand oCmd1 = new SqlCommand(query1, oConnection))
                {
                    oCmd1.Parameters.Add("@LoginID", SqlDbType.Int).Value = oUser_Pay.Profile;
                    oCmd1.Parameters.Add("@SourceType", SqlDbType.Int).Value = (int)oUser_Pay.oSource_Type;
                    using (SqlDataReader oRead = oCmd1.ExecuteReader())
                    {
                        if (oRead.Read())
                        {
                            if (!oRead.IsDBNull(0))
                                count = Convert.ToInt32(oRead.GetValue(0));
                        }
                    }
                }
                if (count <= 0)
                {
                    // As with deposit sources, the identity selected after the insert is dropped
                    // by ExecuteNonQuery, so the new UserWdrawID is not returned.
                    string Query2 = "INSERT INTO tbl_User_WDraw (LoginID, [Status], [Default], SourceType, Reserve1, Reserve2, Reserve3, Reserve4, Reserve5, Reserve6, Reserve7, Reserve8, Reserve9, Reserve10, CreatedOn, UpdatedOn)";
                    Query2 = Query2 + "VALUES (@profile, @status, @default, @oSource_Type, @reserve1, @reserve2, @reserve3, @reserve4, @reserve5, @reserve6, @reserve7, @reserve8, @reserve9, @reserve10, @createdOn, @update); SELECT @@IDENTITY as UserWdrawID";
                    using (SqlCommand oCmd = new SqlCommand(Query2, oConnection))
                    {
                        oCmd.Parameters.Add("@profile", SqlDbType.Int).Value = oUser_Pay.Profile;
                        // Status is bound directly to an Int parameter and travels as its integer
                        // value. The getter reads it back as CMT_STATUS.
                        oCmd.Parameters.Add("@status", SqlDbType.Int).Value = oUser_Pay.Status;
                        oCmd.Parameters.Add("@default", SqlDbType.Int).Value = oUser_Pay.Default;
                        oCmd.Parameters.Add("@oSource_Type", SqlDbType.Int).Value = oUser_Pay.oSource_Type;
                        oCmd.Parameters.Add("@reserve1", SqlDbType.NVarChar).Value = oUser_Pay.Reserve1;
                        oCmd.Parameters.Add("@reserve2", SqlDbType.NVarChar).Value = oUser_Pay.Reserve2;
                        oCmd.Parameters.Add("@reserve3", SqlDbType.NVarChar).Value = oUser_Pay.Reserve3;
                        oCmd.Parameters.Add("@reserve4", SqlDbType.NVarChar).Value = oUser_Pay.Reserve4;
                        oCmd.Parameters.Add("@reserve5", SqlDbType.NVarChar).Value = oUser_Pay.Reserve5;
                        oCmd.Parameters.Add("@reserve6", SqlDbType.NVarChar).Value = oUser_Pay.Reserve6;
                        oCmd.Parameters.Add("@reserve7", SqlDbType.NVarChar).Value = oUser_Pay.Reserve7;
                        oCmd.Parameters.Add("@reserve8", SqlDbType.NVarChar).Value = oUser_Pay.Reserve8;
                        oCmd.Parameters.Add("@reserve9", SqlDbType.NVarChar).Value = oUser_Pay.Reserve9;
                        oCmd.Parameters.Add("@reserve10", SqlDbType.NVarChar).Value = oUser_Pay.Reserve10;
                        oCmd.Parameters.Add("@createdOn", System.Data.SqlDbType.DateTime).Value = UTC;
                        oCmd.Parameters.Add("@update", System.Data.SqlDbType.DateTime).Value = UTC;
                        oCmd.ExecuteNonQuery();
                        RetObj.Result = true;
                        RetObj.MSG_USER = "User withdraw source added successfully ";
                    }
                }
                else
                {
                    // A positive UserWdrawID marks an edit of an existing row. Zero or less means
                    // a second add for a source type the profile already has.
                    if (oUser_Pay.UserWdrawID > 0)
                    {
                        // The update is keyed by UserWdrawID and the caller's own LoginID, and
                        // overwrites every column, including Status and Default, from the input.
                        string Query5 = "UPDATE tbl_User_WDraw SET LoginID = @profile, [Status] = @status, [Default] = @default,SourceType = @oSource_Type, Reserve1 = @reserve1,Reserve2 = @reserve2, Reserve3 = @reserve3, Reserve4 = @reserve4, Reserve5 = @reserve5, Reserve6 = @reserve6, Reserve7 = @reserve7, Reserve8 = @reserve8, Reserve9 = @reserve9, Reserve10 = @reserve10, UpdatedOn = @update  WHERE UserWdrawID = @userWdrawID and LoginID = @profile";
                        using (SqlCommand oCmd = new SqlCommand(Query5, oConnection))
                        {
                            oCmd.Parameters.Add("@userWdrawID", SqlDbType.Int).Value = oUser_Pay.UserWdrawID;
                            oCmd.Parameters.Add("@profile", SqlDbType.Int).Value = oUser_Pay.Profile;
                            oCmd.Parameters.Add("@status", SqlDbType.Int).Value = oUser_Pay.Status;
                            oCmd.Parameters.Add("@default", SqlDbType.Int).Value = oUser_Pay.Default;
                            oCmd.Parameters.Add("@oSource_Type", SqlDbType.Int).Value = oUser_Pay.oSource_Type;
                            oCmd.Parameters.Add("@reserve1", SqlDbType.NVarChar).Value = oUser_Pay.Reserve1;
                            oCmd.Parameters.Add("@reserve2", SqlDbType.NVarChar).Value = oUser_Pay.Reserve2;
                            oCmd.Parameters.Add("@reserve3", SqlDbType.NVarChar).Value = oUser_Pay.Reserve3;
                            oCmd.Parameters.Add("@reserve4", SqlDbType.NVarChar).Value = oUser_Pay.Reserve4;
                            oCmd.Parameters.Add("@reserve5", SqlDbType.NVarChar).Value = oUser_Pay.Reserve5;
                            oCmd.Parameters.Add("@reserve6", SqlDbType.NVarChar).Value = oUser_Pay.Reserve6;
                            oCmd.Parameters.Add("@reserve7", SqlDbType.NVarChar).Value = oUser_Pay.Reserve7;
                            oCmd.Parameters.Add("@reserve8", SqlDbType.NVarChar).Value = oUser_Pay.Reserve8;
                            oCmd.Parameters.Add("@reserve9", SqlDbType.NVarChar).Value = oUser_Pay.Reserve9;
                            oCmd.Parameters.Add("@reserve10", SqlDbType.NVarChar).Value = oUser_Pay.Reserve10;
                            oCmd.Parameters.Add("@update", System.Data.SqlDbType.DateTime).Value = UTC;
                            // Zero affected rows means UserWdrawID and Profile did not name the
                            // same row, so Result is false.
                            RetObj.Result = oCmd.ExecuteNonQuery() > 0;
                            RetObj.MSG_USER = RetObj.Result ? "User withdraw source modified successfully " : "Invalid withdraw source";
                        }
                    }
                    else
                    {
                        // The refusal is logged at ERROR severity even though the method returns
                        // normally with Result false.
                        RetObj.Result = false;
                        RetObj.MSG_USER = "Already Your withdraw source added, please edit the details if require";
                        oLogMsg.logMsg("ADD_USER_WDRAW_PAY_SOURCE: " + RetObj.MSG_USER.ToString(), LogItemSeverity.ERROR);
                    }                        
                }
                return RetObj;
            }
            catch (Exception Ex)
            {
                // Any exception here returns Result false with the generic add-failure message,
                // whether the insert or the update path was running.
                oLogMsg.logMsg("ADD_USER_WDRAW_PAY_SOURCE: " + Ex.Message.ToString(), LogItemSeverity.ERROR);
                RetObj.MSG_USER = "Failed to add user withdraw source";
                return RetObj;
            }
        }
        #endregion

        #region :: GET_USER_WDRAW_PAY_SOURCE ::
        /// <summary>
        /// Lists every withdraw source of a profile. An explicit column list fixes the ordinals, so
        /// table column order does not matter here. Rows come back in no guaranteed order, and on
        /// failure the rows read so far are returned.
        /// </summary>
        public List<CMT_USER_PAY_WDRAW_SOURCE> GET_USER_WDRAW_PAY_SOURCE(string Key,int Profile)
        {
            List<CMT_USER_PAY_WDRAW_SOURCE> PayObj = new List<CMT_USER_PAY_WDRAW_SOURCE>();
            try
            {
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                string Query = "Select LoginID, UserWdrawID, [Status], [Default], SourceType, Reserve1, Reserve2,Reserve3, Reserve4, Reserve5, Reserve6, Reserve7, Reserve8,Reserve9,Reserve10 from tbl_User_WDraw with (nolock) where LoginID = @LoginID ";
                using (SqlCommand oCmd = new SqlCommand(Query, oConnection))
                {
                    oCmd.Parameters.Add("@LoginID", SqlDbType.Int).Value = Profile;
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                    {
                        while (oRead.Read())
                        {
                            // Ordinal 0 is LoginID, which the equality filter guarantees is set,
                            // so every row that arrives is mapped.
                            if (!oRead.IsDBNull(0))
                            {
                                CMT_USER_PAY_WDRAW_SOURCE PayObj1 = new CMT_USER_PAY_WDRAW_SOURCE();

                                PayObj1.Profile = Convert.ToInt32(oRead.GetValue(0));
                                PayObj1.UserWdrawID = Convert.ToInt32(oRead.GetValue(1));
                                // Status and source type are cast from integers without a range
                                // check, so unknown values are kept as undefined enum values.
                                PayObj1.Status = (CMT_STATUS)Convert.ToInt32(oRead.GetValue(2));
                                PayObj1.Default = Convert.ToInt32(oRead.GetValue(3));
                                PayObj1.oSource_Type = (CMT_PAYMENT_OUT_SOURCE)Convert.ToInt32(oRead.GetValue(4));
                                // NULL Reserve columns come back as empty strings, because
                                // DBNull.ToString returns an empty string.
                                PayObj1.Reserve1 = oRead.GetValue(5).ToString();
                                PayObj1.Reserve2 = oRead.GetValue(6).ToString();
                                PayObj1.Reserve3 = oRead.GetValue(7).ToString();
                                PayObj1.Reserve4 = oRead.GetValue(8).ToString();
                                PayObj1.Reserve5 = oRead.GetValue(9).ToString();
                                PayObj1.Reserve6 = oRead.GetValue(10).ToString();
                                PayObj1.Reserve7 = oRead.GetValue(11).ToString();
                                PayObj1.Reserve8 = oRead.GetValue(12).ToString();
                                PayObj1.Reserve9 = oRead.GetValue(13).ToString();
                                PayObj1.Reserve10 = oRead.GetValue(14).ToString();
                                PayObj.Add(PayObj1);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                oLogMsg.logMsg("GET_USER_WDRAW_PAY_SOURCE: " + Ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            // The list is returned after the catch, so a failure yields a partial or empty list
            // rather than null.
            return PayObj;
        }
        #endregion
    }
}
