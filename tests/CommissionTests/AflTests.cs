using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NxTests;
using StructCRMLib;
using StructNxLib;
using Xunit;

namespace CommissionTests
{
    /// <summary>
    /// The affiliate (AFL) mode of CommissionLib as the program builds it (Service.oCommissionAFL), on the rows of
    /// Seeds/afl.sql: plan 1 shares cash-back through sharing plan 350 and passes the holding bonus through plan 351;
    /// 351 is the referrer of 352 and 353.
    /// </summary>
    [Collection("service")]
    public class AflTests
    {
        /// <summary>
        /// The shared fixture. The tests use its Service, Scalar, Exec and MailDir members and its
        /// static WaitFor.
        /// </summary>
        readonly ServiceFixture fx;
        /// <summary>
        /// Taken from the running service rather than built per test, so the calls hit the same
        /// caches and background workers the program uses.
        /// </summary>
        readonly CommissionLib.CommissionLib oAfl;
        public AflTests(ServiceFixture fixture)
        {
            fx = fixture;
            oAfl = fx.Service.oCommissionAFL;
            // start-up loads its caches on a thread and seeds the wallet last, as a caller waits for it
            ServiceFixture.WaitFor(() => oAfl.GET_USER_ACCOUNT_BY_TAG(357, "BALANCE").Account == "AFL357", 60);
        }

        /// <summary>
        /// A null scalar, meaning no row, reads as 0.0 instead of throwing. That is why polls such
        /// as LevelPaid(...) &gt; 0 simply stay false until the engine has written its row.
        /// </summary>
        double Num(string sSql, params object[] args) { return Convert.ToDouble(fx.Scalar(sSql, args) ?? 0.0); }

        /// <summary>
        /// Only Tm_Str is filled in. The recorders below get their time as this string in
        /// yyyy-MM-dd HH:mm:ss form.
        /// </summary>
        static TIMESTAMP_INFO Tm(string s) { return new TIMESTAMP_INFO { Tm_Str = s }; }

        static AFL_CLT_FILTER Filter(int nProfile, string sFrom, string sTo, int nReferal = 0)
        {
            // Every report in this class is asked with Initial 1 and MaxCount 10. Referal stays 0
            // except in the sub-commission report, which passes 352.
            return new AFL_CLT_FILTER { Profile = nProfile, Referal = nReferal, dtFrom = sFrom, dtTo = sTo, Initial = 1, MaxCount = 10 };
        }

        /// <summary>Subjects of the mails the SMTP stand-in received for an address.</summary>
        string[] Subjects(string sAddress)
        {
            // A missing mail folder gives an empty array rather than an exception. The recipient
            // regex accepts the address with or without angle brackets. Multiline mode makes ^ and
            // $ work per line, and \s*$ absorbs the \r of CRLF lines. A mail with no Subject line
            // yields "".
            return !Directory.Exists(fx.MailDir) ? new string[0] : Directory.GetFiles(fx.MailDir, "*.eml").Select(File.ReadAllText)
                .Where(s => Regex.IsMatch(s, "^X-Rcpt-To: <?" + Regex.Escape(sAddress) + ">?\\s*$", RegexOptions.Multiline))
                .Select(s => Regex.Match(s, "^Subject: (.*)$", RegexOptions.Multiline).Groups[1].Value.Trim()).ToArray();
        }

        /// <summary>Level commission that the sharing engine paid to a referrer for one earning source.</summary>
        double LevelPaid(int nProfile, int nFrom, int nSource)
        {
            // The arguments fill @p0, @p1 and @p2 in order. The result is 0 until the row exists,
            // which is what the WaitFor conditions below rely on.
            return Num("SELECT Commission FROM tbl_AFL_Lvl_Prm_Src_Lvl_Comm WHERE Profile = @p0 AND [From] = @p1 AND Source = @p2", nProfile, nFrom, nSource);
        }

        [Fact]
        public void StartUpSeedsTheWalletWithTheAffiliatesAccounts()
        {
            // The constructor already waited for 357's account, so 352's account is expected to be
            // present here without polling.
            var oAccount = oAfl.GET_USER_ACCOUNT_BY_TAG(352, "BALANCE");
            Assert.Equal("AFL352", oAccount.Account);
            Assert.Equal(30000.0, oAccount.Balance);
            Assert.Equal(352, oAccount.Profile);
        }

