/*
 * Keeps executives, departmental masters, their sub masters, and per-executive and per-role
 * permission rows in SQL Server, with in-memory Hashtable caches kept alongside the tables. The
 * constructor opens one shared SqlConnection and then fills the caches in a fixed order: executive
 * snapshots and the prime admin id first, then masters with their sub masters, then role defaults,
 * which look up master names in the already-filled master cache. Add, update and delete methods
 * first check existence with a count query, then write the row, then patch the matching cache so
 * later lookups see the change. One example is ADD_EXECUTVE expanding permits from
 * ht_Master_Sub_Permit. Each public method catches and logs its own exceptions and returns its
 * default result instead of throwing.
 */
using StructNxLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using static LoggerNxLib.LoggerNxLib;
namespace ExecutiveLib
{
    /// <summary>
    /// One instance owns a single SqlConnection that every query runs on in turn. The Hashtable
    /// caches are filled by the constructor and then changed in place by the add, update and delete
    /// methods, so a cache only reflects changes made through this instance after startup.
    /// </summary>
    public class ExecutiveLib
    {
        /// <summary>
        /// Built once in the constructor from the DB config. It stays empty when DataSource is
        /// null. InitializeDB reuses it each time it reopens the connection.
        /// </summary>
        string connString = "";
        /// <summary>
        /// Null until InitializeDB runs. Methods check State before each operation and reopen if
        /// needed. If DataSource was null it stays null, so reading State throws and the calling
        /// method's catch logs the error and returns its default result.
        /// </summary>
        SqlConnection oConnection = null;
        /// <summary>
        /// Created before the constructor's try block, so failures during setup can still be
        /// logged.
        /// </summary>
        LoggerNxLib.LoggerNxLib oLogMsg = null;
        GenerateRefLib.GenerateRefLib oGenerateObj = null;
        /// <summary>
        /// Used only by MAIL_EXEC_PWD. It is left null when DataSource is null, so adding an
        /// executive in that state fails inside the method's catch.
        /// </summary>
        MailerNxLib.MailerNxLib oMailerObj = null;

        Queue quLogs = new System.Collections.Queue();

        // new executive framewirk
        System.Collections.Hashtable ht_Master_Sub_Permit = new Hashtable();
        // master permit
        System.Collections.Hashtable ht_Master_Permit = new Hashtable();
        // master submaster permit
        System.Collections.Hashtable ht_Sub_Permit = new Hashtable();
        // ExecID Info, executive info, SubMasterINFO
        System.Collections.Hashtable ht_Exec_Info = new Hashtable();
        // Executive role/Permit, role hierarchy
        System.Collections.Hashtable ht_Role_Permit = new Hashtable();

        /// <summary>
        /// Set in the constructor to the ExecID of the last PRIME_ADMIN row read. ADD_EXECUTVE also
        /// sets it when it creates a prime admin with an empty permit list. It stays 0 when no
        /// prime admin is known, and GET_ADMIN_ID then returns that 0.
        /// </summary>
        int PrimeAdminID = 0;


        /// <summary>
        /// Builds the connection and the caches. Nothing after the logger runs unless DataSource is
        /// set. An exception at any step stops the rest of the cache filling, but whatever was
        /// already cached is kept.
        /// </summary>
        public ExecutiveLib(StructNxLib.LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, string LogName)
        {
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);

            try
            {

                // With no DataSource only the logger exists: the connection, generator, mailer and
                // every cache stay empty.
                if (oDBConfig.DataSource != null)
                {

                    // Uses SQL login rather than Windows authentication and a 30-second connect
                    // timeout. MultipleActiveResultSets lets more than one reader be open on the
                    // single shared connection.
                    SqlConnectionStringBuilder oConnBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = oDBConfig.DataSource,
                        UserID = oDBConfig.UserID,
                        Password = oDBConfig.Password,
                        InitialCatalog = oDBConfig.InitialCataLog, // Database name
                        IntegratedSecurity = false,
                        ConnectTimeout = 30,
                        MultipleActiveResultSets = true,
                        AsynchronousProcessing = true
                    };

                    // Build the connection string
                    connString = oConnBuilder.ConnectionString;
                    // Only the server and database names are logged; the user and password from
                    // the builder are not.
                    oLogMsg.logMsg("Initialize(): " + oConnBuilder.DataSource + "/" + oConnBuilder.InitialCatalog, LogItemSeverity.INFORM);

                    // The connection must be open before the cache queries below run. If it fails,
                    // InitializeDB logs the error, each later query tries to reopen, and any
                    // exception lands in this constructor's catch.
                    InitializeDB();

                    oGenerateObj = new GenerateRefLib.GenerateRefLib(oLoggerINI, oDBConfig," GenerateRefExec.log");
                    oMailerObj = new MailerNxLib.MailerNxLib(oLoggerINI, oDBConfig, "MailerExec.log");

                    // Generator settings: enabled, alphabetical mode, length 8. They are passed to
                    // INITIAL_REFER once here, before any other use of the generator object.
                    StructNxLib.GENERATE_REF_CFG oGenCfg = new StructNxLib.GENERATE_REF_CFG();
                    oGenCfg.oStatus = StructNxLib.ENABLE_DISABLE.ENABLE;
                    oGenCfg.oType = StructNxLib.REF_TYPE.ALPHABETICAL;
                    oGenCfg.Len = 8;
                    // since it reactes on number only, wew are going to supply alphabetical nad numerical
                    oGenerateObj.INITIAL_REFER(oGenCfg);

                    // An ExecID of 0 makes GET_EXECUTIVE return every executive. ht_Master_Permit
                    // is still empty at this point, so the permit entries built for these
                    // executives carry only MasterIDs. Only the snapshot fields below are kept, so
                    // that does not matter here.
                    List<StructNxLib.EXECUTIVE_INFO_RO> lstExecFull_1 = GET_EXECUTIVE(0);
                    for (int i = 0; i < lstExecFull_1.Count; i++) 
                    {
                        StructNxLib.EXECUTIVE_INFO_RO oExec_1 = lstExecFull_1[i];
                        StructNxLib.EXEC_INFO_SNAP oExecSnap = new EXEC_INFO_SNAP();
                        oExecSnap.ExecID = oExec_1.ExecID;
                        oExecSnap.Email = oExec_1.Email;
                        oExecSnap.Name = oExec_1.Name;
                        oExecSnap.oType = oExec_1.oRole;

                        // ht_Exec_Info maps ExecID to EXEC_INFO_SNAP. Only the first snapshot for
                        // a given ExecID is stored.
                        if (!ht_Exec_Info.Contains(oExecSnap.ExecID))
                            ht_Exec_Info.Add(oExecSnap.ExecID, oExecSnap);

                        // Each PRIME_ADMIN row overwrites the previous one, so when several exist
                        // the last row read wins.
                        if(oExec_1.oRole == EXEC_ROLE_TYPE.PRIME_ADMIN)
                            PrimeAdminID = oExec_1.ExecID;  

                    }

                    // initialize the master, sub master permit

                    List<StructNxLib.EXEC_DEPT_MASTER> lstDeptMaster = GET_EXECH_MASTER("",0);
                    // The call above passes MasterID 0, so the loop covers every master row in
                    // tbl_EC_Master.
                    for(int enc_0 =0; enc_0 <lstDeptMaster.Count; enc_0++)
                    {
                        StructNxLib.EXEC_DEPT_MASTER oMasterEnc = lstDeptMaster[enc_0];
                        // ht_Master_Permit maps MasterID to its EXEC_DEPT_MASTER.
                        // GET_HIER_DEFAULT_ROLES and the executive fetches read master names from
                        // it.
                        if (!ht_Master_Permit.Contains(oMasterEnc.MasterID))
                            ht_Master_Permit.Add(oMasterEnc.MasterID , oMasterEnc);
                        // Passing this MasterID with SubMasterID 0 returns every sub master under
                        // this one master.
                        List<StructNxLib.EXEC_DEPT_MASTER_SUB> lstDeptMasterSub = GET_EXECH_SUB_MASTER("", oMasterEnc.MasterID, 0);
                        for (int enc_1 = 0; enc_1 < lstDeptMasterSub.Count; enc_1++)
                        {
                            StructNxLib.EXEC_DEPT_MASTER_SUB oDeptMasterSub = lstDeptMasterSub[enc_1];
                            // ht_Sub_Permit is a flat map from SubMasterID to sub master across
                            // all masters. Only this constructor fills it; the sub master add and
                            // delete methods do not touch it.
                            if (!ht_Sub_Permit.Contains(oDeptMasterSub.SubMasterID))
                                ht_Sub_Permit.Add(oDeptMasterSub.SubMasterID, oDeptMasterSub);

                            // ht_Master_Sub_Permit is two-level: MasterID maps to an inner
                            // Hashtable of SubMasterID to sub master. A master gets a key only
                            // once it has at least one sub master, so masters without sub masters
                            // have no entry here.
                            if(!ht_Master_Sub_Permit.Contains(oMasterEnc.MasterID))
                            {
                                Hashtable htSub = new Hashtable();
                                htSub.Add(oDeptMasterSub.SubMasterID, oDeptMasterSub);
                                ht_Master_Sub_Permit.Add(oMasterEnc.MasterID, htSub);
                            }
                            else
                            {
                                // The inner table is a reference, so the write-back below stores
                                // the same object again and changes nothing further.
                                Hashtable htSub = (Hashtable)ht_Master_Sub_Permit[oMasterEnc.MasterID];
                                if (!htSub.Contains(oDeptMasterSub.SubMasterID))
                                    htSub.Add(oDeptMasterSub.SubMasterID, oDeptMasterSub);
                                else
                                    htSub[oDeptMasterSub.SubMasterID] = oDeptMasterSub;

                                ht_Master_Sub_Permit[oMasterEnc.MasterID] = htSub;

                            }

                        }
                    }

                    // Runs after the master cache is filled so each role's permits can carry
                    // master names. EXECUTIVE_FRAMEWORK_DEF expands to the PRIME_ADMIN and
                    // ADMIN_DIRECTOR entries.
                    List<StructNxLib.EXECUTIVE_HIER_GET> lstExecutiveHier = GET_HIER_DEFAULT_ROLES(EXEC_ROLE_TYPE.EXECUTIVE_FRAMEWORK_DEF);
                    for (int hi = 0; hi < lstExecutiveHier.Count; hi++)
                    {
                        StructNxLib.EXECUTIVE_HIER_GET odata_1 = lstExecutiveHier[hi];
                        // Keyed by the role's integer value, and the first entry for each role is
                        // kept. For example, PRIME_ADMIN and ADMIN_DIRECTOR give two keys.
                        int RoleType = (int)odata_1.oRole;
                        if(!ht_Role_Permit.Contains(RoleType))
                            ht_Role_Permit.Add(RoleType, odata_1);

                    }
                    


                }

            }
            catch (Exception exec)
            {
                // Any exception above ends setup here; caches filled before the failure stay as
                // they are.
                oLogMsg.logMsg("ExecutiveLib " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

        }


        /// <summary>
        /// Replaces oConnection with a fresh connection built from connString and opens it. Every
        /// public data method calls it when State is not Open. A failure is only logged, so the
        /// caller's next command throws and that caller's catch handles it.
        /// </summary>
        void InitializeDB()
        {


            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ", LogItemSeverity.DEBUG);

            }
            catch (Exception err)
            {
                oLogMsg.logMsg("InitializeDB: " + err.Message.ToString(), LogItemSeverity.ERROR);


            }



        }

