/*
 * Writes timestamped log lines to a rotating text file and, when configured, copies selected
 * entries into SQL Server tables. The constructor rotates old files, opens the writer, and for
 * database logging builds a connection string, opens one shared connection and starts two
 * background threads. The logMsg and logMsgDB overloads write to the file under fileLock and
 * enqueue records, which the PROCESS_DB and PROCESS_DB_ID loops drain into tbl_Log_Master and
 * tbl_Log_Master_ByID. All commands on the shared connection, including the reads in GET_ADM_LOGS,
 * run under dbLock. The severity threshold filters every entry before it reaches the file or a
 * queue.
 */
using System;
using System.IO;
using System.Reflection;
using StructNxLib;
using System.Data.SqlClient;
using System.Data;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace LoggerNxLib
{
    public class LoggerNxLib
    {
        //variables
        private LogItemSeverity oLogSeverity;
        private FileStream ofsStream = null;
        /// <summary>
        /// Stays null when open() fails, and every logging method then returns early, so nothing
        /// reaches the file or either queue.
        /// </summary>
        private StreamWriter stWriter = null;
        /// <summary>
        /// How many rotated copies (name.1 … name.N) openFile keeps. Zero turns rotation off and
        /// appends to the existing file.
        /// </summary>
        private int maxNumOldFiles = 5;
        private int maxFileLen = 5000;
        private string logFileName = "";

        string connString = "";
        private SqlConnection oConnection = null;

        /// <summary>
        /// Holds LogDB records that PROCESS_DB writes to tbl_Log_Master. Producers and the consumer
        /// lock on the queue object itself around Enqueue and Dequeue.
        /// </summary>
        Queue quLogs = new Queue();
        /// <summary>
        /// Holds LogDB_BYID records that PROCESS_DB_ID writes to tbl_Log_Master_ByID.
        /// </summary>
        Queue quLogFields = new Queue();
        /// <summary>
        /// Serializes every use of the single oConnection across the two worker threads and
        /// GET_ADM_LOGS, and guards its replacement in PROCESS_DB.
        /// </summary>
        private readonly object dbLock = new object();
        /// <summary>
        /// Keeps lines from concurrent callers from interleaving in the file.
        /// </summary>
        private readonly object fileLock = new object();


        public LoggerNxLib(LoggerNxINI oLogger, DBConfigNxINI oDBConfig, string LogFileName)
        {
            maxNumOldFiles = oLogger.MaxNumOldLogFiles;
            maxFileLen = oLogger.MaxLogFileLen;
            // The file name is appended to LogPath with a backslash. openFile and open later treat
            // the result as absolute only if it contains a ':'.
            logFileName = oLogger.LogPath + @"\" + LogFileName;
            // Rotation and opening run before database setup, so any connection error logged below
            // can already reach the file.
            openFile();
            SetLogSeverity(LogItemSeverity.FATAL);
           
            // LogType.FILE and any other value skip all database setup, so no threads start and
            // the queues are never drained.
            if (oLogger.LogType == LogType.BOTH || oLogger.LogType == LogType.DATABASE)
            {
                try
                {
                    // With a null DataSource the connection string stays empty and no connection
                    // is opened here. The worker threads still start.
                    if (oDBConfig.DataSource != null)
                    {
                        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

                        builder.DataSource = oDBConfig.DataSource;
                        builder.UserID = oDBConfig.UserID;
                        builder.Password = oDBConfig.Password;
                        builder.InitialCatalog = oDBConfig.InitialCataLog;
                        builder.IntegratedSecurity = false;
                        builder.ConnectTimeout = 30;
                        builder.MultipleActiveResultSets = true;
                        builder.AsynchronousProcessing = true;

                        connString = builder.ConnectionString;
                        InitializeDB();

 
                    }

                    // Both worker threads are background threads, so they loop forever but do not
                    // keep the process alive at exit.
                    ThreadStart StartDB = () =>
                    {
                        PROCESS_DB();
                    };

                    Thread oThreadDB = new Thread(StartDB);
                    oThreadDB.IsBackground = true;
                    oThreadDB.Start();

                    ThreadStart StartDB_ID = () =>
                    {
                        PROCESS_DB_ID(); 
                    };

                    Thread oThreadDB_ID = new Thread(StartDB_ID);
                    oThreadDB_ID.IsBackground = true;
                    oThreadDB_ID.Start();
                }
                catch (Exception ex)
                {
                    // Uses the two-argument overload, which writes only to the file.
                    logMsg("LoggerLib: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }
            }

        }

        /// <summary>
        /// Runs two queries with identical WHERE clauses: a count into Count, then the matching
        /// rows into lstLogs. On any exception the error is logged and the partly filled result is
        /// returned, so Count can be set while the list is empty.
        /// </summary>
        public LogInfo_ALL GET_ADM_LOGS(LogFilter_Param oParamObj)
        {

            LogInfo_ALL oLogARR = new LogInfo_ALL();
            oLogARR.lstLogs = new List<LogInfo>();
            
            

            try
            {
                // Access the tbl_Log_Master table 
                DateTime dtTimeFrom = Convert.ToDateTime(oParamObj.dtFrom);
                DateTime dtTimeTo = Convert.ToDateTime(oParamObj.dtTo);

                //First Get the Count 
                string query = @"Select count(*) from tbl_Log_Master with (nolock) where " +
                               "[Timestamp] >= @dtFrom and [Timestamp] < @dtTo ";
                // LogItemSeverity.ALL leaves out the severity condition, so entries of every
                // severity match.
                if (oParamObj.oSeverity != LogItemSeverity.ALL)
                    query += " and [LogSeverity] = @LogSeverity ";

                // An empty Filter adds no text condition. Otherwise the filter is wrapped as
                // %Filter%, so "disk" matches any log text containing "disk".
                if (oParamObj.Filter.Length > 0)
                    query += " and [Logs] LIKE @Filter"; 

                using (SqlCommand command = new SqlCommand(query, oConnection))
                {
                    command.Parameters.Add("@dtFrom", dtTimeFrom);
                    command.Parameters.Add("@dtTo", dtTimeTo);
                    if (oParamObj.oSeverity != LogItemSeverity.ALL)
                        command.Parameters.Add("@LogSeverity", ((int)oParamObj.oSeverity));
                    if (oParamObj.Filter.Length > 0)
                        command.Parameters.AddWithValue("@Filter", "%" + oParamObj.Filter + "%");


                    // The reader stays open for the whole lock, so other database work waits until
                    // the count is read.
                    lock (dbLock)
                    using (SqlDataReader returnReader = command.ExecuteReader())
                    {
                        if (returnReader.Read())
                        {
                            if (!returnReader.IsDBNull(0))
                            {
                                oLogARR.Count = Convert.ToInt32(returnReader.GetValue(0));
                            }


                        }
                    }


                }

                //Now get the actual records 
                string query1 = @"Select [Timestamp], [Logs], [LogSeverity] from tbl_Log_Master with (nolock) where " +
                                "[Timestamp] >= @dtFrom and [Timestamp] < @dtTo ";
                if (oParamObj.oSeverity != LogItemSeverity.ALL)
                    query1 += " and [LogSeverity] = @LogSeverity ";

                if (oParamObj.Filter.Length > 0)
                    query1 += " and [Logs] LIKE @Filter";

                using (SqlCommand command1 = new SqlCommand(query1, oConnection))
                {
                    command1.Parameters.Add("@dtFrom", dtTimeFrom);
                    command1.Parameters.Add("@dtTo", dtTimeTo);
                    if (oParamObj.oSeverity != LogItemSeverity.ALL)
                        command1.Parameters.Add("@LogSeverity", ((int)oParamObj.oSeverity));
                    if (oParamObj.Filter.Length > 0)
                        command1.Parameters.AddWithValue("@Filter", "%" + oParamObj.Filter + "%");


                    lock (dbLock)
                    using (SqlDataReader returnReader = command1.ExecuteReader())
                    {
                        while (returnReader.Read())
                        {
                            LogInfo oLog = new LogInfo();

                            // Rows with a NULL Timestamp are skipped entirely, so lstLogs can hold
                            // fewer rows than Count reports.
                            if (!returnReader.IsDBNull(0))
                            {
                                
                                DateTime dtTimeUTC = Convert.ToDateTime(returnReader.GetValue(0));                               
                                // Formats the stored timestamp as text, e.g. 2024-03-05 14:07:09.
                                oLog.dtTime = dtTimeUTC.ToString("yyyy-MM-dd HH:mm:ss");
                                oLog.Log = Convert.ToString(returnReader.GetValue(1));
                                // The stored integer is cast back to LogItemSeverity unchecked, so
                                // unknown numbers pass through as-is.
                                oLog.oSeverity = (LogItemSeverity)Convert.ToInt32(returnReader.GetValue(2));

                                oLogARR.lstLogs.Add(oLog);                               
                            }
                        }
                    }


                }



            }
            catch (Exception ex)
            {
                logMsg("GET_ADM_LOGS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }



            return oLogARR;

        }

        /// <summary>
        /// Endless consumer for quLogFields. It drains the queue one insert at a time, then sleeps
        /// 500 ms before checking again. Unlike PROCESS_DB it does not check or reopen the
        /// connection first.
        /// </summary>
        private void PROCESS_DB_ID()
        {
            while (true)
            {
                try
                {
                    while (quLogFields.Count > 0)
                    {
                        // The record is dequeued before its insert, so if the insert throws, the
                        // record has already left the queue and is not put back.
                        LogDB_BYID oLog;
                        lock (quLogFields)
                            oLog = (LogDB_BYID)quLogFields.Dequeue();


                        string query = @"Insert into tbl_Log_Master_ByID ([Timestamp], [Logs], [LogSeverity], Reserve1, Reserve2, Reserve3, Reserve4, Reserve5) values (@Timestamp, @Logs, @LogSeverity, ";
                        query += " @Reserve1, @Reserve2, @Reserve3, @Reserve4, @Reserve5)";
                        lock (dbLock)
                        using (SqlCommand command = new SqlCommand(query, oConnection))
                        {
                            command.Parameters.Add("@Timestamp", oLog.dtTime);
                            // Null texts are stored as empty strings, in the message and in each
                            // of the five Reserve fields.
                            command.Parameters.Add("@Logs", oLog.Log ?? "");
                            command.Parameters.Add("@LogSeverity", ((int)oLog.oSeverity));

                            command.Parameters.Add("@Reserve1", oLog.oFields.Reserve1 ?? "");
                            command.Parameters.Add("@Reserve2", oLog.oFields.Reserve2 ?? "");
                            command.Parameters.Add("@Reserve3", oLog.oFields.Reserve3 ?? "");
                            command.Parameters.Add("@Reserve4", oLog.oFields.Reserve4 ?? "");
                            command.Parameters.Add("@Reserve5", oLog.oFields.Reserve5 ?? "");
                        
                            command.ExecuteNonQuery();
                        }

                        Thread.Sleep(10);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are written to the file only, so a failing insert cannot re-enqueue
                    // work.
                    logMsg("PROCESS_DB: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(500);
            }

        }

        /// <summary>
        /// Endless consumer for quLogs. Before each insert it reopens the connection if needed.
        /// While the database stays unreachable it leaves records queued and retries every 500 ms.
        /// </summary>
        private void PROCESS_DB()
        {
            while (true)
            {
                try
                {
                    while (quLogs.Count > 0)
                    {
                        bool bOpen;
                        // The check and the reopen happen together under dbLock, so GET_ADM_LOGS
                        // and PROCESS_DB_ID never see a disposed connection that has not yet been
                        // replaced.
                        lock (dbLock)
                        {
                            if (oConnection == null || oConnection.State != ConnectionState.Open)
                            {
                                if (oConnection != null) oConnection.Dispose();
                                InitializeDB();
                            }
                            bOpen = oConnection != null && oConnection.State == ConnectionState.Open;
                        }
                        // Breaking out before Dequeue keeps the pending record in the queue for
                        // the next pass.
                        if (!bOpen)
                            break;

                        LogDB oLog;
                        lock (quLogs)
                            oLog = (LogDB)quLogs.Dequeue();

                        
                        string query = @"Insert into tbl_Log_Master ([Timestamp], [Logs], [LogSeverity], [User], [LogSource]) values (@Timestamp, @Logs, @LogSeverity, @User, @LogSource)";
                        lock (dbLock)
                        using (SqlCommand command = new SqlCommand(query, oConnection))
                        {
                            command.Parameters.Add("@Timestamp", oLog.dtTime);
                            command.Parameters.Add("@Logs", oLog.Log ?? "");
                            command.Parameters.Add("@LogSeverity", ((int)oLog.oSeverity));
                            // The user id is passed as given. The three-argument logMsg sends 0.
                            command.Parameters.Add("@User", (oLog.User));
                            command.Parameters.Add("@LogSource", ((int)oLog.Source));
                            command.ExecuteNonQuery();
                        }

                        Thread.Sleep(10);
                    }
                }
                catch (Exception ex)
                {
                    logMsg("PROCESS_DB: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(500);
            }

        }



        /// <summary>
        /// Replaces oConnection with a new connection and opens it. If Open throws, the new object
        /// is kept in a closed state, and PROCESS_DB detects that through State on its next pass.
        /// </summary>
        private void InitializeDB()
        {
            try
            {
                //Create connection 
                oConnection = new SqlConnection(connString);
                oConnection.Open();


                // Success and failure are both logged at ERROR severity to the file only, which
                // avoids any database call from inside connection setup.
                logMsg("InitializeDB: Database connected ", LogItemSeverity.ERROR);

            }
            catch (Exception ex)
            {
                logMsg("InitializeDB: Database Failed " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }


        //methods 
        public void SetLogSeverity(LogItemSeverity oLogSeverity)
        {

            this.oLogSeverity = oLogSeverity;

        }



        /// <summary>
        /// Maps a severity to the prefix text in each file line, e.g. ERROR gives " ERROR: ". Any
        /// other value, including Info, gives a single space.
        /// </summary>
        public string GetLogType(LogItemSeverity msgLevel)
        {
            string sMessageLevel;

            switch (msgLevel)
            {
                case LogItemSeverity.DEBUG:
                    sMessageLevel = " DBG: "; break;
                case LogItemSeverity.WARNING:
                    sMessageLevel = " WARNING: "; break;
                case LogItemSeverity.ERROR:
                    sMessageLevel = " ERROR: "; break;
                case LogItemSeverity.FATAL:
                    sMessageLevel = " FATAL ERROR: "; break;
                default:
                    sMessageLevel = " "; break;

            }


            return sMessageLevel;
        }

        /// <summary>
        /// Writes the line to the file, then queues a LogDB record only when oLogType is exactly
        /// LogType.DATABASE. BOTH and other values write to the file only. Any exception is
        /// swallowed, so a logging failure never reaches the caller.
        /// </summary>
        public void logMsg(string Msg, long User, LogSource Source, LogItemSeverity oSeverity, LogType oLogType)
        {
            try
            {
                // UTC is taken before the threshold check, and the file line and the database
                // record share this one value.
                DateTime dtTime = DateTime.Now.ToUniversalTime();
                // Messages filtered out by severity or by a missing writer are not queued for the
                // database either.
                if (stWriter == null || oSeverity > oLogSeverity)
                    return;

                string sPrefix = GetLogType(oSeverity);
                lock (fileLock)
                {
                    stWriter.WriteLine(dtTime.ToString() + " : " + sPrefix + " " + Msg);
                    stWriter.Flush();
                }

                //Queue for processing into Database 
                if (oLogType == LogType.DATABASE)
                {
                    LogDB logInfo = new LogDB();
                    logInfo.dtTime = dtTime;
                    logInfo.Log = Msg;
                    logInfo.oSeverity = oSeverity;
                    logInfo.Source = Source;
                    logInfo.User = User;
                    lock (quLogs)
                        quLogs.Enqueue(logInfo);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Writes the line to the file and always queues a LogDB_BYID record carrying the caller's
        /// five Reserve fields. There is no LogType check, unlike the logMsg overloads.
        /// </summary>
        public void logMsgDB(string Msg, LogItemSeverity oSeverity, LogDB_Field oField)
        {
            try
            {

                DateTime dtTime = DateTime.Now.ToUniversalTime();
                if (stWriter == null || oSeverity > oLogSeverity)
                    return;
                string sPrefix = GetLogType(oSeverity);
                lock (fileLock)
                {
                    stWriter.WriteLine(dtTime.ToString() + " : " + sPrefix + " " + Msg);
                    stWriter.Flush();
                }

                //Queue for processing into Database 
                LogDB_BYID logDocInfo = new LogDB_BYID();
                logDocInfo.dtTime = dtTime;
                logDocInfo.Log = Msg;
                logDocInfo.oSeverity = oSeverity;
                // oField is stored as given. PROCESS_DB_ID reads its Reserve properties, so a null
                // oField makes that record's insert throw there.
                logDocInfo.oFields = oField;
                lock (quLogFields)
                    quLogFields.Enqueue(logDocInfo);

            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Same as the five-argument overload, but the database record gets LogSource.UNKNOWN and
        /// user 0.
        /// </summary>
        public void logMsg(string Msg, LogItemSeverity oSeverity, LogType oLogType)
        {
            try
            {
                DateTime dtTime = DateTime.Now.ToUniversalTime();
                if (stWriter == null || oSeverity > oLogSeverity)
                    return;

                string sPrefix = GetLogType(oSeverity);
                lock (fileLock)
                {
                    stWriter.WriteLine(dtTime.ToString() + " : " + sPrefix + " " + Msg);
                    stWriter.Flush();
                }

                //Queue for processing into Database 
                if (oLogType == LogType.DATABASE)
                {
                    LogDB logInfo = new LogDB();
                    logInfo.dtTime = dtTime;
                    logInfo.Log = Msg;
                    logInfo.oSeverity = oSeverity;
                    logInfo.Source = LogSource.UNKNOWN;
                    logInfo.User = 0;
                    lock (quLogs)
                        quLogs.Enqueue(logInfo);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// File-only overload with no try/catch, so write errors reach the caller.
        /// </summary>
        public void logMsg(string Msg, LogItemSeverity oSeverity)
        {
            if (stWriter == null || oSeverity > oLogSeverity)
                return;
            string sPrefix = GetLogType(oSeverity);
            lock (fileLock)
            {
                // Uses local time, while the other overloads stamp lines in UTC, so a single file
                // can hold both kinds of timestamps.
                stWriter.WriteLine(DateTime.Now.ToString() + " : " + sPrefix + " " + Msg);
                stWriter.Flush();
            }
        }

        /// <summary>
        /// Same as logMsg(Msg, severity) at Info severity: file only.
        /// </summary>
        public void logMsg(string Msg)
        {
            logMsg(Msg, LogItemSeverity.logSeverityInfo);
        }

        private string getPath()
        {

            // Directory of the running assembly, used as the base for relative log file names.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Rotates old copies, then opens a fresh file through open(). If the file does not exist
        /// yet, or maxNumOldFiles is 0, it skips rotation and opens or appends directly, and
        /// returns bRetVal, which is still false on that path.
        /// </summary>
        private bool openFile()
        {
            bool bRetVal = false;
            // Any ':' marks the name as absolute, as in C:\logs\app.txt. Otherwise it is resolved
            // under the assembly directory.
            string sFilePath = (logFileName.IndexOf(":") != -1) ? logFileName : getPath() + @"\" + (logFileName);


            if (!File.Exists(sFilePath) || (maxNumOldFiles == 0)) //If file does not exist or maxNumOldFiles is 0
            {
                open();
                return bRetVal;
            }

            //file exists, need to change these 
            //delete the last file
            for (int i = maxNumOldFiles; i >= 1; --i)
            {
                // The loop runs from the highest index down so that each move goes to a name
                // already cleared. With maxNumOldFiles = 3: name.3 is deleted, name.2 becomes
                // name.3, name.1 becomes name.2, then the current file becomes name.1 below.
                string sFilePathOld = sFilePath + "." + (i.ToString());
                if (File.Exists(sFilePathOld))
                {
                    if (i == maxNumOldFiles)
                    {
                        File.Delete(sFilePathOld);
                    }
                    else
                    {
                        string sFilePathOldI = sFilePath + "." + (i + 1).ToString();
                        File.Move(sFilePathOld, sFilePathOldI);
                    }
                }
            }
            //splitting the file Log.txt --> Log.txt.1
            File.Move(sFilePath, sFilePath + ".1");

            if (open())
                bRetVal = true;
            return bRetVal;
        }


        /// <summary>
        /// Opens the resolved path for append, which creates the file if it is missing.
        /// FileShare.Read lets other processes read the log while it is being written.
        /// </summary>
        private bool open()
        {
            string sFilePath = (logFileName.IndexOf(":") != -1) ? logFileName : getPath() + @"\" + (logFileName);

            try
            {
                ofsStream = new FileStream(sFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                stWriter = new StreamWriter(ofsStream);
            }
            catch (Exception ex)
            {
                // Leaving both fields null makes every logging method return early rather than
                // throw.
                ofsStream = null;
                stWriter = null;
                return false;
            }
            return true;
        }





    }
}
