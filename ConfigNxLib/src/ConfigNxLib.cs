/*
 * Loads an application's settings from an INI file into one settings object per section: log,
 * database, MT DLL path, MT import/export, socket/web API and API session. The constructor opens
 * the file through IniFile, whose IniReadValue wraps the Windows GetPrivateProfileString call and
 * returns the literal "DEFAULT" whenever a key or its section is absent. Each key is read in a
 * fixed order. Any answer other than "DEFAULT" is stored, converted to an int, long or enum where
 * the target member needs it. A line describing each setting is also appended to a local text. The
 * settings objects are public fields, filled during construction.
 */
using System;
using System.IO;
using System.Text;
using StructNxLib;
using System.Runtime.InteropServices;

namespace ConfigNxLib
{
    public class ConfigNxLib
    {
        /// <summary>
        /// Path exactly as the caller passed it; only the absolute form built from it is handed to
        /// IniFile.
        /// </summary>
        string ConfigName;
        /// <summary>
        /// All six settings holders stay null when the file named in the constructor does not
        /// exist, so member access through them would then throw NullReferenceException.
        /// </summary>
        public LoggerNxINI oLogger;
        public DBConfigNxINI oDBConfig;
        public MTDLLPATHINI oMT_DLL_Path;
        public MT_IMPORT_EXPORT oMT_I_E;
        public SOCK_CONFIG_INI oSOCK_CONFIG_INI;
        public SessionINI oSessionINI;
        /// <summary>
        /// A missing file is not an error and leaves every holder null. Conversion failures are not
        /// caught, so one bad numeric value aborts construction with the exception from Convert.
        /// </summary>
        public ConfigNxLib(string ConfigName)
        {
            this.ConfigName = ConfigName;
            // Builds a readable summary, one "Key: value" line per setting, or a "NULL" line where
            // the key fell back to "DEFAULT".
            string Contents = "";
            if (File.Exists(ConfigName))
            {
                // The holders are created only after the file is known to exist and before any key
                // is read, so each read below can assign into them.
                oLogger = new LoggerNxINI();
                oDBConfig = new DBConfigNxINI();
                oMT_DLL_Path = new MTDLLPATHINI();
                oMT_I_E = new MT_IMPORT_EXPORT();
                oSOCK_CONFIG_INI = new SOCK_CONFIG_INI();
                oSessionINI = new SessionINI();
                // GetPrivateProfileString looks in the Windows directory when given a bare file
                // name, so the name is first made absolute against the current directory.
                IniFile iniFile = new IniFile(Path.GetFullPath(ConfigName));
                Contents = Contents + "Log Configuration \n";
                string val = iniFile.IniReadValue("Log Configuration", "MaxLogFileLen");
                // The sentinel test uses CompareTo, which is case-sensitive. A key whose value is
                // literally "DEFAULT" cannot be told apart from a missing key, and its member
                // keeps the value the holder was created with.
                if (val.CompareTo("DEFAULT") != 0)
                {
                    // Example: MaxLogFileLen=1024 stores 1024 and appends "MaxLogFileLen: 1024". A
                    // key present with an empty value returns "" rather than "DEFAULT", and
                    // Convert.ToInt32 then throws FormatException. Numbers beyond the int range
                    // throw OverflowException.
                    oLogger.MaxLogFileLen = Convert.ToInt32(val);
                    Contents = Contents + "MaxLogFileLen: " + val + "\n";
                }
                else Contents = Contents + "MaxLogFileLen: NULL \n";

                val = iniFile.IniReadValue("Log Configuration", "LogPath");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oLogger.LogPath = val;
                    Contents = Contents + "MaxLogFileLen: " + val + "\n";
                }
                else Contents = Contents + "MaxLogFileLen: NULL \n";

                val = iniFile.IniReadValue("Log Configuration", "MaxNumOldLogFiles");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oLogger.MaxNumOldLogFiles = Convert.ToInt32(val);
                    Contents = Contents + "MaxNumOldLogFiles: " + val + "\n";
                }
                else Contents = Contents + "MaxLogFileLen: NULL \n";

                val = iniFile.IniReadValue("Log Configuration", "LogType");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    // The integer is cast straight to LogType. C# enum casts do not check that the
                    // number matches a defined member, so any int is accepted.
                    oLogger.LogType = (LogType)Convert.ToInt32(val);
                    Contents = Contents + "LogType: " + val + "\n";
                }
                else Contents = Contents + "LogType: NULL \n";


