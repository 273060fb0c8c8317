/*
 * Checks the mailer end to end. A template row is inserted for dealer 1001, and MAKE_EMAIL fills
 * its tokens from the hashtable and sends the mail to the fixture's SMTP server, whose captured
 * .eml files are then read back. A mail type with no template must fail and add no file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>The product's mailer: template from the database, tokens put in place, sent over SMTP.</summary>
    [Collection("service")]
    public class MailerNxLibTests
    {
        private readonly ServiceFixture F;
        public MailerNxLibTests(ServiceFixture oFixture) { F = oFixture; }

        [Fact]
        public void TemplateMailReachesTheSmtpServerAndUnknownTypeSendsNothing()
        {
            // The subject and body use the [#ACCOUNT] and [#CURRENCY] tokens. Cc and Bcc come from
            // the template, so the sent mail must reach them as well as the recipients in the
            // parameter.
            F.Exec("INSERT INTO tbl_Mail_Template (DealerId, MailType, MailSubject, MailBody, MailCc, MailBcc) VALUES (1001, @p0, @p1, @p2, @p3, @p4)",
                "MAILER_TEST", "Account [#ACCOUNT] opened", "Your [#CURRENCY] account [#ACCOUNT] is ready", "desk@nx.test", "audit@nx.test");
            var oMailer = new MailerNxLib.MailerNxLib(F.Service.oConfig.oLogger, F.Service.oConfig.oDBConfig, "MailerTest.log");
            var oParam = new MAILER_PARAM
            {
                Dealer = 1001, MailType = "MAILER_TEST",
                lstTo = new List<string> { "ann@nx.test" }, lstCc = new List<string>(), lstBcc = new List<string> { "ops@nx.test" },
                htTemplate = new Hashtable { { "[#ACCOUNT]", "5031407091001" }, { "[#CURRENCY]", "USD" } }
            };
            // Counted before the send, so the failed call at the end can be shown to add no file.
            int nBefore = Mails().Length;
            Assert.True(oMailer.MAKE_EMAIL(oParam).Result);
            string sMail = File.ReadAllText(Mails().Single(f => File.ReadAllText(f).Contains("Account 5031407091001 opened")));
            foreach (string sRcpt in new[] { "ann@nx.test", "desk@nx.test", "ops@nx.test", "audit@nx.test" })
                Assert.Contains("X-Rcpt-To: " + sRcpt + "\r\n", sMail);
            // No token marker may be left unreplaced anywhere in the mail.
            Assert.DoesNotContain("[#", sMail);

            oParam.MailType = "NO_SUCH_TEMPLATE";
            Assert.False(oMailer.MAKE_EMAIL(oParam).Result);
            // Only the first, successful send added a file.
            Assert.Equal(nBefore + 1, Mails().Length);
        }

        /// <summary>
        /// Returns an empty array while the mail directory does not exist yet.
        /// </summary>
        private string[] Mails() => Directory.Exists(F.MailDir) ? Directory.GetFiles(F.MailDir, "*.eml") : new string[0];
    }
}
