/*
 * Checks that NxService, built by the fixture, creates each library and takes its database address
 * from the INI. It also runs the program as a separate process to check that it exits with code 2
 * when the INI path does not exist.
 */
using System.Diagnostics;
using Xunit;

namespace NxTests
{
    /// <summary>The program's start: one object per library, set up from the INI against the stand-ins.</summary>
    [Collection("service")]
    public class NxServiceTests
    {
        private readonly ServiceFixture F;
        public NxServiceTests(ServiceFixture oFixture) { F = oFixture; }

        [Fact]
        public void StartCreatesEveryLibraryFromTheIni()
        {
            NxService.NxService S = F.Service;
            Assert.Equal(F.Sql.DataSource, S.oConfig.oDBConfig.DataSource);
            Assert.All(new object[] { S.oLogger, S.oGenerateRef, S.oCurrencyRate, S.oAuthentication, S.oExecutive, S.oMessage,
                S.oSupportTicket, S.oUserKYC, S.oVerification, S.oWallet, S.oCommissionAFL, S.oCommissionIB }, Assert.NotNull);
            // [API SESSION] sizes the session tokens
            Assert.Equal(35, S.oAuthentication.GENERATE_USER_SESSION(7).Session.Length);
        }

        [Fact]
        public void StartRefusesAMissingIni()
        {
            // Runs the built assembly under mono. Standard error is read to the end before
            // waiting, so a full pipe cannot hold the child process open.
            Process oProc = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(NxService.NxService).Assembly.Location + "\" /no/such.ini") { UseShellExecute = false, RedirectStandardError = true });
            string sErr = oProc.StandardError.ReadToEnd();
            oProc.WaitForExit();
            Assert.Equal(2, oProc.ExitCode);
            Assert.Equal("NxService: no INI file at /no/such.ini", sErr.Trim());
        }
    }
}
