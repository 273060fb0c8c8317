/*
 * Stores and reads a user's onboarding records in SQL Server: KYC documents keyed by profile and
 * document type, personal and nominee details, bank details, and the user's stage. The constructor
 * builds a connection string from the supplied configuration and opens one SqlConnection that all
 * methods then share, reopening it through InitializeDB when its state is not Open. Most write
 * methods read first and then write: they query for an existing row, then insert or update, and
 * three of them finish by calling UPDATE_USER_STAGE to move the profile's stage. Every public
 * method catches its own exceptions, logs them, and returns a result object filled as far as the
 * work got.
 */
using LoggerNxLib;
using StructNxLib;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace UserKYCAPI
{
   /// <summary>
   /// Each instance owns its own logger and connection, so two instances built from the same
   /// configuration hold two separate connections.
   /// </summary>
   public class UserKYCAPI
   {
      /// <summary>
      /// Stays empty when the configuration has no DataSource; in that case the constructor never
      /// calls InitializeDB and oConnection remains null.
      /// </summary>
      private String connString = "";
      /// <summary>
      /// Shared by every command in every method; set and opened in InitializeDB and replaced there
      /// whenever a method finds it not Open. If it is still null when a method runs, reading its
      /// State throws and that method's catch block handles it.
      /// </summary>
      SqlConnection oConnection = null;
      /// <summary>
      /// Created before the constructor's try block, so it exists even when building the connection
      /// fails, and every method's catch block relies on it for logging.
      /// </summary>
      LoggerNxLib.LoggerNxLib oLogMsg = null;

      /// <summary>
      /// Builds the connection string only when a DataSource is configured, logs it with the
      /// password masked, and opens the connection; any exception in these steps is caught with no
      /// further action, leaving the instance without an open connection.
      /// </summary>
      public UserKYCAPI(LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig,String LogName)
      {
         oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
         try
         {
            if (oDBConfig.DataSource != null)
            {
               // SQL login is used rather than Windows authentication, with a 30-second connect
               // timeout; MARS lets the one shared connection start a new command while a reader
               // opened earlier on it is still open.
               connString = new SqlConnectionStringBuilder()
               {
                  DataSource = oDBConfig.DataSource,
                  UserID = oDBConfig.UserID,
                  Password = oDBConfig.Password,
                  InitialCatalog = oDBConfig.InitialCataLog,
                  IntegratedSecurity = false,
                  ConnectTimeout = 30,
                  MultipleActiveResultSets = true,
                  AsynchronousProcessing = true
               }.ConnectionString;
               // A second builder parsed from the finished string replaces only the password, so
               // the logged text shows server, user and catalog but not the password.
               SqlConnectionStringBuilder oLogBuilder = new SqlConnectionStringBuilder(connString) { Password = "*****" };
               oLogMsg.logMsg("UserKYCAPI: " + oLogBuilder.ConnectionString, LogItemSeverity.Informational);
               // Opening here means the first method call normally finds the connection already
               // open.
               InitializeDB();
            }
         }
         catch (Exception)
         {

         }

      }
      /// <summary>
      /// Assigns a new connection to oConnection on every call and opens it; failures are logged at
      /// Error and not rethrown, so callers go on to run their commands and fail inside their own
      /// try blocks.
      /// </summary>
      private void InitializeDB()
      {
         try
         {
            oConnection = new SqlConnection(connString);
            oConnection.Open();
            oLogMsg.logMsg("InitializeDB: Database connected ", LogItemSeverity.Debug);
         }
         catch (Exception ex)
         {
            oLogMsg.logMsg("InitializeDB: " + ex.Message.ToString(), LogItemSeverity.Error);
         }
      }
      /// <summary>
      /// Adds or replaces one KYC document for a profile and document type. Result is true after an
      /// insert or a path update; it stays false when the stored document is Approve or when an
      /// exception occurs.
      /// </summary>
      public Ret_BOOL UPLOAD_KYC_DOC(KYC_DOC oKYC_DOC)
      {
         Ret_BOOL oResult = new Ret_BOOL();
         oResult.Result = false;

         try
         {
            // The same state check opens every public method, so a closed or broken connection is
            // reopened before the first query.
            if (oConnection.State != ConnectionState.Open) InitializeDB();

            
            // Pending is only a starting value; it is overwritten when a row with a non-null
            // Status is found.
            KYC_STATUS oStatus = KYC_STATUS.Pending;
            int iExists = 0;
            String Select = "select [Status] from tbl_Kyc_Doc with (nolock) where ProfileID = @ProfileID and [Type] = @Type ";
            using (SqlCommand _oCommand = new SqlCommand(Select, oConnection))
            {
               // ProfileID and Type together identify the document; the same pair drives the
               // insert, the path update and UPDATE_KYC_DOC_STATUS.
               _oCommand.Parameters.AddWithValue("@ProfileID", oKYC_DOC.oKYC_DOC.ProfileId);
               _oCommand.Parameters.AddWithValue("@Type", (int)oKYC_DOC.oKYC_DOC.oKYC_Type);
               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  // Only the first matching row is read. A row whose Status is NULL leaves iExists
                  // at 0, so the insert branch runs and adds a further row for the same profile
                  // and type.
                  if (reader.Read())
                  {
                     if (!reader.IsDBNull(0))
                     {
                        oStatus = (KYC_STATUS)Convert.ToInt32(reader.GetValue(0));
                        iExists = 1;

                     }
                  }
               }
            }
            oLogMsg.logMsg("UPLOAD_KYC_DOC: Exist for now " + iExists.ToString() +" : Profile - "+ oKYC_DOC.oKYC_DOC.ProfileId.ToString() , LogItemSeverity.Error);
            if (iExists == 0)
            {
               // The same UTC instant fills both CreatedOn and UpdatedOn.
               DateTime oTime = DateTime.Now.ToUniversalTime();
               string InsertCmd = "Insert into tbl_Kyc_Doc([ProfileID], [Type], [Status], [Path], [Details], [CreatedOn], [UpdatedOn], Details2, Details3) values(@ProfileID, @Type, @Status, @Path, @Details, @CreatedOn, @UpdatedOn, @Details2, @Details3) ";
               using (SqlCommand _oCommand = new SqlCommand(InsertCmd, oConnection))
               {
                  _oCommand.Parameters.AddWithValue("@ProfileID", oKYC_DOC.oKYC_DOC.ProfileId);
                  _oCommand.Parameters.AddWithValue("@Type", (int)oKYC_DOC.oKYC_DOC.oKYC_Type);
                  // On insert the status comes from the caller, while the update branch below
                  // always resets it to Pending.
                  _oCommand.Parameters.AddWithValue("@Status", (int)oKYC_DOC.oKYC_DOC.oStatus);
                  _oCommand.Parameters.AddWithValue("@Path", oKYC_DOC.Path);
                  _oCommand.Parameters.AddWithValue("@Details", oKYC_DOC.Details);
                  _oCommand.Parameters.AddWithValue("@CreatedOn", oTime);
                  _oCommand.Parameters.AddWithValue("@UpdatedOn", oTime);
                  // Null Details2 and Details3 are stored as empty strings; Path and Details are
                  // passed as given.
                  _oCommand.Parameters.AddWithValue("@Details2", oKYC_DOC.Details2 ?? "");
                  _oCommand.Parameters.AddWithValue("@Details3", oKYC_DOC.Details3 ?? "");
                  _oCommand.ExecuteNonQuery();
                  oResult.Result = true;
                  oResult.MSG_USER = "Your document been uploaded successfully ";

                  // The caller's stage enum is stored as its integer value on the user row.
                  int iStage = (int)oKYC_DOC.oStage;
                  oLogMsg.logMsg("UPLOAD_KYC_DOC: Index " + iStage.ToString() +", Profile " + oKYC_DOC.oKYC_DOC.ProfileId.ToString(), LogItemSeverity.Informational);

                  // A failed stage update is only logged; oResult keeps Result true because the
                  // document row was already written.
                  Ret_BOOL oStageRet = UPDATE_USER_STAGE("", oKYC_DOC.oKYC_DOC.ProfileId, iStage);
                  if (oStageRet.Result)
                     oLogMsg.logMsg("UPLOAD_KYC_DOC: Stage updated to "+ iStage.ToString() + " for profile " + oKYC_DOC.oKYC_DOC.ProfileId.ToString(), LogItemSeverity.Informational);
                  else
                     oLogMsg.logMsg("UPLOAD_KYC_DOC: Failed to update stage " + oStageRet.MSG_USER, LogItemSeverity.Error);

               }
            }
            else
            {
               // iExists is always 1 here, so the test reduces to the status. Example: a stored
               // status of Pending, or any value other than Approve, takes this branch; Approve
               // goes to the else branch and nothing is written.
               if ((iExists == 1) && (oStatus != KYC_STATUS.Approve))
               {
                  // Only Path changes; Details, Details2, Details3 and UpdatedOn keep their stored
                  // values.
                  string UpdateCmd = "Update tbl_Kyc_Doc set [Path] = @Path where [Type] = @Type and ProfileID = @ProfileID ";
                  using (SqlCommand _oCommand = new SqlCommand(UpdateCmd, oConnection))
                  {
                     _oCommand.Parameters.AddWithValue("@ProfileID", oKYC_DOC.oKYC_DOC.ProfileId);
                     _oCommand.Parameters.AddWithValue("@Type", (int)oKYC_DOC.oKYC_DOC.oKYC_Type);
                     _oCommand.Parameters.AddWithValue("@Path", oKYC_DOC.Path);
                     _oCommand.ExecuteNonQuery();
                     oResult.Result = true;
                     oResult.MSG_USER = "Your document been updated successfully ";

                     // After the new path is stored the document goes back to Pending through
                     // UPDATE_KYC_DOC_STATUS on the same connection; its outcome is logged on
                     // success but never changes oResult.
                     KYC_DOC_INFO oKYC_DOC_Status = new KYC_DOC_INFO();
                     oKYC_DOC_Status.Key = "";
                     oKYC_DOC_Status.oKYC_Type = oKYC_DOC.oKYC_DOC.oKYC_Type;
                     oKYC_DOC_Status.ProfileId = oKYC_DOC.oKYC_DOC.ProfileId;
                     oKYC_DOC_Status.oStatus = KYC_STATUS.Pending;
                     Ret_BOOL oRetRes = UPDATE_KYC_DOC_STATUS(oKYC_DOC_Status);
                     if (oRetRes.Result)
                     {
                        oLogMsg.logMsg("UPLOAD_KYC_DOC: Document status changed successfully ", LogItemSeverity.Error);
                     }

                  }
               }
               else
               {
                  // Result stays false, so callers see a refusal rather than success.
                  oResult.MSG_USER = "You document already marked as 'APPROVE', for any update please contact support team";
               }

            }
         }
         catch (Exception ex)
         {
            oLogMsg.logMsg("UPLOAD_KYC_DOC " + ex.Message.ToString(), LogItemSeverity.Error);
            oResult.MSG_USER = "Failed to upload KYC";
         }
         return oResult;
      }

      /// <summary>
      /// Sets Status on every tbl_Kyc_Doc row matching the profile and type. Result becomes true
      /// once the command runs, even when no row matched, since the affected-row count is not read.
      /// </summary>
      public Ret_BOOL UPDATE_KYC_DOC_STATUS(KYC_DOC_INFO oKYC_DOC_Status)
      {
         Ret_BOOL oResult = new Ret_BOOL();
         oResult.Result = false;

         try
         {
            if (oConnection.State != ConnectionState.Open) InitializeDB();

            string UpdateCmd = "Update tbl_Kyc_Doc set [Status] = @Status where [Type] = @Type and ProfileID = @ProfileID ";
            using (SqlCommand _oCommand = new SqlCommand(UpdateCmd, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@Status", (int)oKYC_DOC_Status.oStatus);
               _oCommand.Parameters.AddWithValue("@ProfileID", oKYC_DOC_Status.ProfileId);
               _oCommand.Parameters.AddWithValue("@Type", (int)oKYC_DOC_Status.oKYC_Type);

               _oCommand.ExecuteNonQuery();
               oResult.Result = true;
               oResult.MSG_USER = "KYC Document status been updated ";
            }
         }
         catch (Exception ex)
         {
            // On failure Result stays false and MSG_USER carries a fixed text; the exception text
            // goes only to the log.
            oLogMsg.logMsg("UPDATE_KYC_DOC_STATUC " + ex.Message.ToString(), LogItemSeverity.Error);
            oResult.MSG_USER = "Failed to update status for KYC document";
         }

         return oResult;
      }

      /// <summary>
      /// Saves a profile's personal and nominee data as one insert-or-update keyed on Profile, then
      /// sets the user's stage to 8.
      /// </summary>
      public Ret_BOOL ADD_SIGNUP_PERSONAL(KYC_SIGNUP_PERSONAL oPersonalObj)
      {
         Ret_BOOL oResult = new Ret_BOOL();
         oResult.Result = false;
         try
         {
            if (oConnection.State != ConnectionState.Open) InitializeDB();
            int iExists = 0;
            // count(*) always returns one row; any count above zero selects the update, which then
            // changes every row for that profile.
            String Select = "Select count(*) from tbl_User_Personal with (nolock) where Profile = @Profile ";
            using (SqlCommand _oCommand = new SqlCommand(Select, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@Profile", oPersonalObj.ProfileId);
               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     if (!reader.IsDBNull(0))
                        iExists = Convert.ToInt32(reader.GetValue(0));
                  }
               }
            }

            String InsertCmd = "Insert into tbl_User_Personal ([Martial], [EduQuali], [Occupation], [AnnualIncome], [ExpYrs], [NetWorth], [NomineeName], [NomineeEmail], [NomineePan], [NomineeAdhar], [CreatedOn], [UpdatedOn], Profile, NomineeRelationID, NomineeDOB) values ( ";
            InsertCmd += "@Martial, @EduQuali, @Occupation, @AnnualIncome, @ExpYrs, @NetWorth, @NomineeName, @NomineeEmail, @NomineePan, @NomineeAdhar, @CreatedOn,  @UpdatedOn, @Profile, @NomineeRelationID, @NomineeDOB)";

            String UpdateCmd = "Update tbl_User_Personal set Martial = @Martial, EduQuali = @EduQuali, Occupation = @Occupation, AnnualIncome = @AnnualIncome, ExpYrs = @ExpYrs, NetWorth = @NetWorth, NomineeName = @NomineeName,NomineeEmail = @NomineeEmail, ";
            UpdateCmd += " NomineePan = @NomineePan, NomineeAdhar = @NomineeAdhar, CreatedOn = @CreatedOn, UpdatedOn = @UpdatedOn, NomineeRelationID = @NomineeRelationID, NomineeDOB = @NomineeDOB where Profile = @Profile ";
            // Example: count 0 runs InsertCmd; count 1 or more runs UpdateCmd. Both statements use
            // the same parameter names, so the single parameter block below serves either.
            String Query = InsertCmd;
            if (iExists > 0)
               Query = UpdateCmd;

            int iMarital = oPersonalObj.MartialID;
            int iOccupation = oPersonalObj.OccupationID;
            int iGender = oPersonalObj.GenderID;
            int iEducation = oPersonalObj.EducationID;
            int iAnnual = oPersonalObj.AnnualID;
            int iExpyrs = oPersonalObj.ExpID;
            String sWorth = oPersonalObj.Worth;
            // Used for both CreatedOn and UpdatedOn, so an update also rewrites CreatedOn to the
            // current UTC time.
            DateTime oTime = DateTime.Now.ToUniversalTime();

            using (SqlCommand _oCommand = new SqlCommand(Query, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@Martial", iMarital);
               _oCommand.Parameters.AddWithValue("@EduQuali", iEducation);
               _oCommand.Parameters.AddWithValue("@Occupation", iOccupation);
               _oCommand.Parameters.AddWithValue("@AnnualIncome", iAnnual);
               _oCommand.Parameters.AddWithValue("@ExpYrs", iExpyrs);
               _oCommand.Parameters.AddWithValue("@NetWorth", sWorth);
               // Null nominee strings are stored as empty strings; NetWorth and the integer IDs
               // are passed as given.
               _oCommand.Parameters.AddWithValue("@NomineeName", oPersonalObj.NominationName ?? "");
               _oCommand.Parameters.AddWithValue("@NomineeEmail", oPersonalObj.NominationEmail ?? "");
               _oCommand.Parameters.AddWithValue("@NomineePan", oPersonalObj.NominationPan ?? "");
               _oCommand.Parameters.AddWithValue("@NomineeAdhar", oPersonalObj.NominationAdhar ?? "");
               _oCommand.Parameters.AddWithValue("@CreatedOn", oTime);
               _oCommand.Parameters.AddWithValue("@UpdatedOn", oTime);
               _oCommand.Parameters.AddWithValue("@Profile", oPersonalObj.ProfileId);
               _oCommand.Parameters.AddWithValue("@NomineeRelationID", oPersonalObj.NomineeRelationId);
               _oCommand.Parameters.AddWithValue("@NomineeDOB", oPersonalObj.NomineeDOB ?? "");
               _oCommand.ExecuteReader();

               // The stage result in oRet is not inspected, so Result below is true whether or not
               // the stage changed.
               Ret_BOOL oRet = UPDATE_USER_STAGE("", oPersonalObj.ProfileId, 8);


               oResult.Result = true;
               oResult.MSG_USER = "Your Personal info been saved sucecssfully ";
               oLogMsg.logMsg("ADD_SIGNUP_PERSONAL " + oResult.MSG_USER, LogItemSeverity.Error);
            }

         }
         catch (Exception ex)
         {
            oResult.MSG_USER = "Failed to save information, please relogin and try ";
            oLogMsg.logMsg("ADD_SIGNUP_PERSONAL " + ex.Message.ToString(), LogItemSeverity.Error);
         }
         return oResult;
      }

      /// <summary>
      /// Reads one document for a profile and type. When no row exists, its Status is NULL, or the
      /// query throws, the KYC_DOC is returned as newly constructed with nothing copied in.
      /// </summary>
      public KYC_DOC GET_USER_KYC_INFO(KYC_INFO oKYC_Info)
      {
         KYC_DOC oKYC_DOC = new KYC_DOC();
         try
         {
            if (oConnection.State != ConnectionState.Open) InitializeDB();
            String SelectCmd = "Select [Status], [Path], [Details], Details2, Details3 from tbl_Kyc_Doc with (nolock) where [ProfileID] = @ProfileID and [Type] = @Type";
            using (SqlCommand _oCommand = new SqlCommand(SelectCmd, oConnection))
            {
               int iType = (int)oKYC_Info.oKYC_Type;
               _oCommand.Parameters.AddWithValue("@ProfileID", oKYC_Info.ProfileId);
               _oCommand.Parameters.AddWithValue("@Type", iType);

               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     // Convert.ToString turns NULL text columns into empty strings, so Path and
                     // the three Details fields are never null once this block runs.
                     if (!reader.IsDBNull(0))
                     {
                        oKYC_DOC.oKYC_DOC = new KYC_DOC_INFO();
                        oKYC_DOC.oKYC_DOC.oStatus = (KYC_STATUS)Convert.ToInt32(reader.GetValue(0));
                        oKYC_DOC.Path = Convert.ToString(reader.GetValue(1));
                        oKYC_DOC.Details = Convert.ToString(reader.GetValue(2));
                        oKYC_DOC.Details2 = Convert.ToString(reader.GetValue(3));
                        oKYC_DOC.Details3 = Convert.ToString(reader.GetValue(4));
                        // Profile and type are copied from the request, not read from the row.
                        oKYC_DOC.oKYC_DOC.ProfileId = oKYC_Info.ProfileId;
                        oKYC_DOC.oKYC_DOC.oKYC_Type = oKYC_Info.oKYC_Type;
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            oLogMsg.logMsg("GET_USER_KYCF_INFO: " + ex.Message.ToString(), LogItemSeverity.Error);
         }
         return oKYC_DOC;
      }

      /// <summary>
      /// Returns the stored personal data for a profile, or a freshly constructed object when no
      /// row exists, column 0 is NULL, or the query fails.
      /// </summary>
      public KYC_SIGNUP_PERSONAL GET_USER_PERSONAL_INFO(KYC_GET_STAGE oFetchInfo)
      {
         KYC_SIGNUP_PERSONAL oPersonal = new KYC_SIGNUP_PERSONAL();
         try
         {
            if (oConnection.State != ConnectionState.Open) InitializeDB();
            string SelectCmd = " Select [Martial], [EduQuali], [Occupation], [AnnualIncome], [ExpYrs], [NetWorth], [NomineeName], [NomineeEmail], [NomineePan], [NomineeAdhar], NomineeRelationID, NomineeDOB from tbl_User_Personal with (nolock)  where [Profile] = @Profile ";
            using (SqlCommand _oCommand = new SqlCommand(SelectCmd, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@Profile", oFetchInfo.ProfileId);
               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     // Only column 0 is null-checked. A NULL in a later integer column, such as
                     // NomineeRelationID, makes Convert.ToInt32 throw; the catch logs it and the
                     // object is returned with the fields read before that column already filled.
                     if (!reader.IsDBNull(0))
                     {
                        oPersonal.MartialID = Convert.ToInt32(reader.GetValue(0));
                        oPersonal.EducationID = Convert.ToInt32(reader.GetValue(1));
                        oPersonal.OccupationID = Convert.ToInt32(reader.GetValue(2));
                        oPersonal.AnnualID = Convert.ToInt32(reader.GetValue(3));
                        oPersonal.ExpID = Convert.ToInt32(reader.GetValue(4));
                        oPersonal.Worth = Convert.ToString(reader.GetValue(5));
                        oPersonal.NominationName = Convert.ToString(reader.GetValue(6));
                        oPersonal.NominationEmail = Convert.ToString(reader.GetValue(7));
                        oPersonal.NominationPan = Convert.ToString(reader.GetValue(8));
                        oPersonal.NominationAdhar = Convert.ToString(reader.GetValue(9));
                        oPersonal.NomineeRelationId = Convert.ToInt32(reader.GetValue(10));
                        oPersonal.NomineeDOB = Convert.ToString(reader.GetValue(11));
                     }
                  }
               }
            }

         }
         catch (Exception ex)
         {
            oLogMsg.logMsg("GET_USER_PERSONAL_INFO " + ex.Message.ToString(), LogItemSeverity.Error);
         }

         return oPersonal;
      }

      /// <summary>
      /// Writes Stage on tbl_Users for the given profile after confirming the profile exists.
      /// Result is true only when the update command ran; a missing profile or an exception leaves
      /// it false.
      /// </summary>
      public Ret_BOOL UPDATE_USER_STAGE(String Key, long Profile, int Stage)
      {
         Ret_BOOL oResult = new Ret_BOOL();
         oResult.Result = false;
         try
         {
            if (oConnection.State != ConnectionState.Open) InitializeDB();
            int iExists = 0;
            string SelectCmd = "select count(*) from tbl_Users with (nolock) where ProfileID = @Profile";
            using (SqlCommand _oCommand = new SqlCommand(SelectCmd, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@Profile", Profile);
               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     if (!reader.IsDBNull(0))
                        iExists = Convert.ToInt32(reader.GetValue(0));
                  }
               }
            }
            // Example: count 0 returns Result false with the not-found message; count 1 or more
            // runs the update on every matching row and returns true.
            if (iExists > 0)
            {
               string UpdateCmd = "Update tbl_Users set [Stage] = @Stage where  ProfileID = @Profile";
               using (SqlCommand _oCommand = new SqlCommand(UpdateCmd, oConnection))
               {
                  _oCommand.Parameters.AddWithValue("@Profile", Profile);
                  _oCommand.Parameters.AddWithValue("@Stage", Stage);
                  _oCommand.ExecuteNonQuery();
                  oResult.Result = true;
                  oResult.MSG_USER = "User stage updated successfully ";
                  oLogMsg.logMsg("UPDATE_USER_STAGE: " + oResult.MSG_USER, LogItemSeverity.Error);
               }
            }
            else
            {
               oResult.MSG_USER = "Profile does not exists so stage failed to update ";
               oLogMsg.logMsg("UPDATE_USER_STAGE: " + oResult.MSG_USER, LogItemSeverity.Error);
            }
         }
         catch (Exception ex)
         {
            // On exception MSG_USER is left unset, unlike the not-found path, so callers that log
            // MSG_USER get no text from it.
            oLogMsg.logMsg("UPDATE_USER_STAGE " + ex.Message.ToString(), LogItemSeverity.Informational);
         }
         return oResult;
      }

      /// <summary>
      /// Inserts or updates the profile's bank row, then sets the stage to 4. The stage outcome is
      /// only logged and does not change Result.
      /// </summary>
      public Ret_BOOL ADD_USER_BANK(KYC_BANK_INFO oUserBank)
      {
         Ret_BOOL oResult = new Ret_BOOL();
         oResult.Result = false;
         try
         {
            if (oConnection.State != ConnectionState.Open) InitializeDB();

            int iExists = 0;
            string SelectCmd = "Select count(*) from tbl_User_Bank with (nolock) where ProfileID = @ProfileID";
            using (SqlCommand _oCommand = new SqlCommand(SelectCmd, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@ProfileID", oUserBank.ProfileId);
               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     if (!reader.IsDBNull(0))
                        iExists = Convert.ToInt32(reader.GetValue(0));
                  }
               }
            }

            // Status is written as 1 on both insert and update, so saving bank details again sets
            // it back to 1 whatever it held.
            int iStatus = 1;
            string BankCmd = "Insert into tbl_User_Bank ([ProfileID], [BankName], [BankAccount], [IFSC], [BankAccountNo], [Status], Reserve1,Reserve2,Reserve3,Reserve4) values (@ProfileID, @BankName, @BankAccount, @IFSC, @BankAccountNo, @Status, @Reserve1, @Reserve2, @Reserve3, @Reserve4)";
            // Example: no row for the profile inserts one; one or more rows updates all of them
            // with the new values.
            if (iExists > 0)
               BankCmd = "Update tbl_User_Bank set [BankName] = @BankName, [BankAccount] = @BankAccount, [IFSC] = @IFSC, [BankAccountNo] = @BankAccountNo, [Status] = @Status, Reserve1 = @Reserve1,Reserve2 = @Reserve2,Reserve3 = @Reserve3,Reserve4 = @Reserve4 where [ProfileID] = @ProfileID";
            using (SqlCommand _oCommand = new SqlCommand(BankCmd, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@ProfileID", oUserBank.ProfileId);
               _oCommand.Parameters.AddWithValue("@BankName", oUserBank.BankName);
               _oCommand.Parameters.AddWithValue("@BankAccount", oUserBank.AccountName);
               _oCommand.Parameters.AddWithValue("@IFSC", oUserBank.IFSC);
               _oCommand.Parameters.AddWithValue("@Status", iStatus);
               _oCommand.Parameters.AddWithValue("@BankAccountNo", oUserBank.AccountNo);
               // Null Reserve fields become empty strings; bank name, account name, IFSC and
               // account number are passed as given.
               _oCommand.Parameters.AddWithValue("@Reserve1", oUserBank.Reserve1 ?? "");
               _oCommand.Parameters.AddWithValue("@Reserve2", oUserBank.Reserve2 ?? "");
               _oCommand.Parameters.AddWithValue("@Reserve3", oUserBank.Reserve3 ?? "");
               _oCommand.Parameters.AddWithValue("@Reserve4", oUserBank.Reserve4 ?? "");
               _oCommand.ExecuteNonQuery();
               oResult.Result = true;
               oResult.MSG_USER = "Bank added/modified successfully ";


               int iStage = 4;
               Ret_BOOL oStageRet = UPDATE_USER_STAGE("", oUserBank.ProfileId, iStage);
               if (oStageRet.Result)
                  oLogMsg.logMsg("UPLOAD_KYC_DOC: Stage updated to " + iStage.ToString() + " for profile " + oUserBank.ProfileId.ToString(), LogItemSeverity.Informational);
               else
                  oLogMsg.logMsg("UPLOAD_KYC_DOC: Failed to update stage " + oStageRet.MSG_USER, LogItemSeverity.Error);

            }
         }
         catch (Exception ex)
         {
            oLogMsg.logMsg("ADD_USER_BANK " + ex.Message.ToString(), LogItemSeverity.Error);
            oResult.MSG_USER = "Failed to add/modify user bank details";  
         }
         return oResult;
      }

      /// <summary>
      /// Returns the bank row for a profile, or a new KYC_BANK_INFO when no row matches, column 0
      /// is NULL, or the query fails.
      /// </summary>
      public KYC_BANK_INFO GET_USER_BANK(String key, int Profile)
      {
         KYC_BANK_INFO oUserBank = new KYC_BANK_INFO();
         try
         {
            if(oConnection.State != ConnectionState.Open) InitializeDB();
            string SelectCmd = "Select [ProfileID], [BankName], [BankAccount], [IFSC], [BankAccountNo] , Reserve1,Reserve2,Reserve3,Reserve4, Status from tbl_User_Bank with (nolock) where [ProfileID] = @ProfileID";
            using (SqlCommand _oCommand = new SqlCommand(SelectCmd, oConnection))
            {
               _oCommand.Parameters.AddWithValue("@ProfileID", Profile);
               using (SqlDataReader reader = _oCommand.ExecuteReader())
               {
                  if (reader.Read())
                  {
                     if (!reader.IsDBNull(0))
                     {
                        // ProfileId is read back from the row through Convert.ToInt32.
                        oUserBank.ProfileId = Convert.ToInt32(reader.GetValue(0));
                        oUserBank.BankName = Convert.ToString(reader.GetValue(1));
                        oUserBank.AccountName = Convert.ToString(reader.GetValue(2));
                        oUserBank.IFSC = Convert.ToString(reader.GetValue(3));
                        oUserBank.AccountNo = Convert.ToString(reader.GetValue(4));
                        oUserBank.Reserve1 = Convert.ToString(reader.GetValue(5));
                        oUserBank.Reserve2 = Convert.ToString(reader.GetValue(6));
                        oUserBank.Reserve3 = Convert.ToString(reader.GetValue(7));
                        oUserBank.Reserve4 = Convert.ToString(reader.GetValue(8));
                        // A NULL Status makes Convert.ToInt32 throw after the earlier fields are
                        // filled; the catch logs it and the partly filled object is returned.
                        oUserBank.Status = (USER_BK_STATUS)Convert.ToInt32(reader.GetValue(9));

                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            oLogMsg.logMsg("GET_USER_BANK " + ex.Message.ToString(), LogItemSeverity.Error);
         }
         return oUserBank;
      }


    }
}
