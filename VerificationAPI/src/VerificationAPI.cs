/*
 * Manages one-time codes for user profiles in a SQL Server database and emails some of them. The
 * constructors build a connection string, open one SqlConnection that every method then shares,
 * and set up a logger, a mailer and a reference generator configured for 6-long numeric codes.
 * Send methods insert or refresh a row in tbl_OTPs keyed by profile, OTP type and source, setting
 * a fresh code with a pending status. Verify and validate methods count rows matching the
 * submitted code, then mark them verified or delete them. A separate 2FA pair uses tbl_2FA_OTPs
 * with status 1 for unused and 2 for used. Most public methods first reopen the shared connection
 * if it is not open, catch every exception, log it and report failure through MSG_USER instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Security.Cryptography;

using LoggerNxLib;
using MailerNxLib;
using GenerateRefLib;
using StructNxLib;
using System.Collections;

namespace VerificationAPI
{
    /// <summary>
    /// One instance owns one shared connection, so all of its methods run their commands over that
    /// same SqlConnection. Each method opens and closes its data reader before running the next
    /// command on it.
    /// </summary>
    public class VerificationAPI
    {
        /// <summary>
        /// Built once by a constructor from the DB config. It stays empty when DataSource is null,
        /// and InitializeDB and GetLogConnString both read it.
        /// </summary>
        private string connString = "";
        /// <summary>
        /// Stays null until a constructor reaches InitializeDB, which replaces it with a new
        /// SqlConnection on every call. Public methods test its State, so a null field makes them
        /// throw NullReferenceException inside their own try blocks and return their failure
        /// message.
        /// </summary>
        private SqlConnection oConnection = null;
        /// <summary>
        /// Created before the constructor's try block, so the catch there can still log when later
        /// setup fails.
        /// </summary>
        private LoggerNxLib.LoggerNxLib oLogMsg = null;
        private MailerNxLib.MailerNxLib oMailerObj = null;
        private GenerateRefLib.GenerateRefLib oGenerateRefObj = null;
        private Queue quOTPs = new Queue();
        /// <summary>
        /// Set from the PassKey argument by the four-argument constructor, only after the database,
        /// mailer and generator setup have succeeded. The three-argument constructor leaves it
        /// empty.
        /// </summary>
        private string _PassKey = "";
        /// <summary>
        /// Setup runs only when DataSource is set. If it is null, only the logger exists and later
        /// calls fail inside their own catch blocks. Any exception during setup is logged with the
        /// masked connection string rather than the exception text, and the object is still
        /// constructed.
        /// </summary>
        public VerificationAPI(StructNxLib.LoggerNxINI oLoggerINI, StructNxLib.DBConfigNxINI oDBConfig, string LogName, string PassKey)
        {
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
            try
            {
                if (oDBConfig.DataSource != null)
                {
                    // The builder quotes and escapes each value, so a password containing a
                    // semicolon or quote cannot break the connection string.
                    SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
                    sqlBuilder.DataSource = oDBConfig.DataSource;
                    sqlBuilder.UserID = oDBConfig.UserID;
                    sqlBuilder.Password = oDBConfig.Password;
                    sqlBuilder.InitialCatalog = oDBConfig.InitialCataLog;
                    // Uses the SQL login from the config (UserID/Password) rather than Windows
                    // authentication.
                    sqlBuilder.IntegratedSecurity = false;
                    sqlBuilder.ConnectTimeout = 30;
                    sqlBuilder.MultipleActiveResultSets = true;
                    sqlBuilder.AsynchronousProcessing = true;
                    connString = sqlBuilder.ConnectionString;
                    // GetLogConnString reads connString, which was assigned just above, so it must
                    // run after that assignment to log anything meaningful.
                    oLogMsg.logMsg("Initialize(): " + GetLogConnString(), LogItemSeverity.INFO);
                    // InitializeDB catches and logs its own failures, so construction carries on
                    // even if the server is unreachable. The per-method State checks then retry
                    // the open on each call.
                    InitializeDB();
                    oMailerObj = new MailerNxLib.MailerNxLib(oLoggerINI, oDBConfig, "MailerVerify.log");
                    oGenerateRefObj = new GenerateRefLib.GenerateRefLib(oLoggerINI, oDBConfig, "GenrefVerify.log");

                    // Configures the shared generator once: enabled, numeric, length 6. Every
                    // later GET_REF_NUMERIC_SHORT call made through GENERATE_OTP and
                    // GENERATE_OTP_v2 uses this configuration.
                    GENERATE_REF_CFG oGenRef = new GENERATE_REF_CFG();
                    oGenRef.Len = 6;
                    oGenRef.oStatus = ENABLE_DISABLE.ON;
                    oGenRef.oType = REF_TYPE.NUMERIC;
                    oGenerateRefObj.INITIAL_REFER(oGenRef);

                    //PassKey
                    _PassKey = PassKey;
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("VerificationAPI(): " + GetLogConnString(), LogItemSeverity.ERROR);
            }
        }
        /// <summary>
        /// Performs the same setup as the four-argument constructor but never assigns _PassKey,
        /// which therefore keeps its empty initial value.
        /// </summary>
        public VerificationAPI(StructNxLib.LoggerNxINI oLoggerINI, StructNxLib.DBConfigNxINI oDBConfig, string LogName)
        {
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
            try
            {
                if (oDBConfig.DataSource != null)
                {
                    SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
                    sqlBuilder.DataSource = oDBConfig.DataSource;
                    sqlBuilder.UserID = oDBConfig.UserID;
                    sqlBuilder.Password = oDBConfig.Password;
                    sqlBuilder.InitialCatalog = oDBConfig.InitialCataLog;
                    sqlBuilder.IntegratedSecurity = false;
                    sqlBuilder.ConnectTimeout = 30;
                    sqlBuilder.MultipleActiveResultSets = true;
                    sqlBuilder.AsynchronousProcessing = true;
                    connString = sqlBuilder.ConnectionString;
                    oLogMsg.logMsg("Initialize(): " + GetLogConnString(), LogItemSeverity.INFO);
                    InitializeDB();
                    oMailerObj = new MailerNxLib.MailerNxLib(oLoggerINI, oDBConfig, "MailerVerify.log");
                    oGenerateRefObj = new GenerateRefLib.GenerateRefLib(oLoggerINI, oDBConfig, "GenrefVerify.log");

                    GENERATE_REF_CFG oGenRef = new GENERATE_REF_CFG();
                    oGenRef.Len = 6;
                    oGenRef.oStatus = ENABLE_DISABLE.ON;
                    oGenRef.oType = REF_TYPE.NUMERIC;
                    oGenerateRefObj.INITIAL_REFER(oGenRef);
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("VerificationAPI(): " + GetLogConnString(), LogItemSeverity.ERROR);
            }
        }
        /// <summary>
        /// Re-parses connString and replaces a non-empty password with asterisks, so logs never
        /// carry it. For "Data Source=srv;User ID=u;Password=p1", the result carries Password=*****
        /// in place of p1. An empty connString yields an empty string.
        /// </summary>
        private string GetLogConnString()
        {
            SqlConnectionStringBuilder logBuilder = new SqlConnectionStringBuilder(connString);
            if (!String.IsNullOrEmpty(logBuilder.Password)) logBuilder.Password = "*****";
            return logBuilder.ConnectionString;
        }
        /// <summary>
        /// Creates a new SqlConnection object on every call and stores it in oConnection before
        /// opening it. If Open throws, the error is only logged and the field holds a closed
        /// connection, so the next State check triggers another attempt.
        /// </summary>
        private void InitializeDB()
        {
            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ", LogItemSeverity.DEBUG);
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("InitializeDB: " + e.Message.ToString(), LogItemSeverity.ERROR);
            }
        }
        /// <summary>
        /// Wraps GENERATE_OTP_v2 and logs any error, then rethrows with "throw;" so the original
        /// stack trace is kept. SEND_OTP_BY_EMAIL's catch then reports "Failed to send the OTP"
        /// before anything is written to the database.
        /// </summary>
        private string GET_OTP()
        {
            string Code_Reg = "";
            try
            {
                Code_Reg = GENERATE_OTP_v2();
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("GET_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                throw;
            }
            return Code_Reg;
        }
        //UPDATE_USER_VERIFY
        public Ret_BOOL UPDATE_USER_VERIFY(string Key, Int32 Profile)
        {
            // Marks a profile's login status and mails the user's stored name, email and password,
            // but only after GET_PROFILE_OTP_VERIFY_STATUS reports the email OTP as VERIFIED. The
            // Key argument is not read in the method body.
            Ret_BOOL oRet_BOOL = new Ret_BOOL();
            try
            {
                // Reconnects if the shared connection was closed or failed earlier. A null
                // oConnection (the constructor skipped setup) throws here and lands in the catch.
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                String Username = "";
                String ProfileEmail = "";
                String Password = "";

                // The NOLOCK hint reads without taking shared locks, so it can see uncommitted
                // rows.
                String strSQL = "Select [Name],[Email],[Password] from tbl_Users with (nolock) where [ProfileID] = @ProfileID";
                using (SqlCommand cmd = new SqlCommand(strSQL, oConnection))
                {
                    cmd.Parameters.Add("@ProfileID", Profile);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        // Only the first matching row is used. With no user row, Username,
                        // ProfileEmail and Password all stay empty strings.
                        if (dr.Read())
                        {
                            // The null check covers column 0 only. If Name is NULL, all three
                            // values stay empty, including the email later used as the recipient.
                            // If Name is set, NULL email or password become "" through
                            // Convert.ToString.
                            if (!dr.IsDBNull(0))
                            {
                                Username = Convert.ToString(dr.GetValue(0));
                                ProfileEmail = Convert.ToString(dr.GetValue(1));
                                Password = Convert.ToString(dr.GetValue(2));
                            }
                        }
                    }
                }

                // The fixed value 2 is written to Status_Login when the email OTP is verified.
                Int32 status = 2;
                oRet_BOOL.Result = false;

                // Only the email result is consulted; phone verification state does not affect the
                // outcome. Because GET_PROFILE_OTP_VERIFY_STATUS returns PENDING on its own
                // errors, a database failure there shows up as "OTP Verification pending".
                TDK_VERIFY_OTP_STATUS oOtpVerify = GET_PROFILE_OTP_VERIFY_STATUS(Profile);
                if (oOtpVerify.oEmail_Verify == TDK_OTP_STATUS.VERIFIED)
                {
                    //action
                    String strSQLu = "Update tbl_Users set Status_Login = @Status_Login where ProfileID = @ProfileID ";

                    using (SqlCommand cmd = new SqlCommand(strSQLu, oConnection))
                    {
                        cmd.Parameters.Add("@Status_Login", status);
                        cmd.Parameters.Add("@ProfileID", Profile);
                        // The affected-row count is not checked, so Result becomes true even when
                        // no tbl_Users row matched the profile.
                        cmd.ExecuteNonQuery();

                        oRet_BOOL.Result = true;
                        oRet_BOOL.MSG_USER = "User login status been updated successfully ";
                        // Placeholder keys in the template table are paired with the values read
                        // above. The only To recipient is the profile email, and the Cc and Bcc
                        // lists are empty.
                        MAILER_PARAM oMailerParam = new MAILER_PARAM();
                        Hashtable htTemplateData = new Hashtable();
                        htTemplateData.Add("[#User_Name]", Username);
                        htTemplateData.Add("[#Email]", ProfileEmail);
                        htTemplateData.Add("[#Pass]", Password);

                        oMailerParam.lstTo = new List<String>();
                        oMailerParam.lstCc = new List<String>();
                        oMailerParam.lstBcc = new List<String>();

                        oMailerParam.lstTo.Add(ProfileEmail);

                        oMailerParam.htTemplate = new Hashtable();
                        oMailerParam.htTemplate = htTemplateData;
                        oMailerParam.MailType = "LOGIN_CREDENTIALS";
                        oMailerParam.Dealer = 1001;

                        // Runs after the database update. If MAKE_EMAIL throws, the catch
                        // overwrites MSG_USER with the failure text while Result stays true and
                        // the login status stays changed.
                        oMailerObj.MAKE_EMAIL(oMailerParam);
                    }
                }
                else
                {
                    // Covers every email OTP status other than VERIFIED, including the PENDING
                    // default when no email row exists.
                    oRet_BOOL.MSG_USER = "OTP Verification pending from phone/email";
                }
            }
            catch (Exception e)
            {
                // Result keeps whatever was set before the exception: false if the failure came
                // before the update, true if it came from the mailer.
                oRet_BOOL.MSG_USER = "Failed to verify profile";
                oLogMsg.logMsg("UPDATE_USER_VERIFY: " + oRet_BOOL.MSG_USER + ": " + e.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRet_BOOL;
        }
        //UPDATE_USER_VERIFY
        public Ret_BOOL UPDATE_USER_VERIFY_v2(string Key, Int32 Profile)
        {
            // Same flow as UPDATE_USER_VERIFY; the only difference is that the user name comes
            // from the [First] column instead of [Name]. Key is not read here either.
            Ret_BOOL oRet_BOOL = new Ret_BOOL();
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                String Username = "";
                String ProfileEmail = "";
                String Password = "";

                // Reading [First] instead of [Name] means a NULL first name leaves email and
                // password empty too, through the column-0 null check below.
                String strSQL = "Select [First], [Email],[Password] from tbl_Users with (nolock) where [ProfileID] = @ProfileID";
                using (SqlCommand cmd = new SqlCommand(strSQL, oConnection))
                {
                    cmd.Parameters.Add("@ProfileID", Profile);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                Username = Convert.ToString(dr.GetValue(0));
                                ProfileEmail = Convert.ToString(dr.GetValue(1));
                                Password = Convert.ToString(dr.GetValue(2));
                            }
                        }
                    }
                }

                Int32 status = 2;
                oRet_BOOL.Result = false;

                TDK_VERIFY_OTP_STATUS oOtpVerify = GET_PROFILE_OTP_VERIFY_STATUS(Profile);
                if (oOtpVerify.oEmail_Verify == TDK_OTP_STATUS.VERIFIED)
                {
                    //action
                    String strSQLu = "Update tbl_Users set Status_Login = @Status_Login where ProfileID = @ProfileID ";

                    using (SqlCommand cmd = new SqlCommand(strSQLu, oConnection))
                    {
                        cmd.Parameters.Add("@Status_Login", status);
                        cmd.Parameters.Add("@ProfileID", Profile);
                        cmd.ExecuteNonQuery();

                        oRet_BOOL.Result = true;
                        oRet_BOOL.MSG_USER = "User login status been updated successfully ";
                        MAILER_PARAM oMailerParam = new MAILER_PARAM();
                        Hashtable htTemplateData = new Hashtable();
                        htTemplateData.Add("[#User_Name]", Username);
                        htTemplateData.Add("[#Email]", ProfileEmail);
                        htTemplateData.Add("[#Pass]", Password);

                        oMailerParam.lstTo = new List<String>();
                        oMailerParam.lstCc = new List<String>();
                        oMailerParam.lstBcc = new List<String>();

                        oMailerParam.lstTo.Add(ProfileEmail);

                        oMailerParam.htTemplate = new Hashtable();
                        oMailerParam.htTemplate = htTemplateData;
                        oMailerParam.MailType = "LOGIN_CREDENTIALS";
                        oMailerParam.Dealer = 1001;

                        oMailerObj.MAKE_EMAIL(oMailerParam);
                    }
                }
                else
                {
                    oRet_BOOL.MSG_USER = "OTP Verification pending from phone/email";
                }
            }
            catch (Exception e)
            {
                oRet_BOOL.MSG_USER = "Failed to verify profile";
                // Logs under the same UPDATE_USER_VERIFY prefix as the first version, so log lines
                // from the two look alike.
                oLogMsg.logMsg("UPDATE_USER_VERIFY: " + oRet_BOOL.MSG_USER + ": " + e.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oRet_BOOL;
        }
        //GET_PROFILE_OTP_VERIFY_STATUS
        public TDK_VERIFY_OTP_STATUS GET_PROFILE_OTP_VERIFY_STATUS(Int32 Profile)
        {
            // Both statuses start as PENDING and are overwritten from tbl_OTPs rows of any source
            // for the profile. The time strings are set only when a matching row exists.
            TDK_VERIFY_OTP_STATUS oOTPVerify = new TDK_VERIFY_OTP_STATUS();
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                oOTPVerify.oEmail_Verify = TDK_OTP_STATUS.PENDING;
                oOTPVerify.oPhone_Verify = TDK_OTP_STATUS.PENDING;

                // No ORDER BY, so when a profile has several rows of the same type (for example
                // SIGNUP and LOGIN email rows), the last row returned by the server decides that
                // type's status and time.
                String strSQL_Count = "select [OTP_Type], [Status], [CreatedOn] from tbl_OTPs with (nolock) where ProfileId = @Profile ";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@Profile", Profile);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                // The integer column is cast straight to the enum. Types other
                                // than SMS and EMAIL match neither branch and are ignored.
                                TDK_OTP_TYPE oType = (TDK_OTP_TYPE)Convert.ToInt32(dr.GetValue(0));
                                if (oType == TDK_OTP_TYPE.SMS)
                                {
                                    oOTPVerify.oPhone_Verify = (TDK_OTP_STATUS)Convert.ToInt32(dr.GetValue(1));
                                    // A NULL CreatedOn makes Convert.ToDateTime throw
                                    // InvalidCastException. The catch then returns whatever
                                    // statuses were already filled in, including the status just
                                    // set on the line above.
                                    DateTime dtTime = Convert.ToDateTime(dr.GetValue(2));
                                    // CreatedOn is stored as UTC by the send methods, so this is a
                                    // UTC time without a zone marker. The ":" in the pattern
                                    // becomes the current culture's time separator.
                                    oOTPVerify.Phone_LOTP_Time = dtTime.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                                if (oType == TDK_OTP_TYPE.EMAIL)
                                {
                                    oOTPVerify.oEmail_Verify = (TDK_OTP_STATUS)Convert.ToInt32(dr.GetValue(1));
                                    DateTime dtTime = Convert.ToDateTime(dr.GetValue(2));
                                    oOTPVerify.Email_LOTP_Time = dtTime.ToString("yyyy-MM-dd HH:mm:ss");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the object is still returned, so callers cannot tell a database error
                // from a profile that simply has no verified rows.
                oLogMsg.logMsg("GET_PROFILE_OTP_VERIFY_STATUS " + e.Message.ToString(), LogItemSeverity.ERROR);
            }
            return oOTPVerify;
        }
        //SEND_OTP_BY_EMAIL
        public Ret_STRING SEND_OTP_BY_EMAIL(TDK_GENERATE_OTP oGenerateOTP)
        {
            // An empty Result means no code was stored or mailed. A non-empty Result is the code
            // itself, returned to the caller as well as emailed.
            Ret_STRING oRet = new Ret_STRING();
            oRet.Result = "";
            try
            {
                //generate
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();

                String strSub = "Signup ";
                if (oGenerateOTP.Source == TDK_OTP_SOURCE.REFER_CODE_VERIFY)
                    strSub = "Refer code ";
                if (oGenerateOTP.Source == TDK_OTP_SOURCE.LOGIN)
                    strSub = "Login ";
                if (oGenerateOTP.Source == TDK_OTP_SOURCE.CHANGE_PASSWORD)
                    strSub = "Change Password ";
                if (oGenerateOTP.Source == TDK_OTP_SOURCE.RESET_PASSWORD)
                    strSub = "Reset Password ";

                // The OTP type comes from the request and is not forced to email. The lookup,
                // insert and update all use whatever type the caller passes.
                Int32 oType = (Int32)oGenerateOTP.Type;

                String RANDOM_OTP = GET_OTP();

                Int32 oStatus = (Int32)TDK_OTP_STATUS.PENDING;

                // Same value as DateTime.UtcNow. It is written as CreatedOn on both the insert and
                // the update paths.
                DateTime dtTime = DateTime.Now.ToUniversalTime();

                Int32 Count = 0;
                TDK_OTP_STATUS oOTPStatus = TDK_OTP_STATUS.PENDING;
                //VERIFY
                String strSQL_Count = "Select [Status] from tbl_OTPs with (nolock) where [ProfileId] = @ProfileId and [OTP_Type] = @OTP_Type and [OTP_Source] = @OTP_Source ";
                // Looks for an existing row with the same profile, type and source. Only the first
                // row counts. A row whose Status is NULL leaves Count at 0, so a further row is
                // inserted alongside it.
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", oType);
                    cmd.Parameters.Add("@OTP_Source", (Int32)oGenerateOTP.Source);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                oOTPStatus = (TDK_OTP_STATUS)Convert.ToInt32(dr.GetValue(0));
                                Count = 1;
                            }
                        }
                    }
                }
                // No row yet: a new row is created with the fresh code and a PENDING status.
                if (Count == 0)
                {
                    //create entry
                    String strSQL_i = "Insert into tbl_OTPs " +
                                        "([ProfileId], [OTP_Type], [OTP_Source],[Code], [Status], [CreatedOn] ) " +
                                        "values (@ProfileId, @OTP_Type, @OTP_Source, @Code, @Status,@CreatedOn )";

                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@OTP_Source", (Int32)oGenerateOTP.Source);
                        cmd.Parameters.Add("@Code", RANDOM_OTP);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.Parameters.Add("@CreatedOn", dtTime);

                        cmd.ExecuteNonQuery();
                        oRet.Result = RANDOM_OTP;
                        oRet.MSG_USER = "OTP been send to your email id";
                    }
                }
                else
                {
                    int status = (int)oOTPStatus;
                    int otp_type = oType;
                    // Logs the stored status, profile and type before deciding whether to resend.
                    oLogMsg.logMsg("SEND_EMAIL: " + status.ToString() + "," + oGenerateOTP.ProfileId.ToString() + "," + oType.ToString(), LogItemSeverity.INFO);
                    // A new code is issued unless the row is already VERIFIED and the source is
                    // SIGNUP. Example: VERIFIED with source LOGIN gets a new code and is reset to
                    // PENDING; VERIFIED with source SIGNUP keeps its state and gets "already been
                    // verified" with an empty Result.
                    if (oOTPStatus != TDK_OTP_STATUS.VERIFIED || oGenerateOTP.Source != TDK_OTP_SOURCE.SIGNUP)
                    {
                        //update entry
                        String strSQL_i = "Update tbl_OTPs set [Code] = @Code, [CreatedOn] = @CreatedOn, [Status] = @Status " +
                                                " where [ProfileId] = @ProfileId and [OTP_Type] = @OTP_Type and [OTP_Source] = @OTP_Source  ";

                        // Replaces the code, resets Status to PENDING and refreshes CreatedOn on
                        // every row matching profile, type and source.
                        using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                        {
                            cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                            cmd.Parameters.Add("@OTP_Type", oType);
                            cmd.Parameters.Add("@CreatedOn", dtTime);
                            cmd.Parameters.Add("@Status", oStatus);
                            cmd.Parameters.Add("@OTP_Source", (Int32)oGenerateOTP.Source);
                            cmd.Parameters.Add("@Code", RANDOM_OTP);
                            cmd.ExecuteNonQuery();
                            oRet.Result = RANDOM_OTP;
                            oRet.MSG_USER = "OTP has been send to your email";
                        }
                    }
                    else
                    {
                        oRet.MSG_USER = "Your email already been verified";
                    }
                }
                // Mail goes out only when one of the two branches above stored a code.
                if (oRet.Result != "")
                {
                    MAILER_PARAM oMailerParam = new MAILER_PARAM();
                    Hashtable htTemplateData = new Hashtable();
                    String Username = "Sir/Madam";
                    htTemplateData.Add("[#User_Name]", Username);
                    htTemplateData.Add("[#OTP]", RANDOM_OTP);

                    oMailerParam.lstTo = new List<String>();
                    oMailerParam.lstCc = new List<String>();
                    oMailerParam.lstBcc = new List<String>();

                    // The recipient is read from tbl_Users. When no user row exists or Email is
                    // NULL, Convert.ToString yields "" and that empty address is added to the To
                    // list.
                    using (SqlCommand cmd = new SqlCommand("Select [Email] from tbl_Users with (nolock) where [ProfileID] = @ProfileID", oConnection))
                    {
                        cmd.Parameters.Add("@ProfileID", oGenerateOTP.ProfileId);
                        oMailerParam.lstTo.Add(Convert.ToString(cmd.ExecuteScalar()));
                    }

                    oMailerParam.htTemplate = new Hashtable();
                    oMailerParam.htTemplate = htTemplateData;
                    oMailerParam.MailType = "OTP_EMAIL";
                    oMailerParam.Dealer = 1001;

                    // The row is already written at this point. If MAKE_EMAIL throws, the catch
                    // sets a failure message but Result still holds the stored code.
                    oMailerObj.MAKE_EMAIL(oMailerParam);
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("SEND_OTP_BY_EMAIL " + e.Message.ToString(), LogItemSeverity.ERROR);
                oRet.MSG_USER = "Failed to send the OTP";
            }
            return oRet;
        }
        /// <summary>
        /// Generate OTP
        /// </summary>
        /// <returns></returns>
        private string GENERATE_OTP()
        {
            // Parameterless private overload. Calls without arguments resolve here, not to the
            // public GENERATE_OTP(TDK_GENERATE_OTP), and use the generator configured in the
            // constructor.
            return this.oGenerateRefObj.GET_REF_NUMERIC_SHORT();
        }

        private string GENERATE_OTP_v2()
        {
            // Makes the same generator call as GENERATE_OTP(); GET_OTP reaches the generator
            // through this method.
            return this.oGenerateRefObj.GET_REF_NUMERIC_SHORT();
        }
        //SEND_OTP_BY_PHONE
        public Ret_STRING SEND_OTP_BY_PHONE(TDK_GENERATE_OTP oGenerateOTP)
        {
            // Follows the same insert-or-refresh rules as SEND_OTP_BY_EMAIL, but there is no
            // connection-state check, so it needs the connection already open; a closed one makes
            // ExecuteReader throw, which is caught below. No message is sent here; the code is
            // returned in Result for the caller to deliver.
            Ret_STRING oRet = new Ret_STRING();
            oRet.Result = "";
            try
            {
                Int32 oType = (Int32)oGenerateOTP.Type;

                // Called directly without the GET_OTP wrapper, so generator errors reach this
                // method's catch and are logged under the SEND_OTP_BY_PHONE prefix.
                String RANDOM_OTP = GENERATE_OTP();

                Int32 oStatus = (Int32)TDK_OTP_STATUS.PENDING;

                DateTime dtTime = DateTime.Now.ToUniversalTime();

                Int32 Count = 0;
                TDK_OTP_STATUS oOTPStatus = TDK_OTP_STATUS.PENDING;

                Int32 oSource = (Int32)oGenerateOTP.Source;
                //VERIFY
                String strSQL = "Select [Status] from tbl_OTPs with (nolock) where [ProfileId] = @ProfileId and [OTP_Type] = @OTP_Type and [OTP_Source] = @OTP_Source ";
                using (SqlCommand cmd = new SqlCommand(strSQL, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", oType);
                    cmd.Parameters.Add("@OTP_Source", oSource);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // As in the email path, a NULL Status leaves Count at 0, which leads
                            // to inserting another row.
                            if (!dr.IsDBNull(0))
                            {
                                oOTPStatus = (TDK_OTP_STATUS)Convert.ToInt32(dr.GetValue(0));
                                Count = 1;
                            }
                        }
                    }
                }
                if (Count == 0)
                {
                    //create entry
                    String strSQL_i = "Insert into tbl_OTPs " +
                                        "([ProfileId], [OTP_Type], [OTP_Source], [Code], [Status], [CreatedOn] ) " +
                                        "values (@ProfileId, @OTP_Type, @OTP_Source, @Code, @Status,@CreatedOn )";
                    
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@OTP_Source", oSource);
                        cmd.Parameters.Add("@Code", RANDOM_OTP);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.Parameters.Add("@CreatedOn", dtTime);

                        cmd.ExecuteNonQuery();
                        oRet.Result = RANDOM_OTP;
                        oRet.MSG_USER = "OTP been send to your mobile number";
                    }
                }
                else
                {
                    // Same resend rule as the email path: only a VERIFIED SIGNUP row blocks a new
                    // code.
                    if (oOTPStatus != TDK_OTP_STATUS.VERIFIED || oGenerateOTP.Source != TDK_OTP_SOURCE.SIGNUP)
                    {
                        //update entry
                        String strSQL_i = "Update tbl_OTPs set [Code] = @Code, [CreatedOn] = @CreatedOn, [Status] = @Status " +
                                                " where [ProfileId] = @ProfileId and [OTP_Type] = @OTP_Type and [OTP_Source] = @OTP_Source";

                        // Resets Status to PENDING and refreshes Code and CreatedOn for every row
                        // matching profile, type and source.
                        using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                        {
                            cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                            cmd.Parameters.Add("@OTP_Type", oType);
                            cmd.Parameters.Add("@OTP_Source", oSource);
                            cmd.Parameters.Add("@CreatedOn", dtTime);
                            cmd.Parameters.Add("@Status", oStatus);
                            cmd.Parameters.Add("@Code", RANDOM_OTP);
                            cmd.ExecuteNonQuery();
                            oRet.Result = RANDOM_OTP;
                            oRet.MSG_USER = "OTP has been resend to your mobile number";
                        }
                    }
                    else
                    {
                        // Result stays empty on this path, which tells the caller that no code was
                        // issued.
                        oRet.MSG_USER = "Your phone number already been verified";
                    }
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("SEND_OTP_BY_PHONE " + e.Message.ToString(), LogItemSeverity.ERROR);
                oRet.MSG_USER = "Failed to send the OTP";
            }
            return oRet;
        }

        /// <summary>
        /// Accepts an email code when at least one row matches profile, type, source and code. It
        /// then marks the whole profile/type/source entry as VERIFIED.
        /// </summary>
        public Ret_BOOL VERIFY_EMAIL_OTP(TDK_OTP_ADD oVerifyOTP)
        {
            Ret_BOOL Ret = new Ret_BOOL();
            Ret.Result = false;
            try
            {
                // A null request returns Result false with MSG_USER left unset, and nothing is
                // logged.
                if (oVerifyOTP == null) return Ret;
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();

                //Generate
                Int32 Count = 0;
                // count(*) always returns exactly one row, so the loop below reads it once. Zero
                // means the code or any key field did not match.
                String strSQL_Count = "Select count(*) from tbl_OTPs with (nolock) where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oVerifyOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", (Int32)oVerifyOTP.oOTP_Type);
                    cmd.Parameters.Add("@OTP_Source", (Int32)oVerifyOTP.oSource);
                    cmd.Parameters.Add("@Code", oVerifyOTP.Code);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                if (Count <= 0)
                {
                    Ret.MSG_USER = "Invalid Email OTP, please check again.";
                }
                else
                {
                    //verified
                    Int32 oStatus = (Int32)TDK_OTP_STATUS.VERIFIED;
                    // The WHERE clause leaves out Code, so every row for that profile, type and
                    // source becomes VERIFIED once any one of them matched.
                    String strSQL_i = "Update tbl_OTPs set [Status] = @Status where ProfileId = @ProfileId and OTP_Type = @OTP_Type and OTP_Source = @OTP_Source ";
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oVerifyOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", (Int32)oVerifyOTP.oOTP_Type);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.Parameters.Add("@OTP_Source", (Int32)oVerifyOTP.oSource);
                        cmd.ExecuteNonQuery();
                        Ret.Result = true;
                        Ret.MSG_USER = "Your email been verified";
                    }
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("VERIFY_EMAIL_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                Ret.MSG_USER = "Failed to verify the OTP";
            }
            return Ret;
        }

        /// <summary>
        /// Same logic as VERIFY_EMAIL_OTP, but without the null guard: a null request throws at the
        /// property access and returns the generic failure message.
        /// </summary>
        public Ret_BOOL VERIFY_PHONE_OTP(TDK_OTP_ADD oVerifyOTP)
        {
            Ret_BOOL Ret = new Ret_BOOL();
            Ret.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                Int32 oType = (Int32)oVerifyOTP.oOTP_Type;
                // Logs profile and type before the lookup, so attempts show up in the log even
                // when the code is wrong.
                oLogMsg.logMsg("VERIFY_PHONE_OTP: " + oVerifyOTP.ProfileId.ToString() + "," + oType.ToString(), LogItemSeverity.INFO);
                //Generate
                Int32 Count = 0;
                String strSQL_Count = "Select count(*) from tbl_OTPs with (nolock) where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source ";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oVerifyOTP.ProfileId);
                    // Parameters are matched by name, so adding them in a different order from the
                    // SQL text has no effect.
                    cmd.Parameters.Add("@OTP_Source", (Int32)oVerifyOTP.oSource);
                    cmd.Parameters.Add("@OTP_Type", (Int32)oVerifyOTP.oOTP_Type);
                    cmd.Parameters.Add("@Code", oVerifyOTP.Code);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                if (Count <= 0)
                {
                    Ret.MSG_USER = "Invalid Phone OTP, please check again.";
                }
                else
                {
                    //verified
                    Int32 oStatus = (Int32)TDK_OTP_STATUS.VERIFIED;
                    // As in the email version, Code is not in the WHERE clause, so all rows for
                    // this profile, type and source are marked VERIFIED.
                    String strSQL_i = "Update tbl_OTPs set [Status] = @Status where ProfileId = @ProfileId and OTP_Type = @OTP_Type and OTP_Source = @OTP_Source";
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oVerifyOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Source", (Int32)oVerifyOTP.oSource);
                        cmd.Parameters.Add("@OTP_Type", (Int32)oVerifyOTP.oOTP_Type);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.ExecuteNonQuery();
                        Ret.Result = true;
                        Ret.MSG_USER = "Your SMS been verified";
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here are logged under the VERIFY_EMAIL_OTP prefix, so phone failures have
                // to be looked for under that label.
                oLogMsg.logMsg("VERIFY_EMAIL_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                Ret.MSG_USER = "Failed to verify the OTP";
            }
            return Ret;
        }

        //VALIDATE_OTP
        public Ret_BOOL VALIDATE_OTP(TDK_VALIDATE_OTP oValidateOTP)
        {
            // Generic validation for any type and source. Unlike VERIFY_EMAIL_OTP and
            // VERIFY_PHONE_OTP, the status update is restricted to rows that also match the
            // submitted code.
            Ret_BOOL Ret = new Ret_BOOL();
            Ret.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                Int32 oType = (Int32)oValidateOTP.Type;
                oLogMsg.logMsg("VALIDATE_OTP " + oValidateOTP.ProfileId.ToString() + "," + oType.ToString() + "," + oValidateOTP.Source.ToString(), LogItemSeverity.INFO);
                //Verify
                Int32 Count = 0;
                String strSQL_Count = "Select count(*) from tbl_OTPs with (nolock) where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", oType);
                    cmd.Parameters.Add("@Code", oValidateOTP.Code);
                    // Source is passed as the enum value rather than an explicit Int32.
                    // SqlParameter infers the SQL type from the enum's underlying integer type, so
                    // the comparison matches the integer column.
                    cmd.Parameters.Add("@OTP_Source", oValidateOTP.Source);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                if (Count <= 0)
                {
                    Ret.MSG_USER = "Invalid OTP, please check again";
                }
                else
                {
                    //verified
                    Int32 oStatus = (Int32)TDK_OTP_STATUS.VERIFIED;
                    // Including Code in the WHERE clause limits the change to the rows whose code
                    // matched, leaving other rows for the same profile, type and source untouched.
                    String strSQL_i = "Update tbl_OTPs set [Status] = @Status where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@Code", oValidateOTP.Code);
                        cmd.Parameters.Add("@OTP_Source", oValidateOTP.Source);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.ExecuteNonQuery();
                        Ret.Result = true;
                        Ret.MSG_USER = "Your OTP verified successfully";
                    }
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("VALIDATE_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                Ret.MSG_USER = "Failed to verify the OTP";
            }
            return Ret;
        }

        //VALIDATE_OTP
        public Ret_BOOL VALIDATE_OTP_v2(TDK_VALIDATE_OTP oValidateOTP)
        {
            // Identical to VALIDATE_OTP except that the status is written as a literal instead of
            // from the TDK_OTP_STATUS enum.
            Ret_BOOL Ret = new Ret_BOOL();
            Ret.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                Int32 oType = (Int32)oValidateOTP.Type;
                oLogMsg.logMsg("VALIDATE_OTP " + oValidateOTP.ProfileId.ToString() + "," + oType.ToString() + "," + oValidateOTP.Source.ToString(), LogItemSeverity.INFO);
                //Verify
                Int32 Count = 0;
                String strSQL_Count = "Select count(*) from tbl_OTPs with (nolock) where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", oType);
                    cmd.Parameters.Add("@Code", oValidateOTP.Code);
                    cmd.Parameters.Add("@OTP_Source", oValidateOTP.Source);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                if (Count <= 0)
                {
                    Ret.MSG_USER = "Invalid OTP, please check again";
                }
                else
                {
                    //verified
                    String strSQL_i = "Update tbl_OTPs set [Status] = @Status where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@Code", oValidateOTP.Code);
                        cmd.Parameters.Add("@OTP_Source", oValidateOTP.Source);
                        cmd.Parameters.Add("@Status", 2); //2=Verified
                        cmd.ExecuteNonQuery();
                        Ret.Result = true;
                        Ret.MSG_USER = "Your OTP verified successfully";
                    }
                }
            }
            catch (Exception e)
            {
                // Logs under the VALIDATE_OTP prefix, the same as the first version.
                oLogMsg.logMsg("VALIDATE_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                Ret.MSG_USER = "Failed to verify the OTP";
            }
            return Ret;
        }
        //VALIDATE_OTP v3
        public Ret_BOOL VALIDATE_OTP_v3(TDK_VALIDATE_OTP oValidateOTP)
        {
            // Validates like VALIDATE_OTP but deletes the matching rows instead of marking them.
            // Afterwards GET_PROFILE_OTP_VERIFY_STATUS sees PENDING for that type unless another
            // source's row exists, and the next SEND_OTP_* call finds no row and inserts a fresh
            // one.
            Ret_BOOL Ret = new Ret_BOOL();
            Ret.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                Int32 oType = (Int32)oValidateOTP.Type;
                oLogMsg.logMsg("VALIDATE_OTP " + oValidateOTP.ProfileId.ToString() + "," + oType.ToString() + "," + oValidateOTP.Source.ToString(), LogItemSeverity.INFO);
                //Verify
                Int32 Count = 0;
                String strSQL_Count = "Select count(*) from tbl_OTPs with (nolock) where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", oType);
                    cmd.Parameters.Add("@Code", oValidateOTP.Code);
                    cmd.Parameters.Add("@OTP_Source", oValidateOTP.Source);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                if (Count <= 0)
                {
                    Ret.MSG_USER = "Invalid OTP, please check again";
                }
                else
                {
                    //clean the process
                    String strSQL_i = "delete from tbl_OTPs " +
                        " where ProfileId = @ProfileId and OTP_Type = @OTP_Type and Code = @Code and OTP_Source = @OTP_Source";
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@Code", oValidateOTP.Code);
                        cmd.Parameters.Add("@OTP_Source", oValidateOTP.Source);
                        cmd.ExecuteNonQuery();
                        Ret.Result = true;
                        Ret.MSG_USER = "Your OTP verified successfully";
                    }
                }
                // The outcome message is logged at ERROR severity on both the matched and
                // unmatched paths.
                oLogMsg.logMsg("VALIDATE_OTP_v3 " + Ret.MSG_USER, LogItemSeverity.ERROR);
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("VALIDATE_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                Ret.MSG_USER = "Failed to verify the OTP";
            }
            return Ret;
        }
        /// <summary>
        /// Creates or refreshes a code for a profile, source and type, without the SIGNUP-verified
        /// check the SEND_OTP_* methods apply. The lookup has no NOLOCK hint, unlike the other
        /// reads.
        /// </summary>
        public Ret_STRING GENERATE_OTP(TDK_GENERATE_OTP oGenerateOTP)
        {
            Ret_STRING oRet = new Ret_STRING();
            oRet.Result = "";
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();

                Int32 oStatus = (Int32)TDK_OTP_STATUS.PENDING;

                DateTime dtTime = DateTime.Now.ToUniversalTime();

                Int32 oSource = (Int32)oGenerateOTP.Source;

                Int32 oType = (Int32)oGenerateOTP.Type;

                // With no arguments this resolves to the private overload, not back to this
                // method.
                String RANDOM_OTP = GENERATE_OTP();

                Int32 Count = 0;
                //VERIFY user profile already enrolled
                String strSQL = "Select count(*) from tbl_OTPs where [ProfileId] = @ProfileId and [OTP_Source] = @OTP_Source and [OTP_Type] = @OTP_Type";
                using (SqlCommand cmd = new SqlCommand(strSQL, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                    cmd.Parameters.Add("@OTP_Type", oType);
                    cmd.Parameters.Add("@OTP_Source", oSource);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                // count(*) returns one row; any value above zero means an entry
                                // exists and the update branch runs.
                                Count = Convert.ToInt32(dr.GetValue(0));
                            }
                        }
                    }
                }

                // Logs count, profile, source and type in that order, which helps tell inserts
                // from updates.
                oLogMsg.logMsg("GENERATE_OTP: " + Count.ToString() + "," + oGenerateOTP.ProfileId.ToString() + "," + oSource.ToString() + "," + oType.ToString(), LogItemSeverity.INFO);

                // A first request for this combination inserts a PENDING row stamped with the UTC
                // time.
                if (Count <= 0)
                {
                    //create entry
                    String strSQL_i = "Insert into tbl_OTPs " +
                        "([ProfileId], [OTP_Type], [Code], [Status], [CreatedOn], [OTP_Source]) " +
                        "values (@ProfileId, @OTP_Type, @Code, @Status,@CreatedOn, @OTP_Source )";
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@Code", RANDOM_OTP);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.Parameters.Add("@CreatedOn", dtTime);
                        cmd.Parameters.Add("@OTP_Source", oSource);
                        cmd.ExecuteNonQuery();
                        oRet.Result = RANDOM_OTP;
                        oRet.MSG_USER = "OTP been generated";
                    }
                }
                else
                {
                    //update entry
                    String strSQL_i = "Update tbl_OTPs set [Code] = @Code where [ProfileId] = @ProfileId and [OTP_Source] = @OTP_Source and [OTP_Type] = @OTP_Type ";

                    // Only the code is replaced: a row keeps its earlier Status and CreatedOn, so
                    // a row already VERIFIED stays VERIFIED with the new code.
                    using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oGenerateOTP.ProfileId);
                        cmd.Parameters.Add("@OTP_Type", oType);
                        cmd.Parameters.Add("@Code", RANDOM_OTP);
                        cmd.Parameters.Add("@Status", oStatus);
                        cmd.Parameters.Add("@CreatedOn", dtTime);
                        cmd.Parameters.Add("@OTP_Source", oSource);
                        cmd.ExecuteNonQuery();
                        oRet.Result = RANDOM_OTP;
                        oRet.MSG_USER = "OTP been generated";
                    }
                }
            }

            catch (Exception e)
            {
                oLogMsg.logMsg("GENERATE_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                oRet.MSG_USER = "Failed to send the OTP";
            }
            return oRet;
        }

        /// <summary>
        /// Builds a six-character code. For each character, four fresh bytes from the cryptographic
        /// RNG are read as an unsigned int, and the remainder modulo the alphabet length picks the
        /// index. The result is lowercased before returning.
        /// </summary>
        private string GENERATE_2FA_OTP(string Key)
        {
            string chars = "1234ABCHDPOIHNS567890";
            char[] code = new char[6];
            byte[] buffer = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < code.Length; i++)
                {
                    rng.GetBytes(buffer);
                    // The modulo keeps the index inside the alphabet for any 32-bit value. A new
                    // GetBytes call per character makes the positions independent.
                    code[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                }
            }
            // Stored codes are lowercase. Whether an uppercase entry still matches in
            // VALIDATE_2FA_OTP depends on the column's collation.
            return new string(code).ToLower();
        }
        /// <summary>
        /// Inserts a new 2FA row with status 1 on every call; earlier rows for the profile are left
        /// as they are. The code is returned in Result, and no mail is sent inside this method.
        /// </summary>
        public Ret_STRING USER_GENERATE_2FA_OTP(Int32 ProfileId)
        {
            Ret_STRING Ret = new Ret_STRING();
            Ret.Result = "";
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();

                // Status 1 is the value VALIDATE_2FA_OTP treats as not yet used.
                Int32 oStatus = 1;
                DateTime dtTime = DateTime.Now.ToUniversalTime();
                String key = "ABCDF4290384MFMSMDF";
                String RANDOM_OTP = GENERATE_2FA_OTP(key);

                //create entry
                String strSQL_i = "Insert into tbl_2FA_OTPs (ProfileId,Code,CreatedOn,Status) values (@ProfileId, @Code,@CreatedOn, @Status)";

                // No uniqueness check: if the same code is generated twice for a profile, both
                // rows coexist, and validation then looks at both.
                using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", ProfileId);
                    cmd.Parameters.Add("@Code", RANDOM_OTP);
                    cmd.Parameters.Add("@CreatedOn", dtTime);
                    cmd.Parameters.Add("@Status", oStatus);
                    cmd.ExecuteNonQuery();
                    Ret.Result = RANDOM_OTP;
                    Ret.MSG_USER = "OTP been send to your Email";
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("USER_GENERATE_2FA_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                Ret.MSG_USER = "Failed to send the OTP";
            }
            return Ret;
        }

        //VALIDATE_OTP
        public Ret_BOOL VALIDATE_2FA_OTP(TDK_VALIDATE_OTP oValidateOTP)
        {
            // Accepts a 2FA code once. A matching row with status 1 is switched to 2, and a second
            // attempt with the same code then fails.
            Ret_BOOL Ret = new Ret_BOOL();
            Ret.Result = false;
            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open) InitializeDB();
                Int32 oType = (Int32)oValidateOTP.Type;
                //Verify
                Int32 Count = 0;
                // Matches on profile and code only, with any status and no type or source, so used
                // codes still count here and are filtered by the status step below.
                String strSQL_Count = "Select count(*) from tbl_2FA_OTPs with (nolock) where ProfileId = @ProfileId and Code = @Code";
                using (SqlCommand cmd = new SqlCommand(strSQL_Count, oConnection))
                {
                    cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);                    
                    cmd.Parameters.Add("@Code", oValidateOTP.Code);
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0)) Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }
                if (Count <= 0)
                {
                    Ret.MSG_USER = "Invalid OTP, please check again";
                }
                else
                {
                    //verified
                    Int32 CheckStatus = 1;
                    // If several rows share this profile and code, the status of the last row read
                    // wins.
                    String strSQLCheckStatus = "Select Status from tbl_2FA_OTPs with (nolock) where ProfileId = @ProfileId and Code = @Code";
                    using (SqlCommand cmd = new SqlCommand(strSQLCheckStatus, oConnection))
                    {
                        cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                        cmd.Parameters.Add("@Code", oValidateOTP.Code);
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                if (!dr.IsDBNull(0)) CheckStatus = Convert.ToInt32(dr.GetValue(0));
                            }
                        }
                    }
                    // A status other than 1 means the code was already consumed, so the else
                    // branch refuses it.
                    if (CheckStatus == 1)
                    {
                        Int32 oStatus = 2;
                        // "Status = 1" in the WHERE clause makes the switch to 2 happen at most
                        // once. If two requests pass the check above together, only the one whose
                        // update changes a row gets true; the other sees 0 rows and the refusal
                        // message.
                        String strSQL_i = "Update tbl_2FA_OTPs set [Status] = @Status where ProfileId = @ProfileId and Code = @Code and Status = 1";
                        using (SqlCommand cmd = new SqlCommand(strSQL_i, oConnection))
                        {
                            cmd.Parameters.Add("@ProfileId", oValidateOTP.ProfileId);
                            cmd.Parameters.Add("@Code", oValidateOTP.Code);
                            cmd.Parameters.Add("@Status", oStatus);
                            int iUpdated = cmd.ExecuteNonQuery();
                            Ret.Result = iUpdated > 0;
                            Ret.MSG_USER = iUpdated > 0 ? "Your 2FA verified successfully" : "OTP already verified generate new OTP after 3 mins";
                        }
                    }
                    else {
                        Ret.Result = false;
                        Ret.MSG_USER = "OTP already verified generate new OTP after 3 mins";
                    }
                }
            }
            catch (Exception e)
            {
                oLogMsg.logMsg("VALIDATE_2FA_OTP " + e.Message.ToString(), LogItemSeverity.ERROR);
                // Result stays false on this path because it was set to false at the start and no
                // assignment to true is reached.
                Ret.MSG_USER = "Failed to verify the 2FA";
            }
            return Ret;
        }
    }
}