                // The database values are kept as the text the file holds, with no conversion, so
                // an empty entry is stored as an empty string rather than skipped.
                val = iniFile.IniReadValue("Database Configuration", "Data Source");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oDBConfig.DataSource = val;
                    Contents = Contents + "Data Source: " + val + "\n";
                }
                else Contents = Contents + "Data Source: NULL \n";


                val = iniFile.IniReadValue("Database Configuration", "Initial CataLog");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oDBConfig.InitialCataLog = val;
                    Contents = Contents + "Initial CataLog: " + val + "\n";
                }
                else Contents = Contents + "Initial CataLog: NULL \n";

                val = iniFile.IniReadValue("Database Configuration", "UserID");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oDBConfig.UserID = val;
                    Contents = Contents + "UserID: " + val + "\n";
                }
                else Contents = Contents + "UserID: NULL \n";


                val = iniFile.IniReadValue("Database Configuration", "Password");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oDBConfig.Password = val;
                    Contents = Contents + "Password: " + val + "\n";
                }
                else Contents = Contents + "Password: NULL \n";

                val = iniFile.IniReadValue("MT_DLL_PATH", "Path");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_DLL_Path.Path = val;
                    Contents = Contents + "DLL PATH: " + val + "\n";
                }
                else Contents = Contents + "DLL PATH: NULL \n";

                val = iniFile.IniReadValue("MT_DLL_PATH", "Verify");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    // Verify, and IncrementBY below, are parsed as 64-bit values, so they accept
                    // numbers past the int range that the int-parsed keys would reject.
                    oMT_DLL_Path.Verify = Convert.ToInt64(val);
                    Contents = Contents + "Verify: " + val + "\n";
                }
                else Contents = Contents + "DLL PATH: NULL \n";


                
                val = iniFile.IniReadValue("MT_IMPORT_EXPORT", "Type");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.Type = Convert.ToInt32(val);
                    Contents = Contents + "TYPE : " + val + "\n";
                }
                else Contents = Contents + "TYPE: NULL \n";
                

                val = iniFile.IniReadValue("MT_IMPORT_EXPORT", "ManagerID");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.ManagerID = Convert.ToInt32(val);
                    Contents = Contents + "ManagerID : " + val + "\n";
                }
                else Contents = Contents + "ManagerID: NULL \n";
                

                val = iniFile.IniReadValue("MT_IMPORT_EXPORT", "MTPassword");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.MTPassword = val;
                    Contents = Contents + "MTPassword : " + val + "\n";
                }
                else Contents = Contents + "MTPassword: NULL \n";

                val = iniFile.IniReadValue("MT_IMPORT_EXPORT", "MTConfig");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.MTConfig = val;
                    Contents = Contents + "MTConfig : " + val + "\n";
                }
                else Contents = Contents + "MTConfig: NULL \n";

                // Follows the same sentinel pattern as the other keys, but reads into its own
                // local instead of reusing val.
                string MTGROUP = iniFile.IniReadValue("MT_IMPORT_EXPORT", "MTGroup");
                if (MTGROUP.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.MTGroup = MTGROUP;
                    Contents = Contents + "MTGroup : " + MTGROUP + "\n";
                }
                else Contents = Contents + "MTGroup: NULL \n";

                
                val = iniFile.IniReadValue("MT_IMPORT_EXPORT", "IncrementBY");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.IncrementBY = Convert.ToInt64(val);
                    Contents = Contents + "IncrementBY : " + val + "\n";
                }
                else Contents = Contents + "IncrementBY: NULL \n";


                val = iniFile.IniReadValue("MT_IMPORT_EXPORT", "ACPASSWORD");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oMT_I_E.ACPassword = val;
                    Contents = Contents + "ACPASSWORD : " + val + "\n";
                }
                else Contents = Contents + "ACPASSWORD: NULL \n";

                #region Restful WEB API SOCK_CONFIG
                // In this section the file keys SOCK_QUOTE, SOCK_TRADE and SOCK_RESERVE1 to
                // SOCK_RESERVE3 are stored in the Web_-prefixed members, so renaming a key in the
                // file also requires changing the string here.
                val = iniFile.IniReadValue("SOCK_CONFIG", "ENABLE_SSL");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.ENABLE_SSL = Convert.ToInt32(val);
                    Contents = Contents + "ENABLE_SSL : " + val + "\n";
                }
                else Contents = Contents + "ENABLE_SSL: NULL \n";
                
                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_QUOTE");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.Web_Quote = val;
                    Contents = Contents + "SOCK_QUOTE : " + val + "\n";
                }
                else Contents = Contents + "SOCK_QUOTE: NULL \n";


                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_TRADE");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.Web_Trade = val;
                    Contents = Contents + "SOCK_TRADE : " + val + "\n";
                }
                else Contents = Contents + "SOCK_TRADE: NULL \n";

                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_RESERVE1");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.Web_Reserve1 = val;
                    Contents = Contents + "SOCK_RESERVE1 : " + val + "\n";
                }
                else Contents = Contents + "SOCK_RESERVE1: NULL \n";

                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_RESERVE2");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.Web_Reserve2 = val;
                    Contents = Contents + "SOCK_RESERVE2 : " + val + "\n";
                }
                else Contents = Contents + "SOCK_RESERVE2: NULL \n";

                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_RESERVE3");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.Web_Reserve3 = val;
                    Contents = Contents + "SOCK_RESERVE3 : " + val + "\n";
                }
                else Contents = Contents + "SOCK_RESERVE3: NULL \n";

                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_SSL_PATH");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.SSL_Path = val;
                    Contents = Contents + "SOCK_SSL_PATH : " + val + "\n";
                }
                else Contents = Contents + "SOCK_SSL_PATH: NULL \n";

                val = iniFile.IniReadValue("SOCK_CONFIG", "SOCK_SSL_PWD");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSOCK_CONFIG_INI.SSL_Pwd = val;
                    Contents = Contents + "SOCK_SSL_PWD : " + val + "\n";
                }
                else Contents = Contents + "SOCK_SSL_PWD: NULL \n";
                #endregion

                #region SESSION

                val = iniFile.IniReadValue("API SESSION", "ACTIVATE");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    // As with LogType, the number read for ACTIVATE is cast to ENABLE_DISABLE
                    // without any range check.
                    oSessionINI.Activate = (ENABLE_DISABLE)Convert.ToInt32(val);
                    Contents = Contents + "ACTIVATE: " + val + "\n";
                }
                else Contents = Contents + "ACTIVATE: NULL \n";

                val = iniFile.IniReadValue("API SESSION", "SESSION_LEN");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    // SESSION_LEN from the file lands in Session_Token_Len. No lower or upper
                    // limit is applied here, so zero or negative numbers are stored as given.
                    oSessionINI.Session_Token_Len = Convert.ToInt32(val);
                    Contents = Contents + "SESSION_LEN: " + val + "\n";
                }
                else Contents = Contents + "SESSION_LEN: NULL \n";


                val = iniFile.IniReadValue("API SESSION", "SESSION_IDLE_MIN");
                if (val.CompareTo("DEFAULT") != 0)
                {
                    oSessionINI.Session_Idle_Min = Convert.ToInt32(val);
                    Contents = Contents + "SESSION_IDLE_MIN: " + val + "\n";
                }
                else Contents = Contents + "SESSION_IDLE_MIN: NULL \n";

                #endregion
            }
        }
    }
    /// <summary>
    /// Thin reader over one INI file. It holds only the path and makes one Windows API call per
    /// value requested.
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Passed unchanged to every GetPrivateProfileString call. A relative value would make
        /// Windows search its own directory instead of the caller's.
        /// </summary>
        public string path;

        /// <summary>
        /// No CharSet is given, so the default ANSI marshalling applies and the ANSI entry point is
        /// bound. Strings therefore pass through the system code page in both directions.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            // The capacity matches the size passed in the call. Longer values come back cut to
            // 1999 characters plus the terminating null.
            StringBuilder temp = new StringBuilder(2000);
            // Windows copies "DEFAULT" into the buffer when the section or key is not found, which
            // is how ConfigNxLib detects an absent setting. The returned character count is not
            // needed, because the marshalled StringBuilder ends at the null terminator.
            GetPrivateProfileString(Section, Key, "DEFAULT", temp,2000, path);
            return temp.ToString();
        }
    }
}