        [Fact]
        public void EarningWorkersRecordCashBackAndHoldingBonusOnceAndShareThemUpTheTree()
        {
            // each user is paid in the tier of its own balance (Seeds/afl.sql): 352 cash-back 36 and holding bonus 12000,
            // 358 cash-back 240 and holding bonus 300000; 352's are shared to 351
            Assert.True(ServiceFixture.WaitFor(() => LevelPaid(351, 352, 1) > 0 && LevelPaid(351, 352, 2) > 0, 90));
            // The checks below need this second pass to have run. Equal sums and a row count of
            // one after it are what show that nothing was paid twice. A shorter sleep could let
            // them pass before the worker runs again.
            Thread.Sleep(11000);   // one more pass of the daily worker: its mark has moved on, nothing is paid twice
            // Daily earning rows carry the last second of their day, as the recorder test also
            // shows with 23:59:59.
            DateTime dtDay = new DateTime(2026, 1, 1, 23, 59, 59);
            string sEarned = "SELECT Commission FROM tbl_AFL_Earn_Daily WHERE Profile = @p0 AND Source = @p1 AND [Timestamp] = @p2";
            Assert.Equal(36.0, Num(sEarned, 352, 1, dtDay));
            Assert.Equal(12000.0, Num(sEarned, 352, 2, dtDay));
            Assert.Equal(240.0, Num(sEarned, 358, 1, dtDay));
            Assert.Equal(300000.0, Num(sEarned, 358, 2, dtDay));
            // Exactly one level row for 352's cash-back, so the second worker pass added no new
            // row.
            Assert.Equal(1.0, Num("SELECT count(*) FROM tbl_AFL_Lvl_Prm_Src_Lvl_Comm WHERE Profile = 351 AND [From] = 352 AND Source = 1"));
            // The daily mark has moved past the seeded day, which confirms that the worker
            // actually finished its run.
            Assert.True(Convert.ToDateTime(fx.Scalar("SELECT StatDaily FROM tbl_Stat_CalcTm")) > new DateTime(2026, 1, 2, 0, 0, 0));
            // 10% of the cash-back (3.6) is shared, 5% of it to level 1; the holding bonus (FEE) is passed on whole, 2% to level 1
            Assert.Equal(0.18, LevelPaid(351, 352, 1));
            // 2% of the 12000 holding bonus gives 240.
            Assert.Equal(240.0, LevelPaid(351, 352, 2));

            AFL_USER_STAT oStat = oAfl.GET_AFL_USER_COMM(new TRX_IN_PARAM { Reserve1 = "352" });
            // 12036 is 36 of cash-back plus 12000 of holding bonus.
            Assert.Equal(12036.0, oStat.OvlEarn);
            Assert.Equal(36.0, oStat.TodayCB);
            Assert.Equal(12000.0, oStat.TodayHD);
            // The stat's date is the day of the seeded earnings, not today.
            Assert.Equal("2026-01-01", oStat.oStat.Tm_Str.Substring(0, 10));

            // the referrer's reports read the fractional level income back as it was paid
            AFL_CLT_FILTER oFilter = Filter(351, "2025-12-31", "2026-01-01");
            AFL_REFR_PRM_LVL_SRC_COMM_ALL oLvlSrc = oAfl.GET_AFL_LVL_SRC_COMM(oFilter);
            // One row per source (cash-back and holding bonus) paid from 352 to 351.
            Assert.Equal(2, oLvlSrc.Count);
            // 240.18 = 0.18 + 240. Compared to six places because the sum of doubles need not be
            // exact.
            Assert.Equal(240.18, oLvlSrc.OvlComm, 6);
            Assert.Equal(new[] { 0.18, 240.0 }, oLvlSrc.lstStar.Select(o => o.Comm).OrderBy(d => d));
            // 3.6 is the shared amount from which the 0.18 was taken.
            Assert.Contains(3.6, oLvlSrc.lstStar.Select(o => o.Value));
            AFL_REFR_PRM_SRC_COMM_ALL oSrc = oAfl.GET_AFL_SRC_COMM(oFilter);
            Assert.Equal(new[] { 0.18, 240.0 }, oSrc.lstStar.Select(o => o.Comm).OrderBy(d => d));
            Assert.Contains(3.6, oSrc.lstStar.Select(o => o.Value));
            AFL_REFR_PRM_LVL_COMM_ALL oLvl = oAfl.GET_AFL_LVL_COMM(oFilter);
            Assert.Equal(new[] { 0.18, 240.0 }, oLvl.lstStar.Select(o => o.Comm).OrderBy(d => d));
            Assert.Contains(3.6, oLvl.lstStar.Select(o => o.Value));
            // the profile's running totals add both the commission and the value of each share
            AFL_REFR_PRM_COMM oPrm = oAfl.GET_AFL_PRM_COMM(new TRX_IN_PARAM { Reserve1 = "351" }).oPrm;
            Assert.Equal(240.18, oPrm.Comm, 6);
            // 12003.6 = 3.6 (the shared cash-back) + 12000 (the holding bonus passed on whole).
            Assert.Equal(12003.6, oPrm.Value, 6);
            // With oSrc 2 the admin report lists the level commissions paid, here the same 0.18
            // and 240 as above.
            AFL_ADM_COMMISSION_DAILY oAdm = oAfl.GET_ADM_AFL_DAILY_COMM(new AFL_ADM_COMM_TYPE { oSrc = 2, dtFrom = "2025-12-31", dtTo = "2026-01-01", Initial = 1, MaxCount = 10 });
            Assert.Equal(new[] { 0.18, 240.0 }, oAdm.lstComm.Select(o => o.Comm).OrderBy(d => d));
            // the admin's daily earnings keep the day's cash-back and holding bonus apart
            oAdm = oAfl.GET_ADM_AFL_DAILY_COMM(new AFL_ADM_COMM_TYPE { oSrc = 1, dtFrom = "2025-12-31", dtTo = "2026-01-01", Initial = 1, MaxCount = 10 });
            // Source 1: 36 + 240 = 276 of cash-back for 352 and 358. Source 2: 12000 + 300000 =
            // 312000 of holding bonus.
            Assert.Equal(new[] { "1:276", "2:312000" }, oAdm.lstComm.Select(o => o.Src + ":" + o.Comm).OrderBy(s => s));
        }

