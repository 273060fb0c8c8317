/*
 * Reads and writes affiliate commission records and affiliate account data over the shared
 * SqlConnection oConnection, which each public method reopens through InitializeDB when it is not
 * open. Report methods take a date filter, count the matching rows and then fetch one page
 * numbered by ROW_NUMBER over newest-first timestamps. The ADD methods first read a stored total,
 * then either insert a row or update it with the sum. Account methods check credentials against
 * tbl_AFL_Users or tbl_Users, edit profile fields, and change or reset passwords; the reset paths
 * mail the user through MAIL_AFL_USER_BY_PHONE and MAIL_AFL_USER. Each reader is disposed before
 * the next command runs on the same connection, and every public method catches its exceptions,
 * logs them through oLogMsg and returns whatever result it has built so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using StructNxLib;
using GenerateRefLib;

using StructCRMLib;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        #region Reports

        #region COMM_SOURCE

        /// <summary>
        /// Returns one page of per-source commission rows for a profile within a whole-day date
        /// range, plus the count of all matching rows across every page. On a null filter, or when
        /// a query fails before any rows are read, the list stays empty and Count keeps its
        /// default.
        /// </summary>
        public AFL_REFR_PRM_SRC_COMM_ALL GET_AFL_SRC_COMM(AFL_CLT_FILTER oFilter)
        {
            AFL_REFR_PRM_SRC_COMM_ALL oResp = new AFL_REFR_PRM_SRC_COMM_ALL();

            // The list is created before the try, so callers get an empty list rather than null
            // even when the filter is null or a query throws.
            oResp.lstStar = new List<AFL_REFR_PRM_SRC_COMM>();

            try
            {
                if (oFilter == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                // Widens dtFrom to the start of its day and dtTo to the end of its day. Because
                // the queries compare with strict > and <, rows match only if they are stamped
                // after 00:00:01 of the first day and before 23:59:59 of the last day.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);
                // Convert.ToInt32 throws FormatException on non-numeric Profile text; the catch
                // logs it and the empty result is returned.
                int profile = Convert.ToInt32(oFilter.Profile);
                // The count uses the same filter as the page query but no row-number limit, so
                // Count is the total a caller needs to work out how many pages there are.
                string strQ = "Select count(*) from tbl_AFL_Lvl_Prm_Src_Comm with (nolock) where [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile ";

                using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", dtFrom );
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Profile", profile);

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            oResp.Count = Convert.ToInt32(oReader.GetValue(0));

                        }
                    }
                }


                // Rows are numbered from 1 for the newest timestamp, and the outer query keeps
                // those whose number lies in the inclusive range. Example: Initial 1 and MaxCount
                // 20 return the 20 newest rows, and Initial 21 and MaxCount 40 return the next 20.
                // MaxCount is the last row number, not a page size.
                strQ = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Source], [Commission], [Timestamp], [Value] ";

                strQ += " tbl_AFL_Lvl_Prm_Src_Lvl_Comm from tbl_AFL_Lvl_Prm_Src_Comm with (nolock) where  [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile ";

                strQ += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                {
                    cmd.Parameters.Add("@Profile", profile);
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);
                    // Initial and MaxCount are bound as strings, and SQL Server converts them to
                    // compare with the bigint row number, so non-numeric text makes the query fail
                    // into the catch.
                    cmd.Parameters.Add("@Initial", oFilter.Initial.ToString());
                    cmd.Parameters.Add("@MaxCount", oFilter.MaxCount.ToString());

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            // Column 0 is the row number; the record fields are read by ordinal 1
                            // to 4, in the select order Source, Commission, Timestamp, Value.
                            if (!oReader.IsDBNull(0))
                            {

                                AFL_REFR_PRM_SRC_COMM oSRC = new AFL_REFR_PRM_SRC_COMM();

                                oSRC.Source = Convert.ToInt32(oReader.GetValue(1));
                                oSRC.Comm = Convert.ToDouble(oReader.GetValue(2));

                                DateTime tmSRC = Convert.ToDateTime(oReader.GetValue(3));
                                // GET_TIMESTAMP turns the database DateTime into the oTm structure
                                // that the response rows carry.
                                oSRC.oTm = GET_TIMESTAMP(tmSRC);

                                oSRC.Value = Convert.ToDouble(oReader.GetValue(4));
                                oResp.lstStar.Add(oSRC);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, and rows added to the list before the failure stay
                // in the returned response.
                oLogMsg.logMsg("GET_AFL_LVL_SRC_SUB_COMM " + ex.Message.ToString(), LogItemSeverity.Fatal);

            }


            return oResp;
        }

        /// <summary>
        /// Adds the incoming Comm to the commission already stored for the same profile, level and
        /// exact timestamp, and writes a new row when there is nothing to add to. Result becomes
        /// true only after the write has run.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_AFL_LVL_COMM(AFL_REFR_PRM_LVL_COMM oPr_Lvl_Src)
        {
            StructNxLib.Ret_BOOL _ret = new StructNxLib.Ret_BOOL();
            _ret.Result = false;
            try
            {
                if (oPr_Lvl_Src == null) return _ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // The timestamp parsed from oTm.Tm_Str has to equal the stored [Timestamp] exactly
                // for an existing row to be found; any other instant starts a separate row.
                DateTime tm = Convert.ToDateTime(oPr_Lvl_Src.oTm.Tm_Str);
                double dbComm = 0;
                string strQ = "Select [Commission] from tbl_AFL_Lvl_Prm_Lvl_Comm with (nolock) where [Profile] = @Profile and [Level] = @Level and [Timestamp] = @dtTime";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", oPr_Lvl_Src.Profile);
                    cmdSel.Parameters.Add("@Level", oPr_Lvl_Src.Level);
                    cmdSel.Parameters.Add("@dtTime", tm);

                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {

                        if (oReader.Read())
                        {
                            // dbComm stays 0 when no row matches or the stored commission is null.
                            if (!oReader.IsDBNull(0))
                            {
                                dbComm = Convert.ToDouble(oReader.GetValue(0));
                            }

                        }
                    }

                }

                string strUpd = "Insert into tbl_AFL_Lvl_Prm_Lvl_Comm ([Profile], [Level], [Commission], [Timestamp], [Value]) values (@Profile, @Level, @Comm, @Tm, @Value)";
                // Only a positive stored commission selects the update. When there is no row, or
                // the stored commission is zero or null, the insert runs instead.
                if (dbComm > 0) strUpd = "Update tbl_AFL_Lvl_Prm_Lvl_Comm set [Commission] = @Comm, [Value] = @Value  where [Profile] = @Profile and [Level] = @Level  and [Timestamp] = @Tm";
                using (SqlCommand cmdUpd = new SqlCommand(strUpd, oConnection))
                {
                    // The new total is computed here for both paths. Example: a stored 2.5 plus an
                    // incoming Comm of 1.0 writes 3.5. Value is not summed; it is replaced by the
                    // incoming Value.
                    dbComm = dbComm + oPr_Lvl_Src.Comm;
                    cmdUpd.Parameters.Add("@Profile", oPr_Lvl_Src.Profile);
                    cmdUpd.Parameters.Add("@Level", oPr_Lvl_Src.Level);
                    cmdUpd.Parameters.Add("@Tm", tm);
                    cmdUpd.Parameters.Add("@Comm", dbComm);
                    cmdUpd.Parameters.Add("@Value", oPr_Lvl_Src.Value);

                    cmdUpd.ExecuteNonQuery();
                    _ret.Result = true;
                    _ret.MSG_USER = "Commission been added for level/source w.r.t to referral ";
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_AFL_COMM " + ex.Message.ToString(), LogItemSeverity.Fatal);
            }
            return _ret;
        }

        /// <summary>
        /// Works the same way as GET_AFL_SRC_COMM over the per-level table, with the same whole-day
        /// range, count and paging, and also returns the profile's overall commission total in
        /// OvlComm.
        /// </summary>
        public AFL_REFR_PRM_LVL_COMM_ALL GET_AFL_LVL_COMM(AFL_CLT_FILTER oFilter)
        {
            AFL_REFR_PRM_LVL_COMM_ALL oResp = new AFL_REFR_PRM_LVL_COMM_ALL();

            oResp.lstStar = new List<AFL_REFR_PRM_LVL_COMM>();

            try
            {
                if (oFilter == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);
                int profile = Convert.ToInt32(oFilter.Profile);
                string strQ = "Select count(*) from tbl_AFL_Lvl_Prm_Lvl_Comm with (nolock) where [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile ";

                using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                {
                    cmd.Parameters.Add("@dtFrom", dtFrom );
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Profile", profile);

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            oResp.Count = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }

                // OvlComm is the running total kept in tbl_AFL_Lvl_Prm_Comm by ADD_AFL_PRM_COMM.
                // It stays 0 when the profile has no row there.
                oResp.OvlComm = 0;
                strQ = "select [Commission] from tbl_AFL_Lvl_Prm_Comm with (nolock) where [Profile] = @Profile ";
                using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                {
                    cmd.Parameters.Add("@Profile", profile);
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        if (oReader.Read()) oResp.OvlComm = Convert.ToDouble(oReader.GetValue(0));
                    }
                }

                // Level takes column 1 where the source report has Source; numbering, ordering and
                // the inclusive page range are as in GET_AFL_SRC_COMM.
                strQ = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Level], [Commission], [Timestamp], [Value] ";

                strQ += " tbl_AFL_Lvl_Prm_Src_Lvl_Comm from tbl_AFL_Lvl_Prm_Lvl_Comm with (nolock) where  [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile ";

                strQ += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                {
                    cmd.Parameters.Add("@Profile", profile);
                    cmd.Parameters.Add("@dtFrom", dtFrom);
                    cmd.Parameters.Add("@dtTo", dtTo);
                    cmd.Parameters.Add("@Initial", oFilter.Initial.ToString());
                    cmd.Parameters.Add("@MaxCount", oFilter.MaxCount.ToString());

                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {

                                AFL_REFR_PRM_LVL_COMM oLVL = new AFL_REFR_PRM_LVL_COMM();

                                oLVL.Level = Convert.ToInt32(oReader.GetValue(1));
                                oLVL.Comm = Convert.ToDouble(oReader.GetValue(2));

                                // The stored DateTime is passed through GET_TIMESTAMP so each
                                // level row carries the same oTm form that ADD_AFL_LVL_COMM reads
                                // back from Tm_Str.
                                DateTime tmLVH = Convert.ToDateTime(oReader.GetValue(3));
                                oLVL.oTm = GET_TIMESTAMP(tmLVH);

                                oLVL.Value = Convert.ToDouble(oReader.GetValue(4));
                                oResp.lstStar.Add(oLVL);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Only the message is logged, and any count, total or rows already filled in are
                // returned as they are.
                oLogMsg.logMsg("GET_AFL_LVL_SRC_SUB_COMM " + ex.Message.ToString(), LogItemSeverity.Fatal);

            }


            return oResp;
        }
        #endregion

        #endregion
        /// <summary>
        /// Keeps one running-total row per profile, where both commission and value accumulate and
        /// the timestamp moves to the latest call. Result becomes true only after the write has
        /// run.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_AFL_PRM_COMM(AFL_REFR_PRM_COMM oPrmComm)
        {
            StructNxLib.Ret_BOOL _ret = new StructNxLib.Ret_BOOL();
            _ret.Result = false;
            try
            {
                if (oPrmComm == null) return _ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                DateTime tm = Convert.ToDateTime(oPrmComm.oTm.Tm_Str);
                double OvlComm = 0, OvlValue = 0;
                string strQ = "select [Commission], [Value] from tbl_AFL_Lvl_Prm_Comm with (nolock) where [Profile] = @Profile ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", oPrmComm.Profile);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            // A null column counts as 0, so a row holding nulls behaves like a new
                            // total.
                            if (!oReader.IsDBNull(0)) OvlComm = Convert.ToDouble(oReader.GetValue(0));
                            if (!oReader.IsDBNull(1)) OvlValue = Convert.ToDouble(oReader.GetValue(1));
                        }
                    }
                }
                strQ = "Insert into tbl_AFL_Lvl_Prm_Comm ([Profile], [Commission], [Timestamp], [Value] ) values (@Profile, @Comm, @Tm, @Value) ";
                // Only a positive stored commission selects the update; otherwise a row is
                // inserted. Example: stored totals of 10 and 100 plus an incoming 2 and 20 write
                // 12 and 120, and [Timestamp] becomes the incoming time.
                if (OvlComm > 0) strQ = "Update tbl_AFL_Lvl_Prm_Comm set [Commission] = @Comm, [Value] = @Value, [Timestamp] = @Tm where [Profile] = @Profile ";
                OvlComm = OvlComm + oPrmComm.Comm;
                OvlValue = OvlValue + oPrmComm.Value;
                using (SqlCommand cmdUpd = new SqlCommand(strQ, oConnection))
                {
                    cmdUpd.Parameters.Add("@Profile", oPrmComm.Profile);
                    cmdUpd.Parameters.Add("@Tm", tm);
                    cmdUpd.Parameters.Add("@Comm", OvlComm);
                    cmdUpd.Parameters.Add("@Value", OvlValue);
                    cmdUpd.ExecuteNonQuery();
                    _ret.Result = true;
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_PRM_COMM " + ex.Message.ToString(), LogItemSeverity.Fatal);
            }
            return _ret;
        }
        public AFL_REFR_PRM_COMM_ALL GET_AFL_PRM_COMM(TRX_IN_PARAM oParam)
        {
            AFL_REFR_PRM_COMM_ALL oResp = new AFL_REFR_PRM_COMM_ALL();
            try
            {
                // A null parameter returns a response whose oPrm is still null, because oPrm is
                // only created after this check.
                if (oParam == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                oResp.oPrm = new AFL_REFR_PRM_COMM();

                // The profile id travels as text in Reserve1. Null or empty text leaves profile 0,
                // and non-numeric text throws, which the catch logs.
                int profile = 0;
                if (oParam != null)
                {
                    if (oParam.Reserve1 != null)
                    {
                        if (oParam.Reserve1.Length > 0) profile = Convert.ToInt32(oParam.Reserve1);
                    }
                }

                string strQ = "Select Commission, [Value], [Timestamp] from tbl_AFL_Lvl_Prm_Comm with (nolock) where [Profile] = @Profile ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", profile);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        // If several rows match, the last one read wins. If none match, oPrm keeps
                        // its default values.
                        while (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {
                                oResp.oPrm.Comm = Convert.ToDouble(oReader.GetValue(0));
                                oResp.oPrm.Value = Convert.ToDouble(oReader.GetValue(1));
                                DateTime tm = Convert.ToDateTime(oReader.GetValue(2));
                                oResp.oPrm.oTm = GET_TIMESTAMP(tm);
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_AFL_PRM_COMM " + ex.Message.ToString(), LogItemSeverity.Fatal);

            }


            return oResp;
        }

        #region PARTNER REGISTRATION
        /// <summary>
        /// Checks a login against tbl_AFL_Users in two steps, first the identifier and then the
        /// password for the profile it found. Result is the ProfileId on success and -1 on any
        /// failure.
        /// </summary>
        public Ret_INT VALIDATE_AFL_USER(AFL_USER_LOGIN ologin)
        {

            Ret_INT oResp = new Ret_INT();
            oResp.Result = -1;
            try
            {
                if (ologin == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                //First check if the Profile
                int profile = 0;
                // The same entered text is bound to both Phone and Email, so the user can log in
                // with either. When several rows match, only the first one read is used.
                string strQ = "Select ProfileId from tbl_AFL_Users with (nolock) where [Phone] = @Phone OR [Email] = @Email ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Email", ologin.Email_Phone);
                    cmdSel.Parameters.Add("@Phone", ologin.Email_Phone);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0)) profile = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                // A profile of 0 or below, from no row or a null id, is treated as an unknown
                // user.
                if (profile > 0)
                {
                    int iCt = 0;
                    strQ = "Select count(*) from tbl_AFL_Users with (nolock) where ProfileId = @Profile and [Password] = @Password ";
                    using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                    {
                        cmdSel.Parameters.Add("@Profile", profile);
                        cmdSel.Parameters.Add("@Password", ologin.Password);
                        using (SqlDataReader oReader = cmdSel.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (!oReader.IsDBNull(0))
                                {
                                    iCt = Convert.ToInt32(oReader.GetValue(0));
                                }
                            }
                        }
                    }
                    // The separate messages let a caller tell an unknown identifier apart from a
                    // wrong password.
                    if (iCt > 0)
                    {
                        oResp.Result = profile;
                        oResp.MSG_USER = "Login credentials are valid";
                    }
                    else
                    {
                        oResp.MSG_USER = "Invalid Login Password ";
                        // The log line records the entered identifier and leaves out the password.
                        oLogMsg.logMsg("VALIDATE_AFL_USER " + oResp.MSG_USER + " : " + ologin.Email_Phone.ToString(), LogItemSeverity.Fatal);
                    }
                }
                else
                {
                    oResp.MSG_USER = "Invalid Login Username ";
                    oLogMsg.logMsg("VALIDATE_AFL_USER " + oResp.MSG_USER + " : " + ologin.Email_Phone.ToString(), LogItemSeverity.Fatal);
                }


            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("VALIDATE_AFL_USER " + ex.Message.ToString(), LogItemSeverity.Fatal);
            }


            return oResp;
        }
        /// <summary>
        /// A single-query login check against tbl_Users that matches Phone and Password together,
        /// so an unknown phone and a wrong password get the same message. Result is the ProfileId
        /// or -1.
        /// </summary>
        public Ret_INT VALIDATE_AFL_USER_INTE(AFL_USER_LOGIN ologin)
        {

            Ret_INT oResp = new Ret_INT();
            oResp.Result = -1;
            try
            {
                if (ologin == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                //First check if the Profile
                int profile = 0;
                // The parameter named @Emil holds Email_Phone but is compared only with the Phone
                // column.
                string strQ = "Select ProfileId from tbl_Users with (nolock) where [Phone] = @Emil and [Password] = @Password ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Emil", ologin.Email_Phone);
                    cmdSel.Parameters.Add("@Password", ologin.Password);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0)) profile = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                if (profile > 0)
                {
                    oResp.Result = profile;
                    oResp.MSG_USER = "Login credentials are valid";
                }
                else
                {
                    oResp.MSG_USER = "Invalid Login credentials";
                    oLogMsg.logMsg("VALIDATE_AFL_USER " + oResp.MSG_USER + " : " + ologin.Email_Phone.ToString(), LogItemSeverity.Fatal);
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("VALIDATE_AFL_USER " + ex.Message.ToString(), LogItemSeverity.Fatal);
            }
            return oResp;
        }
        /// <summary>
        /// Overwrites the name and address fields of an existing tbl_Users profile. Result is true
        /// once the update has run.
        /// </summary>
        public Ret_BOOL AFL_EDIT_USER_INFO(AFL_USER_EDIT oUserInfo)
        {

            Ret_BOOL oResp = new Ret_BOOL();
            oResp.Result = false;
            try
            {
                if (oUserInfo == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                //First check if the Profile
                int profile = 0;
                // Here the variable profile receives a row count, not an id; any positive count
                // lets the update proceed.
                string strQ = "Select count(*) from tbl_Users with (nolock) where ProfileID = @Profile ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", oUserInfo.Profile);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0)) profile = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                // When no row has this ProfileID, Result stays false and MSG_USER is left unset.
                if (profile > 0)
                {
                    // All seven fields are written from oUserInfo, so a caller has to send the
                    // full set of values, not only the changed ones.
                    strQ = "Update tbl_Users set [First] = @First, [Last] = @Last, [Addr] = @Addr, [City]= @City, [Country]= @Country, [State] = @State, [Zipcode] = @Zipcode where ProfileID = @ProfileID ";
                    using (SqlCommand cmdUpd = new SqlCommand(strQ, oConnection))
                    {
                        cmdUpd.Parameters.Add("@First", oUserInfo.First);
                        cmdUpd.Parameters.Add("@Last", oUserInfo.Last);
                        cmdUpd.Parameters.Add("@Addr", oUserInfo.Addr);
                        cmdUpd.Parameters.Add("@City", oUserInfo.City);
                        cmdUpd.Parameters.Add("@Country", oUserInfo.Country);
                        cmdUpd.Parameters.Add("@State", oUserInfo.State);
                        cmdUpd.Parameters.Add("@Zipcode", oUserInfo.Zipcode);
                        cmdUpd.Parameters.Add("@ProfileID", oUserInfo.Profile);
                        cmdUpd.ExecuteNonQuery();
                        oResp.Result = true;
                        oResp.MSG_USER = "User information updated ";
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("AFL_EDIT_USER_INFO " + ex.Message.ToString(), LogItemSeverity.Fatal);
            }
            return oResp;
        }

        /// <summary>
        /// Changes a password only after confirming that the old password matches the stored one
        /// for that profile.
        /// </summary>
        public Ret_BOOL CHANGE_AGL_USER_PWD(AFL_USER_CHNG_PWD oChngPwd)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;
            try
            {
                if (oChngPwd == null) return ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                int count = 0;
                int profile = 0;
                if (oChngPwd != null)
                {
                    // Convert.ToInt32 throws on non-numeric Profile text, and the catch logs it at
                    // Information severity.
                    profile = Convert.ToInt32(oChngPwd.Profile);

                    string strQ = "select Count(*) from tbl_Users with (nolock) where ProfileID = @Profile and [Password] = @Pass  ";
                    using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                    {
                        cmdSel.Parameters.Add("@Profile", profile);
                        cmdSel.Parameters.Add("@Pass", oChngPwd.Old_Pwd);
                        using (SqlDataReader oReader = cmdSel.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (!oReader.IsDBNull(0)) count = Convert.ToInt32(oReader.GetValue(0));
                            }
                        }
                    }
                    // An unknown profile and a wrong old password both give a count of 0 and the
                    // same failure message.
                    if (count > 0)
                    {
                        strQ = "Update tbl_Users set [Password] = @Pass where ProfileID = @Profile ";
                        using (SqlCommand cmdUpd = new SqlCommand(strQ, oConnection))
                        {
                            cmdUpd.Parameters.Add("@Profile", profile);
                            cmdUpd.Parameters.Add("@Pass", oChngPwd.New_Pwd);
                            cmdUpd.ExecuteNonQuery();
                            ret.Result = true;
                            ret.MSG_USER = "Password changed successfully ";
                        }
                    }
                    else
                    {
                        ret.MSG_USER = "Failed to change password";
                        oLogMsg.logMsg("CHANGE_AGL_USER " + ret.MSG_USER + " for " + profile.ToString(), LogItemSeverity.Fatal);
                    }

                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("CHANGE_AGL_USER " + ex.Message.ToString(), LogItemSeverity.Information);
            }

            return ret;
        }
        /// <summary>
        /// Resets the password for a phone number to a newly generated one and mails it to the
        /// profile's address.
        /// </summary>
        public Ret_BOOL RESET_AGL_SET_USER_PWD(AFL_USER_RESET_PWD oRstPwd)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;
            try
            {
                if (oRstPwd == null) return ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                int count = 0;
                int profile = 0;
                if (oRstPwd != null)
                {

                    // Any positive count of tbl_Users rows with this phone lets the reset go
                    // ahead.
                    string strQ = "select Count(*) from tbl_Users with (nolock) where Phone = @Phone ";
                    using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                    {
                        cmdSel.Parameters.Add("@Phone", oRstPwd.Email_Phone);
                        using (SqlDataReader oReader = cmdSel.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (!oReader.IsDBNull(0)) count = Convert.ToInt32(oReader.GetValue(0));
                            }
                        }
                    }
                    if (count > 0)
                    {
                        // A new password is set on the profile and mailed to its owner.
                        string sPwd = oGenerateRef.GENERATE_USR_PWD(8);
                        // The update sets every row with this phone to the same value returned by
                        // GENERATE_USR_PWD(8).
                        strQ = "Update tbl_Users set [Password] = @Pass where Phone = @Phone ";
                        using (SqlCommand cmdUpd = new SqlCommand(strQ, oConnection))
                        {
                            cmdUpd.Parameters.Add("@Pass", sPwd);
                            cmdUpd.Parameters.Add("@Phone", oRstPwd.Email_Phone);
                            cmdUpd.ExecuteNonQuery();
                            ret.Result = true;
                            ret.MSG_USER = "Password reset successfully ";
                        }
                        // The mail goes out after the update. If mailing throws, the catch logs
                        // the error, but Result has already been set to true.
                        MAIL_AFL_USER_BY_PHONE(oRstPwd.Email_Phone, "AFL_RESET_PWD", "[#Pass]", sPwd);
                    }
                    else
                    {
                        ret.MSG_USER = "Your profile does not exists";
                        oLogMsg.logMsg("CHANGE_AGL_USER " + ret.MSG_USER + " for " + profile.ToString(), LogItemSeverity.Fatal);
                    }

                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("CHANGE_AGL_USER " + ex.Message.ToString(), LogItemSeverity.Information);
            }

            return ret;
        }
        /// <summary>
        /// Sends a reset token instead of a new password. It looks up the profile by phone, stores
        /// a token in tbl_Temp_UIDs and mails that token. Result becomes true once the token row is
        /// inserted.
        /// </summary>
        public Ret_BOOL RESET_AGL_USER_PWD_URL(AFL_USER_RESET_PWD oRstPwd)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;
            try
            {
                if (oRstPwd == null) return ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                int count = 0;
                int profile = 0;
                if (oRstPwd != null)
                {
                    string strQ = "select ProfileID from tbl_Users with (nolock) where Phone = @Phone ";
                    using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                    {
                        cmdSel.Parameters.Add("@Phone", oRstPwd.Email_Phone);
                        using (SqlDataReader oReader = cmdSel.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (!oReader.IsDBNull(0)) profile = Convert.ToInt32(oReader.GetValue(0));
                            }
                        }
                    }
                    // A profile of 0 means no row matched the phone, or its id was null.
                    if (profile > 0)
                    {

                        DateTime timeNow = System.DateTime.Now.ToUniversalTime();
                        // Example: at 10:45 UTC, dtCurr is 10:15 UTC, so the lookup only considers
                        // tokens created after that time with Status 1.
                        DateTime dtCurr = timeNow.AddMinutes(-30);

                        // iStatus 1 is stored on the new token and is also the Status value the
                        // lookup filters on.
                        int iStatus = 1;
                        int iUIDCt = 0;
                        string sUID = "";
                        strQ = "Select [Token] from tbl_Temp_UIDs with (nolock) where [CreatedOn] > @dtCurr and [Status] = 1";
                        using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                        {
                            cmd.Parameters.Add("@dtCurr", dtCurr);
                            using (SqlDataReader oReader = cmd.ExecuteReader())
                            {
                                if (oReader.Read())
                                {
                                    if (!oReader.IsDBNull(0)) sUID = Convert.ToString(oReader.GetValue(0));
                                }
                            }
                        }
                        if (iUIDCt <= 0)
                        {
                            // GET_REF_SH_UNIQ provides the new token, which is inserted with the
                            // profile, TypeID 1, Status 1 and the current UTC time, so later
                            // lookups within thirty minutes see it.
                            sUID = oGenerateRef.GET_REF_SH_UNIQ();
                            strQ = "Insert into tbl_Temp_UIDs ([Token], [Profile], [TypeID], [Status], [CreatedOn]) values (@Token, @Profile, @Type, @Status, @CreatedOn) ";

                            using (SqlCommand cmd = new SqlCommand(strQ, oConnection))
                            {
                                cmd.Parameters.Add("@Token", sUID);
                                cmd.Parameters.Add("@Profile", profile);
                                cmd.Parameters.Add("@Status", iStatus);
                                cmd.Parameters.Add("@CreatedOn", System.DateTime.Now.ToUniversalTime());
                                cmd.Parameters.Add("@Type", 1);
                                cmd.ExecuteNonQuery();
                                ret.Result = true;
                            }
                        }
                        // Only a non-empty token is mailed; the AFL_RESET_URL template gets it in
                        // place of [#Token].
                        if (sUID.Length > 0)
                        {
                            MAIL_AFL_USER_BY_PHONE(oRstPwd.Email_Phone, "AFL_RESET_URL", "[#Token]", sUID);
                        }

                    }
                    else
                    {
                        ret.MSG_USER = "Your profile does not exists";
                        oLogMsg.logMsg("CHANGE_AGL_USER " + ret.MSG_USER + " for " + profile.ToString(), LogItemSeverity.Fatal);
                    }

                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("CHANGE_AGL_USER " + ex.Message.ToString(), LogItemSeverity.Information);
            }

            return ret;
        }
        /// <summary>
        /// Builds the dashboard figures for the profile in Reserve1 from three tables. Each table
        /// is read separately, so a missing row only leaves its own fields at their defaults.
        /// </summary>
        public AFL_USER_STAT GET_AFL_USER_COMM(TRX_IN_PARAM oParam)
        {
            AFL_USER_STAT oResp = new AFL_USER_STAT();
            try
            {
                if (oParam == null) return oResp;
                if (oConnection.State != ConnectionState.Open) InitializeDB();


                int profile = 0;
                if (oParam != null)
                {
                    if (oParam.Reserve1 != null)
                    {
                        if (oParam.Reserve1.Length > 0) profile = Convert.ToInt32(oParam.Reserve1);
                    }
                }

                // OvlEarn comes from the profile's row in tbl_AFL_Earn_Ovl, and stays at its
                // default when there is no row or the value is null.
                string strQ = " select [Commission] from tbl_AFL_Earn_Ovl with (nolock) where Profile = @Profile ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", profile);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0)) oResp.OvlEarn = Convert.ToDouble(oReader.GetValue(0));
                        }
                    }
                }
                // OvlLvl is the same running total that ADD_AFL_PRM_COMM keeps and
                // GET_AFL_LVL_COMM returns as OvlComm.
                strQ = " select [Commission] from tbl_AFL_Lvl_Prm_Comm with (nolock)  where Profile = @Profile ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", profile);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0)) oResp.OvlLvl = Convert.ToDouble(oReader.GetValue(0));
                        }
                    }
                }

                strQ = "select [UpdatedOn], [RewardID_Achi], [RewardID_Await], [Perc_Val1], [Perc_Val2], [Perc_Val3], [Recent_Val1], [Recent_Val2], [Recent_Val3] from tbl_AFL_Stat_DSH with (nolock) where Profile = @Profile ";
                using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
                {
                    cmdSel.Parameters.Add("@Profile", profile);
                    using (SqlDataReader oReader = cmdSel.ExecuteReader())
                    {
                        // Columns are mapped by position: Perc_Val1 to 3 fill Perc_CB, Perc_HD and
                        // Perc_Lvl, and Recent_Val1 to 3 fill TodayCB, TodayHD and TodayLvl. There
                        // are no null checks, so a null column throws InvalidCastException, which
                        // the catch logs, and the fields after it keep their defaults.
                        if (oReader.Read())
                        {

                            DateTime tm = Convert.ToDateTime(oReader.GetValue(0));
                            oResp.oStat=GET_TIMESTAMP(tm);
                            oResp.RewardID_Achi = Convert.ToInt32(oReader.GetValue(1));
                            oResp.RewardID_Await = Convert.ToInt32(oReader.GetValue(2));
                            oResp.Perc_CB = Convert.ToDouble(oReader.GetValue(3));
                            oResp.Perc_HD = Convert.ToDouble(oReader.GetValue(4));
                            oResp.Perc_Lvl = Convert.ToDouble(oReader.GetValue(5));
                            oResp.TodayCB = Convert.ToDouble(oReader.GetValue(6));
                            oResp.TodayHD = Convert.ToDouble(oReader.GetValue(7));
                            oResp.TodayLvl = Convert.ToDouble(oReader.GetValue(8));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_AFL_USER_COMM " + ex.Message.ToString(), LogItemSeverity.Information);
            }
            return oResp;
        }
        /// <summary>
        /// Keeps the profile's dashboard row of today's earnings that GET_AFL_USER_COMM reads: Mode 1
        /// (cash-back) adds to Recent_Val1 (TodayCB), Mode 3 (holding bonus) to Recent_Val2 (TodayHD).
        /// A new day starts from zero when the date moves on.
        /// </summary>
        private bool UPDATE_AFL_STAT(int Profile, int Mode, double Comm, DateTime dtTm)
        {
            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // Every Mode other than 3 goes to Recent_Val1, not only Mode 1.
                string sCol = (Mode == 3) ? "[Recent_Val2]" : "[Recent_Val1]";
                // This runs before the add so that totals from an earlier day are cleared first.
                // Example: with UpdatedOn at 23:50 the previous day and dtTm at 08:00, @Day is
                // 00:00 today, so all three columns become 0 and the add then leaves just Comm.
                // Recent_Val3 is cleared too, although this method never adds to it.
                string strQ = "Update tbl_AFL_Stat_DSH set [Recent_Val1] = 0, [Recent_Val2] = 0, [Recent_Val3] = 0 where Profile = @Profile and [UpdatedOn] < @Day";
                using (SqlCommand oCmd = new SqlCommand(strQ, oConnection))
                {
                    oCmd.Parameters.AddWithValue("@Profile", Profile);
                    oCmd.Parameters.AddWithValue("@Day", dtTm.Date);
                    oCmd.ExecuteNonQuery();
                }
                // sCol is one of two fixed column names, so no caller text enters the SQL, and
                // Comm is passed as a parameter. UpdatedOn becomes dtTm, which the day check on
                // the next call compares against.
                strQ = "Update tbl_AFL_Stat_DSH set " + sCol + " = " + sCol + " + @Comm, [UpdatedOn] = @dtTm where Profile = @Profile";
                using (SqlCommand oCmd = new SqlCommand(strQ, oConnection))
                {
                    oCmd.Parameters.AddWithValue("@Profile", Profile);
                    oCmd.Parameters.AddWithValue("@Comm", Comm);
                    oCmd.Parameters.AddWithValue("@dtTm", dtTm);
                    // A positive affected-row count means the profile's row existed. A count of 0
                    // falls through to the insert.
                    if (oCmd.ExecuteNonQuery() > 0)
                        return true;
                }
                // The first call for a profile creates its row with zero rewards and percentages.
                // Example: Mode 3 with Comm 4.0 stores Recent_Val2 4.0 and Recent_Val1 0.
                strQ = "Insert into tbl_AFL_Stat_DSH ([Profile], [UpdatedOn], [RewardID_Achi], [RewardID_Await], [Perc_Val1], [Perc_Val2], [Perc_Val3], [Recent_Val1], [Recent_Val2], [Recent_Val3]) values (@Profile, @dtTm, 0, 0, 0, 0, 0, @CB, @HD, 0)";
                using (SqlCommand oCmd = new SqlCommand(strQ, oConnection))
                {
                    oCmd.Parameters.AddWithValue("@Profile", Profile);
                    oCmd.Parameters.AddWithValue("@dtTm", dtTm);
                    oCmd.Parameters.AddWithValue("@CB", (Mode == 3) ? 0 : Comm);
                    oCmd.Parameters.AddWithValue("@HD", (Mode == 3) ? Comm : 0);
                    return oCmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at Error severity and the method returns false.
                oLogMsg.logMsg("UPDATE_AFL_STAT " + ex.Message, LogItemSeverity.Error);
            }
            return false;
        }

        /// <summary>
        /// Mails an affiliate one of the template mails of dealer 1001, as VerificationAPI mails its
        /// messages: [#User_Name] and the given token are put in place.
        /// </summary>
        private void MAIL_AFL_USER(string sTo, string sName, string sMailType, string sToken, string sValue)
        {
            // The Cc and Bcc lists are created empty rather than left null.
            MAILER_PARAM oMailerParam = new MAILER_PARAM();
            oMailerParam.lstTo = new List<String>();
            oMailerParam.lstCc = new List<String>();
            oMailerParam.lstBcc = new List<String>();
            oMailerParam.lstTo.Add(sTo);
            oMailerParam.htTemplate = new Hashtable();
            // Hashtable.Add throws ArgumentException if sToken is itself "[#User_Name]", because
            // keys must be unique.
            oMailerParam.htTemplate.Add("[#User_Name]", sName);
            oMailerParam.htTemplate.Add(sToken, sValue);
            oMailerParam.MailType = sMailType;
            oMailerParam.Dealer = 1001;
            oMailerObj.MAKE_EMAIL(oMailerParam);
        }

        /// <summary>
        /// Mails the tbl_Users profile of the phone through MAIL_AFL_USER.
        /// </summary>
        private void MAIL_AFL_USER_BY_PHONE(string sPhone, string sMailType, string sToken, string sValue)
        {
            // Name and address default to empty, so when no row matches the phone, MAIL_AFL_USER
            // is still called with an empty recipient and name.
            string sName = "", sEmail = "";
            string strQ = "select [First], [Email] from tbl_Users with (nolock) where Phone = @Phone ";
            // There is no connection check or catch here. The method relies on its caller having
            // opened oConnection, and any exception goes up to the caller's catch; both reset
            // methods call it inside their try.
            using (SqlCommand cmdSel = new SqlCommand(strQ, oConnection))
            {
                cmdSel.Parameters.Add("@Phone", sPhone);
                using (SqlDataReader oReader = cmdSel.ExecuteReader())
                {
                    if (oReader.Read())
                    {
                        // Convert.ToString returns an empty string for DBNull, so a null name or
                        // email does not throw.
                        sName = Convert.ToString(oReader.GetValue(0));
                        sEmail = Convert.ToString(oReader.GetValue(1));
                    }
                }
            }
            MAIL_AFL_USER(sEmail, sName, sMailType, sToken, sValue);
        }
        #endregion
    }
}
