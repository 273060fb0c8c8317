/*
 * Drives the running service's commission library through its plan operations and checks each
 * result two ways: the returned Result and user message, and rows read straight from the tables. A
 * commission plan is inserted, saved again by id to change its share, made default, mapped to a
 * package and deleted. A sharing plan gets a header first, and its id then keys the per-level tier
 * rows. Every class in the "service" collection shares one fixture, so these tests lean on rows
 * already present, such as plan 1 named IB-P1, and remove what they add.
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
    /// <summary>IB commission plans, sharing plans with their tiers, and the default package mapping.</summary>
    [Collection("service")]
    public class IbPlanTests
    {
        private readonly ServiceFixture fx;
        private readonly CommissionLib.CommissionLib oIB;

        public IbPlanTests(ServiceFixture fixture)
        {
            fx = fixture;
            // Tests act on the service's own library instance, so they see the same state its
            // workers use.
            oIB = fixture.Service.oCommissionIB;
        }

        [Fact]
        public void CommissionPlans_AddUpdateListSetDefaultDelete()
        {
            // No CommissionId is set yet, so this save inserts; the name GOLD is how the next
            // query finds the new id.
            var oPlan = new IBNx_COMISSION_ADD_GET { oCommmission = new IBNx_COMISSION { Commission = "GOLD", Broker_ShareID = 301, Broker_Share = 8 } };
            Ret_BOOL oRet = oIB.ADD_IBNx_COMMISSION_PLAN(oPlan);
            Assert.True(oRet.Result);
            Assert.Equal("Commission Plan Added Sucecssfully ", oRet.MSG_USER);
            int nId = Convert.ToInt32(fx.Scalar("SELECT CommissionId FROM tbl_IBCommission_Plan WHERE CommissionName = 'GOLD'"));
            // A freshly added plan is not the default.
            Assert.Equal(0, Convert.ToInt32(fx.Scalar("SELECT [Default] FROM tbl_IBCommission_Plan WHERE CommissionId = @p0", nId)));

            // the same id and name update the shares
            oPlan.CommissionId = nId;
            // With CommissionId set to the stored id, the same ADD call updates the row, so
            // Broker_Share goes from 8 to 9.5 and no second GOLD row appears.
            oPlan.oCommmission.Broker_Share = 9.5;
            Assert.True(oIB.ADD_IBNx_COMMISSION_PLAN(oPlan).Result);
            Assert.Equal(9.5, (double)fx.Scalar("SELECT Broker_Share FROM tbl_IBCommission_Plan WHERE CommissionId = @p0", nId));

            // The plan id travels as text in Reserve1.
            oRet = oIB.UPDATE_IBNx_COMMISSION_PLAN_SET_DEF(new TRX_IN_PARAM { Reserve1 = nId.ToString() });
            Assert.Equal("Set Default updated successfully ", oRet.MSG_USER);
            // An empty Reserve1 lists all plans; Single fails if the id shows up more than once.
            IBNx_COMISSION_ADD_GET oGot = oIB.GET_IBNx_COMMISSION_PLAN(new TRX_IN_PARAM { Reserve1 = "" }).Single(x => x.CommissionId == nId);
            Assert.Equal(1, oGot.oCommmission.Defailt);
            Assert.Equal(9.5, oGot.oCommmission.Broker_Share);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", oGot.oCommmission.Timestamp);
            // Reserve1 "1" returns only plan 1, which reads as not default while the new plan
            // holds it; the next call makes plan 1 the default.
            Assert.Equal(0, oIB.GET_IBNx_COMMISSION_PLAN(new TRX_IN_PARAM { Reserve1 = "1" }).Single().oCommmission.Defailt);
            Assert.True(oIB.UPDATE_IBNx_COMMISSION_PLAN_SET_DEF(new TRX_IN_PARAM { Reserve1 = "1" }).Result);

            Assert.Equal("Commisison Id Not Valid ", oIB.DEL_IBNx_COMMISSION_PLAN(new TRX_IN_PARAM { Reserve1 = "999" }).MSG_USER);
            // Mapping package 302 before the delete shows what a mapping keeps once its plan is
            // gone.
            var oMap = new IB_PKG_COMM_ADD { PkgID = 302, CommID = nId };
            Assert.True(oIB.ADD_ADM_DEF_PKG_COMM(oMap).Result);
            Assert.True(oIB.DEL_IBNx_COMMISSION_PLAN(new TRX_IN_PARAM { Reserve1 = nId.ToString() }).Result);
            Assert.Equal(0, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_IBCommission_Plan WHERE CommissionId = @p0", nId)));
            // a package mapped to the deleted plan no longer shows its name
            Assert.Null(oIB.GET_ADM_DEF_PLG_COMM(new TRX_IN_PARAM()).Single(x => x.PkgID == 302).Comm);
            // Deleting the plan leaves this mapping row, so it is removed here.
            Assert.True(oIB.DEL_ADM_DEF_PKG_COMM(oMap).Result);
        }

        /// <summary>
        /// One tier entry per value, each with zero user and business values; Tiers(5, 2.5) gives
        /// two entries.
        /// </summary>
        private static List<IBNx_LVL_COMM_INFO> Tiers(params double[] Comm)
        {
            return Comm.Select(c => new IBNx_LVL_COMM_INFO { Comm = c, Val_User = 0, Val_Business = 0 }).ToList();
        }

        [Fact]
        public void SharingPlans_HeaderAndFractionalTiers_SaveReadAndDelete()
        {
            // On success Result holds the new header id, which the tier rows and the later reads
            // use.
            Ret_INT oHead = oIB.ADD_IBNx_ADM_SHARING_PLAN(new IBNx_ADM_SHARING_PLAN_ADD { SharingName = "IB-L2", Source = IBNx_COMMISSION_SOURCE_TYPE.TRADE });
            Assert.True(oHead.Result > 0);
            Assert.Equal("Sharing Plan Added Sucecssfully ", oHead.MSG_USER);
            Ret_INT oDup = oIB.ADD_IBNx_ADM_SHARING_PLAN(new IBNx_ADM_SHARING_PLAN_ADD { SharingName = "IB-L2", Source = IBNx_COMMISSION_SOURCE_TYPE.TRADE });
            // A second header with the same name gets -1 in place of an id.
            Assert.Equal(-1, oDup.Result);
            Assert.Equal("Sharing Plan Already Exist ", oDup.MSG_USER);
            Assert.Contains(oIB.GET_IBNx_ADM_SHARING_PLAN(), x => x.SharingID == oHead.Result && x.SharingName == "IB-L2" && x.Source == IBNx_COMMISSION_SOURCE_TYPE.TRADE);

            // one row per level: the two-level row pays 5 to level 1 and 2.5 to level 2
            Ret_BOOL oRet = oIB.ADD_IBNx_SHARING_PLAN(new IBNx_SHARING_PLAN_ADD
            {
                oSharing = new IBNx_SHARING_PLAN { CommShareId = oHead.Result, Level = 2, Source = IBNx_COMMISSION_SOURCE_TYPE.TRADE },
                lstShare = new List<IBNx_SHARING_PLAN_INFO> { new IBNx_SHARING_PLAN_INFO { lstCommission1 = Tiers(5), lstCommission2 = Tiers(5, 2.5) } }
            });
            Assert.True(oRet.Result);
            Assert.Equal("Sharing Plan Added Successfully", oRet.MSG_USER);
            // a save that fails part-way (no level-2 tiers) leaves the stored plan as it was
            oRet = oIB.ADD_IBNx_SHARING_PLAN(new IBNx_SHARING_PLAN_ADD
            {
                oSharing = new IBNx_SHARING_PLAN { CommShareId = oHead.Result, Level = 2, Source = IBNx_COMMISSION_SOURCE_TYPE.TRADE },
                lstShare = new List<IBNx_SHARING_PLAN_INFO> { new IBNx_SHARING_PLAN_INFO { lstCommission1 = Tiers(7) } }
            });
            // Only level-1 tiers are given for a level-2 plan, so the save fails.
            Assert.False(oRet.Result);
            Assert.Equal("Sharing Plan not saved", oRet.MSG_USER);

            // The read shows the first save intact: two level rows, 5.0 at level 1 and 2.5 at
            // level 2.
            IBNx_SHARING_PLAN_GET oGet = oIB.GET_IBNx_SHARING_PLAN(new TRX_IN_PARAM { Reserve1 = oHead.Result.ToString() });
            Assert.Equal(oHead.Result.ToString(), oGet.oSharing.CommShare);
            Assert.Equal(2, oGet.lstShare.Count);
            Assert.Equal(5.0, oGet.lstShare[0].lstCommission1[0].Comm);
            Assert.Equal(2.5, oGet.lstShare[1].lstCommission2[0].Comm);
            Assert.Equal(2, oIB.GET_IBNx_SHARING_PLAN1().Single(x => x.oSharing.CommShare == oHead.Result.ToString()).lstShare.Count);
            // Category "0" returns one row per level, so the name appears twice.
            Assert.Equal(2, oIB.GET_IBNx_SHARING_PLAN_BY_CATEGORY(new TRX_IN_PARAM { Reserve1 = "0" }).Count(x => x.SharingName == "IB-L2"));

            oRet = oIB.DEL_IBNx_ADM_SHARING_PLAN(oHead.Result);
            Assert.Equal("Sharing Plan Deleted successfully ", oRet.MSG_USER);
            // Deleting the header also clears its level rows, and the next check covers the plan
            // rows.
            Assert.Equal(0, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_IBSharing_Lvl WHERE SharingID = @p0", oHead.Result)));
            Assert.Equal(0, Convert.ToInt32(fx.Scalar("SELECT count(*) FROM tbl_IBSharing_Plan WHERE SharingID = @p0", oHead.Result)));
        }

        [Fact]
        public void DefaultPackageMapping_AddOnceListWithPlanNameDelete()
        {
            // Plan 1 must exist; the listing joins in its name, IB-P1.
            var oMap = new IB_PKG_COMM_ADD { PkgID = 301, CommID = 1 };
            Ret_BOOL oRet = oIB.ADD_ADM_DEF_PKG_COMM(oMap);
            Assert.True(oRet.Result);
            Assert.Equal("Default Package Mapper ", oRet.MSG_USER);
            // The same package and plan pair is refused a second time.
            oRet = oIB.ADD_ADM_DEF_PKG_COMM(oMap);
            Assert.False(oRet.Result);
            Assert.Equal("Package & commission already configured  ", oRet.MSG_USER);
            Assert.Contains(oIB.GET_ADM_DEF_PLG_COMM(new TRX_IN_PARAM()), x => x.PkgID == 301 && x.CommID == 1 && x.Comm == "IB-P1");
            Assert.True(oIB.DEL_ADM_DEF_PKG_COMM(oMap).Result);
            // A second delete reports the pair as missing and does not throw.
            Assert.Equal("Package & commission does not exists", oIB.DEL_ADM_DEF_PKG_COMM(oMap).MSG_USER);
        }
    }
}