        [Fact]
        public void RecordersAccumulateAndTheClientAndAdminReportsReadThemBack()
        {
            var oEarn = new AFL_USER_EARN { Profile = 354, Comm = 12.5, oSource = AFL_COMMISSION_SOURCE.CASHBACK, Comment = "x", oTm = Tm("2024-05-01 10:00:00") };
            // The message is compared verbatim, double space and trailing space included, so any
            // change to the library's wording fails here.
            Assert.Equal("Affiliate  commision added ", oAfl.ADD_AFL_EARN(oEarn).MSG_USER);
            // The same earning is added a second time on purpose. The daily row then holds 12.5 +
            // 12.5 = 25.
            Assert.True(oAfl.ADD_AFL_EARN(oEarn).Result);
            List<AFL_USER_EARN> lstDaily = oAfl.GET_CLNT_DAILY_EARNING(Filter(354, "2024-05-01", "2024-05-01"));
            Assert.Equal(25.0, Assert.Single(lstDaily).Comm);
            // Entered at 10:00:00 but stored under the day's 23:59:59.
            Assert.Equal("2024-05-01 23:59:59", lstDaily[0].oTm.Tm_Str);
            Assert.Equal(AFL_COMMISSION_SOURCE.CASHBACK, Assert.Single(oAfl.GET_CLNT_OVL_SRC_EARNING(new TRX_IN_PARAM { Reserve1 = "354" })).oSource);
            AFL_USER_EARN_ALL oOvl = oAfl.GET_CLNT_OVL_EARNING(new TRX_IN_PARAM { Reserve1 = "354" });
            Assert.Equal(25.0, oOvl.Comm);
            // Zero because 2024-05-01 is not today.
            Assert.Equal(0.0, oOvl.Todays);
            // today's earning is the sum of today's rows of every source
            string sToday = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            // Stamped with the current UTC time so that the row lands in today's total.
            oAfl.ADD_AFL_EARN(new AFL_USER_EARN { Profile = 354, Comm = 4.5, oSource = AFL_COMMISSION_SOURCE.CASHBACK, Comment = "x", oTm = Tm(sToday) });
            oAfl.ADD_AFL_EARN(new AFL_USER_EARN { Profile = 354, Comm = 1.5, oSource = AFL_COMMISSION_SOURCE.MONTHLY_EQUITY_BONUS, Comment = "x", oTm = Tm(sToday) });
            // 4.5 of cash-back plus 1.5 of monthly equity bonus = 6.0.
            Assert.Equal(6.0, oAfl.GET_CLNT_OVL_EARNING(new TRX_IN_PARAM { Reserve1 = "354" }).Todays);
            // an overall earning with no daily row earned nothing today
            AFL_USER_EARN_ALL oNoDaily = oAfl.GET_CLNT_OVL_EARNING(new TRX_IN_PARAM { Reserve1 = "355" });
            // 355 has an overall earning of 7.5 but no daily rows.
            Assert.Equal(7.5, oNoDaily.Comm);
            Assert.Equal(0.0, oNoDaily.Todays);
            AFL_ADM_COMMISSION_DAILY oAdm = oAfl.GET_ADM_AFL_DAILY_COMM(new AFL_ADM_COMM_TYPE { oSrc = 1, dtFrom = "2024-05-01", dtTo = "2024-05-01", Initial = 1, MaxCount = 10 });
            // One row of 25, so the two adds above were merged into a single daily row.
            Assert.Equal(25.0, Assert.Single(oAdm.lstComm).Comm);

            // running totals keep their fractions; the profile/level/source recorder reports its success
            var oLvlSrc = new AFL_REFR_PRM_LVL_SRC_COMM { Profile = 354, Source = 1, Level = 2, Comm = 2.5, Value = 50, oTm = Tm("2024-05-02 10:00:00") };
            Assert.True(oAfl.ADD_AFL_LVL_SRC_COMM(oLvlSrc).Result);
            // Second add of the same record: the level-2 row goes from 2.5 to 5.0.
            Assert.True(oAfl.ADD_AFL_LVL_SRC_COMM(oLvlSrc).Result);
            Assert.Equal(5.0, Num("SELECT Commission FROM tbl_AFL_Lvl_Prm_Src_Lvl_Comm WHERE Profile = 354 AND [Level] = 2"));
            var oLvl = new AFL_REFR_PRM_LVL_COMM { Profile = 354, Level = 1, Comm = 2.5, Value = 50, oTm = Tm("2024-05-02 10:00:00") };
            Assert.Equal("Commission been added for level/source w.r.t to referral ", oAfl.ADD_AFL_LVL_COMM(oLvl).MSG_USER);
            // Added twice, so the profile's level row holds 2.5 + 2.5 = 5.0.
            oAfl.ADD_AFL_LVL_COMM(oLvl);
            Assert.Equal(5.0, Num("SELECT Commission FROM tbl_AFL_Lvl_Prm_Lvl_Comm WHERE Profile = 354"));
            Assert.Equal("Commission been added for level source ", oAfl.ADD_AFL_SRC_COMM(new AFL_REFR_PRM_SRC_COMM { Profile = 354, Source = 1, Comm = 2.5, Value = 50, oTm = Tm("2024-05-02 10:00:00") }).MSG_USER);
            Assert.True(oAfl.ADD_AFL_PRM_COMM(new AFL_REFR_PRM_COMM { Profile = 354, Comm = 2.5, Value = 50, oTm = Tm("2024-05-02 10:00:00") }).Result);
            Assert.Equal(2.5, oAfl.GET_AFL_PRM_COMM(new TRX_IN_PARAM { Reserve1 = "354" }).oPrm.Comm);
            // Read first so the check compares only the 1.25 difference, whatever value the seed
            // or earlier calls left.
            double dVal1 = Num("SELECT Val1 FROM tbl_AFL_Adm_Ovl_Com");
            Assert.Equal("Overall commission been updated ", oAfl.ADD_AFL_OVL_COMMISSION(new AFL_OVL_COMMISSION_UPD { Type = 3, Val = 1.25 }).MSG_USER);
            Assert.Equal(dVal1 + 1.25, Num("SELECT Val1 FROM tbl_AFL_Adm_Ovl_Com"), 6);

            // Referal 352 narrows 354's sub-commission report for 2024-05-02.
            AFL_RFR_SRC_COMM_ALL oSub = oAfl.GET_AFL_LVL_SRC_SUB_COMM(Filter(354, "2024-05-02", "2024-05-02", 352));
            Assert.Equal(1, oSub.Count);
            Assert.Equal(2.5, oSub.lstComm[0].oComm.Comm);
            Assert.Equal(50.5, oSub.lstComm[0].oComm.Value1);
        }

