/*
 * Builds and sends one HTML mail for each MAKE_EMAIL call. The constructor builds a SQL Server
 * connection string from the DB config and opens one connection that every later call on the
 * instance shares. MAKE_EMAIL reopens that connection through InitializeDB when it is not open,
 * then reads the dealer's SMTP row and the (dealer, MailType) template row. It replaces the
 * caller's tokens, merges caller and template recipients, and sends through SmtpClient. Outcomes
 * come back in a Ret_BOOL and are logged, not thrown.
 */
using LoggerNxLib;
using StructNxLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;

namespace MailerNxLib
{
    /// <summary>
    /// Sends the product's template mails: the SMTP settings of the dealer and the template of
    /// (dealer, MailType) come from the database, and each [#TOKEN] of the caller's table is
    /// put in place in the subject and body.
    /// </summary>
    public class MailerNxLib
    {
        private string connString = "";
        private LoggerNxLib.LoggerNxLib oLogMsg = null;
        /// <summary>
        /// Shared by every call on this instance; it stays null until InitializeDB has run, which
        /// the constructor skips when the config has no DataSource.
        /// </summary>
        private SqlConnection oConnection = null;

        public MailerNxLib(LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, string LogName)
        {
            try
            {
                oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
                if (oDBConfig.DataSource != null)
                {
                    // MultipleActiveResultSets lets several readers be open on the one connection;
                    // login uses the configured SQL user, not Windows authentication.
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
        /// Replaces oConnection with a newly opened connection; a failure to open is only logged,
        /// so callers check State themselves, as MAKE_EMAIL does.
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

        public Ret_BOOL MAKE_EMAIL(MAILER_PARAM oParam)
        {
            Ret_BOOL ret = new Ret_BOOL();
            try
            {
                // The shared connection may have closed since the last call, so one reopen is
                // tried; if it fails, ExecuteReader throws and the catch reports it.
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                SMTP_INFO oSmtp = new SMTP_INFO();
                bool blnSmtp = false;
                SqlCommand cmd = new SqlCommand("SELECT Server, Port, PartnerId, UserName, Password, EnableSSL, Timeout FROM tbl_Mail_SMTP WHERE DealerId = @DealerId", oConnection);
                cmd.Parameters.AddWithValue("@DealerId", oParam.Dealer);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row returned is used; a dealer with no row leaves blnSmtp
                    // false.
                    if (reader.Read())
                    {
                        blnSmtp = true;
                        // Convert.ToString turns a NULL column into an empty string, while
                        // Convert.ToInt32 or Convert.ToBoolean on NULL throws and ends the call in
                        // the catch.
                        oSmtp.Server = Convert.ToString(reader["Server"]);
                        oSmtp.Port = Convert.ToInt32(reader["Port"]);
                        oSmtp.UserName = Convert.ToString(reader["UserName"]);
                        oSmtp.Password = Convert.ToString(reader["Password"]);
                        oSmtp.EnableSSL = Convert.ToBoolean(reader["EnableSSL"]);
                        oSmtp.Timeout = Convert.ToInt32(reader["Timeout"]);
                    }
                }
                MAIL_TEMPLATE oTemplate = new MAIL_TEMPLATE();
                bool blnTemplate = false;
                cmd = new SqlCommand("SELECT MailID, MailSubject, MailBody, MailCc, MailBcc FROM tbl_Mail_Template WHERE DealerId = @DealerId AND MailType = @MailType", oConnection);
                cmd.Parameters.AddWithValue("@DealerId", oParam.Dealer);
                cmd.Parameters.AddWithValue("@MailType", oParam.MailType);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        blnTemplate = true;
                        oTemplate.MailID = Convert.ToInt32(reader["MailID"]);
                        oTemplate.MailSubject = Convert.ToString(reader["MailSubject"]);
                        oTemplate.MailBody = Convert.ToString(reader["MailBody"]);
                        oTemplate.lstCc = SPLIT_ADDRESSES(Convert.ToString(reader["MailCc"]));
                        oTemplate.lstBcc = SPLIT_ADDRESSES(Convert.ToString(reader["MailBcc"]));
                    }
                }
                // Both rows are required; with either one missing, the call returns Result false
                // with MSG_USER set and ERR_DEV left unset.
                if (!blnSmtp || !blnTemplate)
                {
                    ret.MSG_USER = "No SMTP settings or template for " + oParam.Dealer + "/" + oParam.MailType;
                    oLogMsg.logMsg("MAKE_EMAIL(): " + ret.MSG_USER, LogItemSeverity.ERROR);
                    return ret;
                }

                string subject = oTemplate.MailSubject, body = oTemplate.MailBody;
                if (oParam.htTemplate != null)
                {
                    // Each key is replaced at every place it occurs, in Hashtable order, which is
                    // not fixed. With {[#NAME] → Customer}, "Dear [#NAME]" becomes "Dear
                    // Customer". A key that converts to an empty string makes Replace throw.
                    foreach (DictionaryEntry oToken in oParam.htTemplate)
                    {
                        subject = subject.Replace(Convert.ToString(oToken.Key), Convert.ToString(oToken.Value));
                        body = body.Replace(Convert.ToString(oToken.Key), Convert.ToString(oToken.Value));
                    }
                }
                using (MailMessage oMail = new MailMessage())
                {
                    // The SMTP login name doubles as the sender, so it must parse as a mail
                    // address or MailAddress throws.
                    oMail.From = new MailAddress(oSmtp.UserName);
                    oMail.Subject = subject;
                    oMail.Body = body;
                    oMail.IsBodyHtml = true;
                    // Caller recipients go in before the template's, so CC and BCC hold both sets.
                    ADD_ADDRESSES(oMail.To, oParam.lstTo);
                    ADD_ADDRESSES(oMail.CC, oParam.lstCc);
                    ADD_ADDRESSES(oMail.CC, oTemplate.lstCc);
                    ADD_ADDRESSES(oMail.Bcc, oParam.lstBcc);
                    ADD_ADDRESSES(oMail.Bcc, oTemplate.lstBcc);
                    // The attachment is a file path opened by Attachment and released when oMail
                    // is disposed.
                    if (!string.IsNullOrEmpty(oParam.Attachment))
                        oMail.Attachments.Add(new Attachment(oParam.Attachment));

                    using (SmtpClient oClient = new SmtpClient(oSmtp.Server, oSmtp.Port))
                    {
                        oClient.EnableSsl = oSmtp.EnableSSL;
                        // A stored Timeout of 0 or less keeps SmtpClient's default; credentials
                        // are sent only when a password is stored.
                        if (oSmtp.Timeout > 0)
                            oClient.Timeout = oSmtp.Timeout;
                        if (!string.IsNullOrEmpty(oSmtp.Password))
                            oClient.Credentials = new NetworkCredential(oSmtp.UserName, oSmtp.Password);
                        oClient.Send(oMail);
                    }
                }
                // Set only after Send returns, so any exception above leaves Result false.
                ret.Result = true;
            }
            catch (Exception ex)
            {
                ret.ERR_DEV = ex.Message;
                oLogMsg.logMsg("MAKE_EMAIL(): " + oParam.MailType + " " + ex.Message, LogItemSeverity.ERROR);
            }
            return ret;
        }

        /// <summary>
        /// Splits on ';' and ','; surrounding spaces are kept, so "a@x; b@y," gives ["a@x", "
        /// b@y"], and ADD_ADDRESSES trims them.
        /// </summary>
        private static List<string> SPLIT_ADDRESSES(string lstAddress)
        {
            return new List<string>(lstAddress.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// A null list adds nothing and blank entries are skipped; an entry that does not parse as
        /// an address makes Add throw, which ends MAKE_EMAIL in its catch.
        /// </summary>
        private static void ADD_ADDRESSES(MailAddressCollection oTarget, List<string> lstAddress)
        {
            if (lstAddress == null)
                return;
            foreach (string sAddress in lstAddress)
                if (!string.IsNullOrWhiteSpace(sAddress))
                    oTarget.Add(sAddress.Trim());
        }
    }
}
