/*
 * Builds the service from one INI path and keeps the process alive. Main checks the argument and
 * the file, constructs NxService, then blocks forever. The constructor reads the configuration and
 * creates the logger first, then each library with the same logger and database settings. It reads
 * the users once through READ_USERS into two tables, giving one to the wallet and, when an MT DLL
 * path is configured, the other to the IB commission library. IB commission events then go to
 * CREDIT_IB_COMMISSION, which credits the referrer through the wallet, so the wallet is built
 * before that handler is attached.
 */
using StructNxLib;
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Threading;

namespace NxService
{
    /// <summary>
    /// The service that hosts the libraries: it reads the INI and creates one object per library
    /// from its settings. The libraries start their own worker threads, so the service runs by
    /// itself once built.
    /// </summary>
    public class NxService
    {
        public ConfigNxLib.ConfigNxLib oConfig;
        public LoggerNxLib.LoggerNxLib oLogger;
        public GenerateRefLib.GenerateRefLib oGenerateRef;
        public CurrencyAPIRate.CurrencyAPIRate oCurrencyRate;
        /// <summary>
        /// Stays null unless the session section exists and is enabled.
        /// </summary>
        public AuthenticationAPI.AuthenticationAPI oAuthentication;
        public ExecutiveLib.ExecutiveLib oExecutive;
        public MessageNxLib.MessageNxLib oMessage;
        public SupportTicketNxLib.SupportTicketNxLib oSupportTicket;
        public UserKYCAPI.UserKYCAPI oUserKYC;
        public VerificationAPI.VerificationAPI oVerification;
        public WalletAPI.WalletAPI oWallet;
        public CommissionLib.CommissionLib oCommissionAFL;
        /// <summary>
        /// Stays null when no MT DLL path is configured, and then no IB commission is credited.
        /// </summary>
        public CommissionLib.CommissionLib oCommissionIB;

        public NxService(string IniPath)
        {
            oConfig = new ConfigNxLib.ConfigNxLib(IniPath);
            LoggerNxINI oLog = oConfig.oLogger;
            DBConfigNxINI oDB = oConfig.oDBConfig;

            // Created before the other libraries so every later step, including READ_USERS and
            // CREDIT_IB_COMMISSION, can log through it.
            oLogger = new LoggerNxLib.LoggerNxLib(oLog, oDB, "NxService.log");
            oLogger.logMsg("NxService: starting from " + IniPath, LogItemSeverity.logSeverityInfo);
            oGenerateRef = new GenerateRefLib.GenerateRefLib(oLog, oDB, "GenerateRef.log");
            oCurrencyRate = new CurrencyAPIRate.CurrencyAPIRate(oDB, oLog, "CurrencyRate.log");
            SessionINI oSession = oConfig.oSessionINI;
            // A missing session section is treated like a disabled one, and no authentication
            // object is created.
            if (oSession != null && oSession.Activate == ENABLE_DISABLE.ENABLE)
                oAuthentication = new AuthenticationAPI.AuthenticationAPI(oLog, oDB, "Authentication.log", oSession.Session_Token_Len, oSession.Session_Idle_Min);
            oExecutive = new ExecutiveLib.ExecutiveLib(oLog, oDB, "Executive.log");
            oMessage = new MessageNxLib.MessageNxLib(oLog, oDB, "Message.log");
            oSupportTicket = new SupportTicketNxLib.SupportTicketNxLib(oLog, oDB, "SupportTicket.log");
            oUserKYC = new UserKYCAPI.UserKYCAPI(oLog, oDB, "UserKYC.log");
            oVerification = new VerificationAPI.VerificationAPI(oLog, oDB, "Verification.log");
            // the upload runs on this thread (Flag 1, as the 3-argument wallet), so the users are
            // handed over once it is done and not while it uses the wallet's connection
            oWallet = new WalletAPI.WalletAPI(oLog, oDB, "Wallet.log", 1);
            // Both tables are filled in the same pass over tbl_Users, keyed by the same int
            // ProfileID.
            Hashtable htWalletUsers = new Hashtable(), htProfiles = new Hashtable();
            READ_USERS(oDB, htWalletUsers, htProfiles);
            // If READ_USERS failed partway, the wallet still gets whatever rows were read before
            // the error, possibly none.
            oWallet.INITIAL_WALLET_PR(htWalletUsers);
            oCommissionAFL = new CommissionLib.CommissionLib(oLog, oDB, "CommissionAFL.log");
            if (oConfig.oMT_DLL_Path != null && !string.IsNullOrEmpty(oConfig.oMT_DLL_Path.Path))
            {
                oCommissionIB = new CommissionLib.CommissionLib(oLog, oDB, oConfig.oMT_DLL_Path, "CommissionIB.log");
                // Attached before the profiles are set and IB commission is initialized.
                oCommissionIB.Evt_WLT_Trans += CREDIT_IB_COMMISSION;
                oCommissionIB.INITIAL_USER_PROFILE_HASH(htProfiles);
                oCommissionIB.INITIALIZE_IB_COMM();
            }
            oLogger.logMsg("NxService: every library is set up", LogItemSeverity.logSeverityInfo);
        }