        [Fact]
        public void SignupMailsItsCodeJoinsTheReferralTreeAndTheBackfillPaysItsReferrer()
        {
            var oSignup = new AFL_USER_SIGNUP { First = "Ann", Last = "Lee", Password = "p@ss1234", ReferCode = "AFLREF351", Email_Phone = "ann@afl.test", Source = 1, IPAddr = "1.2.3.4" };
            Assert.Equal("Your signup request has been done ", oAfl.MAKE_AFL_SIGNUP_INITIAL(oSignup).MSG_USER);
            // A second request with the same details is refused even before verification.
            Assert.Equal(" Profile already exists", oAfl.MAKE_AFL_SIGNUP_INITIAL(oSignup).MSG_USER);
            string sCode = null;
            // The assignment inside the lambda keeps the code from the first subject matching
            // "Signup code <code>". FirstOrDefault gives null until such a mail arrives, so the
            // poll stays false until then.
            Assert.True(ServiceFixture.WaitFor(() => (sCode = Subjects("ann@afl.test").Select(s => Regex.Match(s, "^Signup code (\\S+)$").Groups[1].Value).FirstOrDefault(s => s != "")) != null));
            // The code mailed to the user is the one stored in the pending signup row.
            Assert.Equal(sCode, fx.Scalar("SELECT Signupcode FROM tbl_AFL_Signup_Temp WHERE UserName = 'ann@afl.test'"));

            AFL_USER_SIGNUP_RESP oResp = oAfl.MAKE_AFL_SIGNUP_VERIFY(new TRX_IN_PARAM { Reserve1 = sCode });
            int nProfile = oResp.Profile;
            // The new profile number lies above 357, so it is none of the seeded affiliates 351 to
            // 357.
            Assert.True(nProfile > 357);
            Assert.NotEmpty(oResp.ReferCode);
            // The pending signup row moves to Status 2 once it is verified.
            Assert.Equal(2, Convert.ToInt32(fx.Scalar("SELECT Status FROM tbl_AFL_Signup_Temp WHERE Signupcode = @p0", sCode)));
            // After verification the same details are still refused.
            Assert.Equal(" Profile already exists", oAfl.MAKE_AFL_SIGNUP_INITIAL(oSignup).MSG_USER);
            // the refer code and the default plan come from the caches loaded at start-up
            Assert.Equal("351/1/ann@afl.test", fx.Scalar("SELECT CAST(ReferBy AS nvarchar(10)) + '/' + CAST(PkgID AS nvarchar(10)) + '/' + Email FROM tbl_AFL_Users WHERE ProfileID = @p0", nProfile));
            Assert.Equal("351/1", fx.Scalar("SELECT CAST(ReferredBy AS nvarchar(10)) + '/' + CAST(CommissionPlan AS nvarchar(10)) FROM tbl_IBReferal WHERE MasterId = @p0", nProfile));
            // Verification also created a wallet account tagged BALANCE. Its account name is used
            // for the snapshot below.
            string sAccount = Convert.ToString(fx.Scalar("SELECT Account FROM tbl_User_Account_Lmt WHERE LoginId = @p0 AND Tag = 'BALANCE'", nProfile));
            Assert.NotEmpty(sAccount);

            // backfill of balance snapshots: a cash-back for the new affiliate, shared to its referrer, and a new day for 353
            fx.Exec("INSERT INTO tbl_WLT_User_Bal_Snap_T ([Timestamp], Account, Balance, Min_Bal, Max_Bal) VALUES ('2026-01-03 00:00:00', @p0, 300000, 300000, 300000)", sAccount);
            // 353 gets the same 300000 snapshot, so its cash-back for 2026-01-03 should also be
            // 480.
            fx.Exec("INSERT INTO tbl_WLT_User_Bal_Snap_T ([Timestamp], Account, Balance, Min_Bal, Max_Bal) VALUES ('2026-01-03 00:00:00', 'AFL353', 300000, 300000, 300000)");
            // The backfill's payments show up later, hence the poll that follows.
            oAfl.BACKFILL_CALC_CB_LVL();
            Assert.True(ServiceFixture.WaitFor(() => LevelPaid(351, nProfile, 1) > 0 && LevelPaid(351, 353, 1) > 0, 60));
            // 300000 is in tier 100001 at 0.16% = 480; 10% shared = 48; 5% of it to level 1
            Assert.Equal(480.0, Num("SELECT Commission FROM tbl_AFL_Earn_Daily WHERE Profile = @p0 AND Source = 1", nProfile));
            // 48 × 5% = 2.4.
            Assert.Equal(2.4, LevelPaid(351, nProfile, 1));
            AFL_USER_STAT oStat = oAfl.GET_AFL_USER_COMM(new TRX_IN_PARAM { Reserve1 = "353" });
            // Same 480 as the new affiliate because of the same balance. The backfill paid no
            // holding bonus, so TodayHD is 0.
            Assert.Equal(480.0, oStat.TodayCB);
            Assert.Equal(0.0, oStat.TodayHD);
            // The date comes from the snapshot's timestamp, 2026-01-03.
            Assert.Equal("2026-01-03", oStat.oStat.Tm_Str.Substring(0, 10));
        }

