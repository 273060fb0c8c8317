/*
 * Drives the executive library through the shared service fixture. Department masters and
 * sub-masters are created at run time, and executives are added with permits that point at them.
 * The tests then read those rows back, log in with the password taken from the captured login
 * mail, and delete a master. Every class in the "service" collection shares one database and one
 * mail directory for the whole run, so each test picks its own master names and e-mail addresses.
 * The shared permit flags are reused for each sub-master and for the role defaults, so checks such
 * as a disabled Delete follow from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>Department masters, executives, their login and permits, role defaults.</summary>
    [Collection("service")]
    public class ExecutiveLibTests
    {
        readonly ServiceFixture fx;
        /// <summary>
        /// Taken from the fixture's service, so each test calls the same library object that the
        /// program built from its INI.
        /// </summary>
        readonly ExecutiveLib.ExecutiveLib oExec;
        public ExecutiveLibTests(ServiceFixture fixture) { fx = fixture; oExec = fx.Service.oExecutive; }

        /// <summary>
        /// Add, Edit and Access are on; Delete and Access_All are off. The first test checks that
        /// the Delete flag survives the round trip through GET_EXECH_SUB_MASTER.
        /// </summary>
        static readonly EXEC_PERMIT oFlags = new EXEC_PERMIT { Add = ENABLE_DISABLE.ENABLE, Edit = ENABLE_DISABLE.ENABLE, Access = ENABLE_DISABLE.ENABLE, Delete = ENABLE_DISABLE.DISABLE, Access_All = ENABLE_DISABLE.DISABLE };

        /// <summary>
        /// Adds an enabled master and then a sub-master under it. ADD_EXECH_MASTER must fill
        /// MasterID on the object passed in, because that ID is read right after the call to link
        /// the sub-master. The returned sub-master carries both IDs for later permit lists.
        /// </summary>
        EXEC_DEPT_MASTER_SUB AddMasterAndSub(string sMaster, string sSub)
        {
            var oMaster = new EXEC_DEPT_MASTER { Master = sMaster, oEnable = ENABLE_DISABLE.ENABLE };
            // The message is compared exactly, including its trailing space.
            Assert.Equal("Master been added successfully ", oExec.ADD_EXECH_MASTER(oMaster).MSG_USER);
            var oSub = new EXEC_DEPT_MASTER_SUB { MasterID = oMaster.MasterID, SubMaster = sSub, oPermit = oFlags };
            Assert.True(oExec.ADD_EXEC_SUB_MASTER(oSub).Result);
            return oSub;
        }

        /// <summary>
        /// Builds an executive whose phone is "+1" followed by the name, which VALIDATE_EXEC_ID
        /// later looks up. With nMaster 0 the permit list is empty. Otherwise it holds one master
        /// with the single sub-master nSub: for example, Executive("Eve", ..., 5, 9) gives phone
        /// "+1Eve" and one permit of master 5 with sub-masters [9].
        /// </summary>
        EXECUTIVE_INFO Executive(string sName, string sEmail, EXEC_ROLE_TYPE oRole, int nMaster = 0, int nSub = 0)
        {
            return new EXECUTIVE_INFO { Name = sName, Email = sEmail, Phone = "+1" + sName, Country = "IN", Status = ENABLE_DISABLE.ENABLE, oRole = oRole, CreatedBy = 1,
                lstPermit = nMaster == 0 ? new List<EXEC_PERMITs>() : new List<EXEC_PERMITs> { new EXEC_PERMITs { MasterID = nMaster, SubMasters = new List<int> { nSub } } } };
        }

        /// <summary>The password in the one login mail the SMTP stand-in received for an address.</summary>
        string MailedPassword(string sAddress)
        {
            // Single throws unless exactly one captured .eml file has this recipient header, so
            // each address may receive only one mail in the whole run. The CRLF after the address
            // stops a longer address that starts the same way from matching.
            string sMail = Directory.GetFiles(fx.MailDir, "*.eml").Select(File.ReadAllText).Single(s => s.Contains("X-Rcpt-To: " + sAddress + "\r\n"));
            // Takes the text between "and password " and the closing period. If the wording
            // differs, the match fails and an empty string is returned rather than an exception.
            return Regex.Match(sMail, "log in with " + sAddress + " and password (\\S+)\\.").Groups[1].Value;
        }

        [Fact]
        public void MastersExecutiveLoginAndPermitReads()
        {
            var oSub = AddMasterAndSub("Finance", "Deposits");
            int nMaster = oSub.MasterID;
            // A second master with the same name is refused by message, so master names behave as
            // unique.
            Assert.Equal("Master been already added", oExec.ADD_EXECH_MASTER(new EXEC_DEPT_MASTER { Master = "Finance", oEnable = ENABLE_DISABLE.ENABLE }).MSG_USER);
            // With ID 0, GET_EXECH_MASTER lists all masters, filtered here by name; with a real
            // ID, as two lines below, a single row comes back.
            Assert.Equal(nMaster, oExec.GET_EXECH_MASTER("", 0).Single(m => m.Master == "Finance").MasterID);
            Assert.True(oExec.UPDATE_EXECH_MASTER(new EXEC_DEPT_MASTER_STATUS { MasterID = nMaster, oEnable = ENABLE_DISABLE.DISABLE }).Result);
            Assert.Equal(ENABLE_DISABLE.DISABLE, oExec.GET_EXECH_MASTER("", nMaster).Single().oEnable);
            // The sub-master row reports its master's name, the same sub-master ID and the permit
            // flags it was added with.
            var oSubRow = oExec.GET_EXECH_SUB_MASTER("", nMaster, 0).Single();
            Assert.Equal("Finance", oSubRow.Master);
            Assert.Equal(oSub.SubMasterID, oSubRow.SubMasterID);
            Assert.Equal(ENABLE_DISABLE.DISABLE, oSubRow.oPermit.Delete);

            var oInfo = Executive("Eve", "eve@core.test", EXEC_ROLE_TYPE.EMPLOYEE, nMaster, oSub.SubMasterID);
            // Result is the new ExecID. Adding the same info again returns -1 and a message about
            // the e-mail.
            int nId = oExec.ADD_EXECUTVE_RET(oInfo).Result;
            Assert.True(nId > 0);
            var oDup = oExec.ADD_EXECUTVE_RET(oInfo);
            Assert.Equal(-1, oDup.Result);
            Assert.Equal("Executive with email already exists ", oDup.MSG_USER);
            // Adding the executive sends the login mail. The password is known only from that
            // mail, so the test checks its length of eight and its character set.
            string sPwd = MailedPassword("eve@core.test");
            Assert.Matches("^[cosmwaletng@213564]{8}$", sPwd);
            Assert.Equal("Eve", oExec.GET_EXEC_INFO_BY_ID(nId).Name);
            Assert.True(oExec.VALIDATE_EXEC_EXIST(nId));
            // Finds the executive by the phone that Executive() built.
            Assert.Equal(nId, oExec.VALIDATE_EXEC_ID(new LOGIN_INFO_UNAME { Phone = "+1Eve" }).Result);

            // the master added at run time names the permit
            var oPermit = oExec.GET_EXECUTIVE_BYID(new LOGIN_PERMIT_INFO { ExecID = nId }).lstPermit.Single();
            Assert.Equal("Finance", oPermit.Master);
            Assert.Equal("Deposits", oPermit.SubMasters.Single().SubMaster);

            // LOGIN_EXECUTIVE_v2 returns a success flag, the ID and the role together;
            // LOGIN_EXECUTIVE, further down, returns only the ID, or -1.
            var oLogin = oExec.LOGIN_EXECUTIVE_v2(new LOGIN_INFO { Email = "eve@core.test", Password = sPwd });
            Assert.True(oLogin.Ret);
            Assert.Equal(nId, oLogin.ExecID);
            Assert.Equal(EXEC_ROLE_TYPE.EMPLOYEE, oLogin.oRole);
            // A wrong old password leaves the password unchanged, which is why the next change
            // using the mailed password still succeeds.
            Assert.Equal("Invalid Old Password or account", oExec.CHANGE_EXEC_PWD(new LOGIN_CHNG_PWD { ExecID = nId, OldPwd = "wrong", NewPwd = "n1", ReCheckPwd = "n1" }).MSG_USER);
            Assert.Equal("Your password changed successfully ", oExec.CHANGE_EXEC_PWD(new LOGIN_CHNG_PWD { ExecID = nId, OldPwd = sPwd, NewPwd = "n1", ReCheckPwd = "n1" }).MSG_USER);
            // After the change the mailed password is refused with -1, and only the new one logs
            // in.
            Assert.Equal(-1, oExec.LOGIN_EXECUTIVE(new LOGIN_INFO { Email = "eve@core.test", Password = sPwd }).Result);
            Assert.Equal(nId, oExec.LOGIN_EXECUTIVE(new LOGIN_INFO { Email = "eve@core.test", Password = "n1" }).Result);
        }

        [Fact]
        public void PrimeAdminGetsTheRoleDefaults()
        {
            var oSub = AddMasterAndSub("Audit", "Ledger");
            var oRole = new EXEC_ROLE_PR { oType = EXEC_ROLE_TYPE.PRIME_ADMIN, oMasterPermit = new List<EXEC_USER_MASTER_PR> { new EXEC_USER_MASTER_PR { MasterID = oSub.MasterID,
                oSubMasterPermit = new List<EXEC_DEPT_MASTER_SUB_PR> { new EXEC_DEPT_MASTER_SUB_PR { SubMasterID = oSub.SubMasterID, SubMaster = "Ledger", oPermit = oFlags } } } } };
            // Adding the same role defaults twice succeeds both times but leaves one PRIME_ADMIN
            // row, so a repeat does not add a second row.
            Assert.True(oExec.ADD_HIER_PERMIT(oRole).Result);
            Assert.True(oExec.ADD_HIER_PERMIT(oRole).Result);
            Assert.Equal(1, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_EC_Hier_Permit WHERE HierType = @p0", (int)EXEC_ROLE_TYPE.PRIME_ADMIN)));
            var oDefault = oExec.GET_HIER_DEFAULT_ROLES(EXEC_ROLE_TYPE.PRIME_ADMIN).Single().lstPermit.Single();
            Assert.Equal("Audit", oDefault.Master);
            Assert.Equal(oSub.SubMasterID, oDefault.SubMasters.Single().SubMasterID);
            // The roles come back in this order, and ADMIN_DIRECTOR is listed even though this
            // test adds no defaults for it.
            Assert.Equal(new[] { EXEC_ROLE_TYPE.PRIME_ADMIN, EXEC_ROLE_TYPE.ADMIN_DIRECTOR }, oExec.GET_HIER_DEFAULT_ROLES(EXEC_ROLE_TYPE.EXECUTIVE_FRAMEWORK_DEF).Select(h => h.oRole).ToArray());

            // ADD_EXECUTVE returns only a flag, so the new ID is read from tbl_EC_Exec by e-mail.
            Assert.True(oExec.ADD_EXECUTVE(Executive("Pam", "pam@core.test", EXEC_ROLE_TYPE.PRIME_ADMIN)).Result);
            int nPrime = Convert.ToInt32(fx.Scalar("SELECT ExecID FROM tbl_EC_Exec WHERE Email = 'pam@core.test'"));
            Assert.Equal(nPrime, oExec.LOGIN_EXECUTIVE(new LOGIN_INFO { Email = "pam@core.test", Password = MailedPassword("pam@core.test") }).Result);
            // GET_ADMIN_ID must find the prime admin just added, so no other test in the shared
            // database may add a PRIME_ADMIN executive.
            Assert.Equal(nPrime, oExec.GET_ADMIN_ID());
            // the role defaults became her permits, and she is her own creator
            var oPam = oExec.GET_EXECUTIVE_v2(0, nPrime).Single(e => e.ExecID == nPrime);
            Assert.Equal(nPrime, oPam.CreatedBy);
            Assert.Equal("Ledger", oPam.lstPermit.Single().SubMasters.Single().SubMaster);
        }

        [Fact]
        public void DeletedMasterNoLongerNamesPermits()
        {
            var oSub = AddMasterAndSub("Payroll", "Slips");
            int nId = oExec.ADD_EXECUTVE_RET(Executive("Dan", "dan@core.test", EXEC_ROLE_TYPE.EMPLOYEE, oSub.MasterID, oSub.SubMasterID)).Result;
            Assert.Equal("Payroll", oExec.GET_EXECUTIVE(nId).Single().lstPermit.Single().Master);
            // After the delete the permit row is still there but its Master name reads null. A
            // second delete of the same ID reports that the ID no longer exists.
            Assert.Equal("Master deleted successfully ", oExec.DEL_EXECH_MASTER("", oSub.MasterID).MSG_USER);
            Assert.Null(oExec.GET_EXECUTIVE(nId).Single().lstPermit.Single().Master);
            Assert.Equal("No such id exists ", oExec.DEL_EXECH_MASTER("", oSub.MasterID).MSG_USER);
        }
    }
}
