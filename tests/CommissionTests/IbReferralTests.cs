/*
 * Checks the referral views and profile updates against a stored chain in which 322 was referred
 * by 321, and 321 by 320, plus profiles 330 and 331. Tree lookups take the starting MasterID in
 * Reserve1. Updates take the profile in Reserve1 and the new value in Reserve2, then the test
 * reads tbl_IBReferal directly to confirm the stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NxTests;
using StructCRMLib;
using StructNxLib;
using Xunit;

namespace CommissionTests
{
    /// <summary>Referral tree views (320 &lt;- 321 &lt;- 322) and referral profile maintenance (330, 331).</summary>
    [Collection("service")]
    public class IbReferralTests
    {
        private readonly ServiceFixture fx;
        private readonly CommissionLib.CommissionLib oIB;

        public IbReferralTests(ServiceFixture fixture)
        {
            fx = fixture;
            oIB = fixture.Service.oCommissionIB;
        }

        [Fact]
        public void TreeViews_WalkUpAndDownEveryLevel()
        {
            // Walking up from 322 lists the profile itself first, then each referrer in turn up to
            // the top.
            Assert.Equal(new List<long> { 322, 321, 320 }, oIB.GET_IBX_Lvl_REFEREAL_REVER(new TRX_IN_PARAM { Reserve1 = "322" }));

            IBNx_REFERAL_LVL_INFO oDown = oIB.GET_IBX_Lvl_REFEREAL(new TRX_IN_PARAM { Reserve1 = "320" });
            // Walking down from 320 groups referrals by level: level 1 holds direct referrals
            // (321), level 2 their referrals (322).
            Assert.Equal(new[] { 1, 2 }, oDown.lstRefer.Select(x => x.Lvl));
            IBNx_REFERAL o321 = Assert.Single(oDown.lstRefer[0].lstReferal);
            Assert.Equal(321, o321.MasterID);
            Assert.Equal(10.5, o321.TotalBusiness);
            Assert.Equal(2.25, o321.TotalLots);
            Assert.Equal(4.5, o321.SelfBusiness);
            Assert.Equal(0.75, o321.SelfLots);
            Assert.Equal(1, o321.TotalRefer);
            Assert.Equal(322, Assert.Single(oDown.lstRefer[1].lstReferal).MasterID);

            IB_REFERAL_CHART oChart = oIB.GET_VIEW_REFERAL_CHART(new TRX_IN_PARAM { Reserve1 = "320" });
            Assert.Equal(320, oChart.oMasterObj.MasterID);
            Assert.Equal("IB-P1", oChart.oMasterObj.Commission);
            // dctReferredBy is keyed from 0 for the first level, so [0] holds 321 and [1] holds
            // 322.
            IBNx_REFERAL_GET_INFO oChild = Assert.Single(oChart.dctReferredBy[0]);
            Assert.Equal(321, oChild.MasterID);
            Assert.Equal("Ivo", oChild.Name);
            Assert.Equal("RC321", oChild.Refer);
            Assert.Equal(2.25, oChild.TotalLots);
            Assert.Equal(322, Assert.Single(oChart.dctReferredBy[1]).MasterID);
        }

        [Fact]
        public void ProfileMaintenance_StatusPlanAndIntroducer()
        {
            Ret_BOOL oRet = oIB.UPDATE_IB_REFERAL_STATUS(new TRX_IN_PARAM { Reserve1 = "330", Reserve2 = "5" });
            Assert.Equal("Referal status been updated ", oRet.MSG_USER);
            Assert.Equal(5, Convert.ToInt32(fx.Scalar("SELECT [Status] FROM tbl_IBReferal WHERE MasterId = 330")));

            oRet = oIB.UPDATE_REFERAL_COMM_PLAN(new TRX_IN_PARAM { Reserve1 = "330", Reserve2 = "2" });
            Assert.Equal("Commission plan updated for the profile ", oRet.MSG_USER);
            Assert.Equal(2, Convert.ToInt32(fx.Scalar("SELECT CommissionPlan FROM tbl_IBReferal WHERE MasterId = 330")));

            oRet = oIB.UPDATE_REFER_BY(new TRX_IN_PARAM { Reserve1 = "331", Reserve2 = "330" });
            Assert.Equal("Refer by updated for the profile ", oRet.MSG_USER);
            Assert.Equal(330L, Convert.ToInt64(fx.Scalar("SELECT ReferredBy FROM tbl_IBReferal WHERE MasterId = 331")));

            // Profile 349 has no referral row, so each of the three updates is refused.
            Assert.False(oIB.UPDATE_IB_REFERAL_STATUS(new TRX_IN_PARAM { Reserve1 = "349", Reserve2 = "5" }).Result);
            Assert.Equal("Profile does not exists ", oIB.UPDATE_REFERAL_COMM_PLAN(new TRX_IN_PARAM { Reserve1 = "349", Reserve2 = "2" }).MSG_USER);
            Assert.Equal("Profile does not exists ", oIB.UPDATE_REFER_BY(new TRX_IN_PARAM { Reserve1 = "349", Reserve2 = "330" }).MSG_USER);
        }
    }
}