        [Fact]
        public void LoginProfileEditPasswordChangeAndResetsMailTheUser()
        {
            Ret_INT oLogin = oAfl.VALIDATE_AFL_USER(new AFL_USER_LOGIN { Email_Phone = "bob@afl.test", Password = "pw351" });
            // Result holds the profile of the valid login.
            Assert.Equal(351, oLogin.Result);
            Assert.Equal("Login credentials are valid", oLogin.MSG_USER);
            // This username is recognised, since the message names the password and not the
            // username.
            Assert.Equal("Invalid Login Password ", oAfl.VALIDATE_AFL_USER(new AFL_USER_LOGIN { Email_Phone = "351351", Password = "x" }).MSG_USER);
            Assert.Equal("Invalid Login Username ", oAfl.VALIDATE_AFL_USER(new AFL_USER_LOGIN { Email_Phone = "nobody", Password = "x" }).MSG_USER);

            Assert.Equal("User information updated ", oAfl.AFL_EDIT_USER_INFO(new AFL_USER_EDIT { Profile = 398, First = "Gus", Last = "New", Addr = "1 Rd", City = "Pune", Country = "IN", State = "MH", Zipcode = "411001" }).MSG_USER);
            Assert.Equal("Pune", fx.Scalar("SELECT City FROM tbl_Users WHERE ProfileID = 398"));
            // A wrong old password is refused and leaves the password unchanged, so the next call
            // with old398 still succeeds.
            Assert.Equal("Failed to change password", oAfl.CHANGE_AGL_USER_PWD(new AFL_USER_CHNG_PWD { Profile = 398, Old_Pwd = "bad", New_Pwd = "x" }).MSG_USER);
            Assert.Equal("Password changed successfully ", oAfl.CHANGE_AGL_USER_PWD(new AFL_USER_CHNG_PWD { Profile = 398, Old_Pwd = "old398", New_Pwd = "new398" }).MSG_USER);
            // The changed password is checked by logging in with it.
            Assert.Equal(398, oAfl.VALIDATE_AFL_USER_INTE(new AFL_USER_LOGIN { Email_Phone = "398398", Password = "new398" }).Result);

            // the reset link's token and the reset password reach the owner by mail
            Assert.True(oAfl.RESET_AGL_USER_PWD_URL(new AFL_USER_RESET_PWD { Email_Phone = "398398" }).Result);
            // The pending reset token is read from the database so that the mail subject can be
            // matched against it.
            string sToken = Convert.ToString(fx.Scalar("SELECT Token FROM tbl_Temp_UIDs WHERE Profile = 398 AND TypeID = 1 AND Status = 1"));
            Assert.True(ServiceFixture.WaitFor(() => Subjects("gus@afl.test").Contains("Reset token " + sToken)));
            // The reset replaces the password with a new one, and this is checked without knowing
            // its value in advance.
            Ret_BOOL oReset = oAfl.RESET_AGL_SET_USER_PWD(new AFL_USER_RESET_PWD { Email_Phone = "398398" });
            Assert.True(oReset.Result);
            Assert.Equal("Password reset successfully ", oReset.MSG_USER);
            string sPwd = Convert.ToString(fx.Scalar("SELECT Password FROM tbl_Users WHERE ProfileID = 398"));
            Assert.NotEqual("new398", sPwd);
            // The new password is neither the previous one nor the reset token.
            Assert.NotEqual(sToken, sPwd);
            // The mail carries the same value that is stored, and the next line logs in with it.
            Assert.True(ServiceFixture.WaitFor(() => Subjects("gus@afl.test").Contains("New password " + sPwd)));
            Assert.Equal(398, oAfl.VALIDATE_AFL_USER_INTE(new AFL_USER_LOGIN { Email_Phone = "398398", Password = sPwd }).Result);
            // An unknown login name gets a refusal message back.
            Assert.Equal("Your profile does not exists", oAfl.RESET_AGL_SET_USER_PWD(new AFL_USER_RESET_PWD { Email_Phone = "000" }).MSG_USER);

            AFL_USER_INFO oInfo = oAfl.GET_AFL_USER_INFO(new TRX_IN_PARAM { Reserve1 = "351" });
            Assert.Equal("bob@afl.test", oInfo.Email);
            // The same 250 of direct business that the referral chart reports for 351.
            Assert.Equal(250.0, oInfo.D_Business);
            Assert.Equal("AFL-P1", oInfo.Commission);
        }