        /// <summary>
        /// Builds an 8-character password using the cryptographic random number generator, drawing
        /// each character from a fixed source string.
        /// </summary>
        private string GENERATE_PWD()
        {

            string src = "COSMWALETNSG@213564";
            char[] chars = new char[8];
            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] buf = new byte[4];
                for (int i = 0; i < chars.Length; i++)
                {
                    random.GetBytes(buf);
                    // Each pass reads a new 32-bit value and takes it modulo the source length, so
                    // the index always falls between 0 and Length-1. For example, with a length of
                    // 19, a value of 41 gives 41 % 19 = 3, the fourth character.
                    chars[i] = src[(int)(BitConverter.ToUInt32(buf, 0) % (uint)src.Length)];
                }
            }
            // Lower-casing changes only the letters; digits and symbols stay as they are. The
            // lower-case result is what ADD_EXECUTVE stores and mails, so the login comparison
            // must use this exact text.
            return new string(chars).ToLower();
        }

        // mails a new executive the generated password, by the LOGIN_CREDENTIALS template VerificationAPI uses
        private void MAIL_EXEC_PWD(StructNxLib.EXECUTIVE_INFO oExec, string GenPwd)
        {
            // The executive's email is the only recipient.
            MAILER_PARAM oMailerParam = new MAILER_PARAM();
            oMailerParam.lstTo = new List<String> { oExec.Email };
            // Each placeholder key is paired with the executive's name, email or the generated
            // password in plain text.
            oMailerParam.htTemplate = new Hashtable { { "[#User_Name]", oExec.Name }, { "[#Email]", oExec.Email }, { "[#Pass]", GenPwd } };
            oMailerParam.MailType = "LOGIN_CREDENTIALS";
            oMailerParam.Dealer = 1001;
            // The mailer builds and sends the message; any exception it throws reaches the calling
            // add method's catch after the executive row already exists.
            oMailerObj.MAKE_EMAIL(oMailerParam);
        }


        #region "EXECUTIVE MASTER"

        /// <summary>
        /// Inserts a master whose name is not already in use and caches it. Result is true only
        /// when a new row is written.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_EXECH_MASTER(StructNxLib.EXEC_DEPT_MASTER oExecMaster)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {

                // A null request returns Result false with no MSG_USER and no log entry.
                if (oExecMaster == null)
                    return oRet;
                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Uniqueness is checked on the Master name text, not on the id.
                string SQLQuery = "Select count(*) from tbl_EC_Master with (nolock) where Master = @Master ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@Master", Convert.ToString(oExecMaster.Master));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));

                        }

                    }


                }

                // A count of zero means the name is free. count(*) always returns one row, so
                // n_Count is always set from it.
                if (n_Count <= 0)
                {
                    // Both statements run as one batch; ExecuteScalar returns the SELECT
                    // @@IDENTITY value, which is the id of the row just inserted.
                    string sqlString = "Insert into  tbl_EC_Master ([Master], [Status]) values (@Master, @Status); SELECT @@IDENTITY as MasterID";
                    using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                    {
                        ocmd.Parameters.Add("@Master", Convert.ToString(oExecMaster.Master));
                        ocmd.Parameters.Add("@Status", Convert.ToInt32(oExecMaster.oEnable));

                        // The new id is written back onto the caller's object, and that same
                        // object goes into the cache, so later status changes made through
                        // UPDATE_EXECH_MASTER are visible through the caller's reference too.
                        oExecMaster.MasterID = Convert.ToInt32(ocmd.ExecuteScalar());
                        // No ht_Master_Sub_Permit entry is created here; that happens when the
                        // first sub master is added under this id.
                        ht_Master_Permit[oExecMaster.MasterID] = oExecMaster;
                        oRet.Result = true;
                        oRet.MSG_USER = "Master been added successfully ";
                        oLogMsg.logMsg("ADD_EXECH_MASTER: Master been added successfully"  , LogItemSeverity.ERROR);
                    }
                }
                else
                {
                    // Duplicate name: Result false with a message for the user.
                    oRet.Result = false;
                    oRet.MSG_USER = "Master been already added";
                    oLogMsg.logMsg("ADD_EXECH_MASTER: Source already exists " , LogItemSeverity.ERROR);
                }
             }
            catch(Exception exec)
            {
                // On an exception Result stays false and MSG_USER is not set.
                oLogMsg.logMsg("ADD_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;    

        }

        /// <summary>
        /// Changes only the Status of an existing master, found by MasterID, in the table and in
        /// ht_Master_Permit.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_EXECH_MASTER(StructNxLib.EXEC_DEPT_MASTER_STATUS oMasterStat)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {

                // A null request returns Result false with no message.
                if (oMasterStat == null)
                    return oRet;
                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Existence is checked by id before the update so a missing id can be reported
                // with a message.
                string SQLQuery = "Select count(*) from tbl_EC_Master with (nolock) where EC_MasterID = @EC_MasterID ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@EC_MasterID", Convert.ToInt32(oMasterStat.MasterID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));
                        }
                    }
                }

                // Only a positive count reaches the update; otherwise "No such id exists" is
                // returned.
                if (n_Count > 0)
                {
                   string Query = "Update tbl_EC_Master set [Status] = @Status where EC_MasterID = @EC_MasterID ";
                    using (SqlCommand ocmd = new SqlCommand(Query, oConnection))
                    {
                        ocmd.Parameters.Add("@EC_MasterID", Convert.ToInt32(oMasterStat.MasterID));
                        ocmd.Parameters.Add("@Status", Convert.ToInt32(oMasterStat.oEnable));
                        ocmd.ExecuteNonQuery();
                        // The cast-and-assign compiles only because EXEC_DEPT_MASTER is a class,
                        // so the cached object itself is changed. A master missing from the cache
                        // is updated in the table only.
                        if (ht_Master_Permit.Contains(oMasterStat.MasterID))
                            ((EXEC_DEPT_MASTER)ht_Master_Permit[oMasterStat.MasterID]).oEnable = oMasterStat.oEnable;
                        oRet.Result = true;
                        oRet.MSG_USER = "Master Status Updated ";
                        oLogMsg.logMsg("UPDATE_EXECH_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                    }

                }
                else
                {
                    oRet.Result = false;
                    oRet.MSG_USER = "No such id exists ";
                    oLogMsg.logMsg("UPDATE_EXECH_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                }
            }
            catch (Exception exec)
            {
                // On an exception Result stays false, and the update may or may not have been
                // applied depending on which step failed.
                oLogMsg.logMsg("UPDATE_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Deletes one master row by MasterID and drops it from ht_Master_Permit. Sub master rows
        /// and ht_Master_Sub_Permit entries under that id are not touched here. Because
        /// GET_EXECH_SUB_MASTER joins sub masters to masters, such sub masters stop appearing
        /// there.
        /// </summary>
        public StructNxLib.Ret_BOOL DEL_EXECH_MASTER(string Key, int MasterID)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {
                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Existence check by id, the same pattern as the update.
                string SQLQuery = "Select count(*) from tbl_EC_Master with (nolock) where EC_MasterID = @EC_MasterID ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@EC_MasterID", Convert.ToInt32(MasterID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));
                        }
                    }
                }

                if (n_Count > 0)
                {
                    string Query = "DELETE FROM tbl_EC_Master where EC_MasterID = @EC_MasterID ";
                    using (SqlCommand ocmd = new SqlCommand(Query, oConnection))
                    {
                        ocmd.Parameters.Add("@EC_MasterID", Convert.ToInt32(MasterID));
                        ocmd.ExecuteNonQuery();
                        // Remove does nothing when the key is absent, so a master that was never
                        // cached is still deleted from the table.
                        ht_Master_Permit.Remove(MasterID);
                        oRet.Result = true;
                        oRet.MSG_USER = "Master deleted successfully ";
                        oLogMsg.logMsg("DEL_EXECH_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                    }

                }
                else
                {
                    oRet.Result = false;
                    oRet.MSG_USER = "No such id exists ";
                    oLogMsg.logMsg("DEL_EXECH_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);

                }

            }
            catch(Exception exec)
            {
                oLogMsg.logMsg("DEL_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Returns the master with the given id, or every master when MasterID is 0 or negative.
        /// The result is built fresh from the table, not from the cache.
        /// </summary>
        public List<StructNxLib.EXEC_DEPT_MASTER> GET_EXECH_MASTER(string Key, int MasterID)
        {
            List<StructNxLib.EXEC_DEPT_MASTER> lstExecMaster = new List<EXEC_DEPT_MASTER>();

            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                string sqlString = " Select [EC_MasterID], [Master], [Status] from [dbo].[tbl_EC_Master] with(nolock) ";

                // The filter is added only for a positive id; for example, 0 returns all rows.
                if (MasterID > 0)
                    sqlString += " where [EC_MasterID] = @Master";

                using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                {

                    // The parameter is sent even when no filter was appended; the query simply
                    // does not reference it then.
                    ocmd.Parameters.Add("@Master", Convert.ToInt32(MasterID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        while (odr.Read())
                        {
                            // Rows with a NULL id are skipped.
                            if (!odr.IsDBNull(0))
                            {
                                StructNxLib.EXEC_DEPT_MASTER oMaster = new StructNxLib.EXEC_DEPT_MASTER();
                                oMaster.MasterID = Convert.ToInt32(odr.GetValue(0));
                                oMaster.Master = Convert.ToString(odr.GetValue(1));
                                // The stored Status integer is cast to ENABLE_DISABLE as-is, with
                                // no check that it names a defined member.
                                oMaster.oEnable = (StructNxLib.ENABLE_DISABLE) Convert.ToInt32(odr.GetValue(2));
                                lstExecMaster.Add(oMaster);

                            }

                        }


                    }

                }

            }
            catch (Exception err)           {

                // On an exception the list holds whatever rows were read before it, possibly none.
                oLogMsg.logMsg("GET_EXECH_MASTER: " + err.Message.ToString(), LogItemSeverity.ERROR);


            }

            return lstExecMaster;

        }


        /// <summary>
        /// Inserts a sub master under an existing MasterID together with its five default
        /// permission flags, then caches it under that master.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_EXEC_SUB_MASTER(StructNxLib.EXEC_DEPT_MASTER_SUB oExecSub)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {

                // A null request returns Result false with no message.
                if (oExecSub == null)
                    return oRet;
                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Uniqueness is per master: the same SubMaster name may exist under two different
                // masters, but not twice under one.
                string SQLQuery = "Select count(*) from tbl_EC_SubMaster with (nolock) where [MasterID] = @MasterID and [SubMaster] = @SubMaster";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@MasterID", Convert.ToInt32(oExecSub.MasterID));
                    ocmd.Parameters.Add("@SubMaster", Convert.ToString(oExecSub.SubMaster));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));

                        }

                    }


                }

                if (n_Count <= 0)
                {
                    // The five flags are stored as integers in Add, Edit, Access, Delete and
                    // AccessAll. oPermit must be set; otherwise the exception is thrown before the
                    // insert and Result stays false.
                    string sqlString = "Insert into tbl_EC_SubMaster ([MasterID], [SubMaster], [Add], [Edit], [Access], [Delete], [AccessAll]) values (@MasterID, @SubMaster, @Add, @Edit, @Access, @Delete, @AccessAll); SELECT @@IDENTITY as SubMasterID";
                    using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                    {
                        ocmd.Parameters.Add("@MasterID", Convert.ToInt32(oExecSub.MasterID));
                        ocmd.Parameters.Add("@SubMaster", Convert.ToString(oExecSub.SubMaster));
                        ocmd.Parameters.Add("@Add", Convert.ToInt32(oExecSub.oPermit.Add));
                         ocmd.Parameters.Add("@Edit", Convert.ToInt32(oExecSub.oPermit.Edit));
                        ocmd.Parameters.Add("@Access", Convert.ToInt32(oExecSub.oPermit.Access));
                        ocmd.Parameters.Add("@Delete", Convert.ToInt32(oExecSub.oPermit.Delete));
                        ocmd.Parameters.Add("@AccessAll", Convert.ToInt32(oExecSub.oPermit.Access_All));

                        // The batch's SELECT @@IDENTITY returns the new sub master id.
                        object objLastID = ocmd.ExecuteScalar();

                        oRet.Result = true;
                        oRet.MSG_USER = "Sub Master been added successfully ";
                        oLogMsg.logMsg("ADD_EXEC_SUB_MASTER: Sub Master been added successfully", LogItemSeverity.ERROR);

                        // MasterID is copied out and written back unchanged; only SubMasterID is
                        // new on the caller's object.
                        int TMasterID = oExecSub.MasterID;
                        int TSubMasterID = Convert.ToInt32(objLastID);
                        oExecSub.SubMasterID = TSubMasterID;
                        oExecSub.MasterID = TMasterID;


                        // The first sub master under a master creates its inner table, which is
                        // also what gives the master a key in ht_Master_Sub_Permit. Later sub
                        // masters are added to the existing inner table, or replace an entry with
                        // the same id.
                        if(!ht_Master_Sub_Permit.Contains(TMasterID))
                        {
                            Hashtable htSub = new Hashtable();
                            htSub.Add(TSubMasterID, oExecSub);
                            ht_Master_Sub_Permit.Add(TMasterID, htSub);
                        }
                        else
                        {
                            Hashtable htSub = (Hashtable)ht_Master_Sub_Permit[TMasterID];
                            if (!htSub.Contains(TSubMasterID))
                                htSub.Add(TSubMasterID, oExecSub);
                            else
                                htSub[TSubMasterID] = oExecSub;

                            ht_Master_Sub_Permit[TMasterID] = htSub;
                        }

                    }
                }
                else
                {
                    oRet.Result = false;
                    oRet.MSG_USER = "Sub Master been already added";
                    oLogMsg.logMsg("ADD_EXECH_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                }
            }
            catch (Exception exec)
            {
                // On an exception Result stays false. If the failure comes after ExecuteScalar,
                // the row exists in the table but is not cached.
                oLogMsg.logMsg("ADD_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Replaces the five flags of one sub master in tbl_EC_SubMaster and, where possible, in
        /// ht_Master_Sub_Permit. ADD_EXECUTVE copies flags from that cache, so the cache copy is
        /// what new executives receive.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_EXECH_SUB_PERMIT(StructNxLib.EXEC_SUB_PERMIT oExecStat)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {

                // A null request returns Result false with no message.
                if (oExecStat == null)
                    return oRet;
                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Existence is checked by SubMasterID alone; the MasterID in the request is not
                // part of this check.
                string SQLQuery = "Select count(*) from tbl_EC_SubMaster with (nolock) where EC_SubMasterID = @EC_SubMasterID ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@EC_SubMasterID", Convert.ToInt32(oExecStat.SubMasterID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));
                        }
                    }
                }

                if (n_Count > 0)
                {
                    // The update is keyed only by EC_SubMasterID, so it succeeds even if the
                    // request's MasterID is wrong.
                    string Query = "Update tbl_EC_SubMaster set [Add] = @Add, [Edit] = @Edit, [Access] = @Access, [Delete] = @Delete, AccessAll = @AccessAll where EC_SubMasterID = @EC_SubMasterID ";
                    using (SqlCommand ocmd = new SqlCommand(Query, oConnection))
                    {
                        ocmd.Parameters.Add("@Add", Convert.ToInt32(oExecStat.oPermit.Add));
                        ocmd.Parameters.Add("@Edit", Convert.ToInt32(oExecStat.oPermit.Edit));
                        ocmd.Parameters.Add("@Access", Convert.ToInt32(oExecStat.oPermit.Access));
                        ocmd.Parameters.Add("@Delete", Convert.ToInt32(oExecStat.oPermit.Delete));
                        ocmd.Parameters.Add("@EC_SubMasterID", Convert.ToInt32(oExecStat.SubMasterID));
                        ocmd.Parameters.Add("@AccessAll", Convert.ToInt32(oExecStat.oPermit.Access_All));
                        ocmd.ExecuteNonQuery();

                        int nMasterID = oExecStat.MasterID;
                        int nSubMasterID = oExecStat.SubMasterID;

                        // The cache is found through the request's MasterID. If that is not the
                        // sub master's real master, the table changes but the cached flags stay
                        // old until the next restart.
                        if (ht_Master_Sub_Permit.Contains(nMasterID))
                        {
                            Hashtable htSub = (Hashtable)ht_Master_Sub_Permit[nMasterID];
                            if (htSub.Contains(nSubMasterID))
                            {
                                StructNxLib.EXEC_DEPT_MASTER_SUB oSubMasterObj = (EXEC_DEPT_MASTER_SUB)htSub[nSubMasterID];
                                // The whole permit object is replaced with the caller's instance,
                                // so the cache now shares that reference with the caller.
                                oSubMasterObj.oPermit = oExecStat.oPermit; 
                                htSub[nSubMasterID] = oSubMasterObj;
                            }
                            ht_Master_Sub_Permit[nMasterID] = htSub;
 
                        }

                        oRet.Result = true;
                        oRet.MSG_USER = "Sub Master Permit Updated ";
                        oLogMsg.logMsg("UPDATE_EXECH_SUB_PERMIT: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                    }

                }
                else
                {
                    oRet.Result = false;
                    oRet.MSG_USER = "No such id exists ";
                    oLogMsg.logMsg("UPDATE_EXECH_SUB_PERMIT: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                }
            }
            catch (Exception exec)
            {
                // On an exception Result stays false and the table and cache may disagree.
                oLogMsg.logMsg("UPDATE_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Deletes one sub master row by SubMasterID. MasterID is used only to find the cache entry
        /// to remove.
        /// </summary>
        public StructNxLib.Ret_BOOL DEL_EXECH_SUB_MASTER(string Key , int MasterID, int SubMasterID)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {
                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Existence is checked by SubMasterID alone.
                string SQLQuery = "Select count(*) from tbl_EC_SubMaster with (nolock) where EC_SubMasterID = @EC_SubMasterID ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@EC_SubMasterID", Convert.ToInt32(SubMasterID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));
                        }
                    }
                }

                if (n_Count > 0)
                {
                    string Query = "DELETE FROM tbl_EC_SubMaster where EC_SubMasterID = @EC_SubMasterID ";
                    using (SqlCommand ocmd = new SqlCommand(Query, oConnection))
                    {
                        ocmd.Parameters.Add("@EC_SubMasterID", Convert.ToInt32(SubMasterID));
                        ocmd.ExecuteNonQuery();
                        oRet.Result = true;
                        oRet.MSG_USER = "Deleted Sub master successfully ";
                        oLogMsg.logMsg("DEL_EXECH_SUB_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);

                        int nMasterID = MasterID;
                        int nSubMasterID = SubMasterID;
                        // A wrong MasterID leaves the deleted sub master in the cache, while the
                        // table row is already gone.
                        if (ht_Master_Sub_Permit.Contains(nMasterID))
                        {
                            Hashtable htSub = (Hashtable)ht_Master_Sub_Permit[nMasterID];
                            if (htSub.Contains(nSubMasterID))
                                htSub.Remove(nSubMasterID);

                            // An emptied inner table is removed so that a master key exists only
                            // while the master has sub masters, matching how the constructor
                            // builds the cache.
                            if (htSub.Count > 0)
                                ht_Master_Sub_Permit[nMasterID] = htSub;
                            else
                                ht_Master_Sub_Permit.Remove(nMasterID);

                        }

                    }

                }
                else
                {
                    oRet.Result = false;
                    oRet.MSG_USER = "No such id exists ";
                    oLogMsg.logMsg("DEL_EXECH_SUB_MASTER: " + oRet.MSG_USER, LogItemSeverity.ERROR);

                }

            }
            catch (Exception exec)
            {
                oLogMsg.logMsg("DEL_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Reads sub masters joined to their master's name. The filters nest: (k, 0, 7) returns
        /// every sub master, because SubMasterID is ignored without a MasterID; (k, 3, 0) returns
        /// all under master 3; (k, 3, 7) returns sub master 7 only if it belongs to master 3.
        /// </summary>
        public List<StructNxLib.EXEC_DEPT_MASTER_SUB> GET_EXECH_SUB_MASTER(string Key ,int MasterID , int SubMasterID)
        {
            List<StructNxLib.EXEC_DEPT_MASTER_SUB> lstExecMaster = new List<EXEC_DEPT_MASTER_SUB>();

            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                string sqlString = " Select oSubMaster.[EC_SubMasterID], oSubMaster.[MasterID], oSubMaster.[SubMaster], oSubMaster.[Add], oSubMaster.[Edit], oSubMaster.[Access], oSubMaster.[Delete], oSubMaster.AccessAll, ";
                       // Inner join: a sub master whose master row is gone does not appear.
                       sqlString += " oMaster.[Master] from tbl_EC_SubMaster oSubMaster with (nolock), tbl_EC_Master oMaster with (nolock) where oSubMaster.MasterID = oMaster.EC_MasterID";

                if (MasterID > 0)
                {
                    sqlString += " and oSubMaster.[MasterID] = @MasterID";
                    if (SubMasterID > 0)
                        sqlString += " and oSubMaster.[EC_SubMasterID] = @EC_SubMasterID";
                }


                using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                {
                    // Parameters are added in exactly the cases where the matching filter text was
                    // appended.
                    if (MasterID > 0)
                    {
                        ocmd.Parameters.Add("@MasterID", Convert.ToInt32(MasterID));
                        if (SubMasterID > 0)
                            ocmd.Parameters.Add("@EC_SubMasterID", Convert.ToInt32(SubMasterID));
                    }

                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        while (odr.Read())
                        {
                            // Rows with a NULL id are skipped.
                            if (!odr.IsDBNull(0))
                            {
                                StructNxLib.EXEC_DEPT_MASTER_SUB oMaster = new StructNxLib.EXEC_DEPT_MASTER_SUB();
                                // A fresh EXEC_PERMIT is created for each row so no two results
                                // share flag objects.
                                oMaster.oPermit = new EXEC_PERMIT();    
                                oMaster.SubMasterID = Convert.ToInt32(odr.GetValue(0));
                                oMaster.MasterID = Convert.ToInt32(odr.GetValue(1));
                                oMaster.SubMaster = Convert.ToString(odr.GetValue(2));
                                oMaster.oPermit.Add = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(3));
                                oMaster.oPermit.Edit = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(4));
                                oMaster.oPermit.Access = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(5));
                                oMaster.oPermit.Delete = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(6));
                                oMaster.oPermit.Access_All = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(7));
                                oMaster.Master = Convert.ToString(odr.GetValue(8));
                                lstExecMaster.Add(oMaster);
 

                            }

                        }


                    }

                }

            }
            catch (Exception err)
            {

                // On an exception the list holds the rows read before it.
                oLogMsg.logMsg("GET_EXECH_SUB_MASTER: " + err.Message.ToString(), LogItemSeverity.ERROR);


            }

            return lstExecMaster;

        }


        /// <summary>
        /// Looks up the cached snapshot only; no query is made. An unknown id returns a new,
        /// unfilled snapshot rather than null.
        /// </summary>
        public StructNxLib.EXEC_INFO_SNAP GET_EXEC_INFO_BY_ID(int Exec)
        {
            StructNxLib.EXEC_INFO_SNAP oExInfo = new EXEC_INFO_SNAP();
            try
            {

                if(ht_Exec_Info.Contains(Exec))
                    oExInfo = (EXEC_INFO_SNAP)ht_Exec_Info[Exec];   
 
            }
            catch (Exception err)
            {

                oLogMsg.logMsg("GET_EXEC_INFO_BY_ID: " + err.Message.ToString(), LogItemSeverity.ERROR);


            }
            return oExInfo;

        }



        #endregion



        #region "EXECUTIVE ACCOUNT FUNCTIONALITY"

        /// <summary>
        /// Creates an executive with a unique email and a generated password, mails the password,
        /// caches a snapshot, then saves permits via ADD_EXEC_PERMIT. Result becomes true once the
        /// row is inserted, even if mailing succeeds but saving permits fails afterwards.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_EXECUTVE(StructNxLib.EXECUTIVE_INFO oExec)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {
                // A null request returns Result false with no message.
                if (oExec == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

 

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                // Email must be unused across all executives; any existing row blocks the insert.
                string SQLQuery = "Select count(*) from tbl_EC_Exec with (nolock) where Email = @Email ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@Email", Convert.ToString(oExec.Email));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));
                        }
                    }
                }

                if (n_Count <= 0)
                {
                    // A null lstPermit is rejected with a message. An empty list is accepted and
                    // handled further down.
                    if (oExec.lstPermit != null)
                    {
                        string ReserveInfo1 = "";
                        string ReserveInfo2 = "";
                        string ReserveInfo3 = "";

                        // Null reserve fields are stored as empty strings.
                        if (oExec.Reserve1 != null)
                            ReserveInfo1 = oExec.Reserve1;
                        if (oExec.Reserve2 != null)
                            ReserveInfo2 = oExec.Reserve2;
                        if (oExec.Reserve3 != null)
                            ReserveInfo3 = oExec.Reserve3;
                        string RefCode = "";
                        
                        // Generated before the insert so the same value is both stored and mailed.
                        string GenPwd = GENERATE_PWD();




                        // CreatedOn is the UTC time taken at the start of the method. The trailing
                        // SELECT @@IDENTITY makes ExecuteScalar return the new ExecID.
                        string sqlString = "Insert into tbl_EC_Exec ( [ExecName], [Email], [Phone], [Country], [Status], [Password], [Code], [CreatedOn], Reserve1, Reserve2,Reserve3, [Type], [CreatedBy] ) values (@ExecName, @Email, @Phone, @Country, @Status, ";
                        sqlString += " @Password, @Code, @CreatedOn, @Reserve1, @Reserve2, @Reserve3, @Type, @CreatedBy); SELECT @@IDENTITY as AccountTypeId";

                        using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                        {

                            ocmd.Parameters.Add("@ExecName", Convert.ToString(oExec.Name));
                            ocmd.Parameters.Add("@Phone", Convert.ToString(oExec.Phone));
                            ocmd.Parameters.Add("@Email", Convert.ToString(oExec.Email));
                            ocmd.Parameters.Add("@Country", Convert.ToString(oExec.Country));
                            ocmd.Parameters.Add("@Status", Convert.ToInt32(oExec.Status));
                            ocmd.Parameters.Add("@Password", Convert.ToString(GenPwd));
                            ocmd.Parameters.Add("@Code", Convert.ToString(RefCode));
                            ocmd.Parameters.Add("@CreatedOn", currentTime);
                            ocmd.Parameters.Add("@Reserve1", Convert.ToString(ReserveInfo1));
                            ocmd.Parameters.Add("@Reserve2", Convert.ToString(ReserveInfo2));
                            ocmd.Parameters.Add("@Reserve3", Convert.ToString(ReserveInfo3));
                            ocmd.Parameters.Add("@Type", Convert.ToInt32(oExec.oRole));
                            // CreatedBy is stored as supplied here. For prime admins and directors
                            // it is overwritten with their own id further down.
                            ocmd.Parameters.Add("@CreatedBy", Convert.ToInt32(oExec.CreatedBy));


                            object objLastID = ocmd.ExecuteScalar();

                            int nExecID = Convert.ToInt32(objLastID);
                            oRet.Result = true;
                            oRet.MSG_USER = "Exective added successfully ";
                            oLogMsg.logMsg("ADD_EXECUTVE: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                            // The mail is sent before permits are saved. An exception from the
                            // mailer skips the cache and permit steps, but the row already exists.
                            MAIL_EXEC_PWD(oExec, GenPwd);


                            StructNxLib.EXEC_INFO_SNAP oExecSnap = new EXEC_INFO_SNAP();
                            oExecSnap.ExecID = nExecID;
                            oExecSnap.Email = oExec.Email;
                            oExecSnap.Name = oExec.Name;
                            oExecSnap.oType = oExec.oRole;

                            // Caching lets VALIDATE_EXEC_EXIST and GET_EXEC_INFO_BY_ID recognise
                            // the new executive without a restart.
                            if (!ht_Exec_Info.Contains(oExecSnap.ExecID))
                                ht_Exec_Info.Add(oExecSnap.ExecID, oExecSnap);

                            StructNxLib.EXEC_USER_MASTER_SUB oUserMasterSub = new EXEC_USER_MASTER_SUB();
                            oUserMasterSub.UserID = nExecID;
                            oUserMasterSub.oPermit = new List<EXEC_DEPT_MASTER_SUB>();

                            // One EXEC_USER_MASTER_PR is built per requested master, then the set
                            // is saved in one ADD_EXEC_PERMIT call.
                            StructNxLib.EXEC_USER_PR oPermit = new EXEC_USER_PR();
                            oPermit.UserID = nExecID;
                            oPermit.oMasterPermit = new List<EXEC_USER_MASTER_PR>();
                            oLogMsg.logMsg("ADD_EXECUTVE: Permit count " + oExec.lstPermit.Count.ToString(), LogItemSeverity.ERROR);

                            bool HasPermit = false;
                            if (oExec.lstPermit != null)
                            {
                                if (oExec.lstPermit.Count > 0)
                                    HasPermit = true;
                            }

                            if (HasPermit)
                            {
                                for (int exec = 0; exec < oExec.lstPermit.Count; exec++)
                                {
                                    StructNxLib.EXEC_PERMITs oData_perm_1 = oExec.lstPermit[exec];

                                    // construct master info
                                    StructNxLib.EXEC_USER_MASTER_PR oMasterRo = new EXEC_USER_MASTER_PR();
                                    oMasterRo.MasterID = oData_perm_1.MasterID;
                                    oMasterRo.oSubMasterPermit = new List<EXEC_DEPT_MASTER_SUB_PR>();

                                    // A master with no cached sub masters still gets an entry with
                                    // an empty list. ADD_EXEC_PERMIT then clears any existing rows
                                    // for that master and inserts none.
                                    if (ht_Master_Sub_Permit.Contains(oData_perm_1.MasterID))
                                    {
                                        Hashtable htSub = (Hashtable)ht_Master_Sub_Permit[oData_perm_1.MasterID];
                                        for (int srt = 0; srt < oData_perm_1.SubMasters.Count; srt++)
                                        {
                                            int SubMasterID = oData_perm_1.SubMasters[srt];
                                            // Requested SubMasterIDs that are not cached under
                                            // this master are skipped without any message. The
                                            // flags come from the sub master's cached defaults;
                                            // the request chooses only which sub masters.
                                            if (htSub.Contains(SubMasterID))
                                            {
                                                StructNxLib.EXEC_DEPT_MASTER_SUB oSubMaster = (StructNxLib.EXEC_DEPT_MASTER_SUB)htSub[SubMasterID];
                                                StructNxLib.EXEC_DEPT_MASTER_SUB_PR oSubMasterPr = new EXEC_DEPT_MASTER_SUB_PR();
                                                oSubMasterPr.SubMasterID = SubMasterID;
                                                oSubMasterPr.SubMaster = oSubMaster.SubMaster;
                                                oSubMasterPr.oPermit = oSubMaster.oPermit;
                                                oMasterRo.oSubMasterPermit.Add(oSubMasterPr);

                                            }
                                        }


                                    }

                                    oPermit.oMasterPermit.Add(oMasterRo);

                                }
                            }
                            else
                            {
                                // An empty permit list for a PRIME_ADMIN takes that role's
                                // defaults from tbl_EC_Hier_Permit. For other roles an empty list
                                // saves no permits at all.
                                if (oExec.oRole == EXEC_ROLE_TYPE.PRIME_ADMIN)
                                {
                                    // The newest prime admin created this way replaces any earlier
                                    // PrimeAdminID.
                                    PrimeAdminID = nExecID;
                                    List<StructNxLib.EXECUTIVE_HIER_GET> lstExecutiveHier = GET_HIER_DEFAULT_ROLES(EXEC_ROLE_TYPE.PRIME_ADMIN);
                                    // A single role yields exactly one entry unless
                                    // GET_HIER_DEFAULT_ROLES failed and returned an empty list. In
                                    // that case this index throws, and the catch logs it after the
                                    // row and the mail are already done.
                                    StructNxLib.EXECUTIVE_HIER_GET odata_1 = lstExecutiveHier[0];
                                    if(odata_1.lstPermit != null)
                                    {
                                        for(int m_perm=0; m_perm <odata_1.lstPermit.Count; m_perm++)
                                        {
                                            StructNxLib.EXEC_PERMIT_RO oData_perm_1 = odata_1.lstPermit[m_perm];
                                            StructNxLib.EXEC_USER_MASTER_PR oMasterRo = new EXEC_USER_MASTER_PR();
                                            oMasterRo.MasterID = oData_perm_1.MasterID;
                                            oMasterRo.oSubMasterPermit = new List<EXEC_DEPT_MASTER_SUB_PR>();
                                            // This needs each default master to be in
                                            // ht_Master_Permit. Otherwise GET_HIER_DEFAULT_ROLES
                                            // leaves SubMasters unset and reading Count throws.
                                            for(int len_m =0; len_m <oData_perm_1.SubMasters.Count; len_m++)
                                            {
                                                StructNxLib.EXEC_SUB_PERMIT_RO oSubMaster = oData_perm_1.SubMasters[len_m];

                                                StructNxLib.EXEC_DEPT_MASTER_SUB_PR oSubMasterPr = new EXEC_DEPT_MASTER_SUB_PR();
                                                oSubMasterPr.SubMasterID = oSubMaster.SubMasterID;
                                                oSubMasterPr.SubMaster = oSubMaster.SubMaster;
                                                // The flags are copied field by field from the
                                                // read-only record into a new EXEC_PERMIT in the
                                                // shape ADD_EXEC_PERMIT expects.
                                                oSubMasterPr.oPermit = new EXEC_PERMIT();
                                                oSubMasterPr.oPermit.Access = oSubMaster.Access;    
                                                oSubMasterPr.oPermit.Access_All = oSubMaster.AccessAll;
                                                oSubMasterPr.oPermit.Add = oSubMaster.Add;
                                                oSubMasterPr.oPermit.Delete = oSubMaster.Delete;    
                                                oSubMasterPr.oPermit.Edit = oSubMaster.Edit;    
                                                oMasterRo.oSubMasterPermit.Add(oSubMasterPr);
 


                                            }
        
                                            oPermit.oMasterPermit.Add(oMasterRo);
                                        }   
                                    }
                                }

                            }
 

                            oLogMsg.logMsg("ADD_EXECUTVE: Permit Master count " + oPermit.oMasterPermit.Count.ToString(), LogItemSeverity.ERROR);
                            // ADD_EXEC_PERMIT reports true only if at least one permit row was
                            // inserted.
                            StructNxLib.Ret_BOOL oRetp = ADD_EXEC_PERMIT(oPermit);

                            if (oRetp.Result)
                            {
                                oLogMsg.logMsg("ADD_EXECUTVE: " + oRetp.MSG_USER, LogItemSeverity.INFORM);
                                // Prime admins and directors become their own creator.
                                // GET_EXECUTIVE_v2 relies on this: querying by their own id as
                                // CreatedBy returns their own row, which sets InitRole. This runs
                                // only when permits were saved. For example, an ADMIN_DIRECTOR
                                // with an empty list saves nothing and keeps the supplied
                                // CreatedBy.
                                if (oExec.oRole == EXEC_ROLE_TYPE.PRIME_ADMIN || oExec.oRole == EXEC_ROLE_TYPE.ADMIN_DIRECTOR)
                                {
                                    string Query3 = "Update tbl_EC_Exec set Createdby = @CreatedBy where ExecID = @ExecID ";
                                    using (SqlCommand ocmd3 = new SqlCommand(Query3, oConnection))
                                    {
                                        ocmd3.Parameters.Add("@CreatedBy", Convert.ToInt32(nExecID));
                                        ocmd3.Parameters.Add("@ExecID", Convert.ToInt32(nExecID));
                                        ocmd3.ExecuteNonQuery();
                                    }

                                }

                            }
                            else
                                oLogMsg.logMsg("ADD_EXECUTVE: " + oRetp.MSG_USER, LogItemSeverity.ERROR);

                        }

                    }
                    else
                    {
                        // Result stays false; no row was inserted.
                        oRet.MSG_USER = "Exective with invalid permission , please correct ";
                        oLogMsg.logMsg("ADD_EXECUTVE: " + oRet.MSG_USER, LogItemSeverity.ERROR);

                    }
                }
                else
                {
                    oRet.Result = false;
                    // Duplicate email: Result false and nothing is written.
                    oRet.MSG_USER = "Executive with email already exists ";
                    oLogMsg.logMsg("ADD_EXECUTVE: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                }
            }
            catch (Exception exec)
            {
                oLogMsg.logMsg("ADD_EXECUTVE: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Checks the in-memory cache only. An executive inserted by another process after this
        /// instance started is reported as missing.
        /// </summary>
        public bool VALIDATE_EXEC_EXIST(int ExecID)
        {
            bool bRet = false;

            try
            {
                if (ht_Exec_Info.Contains(ExecID))
                    bRet = true;

            }
            catch(Exception exec)
            {
                oLogMsg.logMsg("VALIDATE_EXEC_EXIST: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return bRet;    
        }
        /// <summary>
        /// Returns PrimeAdminID. The -1 starting value is always overwritten, so callers get 0 when
        /// no prime admin was loaded or created.
        /// </summary>
        public int GET_ADMIN_ID()
        {
            int Ret = -1;

            try
            {
                Ret = PrimeAdminID; 

            }
            catch (Exception exec)
            {
                oLogMsg.logMsg("GET_ADMIN_ID: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return Ret;
        }

        /// <summary>
        /// Same insert, mail, cache and permit flow as ADD_EXECUTVE, but Result carries the new
        /// ExecID. Result is -1 for a null request, a duplicate email, a null lstPermit, or an
        /// exception before the insert. There is no prime-admin default branch, so an empty permit
        /// list saves no permits.
        /// </summary>
        public StructNxLib.Ret_INT ADD_EXECUTVE_RET (StructNxLib.EXECUTIVE_INFO oExec)
        {
            StructNxLib.Ret_INT oRet = new StructNxLib.Ret_INT();
            // -1 marks "not created". Any real ExecID from the identity column replaces it.
            oRet.Result = -1;
            try
            {
                if (oExec == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();



                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                string SQLQuery = "Select count(*) from tbl_EC_Exec with (nolock) where Email = @Email ";
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@Email", Convert.ToString(oExec.Email));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                                n_Count = Convert.ToInt32(odr.GetValue(0));
                        }
                    }
                }

                if (n_Count <= 0)
                {
                    // A null lstPermit is rejected while Result stays -1; an empty list is
                    // accepted.
                    if (oExec.lstPermit != null)
                    {
                        string ReserveInfo1 = "";
                        string ReserveInfo2 = "";
                        string ReserveInfo3 = "";

                        if (oExec.Reserve1 != null)
                            ReserveInfo1 = oExec.Reserve1;
                        if (oExec.Reserve2 != null)
                            ReserveInfo2 = oExec.Reserve2;
                        if (oExec.Reserve3 != null)
                            ReserveInfo3 = oExec.Reserve3;
                        string RefCode = "";

                        // Generated before the insert so the stored and mailed passwords match.
                        string GenPwd = GENERATE_PWD();




                        string sqlString = "Insert into tbl_EC_Exec ( [ExecName], [Email], [Phone], [Country], [Status], [Password], [Code], [CreatedOn], Reserve1, Reserve2,Reserve3, [Type], [CreatedBy] ) values (@ExecName, @Email, @Phone, @Country, @Status, ";
                        sqlString += " @Password, @Code, @CreatedOn, @Reserve1, @Reserve2, @Reserve3, @Type, @CreatedBy); SELECT @@IDENTITY as AccountTypeId";

                        using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                        {

                            ocmd.Parameters.Add("@ExecName", Convert.ToString(oExec.Name));
                            ocmd.Parameters.Add("@Phone", Convert.ToString(oExec.Phone));
                            ocmd.Parameters.Add("@Email", Convert.ToString(oExec.Email));
                            ocmd.Parameters.Add("@Country", Convert.ToString(oExec.Country));
                            ocmd.Parameters.Add("@Status", Convert.ToInt32(oExec.Status));
                            ocmd.Parameters.Add("@Password", Convert.ToString(GenPwd));
                            ocmd.Parameters.Add("@Code", Convert.ToString(RefCode));
                            ocmd.Parameters.Add("@CreatedOn", currentTime);
                            ocmd.Parameters.Add("@Reserve1", Convert.ToString(ReserveInfo1));
                            ocmd.Parameters.Add("@Reserve2", Convert.ToString(ReserveInfo2));
                            ocmd.Parameters.Add("@Reserve3", Convert.ToString(ReserveInfo3));
                            ocmd.Parameters.Add("@Type", Convert.ToInt32(oExec.oRole));
                            ocmd.Parameters.Add("@CreatedBy", Convert.ToInt32(oExec.CreatedBy));


                            object objLastID = ocmd.ExecuteScalar();

                            int nExecID = Convert.ToInt32(objLastID);

                            // The id is set as soon as the row exists, and it stays even if
                            // mailing or permit saving throws later.
                            oRet.Result = nExecID;
                            oRet.MSG_USER = "Exective added successfully ";
                            oLogMsg.logMsg("ADD_EXECUTVE: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                            MAIL_EXEC_PWD(oExec, GenPwd);


                            StructNxLib.EXEC_INFO_SNAP oExecSnap = new EXEC_INFO_SNAP();
                            oExecSnap.ExecID = nExecID;
                            oExecSnap.Email = oExec.Email;
                            oExecSnap.Name = oExec.Name;
                            oExecSnap.oType = oExec.oRole;
                            if (!ht_Exec_Info.Contains(oExecSnap.ExecID))
                                ht_Exec_Info.Add(oExecSnap.ExecID, oExecSnap);

                            StructNxLib.EXEC_USER_MASTER_SUB oUserMasterSub = new EXEC_USER_MASTER_SUB();
                            oUserMasterSub.UserID = nExecID;
                            oUserMasterSub.oPermit = new List<EXEC_DEPT_MASTER_SUB>();

                            StructNxLib.EXEC_USER_PR oPermit = new EXEC_USER_PR();
                            oPermit.UserID = nExecID;
                            oPermit.oMasterPermit = new List<EXEC_USER_MASTER_PR>();
                            oLogMsg.logMsg("ADD_EXECUTVE: Permit count " + oExec.lstPermit.Count.ToString(), LogItemSeverity.ERROR);

                            // Same expansion as ADD_EXECUTVE: requested sub masters not cached
                            // under their master are skipped, and the flags come from the cached
                            // sub master.
                            for (int exec = 0; exec < oExec.lstPermit.Count; exec++)
                            {
                                StructNxLib.EXEC_PERMITs oData_perm_1 = oExec.lstPermit[exec];

                                // construct master info
                                StructNxLib.EXEC_USER_MASTER_PR oMasterRo = new EXEC_USER_MASTER_PR();
                                oMasterRo.MasterID = oData_perm_1.MasterID;
                                oMasterRo.oSubMasterPermit = new List<EXEC_DEPT_MASTER_SUB_PR>();

                                if (ht_Master_Sub_Permit.Contains(oData_perm_1.MasterID))
                                {
                                    Hashtable htSub = (Hashtable)ht_Master_Sub_Permit[oData_perm_1.MasterID];
                                    for (int srt = 0; srt < oData_perm_1.SubMasters.Count; srt++)
                                    {
                                        int SubMasterID = oData_perm_1.SubMasters[srt];
                                        if (htSub.Contains(SubMasterID))
                                        {
                                            StructNxLib.EXEC_DEPT_MASTER_SUB oSubMaster = (StructNxLib.EXEC_DEPT_MASTER_SUB)htSub[SubMasterID];
                                            StructNxLib.EXEC_DEPT_MASTER_SUB_PR oSubMasterPr = new EXEC_DEPT_MASTER_SUB_PR();
                                            oSubMasterPr.SubMasterID = SubMasterID;
                                            oSubMasterPr.SubMaster = oSubMaster.SubMaster;
                                            oSubMasterPr.oPermit = oSubMaster.oPermit;
                                            oMasterRo.oSubMasterPermit.Add(oSubMasterPr);

                                        }
                                    }


                                }

                                oPermit.oMasterPermit.Add(oMasterRo);

                            }

                            oLogMsg.logMsg("ADD_EXECUTVE: Permit Master count " + oPermit.oMasterPermit.Count.ToString(), LogItemSeverity.ERROR);
                            StructNxLib.Ret_BOOL oRetp = ADD_EXEC_PERMIT(oPermit);

                            if (oRetp.Result)
                            {
                                // Same self-assignment of CreatedBy as ADD_EXECUTVE, done only
                                // after permits were saved.
                                if (oExec.oRole == EXEC_ROLE_TYPE.PRIME_ADMIN || oExec.oRole == EXEC_ROLE_TYPE.ADMIN_DIRECTOR)
                                {
                                    string Query3 = "Update tbl_EC_Exec set Createdby = @CreatedBy where ExecID = @ExecID ";
                                    using (SqlCommand ocmd3 = new SqlCommand(Query3, oConnection))
                                    {
                                        ocmd3.Parameters.Add("@CreatedBy", Convert.ToInt32(nExecID));
                                        ocmd3.Parameters.Add("@ExecID", Convert.ToInt32(nExecID));
                                        ocmd3.ExecuteNonQuery();
                                    }

                                }

                                oLogMsg.logMsg("ADD_EXECUTVE: " + oRetp.MSG_USER, LogItemSeverity.INFORM);
                            }
                            else
                                oLogMsg.logMsg("ADD_EXECUTVE: " + oRetp.MSG_USER, LogItemSeverity.ERROR);

                        }

                    }
                    else
                    {
                        oRet.MSG_USER = "Exective with invalid permission , please correct ";
                        oLogMsg.logMsg("ADD_EXECUTVE: " + oRet.MSG_USER, LogItemSeverity.ERROR);

                    }
                }
                else
                {
                    oRet.Result = -1;
                    oRet.MSG_USER = "Executive with email already exists ";
                    oLogMsg.logMsg("ADD_EXECUTVE: " + oRet.MSG_USER, LogItemSeverity.ERROR);
                }
             }
            catch (Exception exec)
            {
                oLogMsg.logMsg("ADD_EXECUTVE: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }



        /// <summary>
        /// Builds the default permit set of each requested role from tbl_EC_Hier_Permit, grouped by
        /// master. ADD_EXECUTVE and the constructor use it to read the defaults written by
        /// ADD_HIER_PERMIT.
        /// </summary>
        public List<StructNxLib.EXECUTIVE_HIER_GET> GET_HIER_DEFAULT_ROLES(StructNxLib.EXEC_ROLE_TYPE oRoleType)
        {

          List<StructNxLib.EXECUTIVE_HIER_GET> lstExec = new List<EXECUTIVE_HIER_GET>();

          try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();



                ArrayList arrRole = new ArrayList();
                // EXECUTIVE_FRAMEWORK_DEF is a request for both built-in roles. Any other value is
                // queried as a single role.
                if(oRoleType == EXEC_ROLE_TYPE.EXECUTIVE_FRAMEWORK_DEF)
                {
                    // get only prime and admin
                    arrRole.Add(EXEC_ROLE_TYPE.PRIME_ADMIN);
                    arrRole.Add(EXEC_ROLE_TYPE.ADMIN_DIRECTOR);
 

                }
                else
                    arrRole.Add(oRoleType);

                // Each role yields one EXECUTIVE_HIER_GET, even if it has no rows; its lstPermit
                // is then empty.
                for (int i = 0; i < arrRole.Count; i++)
                {
                    Hashtable htPermit = new Hashtable();
                    StructNxLib.EXECUTIVE_HIER_GET oHier = new EXECUTIVE_HIER_GET();
                    StructNxLib.EXEC_ROLE_TYPE SelRole = (StructNxLib.EXEC_ROLE_TYPE)arrRole[i];
                    oHier.oRole = SelRole;
                    oHier.lstPermit = new List<EXEC_PERMIT_RO>();

                    // get the master beown to the executive
                    string SQLQuery = "select oPermit.[Master], oPermit.[SubMaster], oPermit.[Add], oPermit.[Edit], oPermit.[Access], oPermit.[Delete] ,  oPermit.AccessAll, oSubMaster.SubMaster ";
                    // HierType holds the role's integer value. The join to tbl_EC_SubMaster
                    // supplies the sub master name and drops rows whose sub master no longer
                    // exists.
                    SQLQuery += " from tbl_EC_Hier_Permit oPermit, tbl_EC_SubMaster oSubMaster with(nolock) where oPermit.[HierType] = @ExecID and oSubMaster.EC_SubMasterID = oPermit.SubMaster ";
                    using (SqlCommand ocmd1 = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd1.Parameters.Add("@ExecID", Convert.ToInt32(SelRole));
                        using (SqlDataReader odr1 = ocmd1.ExecuteReader())
                        {
                            while (odr1.Read())
                            {
                                if (!odr1.IsDBNull(0))
                                {

                                    int nMasterID = Convert.ToInt32(odr1.GetValue(0));
                                    StructNxLib.EXEC_SUB_PERMIT_RO oSubRo = new StructNxLib.EXEC_SUB_PERMIT_RO();
                                    oSubRo.SubMasterID = Convert.ToInt32(odr1.GetValue(1));
                                    oSubRo.Add = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(2));
                                    oSubRo.Edit = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(3));
                                    oSubRo.Access = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(4));
                                    oSubRo.Delete = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(5));
                                    oSubRo.AccessAll = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(6));
                                    oSubRo.SubMaster = Convert.ToString(odr1.GetValue(7));

                                    // Rows are grouped by MasterID into lists of sub master
                                    // records. For example, rows for (master 2, sub 5) and (master
                                    // 2, sub 9) end up in one list under key 2.
                                    if (!htPermit.Contains(nMasterID))
                                    {
                                        ArrayList arr = new ArrayList();
                                        arr.Add(oSubRo);
                                        htPermit.Add(nMasterID, arr);
                                    }
                                    else
                                    {
                                        ArrayList arr = (ArrayList)htPermit[nMasterID];
                                        arr.Add(oSubRo);
                                        htPermit[nMasterID] = arr;
                                    }

                                }

                            }

                        }

                    }

                    // Hashtable enumeration order is not the query order, so masters come out in
                    // no fixed order.
                    foreach (DictionaryEntry dt in htPermit)
                    {
                        int MasterId = (int)dt.Key;
                        ArrayList arrSMaster = (ArrayList)dt.Value;

                        StructNxLib.EXEC_PERMIT_RO oM = new EXEC_PERMIT_RO();
                        oM.MasterID = MasterId;

                        // If the master is not cached, the entry keeps only its MasterID, with
                        // Master and SubMasters unset.
                        if (ht_Master_Permit.Contains(MasterId))
                        {
                            StructNxLib.EXEC_DEPT_MASTER oMaster = (EXEC_DEPT_MASTER)ht_Master_Permit[MasterId];
                            oM.Master = oMaster.Master;
                            oM.SubMasters = new List<EXEC_SUB_PERMIT_RO>();
                            for (int i1 = 0; i1 < arrSMaster.Count; i1++)
                            {
                                StructNxLib.EXEC_SUB_PERMIT_RO oSub = (EXEC_SUB_PERMIT_RO)arrSMaster[i1];
                                oM.SubMasters.Add(oSub);
                            }
                        }

                        oHier.lstPermit.Add(oM);

                    }

                    lstExec.Add(oHier);


                }
            }
            catch (Exception err)
            {

                // On an exception the roles finished so far are returned.
                oLogMsg.logMsg("GET_EXECUTIVE " + err.Message.ToString(), LogItemSeverity.ERROR);

            }

            return lstExec;
        }

        /// <summary>
        /// Replaces a role's default permits master by master: for each master in the request, its
        /// existing rows are deleted and the given sub master rows inserted. Masters not in the
        /// request keep their rows.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_HIER_PERMIT(StructNxLib.EXEC_ROLE_PR oExecPermit)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;

            try
            {
                // A null request or a null master list returns Result false without touching the
                // table.
                if (oExecPermit == null)
                    return oRet;

                if (oExecPermit.oMasterPermit == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                // Reassigned on every pass, because count(*) always returns one row.
                int n_Count = 0;
                for (int i3 = 0; i3 < oExecPermit.oMasterPermit.Count; i3++)
                {
                    // check for any previous permit
                    StructNxLib.EXEC_USER_MASTER_PR oMasterPer = oExecPermit.oMasterPermit[i3];
                    string SQLQuery = "Select count(*) from tbl_EC_Hier_Permit with (nolock) where [HierType] = @ExecID AND [Master] = @Master";
                    using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oExecPermit.oType));
                        ocmd.Parameters.Add("@Master", Convert.ToInt32(oMasterPer.MasterID));
                        using (SqlDataReader odr = ocmd.ExecuteReader())
                        {
                            if (odr.Read())
                            {
                                if (!odr.IsDBNull(0))
                                    n_Count = Convert.ToInt32(odr.GetValue(0));

                            }

                        }


                    }

                    // A master listed with an empty sub master list is cleared and nothing is
                    // inserted for it.
                    if (n_Count > 0)
                    {
                        // delete the previous permit
                        string sqlString = "delete from tbl_EC_Hier_Permit where [HierType] = @ExecID AND [Master] = @Master";
                        using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                        {
                            ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oExecPermit.oType));
                            ocmd.Parameters.Add("@Master", Convert.ToInt32(oMasterPer.MasterID));
                            ocmd.ExecuteNonQuery();
                        }

                    }


                    // A null oSubMasterPermit throws here, after that master's old rows were
                    // already deleted. Each statement runs on its own, so the deletes and inserts
                    // done before an exception stay in place.
                    for (int j3 = 0; j3 < oMasterPer.oSubMasterPermit.Count; j3++)
                    {
                        StructNxLib.EXEC_DEPT_MASTER_SUB_PR oSubMaster = oMasterPer.oSubMasterPermit[j3];
                        string sqlString = "Insert into tbl_EC_Hier_Permit ( [HierType], [Master], [SubMaster], [Add], [Edit], [Access], [Delete], [Timestamp], AccessAll) values (@ExecID, @Master, @SubMaster, @Add, ";
                        sqlString += " @Edit, @Access, @Delete, @Timestamp, @AccessAll) ";


                        using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                        {

                            ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oExecPermit.oType));
                            ocmd.Parameters.Add("@Master", Convert.ToInt32(oMasterPer.MasterID));
                            ocmd.Parameters.Add("@SubMaster", Convert.ToInt32(oSubMaster.SubMasterID));
                            ocmd.Parameters.Add("@Add", Convert.ToInt32(oSubMaster.oPermit.Add));
                            ocmd.Parameters.Add("@Edit", Convert.ToInt32(oSubMaster.oPermit.Edit));
                            ocmd.Parameters.Add("@Access", Convert.ToInt32(oSubMaster.oPermit.Access));
                            ocmd.Parameters.Add("@Delete", Convert.ToInt32(oSubMaster.oPermit.Delete));
                            ocmd.Parameters.Add("@AccessAll", Convert.ToInt32(oSubMaster.oPermit.Access_All));
                            ocmd.Parameters.Add("@Timestamp", currentTime);
                            ocmd.ExecuteNonQuery();

                            // Result turns true on the first inserted row. A request whose masters
                            // all have empty sub master lists deletes rows and still returns
                            // false.
                            oRet.Result = true;
                            oRet.MSG_USER = "Role default executive been added successfully ";

                        }

                    }

                }

            }

            catch (Exception exec)
            {
                oLogMsg.logMsg("DEL_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Same replace-per-master logic as ADD_HIER_PERMIT, but keyed by the executive's id
        /// (UserID) in tbl_EC_Exec_Permit. ADD_EXECUTVE and ADD_EXECUTVE_RET call it right after
        /// inserting the executive.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_EXEC_PERMIT(StructNxLib.EXEC_USER_PR oExecPermit)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;

            try
            {

                // Only the request itself is null-checked. A null oMasterPermit throws when its
                // Count is logged, and Result stays false.
                if (oExecPermit == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                int n_Count = 0;
                oLogMsg.logMsg("ADD_EXEC_PERMIT: " + oExecPermit.oMasterPermit.Count.ToString(), LogItemSeverity.INFORM);

                for (int i3 = 0; i3 < oExecPermit.oMasterPermit.Count; i3++)
                {
                    // check for any previous permit
                    StructNxLib.EXEC_USER_MASTER_PR oMasterPer = oExecPermit.oMasterPermit[i3];
                    string SQLQuery = "Select count(*) from tbl_EC_Exec_Permit with (nolock) where ExecID = @ExecID AND [Master] = @Master";
                    using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oExecPermit.UserID));
                        ocmd.Parameters.Add("@Master", Convert.ToInt32(oMasterPer.MasterID));
                        using (SqlDataReader odr = ocmd.ExecuteReader())
                        {
                            if (odr.Read())
                            {
                                if (!odr.IsDBNull(0))
                                    n_Count = Convert.ToInt32(odr.GetValue(0));

                            }

                        }


                    }

                    oLogMsg.logMsg("ADD_EXEC_PERMIT: delete " + n_Count.ToString(), LogItemSeverity.INFORM);

                    // Old rows for this executive and master are removed before the new set is
                    // inserted.
                    if (n_Count > 0)
                    {
                        // delete the previous permit
                        string sqlString = "delete from tbl_EC_Exec_Permit where ExecID = @ExecID AND [Master] = @Master";
                        using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                        {
                            ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oExecPermit.UserID));
                            ocmd.Parameters.Add("@Master", Convert.ToInt32(oMasterPer.MasterID));
                            ocmd.ExecuteNonQuery();
                        }

                    }


                    oLogMsg.logMsg("ADD_EXEC_PERMIT: EXEC PERMIT " + oMasterPer.oSubMasterPermit.Count.ToString(), LogItemSeverity.INFORM);
                    // Each sub master permit becomes one row, with its five flags and the UTC time
                    // taken at the start.
                    for (int j3 = 0; j3 < oMasterPer.oSubMasterPermit.Count; j3++)
                    {
                        StructNxLib.EXEC_DEPT_MASTER_SUB_PR oSubMaster = oMasterPer.oSubMasterPermit[j3];
                        string sqlString = "Insert into tbl_EC_Exec_Permit ([ExecID], [Master], [SubMaster], [Add], [Edit], [Access], [Delete], [Timestamp], AccessAll) values (@ExecID, @Master, @SubMaster, @Add, ";
                               sqlString += " @Edit, @Access, @Delete, @Timestamp, @AccessAll) ";


                        using (SqlCommand ocmd = new SqlCommand(sqlString, oConnection))
                        {
 
                            ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oExecPermit.UserID));
                            ocmd.Parameters.Add("@Master", Convert.ToInt32(oMasterPer.MasterID));
                            ocmd.Parameters.Add("@SubMaster", Convert.ToInt32(oSubMaster.SubMasterID));
                            ocmd.Parameters.Add("@Add", Convert.ToInt32(oSubMaster.oPermit.Add));
                            ocmd.Parameters.Add("@Edit", Convert.ToInt32(oSubMaster.oPermit.Edit));
                            ocmd.Parameters.Add("@Access", Convert.ToInt32(oSubMaster.oPermit.Access));
                            ocmd.Parameters.Add("@Delete", Convert.ToInt32(oSubMaster.oPermit.Delete));
                            ocmd.Parameters.Add("@AccessAll", Convert.ToInt32(oSubMaster.oPermit.Access_All));
                            ocmd.Parameters.Add("@Timestamp", currentTime);
                            ocmd.ExecuteNonQuery();

                            // True once any row is inserted. An executive with no sub master
                            // permits therefore gets false back.
                            oRet.Result = true;
                            oRet.MSG_USER = "Exective added successfully ";
                            oLogMsg.logMsg("DEL_EXECH_SUB_MASTER: " + oRet.MSG_USER, LogItemSeverity.INFORM);

 
                        }       
 
                    }
                    
                            





                }




            }
            catch (Exception exec)
            {
                // On an exception Result reflects only the rows inserted before it; earlier
                // deletes are kept.
                oLogMsg.logMsg("DEL_EXECH_MASTER: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }


        /// <summary>
        /// Returns the first executive GET_EXECUTIVE yields for oPermit.ExecID. An ExecID of 0 or
        /// below makes GET_EXECUTIVE return everyone, so the first row of the table comes back. No
        /// match, or a null argument, returns a new empty record.
        /// </summary>
        public StructNxLib.EXECUTIVE_INFO_RO GET_EXECUTIVE_BYID(StructNxLib.LOGIN_PERMIT_INFO oPermit)
        {
            StructNxLib.EXECUTIVE_INFO_RO oRet = new EXECUTIVE_INFO_RO();
 
            try
            {
                List<StructNxLib.EXECUTIVE_INFO_RO> lstExec = GET_EXECUTIVE(oPermit.ExecID);
                if (lstExec.Count > 0)
                    oRet = lstExec[0];

             }
            catch (Exception exec)
            {
                oLogMsg.logMsg("GET_EXECUTIVE_BYID: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }

        /// <summary>
        /// Returns the first executive from GET_EXECUTIVE_v2. Rows whose CreatedBy matches always
        /// come before the appended admin and director rows, and nothing is appended unless such a
        /// row exists. So the result is always one of the creator's own rows, or an empty record.
        /// </summary>
        public StructNxLib.EXECUTIVE_INFO_RO GET_EXECUTIVE_BYID_V2(StructNxLib.LOGIN_PERMIT_INFO oPermit)
        {
            StructNxLib.EXECUTIVE_INFO_RO oRet = new EXECUTIVE_INFO_RO();

            try
            {
                oLogMsg.logMsg("GET_EXECUTIVE_BYID_V2 [" + oPermit.ExecID.ToString() + ", Created " + oPermit.CreatedBy.ToString(), LogItemSeverity.INFORM);

                List<StructNxLib.EXECUTIVE_INFO_RO> lstExec = GET_EXECUTIVE_v2(oPermit.ExecID, oPermit.CreatedBy);
                if (lstExec.Count > 0)
                    oRet = lstExec[0];

            }
            catch (Exception exec)
            {
                oLogMsg.logMsg("GET_EXECUTIVE_BYID: " + exec.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;
        }


        /// <summary>
        /// Finds an executive id by phone number. With several matching rows only the first is
        /// returned; with none, Result stays -1.
        /// </summary>
        public StructNxLib.Ret_INT VALIDATE_EXEC_ID(StructNxLib.LOGIN_INFO_UNAME oUname)
        {
            StructNxLib.Ret_INT oRet = new StructNxLib.Ret_INT();
            oRet.Result = -1;

            try
            {

                if (oUname == null)
                    return oRet;


                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // The phone text is compared exactly as given.
                string SQLQuery = "select ExecID from tbl_EC_Exec with (nolock) where Phone = @Phone";


                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@Phone", Convert.ToString(oUname.Phone));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                            {
                                oRet.Result = Convert.ToInt32(odr.GetValue(0));
                            }
                        }

                    }

                }


            }
            catch (Exception err)
            {
                oLogMsg.logMsg("VALIDATE_EXEC_ID: " + err.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oRet;

        }
        /// <summary>
        /// Returns the ExecID of the row whose Email and Password both equal the given strings, or
        /// -1 when none match or an error occurs. Passwords set by ADD_EXECUTVE are lower-case, so
        /// the given text must be too.
        /// </summary>
        public StructNxLib.Ret_INT LOGIN_EXECUTIVE(StructNxLib.LOGIN_INFO oLogin)
        {
            StructNxLib.Ret_INT oRet = new StructNxLib.Ret_INT();
            oRet.Result = -1;   
            try
            {
                if (oLogin == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                string SQLQuery = "select [ExecID] from tbl_EC_Exec with (nolock) where [Password] = @Password and [Email] = @Email";
 

                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@Password", Convert.ToString(oLogin.Password));
                    ocmd.Parameters.Add("@Email", Convert.ToString(oLogin.Email));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                            {
                                oRet.Result = Convert.ToInt32(odr.GetValue(0));
                            }
                        }

                    }

                }
              }
            catch (Exception exec)
            {
                oLogMsg.logMsg("LOGIN_EXECUTIVE: " + exec.Message.ToString(), LogItemSeverity.ERROR);

            }

            return oRet;

        }

        /// <summary>
        /// Like LOGIN_EXECUTIVE, but also returns the creator id and role. Ret is true only when a
        /// positive ExecID was read.
        /// </summary>
        public StructNxLib.EXEC_LOGIN_RESP LOGIN_EXECUTIVE_v2(StructNxLib.LOGIN_INFO oLogin)
        {
            StructNxLib.EXEC_LOGIN_RESP oRet = new EXEC_LOGIN_RESP();

            try
            {
                if (oLogin == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                string SQLQuery = "select [ExecID], CreatedBy, Type from tbl_EC_Exec with (nolock) where [Password] = @Password and [Email] = @Email";


                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@Password", Convert.ToString(oLogin.Password));
                    ocmd.Parameters.Add("@Email", Convert.ToString(oLogin.Email));

                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        if (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                            {
                                oRet.ExecID = Convert.ToInt32(odr.GetValue(0));
                                // A NULL CreatedBy makes Convert.ToInt32 throw on DBNull. The
                                // catch then leaves Ret false even though ExecID is already set.
                                oRet.CreatedBy = Convert.ToInt32(odr.GetValue(1));
                                oRet.oRole = (EXEC_ROLE_TYPE)Convert.ToInt32(odr.GetValue(2));
                            }
                        }

                    }

                }

                // A matching row with a non-positive ExecID still counts as a failed login.
                if (oRet.ExecID > 0)
                    oRet.Ret = true;
            }
            catch (Exception exec)
            {
                oLogMsg.logMsg("LOGIN_EXECUTIVE: " + exec.Message.ToString(), LogItemSeverity.ERROR);

            }

            return oRet;

        }

        

        /// <summary>
        /// Reads executives, then each one's permits grouped by master. It does not check the
        /// connection; GET_EXECUTIVE opens it first. ExecID 0 or below returns every executive.
        /// </summary>
        List<StructNxLib.EXECUTIVE_INFO_RO> GET_EXECUTIVE_FETCH(int ExecID)
        {
            List<StructNxLib.EXECUTIVE_INFO_RO> lstOut = new List<EXECUTIVE_INFO_RO>();
            
            try
            {
                string SQLQuery = "select [ExecID], [ExecName], [Email], [Phone], [Country], [Status], [Password], [Code], [CreatedOn], Reserve1, Reserve2, Reserve3, [Type], [CreatedBy]  from tbl_EC_Exec with (nolock) ";
                if (ExecID > 0)
                    SQLQuery += " where ExecID = @ExecID ";

                // All rows are buffered first so the reader is closed before the per-executive
                // permit queries run on the same connection.
                ArrayList arrExecInfo = new ArrayList();
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@ExecID", Convert.ToInt32(ExecID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        while (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                            {
                                StructNxLib.EXECUTIVE_INFO_RO oExecInfo = new EXECUTIVE_INFO_RO();
                                oExecInfo.ExecID = Convert.ToInt32(odr.GetValue(0));
                                oExecInfo.Name = Convert.ToString(odr.GetValue(1));
                                oExecInfo.Email = Convert.ToString(odr.GetValue(2));
                                oExecInfo.Phone = Convert.ToString(odr.GetValue(3));
                                oExecInfo.Country = Convert.ToString(odr.GetValue(4));
                                oExecInfo.Status = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(5));
                                // CreatedOn must be non-NULL, because Convert.ToDateTime throws on
                                // DBNull. The stored value is the UTC time written by
                                // ADD_EXECUTVE, formatted with no time-zone marker. The Password
                                // and Code columns are selected but not copied.
                                System.DateTime timestamp = Convert.ToDateTime(odr.GetValue(8));
                                oExecInfo.TimeStampInfo = new TIMESTAMP_INFO();
                                oExecInfo.TimeStampInfo.Tm_Str = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                                oExecInfo.Reserve1 = "";
                                oExecInfo.Reserve2 = "";
                                oExecInfo.Reserve3 = "";


                                // NULL reserve columns are returned as empty strings.
                                if (!odr.IsDBNull(9))
                                    oExecInfo.Reserve1 = Convert.ToString(odr.GetValue(9));
                                if (!odr.IsDBNull(10))
                                    oExecInfo.Reserve2 = Convert.ToString(odr.GetValue(10));
                                if (!odr.IsDBNull(11))
                                    oExecInfo.Reserve3 = Convert.ToString(odr.GetValue(11));
                                // A NULL role or CreatedBy leaves the field at its default value.
                                if (!odr.IsDBNull(12))
                                    oExecInfo.oRole = (EXEC_ROLE_TYPE)Convert.ToInt32(odr.GetValue(12));
                                if (!odr.IsDBNull(13))
                                    oExecInfo.CreatedBy = Convert.ToInt32(odr.GetValue(13));
 
                                arrExecInfo.Add(oExecInfo);
                            }
                        }

                    }

                }

                // One permit query runs per executive, so loading every executive costs one query
                // plus one per executive.
                for (int i = 0; i < arrExecInfo.Count; i++)
                {
                    Hashtable htPermit = new Hashtable();
                    StructNxLib.EXECUTIVE_INFO_RO oExecInfo = (StructNxLib.EXECUTIVE_INFO_RO)arrExecInfo[i];
                    oExecInfo.lstPermit = new List<EXEC_PERMIT_RO>();

                    // get the master beown to the executive
                    SQLQuery = "select oPermit.[Master], oPermit.[SubMaster], oPermit.[Add], oPermit.[Edit], oPermit.[Access], oPermit.[Delete] ,  oPermit.AccessAll, oSubMaster.SubMaster ";
                    // Permits are joined to tbl_EC_SubMaster for the name, so rows pointing at a
                    // deleted sub master are dropped.
                    SQLQuery += " from tbl_EC_Exec_Permit oPermit, tbl_EC_SubMaster oSubMaster with(nolock) where oPermit.ExecID = @ExecID and oSubMaster.EC_SubMasterID = oPermit.SubMaster ";
                    using (SqlCommand ocmd1 = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd1.Parameters.Add("@ExecID", Convert.ToInt32(oExecInfo.ExecID));
                        using (SqlDataReader odr1 = ocmd1.ExecuteReader())
                        {
                            while (odr1.Read())
                            {
                                if (!odr1.IsDBNull(0))
                                {

                                    int nMasterID = Convert.ToInt32(odr1.GetValue(0));
                                    StructNxLib.EXEC_SUB_PERMIT_RO oSubRo = new StructNxLib.EXEC_SUB_PERMIT_RO();
                                    oSubRo.SubMasterID = Convert.ToInt32(odr1.GetValue(1));
                                    oSubRo.Add = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(2));
                                    oSubRo.Edit = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(3));
                                    oSubRo.Access = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(4));
                                    oSubRo.Delete = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(5));
                                    oSubRo.AccessAll = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(6));
                                    oSubRo.SubMaster = Convert.ToString(odr1.GetValue(7));

                                    // Groups sub master permits under their MasterID, as in
                                    // GET_HIER_DEFAULT_ROLES.
                                    if (!htPermit.Contains(nMasterID))
                                    {
                                        ArrayList arr = new ArrayList();
                                        arr.Add(oSubRo);
                                        htPermit.Add(nMasterID, arr);
                                    }
                                    else
                                    {
                                        ArrayList arr = (ArrayList)htPermit[nMasterID];
                                        arr.Add(oSubRo);
                                        htPermit[nMasterID] = arr;
                                    }

                                }

                            }

                        }

                    }

                    // Masters come out in Hashtable order, not query order.
                    foreach (DictionaryEntry dt in htPermit)
                    {
                        int MasterId = (int)dt.Key;
                        ArrayList arrSMaster = (ArrayList)dt.Value;

                        StructNxLib.EXEC_PERMIT_RO oM = new EXEC_PERMIT_RO();
                        oM.MasterID = MasterId;

                        // Master names come from ht_Master_Permit. An uncached master yields an
                        // entry with only MasterID, and SubMasters left unset.
                        if (ht_Master_Permit.Contains(MasterId))
                        {
                            StructNxLib.EXEC_DEPT_MASTER oMaster = (EXEC_DEPT_MASTER)ht_Master_Permit[MasterId];
                            oM.Master = oMaster.Master;
                            oM.SubMasters = new List<EXEC_SUB_PERMIT_RO>();
                            for (int i1 = 0; i1 < arrSMaster.Count; i1++)
                            {
                                StructNxLib.EXEC_SUB_PERMIT_RO oSub = (EXEC_SUB_PERMIT_RO)arrSMaster[i1];
                                oM.SubMasters.Add(oSub);
                            }
                        }

                        oExecInfo.lstPermit.Add(oM);

                    }

                    lstOut.Add(oExecInfo);


                }




            }
            catch (Exception err)
            {

                // A failure while reading the first result set returns an empty list, because
                // lstOut is filled only in the second phase. A later failure returns the
                // executives completed so far.
                oLogMsg.logMsg("GET_EXECUTIVE_FETCH " + err.Message.ToString(), LogItemSeverity.ERROR);

            }

            return lstOut;

        }


        /// <summary>
        /// Opens the connection if needed, then delegates to GET_EXECUTIVE_FETCH. For example, 0
        /// returns all executives, and 12 returns executive 12 or an empty list.
        /// </summary>
        public List<StructNxLib.EXECUTIVE_INFO_RO> GET_EXECUTIVE(int ExecID)
        {
            List<StructNxLib.EXECUTIVE_INFO_RO> lstOut = new List<EXECUTIVE_INFO_RO>();

            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();


                lstOut = GET_EXECUTIVE_FETCH(ExecID);

            }
            catch (Exception err)
            {
                oLogMsg.logMsg("GET_EXECUTIVE " + err.Message.ToString(), LogItemSeverity.ERROR);
            }

            return lstOut;

        }

        /// <summary>
        /// Same two-phase read as GET_EXECUTIVE_FETCH, filtered by role type. It does not check the
        /// connection; its only caller, GET_EXECUTIVE_v2, has already done so.
        /// </summary>
        List<StructNxLib.EXECUTIVE_INFO_RO> GET_EXECUTIVE_BY_ROLE(StructNxLib.EXEC_ROLE_TYPE oRole)
        {
            List<StructNxLib.EXECUTIVE_INFO_RO> lstOut = new List<EXECUTIVE_INFO_RO>();

            try
            {
                string SQLQuery = "select [ExecID], [ExecName], [Email], [Phone], [Country], [Status], [Password], [Code], [CreatedOn], Reserve1, Reserve2, Reserve3, [Type], [CreatedBy]  from tbl_EC_Exec with (nolock) ";
                // Type holds the role's integer value, the same column the inserts fill from
                // oRole.
                SQLQuery += " where Type = @RoleType ";
  
                ArrayList arrExecInfo = new ArrayList();
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@RoleType", Convert.ToInt32(oRole));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        while (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                            {
                                StructNxLib.EXECUTIVE_INFO_RO oExecInfo = new EXECUTIVE_INFO_RO();


                                oExecInfo.ExecID = Convert.ToInt32(odr.GetValue(0));
                                oExecInfo.Name = Convert.ToString(odr.GetValue(1));
                                oExecInfo.Email = Convert.ToString(odr.GetValue(2));
                                oExecInfo.Phone = Convert.ToString(odr.GetValue(3));
                                oExecInfo.Country = Convert.ToString(odr.GetValue(4));
                                oExecInfo.Status = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(5));
                                System.DateTime timestamp = Convert.ToDateTime(odr.GetValue(8));
                                oExecInfo.TimeStampInfo = new TIMESTAMP_INFO();
                                oExecInfo.TimeStampInfo.Tm_Str = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                                oExecInfo.Reserve1 = "";
                                oExecInfo.Reserve2 = "";
                                oExecInfo.Reserve3 = "";


                                if (!odr.IsDBNull(9))
                                    oExecInfo.Reserve1 = Convert.ToString(odr.GetValue(9));
                                if (!odr.IsDBNull(10))
                                    oExecInfo.Reserve2 = Convert.ToString(odr.GetValue(10));
                                if (!odr.IsDBNull(11))
                                    oExecInfo.Reserve3 = Convert.ToString(odr.GetValue(11));
                                if (!odr.IsDBNull(12))
                                    oExecInfo.oRole = (EXEC_ROLE_TYPE)Convert.ToInt32(odr.GetValue(12));
                                if (!odr.IsDBNull(13))
                                    oExecInfo.CreatedBy = Convert.ToInt32(odr.GetValue(13));


                                arrExecInfo.Add(oExecInfo);
                            }
                        }

                    }

                }

                // One permit query per executive, grouped by master as in GET_EXECUTIVE_FETCH.
                for (int i = 0; i < arrExecInfo.Count; i++)
                {
                    Hashtable htPermit = new Hashtable();
                    StructNxLib.EXECUTIVE_INFO_RO oExecInfo = (StructNxLib.EXECUTIVE_INFO_RO)arrExecInfo[i];
                    oExecInfo.lstPermit = new List<EXEC_PERMIT_RO>();

                    // get the master beown to the executive
                    SQLQuery = "select oPermit.[Master], oPermit.[SubMaster], oPermit.[Add], oPermit.[Edit], oPermit.[Access], oPermit.[Delete] ,  oPermit.AccessAll, oSubMaster.SubMaster ";
                    SQLQuery += " from tbl_EC_Exec_Permit oPermit, tbl_EC_SubMaster oSubMaster with(nolock) where oPermit.ExecID = @ExecID and oSubMaster.EC_SubMasterID = oPermit.SubMaster ";
                    using (SqlCommand ocmd1 = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd1.Parameters.Add("@ExecID", Convert.ToInt32(oExecInfo.ExecID));
                        using (SqlDataReader odr1 = ocmd1.ExecuteReader())
                        {
                            while (odr1.Read())
                            {
                                if (!odr1.IsDBNull(0))
                                {

                                    int nMasterID = Convert.ToInt32(odr1.GetValue(0));
                                    StructNxLib.EXEC_SUB_PERMIT_RO oSubRo = new StructNxLib.EXEC_SUB_PERMIT_RO();
                                    oSubRo.SubMasterID = Convert.ToInt32(odr1.GetValue(1));
                                    oSubRo.Add = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(2));
                                    oSubRo.Edit = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(3));
                                    oSubRo.Access = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(4));
                                    oSubRo.Delete = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(5));
                                    oSubRo.AccessAll = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(6));
                                    oSubRo.SubMaster = Convert.ToString(odr1.GetValue(7));

                                    if (!htPermit.Contains(nMasterID))
                                    {
                                        ArrayList arr = new ArrayList();
                                        arr.Add(oSubRo);
                                        htPermit.Add(nMasterID, arr);
                                    }
                                    else
                                    {
                                        ArrayList arr = (ArrayList)htPermit[nMasterID];
                                        arr.Add(oSubRo);
                                        htPermit[nMasterID] = arr;
                                    }

                                }

                            }

                        }

                    }

                    foreach (DictionaryEntry dt in htPermit)
                    {
                        int MasterId = (int)dt.Key;
                        ArrayList arrSMaster = (ArrayList)dt.Value;

                        StructNxLib.EXEC_PERMIT_RO oM = new EXEC_PERMIT_RO();
                        oM.MasterID = MasterId;

                        if (ht_Master_Permit.Contains(MasterId))
                        {
                            StructNxLib.EXEC_DEPT_MASTER oMaster = (EXEC_DEPT_MASTER)ht_Master_Permit[MasterId];
                            oM.Master = oMaster.Master;
                            oM.SubMasters = new List<EXEC_SUB_PERMIT_RO>();
                            for (int i1 = 0; i1 < arrSMaster.Count; i1++)
                            {
                                StructNxLib.EXEC_SUB_PERMIT_RO oSub = (EXEC_SUB_PERMIT_RO)arrSMaster[i1];
                                oM.SubMasters.Add(oSub);
                            }
                        }

                        oExecInfo.lstPermit.Add(oM);

                    }

                    lstOut.Add(oExecInfo);


                }




            }
            catch (Exception err)
            {

                // A first-phase failure returns an empty list; a later one returns the executives
                // completed so far.
                oLogMsg.logMsg("GET_EXECUTIVE_BY_ROLE " + err.Message.ToString(), LogItemSeverity.ERROR);

            }

            return lstOut;

        }


        /// <summary>
        /// Returns the executives created by CreatedBy, optionally narrowed to ExecID. It then
        /// widens the list by the caller's role. For example, a prime admin who is their own
        /// creator (set by ADD_EXECUTVE) calls this with their own id: their row is returned,
        /// InitRole becomes PRIME_ADMIN, and every ADMIN_DIRECTOR row is appended.
        /// </summary>
        public List<StructNxLib.EXECUTIVE_INFO_RO> GET_EXECUTIVE_v2(int ExecID, int CreatedBy)
        {
            List<StructNxLib.EXECUTIVE_INFO_RO> lstOut = new List<EXECUTIVE_INFO_RO>();

            try
            {
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // EXECUTIVE_FRAMEWORK_DEF here means "no widening": only a PRIME_ADMIN or
                // SUPER_ADMIN row read below changes it.
                StructNxLib.EXEC_ROLE_TYPE InitRole = EXEC_ROLE_TYPE.EXECUTIVE_FRAMEWORK_DEF;
                string SQLQuery = "select [ExecID], [ExecName], [Email], [Phone], [Country], [Status], [Password], [Code], [CreatedOn], Reserve1, Reserve2, Reserve3, [Type], [CreatedBy]  from tbl_EC_Exec with (nolock) ";
                // CreatedBy always filters; ExecID narrows further only when positive.
                SQLQuery += " where [CreatedBy] = @CreatedBy";
                if (ExecID > 0)
                    SQLQuery += " and ExecID = @ExecID ";

                ArrayList arrExecInfo = new ArrayList();
                using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                {
                    ocmd.Parameters.Add("@CreatedBy", Convert.ToInt32(CreatedBy));
                    ocmd.Parameters.Add("@ExecID", Convert.ToInt32(ExecID));
                    using (SqlDataReader odr = ocmd.ExecuteReader())
                    {
                        while (odr.Read())
                        {
                            if (!odr.IsDBNull(0))
                            {
                                StructNxLib.EXECUTIVE_INFO_RO oExecInfo = new EXECUTIVE_INFO_RO();
                                oExecInfo.ExecID = Convert.ToInt32(odr.GetValue(0));
                                oExecInfo.Name = Convert.ToString(odr.GetValue(1));
                                oExecInfo.Email = Convert.ToString(odr.GetValue(2));
                                oExecInfo.Phone = Convert.ToString(odr.GetValue(3));
                                oExecInfo.Country = Convert.ToString(odr.GetValue(4));
                                oExecInfo.Status = (ENABLE_DISABLE)Convert.ToInt32(odr.GetValue(5));
                                System.DateTime timestamp = Convert.ToDateTime(odr.GetValue(8));
                                oExecInfo.TimeStampInfo = new TIMESTAMP_INFO();
                                oExecInfo.TimeStampInfo.Tm_Str = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                                oExecInfo.Reserve1 = "";
                                oExecInfo.Reserve2 = "";
                                oExecInfo.Reserve3 = "";


                                if (!odr.IsDBNull(9))
                                    oExecInfo.Reserve1 = Convert.ToString(odr.GetValue(9));
                                if (!odr.IsDBNull(10))
                                    oExecInfo.Reserve2 = Convert.ToString(odr.GetValue(10));
                                if (!odr.IsDBNull(11))
                                    oExecInfo.Reserve3 = Convert.ToString(odr.GetValue(11));
                                if (!odr.IsDBNull(12))
                                    oExecInfo.oRole = (EXEC_ROLE_TYPE)Convert.ToInt32(odr.GetValue(12));
                                // The last PRIME_ADMIN or SUPER_ADMIN row read decides InitRole.
                                // If both kinds appear, whichever comes last wins.
                                if (oExecInfo.oRole == EXEC_ROLE_TYPE.PRIME_ADMIN || oExecInfo.oRole == EXEC_ROLE_TYPE.SUPER_ADMIN)
                                    InitRole = oExecInfo.oRole;
                                if (!odr.IsDBNull(13))
                                    oExecInfo.CreatedBy = Convert.ToInt32(odr.GetValue(13));

                                arrExecInfo.Add(oExecInfo);
                            }
                        }

                    }

                }

                // Permits are loaded per executive, as in GET_EXECUTIVE_FETCH.
                for (int i = 0; i < arrExecInfo.Count; i++)
                {
                    Hashtable htPermit = new Hashtable();
                    StructNxLib.EXECUTIVE_INFO_RO oExecInfo = (StructNxLib.EXECUTIVE_INFO_RO)arrExecInfo[i];
                    oExecInfo.lstPermit = new List<EXEC_PERMIT_RO>();

                    // get the master beown to the executive
                    SQLQuery = "select oPermit.[Master], oPermit.[SubMaster], oPermit.[Add], oPermit.[Edit], oPermit.[Access], oPermit.[Delete] ,  oPermit.AccessAll, oSubMaster.SubMaster ";
                    SQLQuery += " from tbl_EC_Exec_Permit oPermit, tbl_EC_SubMaster oSubMaster with(nolock) where oPermit.ExecID = @ExecID and oSubMaster.EC_SubMasterID = oPermit.SubMaster ";
                    using (SqlCommand ocmd1 = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd1.Parameters.Add("@ExecID", Convert.ToInt32(oExecInfo.ExecID));
                        using (SqlDataReader odr1 = ocmd1.ExecuteReader())
                        {
                            while (odr1.Read())
                            {
                                if (!odr1.IsDBNull(0))
                                {

                                    int nMasterID = Convert.ToInt32(odr1.GetValue(0));
                                    StructNxLib.EXEC_SUB_PERMIT_RO oSubRo = new StructNxLib.EXEC_SUB_PERMIT_RO();
                                    oSubRo.SubMasterID = Convert.ToInt32(odr1.GetValue(1));
                                    oSubRo.Add = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(2));
                                    oSubRo.Edit = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(3));
                                    oSubRo.Access = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(4));
                                    oSubRo.Delete = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(5));
                                    oSubRo.AccessAll = (ENABLE_DISABLE)Convert.ToInt32(odr1.GetValue(6));
                                    oSubRo.SubMaster = Convert.ToString(odr1.GetValue(7));

                                    if (!htPermit.Contains(nMasterID))
                                    {
                                        ArrayList arr = new ArrayList();
                                        arr.Add(oSubRo);
                                        htPermit.Add(nMasterID, arr);
                                    }
                                    else
                                    {
                                        ArrayList arr = (ArrayList)htPermit[nMasterID];
                                        arr.Add(oSubRo);
                                        htPermit[nMasterID] = arr;
                                    }

                                }

                            }

                        }

                    }

                    foreach (DictionaryEntry dt in htPermit)
                    {
                        int MasterId = (int)dt.Key;
                        ArrayList arrSMaster = (ArrayList)dt.Value;

                        StructNxLib.EXEC_PERMIT_RO oM = new EXEC_PERMIT_RO();
                        oM.MasterID = MasterId;

                        if (ht_Master_Permit.Contains(MasterId))
                        {
                            StructNxLib.EXEC_DEPT_MASTER oMaster = (EXEC_DEPT_MASTER)ht_Master_Permit[MasterId];
                            oM.Master = oMaster.Master;
                            oM.SubMasters = new List<EXEC_SUB_PERMIT_RO>();
                            for (int i1 = 0; i1 < arrSMaster.Count; i1++)
                            {
                                StructNxLib.EXEC_SUB_PERMIT_RO oSub = (EXEC_SUB_PERMIT_RO)arrSMaster[i1];
                                oM.SubMasters.Add(oSub);
                            }
                        }

                        oExecInfo.lstPermit.Add(oM);

                    }

                    lstOut.Add(oExecInfo);


                }
                
                // A SUPER_ADMIN sees every prime admin and every director, appended after their
                // own rows. Rows are not de-duplicated, so a director whose CreatedBy equals the
                // caller appears twice.
                if(InitRole == EXEC_ROLE_TYPE.SUPER_ADMIN)
                {
                    List<StructNxLib.EXECUTIVE_INFO_RO> lstAdmin = GET_EXECUTIVE_BY_ROLE(EXEC_ROLE_TYPE.PRIME_ADMIN);
                    for(int adm=0; adm <lstAdmin.Count; adm++)
                    {
                        StructNxLib.EXECUTIVE_INFO_RO act = lstAdmin[adm];
                        lstOut.Add(act);
                    }

                    List<StructNxLib.EXECUTIVE_INFO_RO> lstDirector = GET_EXECUTIVE_BY_ROLE(EXEC_ROLE_TYPE.ADMIN_DIRECTOR);
                    for (int dir = 0; dir < lstDirector.Count; dir++)
                    {
                        StructNxLib.EXECUTIVE_INFO_RO col = lstDirector[dir];
                        lstOut.Add(col);
                    }
                }

                // A PRIME_ADMIN sees every director appended. A director created by this prime
                // admin is already in the list and appears a second time.
                if (InitRole == EXEC_ROLE_TYPE.PRIME_ADMIN)
                {
                    List<StructNxLib.EXECUTIVE_INFO_RO> lstDirector = GET_EXECUTIVE_BY_ROLE(EXEC_ROLE_TYPE.ADMIN_DIRECTOR);
                    for (int dir = 0; dir < lstDirector.Count; dir++)
                    {
                        StructNxLib.EXECUTIVE_INFO_RO col = lstDirector[dir];
                        lstOut.Add(col);
                    }
                }

            }
            catch (Exception err)
            {

                // On an exception the rows added so far are returned, including any partly
                // appended role lists.
                oLogMsg.logMsg("GET_EXECUTIVE " + err.Message.ToString(), LogItemSeverity.ERROR);

            }

            return lstOut;

        }


        /// <summary>
        /// Changes a password after checking the old one for this ExecID. NewPwd and ReCheckPwd
        /// must match; otherwise Result is false with no MSG_USER and no log entry.
        /// </summary>
        public StructNxLib.Ret_BOOL CHANGE_EXEC_PWD(StructNxLib.LOGIN_CHNG_PWD oChangePwd)
        {
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;

            try
            {

                // A null request returns Result false with no message.
                if (oChangePwd == null)
                    return oRet;

                // ensure connection opened
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();

                // The comparison is exact and case-sensitive.
                if(oChangePwd.NewPwd == oChangePwd.ReCheckPwd)
                {
                    StructNxLib.LOGIN_INFO oLogin = new LOGIN_INFO();   

                    int n_Count = 0;
                    // The old password must match exactly, together with the ExecID, for the
                    // change to go ahead.
                    string SQLQuery = "select count(*) from tbl_EC_Exec with (nolock) where [Password] = @Password and [ExecID] = @ExecID";
                    using (SqlCommand ocmd = new SqlCommand(SQLQuery, oConnection))
                    {
                        ocmd.Parameters.Add("@Password", Convert.ToString(oChangePwd.OldPwd));
                        ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oChangePwd.ExecID));
                        using (SqlDataReader odr = ocmd.ExecuteReader())
                        {
                            if (odr.Read())
                            {
                                if (!odr.IsDBNull(0))
                                    n_Count = Convert.ToInt32(odr.GetValue(0));
                            }
                        }
                    }

                    if (n_Count > 0)
                    {
                        // The new password is stored exactly as given; unlike GENERATE_PWD, it is
                        // not lower-cased.
                        string Query = "Update tbl_EC_Exec set [Password] = @Password where [ExecID] = @ExecID";
                        using (SqlCommand ocmd = new SqlCommand(Query, oConnection))
                        {
                            ocmd.Parameters.Add("@Password", Convert.ToString(oChangePwd.NewPwd));
                            ocmd.Parameters.Add("@ExecID", Convert.ToInt32(oChangePwd.ExecID));
                            ocmd.ExecuteNonQuery();
                            oRet.Result = true;
                            oRet.MSG_USER = "Your password changed successfully ";
                        }

                    }
                    else
                    {
                        // A wrong old password and an unknown ExecID give the same message.
                        oRet.MSG_USER = "Invalid Old Password or account";
                        oLogMsg.logMsg("CHANGE_EXEC_PWD " + oRet.MSG_USER.ToString(), LogItemSeverity.ERROR);
                    }

                }
            }
            catch (Exception err)
            {

                // On an exception Result stays false, and MSG_USER is set only if the failure came
                // after it was assigned.
                oLogMsg.logMsg("CHANGE_EXEC_PWD " + err.Message.ToString(), LogItemSeverity.ERROR);

            }

            return oRet;

        }

        #endregion
    }
}
