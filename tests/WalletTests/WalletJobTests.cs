/*
 * Drives WalletAPI and CurrencyAPIRate on the service shared by the "service" collection. The
 * tests cover cache lookups, admin packages, per-profile and KYC-based limits, and instant and
 * gateway-posted transactions. They also cover statistics, admin ledgers, balance snapshots,
 * manual deposits and receipts, payment sources, cash cards and bulk payouts. The constructor
 * blocks until the wallet's packages are loaded, and a static lock and flag make that wait succeed
 * once per run. Small helpers fill null strings, look up accounts, make instant transactions, read
 * database scalars, and capture the JSON body a gateway call left as a file. Each test asserts
 * both on the API's answer and on the rows it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NxTests;
using STRUCT_MASTER;
using StructNxLib;
using Xunit;

namespace WalletTests
{
    /// <summary>
    /// The wallet jobs (WalletAPI, CurrencyAPIRate) through the program's start: the
    /// service's stand-alone wallet, whose caches are filled the way a caller fills them. Each test
    /// works on its own seeded profiles (Seeds/wallet.sql), handed to the wallet by the start, so the order of the tests does not matter.
    /// </summary>
    [Collection("service")]
    public class WalletJobTests
    {
        /// <summary>
        /// Fixed once per run in UTC as yyyy-MM-dd, the form in which the filters and snapshot
        /// parameters take dates.
        /// </summary>
        static readonly string Today = DateTime.UtcNow.ToString("yyyy-MM-dd");
        /// <summary>
        /// xUnit builds a new instance for each test, so the readiness wait is guarded by these
        /// static members rather than by instance state.
        /// </summary>
        static readonly object oInit = new object();
        static bool bInit;
        readonly ServiceFixture F;
        readonly WalletAPI.WalletAPI W;

        public WalletJobTests(ServiceFixture fixture)
        {
            F = fixture;
            W = fixture.Service.oWallet;
            // The lock makes later constructors wait while the first is still polling; after that
            // they return at once.
            lock (oInit)
            {
                if (bInit) return;
                // The upload thread has loaded the packages once the default one is known.
                Assert.True(ServiceFixture.WaitFor(() => W.a_OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 201, Currency = "USD", Tag = "BALANCE" }).MSG_USER != "Invalid Package"));
                // The flag is set only after the wait succeeds. If the assertion throws, the next
                // test's constructor tries again.
                bInit = true;
            }
        }

        /// <summary>Callers send "" rather than null strings (a null is a missing SQL parameter).</summary>
        static T Fill<T>(T o)
        {
            // Only public fields that are strings and currently null are changed; properties and
            // other field types are left as they are. Returning the same object lets Fill wrap an
            // object initializer inline.
            foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(o) == null))
                f.SetValue(o, "");
            return o;
        }

        /// <summary>
        /// An unknown account number comes back with Balance -1, as the start-up test shows for
        /// 999999.
        /// </summary>
        CMT_USER_ACCOUNT_INFO Acc(string sAccount) => W.GET_USER_ACCOUNT(new CMT_PARAM_USER_ACCOUNT { Account = sAccount });

        /// <summary>
        /// Every instant transaction goes through MAKE_WALLET_TRANS_INSTANT with empty Remarks. A
        /// refusal leaves TransRef empty and puts the reason in MSG.
        /// </summary>
        CMT_TRANS_RESP Trans(CMT_TRANS_TYPE oType, string sFrom, string sTo, double Amount) =>
            W.MAKE_WALLET_TRANS_INSTANT(new CMT_TRANS_REQ { Type = oType, SenderID = sFrom, ReceiptID = sTo, Remarks = "", Amount = Amount });

        /// <summary>
        /// Converts whatever single value the query returns to double, so counts, statuses and
        /// amounts can all be compared as numbers.
        /// </summary>
        double Db(string sSql, params object[] args) => Convert.ToDouble(F.Scalar(sSql, args));

        /// <summary>Runs a call that posts to the gateway and returns the body the stand-in received.</summary>
        string Gateway(string sPath, Func<Task<string>> call)
        {
            // Bodies are files named after the path plus a dash, and the directory may not exist
            // before the first post.
            Func<string[]> files = () => Directory.Exists(F.GatewayDir) ? Directory.GetFiles(F.GatewayDir, sPath + "-*.json") : new string[0];
            // The list taken before the call is subtracted afterwards, so exactly one new file
            // must appear. Single fails on zero or several, so two posts to the same path must not
            // run inside one Gateway call.
            string[] before = files();
            // Blocks on the task with .Result, and fails unless the call reports a successful
            // callback.
            Assert.Equal("Send data Callback successful", call().Result);
            return File.ReadAllText(files().Except(before).Single());
        }

        [Fact]
        public void StartUpAndLookUpsAnswerFromTheCaches()
        {
            // 201001 is seeded for profile 201 with 1000 in USD.
            CMT_USER_ACCOUNT_INFO oAcc = Acc("201001");
            Assert.Equal(1000, oAcc.Balance);
            Assert.Equal("USD", oAcc.Currency);
            Assert.Equal(201, oAcc.Profile);
            // The tag is given in lower case and still finds the account.
            Assert.Equal("201001", W.GET_USER_ACCOUNT_BY_TAG(201, "balance").Account);
            Assert.Contains(W.GET_USER_ACCOUNT_BY_ID(201), a => a.Account == "201001");
            Assert.Equal("201001", W.GET_USER_ACCOUNT_BY_ACCOUNT(201L, "201001").Account);
            string sCurr = "";
            // Asked for EUR, the default wallet is still 201001, and the ref argument is
            // overwritten with that wallet's real currency, USD.
            Assert.Equal("201001", W.GET_USER_DEFAULT_WALLET(201, "EUR", ref sCurr));
            Assert.Equal("USD", sCurr);
            // The first argument is empty and the country code alone selects the setting; IN
            // offers INR and USD and activates on KYC upload.
            CMT_SETTING_COUNTRY oCountry = W.GET_USER_ACCOUNT_BY_COUNTRY("", "IN");
            Assert.Equal(new[] { "INR", "USD" }, oCountry.lstCurrency);
            Assert.Equal(CMT_ACTIVATION_INITIAL.ON_KYC_UPLOAD, oCountry.oKYC);
            // The number 999999 is not seeded, which gives the -1 sentinel balance.
            Assert.Equal(-1, Acc("999999").Balance);
        }

        [Fact]
        public void PackageAddedAtRunTimeOpensTaggedAccounts()
        {
            // A local factory, so each of the four transaction infos gets its own AUTO object with
            // no fee.
            CMT_ADM_ACT_TRANS Auto() => new CMT_ADM_ACT_TRANS { Fee = 0, Type = CMT_TRANS_PROCESS_TYPE.AUTO };
            CMT_ADM_ACT_TYPE oPkg = new CMT_ADM_ACT_TYPE { AccountType = "Euro", Currency = "EUR", Multiple = ENABLE_DISABLE.DISABLE, Info_Dept = Auto(), Info_WDraw = Auto(), Info_Send = Auto(), Info_Recv = Auto() };
            // Every field named Lmt_ is set to 5000 by reflection, so no limit of the new package
            // is left at zero.
            foreach (var f in typeof(CMT_ADM_ACT_TYPE).GetFields().Where(f => f.Name.StartsWith("Lmt_")))
                f.SetValue(oPkg, 5000.0);
            // The success message ends with a space, and the comparison needs it.
            Assert.Equal("ADM_ACCOUNT Created successfully ", W.ADD_ADM_ACCOUNT_TYPE(oPkg).MSG_USER);
            // Adding the EUR package creates three admin ledger accounts in EUR, each with a zero
            // balance.
            Assert.Equal(3, Db("select count(*) from tbl_WLT_Adm_Account where [Currency] = 'EUR' and Balance = 0"));
            CMT_ADM_ACT_TYPE oEur = W.GET_ADM_ACCOUNT_TYPE(new CMT_ADM_ACT_TYPE_INFO { Currency = "EUR" }).Single();
            // A package added this way does not become the default.
            Assert.Equal(ENABLE_DISABLE.DISABLE, oEur.Default);

            // Open at once on the new package; the account carries the BALANCE tag.
            CMT_ACCOUNT_INFO oOpen = W.OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 203, PkgID = oEur.AccountTypeId, Currency = "EUR" });
            Assert.True(oOpen.isOpened, oOpen.MSG_USER);
            string sAcc = oOpen.AccountNo.ToString();
            Assert.Equal("BALANCE", F.Scalar("select [Tag] from tbl_User_Account_Lmt where Account = @p0", sAcc));
            Assert.Equal(sAcc, W.GET_USER_ACCOUNT_BY_TAG(203, "BALANCE").Account);
            // The opened-account mail goes to profile 203's e-mail with the account number in the
            // subject. WaitFor polls the fixture's mail directory because the mail arrives later.
            Assert.True(ServiceFixture.WaitFor(() => Directory.GetFiles(F.MailDir, "*.eml").Select(File.ReadAllText).Any(m => m.Contains("X-Rcpt-To: cid@w.test") && m.Contains("Subject: Wallet " + sAcc))));
            // A second open on the same package by the same profile is refused.
            Assert.Equal("You already have account under this package", W.OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 203, PkgID = oEur.AccountTypeId, Currency = "EUR" }).MSG_USER);
            // the check counts the package's currency, whatever currency the request names
            Assert.Equal("You already have account under this package", W.a_OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 203, PkgID = oEur.AccountTypeId, Currency = "JPY", Tag = "BALANCE" }).MSG_USER);

            // The new account joins the BALANCE mini statement, credits shown as credits.
            W.MAKE_WALLET_CREDIT(203, sAcc, 7);
            // The credit of 7 appears in the BALANCE mini statement with the profile's full name
            // and CREDIT as its type.
            Assert.Contains(W.GET_ADM_MINI_STATE_BY_TAG(new CMT_WLT_PARAM { Field1 = "BALANCE" }), m => m.Account == sAcc && m.Amt == 7 && m.Ty == CMT_DEBIT_CREDIT.CREDIT && m.Name == "Cid Ng");

            // The default package, by tag, as CommissionLib's signup opens them.
            CMT_OPEN_ACCOUNT oReq = new CMT_OPEN_ACCOUNT { Profile = 202, PkgID = 0, Currency = "USD", Tag = "CREDIT" };
            // PkgID 0 picks the default package; sending the identical request again is refused
            // the same way as a direct package open.
            Assert.True(W.a_OPEN_AN_ACCOUNT(oReq).isOpened);
            Assert.Equal("You already have account under this package", W.a_OPEN_AN_ACCOUNT(oReq).MSG_USER);

            // Passing an object that already has an AccountTypeId to ADD_ADM_ACCOUNT_TYPE updates
            // it instead of creating a new type.
            oEur.AccountType = "Euro 2";
            Assert.Equal("ADM_ACCOUNT Updated successfully ", W.ADD_ADM_ACCOUNT_TYPE(oEur).MSG_USER);
            // The first delete succeeds, and a second delete of the same id reports the type as
            // not valid.
            Assert.True(W.DEL_ADM_ACCOUNT_TYPE(new CMT_PARAM_INFO { AccountTypeId = oEur.AccountTypeId }).Result);
            Assert.Equal("AccountType Not Valid ", W.DEL_ADM_ACCOUNT_TYPE(new CMT_PARAM_INFO { AccountTypeId = oEur.AccountTypeId }).MSG_USER);
        }

        [Fact]
        public void LimitsAndStatusAreStoredPerProfile()
        {
            // With an empty Currency, GET_USER_RISK returns profile 212's rows, here exactly one,
            // with a receive daily limit of 10000 before the update.
            CMT_USER_RISK_LMT oRisk = W.GET_USER_RISK(new CMT_ADM_PARAM_FILTER { Profile = 212, Currency = "" }).Single();
            Assert.Equal("usd.png", oRisk.Logo);
            Assert.Equal(10000, oRisk.oRecv.Lmt_Stat.Lmt_Daily);
            // Sets profile 212's receive limits to 50 per transaction, 60 daily and 70 overall,
            // and enables them.
            Assert.True(W.UPDATE_USER_RISK_LIMIT(new CMT_ADM_LMT { Profile = 212, oTransType = CMT_TRANS_TYPE.Receive, Status = ENABLE_DISABLE.ENABLE, Lmt_PerTrans = 50, Lmt_Daily = 60, Lmt_Overall = 70 }).Result);
            oRisk = W.GET_USER_RISK_BY_CURR(new CMT_ADM_PARAM_FILTER { Profile = 212, Currency = "USD" }).Single();
            Assert.Equal(ENABLE_DISABLE.ENABLE, oRisk.oRecv.Lmt_Stat.Status);
            // Daily now reads 60. A send of 55 stays under that but exceeds the per-transaction
            // 50, so the send below trips the per-transaction receive check.
            Assert.Equal(60, oRisk.oRecv.Lmt_Stat.Lmt_Daily);
            // The new limit takes effect at once: Ann (1000) cannot send 55.
            Assert.StartsWith("Receipt Transaction Limit Reached", Trans(CMT_TRANS_TYPE.SEND, "201001", "212001", 55).MSG);
            // Disabling the profile shows up as Risk_Status DISABLE in a lookup that names no
            // currency.
            Assert.True(W.UPDATE_USER_RISK_STATUS(new CMT_PARAM_USER_STATUS { Profile = 212, Status = ENABLE_DISABLE.DISABLE }).Result);
            Assert.Equal(ENABLE_DISABLE.DISABLE, W.GET_USER_RISK_BY_CURR(new CMT_ADM_PARAM_FILTER { Profile = 212, Currency = "" }).Single().Risk_Status);
        }

        /// <summary>
        /// The start hands over each user's KYC state: 225's documents are all approved, so its
        /// account takes the package's User limits; 226 has a pending one and takes the UserNon ones.
        /// </summary>
        [Fact]
        public void OpenedAccountTakesTheLimitsOfTheUsersKycState()
        {
            // There is exactly one USD package, and both profiles open on it.
            int iPkg = W.GET_ADM_ACCOUNT_TYPE(new CMT_ADM_ACT_TYPE_INFO { Currency = "USD" }).Single().AccountTypeId;
            // Each tuple pairs a profile with its expected send limits in the order overall,
            // daily, per transaction: 100000 for each in one case, and 3000, 300, 30 in the other.
            foreach (var (Profile, Limits) in new[] { (225, new[] { 100000.0, 100000, 100000 }), (226, new[] { 3000.0, 300, 30 }) })
            {
                CMT_ACCOUNT_INFO oOpen = W.OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = Profile, PkgID = iPkg, Currency = "USD" });
                Assert.True(oOpen.isOpened, oOpen.MSG_USER);
                // Reads back the send limits the opened account received, through the same lookup
                // that takes a currency.
                CMT_ADM_LMT oSend = W.GET_USER_RISK_BY_CURR(new CMT_ADM_PARAM_FILTER { Profile = Profile, Key = "", Currency = "USD" }).Single().oSend.Lmt_Stat;
                Assert.Equal(Limits, new[] { oSend.Lmt_Overall, oSend.Lmt_Daily, oSend.Lmt_PerTrans });
            }
        }

        [Fact]
        public void FirstAccountIsMailedToTheProfile()
        {
            // Vic and Wes have no account yet; the opened-account mail reaches their e-mail.
            Func<CMT_ACCOUNT_INFO, string, bool> Mailed = (oOpen, sTo) => oOpen.isOpened && ServiceFixture.WaitFor(() => Directory.GetFiles(F.MailDir, "*.eml").Select(File.ReadAllText).Any(m => m.Contains("X-Rcpt-To: " + sTo) && m.Contains("Subject: Wallet " + oOpen.AccountNo)));
            // Mailed returns false at once if the account did not open; otherwise it polls for a
            // mail to the given address whose subject names the new account. The first profile
            // opens by tag on the default package, and the second by explicit package id.
            Assert.True(Mailed(W.a_OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 222, PkgID = 0, Currency = "USD", Tag = "BALANCE" }), "vic@w.test"));
            int iPkg = W.GET_ADM_ACCOUNT_TYPE(new CMT_ADM_ACT_TYPE_INFO { Currency = "USD" }).Single().AccountTypeId;
            Assert.True(Mailed(W.OPEN_AN_ACCOUNT(new CMT_OPEN_ACCOUNT { Profile = 223, PkgID = iPkg, Currency = "USD" }), "wes@w.test"));
        }

        [Fact]
        public void CommissionWalletKeepsItsStatistics()
        {
            // The wallet CommissionLib builds (4-argument constructor) drains its own statistics queue.
            CMT_TRANS_REQ oReq = new CMT_TRANS_REQ { Type = CMT_TRANS_TYPE.DEPOSIT, SenderID = "224001", ReceiptID = "", Remarks = "", Amount = 25 };
            // The commission wallet may refuse at first, so the deposit is retried until it
            // returns a TransRef.
            Assert.True(ServiceFixture.WaitFor(() => F.Service.oCommissionAFL.MAKE_WALLET_TRANS_INSTANT(oReq).TransRef != ""));
            // Exactly one statistics row with Deposit 25 must appear, which shows the commission
            // wallet's own queue was drained.
            Assert.True(ServiceFixture.WaitFor(() => Db("select count(*) from Stat_WLT_Usr_Dept where Account = '224001' and Deposit = 25") == 1));
        }

        [Fact]
        public void InstantDepositWithdrawalAndTransfer()
        {
            // The package is AUTO, so each transaction moves Balance at once: Dee 500 +100 -30 -60.
            CMT_TRANS_RESP oDep = Trans(CMT_TRANS_TYPE.DEPOSIT, "204001", "", 100);
            Assert.NotEqual("", oDep.TransRef);
            // The deposit's ledger row is found by LedgerID with TransType 3 and amount 100, and
            // its Debit_Credit is 2; the withdrawal's row below reads 1.
            Assert.Equal(2, Db("select Debit_Credit from tbl_UserLedger where LedgerId = @p0 and TransType = 3 and Amount = 100", oDep.LedgerID));
            // 500 + 100 = 600, the balance moving at once because the package is AUTO.
            Assert.Equal(600, Acc("204001").Balance);
            Assert.Equal(1, Db("select Debit_Credit from tbl_UserLedger where LedgerId = @p0", Trans(CMT_TRANS_TYPE.WITHDRAW, "204001", "", 30).LedgerID));
            Assert.Equal(570, Acc("204001").Balance);
            // The receiver is named by e-mail and resolves to 205001.
            CMT_TRANS_RESP oSend = Trans(CMT_TRANS_TYPE.SEND, "204001", "eve@w.test", 60);
            Assert.NotEqual("", oSend.TransRef);
            // The transfer is recorded in tbl_Internal_Transfer against the sending ledger row
            // with Status 1.
            Assert.Equal(1, Db("select count(*) from tbl_Internal_Transfer where LedgerId_Send = @p0 and [Status] = 1", oSend.LedgerID));
            // 570 - 60 = 510 on the sender, 60 on the receiver, and nothing pending on either
            // side.
            Assert.Equal(new[] { 510.0, 0, 60, 0 }, new[] { Acc("204001").Balance, Acc("204001").Pending, Acc("205001").Balance, Acc("205001").Pending });
            Assert.Equal(60, Db("select Balance from tbl_User_Account_Lmt where Account = '205001'"));

            // What the receiver got counts against its daily receive limit (100).
            CMT_TRANS_RESP oOver = Trans(CMT_TRANS_TYPE.SEND, "204001", "205001", 60);
            // The receiver already took 60 today, and 60 + 60 = 120 is over its daily receive
            // limit of 100, so no TransRef is issued.
            Assert.Equal("", oOver.TransRef);
            Assert.StartsWith("Receipt Daily Limit Reached", oOver.MSG);
            // After a withdrawal of 500 Dee has 10: a send of 30 is refused, as is one to an unknown e-mail.
            Trans(CMT_TRANS_TYPE.WITHDRAW, "204001", "", 500);
            // 510 - 500 = 10, which cannot cover 30.
            Assert.Equal("Not enough balance to make transfer", Trans(CMT_TRANS_TYPE.SEND, "204001", "eve@w.test", 30).MSG);
            // An e-mail that matches no account is refused before any balance check.
            Assert.Equal("Invalid Receipt Account", Trans(CMT_TRANS_TYPE.SEND, "204001", "nobody@w.test", 5).MSG);
            // Refused transactions leave both balances as they were.
            Assert.Equal(new[] { 10.0, 60 }, new[] { Acc("204001").Balance, Acc("205001").Balance });
        }

        [Fact]
        public void StatisticsAndAdminLedgersPerCurrency()
        {
            // Two deposits of 100 and 50 with a send of 10 between them, all in GBP.
            Trans(CMT_TRANS_TYPE.DEPOSIT, "208001", "", 100);
            Assert.NotEqual("", Trans(CMT_TRANS_TYPE.SEND, "208001", "209001", 10).TransRef);
            Trans(CMT_TRANS_TYPE.DEPOSIT, "208001", "", 50);
            // The daily statistics row sums both deposits to 150 alongside the send of 10. The
            // receiver gets its own row with Receive 10, and WaitFor polls because the statistics
            // are written later.
            Assert.True(ServiceFixture.WaitFor(() => Db("select count(*) from Stat_WLT_Usr_Dept_Daily where Account = '208001' and Deposit = 150 and Send = 10") == 1));
            Assert.True(ServiceFixture.WaitFor(() => Db("select count(*) from Stat_WLT_Usr_Dept where Account = '209001' and Receive = 10") == 1));
            // Field1 names the currency. The snapshot totals deposits 150, withdrawals 0 and
            // internal transfers 10.
            CMT_WLT_ADM_DW oAll = W.GET_ADM_DWI_SNAP(new CMT_WLT_PARAM { Field1 = "GBP" });
            Assert.Equal(new[] { 150.0, 0, 10 }, new[] { oAll.Dept, oAll.WDraw, oAll.ITC });
            // One admin deposit statistics row is kept per currency.
            Assert.Equal(1, Db("select count(*) from Stat_WLT_Adm_Dept where Curr = 'GBP'"));
            // A snapshot taken at a given time of day still sees today's 150.
            Assert.Equal(150, W.GET_ADM_DWI_SNAP_TM(new CMT_WLT_PARAM { Field1 = "GBP", Field2 = Today + " 23:55:55" }).oWLTSmr.Dept);

            // Count is 4: two deposits, the send and its receipt. Dept 160 sums the credits (100 +
            // 50 + 10 received) and WDraw the 10 sent.
            CMT_USER_LEDGER_ADM_ALL oLedger = W.GET_ADM_LEDGER(new WLT_FILTER_INFO { Reserve1 = "GBP", dtFrom = Today, dtTo = Today, Initial = 1, MaxCount = 50 });
            Assert.Equal(new[] { 4, 160.0, 10 }, new[] { oLedger.Count, oLedger.Dept, oLedger.WDraw });
            Assert.Contains(oLedger.lstLedgerADM, l => l.Name == "Ida" && l.oTrans.Amount == 10);
            // the running balance goes forward from the oldest row: 100 first, 150 at the close
            Assert.Equal(new[] { 100.0, 100, 150, 150 }, new[] { oLedger.lstLedgerADM[0].oTrans.Amount, oLedger.lstLedgerADM[0].Balance, oLedger.lstLedgerADM[3].Balance, oLedger.Closing });
            // Selects the deposits of profile 208 for today; Callback_URL is needed only by
            // GET_USER_TRANS, which posts its answer to the gateway.
            WLT_FILTER_INFO oFilter = new WLT_FILTER_INFO { oTransType = CMT_TRANS_TYPE.DEPOSIT, oFilter = CMT_FILTER_TYPE.BYPROFILEID, Value = "208", dtFrom = Today, dtTo = Today, Initial = 1, MaxCount = 10, Callback_URL = "cb" };
            CMT_ADM_USER_TRANS_ALL oUser = W.GET_ADM_USER_TRANS(oFilter);
            // The two deposits, each row carrying the profile's e-mail.
            Assert.Equal(2, oUser.Count);
            Assert.All(oUser.lstLedger, l => Assert.Equal("hal@w.test", l.Email));
            // The demo call answers with the same two rows directly instead of posting them.
            Assert.Equal(2, W.GET_USER_TRANS_DEMO(oFilter).lstLedger.Count);
            // The posted JSON carries the same count.
            Assert.Contains("\"Count\":2", Gateway("get_usr_trans", () => W.GET_USER_TRANS(oFilter)));
            // the count takes the page's email filter too: Ida made no deposit
            oFilter.oFilter = CMT_FILTER_TYPE.BYEMAIL;
            oFilter.Value = "ida@";
            // Switching the filter to an e-mail fragment also narrows Count, not only the page;
            // the profile matching that fragment has no deposits.
            Assert.Equal(0, W.GET_ADM_USER_TRANS(oFilter).Count);
        }

        [Fact]
        public void CrossCurrencyTransferUsesTheServedRate()
        {
            CurrencyAPIRate.CurrencyAPIRate oRates = F.Service.oCurrencyRate;
            // The pair is stored as source AEDUSD against master USDAED with Reverse set.
            CurrencyAPIRate.MASTER_SYMBOL oSym = new CurrencyAPIRate.MASTER_SYMBOL { SourcePair = "AEDUSD", MasterPair = "USDAED", Reverse = 1 };
            Assert.True(oRates.ADD_SUB_PAIR(oSym).Result);
            // Adding an identical pair a second time is refused.
            Assert.False(oRates.ADD_SUB_PAIR(oSym).Result);
            Assert.Contains(oRates.GET_SUB_PAIR(), s => s.SourcePair == "AEDUSD" && s.MasterPair == "USDAED");

            // The source's URL (the stand-in) is polled at start; AED is its first pair.
            CMT_TRANS_RESP oResp = null;
            // The cross-currency send fails until the rate has been fetched, so it is retried with
            // a longer WaitFor limit; the last MSG is shown if it never succeeds.
            Assert.True(ServiceFixture.WaitFor(() => (oResp = Trans(CMT_TRANS_TYPE.SEND, "206001", "207001", 10)).TransRef != "", 60), oResp?.MSG);
            // The served USDAED price is 3.6725.
            Assert.Equal(3.6725, oRates.GET_SYMBOL_PRICE("USDAED"));
            // 10 USD × 3.6725 = 36.725 AED, which is credited to the receiver's ledger and
            // balance, compared to 6 decimal places.
            Assert.Equal(36.725, Db("select Amount from tbl_UserLedger where Account = '207001' and Debit_Credit = 2"), 6);
            Assert.Equal(36.725, Acc("207001").Balance, 6);
            // back to USD at the unrounded inverse rate: 10 / 3.6725
            Assert.NotEqual("", Trans(CMT_TRANS_TYPE.SEND, "207001", "206001", 10).TransRef);
            // The sender kept 90 after sending 10 and now gains 10 ÷ 3.6725 ≈ 2.722941 USD,
            // computed without rounding the rate.
            Assert.Equal(90 + 10 / 3.6725, Acc("206001").Balance, 6);
            // Every pair is stored under its own code, BDT (ninth, ~10 s a pair) included.
            Assert.True(ServiceFixture.WaitFor(() => Db("select count(*) from tbl_Curr_Master where SourcePair = 'USDBDT'") > 0, 150));
        }

        [Fact]
        public void TransferWithGatewayCallback()
        {
            // MAKE_WALLET_TRANS posts its result to get_wal_trans instead of returning it, and the
            // body is read from the captured file.
            string sBody = Gateway("get_wal_trans", () => W.MAKE_WALLET_TRANS(new CMT_TRANS_REQ { Type = CMT_TRANS_TYPE.BINANCE, SenderID = "210001", ReceiptID = "211001", Remarks = "", Amount = 10, CallBack = "abc" }));
            // The TransRef in the body equals the Reference on the sender's ledger row.
            Assert.Contains("\"TransRef\":\"" + F.Scalar("select Reference from tbl_UserLedger where Account = '210001'") + "\"", sBody);
            Assert.Contains("\"Amount\":10.0", sBody);
            // The sender holds 90 after sending 10, and the receiver holds the 10 it received.
            Assert.Equal(90, Acc("210001").Balance);
            Assert.Equal(10, Acc("211001").Balance);
        }

        [Fact]
        public void AdminCreditAndDailySnapshot()
        {
            // A successful credit returns a 17-digit reference, which MSG_USER repeats.
            Ret_STRING oCredit = W.MAKE_WALLET_CREDIT(221, "221001", 40.5);
            Assert.Matches("^[0-9]{17}$", oCredit.Result);
            Assert.Equal("Credited to wallet #" + oCredit.Result, oCredit.MSG_USER);
            Assert.Equal(40.5, Acc("221001").Balance);
            // Profile 220 does not own 221001, so the credit is refused with an empty Result.
            Assert.Equal("", W.MAKE_WALLET_CREDIT(220, "221001", 5).Result);

            // a movement at 23:58 falls in that day's window
            F.Exec("insert into tbl_UserLedger (LoginId, Account, [Status], Source, TransType, Amount, Fee, Debit_Credit, CreatedOn) values (299, '299001', 1, 1, 1, 7, 0, 2, @p0)", DateTime.Parse(Today).AddMinutes(-2));
            // The snapshot job reports 221 with 40.5 and a Dept_WDraw of 2.
            Assert.Contains(W.INTIALIZE_WLT_SNAP1(), m => m.Profile == 221 && m.Busi == 40.5 && m.Dept_WDraw == 2);
            // The inserted row is stamped 23:58 yesterday (today's midnight minus 2 minutes), so
            // it lands in yesterday's snapshot, which is stamped yesterday at 23:56.
            Assert.Equal(7, Db("select Dept from tbl_WLT_User_Bal_Snap where Account = '299001' and [Timestamp] = @p0", DateTime.Parse(Today).AddDays(-1).AddMinutes(23 * 60 + 56)));
            // Today's snapshot for 221001 is stamped 23:56 today.
            Assert.Equal(DateTime.Parse(Today + " 23:56:00"), Convert.ToDateTime(F.Scalar("select [Timestamp] from tbl_WLT_User_Bal_Snap where Account = '221001' and Dept = 40.5")));
            // The account snapshot for today closes at the credited 40.5.
            Assert.Equal(40.5, W.GET_WLT_ACCOUNT_SNAP(new CMT_WLT_PARAM { Field1 = "221001", Field2 = Today, Field3 = Today }).Bal_Close);
        }

        [Fact]
        public void ManualDepositRequestIsApprovedOnce()
        {
            // A manual deposit of 100.25 from user 213 through deposit source 1, with its UTR and
            // receipt file.
            Ret_STRING oReq = W.MAKE_WLT_MANUAL_DEP_REQ(new WLT_MANUAL_DEPT_REQ_ADD { oReq = new WLT_MANUAL_DEPT_REQ { UserID = 213, DeptSrcID = 1, Amount = 100.25, UTR = "UTR213", Receipt = "r.png" } });
            Assert.Equal("Your transaction Ref: " + oReq.Result + " been submitted successfully ", oReq.MSG_USER);
            // The new request is stored under the returned reference with Status 1.
            int iPay = Convert.ToInt32(F.Scalar("select PayID from tbl_WLT_Manual_Dept where Reference = @p0 and Amount = 100.25 and [Status] = 1", oReq.Result));
            WLT_MANUAL_DEPT_REQ_CLNT_GET_ALL oList = W.GET_WLT_CLNT_MANUAL_DEPT_REQ(new FILTER_INFO { Reserve1 = "213", Initial = 1, MaxCount = 10 });
            Assert.Equal(1, oList.Count);
            // The client's list joins in the source's name, Wire for source 1.
            Assert.Equal("Wire", oList.lstReq.Single(r => r.PayID == iPay).oSrcInfo.DeptName);

            WLT_ADM_MANUAL_DEPT_STATUS oApprove = new WLT_ADM_MANUAL_DEPT_STATUS { PayID = iPay, oStatus = STATUS.APPROVED, TransRef = "UTR213", Amt = 100.25, Remarks = "" };
            // Approval credits the 100.25.
            Assert.Equal("Transaction status updated ", W.UPDT_WLT_MANUAL_DEP_REQ(oApprove).MSG_USER);
            Assert.Equal(100.25, Acc("213001").Balance);
            // The same approval sent again returns false, and the balance stays at 100.25.
            Assert.False(W.UPDT_WLT_MANUAL_DEP_REQ(oApprove).Result);
            Assert.Equal(100.25, Acc("213001").Balance);
        }

        [Fact]
        public void BankReceiptIsUploadedListedAndApproved()
        {
            Assert.True(W.MAKE_MANUAL_TRANS_RECEIPT(new WLT_MANUAL_TRANS_ADD { oTrans = new WLT_MANUAL_TRANS { UserID = 214, BankID = 1, Source = WLT_TRANS_SOURCE.BANK, Amount = 100.5, Currency = "USD", UTR = "U214", Receipt = "r2.png" } }).Result);
            // The receipt row is found by its UTR, amount and currency, with [Type] 3.
            int iPay = Convert.ToInt32(F.Scalar("select PayID from tbl_Trans_Manual_Recpt where UTR = 'U214' and Amount = 100.5 and [Currency] = 'USD' and [Type] = 3"));
            WLT_UPD_RECEIPT oUpd = new WLT_UPD_RECEIPT { PayID = iPay, Amount = 99, Status = STATUS.APPROVED, AgentID = 7, Profile = 214 };
            // Approval is refused while the amount differs from the receipt's 100.5.
            Assert.Equal("Amount does not match the receipt ", W.UPDATE_TRANS_MANUAL_TRANS_RECEIPT(oUpd).MSG_USER);
            oUpd.Amount = 100.5;
            // With the matching amount, approval credits 214001.
            Assert.True(W.UPDATE_TRANS_MANUAL_TRANS_RECEIPT(oUpd).Result);
            Assert.Equal(100.5, Acc("214001").Balance);
            // A second approval is refused and the balance does not change.
            Assert.Equal("Receipt is already approved ", W.UPDATE_TRANS_MANUAL_TRANS_RECEIPT(oUpd).MSG_USER);
            Assert.Equal(100.5, Acc("214001").Balance);

            // The range runs from today to tomorrow, and the single row joins in the user's name,
            // the bank name and the e-mail.
            WLT_MANUAL_TRANS_All oAll = W.GET_ADM_UPLOAD_TRANS_RECEIPT(new FILTER_INFO { Reserve2 = "", dtFrom = Today, dtTo = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-dd"), Initial = 1, MaxCount = 10 });
            Assert.Equal(1, oAll.Count);
            WLT_MANUAL_TRANS oRow = oAll.oTrans.Single();
            Assert.Equal(new[] { "Ned Yeo", "HDFC", "ned@w.test" }, new[] { oRow.UserName, oRow.BankName, oRow.Email });
        }

        [Fact]
        public void DepositSourcesAreAddedUpdatedAndDeleted()
        {
            // Fill sets the unset string fields to "", so the insert has a value for every
            // parameter.
            WLT_DEPT_SOURCE_ADD oAdd = new WLT_DEPT_SOURCE_ADD { oSource = Fill(new WLT_DEPT_SOURCE { Source = WLT_TRANS_SOURCE.CRYPTO, DeptName = "USDT", Fee = 1.5, Processing = "1 day", Currency = "USD", BaseCurr = "USD", ExchRate = 1, AUTO_MANUAL = 1 }) };
            Assert.Equal("Source Added successfully", W.ADD_WLT_ADM_DEPT_SOURCE(oAdd).MSG_USER);
            // Reserve1 "0" lists every source, and the new one is found by name. Reserve1 set to
            // its id selects only that source, and Reserve2 carries the new rate 83.5.
            string sId = W.GET_WLT_ADM_DEPT_SOURCE(new CMT_WALLET_PARAM_IN { Reserve1 = "0" }).lstGet.Single(s => s.oSource.DeptName == "USDT").DeptSrcID.ToString();
            CMT_WALLET_PARAM_IN oId = new CMT_WALLET_PARAM_IN { Reserve1 = sId, Reserve2 = "83.5" };
            Assert.Equal("Exchange rate for deposit been updated ", W.UPDATE_WLT_ADM_DEPT_EXCH_RATE(oId).MSG_USER);
            oAdd.oSource.Fee = 2;
            // Sending the same source again updates it rather than adding a second one, as the
            // Single below confirms.
            Assert.Equal("Source Updated successfully", W.ADD_WLT_ADM_DEPT_SOURCE(oAdd).MSG_USER);
            WLT_DEPT_SOURCE oGot = W.GET_WLT_ADM_DEPT_SOURCE(oId).lstGet.Single().oSource;
            // Fee takes the updated 2 while ExchRate keeps 83.5, although oAdd still holds 1, so
            // the update does not overwrite the separately set rate.
            Assert.Equal(new object[] { "1 day", "USD", 2.0, 83.5 }, new object[] { oGot.Processing, oGot.Currency, oGot.Fee, oGot.ExchRate });
            Assert.True(W.DEL_WLT_ADM_DEPT_SOURCE(oId).Result);
        }

        [Fact]
        public void UserPaymentSourcesAreListed()
        {
            // Two bank-wire deposit sources, IBAN1 and IBAN2, are added for profile 215.
            for (int i = 1; i <= 2; i++)
                Assert.True(W.ADD_USER_DEPT_PAY_SOURCE(Fill(new CMT_USER_PAY_DEPT_SOURCE { Profile = 215, SourceID = i, Status = CMT_STATUS.PENDING, oSource_Type = CMT_PAYMENT_OUT_SOURCE.BANK_WIRE, CLIENT_ADMIN = 1, Reserve1 = "IBAN" + i })).Result);
            List<CMT_USER_PAY_DEPT_SOURCE> lstDept = W.GET_USER_DEPT_PAY_SOURCE(215);
            Assert.Equal(new[] { "IBAN1", "IBAN2" }, lstDept.Select(s => s.Reserve1).OrderBy(s => s));
            // an edit that names another profile's deposit source leaves that source as it was
            Assert.True(W.ADD_USER_DEPT_PAY_SOURCE(Fill(new CMT_USER_PAY_DEPT_SOURCE { Profile = 299, SourceID = 1, Status = CMT_STATUS.PENDING, oSource_Type = CMT_PAYMENT_OUT_SOURCE.BANK_WIRE, CLIENT_ADMIN = 1, Reserve1 = "IBAN299" })).Result);
            int iOther = W.GET_USER_DEPT_PAY_SOURCE(299).Single().UserSourceID;
            // Profile 215 sending profile 299's UserSourceID is refused, and the next line shows
            // 299's source unchanged.
            Assert.False(W.ADD_USER_DEPT_PAY_SOURCE(Fill(new CMT_USER_PAY_DEPT_SOURCE { Profile = 215, SourceID = 1, UserSourceID = iOther, oSource_Type = CMT_PAYMENT_OUT_SOURCE.BANK_WIRE, CLIENT_ADMIN = 1, Reserve1 = "IBAN1" })).Result);
            Assert.Equal("IBAN299", W.GET_USER_DEPT_PAY_SOURCE(299).Single().Reserve1);
            // Deletion is keyed by profile and UserSourceID.
            Assert.True(W.DEL_USER_PAY_SOURCE("", 215, lstDept[0].UserSourceID).Result);

            CMT_USER_PAY_WDRAW_SOURCE oWd = Fill(new CMT_USER_PAY_WDRAW_SOURCE { Profile = 215, oSource_Type = CMT_PAYMENT_OUT_SOURCE.CRYPTO, Status = CMT_STATUS.PENDING, Default = 1 });
            Assert.Equal("User withdraw source added successfully ", W.ADD_USER_WDRAW_PAY_SOURCE(oWd).MSG_USER);
            // The identical withdraw source is refused a second time; changing its type to
            // BANK_WIRE then allows a second source.
            Assert.StartsWith("Already Your withdraw source added", W.ADD_USER_WDRAW_PAY_SOURCE(oWd).MSG_USER);
            oWd.oSource_Type = CMT_PAYMENT_OUT_SOURCE.BANK_WIRE;
            Assert.True(W.ADD_USER_WDRAW_PAY_SOURCE(oWd).Result);
            List<CMT_USER_PAY_WDRAW_SOURCE> lstWd = W.GET_USER_WDRAW_PAY_SOURCE("", 215);
            Assert.Equal(2, lstWd.Count);
            // an edit that names another profile's withdraw source leaves that source as it was
            Assert.True(W.ADD_USER_WDRAW_PAY_SOURCE(Fill(new CMT_USER_PAY_WDRAW_SOURCE { Profile = 299, oSource_Type = CMT_PAYMENT_OUT_SOURCE.BANK_WIRE, Status = CMT_STATUS.PENDING, Reserve1 = "IBAN299" })).Result);
            // oWd, still for profile 215, now carries profile 299's UserWdrawID, so the edit is
            // refused.
            oWd.UserWdrawID = W.GET_USER_WDRAW_PAY_SOURCE("", 299).Single().UserWdrawID;
            Assert.False(W.ADD_USER_WDRAW_PAY_SOURCE(oWd).Result);
            Assert.Equal("IBAN299", W.GET_USER_WDRAW_PAY_SOURCE("", 299).Single().Reserve1);
            Assert.True(W.DEL_USER_WDRAW_PAY_SOURCE("", 215, lstWd[0].UserWdrawID).Result);
        }

        [Fact]
        public void OutgoingTransactionsAndTransferLinks()
        {
            // Two outgoing entries for ledgers 901 and 902, with distinct Reserve1 and Reserve7
            // values so each can be recognised.
            for (int i = 1; i <= 2; i++)
                Assert.Equal("USER_OUT_TRANS Created successfully", W.ADD_USER_OUT_TRANS(Fill(new CMT_USER_OUT_TRANS { Profile = 216, LedgerID = 900 + i, oTransType = CMT_DEBIT_CREDIT.DEBIT, Dept_WDraw_ID = 3, Status = CMT_STATUS.REJECT, Reserve1 = "r" + i, Reserve7 = "s" + i })).MSG_USER);
            CMT_USER_OUT_TRANS_ALL oAll = W.GET_USER_OUT_TRANS(new WLT_FILTER_INFO { oFilter = CMT_FILTER_TYPE.ProfileID, Value = "216", Initial = 1, MaxCount = 10 });
            Assert.Equal(2, oAll.Count);
            CMT_USER_OUT_TRANS oOut = oAll.lstTrans.Single(t => t.LedgerID == 901);
            // Every field written comes back on the row for ledger 901.
            Assert.Equal(new object[] { 216, CMT_DEBIT_CREDIT.DEBIT, 3, CMT_STATUS.REJECT, "r1", "s1" }, new object[] { oOut.Profile, oOut.oTransType, oOut.Dept_WDraw_ID, oOut.Status, oOut.Reserve1, oOut.Reserve7 });
            Assert.Equal(2, oAll.lstTrans.Count);
            // Deletion needs both the TransID and the owning profile.
            Assert.True(W.DEL_USER_OUT_TRANS("", oOut.TransID, 216).Result);

            // Links ledger 901 to 902 as an internal transfer, then sets it to SUCCESS, which the
            // table holds as Status 2.
            Assert.True(W.ADD_USER_ITC_LEDGER(new CMT_USER_ITC { LedgerFrom = 901, LedgerTo = 902 }).Result);
            Assert.True(W.UPDATE_USER_ITC_LEDGER(new CMT_USER_ITC_STATUS { LedgerFROM = 901, LedgerTO = 902, Status = CMT_STATUS.SUCCESS }).Result);
            Assert.Equal(2, Db("select [Status] from tbl_Internal_Transfer where LedgerId_Send = 901"));
        }

        [Fact]
        public void RawLedgerEntries()
        {
            // A credit of 5 to 201001 returns a positive ledger id and a timestamp formatted as
            // yyyy-MM-dd HH:mm:ss.
            Ret_BIGINT_W oAdd = W.ADD_USER_LEDGER(Fill(new CMT_USER_TRANS { LoginId = 201, Account = "201001", Status = CMT_STATUS.SUCCESS, Source = CMT_SOURCE.CASH, Trans_type = CMT_TRANS_TYPE.DEPOSIT, Amount = 5, Trans_Source = CMT_DEBIT_CREDIT.CREDIT, Reference = "R1" }));
            Assert.True(oAdd.Result > 0);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", oAdd.Timestamp);
            // An entry naming LoginId 202 on account 201001, with nothing else set, returns -1.
            Assert.Equal(-1, W.ADD_USER_LEDGER(Fill(new CMT_USER_TRANS { LoginId = 202, Account = "201001" })).Result);
            // The ledger id is returned as a long but is passed to these calls as an int.
            Assert.True(W.UPDATE_LEDGER_ENTRY_STATUS("", (int)oAdd.Result, CMT_STATUS.REJECT).Result);
            Assert.True(W.DEL_LEDGER_ENTRY("", (int)oAdd.Result).Result);
            // Deleting the same id again returns this message, spaces included.
            Assert.Equal(" Ledger Id Not Exist  ", W.DEL_LEDGER_ENTRY("", (int)oAdd.Result).MSG_USER);
        }

        [Fact]
        public void UserStatementWithRunningAndOpeningBalances()
        {
            // Tom's daily closes: 3 two days ago, 10 yesterday, and today's (110) already written.
            DateTime dtClose = DateTime.UtcNow.Date.AddMinutes(23 * 60 + 56);
            // The three closes are stamped 23:56 two days ago, yesterday and today, holding 3, 10
            // and 110.
            F.Exec("INSERT INTO tbl_WLT_User_Bal_Snap ([Profile], [Account], [Timestamp], [Balance], [Pending]) VALUES (220, '220001', @p0, 3, 0), (220, '220001', @p1, 10, 0), (220, '220001', @p2, 110, 0)", dtClose.AddDays(-2), dtClose.AddDays(-1), dtClose);
            // From 10: +100 = 110, -30 = 80, +50 credit = 130, -20 = 110.
            Trans(CMT_TRANS_TYPE.DEPOSIT, "220001", "", 100);
            Trans(CMT_TRANS_TYPE.WITHDRAW, "220001", "", 30);
            W.MAKE_WALLET_CREDIT(220, "220001", 50);
            Trans(CMT_TRANS_TYPE.WITHDRAW, "220001", "", 20);

            // Today's statement opens at yesterday's close and runs forward, oldest first.
            CMT_FILTER_LEDGER oFilter = new CMT_FILTER_LEDGER { Profile = 220, Account = "220001", dtFrom = Today, dtTo = Today, Initial = 1, MaxCount = 50, Callback_URL = "cb1" };
            CMT_USER_LEDGER_ALL oAll = W.GET_USER_LEDGER_INSTANT(oFilter);
            // Four movements, opening at yesterday's close of 10 and closing at 110.
            Assert.Equal(new[] { 4, 10.0, 110 }, new[] { oAll.Count, oAll.OpenBalance, oAll.CloseBalance });
            // The running balance after each movement, oldest first.
            Assert.Equal(new[] { 110.0, 80, 130, 110 }, oAll.lstLedger.Select(l => l.Balance));
            string sBody = Gateway("get_usr_legr", () => W.GET_USER_LEDGER(oFilter));
            Assert.Contains("\"OpenBalance\":10.0", sBody);
            // The posted body carries the same four balances, each written with one decimal place.
            Assert.Equal(new[] { "110.0", "80.0", "130.0", "110.0" }, Regex.Matches(sBody, "\"Balance\":([-0-9.]+)").Cast<Match>().Select(m => m.Groups[1].Value));

            CMT_WLT_PARAM oDay = new CMT_WLT_PARAM { Field1 = "220001", Field2 = Today, Field3 = Today };
            CMT_WLT_ACCOUNT_SNAP oSnap = W.GET_WLT_ACCOUNT_SNAP(oDay), oSnap2 = W.GET_WLT_ACCOUNT_SNAP_v2(oDay);
            // Both snapshot versions open today at 10 and close at 110.
            Assert.Equal(new[] { 10.0, 110, 10, 110 }, new[] { oSnap.Bal_Open, oSnap.Bal_Close, oSnap2.Bal_Open, oSnap2.Bal_Close });
            string sYesterday = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");
            oSnap2 = W.GET_WLT_ACCOUNT_SNAP_v2(new CMT_WLT_PARAM { Field1 = "220001", Field2 = sYesterday, Field3 = sYesterday });
            // Yesterday opens at the close from two days ago (3) and closes at 10.
            Assert.Equal(new[] { 3.0, 10 }, new[] { oSnap2.Bal_Open, oSnap2.Bal_Close });
        }

        [Fact]
        public void CashCardIsCreatedRedeemedAndListed()
        {
            // The card's number is returned only in the posted body, as four groups of four
            // letters or digits.
            string sBody = Gateway("ctr_cc", () => W.CREATE_CASH_CARD(new CMT_CASH_CARD { ProfileID = 217, Account = "217001", Amount = 20, Pin = 1234, Remarks = "gift", Source = CMT_CC_SOURCE.CLIENT, Callback_URL = "cc1" }));
            Assert.Contains("\"Result\":true", sBody);
            string sCard = Regex.Match(sBody, "\"Cashcard\":\"([A-Z0-9]{4}( [A-Z0-9]{4}){3})\"").Groups[1].Value;
            // The 20 loaded onto the card is taken from 217001, leaving 80.
            Assert.Equal(80, Acc("217001").Balance);
            // The new card is stored with Status 1 for its amount.
            Assert.Equal(1, Db("select [Status] from tbl_CashCard where Cashcard = @p0 and Amount = 20", sCard));

            // Each redemption posts to make_cc, and the helper returns that body.
            Func<int, string> Redeem = iPin => Gateway("make_cc", () => W.MAKE_CASH_CARD_TRANS(new CMT_CC_REDEEM { Cashcard = sCard, Pin = iPin, Profile_To = 218, Account = "218001", Callback_URL = "cc2" }));
            // A wrong pin is refused, the right one credits 20 to 218001, and a repeat is refused
            // as already redeemed.
            Assert.Contains("Invalid for cash card pin", Redeem(9999));
            Assert.Contains("You cash card redeem successfully ", Redeem(1234));
            Assert.Equal(20, Acc("218001").Balance);
            Assert.Contains("Cash card already been redeemed", Redeem(1234));
            // The pin change and the REJECT status both show in the admin list filtered by the
            // owner's e-mail fragment.
            Assert.True(W.CHANGE_CASH_CARD_PIN(new CMT_CC_PIN_CHNG { Cashcard = sCard, Pin = 4321 }).Result);
            Assert.True(W.UPDATE_CASH_CARD_STATUS(new CMT_CC_STATUS { Profile = 217, Cashcard = sCard, Status = CMT_STATUS.REJECT }).Result);
            CMT_CASH_CARD_ALL oAll = W.GET_ADM_CASH_CARD(new CMT_FILTER { oFilter = CMT_FILTER_TYPE.Email, Value = "quin@", dtFrom = Today, dtTo = Today, Initial = 1, MaxCount = 10 });
            Assert.Equal(new object[] { sCard, 4321, CMT_STATUS.REJECT }, new object[] { oAll.lstCash.Single().Cashcard, oAll.lstCash[0].Pin, oAll.lstCash[0].Status });
        }

        [Fact]
        public void BulkPayoutFileIsRecordedAndSettled()
        {
            // A file payout of two rows, 10 and 15, each filled so no string field is null.
            CMT_BULK_PAYOUT_ALL oBulk = new CMT_BULK_PAYOUT_ALL
            {
                Profile = 219, FileName = "pay1.csv", Currency = "USD", WalletID = "219W", BulkType = CMT_WLT_BULK_TYPE.BY_FILE,
                lstPayout = new[] { 10.0, 15.0 }.Select(a => Fill(new CMT_BULK_PAYOUT_REQ { Name = "x", Email = "x@w.test", Phone = "1", Amount = a, WDraw_Source = CMT_BULK_TRANS_SOURCE.BANK })).ToList()
            };
            // Result is the number of payout rows recorded; sending the same file name again is
            // refused.
            Assert.Equal(2, W.MAKE_BULK_PAYOUT(oBulk).Result);
            Assert.Equal(" File Name Already Exist", W.MAKE_BULK_PAYOUT(oBulk).MSG_USER);
            int iFile = W.GET_BULK_FILE_BY_USER_ID(new CMT_BULK_FILE_BYUSER { UserID = 219 }).Single().BulkFileID;
            // Re-reads the 15 row on each call, so assertions see what was stored after each
            // update.
            Func<CMT_BULK_PAYOUT> Payout15 = () => W.GET_BULK_PAYOUT_BY_USER_ID(new CMT_BULK_USER { UserID = 219, FileId = iFile }).lstPayout.Single(p => p.Amount == 15);
            // Rejecting the 15 payout stores its receipt and leaves the outgoing reference empty.
            Assert.True(W.UPDATE_ADM_BULK_TRANS(new CMT_BULK_TRANS_UPDATE { WalletPayoutID = Payout15().PayoutID, Status = WLT_TRANS_STATUS.REJECTED, Receipt = "rcpt.pdf", OutReference = "", Remarks = "" }).Result);
            Assert.Equal(new[] { "rcpt.pdf", "" }, new[] { Payout15().Receipt, Payout15().Reference_OUT });

            Assert.True(W.UPDATE_BULK_FILE_STATUS(new CMT_BULK_FILE_STAT_PARAM { FileID = iFile, Status = CMT_BULK_STATUS.BENE_CREDIT_COMPLETE }).Result);
            CMT_BULK_FILE_INFO oFile = W.GET_BULK_FILE_BY_USER_ID(new CMT_BULK_FILE_BYUSER { UserID = 219 }).Single();
            // Once the file is complete, it totals 25 requested, 10 succeeded and 15 failed.
            Assert.Equal(new[] { 25.0, 10, 15 }, new[] { oFile.Amount_Req, oFile.Amount_Success, oFile.Amount_Failed });
            // With one row succeeded and one rejected, the file reads PARTIAL_SUCCESS.
            Assert.Equal(WLT_TRANS_STATUS.PARTIAL_SUCCESS, oFile.oStatus);
            Assert.Equal("usd.png", oFile.Logo);
        }
    }
}