        [Fact]
        public void AdminFindsAffiliatesByIdAndEmailAndSetsLoginAndTradeStatus()
        {
            AFL_ADM_USER_ALL oById = oAfl.GET_ADM_AFL_USERS(new FILTER_INFO { oType = FILTER_TYPE.ID, Value = "353", Initial = 1, MaxCount = 50 });
            Assert.Equal(1, oById.Count);
            Assert.Equal("dan@afl.test", Assert.Single(oById.lstUsers).oUsrInfo.oContact.Email);
            Assert.Equal("AFL-P1", oById.lstUsers[0].Commission);
            // The admin listing returns the password blanked.
            Assert.Equal("", oById.lstUsers[0].oUsrInfo.Password);
            // Part of an email address is enough, and "fay@" matches only 357.
            AFL_ADM_USER_ALL oByMail = oAfl.GET_ADM_AFL_USERS(new FILTER_INFO { oType = FILTER_TYPE.EMAIL, Value = "fay@", Initial = 1, MaxCount = 50 });
            Assert.Equal(357, Assert.Single(oByMail.lstUsers).Profile);
            Assert.Equal(356, Assert.Single(oAfl.GET_ADM_AFL_USERS(new FILTER_INFO { oType = FILTER_TYPE.NAME_DETAIL, Value = "Eve", Reserve1 = "1", Initial = 1, MaxCount = 50 }).lstUsers).Profile);
            // The same name with Reserve1 "2" finds nothing, so Reserve1 narrows the search.
            Assert.Equal(0, oAfl.GET_ADM_AFL_USERS(new FILTER_INFO { oType = FILTER_TYPE.NAME_DETAIL, Value = "Eve", Reserve1 = "2", Initial = 1, MaxCount = 50 }).Count);

            Assert.Equal("User status been updated ", oAfl.UPDATE_AFL_USR_STATUS(new AFL_USER_STATUS_UPT { Profile = 353, Login_Trans = 2, Value = 2 }).MSG_USER);
            // Login_Trans 2 changed Status_Trade, and the status string reads login/trade, so this
            // is 1/2.
            Assert.Equal("1/2", fx.Scalar("SELECT CAST(Status_Login AS nvarchar(5)) + '/' + CAST(Status_Trade AS nvarchar(5)) FROM tbl_AFL_Users WHERE ProfileID = 353"));
            oAfl.UPDATE_AFL_USR_STATUS(new AFL_USER_STATUS_UPT { Profile = 353, Login_Trans = 1, Value = 2 });
            // Login_Trans 1 changed Status_Login. 353 stays at 2/2 for the other tests sharing the
            // fixture.
            Assert.Equal("2/2", fx.Scalar("SELECT CAST(Status_Login AS nvarchar(5)) + '/' + CAST(Status_Trade AS nvarchar(5)) FROM tbl_AFL_Users WHERE ProfileID = 353"));
            // An unknown profile gets a refusal message back.
            Assert.Equal("Profile does not exists ", oAfl.UPDATE_AFL_USR_STATUS(new AFL_USER_STATUS_UPT { Profile = 399, Login_Trans = 1, Value = 2 }).MSG_USER);
        }

        [Fact]
        public void CommissionPlansAreAddedListedMadeDefaultAndDeleted()
        {
            var oPlan = new AFL_COMISSION { Commission = "AFL-P2", Min_Amt = 0, Max_Amt = 5000, InvestType = AFL_SHARING_TYPE.PERCENTAGE, Invest_Share = 7.5, Dept_ShareID = 350, lstRewards = new List<int> { 4, 6 } };
            Assert.Equal("Commission Plan added successfully ", oAfl.ADD_ADM_AFL_COMMISSION(new AFL_COMISSION_PLAN_ADD { oCommmission = oPlan }).MSG_USER);
            // Reserve1 "" lists every plan, and the new one is picked out by name.
            AFL_COMISSION_PLAN_GET oGet = oAfl.GET_ADM_AFL_COMMISSION(new TRX_IN_PARAM { Reserve1 = "" }).Single(o => o.oCommmission.Commission == "AFL-P2");
            Assert.Equal(new List<int> { 4, 6 }, oGet.oCommmission.lstRewards);
            Assert.Equal(7.5, oGet.oCommmission.Invest_Share);
            // A newly added plan does not start out as the default.
            Assert.NotEqual(ENABLE_DISABLE.ENABLE, oGet.oCommmission.Default);
            string sId = oGet.CommissionID.ToString();
            // The finally block puts plan 1 back as default even if an assertion fails. Other
            // tests, such as signup, expect plan 1.
            try
            {
                Assert.Equal("AFL Commission Status Updated", oAfl.UPD_ADM_COMM_PLAN_DEFAULT(new TRX_IN_PARAM { Reserve1 = sId }).MSG_USER);
                // After the new plan is made default, plan 1's Default reads 2, so only one plan
                // holds the flag at a time.
                Assert.Equal("2", Convert.ToString(fx.Scalar("SELECT [Default] FROM tbl_AFL_Commission_Plan WHERE CommissionId = 1")));
            }
            finally { oAfl.UPD_ADM_COMM_PLAN_DEFAULT(new TRX_IN_PARAM { Reserve1 = "1" }); }
            Assert.Equal("AFL Commission deleted successfully ", oAfl.DEL_ADM_AFL_COMMISSION(new TRX_IN_PARAM { Reserve1 = sId }).MSG_USER);
            // Deleting the same plan a second time reports failure.
            Assert.False(oAfl.DEL_ADM_AFL_COMMISSION(new TRX_IN_PARAM { Reserve1 = sId }).Result);
        }

