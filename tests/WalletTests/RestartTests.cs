using System;
using System.IO;
using NxTests;
using STRUCT_MASTER;
using StructNxLib;
using Xunit;

namespace WalletTests
{
    /// <summary>
    /// The program restarted on a database that already holds users and wallet accounts: the start
    /// hands the new wallet and IB commission the users of tbl_Users. The test has its own fixture,
    /// so the second service shares its database with no other test.
    /// </summary>
    public class RestartTests : IClassFixture<ServiceFixture>
    {
        readonly ServiceFixture F;
        public RestartTests(ServiceFixture fixture) { F = fixture; }

        [Fact]
        public void ARestartedServiceKnowsTheUsersAndAccountsOpenedBeforeIt()
        {
            F.Exec("INSERT INTO tbl_Users (ProfileID, First, Last, Email) VALUES (290, 'Rae', 'Po', 'rae@w.test')");
            WalletAPI.WalletAPI W = F.Service.oWallet;
            CMT_ACCOUNT_INFO oOpen = null;
            // the upload thread has loaded the packages once the default one is known
            Assert.True(ServiceFixture.WaitFor(() => (oOpen = W.a_OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 290, Currency = "USD", Tag = "BALANCE" })).MSG_USER != "Invalid Package"));
            Assert.True(oOpen.isOpened, oOpen.MSG_USER);
            string sAccount = (string)F.Scalar("SELECT Account FROM tbl_User_Account_Lmt WHERE LoginId = 290 AND Tag = 'BALANCE'");

            NxService.NxService S2 = new NxService.NxService(Path.Combine(F.WorkDir, "NxService.ini"));
            CMT_USER_ACCOUNT_INFO oAcc = S2.oWallet.GET_USER_ACCOUNT_BY_TAG(290, "BALANCE");
            Assert.Equal(sAccount, oAcc.Account);
            Assert.Equal("rae@w.test", oAcc.Email);
            // the IB commission's credit: the cached account is credited
            Assert.NotEqual("", S2.oWallet.MAKE_WALLET_CREDIT(290, sAccount, 3.12).Result);
            Assert.Equal(3.12, Convert.ToDouble(F.Scalar("SELECT Balance FROM tbl_User_Account_Lmt WHERE Account = @p0", sAccount)), 6);
            // an IB report names the user
            FILTER_INFO oFilter = new FILTER_INFO { oType = FILTER_TYPE.NONE, Value = "0", Reserve1 = "290", dtFrom = "2026-01-01", dtTo = "2026-01-02", Initial = 1, MaxCount = 10 };
            Assert.Equal("Rae", S2.oCommissionIB.GET_CLIENT_ACCOUNT_BY_IB_COMM(oFilter).Name);
        }
    }
}
