/*
 * Drives RemarkLib through the wallet. A manual deposit request returns a reference, which leads
 * to the deposit's RemarkID, then to its remark thread and that thread's message. The same request
 * is then sent again without a receipt, and the test checks that no deposit or second thread was
 * stored.
 */
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>RemarkLib as the wallet uses it: a manual deposit request opens a remark thread.</summary>
    [Collection("service")]
    public class RemarkLibTests
    {
        private readonly ServiceFixture F;
        public RemarkLibTests(ServiceFixture oFixture) { F = oFixture; }

        [Fact]
        public void DepositRequestOpensARemarkThreadAndAFailedThreadRefusesIt()
        {
            var oReq = new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ { UserID = 291, DeptSrcID = 1, Amount = 150.25, UTR = "UTR-291", Receipt = "receipt-291.png" };
            Ret_STRING oRet = F.Service.oWallet.MAKE_WLT_MANUAL_DEP_REQ(new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADD { oReq = oReq });
            Assert.NotEqual("", oRet.Result);
            int nRemarkID = System.Convert.ToInt32(F.Scalar("SELECT RemarkID FROM tbl_WLT_Manual_Dept WHERE Reference = @p0", oRet.Result));
            Assert.True(nRemarkID > 0);
            // LastClntCount of 1 shows that the thread opens with the client's one message.
            Assert.Equal(1, System.Convert.ToInt32(F.Scalar("SELECT COUNT(*) FROM tbl_Cfg_Remarks WHERE RemarkID = @p0 AND UserID = 291 AND Reference = @p1 AND LastClntCount = 1", nRemarkID, oRet.Result)));
            Assert.Equal("receipt-291.png", F.Scalar("SELECT Attachment FROM tbl_Cfg_Remarks_Msg WHERE RemarkID = @p0", nRemarkID));

            // no receipt: the thread's message can't be stored, so no RemarkID and the request is refused
            oReq.UTR = "UTR-292";
            oReq.Receipt = null;
            Assert.Equal("", F.Service.oWallet.MAKE_WLT_MANUAL_DEP_REQ(new STRUCT_MASTER.WLT_MANUAL_DEPT_REQ_ADD { oReq = oReq }).Result);
            Assert.Equal(0, System.Convert.ToInt32(F.Scalar("SELECT COUNT(*) FROM tbl_WLT_Manual_Dept WHERE UTR = 'UTR-292'")));
            // User 291 still has only one thread, so the refused request left no remark row
            // behind.
            Assert.Equal(1, System.Convert.ToInt32(F.Scalar("SELECT COUNT(*) FROM tbl_Cfg_Remarks WHERE UserID = 291")));
        }
    }
}
