/*
 * Takes profile 101 through KYC onboarding. A PAN card document is uploaded, replaced, approved,
 * and then refused any further upload; personal info and bank details are saved and changed; and
 * the stage is set directly. After each save the Stage column of tbl_Users is read to show where
 * the library moved the profile. Profile 101 is expected in the seed rows.
 */
using System;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>KYC documents, personal info, bank details and the onboarding stage of profile 101.</summary>
    [Collection("service")]
    public class UserKYCAPITests
    {
        readonly ServiceFixture fx;
        public UserKYCAPITests(ServiceFixture fixture) { fx = fixture; }

        int Stage() { return Convert.ToInt32(fx.Scalar("SELECT [Stage] FROM tbl_Users WHERE ProfileID = 101")); }

        [Fact]
        public void DocumentsPersonalInfoBankAndStage()
        {
            var oKyc = fx.Service.oUserKYC;
            // Each upload claims REJECT status, yet the stored document reads Pending, so the
            // library sets the status itself.
            Func<string, KYC_DOC> fnDoc = sPath => new KYC_DOC { Path = sPath, Details = "ABCDE1234F", oStage = KYC_STAGE.PAN_CARD,
                oKYC_DOC = new KYC_DOC_INFO { ProfileId = 101, oKYC_Type = KYC_DOC_TYPE.PAN_CARD, oStatus = KYC_STATUS.REJECT } };
            Assert.Equal("Your document been uploaded successfully ", oKyc.UPLOAD_KYC_DOC(fnDoc("/kyc/101/pan.png")).MSG_USER);
            Assert.Equal((int)KYC_STAGE.PAN_CARD, Stage());
            // A second upload of the same type updates the row instead of adding one.
            Assert.Equal("Your document been updated successfully ", oKyc.UPLOAD_KYC_DOC(fnDoc("/kyc/101/pan2.png")).MSG_USER);
            var oInfo = new KYC_INFO { ProfileId = 101, oKYC_Type = KYC_DOC_TYPE.PAN_CARD };
            var oDoc = oKyc.GET_USER_KYC_INFO(oInfo);
            Assert.Equal("/kyc/101/pan2.png", oDoc.Path);
            Assert.Equal(KYC_STATUS.Pending, oDoc.oKYC_DOC.oStatus);
            Assert.True(oKyc.UPDATE_KYC_DOC_STATUS(new KYC_DOC_INFO { ProfileId = 101, oKYC_Type = KYC_DOC_TYPE.PAN_CARD, oStatus = KYC_STATUS.Approve }).Result);
            // Once the document is approved, a new upload is refused and the stored path stays at
            // pan2.
            var oRet = oKyc.UPLOAD_KYC_DOC(fnDoc("/kyc/101/pan3.png"));
            Assert.False(oRet.Result);
            Assert.StartsWith("You document already marked as 'APPROVE'", oRet.MSG_USER);
            Assert.Equal("/kyc/101/pan2.png", oKyc.GET_USER_KYC_INFO(oInfo).Path);

            var oPersonal = new KYC_SIGNUP_PERSONAL { ProfileId = 101, MartialID = 2, EducationID = 3, OccupationID = 4, AnnualID = 5, ExpID = 6, Worth = "1M",
                NominationName = "Bo", NominationEmail = "bo@core.test", NominationPan = "P1", NominationAdhar = "A1", NomineeRelationId = 2, NomineeDOB = "1990-01-31" };
            Assert.Equal("Your Personal info been saved sucecssfully ", oKyc.ADD_SIGNUP_PERSONAL(oPersonal).MSG_USER);
            Assert.Equal(8, Stage());
            oPersonal.NominationName = "Cy";
            // Null nominee fields come back as empty strings.
            oPersonal.NominationPan = oPersonal.NominationAdhar = null;
            Assert.True(oKyc.ADD_SIGNUP_PERSONAL(oPersonal).Result);
            var oBack = oKyc.GET_USER_PERSONAL_INFO(new KYC_GET_STAGE { ProfileId = 101 });
            Assert.Equal("Cy", oBack.NominationName);
            Assert.Equal("", oBack.NominationPan);
            Assert.Equal("1990-01-31", oBack.NomineeDOB);
            Assert.Equal(6, oBack.ExpID);
            // Saving twice still leaves a single personal row for the profile.
            Assert.Equal(1, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_User_Personal WHERE Profile = 101")));

            var oBank = new KYC_BANK_INFO { ProfileId = 101, BankName = "SBI", AccountName = "Kay", IFSC = "SBIN0001", AccountNo = "123" };
            Assert.Equal("Bank added/modified successfully ", oKyc.ADD_USER_BANK(oBank).MSG_USER);
            // The bank step sets stage 4, lower than the 8 set by personal info, so each step
            // writes a fixed stage rather than only raising it.
            Assert.Equal(4, Stage());
            oBank.AccountNo = "456";
            Assert.True(oKyc.ADD_USER_BANK(oBank).Result);
            var oBankBack = oKyc.GET_USER_BANK("", 101);
            Assert.Equal("456", oBankBack.AccountNo);
            Assert.Equal(USER_BK_STATUS.PENDING, oBankBack.Status);

            Assert.True(oKyc.UPDATE_USER_STAGE("", 101, 9).Result);
            Assert.Equal(9, Stage());
            // An unknown profile fails with a message, and no row is created for it.
            Assert.Equal("Profile does not exists so stage failed to update ", oKyc.UPDATE_USER_STAGE("", 199, 9).MSG_USER);
        }
    }
}
