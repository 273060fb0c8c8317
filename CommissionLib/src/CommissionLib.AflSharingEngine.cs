/*
 * Turns queued raw affiliate events into multi-level referral commissions and records them in
 * several SQL Server tables, with paged readers for the stored rows. A background loop dequeues
 * one raw item at a time under oDBLock, walks the chain returned by GET_IBX_Lvl_REFEREAL_REVER,
 * picks a commission row from the sharing plan and hands one commission per level to
 * ADD_AFL_SRC_SRC_COMM. That method inserts a detail row, then runs the per-source, per-level and
 * per-profile steps in sequence, and only when all succeed adds to the admin statistics through
 * ADD_ADM_LVL_COMM_STAT. The accumulators shown here share one pattern: read the stored commission
 * for a key, insert when it is not positive, otherwise update with the sum. Every method uses the
 * shared oConnection, reopening it through InitializeDB when its state is not Open, and logs
 * exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net.Mail;
using System.Net.Mime;
using System.Net.NetworkInformation;
using MT5ManagerAPI;
using System.Data.SqlClient;
using WalletAPI;
using LoggerNxLib;
using StructNxLib;
using GenerateRefLib;
using StructCRMLib;
using MailerNxLib;
using System.Threading;
using Struct_Master;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        #region "Objects"
        /// <summary>
        /// Runs forever, handling at most one queued raw item per pass and then sleeping ten
        /// seconds, so a backlog of N items takes at least N times ten seconds to drain. Any
        /// exception is logged at low severity and the loop goes on; the dequeued item is not put
        /// back, so an item whose processing throws is dropped.
        /// </summary>
        private void PROCESS_SHARING_ENGINE()
        {
            while (true)
            {
                // The lock covers the whole try/catch statement that follows, so the dequeue and
                // all database writes for one item are serialized with other code locking oDBLock,
                // while the sleep below runs after the lock is released.
                lock (oDBLock)
                try
                {
                    if (quAFL_Raw.Count > 0)
                    {
                        AFL_RAW_DATA oRaw = (AFL_RAW_DATA)quAFL_Raw.Dequeue();

                        TRX_IN_PARAM oInp = new TRX_IN_PARAM();
                        // The chain lookup takes the raw item's profile as text in Reserve1.
                        oInp.Reserve1 = oRaw.Profile.ToString();
                        List<long> lstData = GET_IBX_Lvl_REFEREAL_REVER(oInp);

                        // The number of levels to pay is the chain length minus one, since the
                        // level loop starts at index 1: a chain of 4 entries gives iLevel 3 and
                        // pays levels 1 to 3.
                        int iLevel = lstData.Count - 1;

                        // Items with SharingID 0 or below produce no commission; only the chain
                        // lookup has run for them.
                        if (oRaw.SharingID > 0)
                        {
                            TRX_IN_PARAM oInp1 = new TRX_IN_PARAM();
                            // The sharing plan is looked up by id passed as text in Reserve1.
                            oInp1.Reserve1 = oRaw.SharingID.ToString();
                            IBNx_SHARING_PLAN_GET oSharing = GET_IBNx_SHARING_PLAN(oInp1);

                            // Forces the percentage mode on the loaded plan, so the commission
                            // below is computed from Value1 as a percentage.
                            oSharing.oSharing.PERC_FIAT = 1;

                            // The chain depth picks the plan row, capped at the number of rows:
                            // with iLevel 3 and 5 rows, iIndex becomes 2 and lstShare[2] is used;
                            // with iLevel 7 and 5 rows, lstShare[4] is used, while the loop still
                            // runs over all 7 levels.
                            if (iLevel > oSharing.lstShare.Count)
                            {
                                iLevel = oSharing.lstShare.Count;
                            }

                            // Sharing is different then 0 thus this is commissiong bonus 
                            int iIndex = iLevel-1;

                            List<IBNx_LVL_COMM_INFO> lstLvlComm = new List<IBNx_LVL_COMM_INFO>();

                            IBNx_SHARING_PLAN_INFO oShareSrc = null;
                            // With a chain of one entry or none, iIndex is negative and this
                            // indexer throws into the catch below, so no level is paid for the
                            // item.
                            oShareSrc = oSharing.lstShare[iIndex];

                            // Levels run from 1 to the chain depth. Each level gets its own
                            // commission list from the chosen plan row, and a level whose list is
                            // null, or above level 10, is skipped.
                            for (int iL = 1; iL < lstData.Count; iL++)
                            {
                                // Reset on each pass so a level above 10 stays null instead of
                                // reusing the previous level's list.
                                lstLvlComm = null;
                                if(iL == 1) lstLvlComm = oShareSrc.lstCommission1;
                                if (iL == 2) lstLvlComm = oShareSrc.lstCommission2;
                                if (iL == 3) lstLvlComm = oShareSrc.lstCommission3;
                                if (iL == 4) lstLvlComm = oShareSrc.lstCommission4;
                                if (iL == 5) lstLvlComm = oShareSrc.lstCommission5;
                                if (iL == 6) lstLvlComm = oShareSrc.lstCommission6;
                                if (iL == 7) lstLvlComm = oShareSrc.lstCommission7;
                                if (iL == 8) lstLvlComm = oShareSrc.lstCommission8;
                                if (iL == 9) lstLvlComm = oShareSrc.lstCommission9;
                                if (iL == 10) lstLvlComm = oShareSrc.lstCommission10;


                                if(lstLvlComm != null)
                                {


                                    // Looks like we wer able to find right sharing source and right level
                                    long lProfile = lstData[iL];

                                    // Only the first entry of the level's list is used; an empty
                                    // list throws here and ends the item in the catch, with levels
                                    // already written left in place.
                                    IBNx_LVL_COMM_INFO oLvlComm = lstLvlComm[0];
                            
                                    double dCom = 0;
                            

                                    // Percentage of Value1, rounded to two decimals; the second
                                    // formula multiplies the rate by Value2 instead.
                                    if (oSharing.oSharing.PERC_FIAT == 1) dCom = Math.Round((oLvlComm.Comm / 100) * oRaw.Value1,2);
                                    if (oSharing.oSharing.PERC_FIAT == 2) dCom = Math.Round((oLvlComm.Comm * oRaw.Value2),2);



                                    // One record per level: Profile is the chain entry at that
                                    // level and Referal is the profile that produced the raw item.
                                    AFL_RFR_SRC_COMM oComm = new AFL_RFR_SRC_COMM();
                                    oComm.Comm = dCom;
                                    oComm.oSource = oRaw.Source;
                                    oComm.Lvl = iL;
                                    oComm.Referal = oRaw.Profile;
                                    // The chain holds long ids while the record's Profile is an
                                    // int, so the value is narrowed here.
                                    oComm.Profile = (int)lProfile;
                                    oComm.Value1 = oRaw.Value1;
                                    oComm.Value2 = oRaw.Value2;
                                    oComm.Comment = "Commission generetad @"+oRaw.Value1.ToString();
                                    // The raw item's time is carried into every table written for
                                    // this commission.
                                    oComm.oTm = GET_TIMESTAMP(oRaw.dtTm);

                                    // A failed write for one level is logged and the loop moves on
                                    // to the next level.
                                    Ret_BOOL ret = ADD_AFL_SRC_SRC_COMM(oComm);

                                    if (ret.Result) oLogMsg.logMsg("PROCESS_SHARING_ENGINE: Commission been generated ", LogItemSeverity.Low);
                                    else oLogMsg.logMsg("PROCESS_SHARING_ENGINE: Failed to process commission [" + oComm.Profile.ToString() + "," + oComm.Referal.ToString() + "," + oComm.Comm.ToString() + "," + oComm.Value1.ToString(), LogItemSeverity.Medium);




                                }
                                



                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("PROCESS_CALC_IB(): " + ex.Message.ToString(), LogItemSeverity.Low);
                }
                Thread.Sleep(10000);
            }
        }
        #endregion "Objects"



        #region "Admin Functions"
        /// <summary>
        /// Adds one commission to the admin statistics. Type 1 adds Comm and Value into the daily
        /// level row for the timestamp, type 2 adds Comm into the daily earnings row for the
        /// timestamp and source, and every type then adds Comm to one column of the overall row
        /// chosen by Type. A Type outside 1 to 7 changes no column but still writes the overall row
        /// back, or inserts one with zeros.
        /// </summary>
        private Ret_BOOL ADD_ADM_LVL_COMM_STAT(AFL_ADM_COMM_STAT oComm)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;

            try
            {
                if (oComm == null) return ret;
                if (!(oConnection.State == System.Data.ConnectionState.Open)) InitializeDB();

                // Tm_Str is parsed with the current culture; a string that does not parse throws
                // into the catch and nothing is written.
                DateTime dtTm = Convert.ToDateTime(oComm.oTm.Tm_Str);


                if (oComm.Type == 1)
                {
                    double dLvlDC = 0;
                    double dValueDC = 0;

                    // Daily rows are matched by exact timestamp equality, so only commissions
                    // carrying an identical timestamp land in the same row.
                    string sCMD = " Select [Commission], [Value] from tbl_AFL_Adm_Lvl_Daily with (nolock)  where [Timestamp] = @Timestamp ";

                    using (SqlCommand oGet = new SqlCommand(sCMD, oConnection))
                    {
                        oGet.Parameters.Add("@Timestamp", dtTm);
                        using (SqlDataReader dr = oGet.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                if (!dr.IsDBNull(0))
                                {
                                    dLvlDC = Convert.ToDouble(dr.GetValue(0));
                                    dValueDC = Convert.ToDouble(dr.GetValue(1));
                                }
                            }
                        }
                    }

                    string sCMD1 = " Insert into tbl_AFL_Adm_Lvl_Daily([Commission], [Timestamp], [Value]) values (@Commission, @Timestamp, @Value) ";

                    // The update path is chosen by a positive stored commission, not by a row
                    // being found, so a stored 0 leads to a second insert for the same timestamp.
                    // Example: stored 12.5 and 30 with a new Comm of 2.5 and Value 10 update the
                    // row to 15 and 40.
                    if (dLvlDC > 0)
                        sCMD1 = " Update tbl_AFL_Adm_Lvl_Daily set[Commission] = @Commission, [Value] = @Value where [Timestamp] = @Timestamp ";

                    dLvlDC += oComm.Comm;
                    dValueDC += oComm.Value;

                    using (SqlCommand oIns = new SqlCommand(sCMD1, oConnection))
                    {
                        oIns.Parameters.Add("@Commission", dLvlDC);
                        oIns.Parameters.Add("@Value", dValueDC);
                        oIns.Parameters.Add("@Timestamp", dtTm);
                        oIns.ExecuteNonQuery();
                    }
                }

                if (oComm.Type == 2)
                {
                    double dEarn = 0;

                    string sCMD2 = "Select [Commission] from tbl_AFL_Adm_Earn_Daily with (nolock) where [Timestamp] = @Timestamp and [Source] = @Source";

                    using (SqlCommand oGet = new SqlCommand(sCMD2, oConnection))
                    {
                        oGet.Parameters.Add("@Timestamp", dtTm);
                        oGet.Parameters.Add("@Source", oComm.Src);
                        using (SqlDataReader dr = oGet.ExecuteReader())
                        {
                            if (dr.Read())
                            {
                                if (!dr.IsDBNull(0))
                                {
                                    dEarn = Convert.ToDouble(dr.GetValue(0));
                                }
                            }
                        }
                    }

                    string sCMD21 = "Insert into tbl_AFL_Adm_Earn_Daily([Commission], [Timestamp], [Source], [Comment]) values( @Commission, @Timestamp, @Source, @Comment) ";
                    // Rows are kept per day and source; the update path changes only Commission.
                    if (dEarn > 0) sCMD21 = "Update tbl_AFL_Adm_Earn_Daily set [Commission] = @Commission where [Timestamp] = @Timestamp and [Source] = @Source ";

                    // Example: a stored 8 for this source and timestamp plus a Comm of 1.5 updates
                    // the row to 9.5; with nothing stored, a new row holding 1.5 and an empty
                    // Comment is inserted.
                    dEarn += oComm.Comm;

                    using (SqlCommand oIns = new SqlCommand(sCMD21, oConnection))
                    {
                        oIns.Parameters.Add("@Commission", dEarn);
                        oIns.Parameters.Add("@Source", oComm.Src);
                        oIns.Parameters.Add("@Comment", "");
                        oIns.Parameters.Add("@Timestamp", dtTm);
                        oIns.ExecuteNonQuery();
                    }
                }



                // bVal marks that an overall row was read with a non-null DailyCash; it switches
                // the write below from insert to update.
                bool bVal = false;

                double dCash = 0;
                double dEarn1 = 0;
                double dVal1 = 0;
                double dVal2 = 0;
                double dVal3 = 0;
                double dVal4 = 0;
                double dVal5 = 0;

                // The overall table is read without a filter, so the first row returned is taken
                // as the running total; the @Timestamp parameter is added but the query text does
                // not use it.
                string sCMD3 = "Select [DailyCash], [LvlIncome], [Val1], [Val2], [Val3], [Val4], [Val5] from tbl_AFL_Adm_Ovl_Com with (nolock) ";

                using (SqlCommand oGet = new SqlCommand(sCMD3, oConnection))
                {
                    oGet.Parameters.Add("@Timestamp", dtTm);
                    using (SqlDataReader dr = oGet.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                dCash = Convert.ToDouble(dr.GetValue(0));
                                dEarn1 = Convert.ToDouble(dr.GetValue(1));
                                dVal1 = Convert.ToDouble(dr.GetValue(2));
                                dVal2 = Convert.ToDouble(dr.GetValue(3));
                                dVal3 = Convert.ToDouble(dr.GetValue(4));
                                dVal4 = Convert.ToDouble(dr.GetValue(5));
                                dVal5 = Convert.ToDouble(dr.GetValue(6));
                                bVal = true;
                            }
                        }
                    }
                }

                // The insert stores the timestamp in LastTm; the update form leaves LastTm
                // unchanged and has no WHERE clause, so it applies to every row of the table.
                string sCMD4 = "Insert into tbl_AFL_Adm_Ovl_Com([DailyCash], [LvlIncome], [Val1], [Val2], [Val3], [Val4], [Val5], [LastTm]) values (@DailyCash, @LvlIncome, @Val1, @Val2, ";
                sCMD4 += " @Val3, @Val4, @Val5, @Timestamp) ";


                

                if (bVal)
                {
                    sCMD4 = " Update tbl_AFL_Adm_Ovl_Com set [DailyCash] = @DailyCash, [LvlIncome] = @LvlIncome, [Val1] = @Val1, [Val2] = @Val2, [Val3] = @Val3, [Val4] = @Val4, ";
                    sCMD4 += " [Val5] = @Val5 ";
                }

                // Type selects the column that grows: 2 goes to DailyCash, 1 to LvlIncome, and 3
                // to 7 to Val1 to Val5. Example: a type 1 commission of 4 with LvlIncome at 100
                // writes 104 and writes the other six columns back as read.
                if (oComm.Type == 2) dCash += oComm.Comm;
                if (oComm.Type == 1) dEarn1 += oComm.Comm;
                if (oComm.Type == 3) dVal1 += oComm.Comm;
                if (oComm.Type == 4) dVal2 += oComm.Comm;
                if (oComm.Type == 5) dVal3 += oComm.Comm;
                if (oComm.Type == 6) dVal4 += oComm.Comm;
                if (oComm.Type == 7) dVal5 += oComm.Comm;




                using (SqlCommand oIns = new SqlCommand(sCMD4, oConnection))
                {
                    oIns.Parameters.Add("@DailyCash", dCash);
                    oIns.Parameters.Add("@LvlIncome", dEarn1);
                    oIns.Parameters.Add("@Val1", dVal1);
                    oIns.Parameters.Add("@Val2", dVal2);
                    oIns.Parameters.Add("@Val3", dVal3);
                    oIns.Parameters.Add("@Val4", dVal4);
                    oIns.Parameters.Add("@Val5", dVal5);
                    oIns.Parameters.Add("@Timestamp", dtTm);
                    oIns.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_ADM_LVL_COMM_STAT: " + ex.Message.ToString(), LogItemSeverity.Medium);
            }

            return ret;
        }
        #endregion "Admin Functions"

        #region "Level & Source "
        /// <summary>
        /// Books one level commission built by PROCESS_SHARING_ENGINE. It inserts a detail row,
        /// then passes the same amount through ADD_AFL_SRC_COMM, ADD_AFL_LVL_COMM and
        /// ADD_AFL_PRM_COMM, each called only when the one before reported success, and returns
        /// true only when all three succeed. No transaction spans these steps, so rows written by
        /// earlier steps stay when a later step fails or throws.
        /// </summary>
        private Ret_BOOL ADD_AFL_SRC_SRC_COMM(AFL_RFR_SRC_COMM  oComm)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;

            try
            {
                if (oComm == null) return ret;
                if (!(oConnection.State == System.Data.ConnectionState.Open)) InitializeDB();

                DateTime dtTm = Convert.ToDateTime(oComm.oTm.Tm_Str);

                // The detail row is always a fresh insert, unlike ADD_AFL_LVL_SRC_COMM, which
                // accumulates into this same table by profile, source, level and timestamp; From
                // carries the referral profile and Value carries Value1.
                string sCMD1 = "Insert into tbl_AFL_Lvl_Prm_Src_Lvl_Comm ([Profile], [Source], [Commission], [Timestamp], [Level], [Value], [From], [Comment]) values (@Profile, @Source, @Comm, @Tm, @Lvl, @Value, @From, @Comment)";

                using (SqlCommand oIns = new SqlCommand(sCMD1, oConnection))
                {
                    oIns.Parameters.Add("@Profile", oComm.Profile);
                    oIns.Parameters.Add("@Source", (int)oComm.oSource);
                    oIns.Parameters.Add("@Comm", oComm.Comm);
                    oIns.Parameters.Add("@From", oComm.Referal);
                    oIns.Parameters.Add("@Tm", dtTm);
                    oIns.Parameters.Add("@Lvl", oComm.Lvl);
                    oIns.Parameters.Add("@Value", oComm.Value1);
                    oIns.Parameters.Add("@Comment", oComm.Comment);

                    oIns.ExecuteNonQuery();
                }

                // Every follow-up record is stamped from the timestamp parsed above, rebuilt
                // through GET_TIMESTAMP, so each table gets the same time for this commission.
                AFL_REFR_PRM_SRC_COMM  rActSrc = new AFL_REFR_PRM_SRC_COMM();
                rActSrc.Source = (int)oComm.oSource;
                rActSrc.Referral = oComm.Referal;
                rActSrc.Value = oComm.Value1;
                rActSrc.oTm = GET_TIMESTAMP(dtTm);
                rActSrc.Comm = oComm.Comm;
                rActSrc.Profile = oComm.Profile;

         
                Ret_BOOL ret_AFL_PRM_SRC = ADD_AFL_SRC_COMM(rActSrc);

                if(ret_AFL_PRM_SRC.Result)
                {
                    AFL_REFR_PRM_LVL_COMM rAct = new AFL_REFR_PRM_LVL_COMM();
                    rAct.Comm = oComm.Comm;
                    rAct.oTm = GET_TIMESTAMP(dtTm);
                    rAct.Value = oComm.Value1;
                    rAct.Level = oComm.Lvl;
                    rAct.Profile = oComm.Profile;
                    rAct.Referral = oComm.Referal;


                    Ret_BOOL ret_ADD_AFL_LVL_COMM = ADD_AFL_LVL_COMM(rAct);

                    if(ret_ADD_AFL_LVL_COMM.Result)
                    {
                        // The per-profile total carries no source, level or referral, only amount,
                        // value and time.
                        AFL_REFR_PRM_COMM rCom = new AFL_REFR_PRM_COMM();
                        rCom.Comm = oComm.Comm;
                        rCom.oTm = GET_TIMESTAMP(dtTm);
                        rCom.Value = oComm.Value1;
                        rCom.Profile = oComm.Profile;

                        Ret_BOOL ret_ADD_AFL_PRM_COMM = ADD_AFL_PRM_COMM(rCom);

                        if(ret_ADD_AFL_PRM_COMM.Result)
                        {
                            ret.Result = true;
                            // MSG_USER is filled only on full success and is reused by the
                            // statistics log lines below.
                            ret.MSG_USER = "All commisso been credited for #" + oComm.Profile.ToString() + " from " + oComm.Referal.ToString();
                            oLogMsg.logMsg("ADD_AFL_SRC_SRC_COMM " + ret.MSG_USER, LogItemSeverity.Medium);

                        }
                    }
                }


               


                if (ret.Result)
                {
                    // Type 1 routes the amount into the daily level row and the LvlIncome column
                    // of the overall row in ADD_ADM_LVL_COMM_STAT; the source is passed but only
                    // the type 2 path uses it.
                    AFL_ADM_COMM_STAT oRt = new AFL_ADM_COMM_STAT();
                    oRt.oTm = GET_TIMESTAMP(dtTm);
                    oRt.Comm = oComm.Comm;
                    oRt.Value = oComm.Value1;
                    oRt.Src = (int)oComm.oSource;
                    oRt.Type = 1;

                    Ret_BOOL ret_AFL_ADM_COMM_STAT = ADD_ADM_LVL_COMM_STAT(oRt);

                    if (ret_AFL_ADM_COMM_STAT.Result) oLogMsg.logMsg("ADD_AFL_SRC_SRC_COMM " + ret.MSG_USER, LogItemSeverity.Low);
                    else oLogMsg.logMsg("ADD_AFL_SRC_SRC_COMM " + ret.MSG_USER, LogItemSeverity.Medium);
                } 
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_SRC_SRC_COMM " + ex.Message.ToString(), LogItemSeverity.Medium);
            }

            return ret;
        }
        /// <summary>
        /// Returns one page of rows from tbl_AFL_Lvl_Sub_Comm for a profile and referral in a date
        /// range, plus the count of all matching rows. Both dates are widened to whole days, from
        /// 00:00:01 on the start day to 23:59:59 on the end day, and compared strictly, so rows
        /// stamped at or before 00:00:01 on the start day or at 23:59:59 on the end day are left
        /// out. An unparsable date or id throws into the catch, which returns the empty result.
        /// </summary>
        public AFL_RFR_SRC_COMM_ALL GET_AFL_LVL_SRC_SUB_COMM(AFL_CLT_FILTER oFilter)
        {
            AFL_RFR_SRC_COMM_ALL ret = new AFL_RFR_SRC_COMM_ALL();
            ret.lstComm = new List<AFL_RFR_SRC_COMM_GET>();

            try
            {
                if (oFilter == null) return ret;
                if (!(oConnection.State == System.Data.ConnectionState.Open)) InitializeDB();

                DateTime dFrom = Convert.ToDateTime(oFilter.dtFrom);
                dFrom = new DateTime(dFrom.Year, dFrom.Month, dFrom.Day, 0, 0, 1);
                DateTime dTo = Convert.ToDateTime(oFilter.dtTo);
                dTo = new DateTime(dTo.Year, dTo.Month, dTo.Day, 23, 59, 59);

                int iProfile = Convert.ToInt32(oFilter.Profile);
                int iReferal = Convert.ToInt32(oFilter.Referal);

                // The count uses the same filter as the page query, so Count is the total for
                // paging and does not depend on Initial or MaxCount.
                string CMD1 = "Select count(*) from tbl_AFL_Lvl_Sub_Comm with (nolock) where [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile and Referral = @Referal ";

                using (SqlCommand oIns = new SqlCommand(CMD1, oConnection))
                {
                    oIns.Parameters.Add("@dtFrom", dFrom);
                    oIns.Parameters.Add("@dtTo", dTo);
                    oIns.Parameters.Add("@Profile", iProfile);
                    oIns.Parameters.Add("@Referal", iReferal);

                    using (SqlDataReader dr = oIns.ExecuteReader())
                    {
                        if (dr.Read() && !dr.IsDBNull(0))
                        {
                            ret.Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }

                }



                // Paging numbers rows newest first from 1, and BETWEEN is inclusive: Initial 11
                // and MaxCount 20 return the eleventh to twentieth newest rows, so MaxCount is the
                // last row number, not a page size.
                string sCMD2 = "SELECT * FROM(SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Source], [Commission], [Timestamp], [Level], [Value], [Referral] ";
                sCMD2 += " from tbl_AFL_Lvl_Sub_Comm with (nolock) where  [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile and Referral = @Referal ";
                sCMD2 += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                

                using (SqlCommand oIns = new SqlCommand(sCMD2, oConnection))
                {
                    oIns.Parameters.Add("@Profile", iProfile);
                    oIns.Parameters.Add("@dtFrom", dFrom);
                    oIns.Parameters.Add("@dtTo", dTo);
                    oIns.Parameters.Add("@Referal", iReferal);
                    oIns.Parameters.Add("@Initial", oFilter.Initial);
                    oIns.Parameters.Add("@MaxCount", oFilter.MaxCount);
                    

                    using (SqlDataReader dr = oIns.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Column 0 is the row number, so the data columns start at 1; column 6
                            // is the referral id used for the contact lookup.
                            if (!dr.IsDBNull(0))
                            {
                                AFL_RFR_SRC_COMM_GET oComm = new AFL_RFR_SRC_COMM_GET();
                                oComm.oComm = new AFL_RFR_SRC_COMM();
                                oComm.oComm.oSource = (AFL_COMMISSION_SOURCE)Convert.ToInt32(dr.GetValue(1));
                                oComm.oComm.Comm = Convert.ToDouble(dr.GetValue(2));

                                DateTime dtTm = Convert.ToDateTime(dr.GetValue(3));
                                oComm.oComm.oTm = GET_TIMESTAMP(dtTm);

                                oComm.oComm.Lvl = Convert.ToInt32(dr.GetValue(4));
                                oComm.oComm.Value1 = Convert.ToDouble(dr.GetValue(5));

                                int iProfile1 = Convert.ToInt32(dr.GetValue(6));

                                // Contact details come from the in-memory ht_UserProfile table; an
                                // id not in it leaves Name, Email and Phone unset, and the inner
                                // record's Profile and Referal are never filled from the row.
                                if (ht_UserProfile.Contains(iProfile1))
                                {
                                    TRX_PROFILE oPRF = (TRX_PROFILE)ht_UserProfile[iProfile1];
                                    oComm.Name = oPRF.First;
                                    oComm.Email = oPRF.Email;
                                    oComm.Phone = oPRF.Phone;
                                }



                                ret.lstComm.Add(oComm);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_AFL_LVL_SRC_SUB_COMM " + ex.Message.ToString(), LogItemSeverity.Medium);
            }

            return ret;
        }


        #endregion "Level & Source "


        #region "Profile, Source & Level"

        /// <summary>
        /// Adds a commission into tbl_AFL_Lvl_Prm_Src_Lvl_Comm keyed by profile, source, level and
        /// exact timestamp. The stored commission is read first; when it is positive the row is
        /// updated with the sum, otherwise a new row is inserted, and in both cases Value is set to
        /// the incoming value rather than summed. Example: a stored 3 plus Comm 2 with Value 50
        /// updates the row to Commission 5 and Value 50.
        /// </summary>
        public Ret_BOOL ADD_AFL_LVL_SRC_COMM(AFL_REFR_PRM_LVL_SRC_COMM oPr_Lvl_Src)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;

            try
            {
                if (oPr_Lvl_Src == null) return ret;
                if (!(oConnection.State == System.Data.ConnectionState.Open)) InitializeDB();

                DateTime dtTm = Convert.ToDateTime(oPr_Lvl_Src.oTm.Tm_Str);

                double dTmpVal = 0;
                string sCMD = "Select [Commission] from tbl_AFL_Lvl_Prm_Src_Lvl_Comm with (nolock) where [Profile] = @Profile and [Source] = @Source and [Level] = @Level and [Timestamp] = @dtTime";

                using (SqlCommand oGet = new SqlCommand(sCMD, oConnection))
                {
                    oGet.Parameters.Add("@Profile", oPr_Lvl_Src.Profile);
                    oGet.Parameters.Add("@Source", oPr_Lvl_Src.Source);
                    oGet.Parameters.Add("@Level", oPr_Lvl_Src.Level);
                    oGet.Parameters.Add("@dtTime", dtTm);

                    using (SqlDataReader dr = oGet.ExecuteReader())
                    {
                        if(dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                dTmpVal = Convert.ToDouble(dr.GetValue(0));
                            }
                        }
                    }
                }

                string sCMD1 = "Insert into tbl_AFL_Lvl_Prm_Src_Lvl_Comm ([Profile], [Source], [Commission], [Timestamp], [Level], [Value]) values (@Profile, @Source, @Comm, @Tm, @Lvl, @Value)";

                if (dTmpVal > 0) sCMD1 = "Update tbl_AFL_Lvl_Prm_Src_Lvl_Comm set [Commission] = @Comm, [Value] = @Value  where [Profile] = @Profile and [Source] = @Source and [Level] = @Lvl and [Timestamp] = @Tm";

                using (SqlCommand oIns = new SqlCommand(sCMD1, oConnection))
                {
                    // On the insert path dTmpVal still holds the non-positive value read (0 when
                    // no row was found), so the inserted commission is that plus Comm.
                    dTmpVal += oPr_Lvl_Src.Comm;
                    oIns.Parameters.Add("@Profile", oPr_Lvl_Src.Profile);
                    oIns.Parameters.Add("@Source", oPr_Lvl_Src.Source);
                    oIns.Parameters.Add("@Lvl", oPr_Lvl_Src.Level);
                    oIns.Parameters.Add("@Tm", dtTm);
                    oIns.Parameters.Add("@Comm", dTmpVal);
                    oIns.Parameters.Add("@Value", oPr_Lvl_Src.Value);


                    oIns.ExecuteNonQuery();
                    // Success means only that the statement ran without an exception; the count of
                    // affected rows is not checked.
                    ret.Result = true;
                    ret.MSG_USER = "Commission been added for level and source ";
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_SRC_SRC_COMM " + ex.Message.ToString(), LogItemSeverity.Medium);
            }

            return ret;
        }
        /// <summary>
        /// Returns a page of level-and-source rows for one profile in a date range, with the count
        /// of rows in that range and the profile's overall commission from tbl_AFL_Lvl_Prm_Comm.
        /// Dates are widened to whole days and compared strictly, and paging uses inclusive row
        /// numbers, as in GET_AFL_LVL_SRC_SUB_COMM.
        /// </summary>
        public AFL_REFR_PRM_LVL_SRC_COMM_ALL GET_AFL_LVL_SRC_COMM(AFL_CLT_FILTER oFilter)
        {
            AFL_REFR_PRM_LVL_SRC_COMM_ALL ret = new AFL_REFR_PRM_LVL_SRC_COMM_ALL();
            ret.lstStar = new List<AFL_REFR_PRM_LVL_SRC_COMM>();

            try
            {
                if (oFilter == null) return ret;
                if (!(oConnection.State == System.Data.ConnectionState.Open)) InitializeDB();

                DateTime dFrom = Convert.ToDateTime(oFilter.dtFrom);
                dFrom = new DateTime(dFrom.Year, dFrom.Month, dFrom.Day, 0, 0, 1);
                DateTime dTo = Convert.ToDateTime(oFilter.dtTo);
                dTo = new DateTime(dTo.Year, dTo.Month, dTo.Day, 23, 59, 59);

                int iProfile = Convert.ToInt32(oFilter.Profile);
                
                string CMD1 = "Select count(*) from tbl_AFL_Lvl_Prm_Src_Lvl_Comm with (nolock) where [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile ";

                using (SqlCommand oIns = new SqlCommand(CMD1, oConnection))
                {
                    oIns.Parameters.Add("@dtFrom", dFrom);
                    oIns.Parameters.Add("@dtTo", dTo);
                    oIns.Parameters.Add("@Profile", iProfile);

                    using (SqlDataReader dr = oIns.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            ret.Count = Convert.ToInt32(dr.GetValue(0));
                        }
                    }
                    
                }

                ret.OvlComm = 0;
                string CMD2 = "select [Commission] from tbl_AFL_Lvl_Prm_Comm with (nolock) where [Profile] = @Profile ";

                using (SqlCommand oIns = new SqlCommand(CMD2, oConnection))
                {
                    oIns.Parameters.Add("@Profile", iProfile);

                    using (SqlDataReader dr = oIns.ExecuteReader())
                    {
                        if (dr.Read()) ret.OvlComm = Convert.ToDouble(dr.GetValue(0));
                    }

                }



                string sCMD2 = "SELECT* FROM ( SELECT ROW_NUMBER() OVER(ORDER BY [Timestamp] desc) RowNr, [Source], [Commission], [Timestamp], [Level], [Value] ";
                sCMD2 += " from tbl_AFL_Lvl_Prm_Src_Lvl_Comm with (nolock) where  [Timestamp] > @dtFrom and [Timestamp] < @dtTo and Profile = @Profile ";
                sCMD2 += " ) t WHERE RowNr BETWEEN @Initial AND @MaxCount";

                

                using (SqlCommand oIns = new SqlCommand(sCMD2, oConnection))
                {
                    oIns.Parameters.Add("@Profile", iProfile);
                    oIns.Parameters.Add("@dtFrom", dFrom);
                    oIns.Parameters.Add("@dtTo", dTo);
                    oIns.Parameters.Add("@Initial", oFilter.Initial);
                    oIns.Parameters.Add("@MaxCount", oFilter.MaxCount);
                    

                    using (SqlDataReader dr = oIns.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                // Profile and Referral on each item are left unset; callers get
                                // source, commission, time, level and value only.
                                AFL_REFR_PRM_LVL_SRC_COMM oActSrc = new AFL_REFR_PRM_LVL_SRC_COMM();

                                oActSrc.Source = Convert.ToInt32(dr.GetValue(1));
                                oActSrc.Comm = Convert.ToDouble(dr.GetValue(2));

                                DateTime dtTm = Convert.ToDateTime(dr.GetValue(3));
                                oActSrc.oTm = GET_TIMESTAMP(dtTm);

                                oActSrc.Level = Convert.ToInt32(dr.GetValue(4));
                                oActSrc.Value = Convert.ToDouble(dr.GetValue(5));


                                ret.lstStar.Add(oActSrc);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_AFL_LVL_SRC_COMM " + ex.Message.ToString(), LogItemSeverity.Medium);
            }

            return ret;
        }


        /// <summary>
        /// Adds a commission into tbl_AFL_Lvl_Prm_Src_Comm keyed by profile, source and exact
        /// timestamp, with the same read, then insert or update-with-sum pattern as
        /// ADD_AFL_LVL_SRC_COMM but without level; Value is overwritten, not summed.
        /// ADD_AFL_SRC_SRC_COMM calls it first, and its result decides whether the level and
        /// profile totals are written.
        /// </summary>
        public Ret_BOOL ADD_AFL_SRC_COMM(AFL_REFR_PRM_SRC_COMM oPr_Lvl_Src)
        {
            Ret_BOOL ret = new Ret_BOOL();
            ret.Result = false;

            try
            {
                if (oPr_Lvl_Src == null) return ret;
                if (!(oConnection.State == System.Data.ConnectionState.Open)) InitializeDB();

                DateTime dtTm = Convert.ToDateTime(oPr_Lvl_Src.oTm.Tm_Str);

                double dTmpVal = 0;
                string sCMD = "Select [Commission] from tbl_AFL_Lvl_Prm_Src_Comm with (nolock) where [Profile] = @Profile and [Source] = @Source and [Timestamp] = @dtTime";

                using (SqlCommand oGet = new SqlCommand(sCMD, oConnection))
                {
                    oGet.Parameters.Add("@Profile", oPr_Lvl_Src.Profile);
                    oGet.Parameters.Add("@Source", oPr_Lvl_Src.Source);
                    oGet.Parameters.Add("@dtTime", dtTm);

                    using (SqlDataReader dr = oGet.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            if (!dr.IsDBNull(0))
                            {
                                dTmpVal = Convert.ToDouble(dr.GetValue(0));
                            }
                        }
                    }
                }

                string sCMD1 = "Insert into tbl_AFL_Lvl_Prm_Src_Comm ([Profile], [Source], [Commission], [Timestamp], [Value]) values (@Profile, @Source, @Comm, @Tm, @Value)";

                // Example: a stored 7.25 for this profile, source and timestamp plus a Comm of
                // 0.75 updates the row to 8; without a positive stored value a new row with the
                // incoming amount is inserted.
                if (dTmpVal > 0) sCMD1 = "Update tbl_AFL_Lvl_Prm_Src_Comm set [Commission] = @Comm, [Value] = @Value  where [Profile] = @Profile and [Source] = @Source  and [Timestamp] = @Tm";

                using (SqlCommand oIns = new SqlCommand(sCMD1, oConnection))
                {
                    dTmpVal += oPr_Lvl_Src.Comm;
                    oIns.Parameters.Add("@Profile", oPr_Lvl_Src.Profile);
                    oIns.Parameters.Add("@Source", oPr_Lvl_Src.Source);
                    oIns.Parameters.Add("@Tm", dtTm);
                    oIns.Parameters.Add("@Comm", dTmpVal);
                    oIns.Parameters.Add("@Value", oPr_Lvl_Src.Value);


                    oIns.ExecuteNonQuery();

                    ret.Result = true;
                    ret.MSG_USER = "Commission been added for level source ";
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_AFL_SRC_SRC_COMM " + ex.Message.ToString(), LogItemSeverity.Medium);
            }

            return ret;
        }
        #endregion "Profile, Source & Level"
    }
}
