/*
 * Exercises LoggerNxLib through the shared service. It checks the lines the service logger writes
 * to its file, and the rows a database-backed logger writes to tbl_Log_Master and
 * tbl_Log_Master_ByID. It also queries those rows through GET_ADM_LOGS with date, text and
 * severity filters, and round-trips the filter and row types through DataContractSerializer.
 * LogLines reads a log file from the logs folder beside the LoggerNxLib assembly, which lets a
 * test see what a logger wrote.
 */
using System;
using System.IO;
using System.Linq;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>File log of the service's logger, DB log rows and the admin log query.</summary>
    [Collection("service")]
    public class LoggerNxLibTests
    {
        /// <summary>
        /// xUnit supplies this fixture through the "service" collection, so every class in that
        /// collection shares one running service and its database.
        /// </summary>
        readonly ServiceFixture fx;
        public LoggerNxLibTests(ServiceFixture fixture) { fx = fixture; }

        /// <summary>The lines of a log file beside the libraries, as INI LogPath=logs places it.</summary>
        internal static string[] LogLines(string sName)
        {
            // The folder is taken from the location of the LoggerNxLib assembly, not from the
            // working directory.
            string sPath = Path.Combine(Path.GetDirectoryName(typeof(LoggerNxLib.LoggerNxLib).Assembly.Location), "logs", sName);
            // A log that has not been created yet yields an empty array instead of an exception.
            if (!File.Exists(sPath))
                return new string[0];
            // FileShare.ReadWrite lets the read proceed while the logger still holds the file
            // open. Splitting on \n, trimming \r and dropping empty entries makes both line-ending
            // styles give the same lines.
            using (var oReader = new StreamReader(new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return oReader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.TrimEnd('\r')).ToArray();
        }

        [Fact]
        public void FileLogGetsSeverityPrefixedLines()
        {
            fx.Service.oLogger.logMsg("core probe error", LogItemSeverity.ERROR);
            fx.Service.oLogger.logMsg("core probe info", LogItemSeverity.INFO);
            string[] lstLines = LogLines("NxService.log");
            // The error line is second to last because the info message was logged after it. ERROR
            // lines carry an "ERROR:" label, while INFO lines have an empty label before the colon
            // and different spacing.
            Assert.EndsWith(" ERROR:  core probe error", lstLines[lstLines.Length - 2]);
            Assert.EndsWith(" :   core probe info", lstLines.Last());
        }

        [Fact]
        public void DbLogRowsAreWrittenAndQueried()
        {
            // A separate logger of type DATABASE uses the service's own DB configuration, so its
            // rows land in the same database that fx.Scalar reads.
            var oLog = new LoggerNxLib.LoggerNxLib(new LoggerNxINI { LogPath = "logs", LogType = LogType.DATABASE }, fx.Service.oConfig.oDBConfig, "CoreDbLog.log");
            oLog.logMsg("coredb first", LogItemSeverity.ERROR, LogType.DATABASE);
            oLog.logMsg("coredb second", 7, LogSource.Admin, LogItemSeverity.WARNING, LogType.DATABASE);
            oLog.logMsg("coredb file only", LogItemSeverity.ERROR, LogType.logFile);
            oLog.logMsgDB("coredb fields", LogItemSeverity.INFO, new LogDB_Field { Reserve5 = "e" });
            // Only the two logMsg calls aimed at DATABASE reach tbl_Log_Master; the file-only
            // message does not, and the logMsgDB row goes to tbl_Log_Master_ByID. WaitFor polls
            // because the rows are not expected at once.
            Assert.True(ServiceFixture.WaitFor(() => Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_Log_Master WHERE [Logs] LIKE 'coredb%'")) == 2
                && Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_Log_Master_ByID WHERE Reserve5 = 'e' AND [Logs] = 'coredb fields'")) == 1));
            // The overload that takes a user id and a LogSource stores 7 in [User], and
            // LogSource.Admin is read back as 1.
            Assert.Equal(7L, Convert.ToInt64(fx.Scalar("SELECT [User] FROM tbl_Log_Master WHERE [Logs] = 'coredb second' AND [LogSource] = 1")));

            // A date range wide enough to hold any test run, with text filter "coredb" and
            // severity ALL, returns both master rows; Count and the list length must agree.
            var oAll = oLog.GET_ADM_LOGS(new LogFilter_Param { dtFrom = "2000-01-01", dtTo = "2100-01-01", Filter = "coredb", oSeverity = LogItemSeverity.ALL });
            Assert.Equal(2, oAll.Count);
            Assert.Equal(2, oAll.lstLogs.Count);
            // Severity ERROR narrows the result to the first message, since the second was a
            // WARNING.
            var oErr = oLog.GET_ADM_LOGS(new LogFilter_Param { dtFrom = "2000-01-01", dtTo = "2100-01-01", Filter = "coredb", oSeverity = LogItemSeverity.ERROR });
            Assert.Equal(1, oErr.Count);
            Assert.Equal("coredb first", oErr.lstLogs.Single().Log);
            // dtTime comes back formatted as yyyy-MM-dd HH:mm:ss.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", oErr.lstLogs[0].dtTime);
            // A range ending in 2001 excludes every row, even with an empty text filter.
            Assert.Equal(0, oLog.GET_ADM_LOGS(new LogFilter_Param { dtFrom = "2000-01-01", dtTo = "2001-01-01", Filter = "", oSeverity = LogItemSeverity.ALL }).Count);

            // the filter for every severity and a listed row travel as data contracts
            var oStream = new MemoryStream();
            // Severity ALL must survive serializing and deserializing.
            new System.Runtime.Serialization.DataContractSerializer(typeof(LogFilter_Param)).WriteObject(oStream, new LogFilter_Param { Filter = "coredb", oSeverity = LogItemSeverity.ALL });
            oStream.Position = 0;
            Assert.Equal(LogItemSeverity.ALL, ((LogFilter_Param)new System.Runtime.Serialization.DataContractSerializer(typeof(LogFilter_Param)).ReadObject(oStream)).oSeverity);
            // The LogDB write only has to complete without throwing.
            new System.Runtime.Serialization.DataContractSerializer(typeof(LogDB)).WriteObject(new MemoryStream(), new LogDB { Log = "coredb", Source = LogSource.Admin, oSeverity = LogItemSeverity.WARNING });
        }
    }
}
