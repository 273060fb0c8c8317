/*
 * Stores a new remark thread together with its first message in SQL Server. The constructor opens
 * one connection that the instance keeps. ADD_USER_INITIAL_v2 reopens that connection through
 * InitializeDB when it is not open, then runs a single three-statement batch whose last SELECT
 * returns the new thread id. Failures are logged and reported in the returned Ret_INT instead of
 * being thrown.
 */
using LoggerNxLib;
using StructNxLib;
using System;
using System.Data;
using System.Data.SqlClient;

namespace RemarkLib
{
    /// <summary>
    /// Remark threads: a request (a manual deposit, a bank receipt) opens a thread whose id the
    /// caller keeps, and the thread's first message is stored beside it.
    /// </summary>
    public class RemarkLib
    {
        private string connString = "";
        private LoggerNxLib.LoggerNxLib oLogMsg = null;
        /// <summary>
        /// Shared by every call; null until InitializeDB has run.
        /// </summary>
        private SqlConnection oConnection = null;

        public RemarkLib(LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, string LogName)
        {
            try
            {
                oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
                if (oDBConfig.DataSource != null)
                {
                    connString = new SqlConnectionStringBuilder
                    {
                        DataSource = oDBConfig.DataSource,
                        UserID = oDBConfig.UserID,
                        Password = oDBConfig.Password,
                        InitialCatalog = oDBConfig.InitialCataLog,
                        IntegratedSecurity = false,
                        ConnectTimeout = 30,
                        MultipleActiveResultSets = true
                    }.ConnectionString;
                    InitializeDB();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each call replaces oConnection with a freshly opened connection; an open failure is only
        /// logged.
        /// </summary>
        private void InitializeDB()
        {
            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ", LogItemSeverity.INFO);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("InitializeDB: " + ex.Message, LogItemSeverity.ERROR);
            }
        }

        /// <summary>
        /// Opens a remark thread with its first message and returns the new RemarkID in Result
        /// (0 when nothing was stored).
        /// </summary>
        public Ret_INT ADD_USER_INITIAL_v2(RMK_INITIAL_MESSAGE_ADD_v2 oRMK)
        {
            Ret_INT ret = new Ret_INT();
            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // One batch: the thread and its first message are stored together or not at all.
                bool blnClient = oRMK.CreatedBy == RMK_CREATED_BY.USER;
                // The thread row starts with Status PENDING, and CreatedOn and UpdatedOn both take
                // the same UTC time.
                string sQuery = "INSERT INTO tbl_Cfg_Remarks (UserID, Reference, Subject, Source, CreatedBy, Status, LastClntCount, LastAdmCount, CreatedOn, UpdatedOn)";
                sQuery += " VALUES (@UserID, @Reference, @Subject, @Source, @CreatedBy, @Status, @LastClntCount, @LastAdmCount, @CreatedOn, @CreatedOn);";
                sQuery += " INSERT INTO tbl_Cfg_Remarks_Msg (RemarkID, Message, Attachment, Source, CreatedBy, CreatedOn)";
                // Right after the thread insert, @@IDENTITY is the new RemarkID, which the message
                // row takes; after the message insert it is the new MsgID, which the SELECT uses
                // to read that RemarkID back.
                sQuery += " VALUES (@@IDENTITY, @Message, @Attachment, @Source, @CreatedBy, @CreatedOn);";
                sQuery += " SELECT RemarkID FROM tbl_Cfg_Remarks_Msg WHERE MsgID = @@IDENTITY";
                using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                {
                    oCmd.Parameters.AddWithValue("@UserID", oRMK.UserID);
                    oCmd.Parameters.AddWithValue("@Reference", oRMK.Reference);
                    oCmd.Parameters.AddWithValue("@Subject", oRMK.Subject);
                    oCmd.Parameters.AddWithValue("@Source", (int)oRMK.Source);
                    oCmd.Parameters.AddWithValue("@CreatedBy", (int)oRMK.CreatedBy);
                    oCmd.Parameters.AddWithValue("@Status", (int)STATUS.PENDING);
                    // The two counters start from whoever wrote the first message: a USER start
                    // gives LastClntCount 1 and LastAdmCount 0, and any other CreatedBy gives 0
                    // and 1.
                    oCmd.Parameters.AddWithValue("@LastClntCount", blnClient ? 1 : 0);
                    oCmd.Parameters.AddWithValue("@LastAdmCount", blnClient ? 0 : 1);
                    oCmd.Parameters.AddWithValue("@CreatedOn", DateTime.UtcNow);
                    oCmd.Parameters.AddWithValue("@Message", oRMK.Message);
                    oCmd.Parameters.AddWithValue("@Attachment", oRMK.Attachment);
                    // ExecuteScalar returns the RemarkID from the final SELECT; Convert.ToInt32
                    // turns a null result into 0.
                    ret.Result = Convert.ToInt32(oCmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                // Reset to 0 so a caller can test for failure without reading ERR_DEV.
                ret.Result = 0;
                ret.ERR_DEV = ex.Message;
                ret.MSG_USER = "Remark could not be added";
                oLogMsg.logMsg("ADD_USER_INITIAL_v2(): " + ex.Message, LogItemSeverity.ERROR);
            }
            return ret;
        }
    }
}
