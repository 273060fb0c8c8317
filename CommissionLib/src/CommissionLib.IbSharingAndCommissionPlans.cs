/*
 * Reads, writes and deletes IB sharing-level rows and commission plans in SQL Server through the
 * shared connection oConnection, which is opened with InitializeDB whenever it is not already
 * open. Sharing-level rows are grouped by their SharingID text, and each row's ten level columns
 * are parsed from comma-separated triples into IBNx_LVL_COMM_INFO entries. Commission-plan writes
 * keep the in-memory ht_Commission table and DefID in step with the database: after an add or a
 * default change, every plan is reloaded into the table, and a delete removes its entry. Each
 * public method catches its own exceptions, logs them through oLogMsg and returns whatever it has
 * built so far, so callers see a failure as an empty or partial list or a Result of false.
 */
using StructNxLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using StructCRMLib;
namespace CommissionLib
{
    public partial class CommissionLib
    {
        /// <summary>
        /// Loads every row of tbl_IBSharing_Lvl and groups the rows into one IBNx_SHARING_PLAN_GET
        /// per distinct SharingID text, with one IBNx_SHARING_PLAN_INFO per row in lstShare, in the
        /// order the reader returns them.
        /// </summary>
        public List<IBNx_SHARING_PLAN_GET> GET_IBNx_SHARING_PLAN1()
        {
            List<IBNx_SHARING_PLAN_GET> oGroupsPlans = new List<IBNx_SHARING_PLAN_GET>();
            try
            {
                oLogMsg.logMsg("GET_IBNx_SHARING_PLAN: 1 ", LogItemSeverity.Error);
                // Every method here checks the connection state first because all commands share
                // the single oConnection.
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                var Commlist = new ArrayList();
                // The query has no ORDER BY, so the order of groups, and of entries within a
                // group, depends on the server; nolock reads may include uncommitted rows.
                string sqlcmd = @"Select [CommShareId], [SharingID], [LevelIndex], [SharingSource], 
                         [Leve1], [Leve2], [Leve3], [Leve4], [Leve5], [Leve6], 
                         [Leve7], [Leve8], [Leve9], [Leve10] 
                         from tbl_IBSharing_Lvl with (nolock) ";


                using (SqlCommand cmd = new SqlCommand(sqlcmd, oConnection))
                {
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // A row whose CommShareId is NULL is skipped entirely and joins no
                            // group.
                            if (!dr.IsDBNull(0))
                            {
                                IBNx_SHARING_PLAN_GET oSharingPlanGet = new IBNx_SHARING_PLAN_GET
                                {
                                    oSharing = new IBNx_SHARING_PLAN_GET_SH(),
                                    lstShare = new List<IBNx_SHARING_PLAN_INFO>()
                                };

                                // The entry's SharingID takes the CommShareId column, not the
                                // SharingID column; lstCommission1 is created here, and lists 2 to
                                // 10 are created below only when their column holds text.
                                IBNx_SHARING_PLAN_INFO oSharingPlan = new IBNx_SHARING_PLAN_INFO
                                {
                                    SharingID = Convert.ToInt32(dr["CommShareId"]),
                                    Level = Convert.ToInt32(dr["LevelIndex"]),
                                    Source = (IBNx_COMMISSION_SOURCE_TYPE)Convert.ToInt32(dr["SharingSource"]),
                                    lstCommission1 = new List<IBNx_LVL_COMM_INFO>() 
                                };

                                // The SharingID column, read as text, is the grouping key;
                                // FirstOrDefault scans the groups built so far, so each row costs
                                // a pass over the result list.
                                string commName = Convert.ToString(dr["SharingID"]);
                                var existingSharingObj = oGroupsPlans.FirstOrDefault(x => x.oSharing.CommShare == commName);

                                // The first row seen for a key creates the group and fills its
                                // levels here; later rows with the same key go to
                                // UpdateSharingPlanLevels, which parses them the same way.
                                if (existingSharingObj == null)
                                {
                                    Commlist.Add(commName);
                                    oSharingPlanGet.oSharing.CommShare = commName;

                                    for (int lvl = 1; lvl <= 10; lvl++)
                                    {
                                        // A NULL column becomes DBNull, whose ToString is the
                                        // empty string, so NULL and empty levels are both skipped
                                        // and leave that level's list untouched.
                                        string levelData = dr[$"Leve{lvl}"].ToString();
                                        if (!string.IsNullOrEmpty(levelData))
                                        {
                                            // Level N goes into lstCommissionN; since each row is
                                            // a fresh entry, every list gets at most one item per
                                            // row.
                                            switch (lvl)
                                            {
                                                case 1:
                                                    if (oSharingPlan.lstCommission1 == null) oSharingPlan.lstCommission1 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission1.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 2:
                                                    if (oSharingPlan.lstCommission2 == null) oSharingPlan.lstCommission2 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission2.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 3:
                                                    if (oSharingPlan.lstCommission3 == null) oSharingPlan.lstCommission3 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission3.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 4:
                                                    if (oSharingPlan.lstCommission4 == null) oSharingPlan.lstCommission4 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission4.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 5:
                                                    if (oSharingPlan.lstCommission5 == null) oSharingPlan.lstCommission5 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission5.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 6:
                                                    if (oSharingPlan.lstCommission6 == null) oSharingPlan.lstCommission6 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission6.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 7:
                                                    if (oSharingPlan.lstCommission7 == null) oSharingPlan.lstCommission7 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission7.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 8:
                                                    if (oSharingPlan.lstCommission8 == null) oSharingPlan.lstCommission8 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission8.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 9:
                                                    if (oSharingPlan.lstCommission9 == null) oSharingPlan.lstCommission9 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission9.Add(ParseCommissionLevel(levelData));
                                                    break;
                                                case 10:
                                                    if (oSharingPlan.lstCommission10 == null) oSharingPlan.lstCommission10 = new List<IBNx_LVL_COMM_INFO>();
                                                    oSharingPlan.lstCommission10.Add(ParseCommissionLevel(levelData));
                                                    break;
                                            }
                                        }
                                    }

                                    // The row's entry becomes the first element of the new group's
                                    // lstShare before the group is added to the result.
                                    oSharingPlanGet.lstShare.Add(oSharingPlan);
                                    oGroupsPlans.Add(oSharingPlanGet);
                                }
                                else
                                {
                                    // The reader is still on the current row here, so the helper
                                    // can read the same row's level columns.
                                    UpdateSharingPlanLevels(existingSharingObj, oSharingPlan, dr);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The list is returned even after a failure, so rows read before the exception
                // stay in the result.
                oLogMsg.logMsg($"GET_IBNx_SHARING_PLAN: {ex.Message}", LogItemSeverity.Error);
            }

            return oGroupsPlans;
        }

        /// <summary>
        /// Parses the ten level columns of the reader's current row into oSharingPlan, then appends
        /// that entry to the group that already exists for the row's SharingID text; it must be
        /// called while the reader is positioned on that row.
        /// </summary>
        private void UpdateSharingPlanLevels(IBNx_SHARING_PLAN_GET existingSharingObj, IBNx_SHARING_PLAN_INFO oSharingPlan, SqlDataReader reader)
        {
            for (int lvl = 1; lvl <= 10; lvl++)
            {
                string levelData = reader[$"Leve{lvl}"].ToString();
                if (!string.IsNullOrEmpty(levelData))
                {
                    switch (lvl)
                    {
                        case 1:
                            if (oSharingPlan.lstCommission1 == null) oSharingPlan.lstCommission1 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission1.Add(ParseCommissionLevel(levelData));
                            break;
                        case 2:
                            if (oSharingPlan.lstCommission2 == null) oSharingPlan.lstCommission2 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission2.Add(ParseCommissionLevel(levelData));
                            break;
                        case 3:
                            if (oSharingPlan.lstCommission3 == null) oSharingPlan.lstCommission3 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission3.Add(ParseCommissionLevel(levelData));
                            break;
                        case 4:
                            if (oSharingPlan.lstCommission4 == null) oSharingPlan.lstCommission4 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission4.Add(ParseCommissionLevel(levelData));
                            break;
                        case 5:
                            if (oSharingPlan.lstCommission5 == null) oSharingPlan.lstCommission5 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission5.Add(ParseCommissionLevel(levelData));
                            break;
                        case 6:
                            if (oSharingPlan.lstCommission6 == null) oSharingPlan.lstCommission6 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission6.Add(ParseCommissionLevel(levelData));
                            break;
                        case 7:
                            if (oSharingPlan.lstCommission7 == null) oSharingPlan.lstCommission7 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission7.Add(ParseCommissionLevel(levelData));
                            break;
                        case 8:
                            if (oSharingPlan.lstCommission8 == null) oSharingPlan.lstCommission8 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission8.Add(ParseCommissionLevel(levelData));
                            break;
                        case 9:
                            if (oSharingPlan.lstCommission9 == null) oSharingPlan.lstCommission9 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission9.Add(ParseCommissionLevel(levelData));
                            break;
                        case 10:
                            if (oSharingPlan.lstCommission10 == null) oSharingPlan.lstCommission10 = new List<IBNx_LVL_COMM_INFO>();
                            oSharingPlan.lstCommission10.Add(ParseCommissionLevel(levelData));
                            break;
                    }
                }
            }

            // Appending keeps the group's entries in the order their rows were read.
            existingSharingObj.lstShare.Add(oSharingPlan);
        }


        /// <summary>
        /// Turns one level string of the form "comm,user,business" into an IBNx_LVL_COMM_INFO; for
        /// example "1.5,2,0.75" gives Comm 1.5, Val_User 2 and Val_Business 0.75.
        /// </summary>
        private IBNx_LVL_COMM_INFO ParseCommissionLevel(string level)
        {
            IBNx_LVL_COMM_INFO commission = new IBNx_LVL_COMM_INFO();
            var values = level.Split(',');
            // Only a string with exactly three parts is used; "1.5,2" or "1.5,2,0.75,9" returns an
            // object with no fields set.
            if (values.Length == 3)
            {
                // The Convert calls use the current culture, and a part that does not parse throws
                // FormatException, which ends the caller's whole read in its catch block.
                commission.Comm = Convert.ToDouble(values[0]);
                commission.Val_User = Convert.ToInt32(values[1]);
                commission.Val_Business = Convert.ToDouble(values[2]);
            }
            return commission;
        }


        /// <summary>
        /// Lists sharing-level rows joined to their plan names, for every level row or only those
        /// whose CommShareId equals the number in Reserve1.
        /// </summary>
        public List<IBNx_SHARING_PLAN> GET_IBNx_SHARING_PLAN_BY_CATEGORY(TRX_IN_PARAM oParam)
        {
            List<IBNx_SHARING_PLAN> oCommList = new List<IBNx_SHARING_PLAN>();
            try
            {
                if (oParam == null) return oCommList;
                // A null Reserve1 converts to 0 and returns every row; empty or non-numeric text
                // throws and returns an empty list through the catch.
                int CommID = Convert.ToInt32(oParam.Reserve1);
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                // The comma join with the WHERE condition is an inner join, so level rows without
                // a matching tbl_IBSharing_Plan row are left out.
                string sqlcmd = "Select oLvl.[CommShareId],oLvl.[SharingID],oLvl.[LevelIndex],oLvl.[SharingSource],oPaln.[SharingName] from tbl_IBSharing_Lvl oLvl with (nolock), tbl_IBSharing_Plan oPaln with (nolock) Where oLvl.[SharingID] = oPaln.[SharingID]";

                // The filter is added only for a positive id; 0 or a negative value returns every
                // joined row.
                if (CommID > 0)
                    sqlcmd += " and oLvl.[CommShareId] =@CommShareId";
                using (SqlCommand cmd = new SqlCommand(sqlcmd, oConnection))
                {
                    if (CommID > 0)
                        cmd.Parameters.Add("@CommShareId", CommID);

                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                IBNx_SHARING_PLAN oGroupsPlan = new IBNx_SHARING_PLAN();
                                // Column 0 (CommShareId) fills SharingID and column 1 (SharingID)
                                // fills CommShareId; columns are read by position, so the SELECT
                                // order must stay as written.
                                oGroupsPlan.SharingID = Convert.ToInt32(dr.GetValue(0));
                                oGroupsPlan.CommShareId = Convert.ToInt32(dr.GetValue(1));
                                oGroupsPlan.Level = Convert.ToInt32(dr.GetValue(2));
                                oGroupsPlan.Source = (IBNx_COMMISSION_SOURCE_TYPE)Convert.ToInt32(dr.GetValue(3));
                                oGroupsPlan.SharingName = Convert.ToString(dr.GetValue(4));

                                oCommList.Add(oGroupsPlan);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_IBNx_SHARING_PLAN_BY_CATEGORY(): " + ex.Message.ToString(), LogItemSeverity.Error);
            }
            return oCommList;
        }


        /// <summary>
        /// Deletes all sharing-level rows whose SharingID equals the number in Reserve1, after
        /// first checking with a count that at least one such row exists.
        /// </summary>
        public Ret_BOOL DEL_IBNx_SHARING_PLAN(TRX_IN_PARAM oParam)
        {
            Ret_BOOL DelPlanRet = new Ret_BOOL();
            try
            {
                DelPlanRet.Result = false;
                if (oParam == null) return DelPlanRet;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int CommID = Convert.ToInt32(oParam.Reserve1);
                int CommIdExists = 0;

                // The count decides between deleting and answering that the id is not valid; a
                // count of 0 leaves Result false and logs the message.
                string sqlexits = "Select count(*) from [dbo].[tbl_IBSharing_Lvl] with (nolock) where [SharingID] =@ShareingID ";

                using (SqlCommand cmd2 = new SqlCommand(sqlexits, oConnection))
                {
                    cmd2.Parameters.Add("@ShareingID", CommID);
                    using (SqlDataReader dr2 = cmd2.ExecuteReader())
                    {
                        if (dr2.Read())
                        {
                            if (!dr2.IsDBNull(0))
                            {
                                CommIdExists = Convert.ToInt32(dr2.GetValue(0));
                            }
                        }
                    }
                }


                if (CommIdExists > 0)
                {
                    // Every level row for that SharingID is removed in one statement;
                    // tbl_IBSharing_Plan is not changed here.
                    string sqlcmd = @" DELETE FROM tbl_IBSharing_Lvl  where [SharingID] =@ShareingID";

                    using (SqlCommand cmd = new SqlCommand(sqlcmd, oConnection))
                    {
                        cmd.Parameters.Add("@ShareingID", CommID);
                        cmd.ExecuteNonQuery();

                        DelPlanRet.Result = true;
                        DelPlanRet.MSG_USER = "Commisison Deleted successfully ";
                    }
                }
                else
                {
                    DelPlanRet.MSG_USER = "Commisison Id Not Valid ";
                    oLogMsg.logMsg("DEL_IBNx_COMMISSION_PLAN " + DelPlanRet.MSG_USER.ToString(), LogItemSeverity.Information);
                }

            }
            catch (Exception ex)
            {
                // Exceptions from this method are logged with the ADD_IBNx_SHARING_PLAN() prefix,
                // so search the log for that text.
                oLogMsg.logMsg("ADD_IBNx_SHARING_PLAN(): " + ex.Message.ToString(), LogItemSeverity.Error);
            }
            return DelPlanRet;
        }


        /// <summary>
        /// Inserts a commission plan, or updates its share columns when a row with the same
        /// CommissionId and name already exists, then reloads all plans into ht_Commission.
        /// </summary>
        public Ret_BOOL ADD_IBNx_COMMISSION_PLAN(IBNx_COMISSION_ADD_GET oCommissionAdd)
        {
            Ret_BOOL CommissionRet = new Ret_BOOL();

            try
            {
                CommissionRet.Result = false;

                // A null argument returns Result false; a null oCommmission throws when read below
                // and also ends with Result false.
                if (oCommissionAdd == null) return CommissionRet;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int CommIdExists = 0;

                // Both the id and the name must match for the row to count as existing; a matching
                // id with a different name takes the insert path.
                string sqlexits = "Select count(*) from tbl_IBCommission_Plan with (nolock) Where [CommissionId] = @CommissionId and [CommissionName] =@Commission";

                using (SqlCommand cmd2 = new SqlCommand(sqlexits, oConnection))
                {
                    cmd2.Parameters.Add("@CommissionId", oCommissionAdd.CommissionId);
                    cmd2.Parameters.Add("@Commission", oCommissionAdd.oCommmission.Commission);
                    using (SqlDataReader dr2 = cmd2.ExecuteReader())
                    {
                        if (dr2.Read())
                        {
                            if (!dr2.IsDBNull(0))
                            {
                                CommIdExists = Convert.ToInt32(dr2.GetValue(0));
                            }
                        }
                    }
                }
                string sqlInsert = @"Insert into tbl_IBCommission_Plan ([CommissionName], [TradeBreak], [Broker_Share_ID], [Broker_Share], [Profit_Share_ID], [Profit_Share], [Dept_Share_ID], [Dept_Share], [WDraw_Share_ID], [WDraw_Share], [CreatedOn], [Default])";
                sqlInsert = sqlInsert + " values (@Commission,@TradeBreak,@Broker_ShareID,@Broker_Share,@Profit_ShareID,@Profit_Share,@Dept_ShareID,@Dept_Share,@WDraw_ShareID,@WDraw_Share,@dtTime,@isDefalt); SELECT @@IDENTITY as CommID";
                // The update changes only the four share ids and share values; the name,
                // TradeBreak, CreatedOn and Default columns keep their stored values.
                string sqlUpdate = @"Update tbl_IBCommission_Plan set [Broker_Share_ID] =@Broker_ShareID, [Broker_Share] = @Broker_Share, [Profit_Share_ID] =@Profit_ShareID,[Profit_Share] = @Profit_Share,[Dept_Share_ID] =@Dept_ShareID, [Dept_Share] = @Dept_Share, [WDraw_Share_ID] =@WDraw_ShareID, [WDraw_Share] = @WDraw_Share";
                sqlUpdate = sqlUpdate + " where [CommissionId] = @CommissionId and [CommissionName] = @Commission";

                string sqlcmd = sqlInsert;

                if (CommIdExists > 0)
                    sqlcmd = sqlUpdate;

                // CreatedOn is stored in UTC and is used only by the insert statement.
                DateTime dtTimeStamp = DateTime.Now.ToUniversalTime();
                int isDefalt = 0;
                int CommIdDef = 0;

                // The default count is taken before the write, so when no plan is marked default
                // yet, the plan written now is given Default = 1.
                string sqldef = "Select count(*) from tbl_IBCommission_Plan with (nolock) where [Default] = 1 ";

                using (SqlCommand cmd2 = new SqlCommand(sqldef, oConnection))
                {
                    using (SqlDataReader dr2 = cmd2.ExecuteReader())
                    {
                        if (dr2.Read())
                        {
                            if (!dr2.IsDBNull(0))
                                CommIdDef = Convert.ToInt32(dr2.GetValue(0));
                        }
                    }
                }

                if (CommIdDef <= 0)
                    isDefalt = 1;

                // Both statements get the same parameter set; the insert does not use
                // @CommissionId and the update does not use @TradeBreak, @dtTime or @isDefalt.
                using (SqlCommand cmd = new SqlCommand(sqlcmd, oConnection))
                {
                    cmd.Parameters.Add("@CommissionId", oCommissionAdd.CommissionId);
                    cmd.Parameters.Add("@Commission", oCommissionAdd.oCommmission.Commission);
                    cmd.Parameters.Add("@TradeBreak", oCommissionAdd.oCommmission.TradeBreak);
                    cmd.Parameters.Add("@Broker_ShareID", oCommissionAdd.oCommmission.Broker_ShareID);
                    cmd.Parameters.Add("@Broker_Share", oCommissionAdd.oCommmission.Broker_Share);
                    cmd.Parameters.Add("@Profit_ShareID", oCommissionAdd.oCommmission.Profit_ShareID);
                    cmd.Parameters.Add("@Profit_Share", oCommissionAdd.oCommmission.Profit_Share);
                    cmd.Parameters.Add("@Dept_ShareID", oCommissionAdd.oCommmission.Dept_ShareID);
                    cmd.Parameters.Add("@Dept_Share", oCommissionAdd.oCommmission.Dept_Share);
                    cmd.Parameters.Add("@WDraw_ShareID", oCommissionAdd.oCommmission.WDraw_ShareID);
                    cmd.Parameters.Add("@WDraw_Share", oCommissionAdd.oCommmission.WDraw_Share);
                    cmd.Parameters.Add("@dtTime", dtTimeStamp);
                    cmd.Parameters.Add("@isDefalt", isDefalt);

                    // On the insert path ExecuteScalar returns the new identity from SELECT
                    // @@IDENTITY; the update returns no result set, so result is null, and
                    // Convert.ToInt32(null) gives 0.
                    object result = cmd.ExecuteScalar();

                    if (isDefalt == 1)
                        DefID = Convert.ToInt32(result);
                    // The trade worker and the package mapping read the plans from ht_Commission.
                    foreach (IBNx_COMISSION_ADD_GET oComm in GET_IBNx_COMMISSION_PLAN(new TRX_IN_PARAM { Reserve1 = "0" })) ht_Commission[oComm.CommissionId] = oComm;

                    // Result is set only after the write and the reload both finish without an
                    // exception.
                    CommissionRet.Result = true;
                    CommissionRet.MSG_USER = "Commission Plan Added Sucecssfully ";

                    oLogMsg.logMsg("ADD_IBNx_COMMISSION_PLAN " + CommissionRet.MSG_USER, LogItemSeverity.Information);
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_IBNx_COMMISSION_PLAN(): " + ex.Message.ToString(), LogItemSeverity.Error);
            }

            return CommissionRet;
        }
        /// <summary>
        /// Reads commission plans from tbl_IBCommission_Plan: every plan when Reserve1 is empty,
        /// "0" or negative, or the single plan whose CommissionId equals Reserve1.
        /// </summary>
        public List<IBNx_COMISSION_ADD_GET> GET_IBNx_COMMISSION_PLAN(TRX_IN_PARAM oParam)
        {
            List<IBNx_COMISSION_ADD_GET> oCommList = new List<IBNx_COMISSION_ADD_GET>();
            try
            {
                // A null argument returns an empty list, so the later null check on oParam is
                // always true.
                if (oParam == null) return oCommList;
                if (oConnection.State != ConnectionState.Open) InitializeDB();
                int CommID = 0;
                if (oParam != null)
                {
                    // A null Reserve1 throws on Length and returns an empty list through the
                    // catch; non-numeric text does the same through Convert.
                    if (oParam.Reserve1.Length > 0)
                        CommID = Convert.ToInt32(oParam.Reserve1);
                }

                string sqlcmd = "Select [CommissionId], [CommissionName], [TradeBreak], [Broker_Share_ID], [Broker_Share], [Profit_Share_ID], [Profit_Share], [Dept_Share_ID], [Dept_Share], [WDraw_Share_ID], [WDraw_Share], [CreatedOn],[Default] from tbl_IBCommission_Plan with (nolock)";

                if (CommID > 0)
                    sqlcmd += " Where [CommissionId] =@CommisisonId";
                
                using (SqlCommand cmd = new SqlCommand(sqlcmd, oConnection))
                {
                    if (CommID > 0)
                        cmd.Parameters.Add("@CommisisonId", CommID);

                    // Reader columns are read by position, so the indexes below must follow the
                    // SELECT list order.
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                IBNx_COMISSION_ADD_GET comPlan = new IBNx_COMISSION_ADD_GET();
                                comPlan.oCommmission = new IBNx_COMISSION();
                                // A NULL in any numeric or date column throws
                                // InvalidCastException, which stops the read and returns the plans
                                // built so far; only the name column turns NULL into the empty
                                // string.
                                comPlan.CommissionId = Convert.ToInt32(dr.GetValue(0));
                                comPlan.oCommmission.Commission = Convert.ToString(dr.GetValue(1));
                                comPlan.oCommmission.TradeBreak = Convert.ToInt32(dr.GetValue(2));
                                comPlan.oCommmission.Broker_ShareID = Convert.ToInt32(dr.GetValue(3));
                                comPlan.oCommmission.Broker_Share = Convert.ToDouble(dr.GetValue(4));
                                comPlan.oCommmission.Profit_ShareID = Convert.ToInt32(dr.GetValue(5));
                                comPlan.oCommmission.Profit_Share = Convert.ToDouble(dr.GetValue(6));
                                comPlan.oCommmission.Dept_ShareID = Convert.ToInt32(dr.GetValue(7));
                                comPlan.oCommmission.Dept_Share = Convert.ToDouble(dr.GetValue(8));
                                comPlan.oCommmission.WDraw_ShareID = Convert.ToInt32(dr.GetValue(9));
                                comPlan.oCommmission.WDraw_Share = Convert.ToDouble(dr.GetValue(10));
                                DateTime createdDate= Convert.ToDateTime(dr.GetValue(11));
                                // The creation time is given back as text with a 24-hour clock,
                                // for example 2:05 pm as "14:05:00" after the date.
                                comPlan.oCommmission.Timestamp = createdDate.ToString("yyyy-MM-dd HH:mm:ss");
                                comPlan.oCommmission.Defailt = Convert.ToInt32(dr.GetValue(12));
                                oCommList.Add(comPlan);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_IBNx_COMMISSION_PLAN(): " + ex.Message.ToString(), LogItemSeverity.Error);
            }
            return oCommList;
        }

        /// <summary>
        /// Deletes the commission plan whose CommissionId equals the number in Reserve1 and drops
        /// its ht_Commission entry, after a count checks that the plan exists.
        /// </summary>
        public Ret_BOOL DEL_IBNx_COMMISSION_PLAN(TRX_IN_PARAM oParam)
        {
            Ret_BOOL DelPlanRet = new Ret_BOOL();
            try
            {
                DelPlanRet.Result = false;
                if (oParam == null) return DelPlanRet;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Reserve1 must be numeric text; a null converts to 0, and no plan with id 0 leads
                // to the not-valid message.
                int CommID = Convert.ToInt32(oParam.Reserve1);
                int CommIdExists = 0;

                string sqlexits = "Select count(*) from tbl_IBCommission_Plan with (nolock) where [CommissionId] =@CommisisonId ";

                using (SqlCommand cmd2 = new SqlCommand(sqlexits, oConnection))
                {
                    cmd2.Parameters.Add("@CommisisonId", CommID);
                    using (SqlDataReader dr2 = cmd2.ExecuteReader())
                    {
                        if (dr2.Read())
                        {
                            if (!dr2.IsDBNull(0))
                            {
                                CommIdExists = Convert.ToInt32(dr2.GetValue(0));
                            }
                        }
                    }
                }

                if (CommIdExists > 0)
                {
                    string sqlcmd = @" DELETE FROM tbl_IBCommission_Plan  WHERE [CommissionId] =@CommisisonId";

                    using (SqlCommand cmd = new SqlCommand(sqlcmd, oConnection))
                    {
                        cmd.Parameters.Add("@CommisisonId", CommID);
                        cmd.ExecuteNonQuery();
                        // The cache entry is dropped only after the delete statement succeeds;
                        // DefID and the Default flags of other rows are left as they are.
                        ht_Commission.Remove(CommID);

                        DelPlanRet.Result = true;
                        DelPlanRet.MSG_USER = "Commisison Deleted successfully ";
                    }
                }
                else
                {
                    DelPlanRet.MSG_USER = "Commisison Id Not Valid ";
                    oLogMsg.logMsg("DEL_IBNx_COMMISSION_PLAN " + DelPlanRet.MSG_USER.ToString(), LogItemSeverity.Information);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("DEL_IBNx_COMMISSION_PLAN(): " + ex.Message.ToString(), LogItemSeverity.Error);
            }
            return DelPlanRet;
        }
        /// <summary>
        /// Makes the plan whose CommissionId is in Reserve1 the only default plan, in both the
        /// table and DefID, and reloads ht_Commission.
        /// </summary>
        public Ret_BOOL UPDATE_IBNx_COMMISSION_PLAN_SET_DEF(TRX_IN_PARAM oParam)
        {
            Ret_BOOL Ret = new Ret_BOOL();
            try
            {
                Ret.Result = false;
                if (oParam == null) return Ret;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                int commId = Convert.ToInt32(oParam.Reserve1);
                int commns = 0;

                // The update below runs only if this count finds the id, so an unknown id never
                // clears the current default.
                string checkCommIdQuery = "Select COUNT(*) from tbl_IBCommission_Plan with (nolock) where [CommissionId] = @oCommId";

                using (SqlCommand checkCmd = new SqlCommand(checkCommIdQuery, oConnection))
                {
                    checkCmd.Parameters.Add("@oCommId", commId);
                    using (SqlDataReader dr = checkCmd.ExecuteReader())
                    {
                        if (dr.Read() && !dr.IsDBNull(0))
                        {
                            commns = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                }

                if (commns > 0)
                {
                    // Without a WHERE clause every row is rewritten; for plans 3, 5 and 7 and id
                    // 5, plan 5 gets Default 1 and plans 3 and 7 get 0.
                    string updateQuery = @"UPDATE tbl_IBCommission_Plan SET [Default] = CASE WHEN CommissionId = @oCommId THEN 1 ELSE 0 END ";

                    using (SqlCommand cmd = new SqlCommand(updateQuery, oConnection))
                    {
                        cmd.Parameters.Add("@oCommId", commId);
                        cmd.ExecuteNonQuery();

                        Ret.Result = true;
                        Ret.MSG_USER = "Set Default updated successfully ";
                        // DefID is set before the reload, and the reload refreshes each cached
                        // plan's Defailt value from the new flags.
                        DefID = commId;
                        foreach (IBNx_COMISSION_ADD_GET oComm in GET_IBNx_COMMISSION_PLAN(new TRX_IN_PARAM { Reserve1 = "0" })) ht_Commission[oComm.CommissionId] = oComm;
                    }
                }
                else
                {
                    Ret.MSG_USER = "Commisison Id Not Valid";
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged at Information severity, together with any user message
                // already set.
                oLogMsg.logMsg("UPDATE_IBNx_COMMISSION_PLAN_SET_DEF: " + Ret.MSG_USER + ": " + ex.Message.ToString(), LogItemSeverity.Information);
            }
            return Ret;
        }
    }
}
