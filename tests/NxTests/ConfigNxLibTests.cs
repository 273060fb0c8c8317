/*
 * Writes a throwaway INI file, loads it with ConfigNxLib and checks that each section's keys land
 * in the matching settings object. A missing file leaves those objects null and does not throw.
 */
using System.IO;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>The INI settings job, read through the kernel32 stand-in.</summary>
    public class ConfigNxLibTests
    {
        [Fact]
        public void LoadsEverySectionItReads()
        {
            // A GUID in the name keeps concurrent runs from sharing one file.
            string sPath = Path.Combine(Path.GetTempPath(), "nx-config-" + System.Guid.NewGuid().ToString("N") + ".ini");
            // Section and key names vary in case and spacing ("Initial CataLog", "USERID", spaces
            // around "="), and a ";" comment line comes first, so the reader has to accept all of
            // these.
            File.WriteAllText(sPath, string.Join("\n",
                "; settings of one service", "[Log Configuration]", "LogPath=logs", "MaxNumOldLogFiles=3", "MaxLogFileLen=5000", "LogType=2",
                "[database configuration]", "Data Source = 127.0.0.1,1433", "Initial CataLog=NxBackOffice", "USERID=sa", "Password=\"Secret_123\"",
                "[MT_DLL_PATH]", "Path=mt5", "Verify=7",
                "[MT_IMPORT_EXPORT]", "Type=1", "ManagerID=1001", "MTPassword=mp", "MTConfig=cfg", "MTGroup=real", "IncrementBY=10", "ACPASSWORD=ap",
                "[SOCK_CONFIG]", "ENABLE_SSL=1", "SOCK_QUOTE=q", "SOCK_TRADE=t", "SOCK_RESERVE1=r1", "SOCK_RESERVE2=r2", "SOCK_RESERVE3=r3", "SOCK_SSL_PATH=p", "SOCK_SSL_PWD=w",
                "[API SESSION]", "ACTIVATE=1", "SESSION_LEN=35", "SESSION_IDLE_MIN=15"));
            var oConfig = new ConfigNxLib.ConfigNxLib(sPath);
            // The file is deleted straight after construction, so every value has to be read
            // inside the constructor.
            File.Delete(sPath);

            Assert.Equal("logs", oConfig.oLogger.LogPath);
            Assert.Equal(3, oConfig.oLogger.MaxNumOldLogFiles);
            // LogType=2 maps to BOTH.
            Assert.Equal(LogType.BOTH, oConfig.oLogger.LogType);
            Assert.Equal("127.0.0.1,1433", oConfig.oDBConfig.DataSource);
            Assert.Equal("NxBackOffice", oConfig.oDBConfig.InitialCataLog);
            Assert.Equal("sa", oConfig.oDBConfig.UserID);
            // The quotes around the password value are stripped.
            Assert.Equal("Secret_123", oConfig.oDBConfig.Password);
            Assert.Equal("mt5", oConfig.oMT_DLL_Path.Path);
            Assert.Equal(7, oConfig.oMT_DLL_Path.Verify);
            Assert.Equal(1001, oConfig.oMT_I_E.ManagerID);
            Assert.Equal(10, oConfig.oMT_I_E.IncrementBY);
            Assert.Equal("ap", oConfig.oMT_I_E.ACPassword);
            Assert.Equal("t", oConfig.oSOCK_CONFIG_INI.Web_Trade);
            Assert.Equal("w", oConfig.oSOCK_CONFIG_INI.SSL_Pwd);
            // ACTIVATE=1 maps to ENABLE.
            Assert.Equal(ENABLE_DISABLE.ENABLE, oConfig.oSessionINI.Activate);
            Assert.Equal(35, oConfig.oSessionINI.Session_Token_Len);
            Assert.Equal(15, oConfig.oSessionINI.Session_Idle_Min);
        }

        [Fact]
        public void MissingFileLeavesSettingsNull()
        {
            // Nothing exists at this path, so no section is loaded.
            var oConfig = new ConfigNxLib.ConfigNxLib(Path.Combine(Path.GetTempPath(), "nx-no-such.ini"));
            Assert.Null(oConfig.oLogger);
            Assert.Null(oConfig.oDBConfig);
            Assert.Null(oConfig.oSessionINI);
        }
    }
}
