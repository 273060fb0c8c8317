/*
 * Reads and updates IB referral and sharing-plan data in SQL Server through the class's shared
 * oConnection, which most methods reopen through InitializeDB when it is not open. Two public
 * chart methods take a profile id as text in Reserve1, load that profile's tbl_IBReferal row
 * joined to a commission-plan table, then walk its downline breadth-first with one query per
 * parent, filing each generation in dctReferredBy under a level number starting at 0. A private
 * calc variant follows ReferredBy links from the profile instead and takes plan text from the
 * ht_Commission cache. The other methods set a referral status while patching the
 * ht_Profile_IB_Info cache, and add, list or delete rows of tbl_IBSharing_Plan; every method
 * catches its own exceptions, logs them through oLogMsg and returns whatever result it had built
 * so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        #region IB SHARING
        /// <summary>
        /// Builds the downline chart against tbl_AFL_Commission_Plan and, unlike
        /// GET_VIEW_REFERAL_CHART, also fills the Direct lots, refer and business figures of the
        /// master row. A null oParam returns an empty chart rather than null.
        /// </summary>
        public StructCRMLib.IB_REFERAL_CHART GET_AFL_VIEW_REFERAL_CHART(StructCRMLib.TRX_IN_PARAM oParam)
        {
            // The result and its oMasterObj and dctReferredBy are created before any check, so
            // callers get non-null members even after the early return or a caught exception.
            StructCRMLib.IB_REFERAL_CHART retInfo = new StructCRMLib.IB_REFERAL_CHART();
            retInfo.oMasterObj = new StructCRMLib.IBNx_REFERAL_GET();
            retInfo.dctReferredBy = new Dictionary<int, List<StructCRMLib.IBNx_REFERAL_GET_INFO>>();
            retInfo.CommissionPlan = "";
            StructCRMLib.IBNx_REFERAL_GET_INFO chartInfo = new StructCRMLib.IBNx_REFERAL_GET_INFO();
            try
            {

                if (oParam == null)

                    return retInfo;

                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // Reserve1 carries the profile id as text; a null value converts to 0, and
                // non-numeric text throws FormatException, which the catch below turns into an
                // empty chart.
                long nProfileId = Convert.ToInt64(oParam.Reserve1);

                // The column order here fixes the GetValue indexes 0 to 13 read below; adding or
                // moving a column means shifting every later index.
                string GetReferSql = "select  oRefer.[MasterId], oRefer.[Status], oRefer.[CommissionPlan], oRefer.[ReferredBy], oRefer.[TotalBusiness], oRefer.[TotalLots], oRefer.[TotalRefer], oRefer.[SelfBusiness], oRefer.[SelfLots], oRefer.[SelfRefer] , oCommm.CommissionName, ";
                SqlCommand oReferSql;
                SqlDataReader oReferReader;
                ///GET Referal Info 
                GetReferSql += " oRefer.Directlot, oRefer.DirectRefer, oRefer.DirectBusiness ";
                // The comma join with the CommissionId condition is an inner join, so a profile
                // whose CommissionPlan has no matching plan row returns nothing and oMasterObj
                // keeps its defaults. The nolock hints read without shared locks and may see
                // uncommitted rows.
                GetReferSql += "from tbl_IBReferal oRefer with (nolock), tbl_AFL_Commission_Plan oCommm with (nolock) where [MasterId] = @ProfileId and oCommm.CommissionId = oRefer.CommissionPlan";
                using (oReferSql = new SqlCommand(GetReferSql, oConnection))
                {
                    oReferSql.Parameters.Add("@ProfileId", nProfileId);

                    using (oReferReader = oReferSql.ExecuteReader())
                    {
                        // If more than one row comes back, each one overwrites the same
                        // oMasterObj, so the last row read is what the caller sees.
                        while (oReferReader.Read())
                        {
                            // Only column 0 is tested for DBNull; a NULL in another column makes
                            // its Convert call throw, which ends the whole method in the catch
                            // below.
                            if (!oReferReader.IsDBNull(0))
                            {
                                retInfo.oMasterObj.MasterID = Convert.ToInt32(oReferReader.GetValue(0));
                                retInfo.oMasterObj.Status = (StructNxLib.STATUS)Convert.ToInt32(oReferReader.GetValue(1));
                                retInfo.oMasterObj.CommissionID = Convert.ToInt32(oReferReader.GetValue(2));
                                retInfo.oMasterObj.ReferBy = Convert.ToInt64(oReferReader.GetValue(3));
                                retInfo.oMasterObj.TotalBusiness = Convert.ToDouble(oReferReader.GetValue(4));
                                retInfo.oMasterObj.TotalLots = Convert.ToDouble(oReferReader.GetValue(5));
                                retInfo.oMasterObj.TotalRefer = Convert.ToDouble(oReferReader.GetValue(6));
                                retInfo.oMasterObj.SelfBusiness = Convert.ToDouble(oReferReader.GetValue(7));
                                retInfo.oMasterObj.SelfLots = Convert.ToDouble(oReferReader.GetValue(8));
                                retInfo.oMasterObj.SelfRefer = Convert.ToDouble(oReferReader.GetValue(9));
                                retInfo.oMasterObj.Commission = Convert.ToString(oReferReader.GetValue(10));
                                retInfo.oMasterObj.DirectLots = Convert.ToDouble(oReferReader.GetValue(11));
                                retInfo.oMasterObj.DirectRefer = Convert.ToDouble(oReferReader.GetValue(12));
                                retInfo.oMasterObj.DirectBusiness = Convert.ToDouble(oReferReader.GetValue(13));
                            }
                        }
                    }
                }

                // Child rows are read by index 0 to 14, in the order of this select list: name and
                // email from tbl_Users, the referral figures, the plan name, the refer code and
                // the creation time.
                string GetReferChildSql = "select oUser.[First], oUser.Email, oRefer.[MasterId], oRefer.[Status], oRefer.[CommissionPlan], oRefer.[FormId], oRefer.[TotalBusiness], oRefer.[TotalLots], oRefer.[TotalRefer], oRefer.[SelfBusiness], oRefer.[SelfLots], oRefer.[SelfRefer], oCommm.CommissionName, ";
                SqlCommand oReferChildSql;
                SqlDataReader oReferChildReader;
                int nLevel = 0;
                List<StructCRMLib.IBNx_REFERAL_GET_INFO> sReferralInfo;
                GetReferChildSql += " oUser.[ReferCode], oUser.[CreatedOn], oRefer.Directlot, oRefer.DirectRefer, oRefer.DirectBusiness from tbl_IBReferal oRefer with(nolock), ";
                // The filter on ReferredBy finds the direct referrals of one parent. Because
                // tbl_Users and the plan table are inner-joined, a referral with no matching user
                // or plan row is left out, and so is everyone below it, since the walk reaches
                // them only through it.
                GetReferChildSql += " tbl_Users oUser with(nolock) , tbl_AFL_Commission_Plan oCommm  with (nolock) where oRefer.MasterId = oUser.ProfileId and oCommm.CommissionId = oRefer.CommissionPlan and oRefer.[ReferredBy] = @Refer ";

                // The frontier of parent ids for the current level; it starts with only the
                // requested profile.
                ArrayList sReferMasterId = new ArrayList();
                sReferMasterId.Add(nProfileId);
                // Each pass queries every parent in the frontier and collects their children as
                // one level. Example: profile 100 referred 101 and 102, and 101 referred 103. Pass
                // one gives level 0 = [101, 102]; pass two gives level 1 = [103]; pass three finds
                // no children of 103, so the loop ends.
                do
                {
                    bool flag = false;
                    // Fresh lists each pass, so the list stored under one level is never changed
                    // by the next pass.
                    ArrayList sTempRefferMasterId = new ArrayList();
                    sReferralInfo = new List<StructCRMLib.IBNx_REFERAL_GET_INFO>();
                    for (int PID = 0; PID < sReferMasterId.Count; PID++)
                    {
                        // Convert.ToInt64 accepts whichever boxed numeric type was stored, the
                        // starting long or a child's MasterID.
                        long childMasterID = Convert.ToInt64(sReferMasterId[PID]);
                        //GET Referal Info 
                        using (oReferChildSql = new SqlCommand(GetReferChildSql, oConnection))
                        {
                            oReferChildSql.Parameters.Add("@Refer", childMasterID);

                            // Each reader is disposed before the next command runs, so one
                            // connection serves all these queries in turn.
                            using (oReferChildReader = oReferChildSql.ExecuteReader())
                            {
                                while (oReferChildReader.Read())
                                {
                                    if (!oReferChildReader.IsDBNull(0))
                                    {
                                        StructCRMLib.IBNx_REFERAL_GET_INFO subreferralChild = new StructCRMLib.IBNx_REFERAL_GET_INFO();
                                        subreferralChild.Name = Convert.ToString(oReferChildReader.GetValue(0));
                                        subreferralChild.Email = Convert.ToString(oReferChildReader.GetValue(1));
                                        subreferralChild.MasterID = Convert.ToInt32(oReferChildReader.GetValue(2));
                                        subreferralChild.Status = (StructNxLib.STATUS)Convert.ToInt32(oReferChildReader.GetValue(3));
                                        subreferralChild.CommissionID = Convert.ToInt32(oReferChildReader.GetValue(4));
                                        subreferralChild.FormID = Convert.ToInt32(oReferChildReader.GetValue(5));
                                        subreferralChild.TotalBusiness = Convert.ToDouble(oReferChildReader.GetValue(6));
                                        subreferralChild.TotalLots = Convert.ToDouble(oReferChildReader.GetValue(7));
                                        subreferralChild.TotalRefer = Convert.ToInt32(oReferChildReader.GetValue(8));
                                        subreferralChild.SelfBusiness = Convert.ToDouble(oReferChildReader.GetValue(9));
                                        subreferralChild.SelfLots = Convert.ToDouble(oReferChildReader.GetValue(10));
                                        subreferralChild.SelfRefer = Convert.ToInt32(oReferChildReader.GetValue(11));
                                        // ReferBy is taken from the parent id used in the query
                                        // rather than read from a column.
                                        subreferralChild.ReferBy = childMasterID;
                                        subreferralChild.Commission = Convert.ToString(oReferChildReader.GetValue(12));
                                        subreferralChild.Refer = Convert.ToString(oReferChildReader.GetValue(13));
                                        // The CreatedOn column is passed through GET_TIMESTAMP to
                                        // fill oCreated.
                                        DateTime lastLogin = Convert.ToDateTime(oReferChildReader.GetValue(14));
                                        subreferralChild.oCreated = GET_TIMESTAMP(lastLogin);
                                        sReferralInfo.Add(subreferralChild);
                                        // The child's id joins the next level's frontier.
                                        sTempRefferMasterId.Add(subreferralChild.MasterID);
                                        flag = true;
                                    }
                                }
                            }
                        }

                    }
                    // flag is set only when at least one child row was read in this pass, so an
                    // empty generation is what stops the walk.
                    if (flag)
                    {
                        sReferMasterId.Clear();
                        // The collected child ids replace the frontier for the next pass.
                        sReferMasterId = sTempRefferMasterId;
                        if (sReferralInfo.Count > 0)
                            retInfo.dctReferredBy.Add(nLevel, sReferralInfo);
                        nLevel++;
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                // Levels already added before a failure stay in the returned chart, so a caller
                // may receive a partial downline.
                oLogMsg.logMsg("GET_REFERAL_CHART " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);

            }
            return retInfo;
        }
        /// <summary>
        /// Builds the same breadth-first downline chart as GET_AFL_VIEW_REFERAL_CHART, but joins
        /// tbl_IBCommission_Plan and reads no Direct columns. Levels, stopping rule and error
        /// handling match that method.
        /// </summary>
        public StructCRMLib.IB_REFERAL_CHART GET_VIEW_REFERAL_CHART(StructCRMLib.TRX_IN_PARAM oParam)
        {
            StructCRMLib.IB_REFERAL_CHART retInfo = new StructCRMLib.IB_REFERAL_CHART();
            retInfo.oMasterObj = new StructCRMLib.IBNx_REFERAL_GET();
            retInfo.dctReferredBy = new Dictionary<int, List<StructCRMLib.IBNx_REFERAL_GET_INFO>>();
            retInfo.CommissionPlan = "";
            StructCRMLib.IBNx_REFERAL_GET_INFO chartInfo = new StructCRMLib.IBNx_REFERAL_GET_INFO();
            try
            {

                if (oParam == null)

                    return retInfo;

                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // A null Reserve1 converts to 0; non-numeric text throws and is caught below,
                // returning the empty chart.
                long nProfileId = Convert.ToInt64(oParam.Reserve1);

                // Columns 0 to 10 map to the fields set below in this order; the plan name comes
                // from tbl_IBCommission_Plan through an inner join, so a profile whose plan has no
                // row there leaves oMasterObj at its defaults.
                string GetReferSql = "select  oRefer.[MasterId], oRefer.[Status], oRefer.[CommissionPlan], oRefer.[ReferredBy], oRefer.[TotalBusiness], oRefer.[TotalLots], oRefer.[TotalRefer], oRefer.[SelfBusiness], oRefer.[SelfLots], oRefer.[SelfRefer] , oCommm.CommissionName ";
                SqlCommand oReferSql;
                SqlDataReader oReferReader;
                ///GET Referal Info 

                GetReferSql += "from tbl_IBReferal oRefer with (nolock), tbl_IBCommission_Plan oCommm with (nolock) where [MasterId] = @ProfileId and oCommm.CommissionId = oRefer.CommissionPlan";
                using (oReferSql = new SqlCommand(GetReferSql, oConnection))
                {
                    oReferSql.Parameters.Add("@ProfileId", nProfileId);

                    using (oReferReader = oReferSql.ExecuteReader())
                    {
                        // With several matching rows the last one read wins, since each writes
                        // into the same oMasterObj.
                        while (oReferReader.Read())
                        {
                            if (!oReferReader.IsDBNull(0))
                            {
                                retInfo.oMasterObj.MasterID = Convert.ToInt32(oReferReader.GetValue(0));
                                retInfo.oMasterObj.Status = (StructNxLib.STATUS)Convert.ToInt32(oReferReader.GetValue(1));
                                retInfo.oMasterObj.CommissionID = Convert.ToInt32(oReferReader.GetValue(2));
                                retInfo.oMasterObj.ReferBy = Convert.ToInt64(oReferReader.GetValue(3));
                                retInfo.oMasterObj.TotalBusiness = Convert.ToDouble(oReferReader.GetValue(4));
                                retInfo.oMasterObj.TotalLots = Convert.ToDouble(oReferReader.GetValue(5));
                                retInfo.oMasterObj.TotalRefer = Convert.ToDouble(oReferReader.GetValue(6));
                                retInfo.oMasterObj.SelfBusiness = Convert.ToDouble(oReferReader.GetValue(7));
                                retInfo.oMasterObj.SelfLots = Convert.ToDouble(oReferReader.GetValue(8));
                                retInfo.oMasterObj.SelfRefer = Convert.ToDouble(oReferReader.GetValue(9));
                                retInfo.oMasterObj.Commission = Convert.ToString(oReferReader.GetValue(10));
                                
                            }
                        }
                    }
                }

                // Child columns 0 to 14 are read by index below, so their order here must stay in
                // step with those GetValue calls.
                string GetReferChildSql = "select oUser.[First], oUser.Email, oRefer.[MasterId], oRefer.[Status], oRefer.[CommissionPlan], oRefer.[FormId], oRefer.[TotalBusiness], oRefer.[TotalLots], oRefer.[TotalRefer], oRefer.[SelfBusiness], oRefer.[SelfLots], oRefer.[SelfRefer], oCommm.CommissionName, oUser.[ReferCode], oUser.[CreatedOn] from tbl_IBReferal oRefer with(nolock), ";
                SqlCommand oReferChildSql;
                SqlDataReader oReferChildReader;
                int nLevel = 0;
                List<StructCRMLib.IBNx_REFERAL_GET_INFO> sReferralInfo;

                // Inner joins with tbl_Users and the plan table drop any referral without matching
                // rows there, together with its whole subtree.
                GetReferChildSql += " tbl_Users oUser with(nolock) , tbl_IBCommission_Plan oCommm  with (nolock) where oRefer.MasterId = oUser.ProfileId and oCommm.CommissionId = oRefer.CommissionPlan and oRefer.[ReferredBy] = @Refer ";

                ArrayList sReferMasterId = new ArrayList();
                // The walk starts from the requested profile; its children become level 0.
                sReferMasterId.Add(nProfileId);
                do
                {
                    bool flag = false;
                    ArrayList sTempRefferMasterId = new ArrayList();
                    sReferralInfo = new List<StructCRMLib.IBNx_REFERAL_GET_INFO>();
                    for (int PID = 0; PID < sReferMasterId.Count; PID++)
                    {
                        // Convert.ToInt64 handles the boxed long start value and the children's
                        // MasterID values alike.
                        long childMasterID = Convert.ToInt64(sReferMasterId[PID]);
                        //GET Referal Info 
                        using (oReferChildSql = new SqlCommand(GetReferChildSql, oConnection))
                        {
                            oReferChildSql.Parameters.Add("@Refer", childMasterID);

                            using (oReferChildReader = oReferChildSql.ExecuteReader())
                            {
                                while (oReferChildReader.Read())
                                {
                                    if (!oReferChildReader.IsDBNull(0))
                                    {
                                        StructCRMLib.IBNx_REFERAL_GET_INFO subreferralChild = new StructCRMLib.IBNx_REFERAL_GET_INFO();
                                        subreferralChild.Name = Convert.ToString(oReferChildReader.GetValue(0));
                                        subreferralChild.Email = Convert.ToString(oReferChildReader.GetValue(1));
                                        subreferralChild.MasterID = Convert.ToInt32(oReferChildReader.GetValue(2));
                                        subreferralChild.Status = (StructNxLib.STATUS)Convert.ToInt32(oReferChildReader.GetValue(3));
                                        subreferralChild.CommissionID = Convert.ToInt32(oReferChildReader.GetValue(4));
                                        subreferralChild.FormID = Convert.ToInt32(oReferChildReader.GetValue(5));
                                        subreferralChild.TotalBusiness = Convert.ToDouble(oReferChildReader.GetValue(6));
                                        subreferralChild.TotalLots = Convert.ToDouble(oReferChildReader.GetValue(7));
                                        subreferralChild.TotalRefer = Convert.ToInt32(oReferChildReader.GetValue(8));
                                        subreferralChild.SelfBusiness = Convert.ToDouble(oReferChildReader.GetValue(9));
                                        subreferralChild.SelfLots = Convert.ToDouble(oReferChildReader.GetValue(10));
                                        subreferralChild.SelfRefer = Convert.ToInt32(oReferChildReader.GetValue(11));
                                        // ReferBy records the parent whose query returned this
                                        // row.
                                        subreferralChild.ReferBy = childMasterID;
                                        subreferralChild.Commission = Convert.ToString(oReferChildReader.GetValue(12));
                                        subreferralChild.Refer = Convert.ToString(oReferChildReader.GetValue(13));
                                        DateTime lastLogin = Convert.ToDateTime(oReferChildReader.GetValue(14));
                                        subreferralChild.oCreated = GET_TIMESTAMP(lastLogin);
                                        sReferralInfo.Add(subreferralChild);
                                        // This child's id becomes a parent in the next pass.
                                        sTempRefferMasterId.Add(subreferralChild.MasterID);
                                        flag = true;
                                    }
                                }
                            }
                        }

                    }
                    // An empty generation leaves flag false and ends the loop.
                    if (flag)
                    {
                        sReferMasterId.Clear();
                        // The next pass queries only the ids found in this one.
                        sReferMasterId = sTempRefferMasterId;
                        if (sReferralInfo.Count > 0)
                            retInfo.dctReferredBy.Add(nLevel, sReferralInfo);
                        // Each completed generation advances the level key by one.
                        nLevel++;
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                // Whatever levels were filled before an exception are still returned.
                oLogMsg.logMsg("GET_REFERAL_CHART " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);

            }
            return retInfo;
        }
        /// <summary>
        /// Instead of walking down, this builds an upward chain: each pass reads the row for an id
        /// and queues its ReferredBy id for the next pass. Plan text comes from the in-memory
        /// ht_Commission cache rather than a SQL join.
        /// </summary>
        private StructCRMLib.IB_REFERAL_CALC_CHART GET_REFERAL_CALC_CHART(StructCRMLib.TRX_IN_PARAM oParam)
        {
            StructCRMLib.IB_REFERAL_CALC_CHART retInfo = new StructCRMLib.IB_REFERAL_CALC_CHART();
            retInfo.oMasterObj = new StructCRMLib.IBNx_REFERAL_GET();
            retInfo.dctReferredBy = new Dictionary<int, List<StructCRMLib.IBNx_REFERAL_GET> >();
            try
            {

                if (oParam == null)

                    return retInfo;

                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // Reserve1 holds the profile id as text; null converts to 0 and non-numeric text
                // throws into the catch.
                long nProfileId = Convert.ToInt64(oParam.Reserve1);

                // No plan table is joined here, so the profile row is found even if its plan id is
                // not cached.
                string GetReferSql = "select  [MasterId], [Status], [CommissionPlan], [ReferredBy], [TotalBusiness], [TotalLots], [TotalRefer], [SelfBusiness], [SelfLots], [SelfRefer] from tbl_IBReferal with (nolock) where [MasterId] = @ProfileId";
                SqlCommand oReferSql;
                SqlDataReader oReferReader;
                ///GET Referal Info 
                using (oReferSql = new SqlCommand(GetReferSql, oConnection))
                {
                    oReferSql.Parameters.Add("@ProfileId", nProfileId);

                    using (oReferReader = oReferSql.ExecuteReader())
                    {
                        while (oReferReader.Read())
                        {
                            if (!oReferReader.IsDBNull(0))
                            {
                                retInfo.oMasterObj.MasterID = Convert.ToInt32(oReferReader.GetValue(0));
                                retInfo.oMasterObj.Status = (StructNxLib.STATUS)Convert.ToInt32(oReferReader.GetValue(1));
                                retInfo.oMasterObj.CommissionID = Convert.ToInt32(oReferReader.GetValue(2));
                                // When the plan id is not a key in ht_Commission, Commission is
                                // left at its default.
                                if (ht_Commission.Contains(retInfo.oMasterObj.CommissionID))
                                {
                                    StructCRMLib.IBNx_COMISSION_ADD_GET commissonInfo = (StructCRMLib.IBNx_COMISSION_ADD_GET)ht_Commission[retInfo.oMasterObj.CommissionID];
                                    retInfo.oMasterObj.Commission = commissonInfo.oCommmission.Commission;
                                }
                                // ReferBy is read with Convert.ToInt32 here, whereas the view
                                // charts read it as Int64.
                                retInfo.oMasterObj.ReferBy = Convert.ToInt32(oReferReader.GetValue(3));
                                retInfo.oMasterObj.TotalBusiness = Convert.ToDouble(oReferReader.GetValue(4));
                                retInfo.oMasterObj.TotalLots = Convert.ToDouble(oReferReader.GetValue(5));
                                retInfo.oMasterObj.TotalRefer = Convert.ToInt32(oReferReader.GetValue(6));
                                retInfo.oMasterObj.SelfBusiness = Convert.ToDouble(oReferReader.GetValue(7));
                                retInfo.oMasterObj.SelfLots = Convert.ToDouble(oReferReader.GetValue(8));
                                retInfo.oMasterObj.SelfRefer = Convert.ToInt32(oReferReader.GetValue(9));
                            }
                        }
                    }
                }

                // The filter is on MasterId, not ReferredBy, so each query reads the row of the id
                // itself.
                string GetReferChildSql = "select [MasterId], [Status], [CommissionPlan], [ReferredBy], [TotalBusiness], [TotalLots], [TotalRefer], [SelfBusiness], [SelfLots], [SelfRefer] from tbl_IBReferal oRefer with (nolock) WHERE [MasterId] = @MasterId ";
                SqlCommand oReferChildSql;
                SqlDataReader oReferChildReader;
                int nLevel = 0;
                List<StructCRMLib.IBNx_REFERAL_GET> sReferralInfo;

                ArrayList sReferMasterId = new ArrayList();
                // Because the first query uses the profile's own id, level 0 holds the profile's
                // own row again, level 1 its referrer, and so on.
                sReferMasterId.Add(nProfileId);
                do
                {
                    bool flag = false;
                    ArrayList sTempRefferMasterId = new ArrayList();
                    sReferralInfo = new List<StructCRMLib.IBNx_REFERAL_GET>();
                    for (int PID = 0; PID < sReferMasterId.Count; PID++)
                    {
                        // The cast unboxes directly, so it succeeds only for items boxed as long;
                        // the starting profile id is one.
                        long childMasterID = (long)sReferMasterId[PID];
                        //GET Referal Info 
                        using (oReferChildSql = new SqlCommand(GetReferChildSql, oConnection))
                        {
                            oReferChildSql.Parameters.Add("@MasterId", childMasterID);

                            using (oReferChildReader = oReferChildSql.ExecuteReader())
                            {
                                while (oReferChildReader.Read())
                                {
                                    if (!oReferChildReader.IsDBNull(0))
                                    {
                                        StructCRMLib.IBNx_REFERAL_GET subreferralChild = new StructCRMLib.IBNx_REFERAL_GET();
                                        subreferralChild.MasterID = Convert.ToInt32(oReferChildReader.GetValue(0));
                                        subreferralChild.Status = (StructNxLib.STATUS)Convert.ToInt32(oReferChildReader.GetValue(1));
                                        subreferralChild.CommissionID = Convert.ToInt32(oReferChildReader.GetValue(2));
                                        subreferralChild.ReferBy = Convert.ToInt32(oReferChildReader.GetValue(3));
                                        subreferralChild.TotalBusiness = Convert.ToDouble(oReferChildReader.GetValue(4));
                                        subreferralChild.TotalLots = Convert.ToDouble(oReferChildReader.GetValue(5));
                                        subreferralChild.TotalRefer = Convert.ToInt32(oReferChildReader.GetValue(6));
                                        subreferralChild.SelfBusiness = Convert.ToDouble(oReferChildReader.GetValue(7));
                                        subreferralChild.SelfLots = Convert.ToDouble(oReferChildReader.GetValue(8));
                                        subreferralChild.SelfRefer = Convert.ToInt32(oReferChildReader.GetValue(9));
                                        if (ht_Commission.Contains(subreferralChild.CommissionID))
                                        {
                                            StructCRMLib.IBNx_COMISSION_ADD_GET commissionInfo = (StructCRMLib.IBNx_COMISSION_ADD_GET)ht_Commission[subreferralChild.CommissionID];
                                            // The plan text found for each row is written onto
                                            // that row, as in the view charts.
                                            subreferralChild.Commission = commissionInfo.oCommmission.Commission;
                                        }
                                        sReferralInfo.Add(subreferralChild);
                                        // The referrer's id, not this row's id, goes into the next
                                        // frontier. Example: profile 100 has ReferredBy 50, and 50
                                        // has ReferredBy 0 with no row for 0: levels are 0 = [row
                                        // 100], 1 = [row 50], then the query for 0 returns nothing
                                        // and the loop stops.
                                        sTempRefferMasterId.Add(subreferralChild.ReferBy);
                                        flag = true;
                                    }
                                }
                            }
                        }

                    }
                    // The loop ends on the first pass that finds no row, which is when an id has
                    // no tbl_IBReferal entry.
                    if (flag)
                    {
                        sReferMasterId.Clear();
                        sReferMasterId = sTempRefferMasterId;
                        if (sReferralInfo.Count > 0)
                            retInfo.dctReferredBy.Add(nLevel, sReferralInfo);
                        nLevel++;
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                // Levels added before a failure are kept in the returned chart.
                oLogMsg.logMsg("GET_REFERAL_CALC_CHART " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);

            }
            return retInfo;
        }
        /// <summary>
        /// Sets the Status of one tbl_IBReferal row and mirrors it in the ht_Profile_IB_Info cache.
        /// Reserve1 holds the master id as text and Reserve2 the status as an integer.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_IB_REFERAL_STATUS(StructCRMLib.TRX_IN_PARAM oParam)
        {
            // Result starts false and turns true only after the update runs.
            StructNxLib.Ret_BOOL retStatus = new StructNxLib.Ret_BOOL();
            retStatus.Result = false;
            try
            {
                int cntTotal = 0;
                // A null oParam throws here inside the try, which is logged and leaves Result
                // false.
                long lMasterID = Convert.ToInt64(oParam.Reserve1);
                // Casting an int to the enum succeeds for any value, so the number is stored as
                // given.
                StructNxLib.STATUS oStatus = (StructNxLib.STATUS)Convert.ToInt32(oParam.Reserve2);

                // The count decides whether the update runs; it does not open the connection
                // first, so oConnection must already be open.
                string sql = "select count(*) from tbl_IBReferal where MasterID = @Master ";
                SqlCommand cmdExec;
                SqlDataReader oReader;
                using (cmdExec = new SqlCommand(sql, oConnection))
                {
                    cmdExec.Parameters.Add("@Master", lMasterID);

                    using (oReader = cmdExec.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                                cntTotal = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }
                // With no matching row nothing is updated, no message is set and Result stays
                // false.
                if (cntTotal > 0)
                {
                    string Updatesql = "Update tbl_IBReferal set [Status] = @Status where MasterID = @Master ";
                    using (cmdExec = new SqlCommand(Updatesql, oConnection))
                    {
                        cmdExec.Parameters.Add("@Status", (int)oStatus);
                        cmdExec.Parameters.Add("@Master", lMasterID);

                        // The number of affected rows is not read; Result becomes true once the
                        // command completes without throwing.
                        cmdExec.ExecuteNonQuery();
                    }

                    retStatus.Result = true;
                    retStatus.MSG_USER = "Referal status been updated ";

                    oLogMsg.logMsg("UPDATE_IB_REFERAL_STATUS: " + retStatus.MSG_USER, StructNxLib.LogItemSeverity.Information);

                    //UPDATE Referal Status
                    if (ht_Profile_IB_Info.Contains(lMasterID))
                    {
                        // The cache entry is read, changed and stored back under the same key.
                        // Hashtable matches the boxed long lMasterID, so entries must have been
                        // stored under long keys to be found.
                        StructCRMLib.IB_PROFILE_INFO ib_ProfileInfo = (StructCRMLib.IB_PROFILE_INFO)ht_Profile_IB_Info[lMasterID];
                        ib_ProfileInfo.Status = oStatus;
                        ht_Profile_IB_Info[lMasterID] = ib_ProfileInfo;
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception after the update but before return would leave the database changed
                // with Result still false only if it happens before Result is set.
                oLogMsg.logMsg("UPDATE_IB_REFERAL_STATUS: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
            }
            return retStatus;
        }
        /// <summary>
        /// Creates a sharing plan named oSharingAdd.SharingName and returns its new id, or -1 when
        /// the input is null, the name already exists or a failure occurs.
        /// </summary>
        public StructNxLib.Ret_INT ADD_IBNx_ADM_SHARING_PLAN(StructCRMLib.IBNx_ADM_SHARING_PLAN_ADD oSharingAdd)
        {
            
            StructNxLib.Ret_INT retStatus = new StructNxLib.Ret_INT();
            // -1 is the not-added result; it survives every path except a completed insert.
            retStatus.Result = -1;
            try
            {

                if (oSharingAdd == null)

                    return retStatus;


                if (oConnection.State != ConnectionState.Open) InitializeDB();
               
                int nCountTotal = 0;
                // The name check is an equality match, so it follows the column's collation for
                // case and accent.
                string CountSql = "Select count(*) from tbl_IBSharing_Plan with (nolock) Where [SharingName] = @SharingName ";
                SqlCommand oCountSql;
                SqlDataReader oCountReader;
                using (oCountSql = new SqlCommand(CountSql, oConnection))
                {
                    oCountSql.Parameters.Add("@SharingName", oSharingAdd.SharingName);
                    using (oCountReader = oCountSql.ExecuteReader())
                    {
                        if (oCountReader.Read())
                        {
                            if (!oCountReader.IsDBNull(0))
                            {
                                nCountTotal = Convert.ToInt32(oCountReader.GetValue(0));
                            }
                        }
                    }
                }

                // The insert runs only when no plan with this name exists.
                if (nCountTotal == 0)
                {
                    // The insert and SELECT @@IDENTITY run as one batch so the new id comes back
                    // in the same call; @@IDENTITY gives the last identity generated in the
                    // session, including one made by a trigger.
                    StringBuilder strbuild = new StringBuilder( "Insert into tbl_IBSharing_Plan ([SharingName], [CreatedOn], [Source]) values (@SharingName,@dtTime, @Source); SELECT @@IDENTITY as UserId");
                    // CreatedOn is stored in UTC.
                    DateTime currentTime = DateTime.Now.ToUniversalTime();

                    using (SqlCommand cmdExec = new SqlCommand(strbuild.ToString(), oConnection))
                    {
                        cmdExec.Parameters.Add("@SharingName", oSharingAdd.SharingName);
                        cmdExec.Parameters.Add("@dtTime", currentTime);
                        // Source is stored as the enum's integer value.
                        cmdExec.Parameters.Add("@Source", (int)oSharingAdd.Source);

                        object oResult = cmdExec.ExecuteScalar();
                        // ExecuteScalar returns the identity as a boxed numeric, which
                        // Convert.ToInt32 turns into the id.
                        retStatus.Result = Convert.ToInt32(oResult);
                        retStatus.MSG_USER = "Sharing Plan Added Sucecssfully ";
                    }
                } 
                else
                {
                    // Result stays -1; only the message tells the caller the name was taken.
                    retStatus.MSG_USER = "Sharing Plan Already Exist ";
                }

                

            }
            catch (Exception ex)
            {
                // Failures are logged at Information severity, and Result stays -1 unless the
                // insert had already returned an id.
                oLogMsg.logMsg("ADD_IBNx_ADM_SHARING_PLAN(): " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Information);

            }

            return retStatus;
        }
        /// <summary>
        /// Returns every sharing plan as a list, empty when there are none or when the query fails
        /// before the first row.
        /// </summary>
        public List<StructCRMLib.IBNx_ADM_SHARING_PLAN_GET> GET_IBNx_ADM_SHARING_PLAN()
        {
            List<StructCRMLib.IBNx_ADM_SHARING_PLAN_GET> sharingInfo = new List<StructCRMLib.IBNx_ADM_SHARING_PLAN_GET>();

            try
            {
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // No ORDER BY is given, so the list comes back in whatever order the server
                // returns.
                string sql = "Select [SharingID], [SharingName], [CreatedOn], [Source] from tbl_IBSharing_Plan with (nolock)";
                SqlCommand command;
                SqlDataReader oReader;
                using (command = new SqlCommand(sql, oConnection))
                {
                    using (oReader = command.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            // A row with NULL SharingID is skipped entirely.
                            if (!oReader.IsDBNull(0))
                            {
                                StructCRMLib.IBNx_ADM_SHARING_PLAN_GET oInfo = new StructCRMLib.IBNx_ADM_SHARING_PLAN_GET();
                                oInfo.SharingID = Convert.ToInt32(oReader.GetValue(0));
                                oInfo.SharingName = Convert.ToString(oReader.GetValue(1));
                                // Source is read from index 3 and CreatedOn from index 2; the
                                // order of these reads does not matter to the reader.
                                oInfo.Source = (StructCRMLib.IBNx_COMMISSION_SOURCE_TYPE)Convert.ToInt32(oReader.GetValue(3));
                                DateTime dtReg = Convert.ToDateTime(oReader.GetValue(2));
                                // CreatedOn becomes text with four-digit year, two-digit month and
                                // day and a 24-hour clock, with no fractional seconds or time
                                // zone.
                                oInfo.CreatedOn = dtReg.ToString("yyyy-MM-dd HH:mm:ss");

                                sharingInfo.Add(oInfo);

                            }
                        }
                    }
                }
               

                
               
             
            }
            catch (Exception ex)
            {
                // Rows read before an exception are still returned.
                oLogMsg.logMsg("GET_IBNx_ADM_SHARING_PLAN(): " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }
            return sharingInfo;
        }
        /// <summary>
        /// Deletes the sharing plan with the given id and then asks DEL_IBNx_SHARING_PLAN to remove
        /// the matching level data. Result is true once the plan row itself is deleted.
        /// </summary>
        public StructNxLib.Ret_BOOL DEL_IBNx_ADM_SHARING_PLAN(int oSharingID)
        {
            StructNxLib.Ret_BOOL retStatus = new StructNxLib.Ret_BOOL();
            try
            {
                // Result is false until the delete completes.
                retStatus.Result = false;

                if (oConnection.State != ConnectionState.Open) InitializeDB();
               
                int nCountTotal = 0;
                // The count confirms the id exists before anything is deleted.
                string CountSql = "Select count(*) from tbl_IBSharing_Plan with (nolock) where SharingID =@SharingID ";
                SqlCommand oCountSql;
                SqlDataReader oCountReader;
                using (oCountSql = new SqlCommand(CountSql, oConnection))
                {
                    oCountSql.Parameters.Add("@SharingID", oSharingID);
                    using (oCountReader = oCountSql.ExecuteReader())
                    {
                        if (oCountReader.Read())
                        {
                            if (!oCountReader.IsDBNull(0))
                            {
                                nCountTotal = Convert.ToInt32(oCountReader.GetValue(0));
                            }
                        }
                    }
                }

                if (nCountTotal > 0)
                {
                    string sqlQuery = " DELETE FROM tbl_IBSharing_Plan  WHERE SharingID =@SharingID";
                    SqlCommand oSqlCommand;

                    using (oSqlCommand = new SqlCommand(sqlQuery, oConnection))
                    {
                        oSqlCommand.Parameters.Add("@SharingID", oSharingID);
                        // The DELETE runs before the level cleanup, so the plan row is gone even
                        // if that cleanup later fails.
                        oSqlCommand.ExecuteNonQuery();

                        // Result is set here, so the outcome of the cleanup call below does not
                        // change what the caller receives.
                        retStatus.Result = true;
                        retStatus.MSG_USER = "Sharing Plan Deleted successfully ";
                    }

                    ///DELETE FROM Sharing
                  
                        StructCRMLib.TRX_IN_PARAM oParam_in = new StructCRMLib.TRX_IN_PARAM();
                        // DEL_IBNx_SHARING_PLAN takes the sharing id as text in Reserve1.
                        oParam_in.Reserve1 = oSharingID.ToString();

                        StructNxLib.Ret_BOOL Lretstatus = DEL_IBNx_SHARING_PLAN(oParam_in);

                        // The cleanup result only decides which log line is written.
                        if(Lretstatus.Result) 
                            oLogMsg.logMsg("DEL_IBNx_ADM_SHARING_PLAN(): Level plan deleted successfully ", StructNxLib.LogItemSeverity.Information);
                        else
                            oLogMsg.logMsg("DEL_IBNx_ADM_SHARING_PLAN(): Failed to delete Level", StructNxLib.LogItemSeverity.Error);
                  

                }
                else
                {
                    // An unknown id leaves Result false with this message.
                    retStatus.MSG_USER = "Sharing Id Not Valid ";
                }



            }
            catch (Exception ex)
            {
                // Failures are logged at Information severity; if the delete had already run,
                // Result is still true.
                oLogMsg.logMsg("DEL_IBNx_ADM_SHARING_PLAN(): " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Information);

            }
            return retStatus;
        }
        #endregion
    }
}
