/*
 * Builds one running copy of the program that all test classes in the "service" collection share.
 * It creates a temporary work directory, a SQL server holding the schema, SMTP and HTTP servers on
 * free ports, the seed rows, an INI file, and finally NxService. The order matters: the servers
 * must be up and their ports known before the settings rows are rewritten and the INI is written,
 * and NxService comes last because it reads both. Exec and Scalar give tests direct database
 * access with positional @p parameters. Dispose kills the two child servers and then the SQL
 * server.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace NxTests
{
    /// <summary>
    /// The program as its users run it: the stand-ins on free ports with a fresh database, the
    /// rows a caller seeds before start-up, an INI pointing at them, and NxService built from it.
    /// Every job test reaches the libraries through Service.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly SqlStandIn Sql;
        /// <summary>
        /// All these paths sit under a temporary directory named by a new GUID, so separate runs do
        /// not share mail, gateway or rate files.
        /// </summary>
        public readonly string WorkDir, MailDir, GatewayDir, RatesFile, Mt5Dir;
        public readonly int SmtpPort, HttpPort;
        public readonly NxService.NxService Service;
        private readonly Process oSmtp, oHttp;

        public ServiceFixture()
        {
            WorkDir = Path.Combine(Path.GetTempPath(), "nx-" + Guid.NewGuid().ToString("N"));
            MailDir = Path.Combine(WorkDir, "mail");
            GatewayDir = Path.Combine(WorkDir, "gateway");
            Mt5Dir = Path.Combine(WorkDir, "mt5");
            RatesFile = Path.Combine(WorkDir, "rates.txt");
            // Creating Mt5Dir also creates WorkDir, which the rates file and the INI are written
            // into.
            Directory.CreateDirectory(Mt5Dir);
            // One currency code and rate per line; the HTTP server is given this file's path.
            File.WriteAllText(RatesFile, "USD 1\nEUR 0.9\nINR 83.5\nAED 3.6725\nGBP 0.8\n");
            Sql = new SqlStandIn();
            SmtpPort = FreePort();
            oSmtp = StartStandIn("SmtpServer", SmtpPort + " \"" + MailDir + "\"");
            HttpPort = FreePort();
            oHttp = StartStandIn("HttpServices", HttpPort + " \"" + GatewayDir + "\" \"" + RatesFile + "\"");

            // Seed files are read from tests/<this assembly's name>/Seeds. Each *.sql file there
            // runs in the order Directory.GetFiles returns, and the folder may be absent.
            string sSeeds = Path.Combine(SqlStandIn.RepoRoot, "tests", typeof(ServiceFixture).Assembly.GetName().Name, "Seeds");
            foreach (string sFile in Directory.Exists(sSeeds) ? Directory.GetFiles(sSeeds, "*.sql") : new string[0])
                Exec(File.ReadAllText(sFile));
            // the settings rows of db/schema.sql, pointed at this run's stand-ins
            Exec("UPDATE tbl_Mail_SMTP SET Port = @p0 WHERE DealerId = 1001", SmtpPort);
            // Moves every currency source URL onto this run's HTTP port. For example, a URL
            // containing ":8480/rates" becomes ":53211/rates" when HttpPort is 53211.
            Exec("UPDATE tbl_Curr_Source SET URL = REPLACE(URL, ':8480/', @p0)", ":" + HttpPort + "/");

            Environment.SetEnvironmentVariable("NX_GATEWAY_URL", "http://127.0.0.1:" + HttpPort + "/");
            string sIni = Path.Combine(WorkDir, "NxService.ini");
            // SESSION_LEN=35 here is the value NxServiceTests checks.
            File.WriteAllText(sIni, string.Join("\n",
                "[Log Configuration]", "LogPath=logs", "MaxNumOldLogFiles=0", "MaxLogFileLen=5000", "LogType=0",
                "[Database Configuration]", "Data Source=" + Sql.DataSource, "Initial CataLog=NxBackOffice", "UserID=sa", "Password=NxStandIn_1",
                "[MT_DLL_PATH]", "Path=" + Mt5Dir, "Verify=0",
                "[API SESSION]", "ACTIVATE=1", "SESSION_LEN=35", "SESSION_IDLE_MIN=1"));
            Service = new NxService.NxService(sIni);
        }

        /// <summary>Runs a statement against the stand-in, values bound as @p0, @p1, ...</summary>
        public int Exec(string sSql, params object[] args)
        {
            using (var oConn = new SqlConnection(Sql.ConnectionString))
            using (var oCmd = new SqlCommand(sSql, oConn))
            {
                oConn.Open();
                for (int i = 0; i < args.Length; i++)
                    oCmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return oCmd.ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row, values bound as @p0, @p1, ...</summary>
        public object Scalar(string sSql, params object[] args)
        {
            using (var oConn = new SqlConnection(Sql.ConnectionString))
            using (var oCmd = new SqlCommand(sSql, oConn))
            {
                oConn.Open();
                for (int i = 0; i < args.Length; i++)
                    oCmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                return oCmd.ExecuteScalar();
            }
        }

        /// <summary>Waits until the condition holds (workers run on their own threads).</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            for (DateTime dtEnd = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < dtEnd; Thread.Sleep(200))
                if (condition())
                    return true;
            return condition();
        }

        public static int FreePort()
        {
            // Binding port 0 lets the OS pick a free loopback port, which is read back and then
            // released.
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            int nPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            return nPort;
        }

        private static Process StartStandIn(string sName, string sArgs)
        {
            // Takes the first SqlServer-style build of the named server found anywhere under its
            // bin folder.
            string sDll = Directory.GetFiles(Path.Combine(SqlStandIn.RepoRoot, "stubs", sName, "bin"), sName + ".dll", SearchOption.AllDirectories)[0];
            var oProc = Process.Start(new ProcessStartInfo("dotnet", "\"" + sDll + "\" " + sArgs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string sLine;
            // Blocks until the server prints a line starting with READY, or until its output ends.
            while ((sLine = oProc.StandardOutput.ReadLine()) != null && !sLine.StartsWith("READY")) { }
            // Keeps draining standard output on a background thread, so a full pipe cannot stall
            // the server.
            new Thread(() => oProc.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            return oProc;
        }

        public void Dispose()
        {
            foreach (Process oProc in new[] { oSmtp, oHttp })
                if (!oProc.HasExited)
                    oProc.Kill();
            Sql.Dispose();
        }
    }

    /// <summary>
    /// Binds the fixture to the "service" collection, so xUnit creates it once and runs those
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
