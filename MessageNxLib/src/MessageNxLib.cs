/*
 * Stores, edits, deletes and reads message-center records in a SQL Server database, and records
 * which profiles have read which messages. The constructor builds a SQL-authenticated connection
 * string from the database config and opens one SqlConnection that every public method shares.
 * Each method reopens it through InitializeDB when its state is not Open. Inputs come mostly from
 * the Reserve1 to Reserve3 fields of MXGNx_IN_PARAM. Commands run against tbl_MessageCenter,
 * tbl_MessageCenter_Read and tbl_Users, and reader columns are mapped by position into MXGNx_INFO.
 * Errors are caught inside each method and logged through the LoggerNxLib instance, then returned
 * as a false or -1 result or a partly filled object rather than thrown.
 */
using LoggerNxLib;
using StructNxLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MessageNxLib
{
    public class MessageNxLib
    {
        /// <summary>
        /// Holds the connection string built in the constructor; InitializeDB reads it each time it
        /// opens a new connection, and it stays empty when the config has no DataSource.
        /// </summary>
        private string connString = "";
        private StructNxLib.LoggerNxINI oLoggerINIObj;
        private StructNxLib.DBConfigNxINI oDBConfigObj;
        private LoggerNxLib.LoggerNxLib oLogMsg = null;
        /// <summary>
        /// The single connection shared by every query method; it stays null if the constructor
        /// skipped database setup, and InitializeDB replaces it with a new instance whenever a
        /// method finds it not Open.
        /// </summary>
        private SqlConnection oConnection = null;
        readonly DateTime dtConstant = new DateTime(1970, 1, 1, 0, 0, 0);
        /// <summary>
        /// Creates the logger first so the later steps can log, then, only when DataSource is set,
        /// builds the connection string and opens the connection. An exception raised anywhere in
        /// here is caught with no further action, so construction itself does not throw.
        /// </summary>
        public MessageNxLib(StructNxLib.LoggerNxINI oLoggerINI, StructNxLib.DBConfigNxINI oDBConfig, string Logger)
        {
            try
            {
                oLoggerINIObj = oLoggerINI;
                oDBConfigObj = oDBConfig;
                oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, Logger);
                if (oDBConfig.DataSource != null)
                {
                    // SQL Server authentication is used, since IntegratedSecurity is false, with
                    // the configured user and password; connecting waits at most 30 seconds, and
                    // MultipleActiveResultSets lets more than one active reader share the
                    // connection.
                    var connString = new SqlConnectionStringBuilder
                    {
                        DataSource = oDBConfig.DataSource,
                        UserID = oDBConfig.UserID,
                        Password = oDBConfig.Password,
                        InitialCatalog = oDBConfig.InitialCataLog,
                        IntegratedSecurity = false,
                        ConnectTimeout = 30,
                        MultipleActiveResultSets = true,
                        AsynchronousProcessing = true
                    };
                    // The local builder named connString shadows the field, so the finished string
                    // is copied to the field explicitly through this.
                    this.connString = connString.ConnectionString;
                    oLogMsg.logMsg("Initialize(): " + connString.DataSource + " / " + connString.InitialCatalog, StructNxLib.LogItemSeverity.LDBG);
                    InitializeDB();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Opens a fresh SqlConnection from connString. A failure is logged and not rethrown, so
        /// the calling method goes on, and its next command on the unopened connection throws into
        /// that method's own catch block.
        /// </summary>
        private void InitializeDB()
        {
            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ",LogItemSeverity.LINFO);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("InitializeDB: " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
        }

        /// <summary>
        /// Deletes the message row whose MsgId is parsed from the Reserve1 string. Result becomes
        /// true once the command runs without throwing, whether or not any row matched. A
        /// non-numeric Reserve1 throws a FormatException that ends in the catch with Result false
        /// and the failure text.
        /// </summary>
        public StructNxLib.Ret_BOOL DELETE_EDIT_MESSAGE(MXGNx_IN_PARAM oParam)
        {
            var ret = new Ret_BOOL();
            ret.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                int MsgId = Convert.ToInt32(oParam.Reserve1);

                string query = "delete from tbl_MessageCenter where MsgId = @MsgId ";

                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    command.Parameters.Add("@MsgId", (int)MsgId);

                    command.ExecuteNonQuery();

                    ret.Result = true;
                    ret.MSG_USER = "Message deleted sucecssfully ";
                }
            }
            catch (Exception ex)
            {
                ret.MSG_USER = "Failed to delete message ";
                oLogMsg.logMsg("DELETE_EDIT_MESSAGE: " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }

            return ret;

        }

        /// <summary>
        /// Inserts a new message when MsgId is 0 or negative, and otherwise updates only the text
        /// and image of the existing row; type, display type, read flag, expiry and profile are not
        /// changed by the update path. A null message returns Result false without logging and
        /// without a user message.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_EDIT_MESSAGE_CENTER(MXGNx_INFO oMessage)
        {
            var ret = new Ret_BOOL();
            try
            {
                ret.Result = false;

                if (oMessage == null)
                    return ret;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();


                if (oMessage.MsgId <= 0)
                {
                    string query = "Insert into tbl_MessageCenter ([Message], [Image], [Type], DisplayType, ClientRead, Expiry, CreatedOn, ProfileId) values (";
                    query += " @Message, @Image, @Type, @DisplayType, @ClientRead, @Expiry, @CreatedOn, @ProfileId )";

                    // CreatedOn is stored in UTC, while Expiry is parsed from the caller's Tm_Str
                    // string by Convert.ToDateTime under the current culture, with no time-zone
                    // conversion. An unparsable string throws a FormatException, which ends in the
                    // catch with the failure text.
                    DateTime currTime = DateTime.Now.ToUniversalTime();
                    DateTime expiryDate = Convert.ToDateTime (oMessage.Expiry.Tm_Str);

                    using (SqlCommand command = new SqlCommand(query, oConnection))
                    {
                        // A null text or image is stored as an empty string rather than as a
                        // database NULL.
                        command.Parameters.Add("@Message", (string)oMessage.MessageText ?? "");
                        command.Parameters.Add("@Image", (string)oMessage.MessageImage ?? "");
                        // Enum fields are stored as their integer values; a Profile of 0 makes the
                        // message visible to every profile in the read queries below.
                        command.Parameters.Add("@Type", (int)oMessage.oMsg);
                        command.Parameters.Add("@DisplayType", (int)oMessage.oDisplayType);
                        command.Parameters.Add("@ClientRead", (int)oMessage.ClientRead);
                        command.Parameters.Add("@Expiry", (DateTime)expiryDate);
                        command.Parameters.Add("@CreatedOn", (DateTime)currTime);
                        command.Parameters.Add("@ProfileId", (int)oMessage.Profile);

                        command.ExecuteNonQuery();

                        ret.Result = true;
                        ret.MSG_USER = "Message pushed successfully ";
                    }
                }
                else
                {
                    // Result is set true after the update runs even when no row has that MsgId,
                    // because the affected-row count is not checked.
                    string query = "Update tbl_MessageCenter set [Message] = @Message,[Image] = @Image  where MsgId = @MsgId ";

                    using (SqlCommand command = new SqlCommand(query, oConnection))
                    {
                        command.Parameters.Add("@Message", (string)oMessage.MessageText ?? "");
                        command.Parameters.Add("@Image", (string)oMessage.MessageImage ?? "");
                        command.Parameters.Add("@MsgId", (int)oMessage.MsgId);

                        command.ExecuteNonQuery();

                        ret.Result = true;
                        ret.MSG_USER = "Message updated successfully ";

                    }
                }
                

            }
            catch (Exception ex)
            {
                ret.MSG_USER = "Failed to push message ";
                oLogMsg.logMsg("ADD_EDIT_MESSAGE_CENTER: " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
            return ret;
        }
        /// <summary>
        /// Loads one message by the MsgId in Reserve1. If no row matches or an error occurs, the
        /// freshly constructed MXGNx_INFO is returned with nothing set on it here.
        /// </summary>
        public StructNxLib.MXGNx_INFO GET_ADMIN_MESSAGE(MXGNx_IN_PARAM oParam)
        {
            var ret = new MXGNx_INFO();
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                int MsgId = Convert.ToInt32(oParam.Reserve1);
                // WITH (NOLOCK) reads without taking shared locks, so it can return rows from
                // transactions that are not yet committed.
                string query = "Select MsgId, [Message], [Image], [Type], DisplayType, ClientRead, Expiry, CreatedOn, ProfileId from tbl_MessageCenter with (nolock) where MsgId = @MsgId order by CreatedOn desc ";
                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    command.Parameters.Add("@MsgId", (int)MsgId);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Every row read overwrites the same object, so with several matches the
                        // last one in CreatedOn desc order, the oldest, is what is returned.
                        while (reader.Read())
                        {
                            // Rows with a NULL MsgId are skipped and leave the object untouched.
                            if (reader.IsDBNull(0) == false)
                            {
                                ret.MsgId = Convert.ToInt32(reader.GetValue(0));
                                ret.MessageText = Convert.ToString(reader.GetValue(1));
                                ret.MessageImage = Convert.ToString(reader.GetValue(2));
                                ret.oMsg = (MXGNx_TYPE)Convert.ToInt32(reader.GetValue(3));
                                ret.oDisplayType = (MXGNx_DISPLAY_TYPE)Convert.ToInt32(reader.GetValue(4));
                                ret.ClientRead = (ENABLE_DISABLE)Convert.ToInt32(reader.GetValue(5));
                                var gmtTime = Convert.ToDateTime(reader.GetValue(6));
                                ret.Expiry = new TIMESTAMP_INFO();
                                // Timestamps are formatted with milliseconds here, unlike the
                                // paged admin query, which formats to whole seconds.
                                ret.Expiry.Tm_Str = gmtTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                var currTime = Convert.ToDateTime(reader.GetValue(7));
                                ret.Timestamp = new TIMESTAMP_INFO();
                                ret.Timestamp.Tm_Str =  currTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                ret.Profile = Convert.ToInt32(reader.GetValue(8));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADMIN_MESSAGE " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
            return ret;
        }

        /// <summary>
        /// Returns the unread messages for the profile in Reserve1, newest first, or an empty list
        /// for a null parameter or on error. A message qualifies when its ProfileId is 0 or the
        /// given profile, and no read row exists for its MsgId under either that profile or profile
        /// 0. Example for profile 5: a broadcast message with no read rows is returned, a profile-5
        /// message with a read row (MsgId, 5) is skipped, and a profile-7 message never appears. A
        /// read row stored with ProfileId 0 hides its message from every profile.
        /// </summary>
        public List<StructNxLib.MXGNx_INFO> GET_LOGIN_PROFILE_MESSAGES(MXGNx_IN_PARAM oParam)
        {
            var ret = new List<MXGNx_INFO>();
            try
            {
                if (oParam == null)
                    return ret;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                int profileId = Convert.ToInt32(oParam.Reserve1);
                string query = " Select oCenter.MsgId, oCenter.[Message], oCenter.[Image], oCenter.[Type], oCenter.DisplayType, oCenter.ClientRead, oCenter.Expiry, oCenter.CreatedOn, oCenter.ProfileId from ";
                query += " tbl_MessageCenter oCenter with(nolock) where oCenter.ProfileId IN(0,@ProfileId) and oCenter.MsgId NOT IN (select MsgId from tbl_MessageCenter_Read with (nolock) ";
                query += " where ProfileId in (@ProfileId,0)) order by oCenter.CreatedOn desc ";
                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    command.Parameters.Add("@ProfileId", (int)profileId);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a NULL MsgId are left out of the list.
                            if (reader.IsDBNull(0) == false)
                            {
                                var current = new MXGNx_INFO();
                                current.MsgId = Convert.ToInt32(reader.GetValue(0));
                                current.MessageText = Convert.ToString(reader.GetValue(1));
                                current.MessageImage = Convert.ToString(reader.GetValue(2));
                                current.oMsg = (MXGNx_TYPE)Convert.ToInt32(reader.GetValue(3));
                                current.oDisplayType = (MXGNx_DISPLAY_TYPE)Convert.ToInt32(reader.GetValue(4));
                                current.ClientRead = (ENABLE_DISABLE)Convert.ToInt32(reader.GetValue(5));
                                var gmtTime = Convert.ToDateTime(reader.GetValue(6));
                                current.Expiry = new TIMESTAMP_INFO();
                                current.Expiry.Tm_Str = gmtTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                var currTime = Convert.ToDateTime(reader.GetValue(7));
                                current.Timestamp = new TIMESTAMP_INFO();
                                current.Timestamp.Tm_Str = currTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                current.Profile = Convert.ToInt32(reader.GetValue(8));
                                ret.Add(current);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_LOGIN_PROFILE_MESSAGES " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
            return ret;
        }

        /// <summary>
        /// Pages through messages for the admin view, with Reserve1 as the profile filter and
        /// Reserve2 and Reserve3 as the first and last row numbers. Count holds the total of
        /// matching rows, and lstMsgs holds only the requested page. lstMsgs is created before any
        /// check, so the early return for a null parameter still gives an empty list.
        /// </summary>
        public StructNxLib.MXGNx_INFO_ALL GET_ADM_PROFILE_MESSAGES(MXGNx_IN_PARAM oParam)
        {
            var ret = new MXGNx_INFO_ALL();
            ret.lstMsgs = new List<StructNxLib.MXGNx_INFO>();
            try
            {

                if (oParam == null)
                    return ret;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                int ProfileId = Convert.ToInt32(oParam.Reserve1);
                int Start = Convert.ToInt32(oParam.Reserve2);
                int End = Convert.ToInt32(oParam.Reserve3);

                string query = "Select count(*) from tbl_MessageCenter with (nolock) ";
                // A profile of 0 or below removes the filter and counts every message. A positive
                // profile counts its own messages plus broadcast ones with ProfileId 0. The same
                // rule is applied to the page query, so the count and the page use one filter.
                if (ProfileId > 0)
                    query += " where ProfileId in (@ProfileId, 0)";

                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    if (ProfileId > 0)
                        command.Parameters.Add("@ProfileId", (int)ProfileId);

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader.IsDBNull(0) == false)
                                ret.Count = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }
                // ROW_NUMBER numbers rows from 1 in CreatedOn desc order, and BETWEEN is inclusive
                // at both ends. For example, Start 1 and End 10 return the ten newest, and Start
                // 11 and End 20 the next ten; a Start greater than End returns no rows.
                query = "  SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY CreatedOn desc) RowNr, MsgId, [Message], [Image], [Type], DisplayType, ClientRead, Expiry, CreatedOn, ProfileId from tbl_MessageCenter with (nolock) ";
                if (ProfileId > 0)
                    query += " where ProfileId in (0,@ProfileId ) ";
                query += " ) t WHERE RowNr BETWEEN @Start and @End";

                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    if (ProfileId > 0)
                        command.Parameters.Add("@ProfileId", (int)ProfileId);
                    // The parameter is only added when the filter text was appended above, so the
                    // command text and its parameters stay in step.
                    command.Parameters.Add("@Start", (int)Start);
                    command.Parameters.Add("@End", (int)End);

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var current = new MXGNx_INFO();
                            // Column 0 is RowNr, so every field index is one higher than in the
                            // other read methods.
                            current.MsgId = Convert.ToInt32(reader.GetValue(1));
                            current.MessageText = Convert.ToString(reader.GetValue(2));
                            current.MessageImage = Convert.ToString(reader.GetValue(3));
                            current.oMsg = (MXGNx_TYPE)Convert.ToInt32(reader.GetValue(4));
                            current.oDisplayType = (MXGNx_DISPLAY_TYPE)Convert.ToInt32(reader.GetValue(5));
                            current.ClientRead = (ENABLE_DISABLE)Convert.ToInt32(reader.GetValue(6));
                            var gmtTime = Convert.ToDateTime(reader.GetValue(7));
                            current.Expiry = new TIMESTAMP_INFO();
                            // Times here are formatted to whole seconds, unlike the single and
                            // login reads, which keep milliseconds.
                            current.Expiry.Tm_Str = gmtTime.ToString ("yyyy-MM-dd HH:mm:ss");
                            var currTime = Convert.ToDateTime(reader.GetValue(8));
                            current.Timestamp = new TIMESTAMP_INFO();
                            current.Timestamp.Tm_Str = currTime.ToString("yyyy-MM-dd HH:mm:ss");
                            current.Profile = Convert.ToInt32(reader.GetValue(9));
                            ret.lstMsgs.Add(current);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_PROFILE_MESSAGES " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
            return ret;
        }

        /// <summary>
        /// Marks a message as read for a profile by inserting a (MsgId, ProfileId) row into
        /// tbl_MessageCenter_Read. The profile comes from Reserve1 and the message from Reserve2.
        /// Result is true only when an insert ran without error.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_USER_READ(MXGNx_IN_PARAM oParam)
        {
            var ret = new Ret_BOOL();
            ret.Result = false;
            try
            {
                if (oParam == null)
                    return ret;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                int profileId = Convert.ToInt32(oParam.Reserve1);
                int msgId = Convert.ToInt32(oParam.Reserve2);
                var readSt = (ENABLE_DISABLE)Convert.ToInt32(oParam.Reserve3);

                int count = 0;
                // A non-zero count means the message is addressed to this very profile, so the
                // else branch inserts the read row directly.
                string query = "Select count(*) from tbl_MessageCenter with (nolock) where ProfileId = @ProfileId and MsgId = @MsgId ";
                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    command.Parameters.Add("@ProfileId", (int)profileId);
                    command.Parameters.Add("@MsgId", (int)msgId);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader.IsDBNull(0) == false)
                            {
                                count = Convert.ToInt32(reader.GetValue(0));
                            }
                        }
                    }
                }

                if (count <= 0) // Admin message
                {
                    MXGNx_IN_PARAM IN_PARAM = new MXGNx_IN_PARAM();
                    IN_PARAM.Reserve1 = msgId.ToString();
                    // The message is not addressed to this profile, so it is loaded to check its
                    // owner, and only a broadcast message with Profile 0 or below gets a read row.
                    // If it belongs to another profile, nothing is inserted, and Result stays
                    // false with no MSG_USER text. GET_ADMIN_MESSAGE catches its own errors, so a
                    // failed lookup here does not reach this method's catch.
                    var msg = this.GET_ADMIN_MESSAGE(IN_PARAM);
                    if(msg.Profile <= 0)
                    {
                        string queryUpdate = "Insert into tbl_MessageCenter_Read (MsgId, ProfileId) values (@MsgId, @ProfileId)";
                        using (SqlCommand command = new SqlCommand(queryUpdate, oConnection))
                        {
                            command.Parameters.Add("@MsgId", (int)msgId);
                            command.Parameters.Add("@ProfileId", (int)profileId);

                            command.ExecuteNonQuery();
                            ret.Result = true;
                            ret.MSG_USER = "You marked the message as 'Read'";
                        }
                    }
            
                }
                else
                {// user message
                    string queryUpdate = "Insert into tbl_MessageCenter_Read (MsgId, ProfileId) values (@MsgId, @ProfileId)";
                    using (SqlCommand command = new SqlCommand(queryUpdate, oConnection))
                    {
                        command.Parameters.Add("@MsgId", (int)msgId);
                        command.Parameters.Add("@ProfileId", (int)profileId);

                        command.ExecuteNonQuery();
                        ret.Result = true;
                        ret.MSG_USER = "You marked the message as 'Read'";
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception here reports failure to the caller, and the error is logged.
                ret.Result = false;
                ret.MSG_USER = "Failed to update user status ";
                oLogMsg.logMsg("UPDATE_USER_READ " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
            return ret;
        }
        /// <summary>
        /// Looks up the ProfileId of the user whose Email equals Reserve1 and returns it in Result.
        /// Result stays -1 for a null parameter, no match, a NULL ProfileId or any error. With
        /// several matching users, only the first row read is used, and the query sets no order.
        /// </summary>
        public StructNxLib.Ret_INT SEARCH_USERS_BYEMAIL(MXGNx_IN_PARAM oParam)
        {
            var ret = new Ret_INT();
            ret.Result = -1;
            try
            {
                if (oParam == null)
                    return ret;

                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                string email = oParam.Reserve1;

                string queryUpdate = "Select [ProfileId] from [dbo].[tbl_Users] with (nolock) where [Email] = @Email ";
                using (SqlCommand command = new SqlCommand(queryUpdate, oConnection))
                {
                    command.Parameters.Add("@Email", (string)email);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (reader.IsDBNull(0) == false)
                            {
                                ret.Result = Convert.ToInt32(reader.GetValue(0));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("SEARCH_USERS_BYEMAIL " + ex.Message.ToString(), LogItemSeverity.LERROR);
            }
            return ret;
        }
    }
}
