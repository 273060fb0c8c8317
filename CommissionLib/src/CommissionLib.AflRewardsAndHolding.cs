/*
 * Reads and writes affiliate reward configurations, per-profile reward triggers, holding-rate
 * packages and referral links in SQL Server, running every query on the shared oConnection. Each
 * public method builds parameterised SQL, catches any exception, logs it through oLogMsg and
 * returns a result object that stays unset or partly filled on failure. Write methods mostly count
 * first and then act: the count picks INSERT or UPDATE, or decides whether an update or delete
 * goes ahead. Holding ranges are stored as one RangeCfg string that ADD_AFL_HOLDING_RATE writes
 * and both holding readers parse back. Trigger readers pass stored datetimes through
 * GET_TIMESTAMP. Only UPDATE_REFER_BY and ADD_AFL_HOLDING_RATE call InitializeDB when the
 * connection is not open.
 */
using StructCRMLib;
using StructNxLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace CommissionLib
{
    public partial class CommissionLib
    {

        /// <summary>
        /// Sets ReferredBy for a profile in tbl_IBReferal. Reserve1 carries the profile id and
        /// Reserve2 the referrer id, both parsed as Int64. A null string parses to 0, and a
        /// non-numeric one throws FormatException, which the catch logs while Result stays false.
        /// Result becomes true only when a row with that MasterId exists and the update runs;
        /// otherwise MSG_USER says the profile does not exist.
        /// </summary>
        public Ret_BOOL UPDATE_REFER_BY(TRX_IN_PARAM oParam)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;

            try
            {
                // Null input returns before any database work, with Result false.
                if (oParam == null) return ret;
                // Reopens the shared connection when it is not open, because all three statements
                // below run on oConnection.
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                long ProfileId = Convert.ToInt64(oParam.Reserve1);
                long Refer = Convert.ToInt64(oParam.Reserve2);

                int count = 0;
                // The count decides whether the update runs, so an unknown profile produces a
                // not-found message rather than a silent zero-row update.
                string qUERY = "Select count(*) from tbl_IBReferal with (nolock) where MasterId = @MasterId ";
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@MasterId", ProfileId);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        if (dt.Read())
                        {
                            // A NULL count leaves count at 0, which sends control to the not-found
                            // branch.
                            if(!dt.IsDBNull(0)) count = Convert.ToInt32(dt.GetValue(0));
                        }

                    }
                }

                if (count > 0)
                {
                    // Every row with this MasterId is updated, so duplicate rows for one profile
                    // all get the same referrer.
                    string qUERY2 = "Update tbl_IBReferal set ReferredBy = @ReferredBy where MasterId = @MasterId ";
                    using (SqlCommand oCmd = new SqlCommand(qUERY2, oConnection))
                    {
                        oCmd.Parameters.Add("@MasterId", ProfileId);
                        oCmd.Parameters.Add("@ReferredBy", Refer);
                        oCmd.ExecuteNonQuery();

                        ret.Result = true;
                        ret.MSG_USER = "Refer by updated for the profile ";

                        oLogMsg.logMsg("UPDATE_REFER_BY: " + ret.MSG_USER, LogItemSeverity.Information);
                    }
                }
                else
                {
                    ret.MSG_USER = "Profile does not exists ";
                    oLogMsg.logMsg("UPDATE_REFER_BY: " + ret.MSG_USER, LogItemSeverity.Information);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_REFER_BY " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return ret;
        }


        /// <summary>
        /// Upserts a reward configuration keyed by its Reward name. A count of rows with that name
        /// picks either an INSERT, which creates a new row with Status 1, or an UPDATE of every
        /// other column. Unlike UPDATE_REFER_BY, it neither checks oRwrd for null nor reopens the
        /// connection. A null argument or a closed connection throws, the error is logged, and
        /// Result is not set to true.
        /// </summary>
        public Ret_BOOL ADD_ADM_AFL_REWARD(AFL_REWARD_CFG_ADD oRwrd)
        {
            Ret_BOOL ret = new Ret_BOOL();
            try
            {

                int count = 0;
                string qUERY = "Select count(*) from tbl_AFL_Reward_Cfg with (nolock) where [Reward] = @Reward ";
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@Reward", oRwrd.oCFG.Reward);

                    using (SqlDataReader dtReader = oCmd.ExecuteReader())
                    {
                        if (dtReader.Read())
                        {
                            // For a name already stored once, count is 1, and the update branch
                            // below replaces the insert text.
                            count = Convert.ToInt32(dtReader.GetValue(0));
                        }

                    }
                }



                //insert
                string qUERY1 = "Insert into  tbl_AFL_Reward_Cfg ([Reward], [T_Business], [T_Lot], [T_Refer], [S_Business], [S_Lot], [S_Refer], [Locking_Days], [BannerPath1], [BannerPath2], ";
                qUERY1 += " [BannerPath3], [Duration_Valid], [RewardInfo], [RewardTC], [Status] ) values (@Reward, @T_Business, @T_Lot, @T_Refer, @S_Business, @S_Lot, @S_Refer, ";
                qUERY1 += "  @Locking_Days, @BannerPath1, @BannerPath2, @BannerPath3, @Duration_Valid, @RewardInfo, @RewardTC, @Status) ";

                if (count > 0)
                {
                    // The update leaves [Status] out, so re-saving an existing reward keeps its
                    // current status. The @Status parameter added below is then not referenced by
                    // the statement.
                    qUERY1 = "Update tbl_AFL_Reward_Cfg set [T_Business] = @T_Business, [T_Lot] = @T_Lot, [T_Refer] = @T_Refer, [S_Business] = @S_Business, [S_Lot] = @S_Lot, [S_Refer] = @S_Refer, ";
                    qUERY1 += " [Locking_Days] = @Locking_Days, [BannerPath1] = @BannerPath1, [BannerPath2] = @BannerPath2, [BannerPath3] = @BannerPath3, [Duration_Valid] = @Duration_Valid, ";
                    qUERY1 += " [RewardInfo] = @RewardInfo, [RewardTC]= @RewardTC where [Reward] = @Reward ";
                }

                using (SqlCommand oCmd = new SqlCommand(qUERY1, oConnection))
                {
                    // Mapping: the T_ columns take the Valid_ values and the S_ columns take the
                    // Valid_Direct_ values. Both statements share this one parameter set, so a new
                    // column has to be added to the INSERT, the UPDATE and here.
                    oCmd.Parameters.Add("@Reward", oRwrd.oCFG.Reward);
                    oCmd.Parameters.Add("@T_Business", oRwrd.oCFG.Valid_Business);
                    oCmd.Parameters.Add("@T_Lot",    oRwrd.oCFG.Valid_Lot);
                    oCmd.Parameters.Add("@T_Refer", oRwrd.oCFG.Valid_Refer);
                    oCmd.Parameters.Add("@S_Business", oRwrd.oCFG.Valid_Direct_Busi);
                    oCmd.Parameters.Add("@S_Lot", oRwrd.oCFG.Valid_Direct_Lot);
                    oCmd.Parameters.Add("@S_Refer", oRwrd.oCFG.Valid_Direct_Refer);
                    oCmd.Parameters.Add("@Locking_Days", oRwrd.oCFG.LockingDays);
                    oCmd.Parameters.Add("@BannerPath1", oRwrd.oCFG.Banner1);
                    oCmd.Parameters.Add("@BannerPath2", oRwrd.oCFG.Banner2);
                    oCmd.Parameters.Add("@BannerPath3", oRwrd.oCFG.Banner3);
                    oCmd.Parameters.Add("@Duration_Valid", oRwrd.oCFG.Duration);
                    oCmd.Parameters.Add("@RewardInfo", oRwrd.oCFG.RewardInfo);
                    oCmd.Parameters.Add("@RewardTC", oRwrd.oCFG.TnC);
                    oCmd.Parameters.Add("@Status", 1);
                    oCmd.ExecuteNonQuery();

                    ret.Result = true;
                    ret.MSG_USER = "Affiliate Rewards configured";
                    oLogMsg.logMsg("ADD_AFL_REWARDS " + ret.MSG_USER, LogItemSeverity.Information);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_REWARDS " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return ret;
        }


        public List<AFL_REWARD_CFG_GET> GET_ADM_AFL_REWARD(TRX_IN_PARAM oParam)
        {
            List<AFL_REWARD_CFG_GET> lst = new List<AFL_REWARD_CFG_GET>();
            try
            {
                string qUERY = "Select RewardID, [Reward], [T_Business], [T_Lot], [T_Refer], [S_Business], [S_Lot], [S_Refer], [Locking_Days], [BannerPath1], [BannerPath2], [BannerPath3], [Duration_Valid], ";
                qUERY += " [RewardInfo], [RewardTC], [Status] from tbl_AFL_Reward_Cfg with (nolock) ";

                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    using (SqlDataReader dR = oCmd.ExecuteReader())
                    {
                        while (dR.Read())
                        {
                            // Rows whose RewardID is NULL are skipped and never reach the list.
                            if (!dR.IsDBNull(0))
                            {
                                AFL_REWARD_CFG_GET oR = new AFL_REWARD_CFG_GET();
                                oR.oCFG = new AFL_REWARD_CFG();
                                oR.RewardID = Convert.ToInt32(dR.GetValue(0));

                                oR.oCFG.Reward = Convert.ToString(dR.GetValue(1));
                                oR.oCFG.Valid_Business = Convert.ToDouble(dR.GetValue(2));
                                oR.oCFG.Valid_Lot = Convert.ToDouble(dR.GetValue(3));
                                oR.oCFG.Valid_Refer = Convert.ToInt32(dR.GetValue(4));
                                oR.oCFG.Valid_Direct_Busi = Convert.ToDouble(dR.GetValue(5));
                                oR.oCFG.Valid_Direct_Lot = Convert.ToDouble(dR.GetValue(6));
                                oR.oCFG.Valid_Direct_Refer = Convert.ToInt32(dR.GetValue(7));
                                oR.oCFG.LockingDays = Convert.ToInt32(dR.GetValue(8));
                                oR.oCFG.Banner1 = Convert.ToString(dR.GetValue(9));
                                oR.oCFG.Banner2 = Convert.ToString(dR.GetValue(10));
                                oR.oCFG.Banner3 = Convert.ToString(dR.GetValue(11));
                                oR.oCFG.Duration = Convert.ToInt32(dR.GetValue(12));
                                oR.oCFG.RewardInfo = Convert.ToString(dR.GetValue(13));
                                oR.oCFG.TnC = Convert.ToString(dR.GetValue(14));
                                // The stored integer is cast straight to ENABLE_DISABLE; a value
                                // with no matching member still casts without error.
                                oR.oCFG.oStatus = (ENABLE_DISABLE)Convert.ToInt32(dR.GetValue(15));
                                lst.Add(oR);
                            }

                        }
                    }

                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_AFL_REWARD " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return lst;
        }


        /// <summary>
        /// Deletes one reward configuration by the id in Reserve1, parsed as Int32. The count query
        /// first checks that the id exists. An unknown id returns Result false with an "Invalid
        /// rewards" message and an error log. A successful delete sets Result true and writes no
        /// log entry.
        /// </summary>
        public Ret_BOOL DEL_AFL_REWARD(TRX_IN_PARAM oParam)
        {
            Ret_BOOL ret = new Ret_BOOL();
            try
            {
                ret.Result = false;
                int RewardID = Convert.ToInt32(oParam.Reserve1);

                int count = 0;
                string qUERY = "Select count(*) from tbl_AFL_Reward_Cfg with (nolock) where [RewardID] = @RewardID ";

                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@RewardID", RewardID);

                    using (SqlDataReader dtReader = oCmd.ExecuteReader())
                    {
                        if (dtReader.Read())
                        {
                            count = Convert.ToInt32(dtReader.GetValue(0));
                        }
                    }
                }

                if(count > 0)
                {
                    string qUERY2 = "delete from tbl_AFL_Reward_Cfg where [RewardID] = @RewardID ";

                    using (SqlCommand oCmd = new SqlCommand(qUERY2, oConnection))
                    {
                        oCmd.Parameters.Add("@RewardID", RewardID);
                        oCmd.ExecuteNonQuery();

                        ret.Result = true;
                        ret.MSG_USER = "Reward config successfully ";

                    }
                }
                else
                {
                    ret.MSG_USER = "Invalid rewards for deletion";
                    oLogMsg.logMsg("DEL_AFL_REWARD " + ret.MSG_USER, LogItemSeverity.Error);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("DEL_AFL_REWARD " + ex.Message.ToString(), LogItemSeverity.Error);
            }


            return ret;
        }


        /// <summary>
        /// Records that a profile triggered a reward, at most once per combination of RewardID,
        /// Profile and dtVal. If a matching row already exists, Result stays false, MSG_USER is not
        /// set and only a log entry is written. Otherwise a row with Status 1 is inserted and
        /// Result becomes true.
        /// </summary>
        public Ret_BOOL ADD_REWARD_TRIGGER(AFL_REWARD_USER_ADD oReward)
        {
            Ret_BOOL ret = new Ret_BOOL();
            try
            {
                ret.Result = false;

                int count = 0;
                string qUERY = "Select count(*) from tbl_AFL_Reward_Trg with (nolock) where RewardID = @RewardID and [Profile] = @Profile and TimestampVal = @TmVal ";
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@RewardID", oReward.RewardID);
                    oCmd.Parameters.Add("@Profile", oReward.Profile);
                    oCmd.Parameters.Add("@TmVal", oReward.dtVal);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        // count(*) without GROUP BY returns exactly one row, so this loop body
                        // runs once.
                        while (dt.Read())
                        {
                            count = Convert.ToInt32(dt.GetValue(0));
                        }
                        
                    }
                }

                // Zero means no trigger exists with this exact timestamp. The same reward and
                // profile with a different dtVal counts as a new trigger and is inserted.
                if(count<= 0)
                {
                    // Timestamp and TimestampVal are both filled from dtVal; the duplicate check
                    // above compares TimestampVal against dtVal.
                    string qUERY1 = "Insert into tbl_AFL_Reward_Trg ([RewardID], [Profile], [TriggerLog], [Timestamp], [Status], [TimestampVal]) values (@RewardID, @Profile, @TrgLog, @Time, @Status, @TimeLog )";
                    using (SqlCommand oCmd = new SqlCommand(qUERY1, oConnection))
                    {
                        oCmd.Parameters.Add("@RewardID", oReward.RewardID);
                        oCmd.Parameters.Add("@Profile", oReward.Profile);
                        oCmd.Parameters.Add("@TrgLog", oReward.TriggerLog);
                        oCmd.Parameters.Add("@Time", oReward.dtVal);
                        oCmd.Parameters.Add("@Status", 1);
                        oCmd.Parameters.Add("@TimeLog", oReward.dtVal);
                        oCmd.ExecuteNonQuery();

                        ret.Result = true;
                    }
                }
                else
                {
                    string MSG_LOG = "Already user has reward trigger ";
                    oLogMsg.logMsg("DEL_AFL_REWARD " + MSG_LOG, LogItemSeverity.Error);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_REWARD_TRIGGER " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return ret;
        }


        /// <summary>
        /// Converts a DateTime into a display string and a count of seconds measured from the class
        /// field dtConstant. Tm_Secs is TotalSeconds of the difference cast to long, which
        /// truncates toward zero. For example, 90.7 seconds after dtConstant gives 90, and 2.5
        /// seconds before it gives -2. The string uses a year-month-day, 24-hour time pattern
        /// without fractional seconds.
        /// </summary>
        TIMESTAMP_INFO GET_TIMESTAMP(DateTime dtTime)
        {
            TIMESTAMP_INFO tm = new TIMESTAMP_INFO();
            try
            {
                tm.Tm_Str = dtTime.ToString("yyyy-MM-dd HH:mm:ss");
                TimeSpan diffTime = dtTime - dtConstant;
                tm.Tm_Secs = (long)diffTime.TotalSeconds;

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_TIMESTAMP " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return tm;
        }

        /// <summary>
        /// Lists one profile's reward triggers, each with its reward name from the configuration
        /// table. The comma join plus the RewardID condition acts as an inner join, so a trigger
        /// whose RewardID has no row in tbl_AFL_Reward_Cfg is left out. Reserve1 is parsed as Int32
        /// here, while UPDATE_REFER_BY parses profile ids as Int64. There is no ORDER BY.
        /// </summary>
        public List<AFL_REWARD_USER_TRG> GET_CLNT_REWARD_TRIGGER(TRX_IN_PARAM oParam)
        {
            List<AFL_REWARD_USER_TRG> lstReward = new List<AFL_REWARD_USER_TRG>();

            try
            {
                int Profile = Convert.ToInt32(oParam.Reserve1);
                string qUERY = "Select oTrg.[RewardTrgID], oTrg.[RewardID], oCfg.Reward, oTrg.[TriggerLog], oTrg.[Timestamp], oTrg.[Status], oTrg.[TimestampVal] from tbl_AFL_Reward_Trg oTrg with (nolock), ";
                qUERY += " tbl_AFL_Reward_Cfg oCfg with (nolock)";
                qUERY += " where oTrg.RewardID = oCfg.RewardID and oTrg.Profile = @Profile ";

               using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@Profile", Profile);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        while (dt.Read())
                        {
                            AFL_REWARD_USER_TRG oR = new AFL_REWARD_USER_TRG();
                            oR.RewardTrgID = Convert.ToInt32(dt.GetValue(0));
                            oR.RewardID = Convert.ToInt32(dt.GetValue(1));
                            oR.Reward = Convert.ToString(dt.GetValue(2));
                            oR.TriggerLog = Convert.ToString(dt.GetValue(3));
                            // Timestamp and TimestampVal both go through GET_TIMESTAMP. A NULL in
                            // either throws in Convert.ToDateTime, which ends the loop and returns
                            // the triggers read so far.
                            DateTime dtVal = Convert.ToDateTime(dt.GetValue(4));
                            oR.dtTm = GET_TIMESTAMP(dtVal);
                            oR.Status = Convert.ToInt32(dt.GetValue(5));
                            DateTime dtVal1 = Convert.ToDateTime(dt.GetValue(6));
                            oR.dtTmVal = GET_TIMESTAMP(dtVal1);
                            lstReward.Add(oR);

                        }

                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_CLNT_REWARD_TRIGGER " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return lstReward;
        }



        /// <summary>
        /// Serves an admin listing of reward triggers. One query counts every match into
        /// oReturn.Count, and a second returns one page of rows. Both queries must keep identical
        /// filters, or Count and the page will disagree. The optional filters are the reward id
        /// (when above 0), a substring match on Email or First, and Status (skipped for
        /// ENABLE_DISABLE.NONE); the date window is always applied.
        /// </summary>
        public AFL_REWARD_USER_GET_ALL GET_ADM_REWARD_TRIGGER_USERS(AFL_FILTER_REWRDA_TRG oParam)
        {
            AFL_REWARD_USER_GET_ALL oReturn = new AFL_REWARD_USER_GET_ALL();
            oReturn.lstReward = new List<AFL_REWARD_USER_GET>();
            try
            {
                int Status = (int)oParam.Status;
                DateTime dtFrom = Convert.ToDateTime(oParam.dtFrom);
                // From becomes 00:00:01 of its day and To becomes 23:59:59 of its day, and both
                // comparisons below are strict. With From on the 5th and To on the 7th, triggers
                // at 5th 10:00 and 7th 23:59:58 match. Triggers at exactly 5th 00:00:01 or 7th
                // 23:59:59 do not.
                dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day, 0, 0, 1);
                DateTime dtTo = Convert.ToDateTime(oParam.dtTo);
                dtTo = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day, 23, 59, 59); 

                string qUERY = "Select count(*) from  tbl_AFL_Reward_Trg oReward with (nolock), tbl_Users oUser with (nolock) where oReward.[Profile] = oUser.ProfileId  ";
                if (oParam.RewardID > 0) qUERY += " and oReward.[RewardID] = @RewardID ";

                if (oParam.oType != FILTER_TYPE.NONE)
                {
                    if (oParam.oType == FILTER_TYPE.Email) qUERY += " and oUser.[Email] LIKE @Value";
                    if (oParam.oType == FILTER_TYPE.Name)  qUERY += " and oUser.[First] LIKE @Value";
                }
                // The status filter writes the enum's integer value into the SQL text, while the
                // other filters go through parameters.
                if (oParam.Status != ENABLE_DISABLE.NONE) qUERY += " and oReward.[Status] = " + Status.ToString();
                qUERY += " and oReward.[Timestamp] > @dtFrom and oReward.[Timestamp] < @dtTo ";
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    // @RewardID and @Value are added whether or not the text references them, and
                    // SQL Server accepts parameters that go unused. A null Value becomes "%%",
                    // which matches every non-null column value.
                    oCmd.Parameters.Add("@RewardID", oParam.RewardID);
                    oCmd.Parameters.Add("@dtFrom", dtFrom);
                    oCmd.Parameters.Add("@dtTo", dtTo);
                    oCmd.Parameters.Add("@Value", "%" + oParam.Value + "%");

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        if (dt.Read())
                        {
                            if (!dt.IsDBNull(0)) oReturn.Count = Convert.ToInt32(dt.GetValue(0));
                        }
                    }
                }

                // ROW_NUMBER numbers the matches newest first by Timestamp, and the outer WHERE
                // keeps RowNr from Initial to MaxCount inclusive. MaxCount is therefore the last
                // row number, not a page size: Initial 21 with MaxCount 40 returns the 21st to
                // 40th newest triggers, at most 20 rows.
                string qUERY1 = "SELECT* FROM(SELECT ROW_NUMBER() OVER(ORDER BY oReward.[Timestamp] desc) RowNr, oReward.[RewardTrgID], oReward.[RewardID], oReward.[Profile], oReward.[TriggerLog], ";
                qUERY1 += " oReward.[Timestamp], oReward.[Status], oReward.[TimestampVal] from tbl_AFL_Reward_Trg oReward with (nolock), tbl_Users oUser with (nolock) where oReward.[Profile] = oUser.ProfileId   ";

                if (oParam.RewardID > 0) qUERY1 += " and oReward.[RewardID] = @RewardID ";

                if (oParam.oType != FILTER_TYPE.NONE)
                {
                    if (oParam.oType == FILTER_TYPE.Email) qUERY1 += " and oUser.[Email] LIKE @Value";
                    if (oParam.oType == FILTER_TYPE.Name) qUERY1 += " and oUser.[First] LIKE @Value";
                }

                if(oParam.Status  != ENABLE_DISABLE.NONE) qUERY1 += " and oReward.[Status] = " + Status.ToString();
                qUERY1 += " and oReward.[Timestamp] > @dtFrom and oReward.[Timestamp] < @dtTo ";
                qUERY1 += " ) t WHERE RowNr BETWEEN " + oParam.Initial.ToString() + " AND " + oParam.MaxCount.ToString();

                using (SqlCommand oCmd = new SqlCommand(qUERY1, oConnection))
                {
                    oCmd.Parameters.Add("@RewardID", oParam.RewardID);
                    oCmd.Parameters.Add("@dtFrom", dtFrom);
                    oCmd.Parameters.Add("@dtTo", dtTo);
                    oCmd.Parameters.Add("@Value", "%" + oParam.Value + "%");
                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        while (dt.Read())
                        {
                            // Column 0 is RowNr. The reads below use the inner select's order: 1
                            // RewardTrgID, 2 RewardID, 3 Profile, 4 TriggerLog, 5 Timestamp, 6
                            // Status, 7 TimestampVal.
                            if (!dt.IsDBNull(0))
                            {
                                AFL_REWARD_USER_GET oR = new AFL_REWARD_USER_GET();
                                oR.oInfo = new AFL_REWARD_USER_INFO();
                                oR.RewardTrgID = Convert.ToInt32(dt.GetValue(1));
                                oR.RewardID    = Convert.ToInt32(dt.GetValue(2));
                                // The joined user's Email and First are used only for filtering
                                // and are not copied into the result.
                                oR.oInfo.Profile = Convert.ToInt32(dt.GetValue(3));
                                oR.oInfo.TriggerLog = Convert.ToString(dt.GetValue(4));
                                oR.Status       = Convert.ToInt32(dt.GetValue(6));
                                DateTime dtVal1 = Convert.ToDateTime(dt.GetValue(5));
                                oR.dtTm = GET_TIMESTAMP(dtVal1);

                                DateTime dtVal2 = Convert.ToDateTime(dt.GetValue(7));
                                oR.dtTmVal = GET_TIMESTAMP(dtVal2);
                                oReturn.lstReward.Add(oR);
                            }

                        }

                    }
                }


            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_REWARD_TRIGGER_USERS " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturn;
        }


        /// <summary>
        /// Loads one holding package by the HoldingID in Reserve1. RangeCfg holds ranges separated
        /// by '@', each made of five comma-separated fields: Min, Max, Interest, MaxCap and
        /// DurationCap, the format ADD_AFL_HOLDING_RATE writes. When no row matches, the returned
        /// object keeps an empty range list, and HoldingID is left unset.
        /// </summary>
        public AFL_HOLDING_GET GET_AFL_HOLDING_RATE(TRX_IN_PARAM oParam)
        {
            AFL_HOLDING_GET oReturn = new AFL_HOLDING_GET();
            oReturn.oHolding = new AFL_HOLDING();
            oReturn.oHolding.lstRange = new List<AFL_HOLDING_RANGE>();

            try
            {
                int HoldingID = Convert.ToInt32(oParam.Reserve1);
                string qUERY = "Select [Holding], [RangeCfg], [LockingDays] from tbl_AFL_Holding with (nolock) where HoldingID = @HoldingID ";
               
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@HoldingID", HoldingID);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        // If several rows match, each one overwrites Holding and Locking and
                        // appends its ranges to the same list.
                        while (dt.Read())
                        {
                            if (!dt.IsDBNull(0))
                            {
                                oReturn.HoldingID = HoldingID;
                                oReturn.oHolding.Holding = Convert.ToString(dt.GetValue(0));
                                oReturn.oHolding.Locking = Convert.ToInt32(dt.GetValue(2));
                                string str = Convert.ToString(dt.GetValue(1));
                                // The writer ends every range with '@'. So
                                // "0,1000,2,50,30@1000,5000,3,150,60@" splits into two segments
                                // plus a trailing empty one, which the length test below skips.
                                string[] str1 = str.Split('@');
                                if (str1.Length > 0)
                                {
                                    for (int j = 0; j < str1.Length; j++)
                                    {
                                        if (str1[j].Length > 0)
                                        {
                                            string[] str2 = str1[j].Split(',');
                                            AFL_HOLDING_RANGE rng = new AFL_HOLDING_RANGE();
                                            // Field 4 is read first, so a segment with fewer than
                                            // five fields throws IndexOutOfRangeException before
                                            // its range is added. The catch logs it, and ranges
                                            // parsed earlier remain. The segment
                                            // "1000,5000,3,150,60" yields Min 1000, Max 5000,
                                            // Interest 3, MaxCap 150 and DurationCap 60.
                                            rng.DurationCap = Convert.ToInt32(str2[4]);
                                            rng.MaxCap = Convert.ToDouble(str2[3]);
                                            rng.Interest = Convert.ToDouble(str2[2]);
                                            rng.Max = Convert.ToDouble(str2[1]);
                                            rng.Min = Convert.ToDouble(str2[0]);
                                            oReturn.oHolding.lstRange.Add(rng);
                                        }

                                    }

                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_AFL_HOLDING_RATE " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturn;
        }


        /// <summary>
        /// Lists holding packages: all of them when oParam or Reserve1 is null, Reserve1 is empty,
        /// or it parses to 0 or less; only one when it holds a positive id. Each row's RangeCfg is
        /// parsed the same way as in GET_AFL_HOLDING_RATE.
        /// </summary>
        public List<AFL_HOLDING_GET> GET_ADM_AFL_HOLDING_RATE(TRX_IN_PARAM oParam)
        {
            List<AFL_HOLDING_GET> lstHold = new List<AFL_HOLDING_GET>();
            try
            {
                int HoldingID = 0;
                if(oParam != null)
                {
                    if(oParam.Reserve1 != null)
                    {
                        if(oParam.Reserve1.Length> 0) HoldingID = Convert.ToInt32(oParam.Reserve1);
                    }
                }

                string qUERY = "Select [Holding], [RangeCfg], [LockingDays], HoldingID from tbl_AFL_Holding with (nolock) ";
                if (HoldingID > 0) qUERY += " where HoldingID = @HoldingID ";

                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    // The parameter is added only when the WHERE clause above references it.
                    if(HoldingID>0) oCmd.Parameters.Add("@HoldingID", HoldingID);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        while (dt.Read())
                        {
                            if (!dt.IsDBNull(0))
                            {
                                AFL_HOLDING_GET oReturn = new AFL_HOLDING_GET();
                                oReturn.oHolding = new AFL_HOLDING();
                                oReturn.oHolding.lstRange = new List<AFL_HOLDING_RANGE>();
                                oReturn.oHolding.Holding = Convert.ToString(dt.GetValue(0));
                                oReturn.oHolding.Locking = Convert.ToInt32(dt.GetValue(2));
                                oReturn.HoldingID = Convert.ToInt32(dt.GetValue(3));
                                string str = Convert.ToString(dt.GetValue(1));
                                string[] str1 = str.Split('@');
                                if (str1.Length > 0)
                                {
                                    for (int j = 0; j < str1.Length; j++)
                                    {
                                        if (str1[j].Length > 0)
                                        {
                                            string[] str2 = str1[j].Split(',');
                                            AFL_HOLDING_RANGE rng = new AFL_HOLDING_RANGE();
                                            rng.DurationCap = Convert.ToInt32(str2[4]);
                                            rng.MaxCap = Convert.ToDouble(str2[3]);
                                            rng.Interest = Convert.ToDouble(str2[2]);
                                            rng.Max = Convert.ToDouble(str2[1]);
                                            rng.Min = Convert.ToDouble(str2[0]);
                                            oReturn.oHolding.lstRange.Add(rng);
                                        }

                                    }

                                }

                                // A package whose RangeCfg yields no ranges, such as an empty
                                // string, is left out of the list.
                                if(oReturn.oHolding.lstRange.Count > 0)lstHold.Add(oReturn);
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_AFL_HOLDING_RATE " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return lstHold;
        }

        /// <summary>
        /// Upserts a holding package keyed by its Holding name. The ranges are flattened into
        /// RangeCfg, one "Min,Max,Interest,MaxCap,DurationCap@" group per range in list order,
        /// which the two holding readers split back apart. An empty range list stores an empty
        /// string, and GET_ADM_AFL_HOLDING_RATE then omits that package.
        /// </summary>
        public Ret_BOOL ADD_AFL_HOLDING_RATE(AFL_HOLDING_ADD oHolding)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;
            try
            {
                // Null input returns before the connection is touched, with Result false.
                if (oHolding == null) return ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                string stRange = "";
                if (oHolding.oHolding != null)
                {
                    for (int i = 0; i < oHolding.oHolding.lstRange.Count; i++)
                    {
                        AFL_HOLDING_RANGE rng = oHolding.oHolding.lstRange[i];
                        // Each number goes through ToString, so Min 0, Max 1000, Interest 2,
                        // MaxCap 50 and DurationCap 30 become "0,1000,2,50,30", to which '@' is
                        // then appended.
                        string STR1 = rng.Min.ToString() + "," + rng.Max.ToString() + "," + rng.Interest.ToString() + "," + rng.MaxCap.ToString() + "," + rng.DurationCap.ToString();
                        stRange += STR1 + "@";
                    }
                }

                int count = 0;
                // The match is on the Holding name, not HoldingID, so saving a package under a new
                // name inserts a new row and leaves the old one in place.
                string qUERY = "Select count(*) from tbl_AFL_Holding with (nolock) where [Holding] = @Holding";
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@Holding", oHolding.oHolding.Holding);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        if (dt.Read())
                        {
                            if (!dt.IsDBNull(0)) count = Convert.ToInt32(dt.GetValue(0));
                        }
                    }
                }

                string qUERY1 = "Insert into tbl_AFL_Holding ( [Holding], [RangeCfg], [LockingDays] ) values (@Holding, @RangeCFG, @Locking) ";
                if (count > 0)
                {
                    // On update, RangeCfg and LockingDays are replaced as a whole; the previous
                    // ranges are not merged with the new ones.
                    qUERY1 = "Update tbl_AFL_Holding set [RangeCfg] = @RangeCfg, [LockingDays] = @Locking where [Holding] = @Holding ";
                }

                using (SqlCommand oCmd = new SqlCommand(qUERY1, oConnection))
                {
                    oCmd.Parameters.Add("@Holding", oHolding.oHolding.Holding);
                    oCmd.Parameters.Add("@RangeCFG", stRange);
                    oCmd.Parameters.Add("@Locking", oHolding.oHolding.Locking);
                    oCmd.ExecuteNonQuery();

                    ret.Result = true;
                    ret.MSG_USER = "Holding package configured ";
                    oLogMsg.logMsg("ADD_AFL_HOLDING_RATE " + ret.MSG_USER + " " + oHolding.oHolding.Holding , LogItemSeverity.Error);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_HOLDING_RATE " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return ret;
        }


        /// <summary>
        /// Deletes a holding package by the HoldingID in Reserve1. The existence count lets an
        /// unknown id return Result false with a message and an error log, instead of a silent
        /// zero-row delete. A successful delete sets Result true and writes no log entry.
        /// </summary>
        public Ret_BOOL DEL_AFL_HOLDING_RATE(TRX_IN_PARAM oParam)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;

            try
            {
                int iHolding = Convert.ToInt32(oParam.Reserve1);

                int count = 0;
                string qUERY = "Select Count(*) from tbl_AFL_Holding where HoldingID = @HoldingID ";
                using (SqlCommand oCmd = new SqlCommand(qUERY, oConnection))
                {
                    oCmd.Parameters.Add("@HoldingID", iHolding);

                    using (SqlDataReader dt = oCmd.ExecuteReader())
                    {
                        if (dt.Read())
                        {
                            if (!dt.IsDBNull(0)) count = Convert.ToInt32(dt.GetValue(0));
                        }
                    }
                }

                if (count > 0)
                {
                    string qUERY1 = "delete from tbl_AFL_Holding where HoldingID = @HoldingID ";
                    using (SqlCommand oCmd = new SqlCommand(qUERY1, oConnection))
                    {
                        oCmd.Parameters.Add("@HoldingID", iHolding);
                        oCmd.ExecuteNonQuery();
                        ret.Result = true;
                        ret.MSG_USER = "Holding package deleted successfully ";
                    }
                }
                else
                {
                    ret.MSG_USER = "Failed to delete holding package";
                    oLogMsg.logMsg("DEL_AFL_HOLDING_RATE " + ret.MSG_USER.ToString(), LogItemSeverity.Error);
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("DEL_AFL_HOLDING_RATE " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return ret;
        }

   
}


}
