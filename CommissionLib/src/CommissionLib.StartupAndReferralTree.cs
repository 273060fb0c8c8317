/*
 * Runs the commission service's startup work and its background statistics and referral
 * bookkeeping. Two startup routines load commission plans and IB profiles, plus either affiliate
 * users or MT5 manager connections, into shared hashtables, and then start long-running worker
 * threads. One of those workers is PROCESS_STAT, which drains the queued per-user statistics and
 * folds each item into four SQL Server tables: it reads the current totals, adds the item's
 * deltas, and then inserts or updates the row. InitializeDB replaces the shared oConnection
 * whenever a caller finds it closed, and every query here goes through that one connection. The
 * two referral queries walk tbl_IBReferal level by level: one goes downward to build per-level
 * lists of referred members, using the profile hashtable set by INITIAL_USER_PROFILE_HASH, and the
 * other goes upward to list the chain of referrers.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Threading;
using System.Collections.Generic;

using LoggerNxLib;
using WalletAPI;
using STRUCT_MASTER;
using StructNxLib;
using StructCRMLib;
using MT5ManagerAPI;
using MailerNxLib;
using GenerateRefLib;


namespace CommissionLib
{
    public partial class CommissionLib
    {
        /// <summary>
        /// Background worker started once by PROCESS_UPLOAD_INITIAL. It consumes CMT_USER_STAT_TM
        /// items from quUser_Stat and adds their deposit, withdrawal, lot and profit/loss deltas to
        /// a platform daily row, a platform overall row, a per-user overall row and a per-user
        /// daily row, in that order.
        /// </summary>
        private void PROCESS_STAT()
        {
            // The outer loop never exits. Once the queue is empty, the worker sleeps 10 seconds
            // and checks again.
            while (true)
            {
                try
                {
                    // Count is read outside oDBLock. Only the dequeue and the table writes that
                    // follow run under the lock.
                    while (quUser_Stat.Count > 0)
                    {
                        // The lock body is just this try/catch, so the one-second sleep after each
                        // item runs with the lock released. Other code that locks oDBLock can use
                        // oConnection between items.
                        lock (oDBLock)
                        try
                        {
                            // Dequeue hands back an object, so each item must be a
                            // CMT_USER_STAT_TM. Any other type throws here, is logged by the catch
                            // at the end of this block, and the item is gone.
                            StructCRMLib.CMT_USER_STAT_TM oUsrStatTM = (StructCRMLib.CMT_USER_STAT_TM)quUser_Stat.Dequeue();
                            // Reconnects before the first query if an earlier failure left the
                            // shared connection closed. InitializeDB does not throw, so if it
                            // fails the queries below fail and are logged.
                            if (oConnection.State != ConnectionState.Open) InitializeDB();
                            // Cuts the item's timestamp down to midnight, so all items from one
                            // calendar day share a key. An item stamped 14:35:20 lands on the
                            // 00:00:00 row of the same day.
                            DateTime dtSnap = new DateTime(oUsrStatTM.dtTm.Year, oUsrStatTM.dtTm.Month, oUsrStatTM.dtTm.Day, 0, 0, 0);
                            // Stays 0 throughout. Both platform-wide snapshot sections write this
                            // value into their w_Deposit, w_Withdraw and Commission columns.
                            double Commission = 0;

                            // Each of the four sections has its own try. A failure on one table is
                            // logged and the other tables are still updated for the same item, but
                            // the item is not queued again.
                            try
                            {
                               // Platform daily snapshot: one row per calendar day for all users
                               // together, keyed only by the midnight Timestamp.
                               string StrInsert = "Insert into tbl_Stat_Daily_Snap ([w_Deposit], [w_Withdraw], [a_Deposit], [a_Withdraw], [Lots], [Profit], [Loss], [NetPL], [Commission], [Timestamp] ) values ";
                               StrInsert += " (@w_Dept, @w_WithD, @a_Dept, @a_WDraw, @lot, @Profit, @Loss, @NetPL, @Commission, @Time)";

                               string StrUpdate = " Update tbl_Stat_Daily_Snap set [w_Deposit] = @w_Dept, [w_Withdraw] = @w_WithD, [a_Deposit] = @a_Dept, [a_Withdraw] = @a_WDraw, [Lots] = @lot, [Profit] = @Profit, ";
                               StrUpdate += " [Loss] = @Loss, [NetPL] = @NetPL, [Commission] = @Commission where [Timestamp] = @Time ";


                               // Reads the day's current totals with NOLOCK. This read-add-write
                               // sequence is the only accumulation step, so it relies on items
                               // being handled one at a time under oDBLock.
                               string strSelect = "Select [a_Deposit], [a_Withdraw], [Lots], [Profit], [Loss], [NetPL], [Commission] from tbl_Stat_Daily_Snap with (nolock) where [Timestamp] = @dtTm ";
                               double dAmtDept = 0;
                               double dAmtWDraw = 0;
                               double dlot = 0;
                               double dProfit = 0;
                               double dLoss = 0;
                               double NetPL = 0;
                               double dCommission = 0;
                               // Set to 1 when a row for the day was found, which switches the
                               // write below from INSERT to UPDATE.
                               int Exist = 0;

                              
                               using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSelect, oConnection))
                               {
                                   cmd.Parameters.Add("@dtTm", dtSnap);
                                   using (SqlDataReader dr = cmd.ExecuteReader())
                                   {
                                       // Only the first matching row is read. NULL columns keep
                                       // their zero starting value, so a partly empty row is
                                       // treated as zero in those fields.
                                       if (dr.Read())
                                       {
                                           if (!dr.IsDBNull(0)) dAmtDept = Convert.ToDouble(dr.GetValue(0));
                                           if (!dr.IsDBNull(1)) dAmtWDraw = Convert.ToDouble(dr.GetValue(1));
                                           if (!dr.IsDBNull(2)) dlot = Convert.ToDouble(dr.GetValue(2));
                                           if (!dr.IsDBNull(3)) dProfit = Convert.ToDouble(dr.GetValue(3));
                                           if (!dr.IsDBNull(4)) dLoss = Convert.ToDouble(dr.GetValue(4));
                                           if (!dr.IsDBNull(5)) NetPL = Convert.ToDouble(dr.GetValue(5));
                                           if (!dr.IsDBNull(6)) dCommission = Convert.ToDouble(dr.GetValue(6));
                                           Exist = 1;
                                       }
                                       dr.Close();
                                   }
                               }

                                // Picks INSERT for the first item of a day and UPDATE for every
                                // later one, both using the same parameter set.
                                string StrCmdInsert = StrInsert;
                                if (Exist > 0) StrCmdInsert = StrUpdate;

                                // Worked example: if the stored a_Deposit is 500 and the item
                                // carries Dept 200, the row is written back with 700. With no
                                // stored row it would be written as 200.
                                dAmtDept += oUsrStatTM.oStat.Dept;
                                dAmtWDraw += oUsrStatTM.oStat.WDraw;
                                dlot += oUsrStatTM.oStat.Lot;
                                dProfit += oUsrStatTM.oStat.Profit;
                                dLoss += oUsrStatTM.oStat.Loss;
                                NetPL += oUsrStatTM.oStat.NetPL;


                                // Both statements bind the same named parameters, so the INSERT
                                // and UPDATE texts must keep these names in step.
                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(StrCmdInsert, oConnection))
                                {
                                    cmd.Parameters.Add("@w_Dept", Commission);
                                    cmd.Parameters.Add("@w_WithD", Commission);
                                    cmd.Parameters.Add("@a_Dept", dAmtDept);
                                    cmd.Parameters.Add("@a_WDraw", dAmtWDraw);
                                    cmd.Parameters.Add("@lot", dlot);
                                    cmd.Parameters.Add("@Profit", dProfit);
                                    cmd.Parameters.Add("@Loss", dLoss);
                                    cmd.Parameters.Add("@NetPL", NetPL);
                                    cmd.Parameters.Add("@Commission", Commission);
                                    cmd.Parameters.Add("@Time", dtSnap);

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs and moves on to the overall snapshot. The daily row keeps
                                // whatever it held before this item.
                                oLogMsg.logMsg("PROCESS_STAT: Daily Snap " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
                            }

                            // Platform overall snapshot: the table is treated as a single
                            // running-total row with no date key.
                            try
                            {
                                string StrInsert = "Insert into tbl_Stat_Overall_Snap ([w_Deposit], [w_Withdraw], [a_Deposit], [a_Withdraw], [Lots], [Profit], [Loss], [NetPL], [Commission], ActiveTrader,  ";
                                StrInsert += " InActiveTrader, LastUpdated ) values (@w_Dept, @w_WithD, @a_Dept, @a_WDraw, @lot, @Profit, @Loss, @NetPL, @Commission, @ActiveTrader, @InActiveTrader, @LastUpdated )";

                                string StrUpdate = " Update tbl_Stat_Overall_Snap set [w_Deposit] = @w_Dept, [w_Withdraw] = @w_WithD, [a_Deposit] = @a_Dept, [a_Withdraw] = @a_WDraw, [Lots] = @lot, [Profit] = @Profit, ";
                                StrUpdate += " [Loss] = @Loss, [NetPL] = @NetPL, [Commission] = @Commission, [LastUpdated] = @LastUpdated ";


                                // The select has no WHERE clause and takes whichever first row the
                                // server returns. The matching UPDATE also has no WHERE clause.
                                string strSelect = "Select [a_Deposit], [a_Withdraw], [Lots], [Profit], [Loss], [NetPL], [Commission] from tbl_Stat_Overall_Snap with (nolock) ";
                                double dAmtDept = 0;
                                double dAmtWDraw = 0;
                                double dlot = 0;
                                double dProfit = 0;
                                double dLoss = 0;
                                double NetPL = 0;
                                double dCommission = 0;
                                int Exist = 0;

                               
                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSelect, oConnection))
                                {
                                    cmd.Parameters.Add("@dtTm", dtSnap);
                                    using (SqlDataReader dr = cmd.ExecuteReader())
                                    {
                                        if (dr.Read())
                                        {
                                            if (!dr.IsDBNull(0)) dAmtDept = Convert.ToDouble(dr.GetValue(0));
                                            if (!dr.IsDBNull(1)) dAmtWDraw = Convert.ToDouble(dr.GetValue(1));
                                            if (!dr.IsDBNull(2)) dlot = Convert.ToDouble(dr.GetValue(2));
                                            if (!dr.IsDBNull(3)) dProfit = Convert.ToDouble(dr.GetValue(3));
                                            if (!dr.IsDBNull(4)) dLoss = Convert.ToDouble(dr.GetValue(4));
                                            if (!dr.IsDBNull(5)) NetPL = Convert.ToDouble(dr.GetValue(5));
                                            if (!dr.IsDBNull(6)) dCommission = Convert.ToDouble(dr.GetValue(6));
                                            Exist = 1;
                                        }
                                        dr.Close();
                                    }
                                }

                                string StrCmdInsert = StrInsert;
                                // The first item ever processed inserts the row. After that, every
                                // item updates it.
                                if (Exist > 0) StrCmdInsert = StrUpdate;

                                dAmtDept += oUsrStatTM.oStat.Dept;
                                dAmtWDraw += oUsrStatTM.oStat.WDraw;
                                dlot += oUsrStatTM.oStat.Lot;
                                dProfit += oUsrStatTM.oStat.Profit;
                                dLoss += oUsrStatTM.oStat.Loss;
                                NetPL += oUsrStatTM.oStat.NetPL;
                                // Both ActiveTrader and InActiveTrader get this zero. The UPDATE
                                // text does not set either column, so they keep their value from
                                // the first insert.
                                int nActiveTrader = 0;


                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(StrCmdInsert, oConnection))
                                {
                                    cmd.Parameters.Add("@w_Dept", Commission);
                                    cmd.Parameters.Add("@w_WithD", Commission);
                                    cmd.Parameters.Add("@a_Dept", dAmtDept);
                                    cmd.Parameters.Add("@a_WDraw", dAmtWDraw);
                                    cmd.Parameters.Add("@lot", dlot);
                                    cmd.Parameters.Add("@Profit", dProfit);
                                    cmd.Parameters.Add("@Loss", dLoss);
                                    cmd.Parameters.Add("@NetPL", NetPL);
                                    cmd.Parameters.Add("@Commission", Commission);
                                    cmd.Parameters.Add("@InActiveTrader", nActiveTrader);
                                    cmd.Parameters.Add("@ActiveTrader", nActiveTrader);
                                    // LastUpdated receives the day's midnight value rather than
                                    // the item's exact time.
                                    cmd.Parameters.Add("@LastUpdated", dtSnap);

                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure here leaves the overall row without this item's
                                // deltas, while the daily row above may already include them.
                                oLogMsg.logMsg("PROCESS_STAT: Overall Snap "+ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
                            }

                            // Per-user lifetime totals, one row per MasterID and Account pair.
                            // Profile is bound as MasterID both here and in the write.
                            try
                            {
                                int Exists = 0;
                                double dAmtDept = 0;
                                double dAmtWDraw = 0;
                                double dlot = 0;
                                double dProfit = 0;
                                double dLoss = 0;
                                double NetPL = 0;

                                // The column order differs from the daily tables: Dept and WDraw
                                // come first here, so the ordinals below map Dept to 0 and NetPL
                                // to 5.
                                string strSelect = "Select [Dept], [WDraw], [TradedLot], [Profit], [Loss],  [NetPL] from tbl_Stat_Overall_User with (nolock) where ";
                                strSelect += " [MasterID] = @MasterID and [Account] = @Account ";

                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSelect, oConnection))
                                {
                                    cmd.Parameters.Add("@MasterID", oUsrStatTM.oStat.Profile);
                                    cmd.Parameters.Add("@Account", oUsrStatTM.oStat.Account);

                                    using (SqlDataReader dr = cmd.ExecuteReader())
                                    {
                                        if (dr.Read())
                                        {
                                            // A row counts as existing only when its Dept column
                                            // is non-NULL. A row whose Dept is NULL leaves Exists
                                            // at 0, so an INSERT is issued for that pair.
                                            if (!dr.IsDBNull(0))
                                            {
                                                if (!dr.IsDBNull(0)) dAmtDept = Convert.ToDouble(dr.GetValue(0));
                                                if (!dr.IsDBNull(1)) dAmtWDraw = Convert.ToDouble(dr.GetValue(1));
                                                if (!dr.IsDBNull(2)) dlot = Convert.ToDouble(dr.GetValue(2));
                                                if (!dr.IsDBNull(3)) dProfit = Convert.ToDouble(dr.GetValue(3));
                                                if (!dr.IsDBNull(4)) dLoss = Convert.ToDouble(dr.GetValue(4));
                                                if (!dr.IsDBNull(5)) NetPL = Convert.ToDouble(dr.GetValue(5));
                                                Exists = 1;
                                            }
                                        }
                                        dr.Close();
                                    }
                                }

                                string strInsert = "Insert into tbl_Stat_Overall_User([MasterID], [Account], [TradedLot], [Profit], [Loss], [Dept], [WDraw], [NetPL], [LastUpdatedOn] ) values (";
                                strInsert += "@MasterID, @Account, @Lot, @Profit, @Loss, @Dept, @Wdraw  , @NetPL, @LastUpdate ) ";

                                string strUpdate = "Update tbl_Stat_Overall_User set [TradedLot] = @Lot, [Profit] = @Profit, [Loss] = @Loss, [Dept] = @Dept, [WDraw] = @Wdraw, [NetPL] = @NetPL, ";
                                strUpdate += " [LastUpdatedOn] = @LastUpdate where [MasterID] = @MasterID and [Account] = @Account ";

                                string strCmdInsert = strInsert;
                                if (Exists > 0) strCmdInsert = strUpdate;

                                // Adds the item's deltas to the stored lifetime totals, or to zero
                                // when no row was found, in the same way as the platform sections.
                                dAmtDept += oUsrStatTM.oStat.Dept;
                                dAmtWDraw += oUsrStatTM.oStat.WDraw;
                                dlot += oUsrStatTM.oStat.Lot;
                                dProfit += oUsrStatTM.oStat.Profit;
                                dLoss += oUsrStatTM.oStat.Loss;
                                NetPL += oUsrStatTM.oStat.NetPL;
                                

                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strCmdInsert, oConnection))
                                {
                                    cmd.Parameters.Add("@MasterID", oUsrStatTM.oStat.Profile);
                                    cmd.Parameters.Add("@Account", oUsrStatTM.oStat.Account);
                                    cmd.Parameters.Add("@Lot", dlot);
                                    cmd.Parameters.Add("@Profit", dProfit);
                                    cmd.Parameters.Add("@Loss", dLoss);
                                    cmd.Parameters.Add("@Dept", dAmtDept);
                                    cmd.Parameters.Add("@Wdraw", dAmtWDraw);
                                    cmd.Parameters.Add("@NetPL", NetPL);
                                    // LastUpdatedOn takes the item's full timestamp, not the
                                    // midnight snapshot value.
                                    cmd.Parameters.Add("@LastUpdate", oUsrStatTM.dtTm);
                                    cmd.ExecuteNonQuery();
                                }

                            }
                            catch (Exception ex)
                            {
                                oLogMsg.logMsg("PROCESS_STAT: User Overall Snap " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
                            }


                            // Per-user daily row keyed by the midnight Timestamp, Profile and
                            // Account. It also carries balance, equity and drawdown.
                            try
                            {
                                int nExists = 0;
                                double dAmtDept, dAmtWDraw, dlot, dProfit, dLoss, NetPL;
                                dAmtDept = 0;
                                dAmtWDraw = 0;
                                dlot = 0;
                                dProfit = 0;
                                dLoss = 0;
                                NetPL = 0;


                                // Here TradedLot comes first and Dept/WDraw last, so the ordinals
                                // below differ from the user overall section.
                                string strSelect = "Select [TradedLot], [Profit], [Loss], [NetPL], [Dept], [WDraw] from tbl_Stat_Daily_User with (nolock) where ";
                                strSelect += " [Timestamp] = @Timestamp and [Profile] = @Profile and [Account] = @Account ";


                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSelect, oConnection))
                                {
                                    cmd.Parameters.Add("@Profile", oUsrStatTM.oStat.Profile);
                                    cmd.Parameters.Add("@Account", oUsrStatTM.oStat.Account);
                                    cmd.Parameters.Add("@Timestamp", dtSnap);

                                    using (SqlDataReader dr = cmd.ExecuteReader())
                                    {
                                        if (dr.Read())
                                        {
                                            // As in the user overall section, a row whose
                                            // TradedLot is NULL is not counted as existing.
                                            if (!dr.IsDBNull(0))
                                            {
                                                if (!dr.IsDBNull(0)) dlot = Convert.ToDouble(dr.GetValue(0));
                                                if (!dr.IsDBNull(1)) dProfit = Convert.ToDouble(dr.GetValue(1));
                                                if (!dr.IsDBNull(2)) dLoss = Convert.ToDouble(dr.GetValue(2));
                                                if (!dr.IsDBNull(3)) NetPL = Convert.ToDouble(dr.GetValue(3));
                                                if (!dr.IsDBNull(4)) dAmtDept = Convert.ToDouble(dr.GetValue(4));
                                                if (!dr.IsDBNull(5)) dAmtWDraw = Convert.ToDouble(dr.GetValue(5));
                                                nExists = 1;
                                            }
                                        }
                                        dr.Close();
                                    }
                                }

                                string strInsert = "Insert into tbl_Stat_Daily_User ([Timestamp], [Profile], [Account], [TradedLot], [Profit], [Loss], [NetPL], [Balance], [Equity], [Dept], [WDraw],[Drawdown], ";
                                strInsert += " [LastUpdatedOn] ) values (@dtTm, @Profile, @Account, @Lot, @Profit, @Loss, @NetPL, @Balance, @Equity, @Dept, @Wdraw, @Drawdown, @LastUpdate) ";

                                string strUpdate = "Update tbl_Stat_Daily_User set [TradedLot] = @Lot, [Profit] = @Profit, [Loss] = @Loss, [NetPL] = @NetPL, [Balance] = @Balance, [Equity] = @Equity, ";
                                strUpdate += " [Dept] = @Dept, [WDraw] = @WDraw, [Drawdown] = @Drawdown,  [LastUpdatedOn] = @LastUpdate where [Profile] = @Profile and [Account] = @Account and [Timestamp] = @dtTm ";

                                string strCmdInsert = strInsert;
                                if (nExists > 0) strCmdInsert = strUpdate;

                                dAmtDept += oUsrStatTM.oStat.Dept;
                                dAmtWDraw += oUsrStatTM.oStat.WDraw;
                                dlot += oUsrStatTM.oStat.Lot;
                                dProfit += oUsrStatTM.oStat.Profit;
                                dLoss += oUsrStatTM.oStat.Loss;
                                NetPL += oUsrStatTM.oStat.NetPL;
                                // Drawdown is always written as 0 by this method.
                                double dDrawDown = 0;

                                using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strCmdInsert, oConnection))
                                {
                                    cmd.Parameters.Add("@Profile", oUsrStatTM.oStat.Profile);
                                    cmd.Parameters.Add("@Account", oUsrStatTM.oStat.Account);
                                    cmd.Parameters.Add("@Lot", dlot);
                                    cmd.Parameters.Add("@Profit", dProfit);
                                    cmd.Parameters.Add("@Loss", dLoss);
                                    cmd.Parameters.Add("@Dept", dAmtDept);
                                    cmd.Parameters.Add("@Wdraw", dAmtWDraw);
                                    cmd.Parameters.Add("@NetPL", NetPL);
                                    cmd.Parameters.Add("@LastUpdate", oUsrStatTM.dtTm);
                                    cmd.Parameters.Add("@Drawdown", dDrawDown);
                                    // Balance and Equity are not summed. Each item overwrites them
                                    // with its own values, so the row holds the latest item's
                                    // figures while the other columns accumulate.
                                    cmd.Parameters.Add("@Balance", oUsrStatTM.oStat.Bal);
                                    cmd.Parameters.Add("@Equity", oUsrStatTM.oStat.Equ);
                                    // @dtTm carries the day key. It is needed by the INSERT values
                                    // and by the UPDATE's WHERE clause.
                                    cmd.Parameters.Add("@dtTm", dtSnap);

                                    cmd.ExecuteNonQuery();
                                }

                            }
                            catch (Exception ex)
                            {
                                oLogMsg.logMsg("PROCESS_STAT: User Daily Snap" + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
                            }

                        }
                        catch (Exception ex)
                        {
                            // Catches failures outside the four sections, such as the dequeue, the
                            // cast or building the snapshot date. The item has already been
                            // removed from the queue at that point.
                            oLogMsg.logMsg("PROCESS_STAT " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
                        }
                        // Limits processing to at most one item per second, with the lock already
                        // released.
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Only reached if something outside the per-item try throws, such as reading
                    // the queue's Count. The loop then continues after the 10-second sleep.
                    oLogMsg.logMsg("PROCESS_STAT " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
                }
                Thread.Sleep(10000);
            }
        }


        /// <summary>
        /// Startup for the affiliate mode. It fills the shared lookup tables with affiliate users,
        /// commission plans and IB profiles, passes the user list to the wallet API, and only then
        /// starts the referral-statistics and sharing-engine threads.
        /// </summary>
        private void PROCESS_UPLOAD_AFL()
        {
            try
            {
                oLogMsg.logMsg("PROCESS_UPLOAD_INITIAL_AFL: Initialized ", StructNxLib.LogItemSeverity.L1);
                StructCRMLib.TRX_IN_PARAM oTRX = new StructCRMLib.TRX_IN_PARAM();
                oTRX.Reserve1 = "0";

                // A local table keyed by LoginID. It exists only to be handed to the wallet API
                // below.
                Hashtable ht_Initial_Users = new Hashtable();
                StructNxLib.FILTER_INFO oFilterINFO = new StructNxLib.FILTER_INFO();
                // Requests the initial user set, capped at 100000 users by MaxCount.
                oFilterINFO.Initial = 1;
                oFilterINFO.MaxCount = 100000;
                // The loop below indexes lstUsers directly, so a null result or list throws and
                // skips everything after this point, including starting the threads.
                StructCRMLib.AFL_ADM_USER_ALL oUser_All = GET_ADM_AFL_USERS(oFilterINFO);

                for (int x = 0; x < oUser_All.lstUsers.Count; x++)
                {
                    STRUCT_MASTER.CMT_USER_INFO_SNAP oInfoSnap = new CMT_USER_INFO_SNAP();
                    StructCRMLib.AFL_USER_SIGNUP_GET oUser = oUser_All.lstUsers[x];
                    // Builds two shapes of the same user: a full CMT_USER_INFO for the wallet list
                    // and a lighter snapshot for the referral-code table.
                    STRUCT_MASTER.CMT_USER_INFO oInfo = new CMT_USER_INFO();
                    oInfo.oContact = new CMT_USER_CONTACT();
                    oInfo.oContact.Email = oUser.oUsrInfo.oContact.Email;
                    oInfo.ReferBy = oUser.ReferBy;
                    oInfo.First = oUser.oUsrInfo.First;
                    oInfo.LoginID = oUser.Profile;

                    oInfoSnap.Email = oUser.oUsrInfo.oContact.Email;
                    oInfoSnap.ReferBy = oUser.ReferBy;
                    oInfoSnap.Name = oUser.oUsrInfo.First;
                    oInfoSnap.LoginID = oUser.Profile;

                    // When a LoginID appears more than once, the first user is kept and later
                    // duplicates are dropped.
                    if (!ht_Initial_Users.Contains(oInfo.LoginID)) ht_Initial_Users.Add(oInfo.LoginID, oInfo);
                    // ht_Referral lookup from a referral code to the referring user's snapshot.
                    // Only the first user seen for a code is stored, and entries already in the
                    // shared table are never refreshed by a later run.
                    if (!ht_ReferCode_Profile.Contains(oUser.ReferCode)) ht_ReferCode_Profile.Add(oUser.ReferCode, oInfoSnap);
                }


                List<StructCRMLib.AFL_COMISSION_PLAN_GET > lstComm =  GET_ADM_AFL_COMMISSION(oTRX);
                for (int x = 0; x < lstComm.Count; x++)
                {
                    StructCRMLib.AFL_COMISSION_PLAN_GET oComm = lstComm[x];
                    // DefID ends as the ID of the last plan in the list flagged Enable. Each match
                    // overwrites the previous one, and DefID is left unchanged if none match.
                    if (oComm.oCommmission.Default == StructNxLib.ENABLE_DISABLE.Enable) DefID = oComm.CommissionID;

                    oLogMsg.logMsg("PROCESS_UPLOAD_INITIAL_AFL " + oComm.CommissionID.ToString() + "," + oComm.oCommmission.Commission, StructNxLib.LogItemSeverity.L1);
                    // Plans are stored by CommissionID, and an ID already in the shared table
                    // keeps its earlier plan object.
                    if (!ht_Commission.Contains(oComm.CommissionID)) ht_Commission.Add(oComm.CommissionID, oComm);
                }

                StructCRMLib.TRX_IN_PARAM oTRX_IB = new StructCRMLib.TRX_IN_PARAM();
                oTRX_IB.Reserve1 = "0";
                List<StructCRMLib.IB_PROFILE_INFO> lstIB = GET_IB_PROFILE_INFO();
                for (int x = 0; x < lstIB.Count; x++)
                {
                    StructCRMLib.IB_PROFILE_INFO oIBInfo = lstIB[x];
                    // IB profile info is keyed by Profile, keeping the first entry for each
                    // profile.
                    if (!ht_Profile_IB_Info.Contains(oIBInfo.Profile)) ht_Profile_IB_Info.Add(oIBInfo.Profile, oIBInfo);
                }

                // Passes the full initial user table to the wallet API once the loops above have
                // finished building it.
                oWalletAPI.INITIAL_WALLET_PR(ht_Initial_Users);
               

                
                // The worker threads start last, so they see filled caches. Any exception above
                // skips starting them and is only logged.
                ThreadStart thdRefStat = delegate { PROCESS_REFERRAL_STAT(); };
                Thread tdRefStat = new Thread(thdRefStat);
                tdRefStat.Start();

                // Starts the sharing-engine loop on its own thread. It is started only from this
                // routine.
                ThreadStart thdCalc_SharingEng = delegate { PROCESS_SHARING_ENGINE(); };
                Thread tdCalc_SharingEng = new Thread(thdCalc_SharingEng);
                tdCalc_SharingEng.Start();
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("PROCESS_UPLOAD_INITIAL(): " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L1);
            }
        }

        /// <summary>
        /// Startup for the IB mode. It loads commission plans and IB profiles into the shared
        /// tables, connects each CRM-configured MT5 manager, and starts the trade, IB calculation,
        /// statistics and referral-statistics workers after the first manager connects
        /// successfully.
        /// </summary>
        private void PROCESS_UPLOAD_INITIAL()
        {
            try
            {
                oLogMsg.logMsg("PROCESS_UPLOAD_INITIAL: Initialized ", StructNxLib.LogItemSeverity.L1);
                StructCRMLib.TRX_IN_PARAM oTRX = new StructCRMLib.TRX_IN_PARAM();
                oTRX.Reserve1 = "0";

                List<StructCRMLib.IBNx_COMISSION_ADD_GET> lstComm = GET_IBNx_COMMISSION_PLAN(oTRX);
                for (int x = 0; x < lstComm.Count; x++)
                {
                    StructCRMLib.IBNx_COMISSION_ADD_GET oComm = lstComm[x];
                    // DefID ends as the ID of the last plan whose default flag equals 1, as each
                    // match overwrites the previous one.
                    if (oComm.oCommmission.Defailt == 1) DefID = oComm.CommissionId;

                    oLogMsg.logMsg("PROCESS_UPLOAD_INITIAL " + oComm.CommissionId.ToString() + "," + oComm.oCommmission.Commission, StructNxLib.LogItemSeverity.L1);
                    // Plans are keyed by CommissionId, and an existing entry keeps its first plan
                    // object. This uses the same ht_Commission table as the affiliate startup,
                    // with a different plan type stored in it.
                    if (!ht_Commission.Contains(oComm.CommissionId)) ht_Commission.Add(oComm.CommissionId, oComm);
                }

                StructCRMLib.TRX_IN_PARAM oTRX_IB = new StructCRMLib.TRX_IN_PARAM();
                oTRX_IB.Reserve1 = "0";
                List<StructCRMLib.IB_PROFILE_INFO> lstIB = GET_IB_PROFILE_INFO();
                for (int x = 0; x < lstIB.Count; x++)
                {
                    StructCRMLib.IB_PROFILE_INFO oIBInfo = lstIB[x];
                    // Keeps the first IB profile seen for each Profile value.
                    if (!ht_Profile_IB_Info.Contains(oIBInfo.Profile))  ht_Profile_IB_Info.Add(oIBInfo.Profile, oIBInfo);
                }

                // Managers are tried in the order the CRM returns them. A failed manager is logged
                // and the loop moves on to the next one.
                List<StructCRMLib.TRX_MANAGER> lstMan = GET_CRM_MANAGER();
                bool blnWorkers = false;
                oLogMsg.logMsg("GET_CRM_MANAGER: Manager info " + lstMan.Count.ToString(), StructNxLib.LogItemSeverity.L1);
                for (int x = 0; x < lstMan.Count; x++)
                {
                    StructCRMLib.TRX_MANAGER oMan = lstMan[x];

                    StructNxLib.MT_MANAGER_INFO oManInfo = new StructNxLib.MT_MANAGER_INFO();
                    oManInfo.ManagerID = oMan.ManagerID;
                    oManInfo.Manager_Index = oMan.ManagerIndex;
                    oManInfo.Password = oMan.Password;
                    oManInfo.ServerConfig = oMan.Server;
                    oManInfo.ServerCODE = "";

                    // The returned Result is treated as a manager index when it is greater than
                    // zero. Zero or a negative value counts as a failed connection.
                    StructNxLib.Ret_INT oRetMan = oMT5Manager.INITIAL_ADD_MANAGER(oManInfo);
                    if (oRetMan.Result > 0)
                    {
                        // Each successful manager overwrites ManagerIndex, so after the loop it
                        // holds the index of the last manager that connected.
                        ManagerIndex = oRetMan.Result;
                        oLogMsg.logMsg("Manager initialized: " + oRetMan.Result.ToString(), StructNxLib.LogItemSeverity.L1);

                        double sTime = oMT5Manager.GET_SERVER_TIME(ManagerIndex);
                        // The server time arrives as a count of seconds and is shown as an offset
                        // from dtConstant. It is only logged and printed, not stored.
                        DateTime dtServerTime = dtConstant.AddSeconds(sTime);
                        oLogMsg.logMsg("MT5 Server Time: " + dtServerTime.ToString("yyyy-MM-dd HH:mm:ss"), StructNxLib.LogItemSeverity.L1);
                        Console.WriteLine("Server time " + dtServerTime.ToString("yyyy-MM-dd HH:mm:ss"));


                        // The worker threads share one cursor, one set of queues and one connection,
                        // so they are started once, when the first manager connects.
                        if (blnWorkers) continue;
                        blnWorkers = true;
                        ThreadStart thdProcessTrd = delegate { PROCESS_TRADE_TRANS(); };
                        Thread tdProcessTrd = new Thread(thdProcessTrd);
                        // This and the next three threads run the loops whose names they wrap,
                        // each on its own foreground thread.
                        tdProcessTrd.Start();

                        ThreadStart thdCalc_IB = delegate { PROCESS_CALC_IB(); };
                        Thread tdCalc_IB = new Thread(thdCalc_IB);
                        tdCalc_IB.Start();

                        ThreadStart thdCalc_Stat = delegate { PROCESS_STAT(); };
                        Thread tdCalc_Stat = new Thread(thdCalc_Stat);
                        tdCalc_Stat.Start();

                        // PROCESS_UPLOAD_AFL also starts PROCESS_REFERRAL_STAT, so running both
                        // startup routines starts this loop twice.
                        ThreadStart thdCalc_RefStat = delegate { PROCESS_REFERRAL_STAT(); };
                        Thread tdCalc_RefStat = new Thread(thdCalc_RefStat);
                        tdCalc_RefStat.Start();
                        
                    }
                    else oLogMsg.logMsg("Failed to manager initialized: " + oRetMan.Result.ToString(), StructNxLib.LogItemSeverity.L1);
                }
            }
            catch (Exception ex)
            {
                // A failure partway through the manager loop leaves already-connected managers and
                // already-started threads in place. The remaining managers are not tried.
                oLogMsg.logMsg("PROCESS_UPLOAD_INITIAL(): " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L1);
            }
        }

        /// <summary>
        /// Replaces the shared connection with a new one built from connString. Every method here
        /// calls it when it finds oConnection not open.
        /// </summary>
        void InitializeDB()
        {
            try
            {
                // The new connection is assigned before Open. If Open throws, oConnection holds
                // this unopened connection, so the next caller's State check triggers another
                // attempt.
                oConnection = new System.Data.SqlClient.SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ", StructNxLib.LogItemSeverity.L0);
            }
            catch (Exception ex)
            {
                // Failures are only logged. Callers go on and their queries fail against the
                // closed connection, which their own catch blocks then log.
                oLogMsg.logMsg("InitializeDB: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
            }
        }

        /// <summary>
        /// Stores the caller's profile table for the name and email lookups in
        /// GET_IBX_Lvl_REFEREAL. It should be set before that query runs.
        /// </summary>
        public void INITIAL_USER_PROFILE_HASH(Hashtable ht_Users)
        {
            // Keeps a reference to the same Hashtable object, so later changes the caller makes to
            // it are visible here.
            ht_UserProfile = ht_Users;
        }

        /// <summary>
        /// Builds the downline of the member whose ID is in Reserve1, one level at a time. Level 1
        /// is that member's direct referrals, level 2 is their referrals, and so on, with each
        /// level holding its members' business, lot and referral figures.
        /// </summary>
        public StructCRMLib.IBNx_REFERAL_LVL_INFO GET_IBX_Lvl_REFEREAL(StructCRMLib.TRX_IN_PARAM oParam)
        {
            StructCRMLib.IBNx_REFERAL_LVL_INFO oReferLvl = new StructCRMLib.IBNx_REFERAL_LVL_INFO();
            oReferLvl.lstRefer = new List<StructCRMLib.IBNx_REFERAL_LVL>();
            try
            {
                // A null request returns an empty level list rather than null.
                if (oParam == null) return oReferLvl;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // Reserve1 must hold a numeric member ID. A non-numeric value throws, is logged,
                // and the empty list is returned.
                Int64 ReferBy = Convert.ToInt64(oParam.Reserve1);

                int lvl = 1;
                ArrayList al = new ArrayList();
                // Seeds the search with the root member. The root itself never appears in the
                // result.
                al.Add(ReferBy);  //load initial
                // Each pass turns the current level's IDs in al into the next level's IDs in
                // alSub. Example: if 10 referred 20 and 21, and 20 referred 30, the passes give
                // Lvl 1 = [20, 21] and Lvl 2 = [30], and the pass for 30 finds nothing and stops.
                while (true)
                {
                    ArrayList alSub = new ArrayList();
                    List<StructCRMLib.IBNx_REFERAL> lstRefer = new List<StructCRMLib.IBNx_REFERAL>();
                    for (int i = 0; i < al.Count; i++)
                    {
                        // Convert is used rather than a cast because al starts with an Int64 root
                        // but later holds the Int32 MasterIDs added below.
                        Int64 ReferBy_Serch = Convert.ToInt64(al[i]);
                        // Runs one query per member of the current level, so a wide level costs
                        // one round trip per member.
                        string strSelect = "select [MasterId], [TotalBusiness], [TotalLots], [TotalRefer], [SelfBusiness], [SelfLots], [SelfRefer] from tbl_IBReferal with (nolock) where referredby = @ReferBy";
                        using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSelect, oConnection))
                        {
                            cmd.Parameters.Add("@ReferBy", ReferBy_Serch);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    // Rows with a NULL MasterId are skipped. A NULL in any of the
                                    // other six columns makes the conversion throw, which ends the
                                    // walk with only the levels finished so far.
                                    if (!dr.IsDBNull(0))
                                    {
                                        StructCRMLib.IBNx_REFERAL oReferal = new StructCRMLib.IBNx_REFERAL();
                                        oReferal.MasterID = Convert.ToInt32(dr.GetValue(0));
                                        oReferal.TotalBusiness = Convert.ToDouble(dr.GetValue(1));
                                        oReferal.TotalLots = Convert.ToDouble(dr.GetValue(2));
                                        oReferal.TotalRefer = Convert.ToInt32(dr.GetValue(3));
                                        oReferal.SelfBusiness = Convert.ToDouble(dr.GetValue(4));
                                        oReferal.SelfLots = Convert.ToDouble(dr.GetValue(5));
                                        oReferal.SelfRefer = Convert.ToInt32(dr.GetValue(6));

                                        // The Hashtable is probed with a boxed Int32, so the
                                        // profile table must be keyed by int. A table keyed by
                                        // long would never match and the name and email would stay
                                        // empty.
                                        if (ht_UserProfile.Contains(oReferal.MasterID))
                                        {
                                            StructCRMLib.TRX_PROFILE oProfile = (StructCRMLib.TRX_PROFILE)ht_UserProfile[oReferal.MasterID];
                                            oReferal.Master_Email = oProfile.Email;
                                            oReferal.Master_Name = oProfile.First;
                                        }
                                        lstRefer.Add(oReferal);
                                        alSub.Add(oReferal.MasterID);
                                    }
                                }
                                dr.Close();
                            }
                        }
                    }

                    // A level is recorded only when it found at least one member. The first empty
                    // level ends the walk.
                    if (alSub.Count > 0)
                    {
                        StructCRMLib.IBNx_REFERAL_LVL oReferByLvl = new StructCRMLib.IBNx_REFERAL_LVL();
                        oReferByLvl.Lvl = lvl;

                        oReferByLvl.lstReferal = lstRefer;
                        lvl += 1;

                        oReferLvl.lstRefer.Add(oReferByLvl);
                        // The members found in this pass become the parents searched in the next
                        // pass.
                        al = alSub;
                    }
                    else break;
                }
            }
            catch (Exception ex)
            {
                // Any failure returns the levels collected so far instead of throwing to the
                // caller.
                oLogMsg.logMsg("GET_IBX_REFEREAL: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
            }
            return oReferLvl;
        }


        /// <summary>
        /// Lists the upline of the member in Reserve1: the member's own ID first, then each
        /// referrer found by following referredby upward until none is left.
        /// </summary>
        public List<long> GET_IBX_Lvl_REFEREAL_REVER(StructCRMLib.TRX_IN_PARAM oParam)
        {
            List<long> ReferBy_lvl = new List<long>();
            try
            {
                if (oParam == null) return ReferBy_lvl;
                if (oConnection.State != ConnectionState.Open) InitializeDB();

                // As in the downward query, a non-numeric Reserve1 throws, is logged, and the list
                // returned is empty.
                Int64 ReferBy = Convert.ToInt64(oParam.Reserve1);
                ArrayList al = new ArrayList();
                al.Add(ReferBy);  //load initial
                // The starting member is always the first element, so a member with no referrer
                // yields a one-element list.
                ReferBy_lvl.Add(ReferBy);

                while (true)
                {
                    ArrayList alSub = new ArrayList();
                    for (int i = 0; i < al.Count; i++)
                    {
                        // A direct unboxing cast works here because every value put in al is an
                        // Int64.
                        Int64 ReferBy_Serch = (Int64)al[i];
                        // Looks up who referred the current member. More than one row for the same
                        // MasterID adds every such referrer at this step.
                        string strSelect = "select referredby from tbl_IBReferal with (nolock) where MasterID = @MasterID";
                        using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand(strSelect, oConnection))
                        {
                            cmd.Parameters.Add("@MasterID", ReferBy_Serch);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    if (!dr.IsDBNull(0))
                                    {
                                        Int64 refer = Convert.ToInt64(dr.GetValue(0));
                                        // A referredby value of zero or less marks the top of the
                                        // chain and is not added. Example: 30 referred by 20, 20
                                        // by 10, and 10 by 0 gives [30, 20, 10].
                                        if (refer > 0)
                                        {
                                            alSub.Add(refer);
                                            ReferBy_lvl.Add(refer);
                                        }
                                    }
                                }
                                dr.Close();
                            }
                        }
                    }
                    if (alSub.Count > 0)
                    {
                        // The referrers found in this pass become the members searched in the next
                        // pass. The walk ends at the first pass that finds none.
                        al = (ArrayList)alSub.Clone();
                    }
                    else break;
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_IBX_REFEREAL: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.L3);
            }
            // Returns the chain collected so far, including after a logged failure partway up.
            return ReferBy_lvl;
        }
    }
}
