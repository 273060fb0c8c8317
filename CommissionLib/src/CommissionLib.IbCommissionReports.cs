/*
 * Reads and writes IB commission records in SQL Server for clients and administrators. Every
 * method runs its commands on the shared oConnection, and several call InitializeDB first when
 * that connection is not open. Each method catches any exception, logs it at Critical severity
 * through oLogMsg and returns whatever result object it had built so far. The ADD methods insert
 * earning rows into tbl_IB_Earn and linked sub-IB rows into tbl_IB_SubIB_Earn, which the GET
 * methods later read by profile, earning id or date range, paging with ROW_NUMBER bounds taken
 * from the filter. Admin methods maintain the package-to-commission mapping table and a profile's
 * commission plan, using in-memory caches alongside the tables.
 */
using System;
using System.Collections.Generic;
using StructCRMLib;
using LoggerNxLib;
using System.Data.SqlClient;
using StructNxLib;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        /// <summary>
        /// GET LOGIN COMMISSION 
        /// </summary>
        /// <param name="oFilter"></param>
        /// <returns></returns>
        public TRX_IB_EARN_ALL_v2 GET_CLIENT_IB_COMM(FILTER_INFO oFilter)
        {
            // Builds one profile's commission summary from three reads. The first gives the
            // commission totals from tbl_IB_Earn joined to tbl_IBReferal. The second counts the
            // sub-IB earnings credited to the profile in the date range. The third returns one
            // page of those earnings with each earning user's name and email. The result object
            // and its list are created before the try, so every return path hands back a non-null
            // object with an empty or partly filled list, including a null filter or an exception.
            TRX_IB_EARN_ALL_v2 oCommObj = new TRX_IB_EARN_ALL_v2();

            oCommObj.oLactCal = new StructNxLib.TIMESTAMP_INFO();
            oCommObj.lstEarn = new List<TRX_IB_EARN_BY_REFER>();

            try
            {
                // A null filter returns the empty summary at once: Commission, the totals and
                // Count keep their default values and lstEarn is empty.
                if (oFilter == null)
                    return oCommObj;

                // oConnection is shared by all methods of this class; when its state is anything
                // but Open, InitializeDB is called before any command below is built.
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                // The range is widened to whole days: dtFrom is cut to 00:00:00 of its day and
                // dtTo is moved to 23:59:59 of its day. A filter whose from and to fall on the
                // same day therefore selects every row stamped on that day, whatever times the
                // caller passed.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 0);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                // Value carries the profile id; if it cannot be converted to an int, the exception
                // is caught below and logged, and the empty summary is returned.
                int ReferBy = Convert.ToInt32(oFilter.Value);

                // This query has no date condition, so the totals cover every earning row of the
                // profile. The join is an inner join, so a profile that has a referral row but no
                // earning rows returns no rows and all totals stay zero.
                string query = "select oEarn.Commission, oRefer.TotalBusiness, oRefer.TotalLots, oRefer.TotalRefer  from tbl_IB_Earn oEarn with (nolock), tbl_IBReferal oRefer with (nolock) ";
                query += " where  oEarn.[Profile] = oRefer.MasterId and oEarn.[Profile] = @Profile ";

                using (SqlCommand cmdF = new SqlCommand(query, oConnection))
                {

                    cmdF.Parameters.Add("@Profile", ReferBy);
                    using (SqlDataReader reader = cmdF.ExecuteReader())
                    {
                        // The profile's commission is the sum of its earning rows.
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                // Only Commission accumulates. T_Business, T_Lots and T_Referred
                                // are assigned on each row, so they end up holding the values from
                                // the last row read. For earning rows of 10, 5 and 2.5 the result
                                // is a Commission of 17.5. A row whose Commission is NULL is
                                // skipped entirely, including its referral totals.
                                oCommObj.Commission += Convert.ToDouble(reader.GetValue(0));
                                oCommObj.T_Business = Convert.ToDouble(reader.GetValue(1));
                                oCommObj.T_Lots = Convert.ToDouble(reader.GetValue(2));
                                oCommObj.T_Referred = Convert.ToInt32(reader.GetValue(3));
                            }

                        }
                    }
                }

                // Count is the total number of matching sub-IB rows in the range, independent of
                // paging, so the caller can work out how many pages exist. It uses the same join
                // and conditions as the paged query below.
                string queryCount = "Select count(*) from tbl_IB_SubIB_Earn oCommObj with (nolock), tbl_Users oUser with (nolock)  where oUser.ProfileId = oCommObj.Profile and oCommObj.Referral = @Profile and ";
                queryCount += " oCommObj.[Timestamp] >= @dtFrom and oCommObj.[Timestamp] <= @dtTo ";

                using (SqlCommand cmdQCount = new SqlCommand(queryCount, oConnection))
                {
                    cmdQCount.Parameters.Add("@Profile", ReferBy);
                    cmdQCount.Parameters.Add("@dtFrom", dtFrom);
                    cmdQCount.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmdQCount.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!(reader.IsDBNull(0)))
                                oCommObj.Count = Convert.ToInt32(reader.GetValue(0));
                        }

                    }
                }

                // dtLastIBCalc is a member of the class, not read from the database here; it is
                // formatted with seconds and returned in oLactCal.
                oCommObj.oLactCal.Tm_Str = dtLastIBCalc.ToString("yyyy-MM-dd HH:mm:ss");

                // ROW_NUMBER numbers the matching rows newest first, and the outer WHERE keeps
                // rows numbered from Initial to MaxCount inclusive. MaxCount is therefore the last
                // row number, not a page size. Initial 1 and MaxCount 20 return the newest 20
                // rows; Initial 21 and MaxCount 40 return the next 20.
                string query1 = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oCommObj.[Timestamp] desc) RowNr, oCommObj.Commission, oCommObj.Lot, oCommObj.[Level], oUser.[First], oUser.Email, ";
                query1 += " oCommObj.[Timestamp], oUser.[ProfileId] from tbl_IB_SubIB_Earn oCommObj with (nolock), tbl_Users oUser with (nolock)  where oUser.ProfileId = oCommObj.Profile and oCommObj.Referral = @Profile and ";
                query1 += " oCommObj.[Timestamp] >= @dtFrom and oCommObj.[Timestamp] <= @dtTo ";

                query1 += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount ";

                using (SqlCommand cmdQ = new SqlCommand(query1, oConnection))
                {
                    cmdQ.Parameters.AddWithValue("@Initial", oFilter.Initial);
                    cmdQ.Parameters.AddWithValue("@MaxCount", oFilter.MaxCount);
                    cmdQ.Parameters.Add("@Profile", ReferBy);
                    cmdQ.Parameters.Add("@dtFrom", dtFrom);
                    cmdQ.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Column 0 is RowNr, which ROW_NUMBER always fills, so the data
                            // columns start at ordinal 1. The ordinals read below must follow the
                            // inner select list.
                            if (!(reader.IsDBNull(0)))
                            {
                                TRX_IB_EARN_BY_REFER oEarnObj = new TRX_IB_EARN_BY_REFER();

                                oEarnObj.Tm = new StructNxLib.TIMESTAMP_INFO();

                                oEarnObj.Comm = Convert.ToDouble(reader.GetValue(1));
                                oEarnObj.Lot = Convert.ToDouble(reader.GetValue(2));
                                oEarnObj.Lvl = Convert.ToInt32(reader.GetValue(3));
                                oEarnObj.Name = Convert.ToString(reader.GetValue(4));
                                oEarnObj.Email = Convert.ToString(reader.GetValue(5));
                                
                                oEarnObj.Tm = new StructNxLib.TIMESTAMP_INFO();
                                // Unlike the other lists in this class, these timestamps are
                                // formatted as a date only, without the time of day.
                                oEarnObj.Tm.Tm_Str = Convert.ToDateTime(reader.GetValue(6)).ToString("yyyy-MM-dd");
                                oEarnObj.Profile = Convert.ToInt64(reader.GetValue(7));

                                oCommObj.lstEarn.Add(oEarnObj);
                            }

                        }

                    }
                }

            }
            catch (Exception Excep)
            {
                // A failure after some reads keeps what was already filled. If the paged query
                // fails, for example, the caller still gets Commission and Count but an empty or
                // partial lstEarn. Apart from this log entry, nothing reports the error to the
                // caller.
                oLogMsg.logMsg("GET_CLIENT_IB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oCommObj;

        }

        /// <summary>
        /// Get List of Client Account By Commission 
        /// </summary>
        /// <param name="oFilter"></param>
        /// <returns></returns>
        public TRX_IB_BY_REFER_ACCOUNT_v2 GET_CLIENT_ACCOUNT_BY_IB_COMM(FILTER_INFO oFilter)
        {
            // Returns one page of per-account commission rows from tbl_IB_SubIB_Comm for one
            // profile and one referral. It also fills in the profile's name and email when the
            // profile is held in ht_UserProfile. This method does not test for a null filter or
            // reopen oConnection; a null filter throws inside the try, which is logged, and the
            // empty list is returned.
            TRX_IB_BY_REFER_ACCOUNT_v2 oAcList = new TRX_IB_BY_REFER_ACCOUNT_v2();
            oAcList.lstAccount = new List<TRX_IB_BY_REFER_ACCOUNT>();

            try
            {
                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 0);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                int refer = Convert.ToInt32(oFilter.Value);

                // Reserve1 holds the profile id and Value the referral id. Both go through
                // Convert.ToInt32, so a value that cannot be converted ends the call with an empty
                // list.
                int UserId = Convert.ToInt32(oFilter.Reserve1);

                // The cache is looked up with a boxed int, so only an entry stored under an equal
                // int key is found. When no entry is found, Email, Name and Profile stay at their
                // defaults, but the query still runs for UserId.
                if (ht_UserProfile.Contains(UserId))
                {
                    TRX_PROFILE oData = (TRX_PROFILE)ht_UserProfile[UserId];

                    oAcList.Email = oData.Email;
                    oAcList.Name = oData.First;
                    oAcList.Profile = UserId;
                }

                // Paging follows the same rule as in GET_CLIENT_IB_COMM: rows numbered Initial to
                // MaxCount inclusive, newest first. This method returns no total row count.
                string query = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, Commission, Lot, Account, [Timestamp], Level from tbl_IB_SubIB_Comm where Profile = @Profile and ";
                query += "  [Referral] = @ReferBy and [Timestamp] >= @dtFrom and [Timestamp] <= @dtTo ";

                query += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount ";

                using (SqlCommand cmdQ = new SqlCommand(query, oConnection))
                {
                    cmdQ.Parameters.AddWithValue("@Initial", oFilter.Initial);
                    cmdQ.Parameters.AddWithValue("@MaxCount", oFilter.MaxCount);
                    cmdQ.Parameters.Add("@Profile", UserId);
                    cmdQ.Parameters.Add("@dtFrom", dtFrom);
                    cmdQ.Parameters.Add("@dtTo", dtTo);
                    cmdQ.Parameters.Add("@ReferBy", refer);

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            if (!(reader.IsDBNull(0)))
                            {
                                TRX_IB_BY_REFER_ACCOUNT oAccObj = new TRX_IB_BY_REFER_ACCOUNT();
                                oAccObj.Tm = new StructNxLib.TIMESTAMP_INFO();
                                oAccObj.Comm = Convert.ToDouble(reader.GetValue(1));
                                oAccObj.Lot = Convert.ToDouble(reader.GetValue(2));
                                oAccObj.Account = Convert.ToInt64(reader.GetValue(3));

                                // Ordinals follow the inner select list: 1 Commission, 2 Lot, 3
                                // Account, 4 Timestamp, 5 Level. Level is read before Timestamp
                                // here but comes from the later column.
                                oAccObj.Lvl = Convert.ToInt32(reader.GetValue(5));

                                oAccObj.Tm = new StructNxLib.TIMESTAMP_INFO();
                                oAccObj.Tm.Tm_Str = Convert.ToDateTime(reader.GetValue(4)).ToString("yyyy-MM-dd HH:mm:ss");

                                oAcList.lstAccount.Add(oAccObj);
                            }


                        }

                    }
                }


            }
            catch (Exception Excep)
            {
                oLogMsg.logMsg("GET_CLIENT_ACCOUNT_BY_IB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oAcList;

        }

        /// <summary>
        /// GET LOGGED IN USER COMMISSION 
        /// </summary>
        /// <param name="oFilter"></param>
        /// <returns></returns>
        public TRX_IB_EARN_ALL GET_CLNT_IB_COMM(FILTER_INFO oFilter)
        {
            // Pages through one profile's own earning rows in tbl_IB_Earn for the date range. It
            // returns the total count in that range alongside the page, and each row carries its
            // id, commission, full timestamp and status.
            TRX_IB_EARN_ALL oPendingObj = new TRX_IB_EARN_ALL();

            oPendingObj.lstEarn = new List<TRX_IB_EARN>();

            try
            {
                if (oFilter == null)
                    return oPendingObj;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 0);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                int refId = Convert.ToInt32(oFilter.Value);

                // Count uses exactly the profile and date conditions of the paged query, so it
                // equals the number of rows the caller can reach across all pages.
                string queryCount = "select count(*) from tbl_IB_Earn with (nolock) where [Timestamp] >= @dtFrom AND [Timestamp] <= @dtTo and [Profile] = @ProfileId ";

                using (SqlCommand cmdQCount = new SqlCommand(queryCount, oConnection))
                {
                    cmdQCount.Parameters.Add("@ProfileId", refId);
                    
                    cmdQCount.Parameters.Add("@dtFrom", dtFrom);
                    cmdQCount.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmdQCount.ExecuteReader())
                    {
                        // count(*) always returns exactly one row, so a single Read is enough.
                        if(reader.Read())
                        {
                            if (!(reader.IsDBNull(0)))
                                oPendingObj.Count = Convert.ToInt32(reader.GetValue(0));

                        }
                    }
                }

                // Same paging rule as above: rows numbered Initial to MaxCount inclusive, newest
                // first. If Initial is greater than MaxCount the page is empty, while Count is
                // still filled.
                string query = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [id], [Commission], [Timestamp], [Status] ";
                query += " from tbl_IB_Earn with (nolock) where [Profile] = @ProfileId and ";
                query += " [Timestamp] >= @dtFrom and [Timestamp] <= @dtTo ";

                query += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount ";

                using (SqlCommand cmdQ = new SqlCommand(query, oConnection))
                {
                    cmdQ.Parameters.AddWithValue("@Initial", oFilter.Initial);
                    cmdQ.Parameters.AddWithValue("@MaxCount", oFilter.MaxCount);

                    cmdQ.Parameters.Add("@ProfileId", refId);
                    
                    cmdQ.Parameters.Add("@dtFrom", dtFrom);
                    cmdQ.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            if (!(reader.IsDBNull(0)))
                            {
                                TRX_IB_EARN oEarnObj = new TRX_IB_EARN();
                                oEarnObj.Tm = new StructNxLib.TIMESTAMP_INFO();
                                // The id column is returned as CommID. ADD_IB_SUBIB_COMM takes
                                // such an id as EarnID, and GET_CNLT_IB_SUBIB_COMM looks sub-IB
                                // rows up by it.
                                oEarnObj.CommID = Convert.ToInt32(reader.GetValue(1));
                                oEarnObj.Comm = Convert.ToDouble(reader.GetValue(2));
                                oEarnObj.Tm.Tm_Str = Convert.ToDateTime(reader.GetValue(3)).ToString("yyyy-MM-dd HH:mm:ss");
                                // The stored integer is cast straight to STATUS. A value with no
                                // matching member is kept as an unnamed enum value rather than
                                // rejected.
                                oEarnObj.Status = (STATUS)Convert.ToInt32(reader.GetValue(4));

                                oPendingObj.lstEarn.Add(oEarnObj);
                            }

                        }

                    }
                }

            }
            catch (Exception Excep)
            {
                oLogMsg.logMsg("GET_CLNT_IB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oPendingObj;

        }


        /// <summary>
        /// ADD CLIENT COMMISSION
        /// </summary>
        /// <param name="oAddEarn"></param>
        /// <returns></returns>
        public Ret_BOOL ADD_IB_COMM(TRX_IB_EARN_ADD oAddEarn)
        {
            // Inserts one earning row into tbl_IB_Earn for oAddEarn.Profile. The commission,
            // FromCount and status come from oAddEarn.oEarn, and the timestamp is set here.
            Ret_BOOL oRetResult = new Ret_BOOL();

            try
            {
                // Result starts false and becomes true only after the insert returns. A null
                // argument, a null oEarn or a database error all leave it false.
                oRetResult.Result = false;
                if (oAddEarn == null)
                    return oRetResult;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                DateTime dtInvest = DateTime.Now;
                // Timestamps are written in UTC. The reading methods compare them against filter
                // bounds built from the filter dates as given, with no time zone conversion.
                dtInvest = dtInvest.ToUniversalTime();

                string query1 = "Insert into tbl_IB_Earn ([Profile], [Commission], [Timestamp], [FromCount], [Status])";
                query1 += " values(@Profile, @Comm,@dateTime,@From,@Status)";

                using (SqlCommand cmdQ1 = new SqlCommand(query1, oConnection))
                {
                    cmdQ1.Parameters.Add("@Profile", oAddEarn.Profile);
                    cmdQ1.Parameters.Add("@Comm", oAddEarn.oEarn.Comm);
                    cmdQ1.Parameters.Add("@dateTime", dtInvest);
                    cmdQ1.Parameters.Add("@From", oAddEarn.oEarn.From);
                    // Status is stored as its integer value; the reading methods cast it back to
                    // STATUS.
                    cmdQ1.Parameters.Add("@Status", (int)oAddEarn.oEarn.Status);

                    cmdQ1.ExecuteNonQuery();

                    oRetResult.Result = true;
                    oRetResult.MSG_USER = "IB Commion Added successfully";

                }

               
            }

            catch (Exception Excep)
            {
                oLogMsg.logMsg("ADD_IB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oRetResult;

        }


        /// <summary>
        /// ADD CLIENT SUB - IB COMMISSION
        /// </summary>
        /// <param name="oIB_SUBIB_Earn"></param>
        /// <returns></returns>
        public Ret_BOOL ADD_IB_SUBIB_COMM(TRX_IB_SUBIB_EARN_ADD oIB_SUBIB_Earn)
        {
            // Inserts one sub-IB earning row into tbl_IB_SubIB_Earn. The row links an earning
            // (EarnID) to the profile that generated it and the referral credited, with its level,
            // lot and status.
            Ret_BOOL oRetResult = new Ret_BOOL();

            try
            {
                oRetResult.Result = false;
                if (oIB_SUBIB_Earn == null)
                    return oRetResult;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // As in ADD_IB_COMM, the timestamp is taken at insert time and stored in UTC.
                // GET_CLIENT_IB_COMM later selects these rows by that timestamp and by Referral.
                DateTime dtInvest = DateTime.Now;

                dtInvest = dtInvest.ToUniversalTime();

                string query1 = "Insert into tbl_IB_SubIB_Earn ([EarNID], [Profile], [Referral], [Commission], [Timestamp], [Level], [Lot], [Status])";
                query1 += " values(@EarnID,@Profile,@Referal, @Comm,@dateTime,@Level,@Lot,@Status)";

                using (SqlCommand cmdQ1 = new SqlCommand(query1, oConnection))
                {
                    cmdQ1.Parameters.Add("@EarnID", oIB_SUBIB_Earn.EarnID);
                    cmdQ1.Parameters.Add("@Profile", oIB_SUBIB_Earn.Profile);
                    cmdQ1.Parameters.Add("@Referal", oIB_SUBIB_Earn.Referal);
                    cmdQ1.Parameters.Add("@Comm", oIB_SUBIB_Earn.Comm);
                    cmdQ1.Parameters.Add("@dateTime", dtInvest);
                    cmdQ1.Parameters.Add("@Level", oIB_SUBIB_Earn.Level);
                    cmdQ1.Parameters.Add("@Lot", oIB_SUBIB_Earn.Lot);
                    cmdQ1.Parameters.Add("@Status", (int)oIB_SUBIB_Earn.Status);

                    cmdQ1.ExecuteNonQuery();

                    // A true Result means only that ExecuteNonQuery returned without an exception;
                    // the number of affected rows is not checked.
                    oRetResult.Result = true;
                    oRetResult.MSG_USER = "Sub IB Commion Added successfully";

                }

            }

            catch (Exception Excep)
            {
                oLogMsg.logMsg("ADD_IB_SUBIB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oRetResult;

        }

        /// <summary>
        /// //GET SUB/CHILIB FOR CLIENT
        /// </summary>
        /// <param name="oFilterObj"></param>
        /// <returns></returns>
        public TRX_IB_SUBIB_EARN_ALL GET_CNLT_IB_SUBIB_COMM(IBNx_SUBID_FILTER_INFO oFilterObj)
        {
            // Returns every sub-IB earning row linked to one earning id (CommID), joined to
            // tbl_Users for the name and email of each row's Profile. There is no paging and no
            // date condition.
            TRX_IB_SUBIB_EARN_ALL oSubIBObj = new TRX_IB_SUBIB_EARN_ALL();
            oSubIBObj.lstEarn_SubIB = new List<TRX_IB_SUBIB_EARN>();

            try
            {
                if (oFilterObj == null)
                    return oSubIBObj;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                string query = "Select oEarn.[EarNID], oEarn.[Profile],oUser.[First],oUser.[Email], oEarn.[Commission], oEarn.[Timestamp], oEarn.[Level], oEarn.[Lot], oEarn.[Status] ";
                query += " from tbl_IB_SubIB_Earn oEarn with (nolock), tbl_Users oUser with (nolock) where oEarn.[Profile] = oUser.[ProfileId] AND [EarNID] = @CommID";


                using (SqlCommand cmdF = new SqlCommand(query, oConnection))
                {
                    cmdF.Parameters.Add("@CommID", oFilterObj.CommID);

                    using (SqlDataReader reader = cmdF.ExecuteReader())
                    {

                        while (reader.Read())
                        {

                            if (!(reader.IsDBNull(0)))
                            {
                                TRX_IB_SUBIB_EARN oEarnObj = new TRX_IB_SUBIB_EARN();
                                oEarnObj.Referal = new TRX_USER_SNAP();

                                oEarnObj.Tm = new StructNxLib.TIMESTAMP_INFO();

                                // CommID on the result is written on every row with the same
                                // value, the EarNID that was searched for; if no row matches, it
                                // keeps its default.
                                oSubIBObj.CommID = Convert.ToInt32(reader.GetValue(0));
                                // Referal is filled from the row's Profile column and that user's
                                // details, not from the Referral column.
                                oEarnObj.Referal.UserID = Convert.ToInt32(reader.GetValue(1));
                                oEarnObj.Referal.Name = Convert.ToString(reader.GetValue(2));
                                oEarnObj.Referal.Email = Convert.ToString(reader.GetValue(3));

                                oEarnObj.Comm = Convert.ToDouble(reader.GetValue(4));
                                oEarnObj.Tm.Tm_Str = Convert.ToDateTime(reader.GetValue(5)).ToString("yyyy-MM-dd HH:mm:ss");
                                oEarnObj.Level = Convert.ToInt32(reader.GetValue(6));
                                oEarnObj.Lot = Convert.ToDouble(reader.GetValue(7));
                                oEarnObj.Status = (STATUS)Convert.ToInt32(reader.GetValue(8));

                                oSubIBObj.lstEarn_SubIB.Add(oEarnObj);
                            }


                        }

                    }

                }
            }
            catch (Exception Excep)
            {
                oLogMsg.logMsg("GET_CNLT_IB_SUBIB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oSubIBObj;
        }

        /// <summary>
        /// GET COMMISSION FOR ADMIN
        /// </summary>
        /// <param name="oFilter"></param>
        /// <returns></returns>
        public TRX_IB_EARN_ADM_GET_ALL GET_ADM_IB_COMM(FILTER_INFO oFilter)
        {
            // Returns one page of earning rows across all profiles for the admin view, joined to
            // tbl_Users for name and email. The rows can be narrowed by a substring match on email
            // or first name.
            TRX_IB_EARN_ADM_GET_ALL oPendingObj = new TRX_IB_EARN_ADM_GET_ALL();

            oPendingObj.lstEarn = new List<TRX_IB_EARN_ADM_GET>();

            try
            {
                if (oFilter == null)
                    return oPendingObj;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // oType is converted to int, then cast through short to FILTER_TYPE. A value that
                // cannot be converted to int throws, is logged, and the empty result is returned.
                FILTER_TYPE oType = (FILTER_TYPE)(short)Convert.ToInt32(oFilter.oType);

                DateTime dtFrom = Convert.ToDateTime(oFilter.dtFrom);
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 0);
                DateTime dtTo = Convert.ToDateTime(oFilter.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59);

                // This count has only the date conditions, so it counts the rows of every profile
                // regardless of the email or name filter and of the join to tbl_Users.
                string queryCount = "SELECT count(*) from tbl_IB_Earn with (nolock) where [Timestamp] >= @dtFrom AND [Timestamp] <= @dtTo ";

                using (SqlCommand cmdQCount = new SqlCommand(queryCount, oConnection))
                {

                    cmdQCount.Parameters.Add("@dtFrom", dtFrom);
                    cmdQCount.Parameters.Add("@dtTo", dtTo);

                    using (SqlDataReader reader = cmdQCount.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!(reader.IsDBNull(0)))
                                oPendingObj.Count = Convert.ToInt32(reader.GetValue(0));

                        }
                    }
                }

                string query = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oEarn.[Timestamp] desc) RowNr, oEarn.[id], oEarn.[Commission],oEarn.[Timestamp],oEarn.[Status],oEarn.[Profile],oUser.[First],oUser.[Email]"; 
                query += " from tbl_IB_Earn oEarn with (nolock), tbl_Users oUser with (nolock) where oEarn.[Profile] = oUser.[ProfileId]  ";

                // A FILTER_TYPE other than NONE, EMAIL or NAME adds no condition, so it behaves
                // like NONE.
                if(oType != FILTER_TYPE.NONE)
                {
                    // The search text is passed as a parameter and wrapped in % on the server,
                    // giving a contains match. A % or _ inside the value still acts as a LIKE
                    // wildcard.
                    if (oType == FILTER_TYPE.EMAIL)
                        query += " and oUser.[Email] LIKE '%' + @Value + '%'";

                    if (oType == FILTER_TYPE.NAME)
                        query += " and oUser.[First] LIKE '%' + @Value + '%'"; // search using first name column 
                }

                query += " and oEarn.[Timestamp] >= @dtFrom and oEarn.[Timestamp] <= @dtTo  ";
                query += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount ";

                using (SqlCommand cmdQ = new SqlCommand(query, oConnection))
                {
                    cmdQ.Parameters.AddWithValue("@Initial", oFilter.Initial);
                    cmdQ.Parameters.AddWithValue("@MaxCount", oFilter.MaxCount);
                    cmdQ.Parameters.Add("@dtFrom", dtFrom);
                    cmdQ.Parameters.Add("@dtTo", dtTo);
                    // Concatenating with an empty string turns a null Value into an empty string,
                    // and LIKE '%' + '' + '%' then matches every non-null email or name. The
                    // parameter is added even when the query does not reference it.
                    cmdQ.Parameters.AddWithValue("@Value", "" + oFilter.Value);

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            if (!(reader.IsDBNull(0)))
                            {
                                TRX_IB_EARN_ADM_GET oEarnObj = new TRX_IB_EARN_ADM_GET();
                                oEarnObj.oEarn = new TRX_IB_EARN();
                                oEarnObj.UserInfo = new TRX_USER_SNAP();
                                oEarnObj.oEarn.Tm = new StructNxLib.TIMESTAMP_INFO();
                                oEarnObj.oEarn.CommID = Convert.ToInt32(reader.GetValue(1));
                                oEarnObj.oEarn.Comm = Convert.ToDouble(reader.GetValue(2));
                                oEarnObj.oEarn.Tm.Tm_Str = Convert.ToDateTime(reader.GetValue(3)).ToString("yyyy-MM-dd HH:mm:ss");
                                oEarnObj.oEarn.Status = (STATUS)Convert.ToInt32(reader.GetValue(4));
                                // UserID comes from oEarn.Profile at ordinal 5, not from the user
                                // table.
                                oEarnObj.UserInfo.UserID = Convert.ToInt32(reader.GetValue(5));
                                oEarnObj.UserInfo.Name = Convert.ToString(reader.GetValue(6));
                                oEarnObj.UserInfo.Email = Convert.ToString(reader.GetValue(7));

                                oPendingObj.lstEarn.Add(oEarnObj);
                            }

                        }

                    }
                }

            }
            catch (Exception Excep)
            {
                oLogMsg.logMsg("GET_CLNT_IB_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oPendingObj;

        }

        public TRX_ADM_STAT_DSH GET_ADM_STAT_DSH()
        {
            TRX_ADM_STAT_DSH oAdmObj = new TRX_ADM_STAT_DSH();
            oAdmObj.lstStat = new List<TRX_ADM_STAT_TM>();

            try
            {


            }
            catch (Exception Excep)
            {
                oLogMsg.logMsg("GET_ADM_STAT_DSH " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oAdmObj;
        }

        /// <summary>
        /// Adds a package-to-commission pair to tbl_IB_Def_Pkg_CommP only when that exact pair is
        /// not already stored; an existing pair gives Result false with a message saying so. The
        /// method neither reopens the connection nor tests the argument for null, so a null
        /// argument is caught, logged, and returns false.
        /// </summary>
        public Ret_BOOL ADD_ADM_DEF_PKG_COMM(IB_PKG_COMM_ADD oPkgCommAdd)
        {
            Ret_BOOL oRetResult = new Ret_BOOL();

            oRetResult.Result = false;

            try
            {
                int iCount = 0;

                string query1 = "Select count(*) from tbl_IB_Def_Pkg_CommP with (nolock) where [PkgID] = @PkgID and [CommID] = @CommID ";

                using (SqlCommand cmdQ = new SqlCommand(query1, oConnection))
                {

                    cmdQ.Parameters.Add("@PkgID", oPkgCommAdd.PkgID);
                    cmdQ.Parameters.Add("@CommID", oPkgCommAdd.CommID);

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        if(reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                iCount = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                // A count of zero is required before inserting, so this method adds a given PkgID
                // and CommID pair only when the count finds no row for it.
                if(iCount <= 0)
                {
                    string query2 = "Insert into tbl_IB_Def_Pkg_CommP ([PkgID], [CommID] ) values (@PkgID, @CommID)";

                    using (SqlCommand cmdQ1 = new SqlCommand(query2, oConnection))
                    {

                        cmdQ1.Parameters.Add("@PkgID", oPkgCommAdd.PkgID);
                        cmdQ1.Parameters.Add("@CommID", oPkgCommAdd.CommID);

                        cmdQ1.ExecuteNonQuery();

                        oRetResult.Result = true;
                        oRetResult.MSG_USER = "Default Package Mapper ";
                        // Both the success path and the duplicate path log the user message at
                        // Critical severity.
                        oLogMsg.logMsg("ADD_ADM_DEF_PKG_COMM " + oRetResult.MSG_USER, StructNxLib.LogItemSeverity.Critical);

                    }

                }
                else
                {
                    oRetResult.MSG_USER = "Package & commission already configured  ";
                    oLogMsg.logMsg("ADD_ADM_DEF_PKG_COMM " + oRetResult.MSG_USER, StructNxLib.LogItemSeverity.Critical);

                }

            }

            catch (Exception Excep)
            {
                oLogMsg.logMsg("ADD_ADM_DEF_PKG_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oRetResult;
        }

        /// <summary>
        /// GET ALL DEFAULT COMMISSION FOR PACKAGE 
        /// </summary>
        /// <param name="oParam"></param>
        /// <returns></returns>
        public List<IB_PKG_COMM_GET> GET_ADM_DEF_PLG_COMM(TRX_IN_PARAM oParam)
        {
            // Lists every stored package-to-commission pair and fills Comm from the in-memory
            // ht_Commission entry for each CommID.
            List<IB_PKG_COMM_GET> lstPkg = new List<IB_PKG_COMM_GET>();

            try
            {
               

                string query1 = "Select [PkgID], [CommID] from tbl_IB_Def_Pkg_CommP with (nolock)  ";

                using (SqlCommand cmdQ = new SqlCommand(query1, oConnection))
                {
                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a NULL PkgID are skipped. A CommID missing from
                            // ht_Commission still produces an entry, with Comm left at its
                            // default.
                            if(!reader.IsDBNull(0))
                            {
                                IB_PKG_COMM_GET oPkg = new IB_PKG_COMM_GET();

                                oPkg.PkgID = Convert.ToInt32(reader.GetValue(0));
                                oPkg.CommID = Convert.ToInt32(reader.GetValue(1));

                                if(ht_Commission.Contains(oPkg.CommID))
                                {
                                    IBNx_COMISSION_ADD_GET oCommInfo = (IBNx_COMISSION_ADD_GET)ht_Commission[oPkg.CommID];

                                    oPkg.Comm = oCommInfo.oCommmission.Commission;
                                }

                                lstPkg.Add(oPkg);
                            }
                                
                        }
                    }
                }

            }

            catch (Exception Excep)
            {
                oLogMsg.logMsg("GET_ADM_DEF_PLG_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return lstPkg;
        }

        /// <summary>
        /// //DELETE DEFAULT PACKAGE 
        /// </summary>
        /// <param name="oPkgCommAdd"></param>
        /// <returns></returns>
        public Ret_BOOL DEL_ADM_DEF_PKG_COMM(IB_PKG_COMM_ADD oPkgCommAdd)
        {
            // Removes a package-to-commission pair from tbl_IB_Def_Pkg_CommP after checking that
            // it exists. A missing pair gives Result false with a message, and no delete is run.
            Ret_BOOL oRetResult = new Ret_BOOL();

            oRetResult.Result = false;

            try
            {
                int iCount = 0;

                string query1 = "Select count(*) from tbl_IB_Def_Pkg_CommP with (nolock) where [PkgID] = @PkgID and [CommID] = @CommID ";

                using (SqlCommand cmdQ = new SqlCommand(query1, oConnection))
                {

                    cmdQ.Parameters.Add("@PkgID", oPkgCommAdd.PkgID);
                    cmdQ.Parameters.Add("@CommID", oPkgCommAdd.CommID);

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                iCount = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                if (iCount > 0)
                {
                    // The delete matches on both columns, so it removes every row holding that
                    // pair. On success MSG_USER is left unset.
                    string query2 = "delete from tbl_IB_Def_Pkg_CommP where  [PkgID] = @PkgID and [CommID] = @CommID ";

                    using (SqlCommand cmdQ1 = new SqlCommand(query2, oConnection))
                    {

                        cmdQ1.Parameters.Add("@PkgID", oPkgCommAdd.PkgID);
                        cmdQ1.Parameters.Add("@CommID", oPkgCommAdd.CommID);

                        cmdQ1.ExecuteNonQuery();

                        oRetResult.Result = true;
                    }

                }
                else
                {
                    oRetResult.MSG_USER = "Package & commission does not exists";
                    oLogMsg.logMsg("ADD_ADM_DEF_PKG_COMM " + oRetResult.MSG_USER, StructNxLib.LogItemSeverity.Critical);

                }

            }

            catch (Exception Excep)
            {
                oLogMsg.logMsg("DEL_ADM_DEF_PKG_COMM " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oRetResult;
        }

        /// <summary>
        /// UPDATE REFERAL COMMISSION PLAN 
        /// </summary>
        /// <param name="oParam"></param>
        /// <returns></returns>
        public Ret_BOOL UPDATE_REFERAL_COMM_PLAN(TRX_IN_PARAM oParam)
        {
            // Sets the commission plan of one referral master profile in tbl_IBReferal and mirrors
            // it into ht_Profile_IB_Info. Reserve1 is the master id and Reserve2 the plan id; a
            // missing profile gives Result false with a message.
            Ret_BOOL oRetResult = new Ret_BOOL();

            oRetResult.Result = false;

            try
            {
                if (oParam == null)
                    return oRetResult;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // Reserve1 is read as a long and Reserve2 as an int, and the cache lookup further
                // down uses this long as its key.
                long lMasterId = Convert.ToInt64(oParam.Reserve1);
                int commId = Convert.ToInt32(oParam.Reserve2);

                int iCount = 0;

                string query1 = "Select count(*) from tbl_IBReferal with (nolock) where MasterId = @MasterId ";

                using (SqlCommand cmdQ = new SqlCommand(query1, oConnection))
                {

                    cmdQ.Parameters.Add("@MasterId", lMasterId);
                    

                    using (SqlDataReader reader = cmdQ.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                iCount = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                // The existence check lets the method report a missing profile; without it, the
                // update would touch zero rows and still return true.
                if (iCount > 0)
                {
                    string query2 = "Update tbl_IBReferal set CommissionPlan = @CommissionPlan where MasterId = @MasterId ";

                    using (SqlCommand cmdQ1 = new SqlCommand(query2, oConnection))
                    {

                        cmdQ1.Parameters.Add("@MasterId", lMasterId);
                        cmdQ1.Parameters.Add("@CommissionPlan", commId);

                        cmdQ1.ExecuteNonQuery();

                        // The cache is changed only after the database update returns, so a failed
                        // update leaves both the table and the cache in their old state. A profile
                        // not held in the cache is changed in the table only. The cached entry is
                        // cast to IB_PROFILE_INFO and its CommID is assigned in place.
                        oRetResult.Result = true;
                        oRetResult.MSG_USER = "Commission plan updated for the profile ";
                        // The trade worker reads the profile's plan from ht_Profile_IB_Info.
                        if (ht_Profile_IB_Info.Contains(lMasterId))
                            ((IB_PROFILE_INFO)ht_Profile_IB_Info[lMasterId]).CommID = commId;

                        oLogMsg.logMsg("UPDATE_REFERAL_COMM_PLAN: " + oRetResult.MSG_USER, StructNxLib.LogItemSeverity.Information);

                    }

                }
                else
                {
                    oRetResult.MSG_USER = "Profile does not exists ";

                    oLogMsg.logMsg("UPDATE_REFERAL_COMM_PLAN: " + oRetResult.MSG_USER, StructNxLib.LogItemSeverity.Information);

                }

            }

            catch (Exception Excep)
            {
                oLogMsg.logMsg("UPDATE_REFERAL_COMM_PLAN " + Excep.Message.ToString(), StructNxLib.LogItemSeverity.Critical);
            }

            return oRetResult;
        }


    }
}