        [Fact]
        public void ReferralChartShowsTheMastersOwnDirectBusiness()
        {
            IB_REFERAL_CHART oChart = oAfl.GET_AFL_VIEW_REFERAL_CHART(new TRX_IN_PARAM { Reserve1 = "351" });
            Assert.Equal(351, oChart.oMasterObj.MasterID);
            Assert.Equal("AFL-P1", oChart.oMasterObj.Commission);
            Assert.Equal(250.0, oChart.oMasterObj.DirectBusiness);
            Assert.Equal(1.5, oChart.oMasterObj.DirectLots);
            Assert.Equal(2.0, oChart.oMasterObj.DirectRefer);
            Assert.Equal("352", string.Join(",", oChart.dctReferredBy[0].Select(o => o.MasterID)));
        }

        [Fact]
        public void RewardsAreConfiguredAndTriggersKeepTheirDateAndFilterByReward()
        {
            // Two rewards are configured with identical thresholds. Only Silver is used
            // afterwards.
            foreach (string sName in new[] { "Bronze", "Silver" })
                Assert.Equal("Affiliate Rewards configured", oAfl.ADD_ADM_AFL_REWARD(new AFL_REWARD_CFG_ADD { oCFG = new AFL_REWARD_CFG { Reward = sName, Valid_Business = 1000, Valid_Lot = 1, Valid_Refer = 2, Valid_Direct_Busi = 500, Valid_Direct_Lot = 0.5, Valid_Direct_Refer = 1, LockingDays = 30, Banner1 = "", Banner2 = "", Banner3 = "", Duration = 90, RewardInfo = "i", TnC = "t" } }).MSG_USER);
            AFL_REWARD_CFG_GET oSilver = oAfl.GET_ADM_AFL_REWARD(new TRX_IN_PARAM()).Single(o => o.oCFG.Reward == "Silver");
            Assert.Equal(0.5, oSilver.oCFG.Valid_Direct_Lot);
            // A newly configured reward comes back enabled.
            Assert.Equal(ENABLE_DISABLE.ENABLE, oSilver.oCFG.oStatus);

            var oTrg = new AFL_REWARD_USER_ADD { RewardID = oSilver.RewardID, Profile = 352, TriggerLog = "busi>=1000", dtVal = new DateTime(2024, 5, 1, 0, 0, 0) };
            Assert.True(oAfl.ADD_REWARD_TRIGGER(oTrg).Result);
            // The same trigger for the same profile and reward is refused the second time.
            Assert.False(oAfl.ADD_REWARD_TRIGGER(oTrg).Result);
            AFL_REWARD_USER_TRG oGot = Assert.Single(oAfl.GET_CLNT_REWARD_TRIGGER(new TRX_IN_PARAM { Reserve1 = "352" }));
            Assert.Equal("Silver", oGot.Reward);
            // The trigger keeps the exact date it was given, midnight included.
            Assert.Equal("2024-05-01 00:00:00", oGot.dtTmVal.Tm_Str);
            // The trigger gets its own id, different from the reward's id.
            Assert.NotEqual(oSilver.RewardID, oGot.RewardTrgID);
            // The dates span 2024-05-01, the trigger's date, and only RewardID narrows the result.
            var oFilter = new AFL_FILTER_REWRDA_TRG { RewardID = oSilver.RewardID, Status = ENABLE_DISABLE.NONE, oType = FILTER_TYPE.NONE, Value = "", dtFrom = "2024-04-30", dtTo = "2024-05-02", Initial = 1, MaxCount = 10 };
            AFL_REWARD_USER_GET_ALL oAll = oAfl.GET_ADM_REWARD_TRIGGER_USERS(oFilter);
            Assert.Equal(1, oAll.Count);
            Assert.Equal("busi>=1000", Assert.Single(oAll.lstReward).oInfo.TriggerLog);
            // Deleting the Silver reward returns this message.
            Assert.Equal("Reward config successfully ", oAfl.DEL_AFL_REWARD(new TRX_IN_PARAM { Reserve1 = oSilver.RewardID.ToString() }).MSG_USER);
        }