        /// <summary>
        /// Reads the users of tbl_Users once, keyed by ProfileID as their readers look them up: for
        /// the wallet as CMT_USER_INFO (e-mail in oContact), for the IB commission as TRX_PROFILE.
        /// The wallet's KYC status is COMPLETED when the user has KYC documents in tbl_Kyc_Doc and
        /// all of them are approved, else INPROCESS.
        /// </summary>
        private void READ_USERS(DBConfigNxINI oDB, Hashtable htWalletUsers, Hashtable htProfiles)
        {
            try
            {
                // Uses SQL login with the INI's user and password rather than Windows
                // authentication, and gives up connecting after 30 seconds.
                string sConn = new SqlConnectionStringBuilder { DataSource = oDB.DataSource, UserID = oDB.UserID, Password = oDB.Password, InitialCatalog = oDB.InitialCataLog, IntegratedSecurity = false, ConnectTimeout = 30 }.ConnectionString;
                using (SqlConnection oConn = new SqlConnection(sConn))
                using (SqlCommand oCmd = new SqlCommand("SELECT ProfileID, First, Last, Email, Phone, CASE WHEN EXISTS (SELECT 1 FROM tbl_Kyc_Doc oDoc WHERE oDoc.ProfileID = oUser.ProfileID) AND NOT EXISTS (SELECT 1 FROM tbl_Kyc_Doc oDoc WHERE oDoc.ProfileID = oUser.ProfileID AND (oDoc.[Status] IS NULL OR oDoc.[Status] <> @Approve)) THEN 1 ELSE 0 END FROM tbl_Users oUser WHERE ProfileID IS NOT NULL", oConn))
                {
                    // Status is compared as the int value of KYC_STATUS.Approve. For example,
                    // documents Approve and Approve give 1, a null or other status on any document
                    // gives 0, and no documents at all gives 0.
                    oCmd.Parameters.AddWithValue("@Approve", (int)KYC_STATUS.Approve);
                    oConn.Open();
                    using (SqlDataReader oRead = oCmd.ExecuteReader())
                        while (oRead.Read())
                        {
                            // The WHERE clause excludes null ProfileIDs, so this conversion never
                            // sees DBNull.
                            int Profile = Convert.ToInt32(oRead.GetValue(0));
                            // Convert.ToString turns a DBNull column into an empty string, so
                            // missing names, e-mails or phones become "".
                            string First = Convert.ToString(oRead.GetValue(1)), Email = Convert.ToString(oRead.GetValue(3)), Phone = Convert.ToString(oRead.GetValue(4));
                            // Assigning by key means a repeated ProfileID replaces the earlier
                            // entry instead of throwing.
                            htWalletUsers[Profile] = new STRUCT_MASTER.CMT_USER_INFO { LoginID = Profile, First = First, Last = Convert.ToString(oRead.GetValue(2)), oContact = new STRUCT_MASTER.CMT_USER_CONTACT { LoginID = Profile, Email = Email, Phone = Phone },
                                Status_KYC = Convert.ToInt32(oRead.GetValue(5)) == 1 ? STRUCT_MASTER.CMT_STATUS.COMPLETED : STRUCT_MASTER.CMT_STATUS.INPROCESS };
                            htProfiles[Profile] = new StructCRMLib.TRX_PROFILE { First = First, Email = Email, Phone = Phone };
                        }
                }
                oLogger.logMsg("READ_USERS: " + htWalletUsers.Count + " users", LogItemSeverity.logSeverityInfo);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so startup continues with the tables as
                // far as they were filled.
                oLogger.logMsg("READ_USERS: " + ex.Message, LogItemSeverity.logSeverityError);
            }
        }

        /// <summary>
        /// Hands an IB commission on to the wallet: the amount is credited to the BALANCE account
        /// of the referrer.
        /// </summary>
        private void CREDIT_IB_COMMISSION(object o, CommissionLib.IB_WLTDEPT_Args e)
        {
            // The referrer's profile is the wallet's LoginID, the same key READ_USERS used.
            int Profile = Convert.ToInt32(e.oTrans.ReferBy);
            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oAccount = oWallet.GET_USER_ACCOUNT_BY_TAG(Profile, "BALANCE");
            // An empty account number means the referrer has no BALANCE account. The commission is
            // logged and not credited.
            if (string.IsNullOrEmpty(oAccount.Account))
            {
                oLogger.logMsg("CREDIT_IB_COMMISSION: no BALANCE account of " + Profile + " for " + e.oTrans.Remarks + " " + e.oTrans.Amt, LogItemSeverity.logSeverityError);
                return;
            }
            Ret_STRING oRet = oWallet.MAKE_WALLET_CREDIT(Profile, oAccount.Account, e.oTrans.Amt);
            // The result of MAKE_WALLET_CREDIT is logged as the reference, and it is logged
            // whatever its value.
            oLogger.logMsg("CREDIT_IB_COMMISSION: " + e.oTrans.Remarks + " " + e.oTrans.Amt + " to " + oAccount.Account + " ref " + oRet.Result, LogItemSeverity.logSeverityInfo);
        }

        public static void Main(string[] args)
        {
            // Exit code 2 is used for both a wrong argument count and a missing INI file.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: NxService.exe <ini>");
                Environment.Exit(2);
            }
            if (!File.Exists(args[0]))
            {
                Console.Error.WriteLine("NxService: no INI file at " + args[0]);
                Environment.Exit(2);
            }
            // The instance is not stored, because its fields are referenced only through the
            // objects it built.
            new NxService(args[0]);
            Console.WriteLine("NxService running; stop it with Ctrl+C");
            // Blocks the main thread forever, so the process ends only when it is stopped from
            // outside, such as with Ctrl+C.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
