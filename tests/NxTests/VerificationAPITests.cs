/*
 * Exercises the verification API through the shared service fixture. Each test asks for a code
 * with a send or generate call, then passes that code to a verify or validate call. It checks both
 * the returned user messages and the rows in tbl_OTPs, and it reads the mail files that the
 * fixture's mail directory collects. Steps within a test depend on their order: a code must be
 * issued before it can be checked, and profile 102 is activated only after its email OTP is
 * verified. Every test uses its own profile ID.
 */
using System;
using System.IO;
using System.Linq;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>OTPs by email and phone, generic OTPs, 2FA codes and the activation mail.</summary>
    [Collection("service")]
    public class VerificationAPITests
    {
        readonly ServiceFixture fx;
        readonly VerificationAPI.VerificationAPI oVerify;
        /// <summary>
        /// The API object comes from the fixture's single service, so every test in the collection
        /// works against one database.
        /// </summary>
        public VerificationAPITests(ServiceFixture fixture) { fx = fixture; oVerify = fx.Service.oVerification; }

        /// <summary>The text of the mails the SMTP stand-in received for an address.</summary>
        string[] MailsTo(string sAddress)
        {
            // Returns an empty array while the mail directory doesn't exist, so callers polling
            // with WaitFor get false rather than an exception. The trailing CRLF makes the header
            // match whole, so an address that merely starts with the same text isn't counted.
            return Directory.Exists(fx.MailDir) ? Directory.GetFiles(fx.MailDir, "*.eml").Select(File.ReadAllText)
                .Where(s => s.Contains("X-Rcpt-To: " + sAddress + "\r\n")).ToArray() : new string[0];
        }

        int OtpStatus(long nProfile, TDK_OTP_TYPE oType, TDK_OTP_SOURCE oSource)
        {
            // The tests see status 1 once a code is issued and 2 once it is verified.
            return Convert.ToInt32(fx.Scalar("SELECT [Status] FROM tbl_OTPs WHERE ProfileId = @p0 AND OTP_Type = @p1 AND OTP_Source = @p2", nProfile, (int)oType, (int)oSource));
        }

        [Fact]
        public void EmailOtpIsMailedVerifiedAndActivatesTheLogin()
        {
            // Asking for activation before any OTP is verified gets the pending message. This
            // shows that the later success comes from the email verification.
            Assert.Equal("OTP Verification pending from phone/email", oVerify.UPDATE_USER_VERIFY_v2("", 102).MSG_USER);
            var oSend = oVerify.SEND_OTP_BY_EMAIL(new TDK_GENERATE_OTP { ProfileId = 102, Type = TDK_OTP_TYPE.EMAIL, Source = TDK_OTP_SOURCE.SIGNUP });
            Assert.Matches("^[1-9]{6}$", oSend.Result);
            Assert.Equal("OTP been send to your email id", oSend.MSG_USER);
            Assert.Equal(1, OtpStatus(102, TDK_OTP_TYPE.EMAIL, TDK_OTP_SOURCE.SIGNUP));
            // Delivery is polled because the mail may not be written yet when the send returns.
            Assert.True(ServiceFixture.WaitFor(() => MailsTo("ann@core.test").Any(s => s.Contains("Subject: OTP " + oSend.Result))));

            // A generated code never contains 0, as the pattern checks above show, so "000000" is
            // always a wrong code.
            var oCheck = new TDK_OTP_ADD { ProfileId = 102, oOTP_Type = TDK_OTP_TYPE.EMAIL, oSource = TDK_OTP_SOURCE.SIGNUP, Code = "000000" };
            Assert.Equal("Invalid Email OTP, please check again.", oVerify.VERIFY_EMAIL_OTP(oCheck).MSG_USER);
            oCheck.Code = oSend.Result;
            Assert.Equal("Your email been verified", oVerify.VERIFY_EMAIL_OTP(oCheck).MSG_USER);
            Assert.Equal(2, OtpStatus(102, TDK_OTP_TYPE.EMAIL, TDK_OTP_SOURCE.SIGNUP));
            // Once the signup email is verified, a new send issues no code and returns an empty
            // Result.
            var oAgain = oVerify.SEND_OTP_BY_EMAIL(new TDK_GENERATE_OTP { ProfileId = 102, Type = TDK_OTP_TYPE.EMAIL, Source = TDK_OTP_SOURCE.SIGNUP });
            Assert.Equal("", oAgain.Result);
            Assert.Equal("Your email already been verified", oAgain.MSG_USER);
            Assert.Equal(TDK_OTP_STATUS.VERIFIED, oVerify.GET_PROFILE_OTP_VERIFY_STATUS(102).oEmail_Verify);

            var oActive = oVerify.UPDATE_USER_VERIFY_v2("", 102);
            Assert.True(oActive.Result);
            Assert.Equal(2, Convert.ToInt32(fx.Scalar("SELECT Status_Login FROM tbl_Users WHERE ProfileID = 102")));
            Assert.True(ServiceFixture.WaitFor(() => MailsTo("ann@core.test").Any(s => s.Contains("Dear Ann, log in with ann@core.test and password p@ss."))));
            // There are exactly two mails, the OTP and the activation. The wrong code and the
            // refused resend sent nothing.
            Assert.Equal(2, MailsTo("ann@core.test").Length);
        }

        [Fact]
        public void LoginOtpIsIssuedAndVerifiedAgain()
        {
            // Each type is run twice. In the second round the profile's LOGIN code has already
            // been verified, yet a new code is issued and the status goes back to 1. This differs
            // from a verified signup email.
            foreach (var oType in new[] { TDK_OTP_TYPE.EMAIL, TDK_OTP_TYPE.PHONE })
                for (int i = 0; i < 2; i++)
                {
                    var oGen = new TDK_GENERATE_OTP { ProfileId = 101, Type = oType, Source = TDK_OTP_SOURCE.LOGIN };
                    var oCheck = new TDK_OTP_ADD { ProfileId = 101, oOTP_Type = oType, oSource = TDK_OTP_SOURCE.LOGIN };
                    oCheck.Code = (oType == TDK_OTP_TYPE.EMAIL ? oVerify.SEND_OTP_BY_EMAIL(oGen) : oVerify.SEND_OTP_BY_PHONE(oGen)).Result;
                    Assert.Equal(1, OtpStatus(101, oType, TDK_OTP_SOURCE.LOGIN));
                    Assert.True((oType == TDK_OTP_TYPE.EMAIL ? oVerify.VERIFY_EMAIL_OTP(oCheck) : oVerify.VERIFY_PHONE_OTP(oCheck)).Result);
                }
        }

        [Fact]
        public void PhoneOtpIsIssuedAndVerified()
        {
            var oSend = oVerify.SEND_OTP_BY_PHONE(new TDK_GENERATE_OTP { ProfileId = 103, Type = TDK_OTP_TYPE.PHONE, Source = TDK_OTP_SOURCE.SIGNUP });
            Assert.Matches("^[1-9]{6}$", oSend.Result);
            Assert.Equal("OTP been send to your mobile number", oSend.MSG_USER);
            // A second send for the same profile and source is reported as a resend, and its code
            // is the one checked below.
            var oResend = oVerify.SEND_OTP_BY_PHONE(new TDK_GENERATE_OTP { ProfileId = 103, Type = TDK_OTP_TYPE.PHONE, Source = TDK_OTP_SOURCE.SIGNUP });
            Assert.Equal("OTP has been resend to your mobile number", oResend.MSG_USER);
            var oCheck = new TDK_OTP_ADD { ProfileId = 103, oOTP_Type = TDK_OTP_TYPE.PHONE, oSource = TDK_OTP_SOURCE.SIGNUP, Code = "000000" };
            Assert.Equal("Invalid Phone OTP, please check again.", oVerify.VERIFY_PHONE_OTP(oCheck).MSG_USER);
            oCheck.Code = oResend.Result;
            // the signup code does not verify a login
            Assert.False(oVerify.VERIFY_PHONE_OTP(new TDK_OTP_ADD { ProfileId = 103, oOTP_Type = TDK_OTP_TYPE.PHONE, oSource = TDK_OTP_SOURCE.LOGIN, Code = oResend.Result }).Result);
            // The refused cross-source attempt did not use up the signup code, which still
            // verifies here.
            Assert.Equal("Your SMS been verified", oVerify.VERIFY_PHONE_OTP(oCheck).MSG_USER);
            Assert.Equal(TDK_OTP_STATUS.VERIFIED, oVerify.GET_PROFILE_OTP_VERIFY_STATUS(103).oPhone_Verify);
        }

        [Fact]
        public void GenericAndTwoFactorCodesAreValidatedOnce()
        {
            var oGen = new TDK_GENERATE_OTP { ProfileId = 105, Type = TDK_OTP_TYPE.PHONE, Source = TDK_OTP_SOURCE.LOGIN };
            string sCode = oVerify.GENERATE_OTP(oGen).Result;
            Assert.Matches("^[1-9]{6}$", sCode);
            var oCheck = new TDK_VALIDATE_OTP { ProfileId = 105, Type = TDK_OTP_TYPE.PHONE, Source = TDK_OTP_SOURCE.LOGIN, Code = sCode };
            Assert.Equal("Your OTP verified successfully", oVerify.VALIDATE_OTP_v3(oCheck).MSG_USER);
            // On success VALIDATE_OTP_v3 deletes all of the profile's OTP rows, so the repeat call
            // below finds nothing to match.
            Assert.Equal(0, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_OTPs WHERE ProfileId = 105")));
            Assert.Equal("Invalid OTP, please check again", oVerify.VALIDATE_OTP_v3(oCheck).MSG_USER);

            oGen.Source = TDK_OTP_SOURCE.WITHDRAW_WLT_REQ;
            oCheck.Source = TDK_OTP_SOURCE.WITHDRAW_WLT_REQ;
            oCheck.Code = oVerify.GENERATE_OTP(oGen).Result;
            // Unlike v3, VALIDATE_OTP keeps the row and marks it verified with status 2.
            Assert.True(oVerify.VALIDATE_OTP(oCheck).Result);
            Assert.Equal(2, OtpStatus(105, TDK_OTP_TYPE.PHONE, TDK_OTP_SOURCE.WITHDRAW_WLT_REQ));

            string s2FA = oVerify.USER_GENERATE_2FA_OTP(105).Result;
            Assert.Matches("^[1234abchdpoins567890]{6}$", s2FA);
            var o2FA = new TDK_VALIDATE_OTP { ProfileId = 105, Code = s2FA };
            Assert.Equal("Your 2FA verified successfully", oVerify.VALIDATE_2FA_OTP(o2FA).MSG_USER);
            // A 2FA code is accepted once; a second use is refused.
            Assert.Equal("OTP already verified generate new OTP after 3 mins", oVerify.VALIDATE_2FA_OTP(o2FA).MSG_USER);
        }
    }
}