        [Fact]
        public void HoldingPackagesRoundTrip()
        {
            var oHold = new AFL_HOLDING { Holding = "H1", Locking = 30, lstRange = new List<AFL_HOLDING_RANGE> { new AFL_HOLDING_RANGE { Min = 0, Max = 1000, Interest = 2.5, MaxCap = 50, DurationCap = 30 } } };
            Assert.Equal("Holding package configured ", oAfl.ADD_AFL_HOLDING_RATE(new AFL_HOLDING_ADD { oHolding = oHold }).MSG_USER);
            // Each range is stored as Min,Max,Interest,MaxCap,DurationCap and closed by '@'.
            Assert.Equal("0,1000,2.5,50,30@", fx.Scalar("SELECT RangeCfg FROM tbl_AFL_Holding WHERE Holding = 'H1'"));
            // Reserve1 "" lists every package, and the added one is matched by name.
            AFL_HOLDING_GET oGet = Assert.Single(oAfl.GET_ADM_AFL_HOLDING_RATE(new TRX_IN_PARAM { Reserve1 = "" }), o => o.oHolding.Holding == "H1");
            // Reading the package back by its id returns the same range.
            AFL_HOLDING_GET oRead = oAfl.GET_AFL_HOLDING_RATE(new TRX_IN_PARAM { Reserve1 = oGet.HoldingID.ToString() });
            Assert.Equal(oGet.HoldingID, oRead.HoldingID);
            Assert.Equal(2.5, oRead.oHolding.lstRange[0].Interest);
            Assert.Equal("Holding package deleted successfully ", oAfl.DEL_AFL_HOLDING_RATE(new TRX_IN_PARAM { Reserve1 = oGet.HoldingID.ToString() }).MSG_USER);
        }

        [Fact]
        public void WithdrawalAndRefundCountOnlyWalletCallsThatWentThrough()
        {
            Assert.Equal("AFL356", oAfl.GET_USER_ACCOUNT_BY_TAG(356, "BALANCE").Account);
            // 356's wallet account exists, as the line before confirms, and this withdrawal goes
            // through.
            Assert.True(oAfl.MAKE_WALLET_WDRAW(new AFL_WLT_WDRAW { Profile = 356, Amt = 50, Bal_CB = 1, Comment = "w" }).Result);
            long nReq = Convert.ToInt64(fx.Scalar("SELECT WDrawReq FROM tbl_WLT_WDraw WHERE ProfileID = 356"));
            // Reserve2 carries the new status, 3, and the next line checks it was stored.
            Assert.Equal("Withdraw status updated", oAfl.UPDATE_ADM_WITHDRAW_REQ(new TRX_IN_PARAM { Reserve1 = nReq.ToString(), Reserve2 = "3" }).MSG_USER);
            Assert.Equal(3, Convert.ToInt32(fx.Scalar("SELECT Status FROM tbl_WLT_WDraw WHERE WDrawReq = @p0", nReq)));

            // 357's wallet account may not send: the withdrawal and the refund are refused and not recorded as done
            Ret_BOOL oFail = oAfl.MAKE_WALLET_WDRAW(new AFL_WLT_WDRAW { Profile = 357, Amt = 50, Bal_CB = 1, Comment = "w" });
            Assert.False(oFail.Result);
            Assert.StartsWith("Failed to make withdraw from wallet", oFail.MSG_USER);
            // Still only the one seeded request for 357, so the refused withdrawal left no row.
            Assert.Equal(1.0, Num("SELECT count(*) FROM tbl_WLT_WDraw WHERE ProfileID = 357"));
            long nSeeded = Convert.ToInt64(fx.Scalar("SELECT WDrawReq FROM tbl_WLT_WDraw WHERE ProfileID = 357"));
            Assert.Equal("Withdraw status failed", oAfl.UPDATE_ADM_WITHDRAW_REQ(new TRX_IN_PARAM { Reserve1 = nSeeded.ToString(), Reserve2 = "3" }).MSG_USER);
            // The seeded request stays at status 1 because the refund did not go through.
            Assert.Equal(1, Convert.ToInt32(fx.Scalar("SELECT Status FROM tbl_WLT_WDraw WHERE WDrawReq = @p0", nSeeded)));

            AFL_WITHDRAW_REQ_GET oMine = Assert.Single(oAfl.GET_USER_WITHDRAW_REQ(new TRX_IN_PARAM { Reserve1 = "357" }));
            // 40 is the amount of the seeded request, not the refused 50.
            Assert.Equal(40.0, oMine.oReq.Amt);
            AFL_WITHDRAW_ADM_ALL oAdm = oAfl.GET_ADM_WITHDRAW_REQ(new STRUCT_MASTER.WLT_FILTER_INFO { dtFrom = "2024-05-01", dtTo = "2024-05-05", Value = "", Initial = 1, MaxCount = 10 });
            Assert.Equal(1, oAdm.Count);
            Assert.Equal("Fay", oAdm.lstWDraw[0].Name);
            // The seeded request falls inside the range 2024-05-01 to 2024-05-05 and keeps its
            // stored time.
            Assert.Equal("2024-05-03 10:00:00", oAdm.lstWDraw[0].oReq.oTime.Tm_Str);
        }
    }
}
