/*
 * Stores and reads support tickets and their message threads in two SQL Server tables through one
 * shared SqlConnection. The constructor builds the connection string from the database settings
 * and opens the connection. Every public method first reopens it through InitializeDB when it is
 * not open, runs parameterized commands, and turns the rows into the shared ticket structures.
 * tbl_Ticket holds one header row per ticket with a status and separate client and admin unread
 * flags, while tbl_Ticket_Info holds the messages keyed by TicketId. Method failures are caught
 * and logged, and the caller gets the result object's initial values instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using StructNxLib;
using LoggerNxLib;

namespace SupportTicketNxLib
{
    public class SupportTicketNxLib
    {
        LoggerNxINI oLoggerINIObj;
        DBConfigNxINI oDBConfigObj;
        /// <summary>
        /// Connection string built once in the constructor. It stays empty when no DataSource is
        /// configured, and InitializeDB reuses it on every reconnect.
        /// </summary>
        String connString = "";
        LoggerNxLib.LoggerNxLib oLogMsg = null;
        /// <summary>
        /// Single connection shared by all methods and reopened on demand. It stays null when the
        /// constructor skips database setup; in that case each method's State check throws and the
        /// method's catch handles it.
        /// </summary>
        SqlConnection oConnection = null;
        /// <summary>
        /// Reference point for Tm_Secs, which counts the seconds between a CreatedOn value and
        /// midnight 1970-01-01. For example, 1970-01-02 00:00:00 gives 86400. Subtraction ignores
        /// DateTimeKind, so the stored values are measured exactly as written.
        /// </summary>
        DateTime dtConstant = new DateTime(1970, 1, 1, 0, 0, 0);

        public SupportTicketNxLib(LoggerNxINI oLoggerINI,
                                DBConfigNxINI oDBConfig,
                                String Logger)
        {
            // Exceptions from creating the logger or building the connection string are dropped
            // here, so a constructed object may have no logger or no connection string.
            // InitializeDB handles its own open failures.
            try
            {
                oLoggerINIObj = oLoggerINI;
                oDBConfigObj = oDBConfig;
                oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, Logger);
                // Without a DataSource no connection string is built and InitializeDB is not
                // called, so oConnection stays null.
                if (oDBConfig.DataSource != null)
                {
                    SqlConnectionStringBuilder connString_Builder = new SqlConnectionStringBuilder();
                    connString_Builder.DataSource = oDBConfig.DataSource;
                    connString_Builder.UserID = oDBConfig.UserID;
                    connString_Builder.Password = oDBConfig.Password;
                    connString_Builder.InitialCatalog = oDBConfig.InitialCataLog;
                    connString_Builder.IntegratedSecurity = false;
                    connString_Builder.ConnectTimeout = 30;
                    // MultipleActiveResultSets lets more than one command keep a reader open on
                    // the single shared connection.
                    connString_Builder.MultipleActiveResultSets = true;
                    connString_Builder.AsynchronousProcessing = true;

                    connString = connString_Builder.ConnectionString;
                    // Only the server and catalog are logged; the credentials stay inside
                    // connString.
                    oLogMsg.logMsg("Initialize(): Data Source=" + connString_Builder.DataSource + ";Initial Catalog=" + connString_Builder.InitialCatalog, LogItemSeverity.Information);
                    InitializeDB();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Creates a new SqlConnection from connString and opens it, replacing whatever oConnection
        /// held. An open failure is logged and the unopened connection stays in the field, so the
        /// next method's State check tries again.
        /// </summary>
        void InitializeDB()
        {
            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ", LogItemSeverity.None);
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("InitializeDB: " + e.Message.ToString(), LogItemSeverity.Error);
            }
        }

        #region SUPPORT TICKET FUNCTIONS
        /// <summary>
        /// Inserts a ticket header and then its first message, and returns the new TicketId in
        /// Result. Result is -1 when the input is null or the header insert throws. The new id is
        /// also written into uSupportTkt.uTkt_Master.sTicket. The two inserts are separate
        /// commands. If the second one throws, the header row remains, Result still holds the id
        /// and MSG_USER stays unset.
        /// </summary>
        public Ret_INT MAKE_SUPPORT_TICKET(TKTNx_RAISE_TKT uSupportTkt)
        {
            Ret_INT oReturnObj = new Ret_INT();
            oReturnObj.Result = -1;
            try
            {
                if (uSupportTkt == null) return oReturnObj;
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                // UTC time taken once and reused as CreatedOn in both tables, so the header and
                // first message carry identical timestamps.
                DateTime Timestamp = System.DateTime.Now.ToUniversalTime();

                string query = " Insert into tbl_Ticket( ProfileId, [Agent], [Subject], Name, CreatedOn, [Type], [Status], [Priority], [Department], ProductRef, [Unread_Client], [Unread_Admin] ) ";
                // The batch ends with SELECT @@IDENTITY, so a single round trip both inserts the
                // row and returns the identity it generated.
                query += " values ( @MasterId, @Agent, @Subject, @Name, @CreatedOn, @Type, @Status, @Priority, @Department, @ProductRef, @Unread_Client, @Unread_Admin); SELECT @@IDENTITY as TokenID";

                using (SqlCommand oCommand = new SqlCommand(query, oConnection))
                {
                    oCommand.Parameters.Add("@MasterId", SqlDbType.Int).Value = uSupportTkt.uTkt_Master.uMasterId;
                    oCommand.Parameters.Add("@Agent", SqlDbType.Int).Value = uSupportTkt.uTkt_Master.uAgent;
                    oCommand.Parameters.Add("@Subject", SqlDbType.NVarChar).Value = uSupportTkt.uTkt_Master.uSubject;
                    oCommand.Parameters.Add("@Name", SqlDbType.NVarChar).Value = uSupportTkt.uTkt_Master.uName;
                    oCommand.Parameters.Add("@CreatedOn", SqlDbType.DateTime).Value = Timestamp;
                    oCommand.Parameters.Add("@Type", SqlDbType.Int).Value = (int)uSupportTkt.uTkt_Master.uType;
                    oCommand.Parameters.Add("@Status", SqlDbType.Int).Value = (int)uSupportTkt.uTkt_Master.uStatus;

                    // A new ticket starts as read for the client who raised it and unread for the
                    // admin side. UPDATE_SUPPORT_TICKET_READ_STATUS changes these flags later.
                    int sUnread_Client = (int)TKTNx_READ_UNREAD.READ;
                    int sUnread_Admin = (int)TKTNx_READ_UNREAD.UNREAD;

                    // A null product reference is stored as an empty string, not as NULL.
                    string sProductRef = "";
                    if (uSupportTkt.uTkt_Master.uProductRef != null)
                    {
                        sProductRef = uSupportTkt.uTkt_Master.uProductRef;
                    }

                    oCommand.Parameters.Add("@Priority", SqlDbType.Int).Value = (int)uSupportTkt.uTkt_Master.uPriority;
                    oCommand.Parameters.Add("@Department", SqlDbType.Int).Value = (int)uSupportTkt.uTkt_Master.uDepartment;
                    oCommand.Parameters.Add("@ProductRef", SqlDbType.NVarChar).Value = sProductRef;
                    oCommand.Parameters.Add("@Unread_Client", SqlDbType.Int).Value = sUnread_Client;
                    oCommand.Parameters.Add("@Unread_Admin", SqlDbType.Int).Value = sUnread_Admin;

                    // ExecuteScalar returns the first column of the first row, the @@IDENTITY
                    // value, which Convert.ToInt32 turns into an int.
                    Object obTicketId = oCommand.ExecuteScalar();
                    oReturnObj.Result = Convert.ToInt32(obTicketId);

                    // Only a positive id leads to the first-message insert. Otherwise Result keeps
                    // the converted value and no message row is written.
                    if (oReturnObj.Result > 0)
                    {
                        int TKTNx_SOURCE = (int)uSupportTkt.uTkt_Message.uSource;
                        // Written back so that both the message insert below and the caller see
                        // the new id.
                        uSupportTkt.uTkt_Master.sTicket = oReturnObj.Result;

                        string query1 = " Insert into tbl_Ticket_Info (TicketId, [Name], [Message], Attachment, CreatedOn, Source, [Status] ) values (@TicketId, @Name, ";
                        query1 += " @Message, @Attachment, @CreatedOn, @SourceId , @Status)";

                        using (SqlCommand oCommand1 = new SqlCommand(query1, oConnection))
                        {
                            oCommand1.Parameters.Add("@TicketId", SqlDbType.Int).Value = uSupportTkt.uTkt_Master.sTicket;
                            oCommand1.Parameters.Add("@Name", SqlDbType.NVarChar).Value = uSupportTkt.uTkt_Message.uName;
                            oCommand1.Parameters.Add("@SourceId", SqlDbType.Int).Value = TKTNx_SOURCE;
                            oCommand1.Parameters.Add("@Message", SqlDbType.NVarChar).Value = uSupportTkt.uTkt_Message.uMessage;
                            // A null attachment is stored as an empty string, the same as in
                            // MAKE_SUPPORT_MESSAGE.
                            oCommand1.Parameters.Add("@Attachment", SqlDbType.NVarChar).Value = uSupportTkt.uTkt_Message.uAttachment ?? "";
                            oCommand1.Parameters.Add("@CreatedOn", SqlDbType.DateTime).Value = Timestamp;
                            oCommand1.Parameters.Add("@Status", SqlDbType.Int).Value = (int)uSupportTkt.uTkt_Message.uStatus;

                            oCommand1.ExecuteNonQuery();
                            oReturnObj.MSG_USER = "Ticket #" + oReturnObj.Result.ToString() + " generated sucessfully ";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("MAKE_SUPPORT_TICKET " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturnObj;
        }

        /// <summary>
        /// Returns one client's tickets with the given status, newest first. Count comes from a
        /// separate count query with the same filter. OPEN_CLOSE is bound directly to the Status
        /// column. On failure the list holds whatever rows were read before the exception.
        /// </summary>
        public TKTNx_CLNT_ALL GET_CLNT_TKT(int ProfileId, int OPEN_CLOSE)
        {
            TKTNx_CLNT_ALL oReturnObj = new TKTNx_CLNT_ALL();
            oReturnObj.lstTicket = new List<TKTNx_MASTER>();
            oReturnObj.Count = 0;
            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                //Total Support Ticket Count
                string query1 = "Select count(*) from tbl_Ticket with (nolock)  where ProfileId = @ProfileId and Status = @Status";
                using (SqlCommand oCommand1 = new SqlCommand(query1, oConnection))
                {
                    oCommand1.Parameters.Add("@ProfileId", SqlDbType.Int).Value = ProfileId;
                    oCommand1.Parameters.Add("@Status", SqlDbType.Int).Value = OPEN_CLOSE;
                    using (SqlDataReader reader1 = oCommand1.ExecuteReader())
                    {
                        // count(*) always yields one row; these checks only guard the conversion.
                        if (reader1.Read() && !reader1.IsDBNull(0))
                        {
                            oReturnObj.Count = Convert.ToInt32(reader1.GetValue(0));
                        }
                    } //Reader
                }

                // Uses the same filter as the count, so Count equals the list length unless
                // tickets change between the two queries.
                string query = "select TicketId, [Subject], Name, CreatedOn, [Type], [Status], Priority, Department, ProductRef, [Unread_Client] from tbl_Ticket with (nolock) ";
                query += " where ProfileId = @ProfileId and  Status = @Status order by CreatedOn desc ";
                using (SqlCommand oCommand = new SqlCommand(query, oConnection))
                {
                    oCommand.Parameters.Add("@ProfileId", SqlDbType.Int).Value = ProfileId;
                    oCommand.Parameters.Add("@Status", SqlDbType.Int).Value = OPEN_CLOSE;
                    using (SqlDataReader reader = oCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                TKTNx_MASTER ticket = new TKTNx_MASTER();
                                ticket.sTicket = Convert.ToInt32(reader.GetValue(0));
                                // ProfileId is not selected, so the filter value is copied back
                                // in. The agent column is not read and is set to 0.
                                ticket.uMasterId = ProfileId;
                                ticket.uAgent = 0;
                                ticket.uSubject = Convert.ToString(reader.GetValue(1));
                                ticket.uName = Convert.ToString(reader.GetValue(2));

                                ticket.sTimestamp = new TIMESTAMP_INFO();
                                DateTime dtCreatedTime = Convert.ToDateTime(reader.GetValue(3));
                                // Tm_Secs is the difference from dtConstant in whole seconds,
                                // truncated by the long cast. Tm_Str is the same moment formatted
                                // as stored.
                                TimeSpan diff = dtCreatedTime - dtConstant;

                                ticket.sTimestamp = new TIMESTAMP_INFO();
                                ticket.sTimestamp.Tm_Str = dtCreatedTime.ToString("yyyy-MM-dd HH:mm:ss");
                                ticket.sTimestamp.Tm_Secs = (long)diff.TotalSeconds;

                                ticket.uType = (TKTNx_TICKET_TYPE)Convert.ToInt32(reader.GetValue(4));
                                ticket.uStatus = (TKTNx_TICKET_STATUS)Convert.ToInt32(reader.GetValue(5));
                                ticket.uPriority = (TKTNx_TICKET_PRIORITY)Convert.ToInt32(reader.GetValue(6));
                                ticket.uDepartment = (TKTNx_EXEC_DEPARTMENT)Convert.ToInt32(reader.GetValue(7));
                                ticket.uProductRef = Convert.ToString(reader.GetValue(8));
                                // oChatStatus carries the client-side unread flag, the one that
                                // GET_CLNT_TKT_MESSAGE resets.
                                ticket.oChatStatus = (TKTNx_READ_UNREAD)Convert.ToInt32(reader.GetValue(9));

                                oReturnObj.lstTicket.Add(ticket);
                            }
                        } //Reader
                    }
                } //Command
            } //Try
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_CLNT_TKT " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturnObj;
        } //Function

        /// <summary>
        /// Adds a reply to a ticket, or edits an existing message when sMessageId is positive. The
        /// insert uses sTicket, uSource, uName and a fresh UTC timestamp. The update changes only
        /// Message, Attachment and Status of the row with that MessageId. Result becomes true once
        /// the command runs, whether or not the update matched a row.
        /// </summary>
        public Ret_BOOL MAKE_SUPPORT_MESSAGE(TKTNx_MESSAGE oTktMsg)
        {
            Ret_BOOL oReturnObj = new Ret_BOOL();
            try
            {
                oReturnObj.Result = false;
                if (oTktMsg == null) return oReturnObj;
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                DateTime Timestamp = System.DateTime.Now.ToUniversalTime();

                // A null message is only logged; the method still goes on to build and run the
                // command.
                if (oTktMsg.uMessage == null)
                {
                    oLogMsg.logMsg("MAKE_SUPPORT_MESSAGE Sending Null Message ", LogItemSeverity.Error);
                }

                int TKTNx_SOURCE = (int)oTktMsg.uSource;

                string query = " Insert into tbl_Ticket_Info ( TicketId, Name, [Message], Attachment, CreatedOn, Source, [Status]) values (@TicketId, @Name, ";
                query += " @Message, @Attachment, @CreatedOn , @Source, @Status) ";

                string query1 = " Update tbl_Ticket_Info set [Message] = @Message, Attachment = @Attachment, [Status] = @Status where MessageId = @MessageId ";

                string sqlParam = query;
                if (oTktMsg.sMessageId > 0)
                {
                    sqlParam = query1;
                }

                // Status is forced to unread on every save, overwriting the value on the caller's
                // object. Both inserted and edited messages therefore go out unread.
                oTktMsg.uStatus = TKTNx_MSG_STATUS.STATUS_MSG_UNREAD;
                oLogMsg.logMsg("MAKE_SUPPORT_MESSAGE " + oTktMsg.uMessage, LogItemSeverity.Information);
                using (SqlCommand oCommand = new SqlCommand(sqlParam, oConnection))
                {
                    oCommand.Parameters.Add("@Message", SqlDbType.NVarChar).Value = oTktMsg.uMessage;
                    oCommand.Parameters.Add("@Attachment", SqlDbType.NVarChar).Value = oTktMsg.uAttachment ?? "";
                    oCommand.Parameters.Add("@Status", SqlDbType.Int).Value = (int)oTktMsg.uStatus;

                    // The bound parameters must match the chosen statement. The insert needs
                    // ticket, source, name and time; the update needs only the message id.
                    if (oTktMsg.sMessageId <= 0)
                    {
                        oCommand.Parameters.Add("@TicketId", SqlDbType.Int).Value = oTktMsg.sTicket;
                        oCommand.Parameters.Add("@Source", SqlDbType.Int).Value = TKTNx_SOURCE;
                        oCommand.Parameters.Add("@Name", SqlDbType.NVarChar).Value = oTktMsg.uName;
                        oCommand.Parameters.Add("@CreatedOn", SqlDbType.DateTime).Value = Timestamp;
                    }
                    else
                    {
                        oCommand.Parameters.Add("@MessageId", SqlDbType.Int).Value = oTktMsg.sMessageId;
                    }
                    
                    oCommand.ExecuteNonQuery();
                    oReturnObj.Result = true;
                    oReturnObj.MSG_USER = "Ticket is replied succesfully ";
                }
            }
            catch (Exception ex)
            {
                // ERR_DEV is set only on this path, and Result stays false.
                oReturnObj.ERR_DEV = "Failed to update ticket ";
                oLogMsg.logMsg("MAKE_SUPPORT_MESSAGE " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturnObj;
        }

        /// <summary>
        /// Lists all messages of one ticket, newest first, then marks the ticket as read on the
        /// client side. Only Tm_Str is filled here, not Tm_Secs. The read-flag update runs only
        /// after the query succeeds. It catches its own errors, so a failure there leaves the
        /// returned list unchanged.
        /// </summary>
        public TKTNx_CLNT_MESSAGE_ALL GET_CLNT_TKT_MESSAGE(int TicketId)
        {
            TKTNx_CLNT_MESSAGE_ALL oReturnObj = new TKTNx_CLNT_MESSAGE_ALL();
            oReturnObj.lstTicket = new List<TKTNx_MESSAGE>();
            oReturnObj.Ticketid = TicketId;

            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                string query = " Select [Name], [Message], Attachment, CreatedOn, Source , Status  from tbl_Ticket_Info with (nolock)   ";
                query += " where TicketId = @TicketId order by CreatedOn desc ";
                using (SqlCommand oCommand = new SqlCommand(query, oConnection))
                {
                    oCommand.Parameters.Add("@TicketId", SqlDbType.Int).Value = TicketId;
                    using (SqlDataReader reader = oCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            TKTNx_MESSAGE msg = new TKTNx_MESSAGE();
                            msg.uName = Convert.ToString(reader.GetValue(0));
                            msg.uMessage = Convert.ToString(reader.GetValue(1));
                            msg.uAttachment = Convert.ToString(reader.GetValue(2));

                            msg.sTimestamp = new TIMESTAMP_INFO();
                            msg.sTicket = TicketId;
                            DateTime dtCreatedTime = Convert.ToDateTime(reader.GetValue(3));
                            TimeSpan diff = dtCreatedTime - dtConstant;

                            msg.sTimestamp.Tm_Str = dtCreatedTime.ToString("yyyy-MM-dd HH:mm:ss");

                            msg.uSource = (TKTNx_SOURCE)Convert.ToInt32(reader.GetValue(4));
                            msg.uStatus = (TKTNx_MSG_STATUS)Convert.ToInt32(reader.GetValue(5));
                            oReturnObj.lstTicket.Add(msg);
                        }
                    }
                }

                // The Reserve fields carry the arguments as strings, in the order
                // UPDATE_SUPPORT_TICKET_READ_STATUS parses them: ticket id, flag value, then the
                // side whose flag changes.
                TKTNx_PARAM oParam = new TKTNx_PARAM();
                oParam.Reserve1 = TicketId.ToString();
                oParam.Reserve2 = "1"; // read
                oParam.Reserve3 = "2"; // Client
                UPDATE_SUPPORT_TICKET_READ_STATUS(oParam);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_CLNT_TKT_MESSAGE " + ex.Message.ToString(), LogItemSeverity.Error);
            }
            return oReturnObj;
        }

        /// <summary>
        /// Pages through all tickets of one status for the admin view. oParam carries Status in
        /// Reserve1 and an inclusive, one-based row range in Reserve2 and Reserve3, with rows
        /// numbered newest first. For example, Min 21 and Max 40 return the second page of 20.
        /// Count is the total for that status, so the caller can work out the number of pages.
        /// </summary>
        public TKTNx_MESSAGE_ALL GET_ADM_TKT(TKTNx_PARAM oParam)
        {
            TKTNx_MESSAGE_ALL oReturnObj = new TKTNx_MESSAGE_ALL();
            oReturnObj.lstTicket = new List<TKTNx_MASTER>();
            oReturnObj.Count = 0;

            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();
                
                // Convert.ToInt32 turns a null string into 0 and throws FormatException on
                // non-numeric text, which the catch logs.
                int Status = Convert.ToInt32(oParam.Reserve1);
                int Min = Convert.ToInt32(oParam.Reserve2);
                int Max = Convert.ToInt32(oParam.Reserve3);

                string query = "Select count(*) from tbl_Ticket with (nolock) where [Status] = @Status";
                using (SqlCommand oCommand = new SqlCommand(query, oConnection))
                {
                    oCommand.Parameters.Add("@Status", SqlDbType.Int).Value = Status;
                    using (SqlDataReader reader = oCommand.ExecuteReader())
                    {
                        if (reader.Read() && !reader.IsDBNull(0))
                        {
                            oReturnObj.Count = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                // Column 0 is RowNr, so every ticket field sits one position later than in
                // GET_CLNT_TKT.
                string query1 = "  SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY CreatedOn desc) RowNr, ProfileId, TicketId, [Subject], Name, CreatedOn, [Type], [Status], Priority, Department, ProductRef, [Unread_Admin] ";
                query1 += "  from tbl_Ticket with (nolock)  where [Status] = @Status";
                query1 += " ) t WHERE RowNr BETWEEN @Min and @Max";


                using (SqlCommand oCommand1 = new SqlCommand(query1, oConnection))
                {
                    oCommand1.Parameters.Add("@Status", SqlDbType.Int).Value = Status;
                    oCommand1.Parameters.Add("@Min", SqlDbType.Int).Value = Min;
                    oCommand1.Parameters.Add("@Max", SqlDbType.Int).Value = Max;
                    using (SqlDataReader reader = oCommand1.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                TKTNx_MASTER ticket = new TKTNx_MASTER();
                                ticket.uMasterId = Convert.ToInt32(reader.GetValue(1));
                                ticket.sTicket = Convert.ToInt32(reader.GetValue(2));
                                ticket.uSubject = Convert.ToString(reader.GetValue(3));
                                ticket.uName = Convert.ToString(reader.GetValue(4));

                                ticket.sTimestamp = new TIMESTAMP_INFO();
                                DateTime dtCreatedTime = Convert.ToDateTime(reader.GetValue(5));
                                TimeSpan diff = dtCreatedTime - dtConstant;

                                ticket.sTimestamp.Tm_Str = dtCreatedTime.ToString("yyyy-MM-dd HH:mm:ss");
                                ticket.sTimestamp.Tm_Secs = (long)diff.TotalSeconds;

                                ticket.uType = (TKTNx_TICKET_TYPE)Convert.ToInt32(reader.GetValue(6));
                                ticket.uStatus = (TKTNx_TICKET_STATUS)Convert.ToInt32(reader.GetValue(7));
                                oReturnObj.lstTicket.Add(ticket);

                                ticket.uPriority = (TKTNx_TICKET_PRIORITY)Convert.ToInt32(reader.GetValue(8));
                                ticket.uDepartment = (TKTNx_EXEC_DEPARTMENT)Convert.ToInt32(reader.GetValue(9));
                                ticket.uProductRef = Convert.ToString(reader.GetValue(10));
                                // Here oChatStatus is filled from Unread_Admin, the admin-side
                                // flag.
                                ticket.oChatStatus = (TKTNx_READ_UNREAD)Convert.ToInt32(reader.GetValue(11));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ADM_TKT " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturnObj;
        }

        /// <summary>
        /// Sets one read flag on a ticket. Reserve1 is the ticket id, and Reserve2 is the flag
        /// value cast to TKTNx_READ_UNREAD. Reserve3 picks the column: 2 for the client flag, 1 for
        /// the admin flag. Result becomes true once the statement runs, even when no ticket matches
        /// the id.
        /// </summary>
        public Ret_BOOL UPDATE_SUPPORT_TICKET_READ_STATUS(TKTNx_PARAM oParam)
        {
            Ret_BOOL oReturnObj = new Ret_BOOL();
            oReturnObj.Result = false;

            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int TicketId = Convert.ToInt32(oParam.Reserve1);
                TKTNx_READ_UNREAD iStatus= (TKTNx_READ_UNREAD)Convert.ToInt32(oParam.Reserve2);
                int iSource = Convert.ToInt32(oParam.Reserve3);

                int ReadStatus = (int)iStatus;
                string query = "Update tbl_Ticket set ";

                // Any other Reserve3 value leaves the SET clause empty. The statement then fails
                // when executed, the catch logs it, and Result stays false.
                if (iSource == 2)
                {
                    query += "[Unread_Client] = @ReadStatus";
                }
                if (iSource == 1)
                {
                    query += "[Unread_Admin] = @ReadStatus";
                }

                query += " where TicketId = @TicketId ";
                using (SqlCommand oCommand = new SqlCommand(query, oConnection))
                {
                    oCommand.Parameters.Add("@ReadStatus", SqlDbType.Int).Value = ReadStatus;
                    oCommand.Parameters.Add("@TicketId", SqlDbType.Int).Value = TicketId; 
                    oCommand.ExecuteNonQuery();
                    oReturnObj.Result = true;
                    oReturnObj.MSG_USER = "Ticket updated successfully ";

                    oLogMsg.logMsg("UPDATE_SUPPORT_TICKET_READ_STATUS " + oReturnObj.MSG_USER.ToString(), LogItemSeverity.Error);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_SUPPORT_TICKET_READ_STATUS " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return oReturnObj;
        }

        /// <summary>
        /// Changes a ticket's status, which moves it between the per-status lists that GET_CLNT_TKT
        /// and GET_ADM_TKT return. Result is true once the statement runs, even if no ticket has
        /// that id.
        /// </summary>
        public Ret_BOOL UPDATE_SUPPORT_TICKET(int TicketId, TKTNx_TICKET_STATUS uStatus)
        {
            Ret_BOOL oReturnObj = new Ret_BOOL();
            oReturnObj.Result = false;

            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                string query = "Update tbl_Ticket set [Status] = @Status where TicketId = @TicketId ";
                using (SqlCommand oCommand = new SqlCommand(query, oConnection))
                {
                    oCommand.Parameters.Add("@Status", SqlDbType.Int).Value = (int)uStatus;
                    oCommand.Parameters.Add("@TicketId", SqlDbType.Int).Value = (int)TicketId;
                    oCommand.ExecuteNonQuery();

                    oReturnObj.Result = true;
                    oReturnObj.MSG_USER = "Ticket updated successfully ";

                    oLogMsg.logMsg("UPDATE_SUPPORT_TICKET " + oReturnObj.MSG_USER.ToString(), LogItemSeverity.Error);
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_SUPPORT_TICKET " + ex.Message.ToString(), LogItemSeverity.Error);
            }
            return oReturnObj;
        }
        #endregion
    }
}
