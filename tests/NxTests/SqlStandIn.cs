// Starts the stand-in for SQL Server (stubs/SqlServer, test/dev only) with a fresh database built from db/schema.sql.
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NxTests
{
    /// <summary>
    /// The already-built stand-in (dotnet stubs/SqlServer/bin/.../SqlServer.dll) on a free port of 127.0.0.1 with a
    /// fresh in-memory database; killed on Dispose. ConnectionString is built the way the libraries build theirs.
    /// </summary>
    public sealed class SqlStandIn : IDisposable
    {
        /// <summary>
        /// Found once, by walking up from the test assembly's directory to the first folder that
        /// holds db/schema.sql.
        /// </summary>
        public static readonly string RepoRoot = FindRepoRoot();
        public readonly int Port;
        public readonly string ConnectionString;
        /// <summary>
        /// SQL Server's "host,port" form.
        /// </summary>
        public string DataSource => "127.0.0.1," + Port;
        private readonly Process oProc;
        private readonly StringBuilder oStdErr = new StringBuilder();

        public SqlStandIn()
        {
            string sBin = Path.Combine(RepoRoot, "stubs", "SqlServer", "bin");
            // If several builds exist, the most recently written SqlServer.dll is used; if none is
            // found, this throws.
            string sDll = (Directory.Exists(sBin) ? Directory.GetFiles(sBin, "SqlServer.dll", SearchOption.AllDirectories) : new string[0])
                .OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault()
                ?? throw new InvalidOperationException("SqlServer.dll not found under " + sBin + ": build stubs/SqlServer first");
            // port 0: the stand-in takes a free port and reports it in its READY line
            oProc = Process.Start(new ProcessStartInfo("dotnet", "\"" + sDll + "\" 0 \"" + Path.Combine(RepoRoot, "db", "schema.sql") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // The collected error output goes into the exception if start-up fails.
            oProc.ErrorDataReceived += (s, e) => { lock (oStdErr) oStdErr.AppendLine(e.Data); };
            oProc.BeginErrorReadLine();
            // The READY line is awaited on a separate task, so a server that hangs can be given up
            // on after 60 seconds.
            Task<string> oReady = Task.Run(() =>
            {
                string sLine;
                while ((sLine = oProc.StandardOutput.ReadLine()) != null && !sLine.StartsWith("READY ")) { }
                return sLine;
            });
            // A null result means standard output ended before any READY line appeared.
            if (!oReady.Wait(TimeSpan.FromSeconds(60)) || oReady.Result == null)
            {
                Dispose();
                lock (oStdErr) throw new InvalidOperationException("SQL Server stand-in did not start: " + oStdErr);
            }
            // The line reads "READY <port>", so the port starts after six characters: "READY
            // 41733" gives 41733.
            Port = int.Parse(oReady.Result.Substring(6).Trim());
            Task.Run(() => oProc.StandardOutput.ReadToEnd());
            // Uses the same user, password and catalog that the fixture writes into the INI.
            ConnectionString = new SqlConnectionStringBuilder
            {
                DataSource = DataSource,
                UserID = "sa",
                Password = "NxStandIn_1",
                InitialCatalog = "NxBackOffice",
                IntegratedSecurity = false,
                ConnectTimeout = 30,
                MultipleActiveResultSets = true
            }.ConnectionString;
        }

        private static string FindRepoRoot()
        {
            string sStart = Path.GetDirectoryName(typeof(SqlStandIn).Assembly.Location);
            for (var oDir = new DirectoryInfo(sStart); oDir != null; oDir = oDir.Parent)
                if (File.Exists(Path.Combine(oDir.FullName, "db", "schema.sql")))
                    return oDir.FullName;
            // Thrown when no ancestor folder holds db/schema.sql.
            throw new InvalidOperationException("no db/schema.sql above " + sStart);
        }

        public void Dispose()
        {
            try
            {
                // Kills the process and waits up to 5 seconds. The InvalidOperationException that
                // comes when there is no process to query is ignored, so Dispose can run from the
                // failed constructor and again later.
                if (!oProc.HasExited)
                {
                    oProc.Kill();
                    oProc.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException) { }
        }
    }
}
