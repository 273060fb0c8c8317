/*
 * Checks the GenerateRefLib jobs on one shared static instance: the formats of its reference
 * codes, password generation and validation, the password pool that INITIAL_REFER starts, and an
 * Encrypt/Decrypt round trip.
 */
using System;
using System.Text.RegularExpressions;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>The GenerateRefLib jobs that need no database.</summary>
    public class GenerateRefLibTests
    {
        /// <summary>
        /// One instance serves every test in the class, so the pool that one test starts stays with
        /// the object the other tests use; its logger writes to GenerateRefTest.log under logs and
        /// keeps no old log files.
        /// </summary>
        static readonly GenerateRefLib.GenerateRefLib oRef = new GenerateRefLib.GenerateRefLib(
            new LoggerNxINI { LogPath = "logs", MaxNumOldLogFiles = 0, LogType = LogType.logFile }, new DBConfigNxINI(), "GenerateRefTest.log");

        [Fact]
        public void ReferenceCodesHaveTheirFormats()
        {
            Assert.Matches("^[1-9]{6}$", oRef.GET_REF_NUMERIC_SHORT());
            string sDaily = oRef.GET_REF_TRANS_NUM_DAILY();
            Assert.Equal(17, sDaily.Length);
            Assert.StartsWith(DateTime.UtcNow.ToString("ddMMyyyyHH"), sDaily);
            Assert.Matches("^[A-VX-Z0-9]{16}$", oRef.GET_REF_TRANS_ALP_NUM_DAILY());
            Assert.Matches("^[A-L][0-9A-Z]{7}[0-9]{2}$", oRef.GET_REF_ALPHA_NUMERIC_SHORT());
            // with no buffer, two short unique references in one second still differ
            Assert.NotEqual(oRef.GET_REF_SH_UNIQ(), oRef.GET_REF_SH_UNIQ());
        }

        [Fact]
        public void PasswordsAreGeneratedAndValidated()
        {
            Assert.Equal(12, oRef.GENERATE_USR_PWD(12).Length);
            Assert.True(oRef.VALIDATE_PWD("Abcd#123"));
            // These two fail for different reasons: the first has no upper case, digit or symbol,
            // and the second has all four kinds in only four characters.
            Assert.False(oRef.VALIDATE_PWD("abcdefgh"));
            Assert.False(oRef.VALIDATE_PWD("Ab#1"));
        }

        [Fact]
        public void PasswordPoolStartsWhenSelected()
        {
            // The pool is not filled at once.
            oRef.INITIAL_REFER(new GENERATE_REF_CFG { oType = REF_TYPE.USER_PASS, oStatus = ENABLE_DISABLE.Selected, Len = 10 });
            string sPwd = "";
            // Until a password is ready, GET_REF_USR_PWD returns "", so the loop polls every 100
            // ms, at most 50 times (about 5 s), and stops at the first non-empty answer.
            for (int i = 0; i < 50 && sPwd == ""; i++)
            {
                System.Threading.Thread.Sleep(100);
                sPwd = oRef.GET_REF_USR_PWD();
            }
            // The length must equal the Len of 10 given to INITIAL_REFER, not the 12 used by
            // GENERATE_USR_PWD.
            Assert.Equal(10, sPwd.Length);
        }

        [Fact]
        public void EncryptDecryptRoundTrip()
        {
            // The cipher must differ from the text, and Decrypt must turn it back into the exact
            // text.
            string sCipher = oRef.Encrypt("hello wallet");
            Assert.NotEqual("hello wallet", sCipher);
            Assert.Equal("hello wallet", oRef.Decrypt(sCipher));
        }
    }
}
