using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using MailerNxLib;
using LoggerNxLib;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        // Wallet Department and Source.....
        // Get wallet source.....
        public STRUCT_MASTER.WLT_DEPT_SOURCE_GET_ALL GET_WLT_ADM_DEPT_SOURCE(STRUCT_MASTER.CMT_WALLET_PARAM_IN oParam)
        {    // start of function...
            // The result always comes back with an empty list rather than null, so callers can
            // read lstGet even when oParam is null or the query fails.
            STRUCT_MASTER.WLT_DEPT_SOURCE_GET_ALL oRet = new STRUCT_MASTER.WLT_DEPT_SOURCE_GET_ALL();
            oRet.lstGet = new List<STRUCT_MASTER.WLT_DEPT_SOURCE_GET>();
            try
            {   // start of try...
                if (oParam == null)
                    return oRet;
                // The shared connection is reopened here if it is not open, because every command
                // below runs on it.
                if (oConnection.State != System.Data.ConnectionState.Open)
                    InitializeDB();           
                // Reserve1 carries the department id. A value of 0 or below makes both queries
                // below run without a filter and cover every department.
                int SourceId = Convert.ToInt32(oParam.Reserve1);
                string sqlQuery = "Select count(*) from tbl_WLT_Dept_Source with (nolock) ";
                // This count covers the same rows the list query returns. It is filled into Count
                // even when the row loop later skips some of them.
                if (SourceId > 0)
                    sqlQuery += " where [DeptID] = @SourceId";
                using (SqlCommand cmdCQuery = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    // The parameter is added even when the text has no placeholder. An unused
                    // parameter is ignored by SQL Server.
                    cmdCQuery.Parameters.Add("@SourceId", SqlDbType.Int);
                    cmdCQuery.Parameters["@SourceId"].Value = SourceId;
                    using (SqlDataReader readCount = cmdCQuery.ExecuteReader())
                    {   // start of using..
                        if (readCount.Read())
                        {   // start of if...
                            if (!readCount.IsDBNull(0))
                            {  // start of if..
                                oRet.Count = Convert.ToInt32(readCount.GetValue(0));
                            }   // end of if..
                        }  // end of if...
                    }   // end of using..
                }   // end of using..
                sqlQuery = "Select [DeptID], [SrcID], [Fee], [Processing], [Currency], [Reserve1], [Reserve2], [Reserve3], [Reserve4], [Reserve5], [Reserve6], [Reserve7], [CreatedOn], DeptName, [BaseCurr], [ExchRate], AUTO_MANUAL from tbl_WLT_Dept_Source with (nolock) ";
                if (SourceId > 0)
                    sqlQuery += " where [DeptID] = @SourceId";
                using (SqlCommand cmdGetSql = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    // The parameter is only bound when the WHERE clause was added, matching the
                    // query text built above.
                    if (SourceId > 0)
                    {   // start of if..
                        cmdGetSql.Parameters.Add("@SourceId", SqlDbType.Int);
                        cmdGetSql.Parameters["@SourceId"].Value = SourceId;
                    }   // end of if..
                    using (SqlDataReader readGet = cmdGetSql.ExecuteReader())
                    {   // start of using...
                        while (readGet.Read())
                        {   // start of while loop..
                            // Rows with a null DeptID are left out of lstGet, but they are still
                            // counted in Count.
                            if (!readGet.IsDBNull(0))
                            {  // start of if...
                                STRUCT_MASTER.WLT_DEPT_SOURCE_GET oGet1 = new STRUCT_MASTER.WLT_DEPT_SOURCE_GET();
                                oGet1.oSource = new STRUCT_MASTER.WLT_DEPT_SOURCE();
                                oGet1.Tm = new StructNxLib.TIMESTAMP_INFO();
                                oGet1.DeptSrcID = Convert.ToInt32(readGet.GetValue(0));
                                // The stored SrcID integer is cast directly to the enum. A value
                                // with no named member still casts without error.
                                oGet1.oSource.Source = (STRUCT_MASTER.WLT_TRANS_SOURCE)Convert.ToInt32(readGet.GetValue(1));
                                oGet1.oSource.Fee = Convert.ToDouble(readGet.GetValue(2));
                                oGet1.oSource.Processing = Convert.ToString(readGet.GetValue(3));
                                oGet1.oSource.Currency = Convert.ToString(readGet.GetValue(4));
                                oGet1.oSource.Reserve1 = Convert.ToString(readGet.GetValue(5));
                                oGet1.oSource.Reserve2 = Convert.ToString(readGet.GetValue(6));
                                oGet1.oSource.Reserve3 = Convert.ToString(readGet.GetValue(7));
                                oGet1.oSource.Reserve4 = Convert.ToString(readGet.GetValue(8));
                                oGet1.oSource.Reserve5 = Convert.ToString(readGet.GetValue(9));
                                oGet1.oSource.Reserve6 = Convert.ToString(readGet.GetValue(10));
                                oGet1.oSource.Reserve7 = Convert.ToString(readGet.GetValue(11));
                                // CreatedOn is sent as text in a fixed 24-hour format, for example
                                // 2020-03-05 14:07:09, rather than as a DateTime.
                                oGet1.Tm.Tm_Str = Convert.ToDateTime(readGet.GetValue(12)).ToString("yyyy-MM-dd HH:mm:ss");
                                oGet1.oSource.DeptName = Convert.ToString(readGet.GetValue(13));
                                oGet1.oSource.BaseCurr = Convert.ToString(readGet.GetValue(14));
                                oGet1.oSource.ExchRate = Convert.ToDouble(readGet.GetValue(15));
                                oGet1.oSource.AUTO_MANUAL = Convert.ToInt32(readGet.GetValue(16));
                                oRet.lstGet.Add(oGet1);
                            }   // end of if...
                        }   // end of while loop...
                    }   // end of using..
                }   // end of using...
            }   // end of try...
            catch (Exception e)
            {  // start of catch...
                // Any failure is only logged. The caller gets whatever rows were read before it,
                // along with a Count that may not match them.
                oLogMsg.logMsg("GET_WLT_ADM_DEPT_SOURCE: " + e.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }  // end of catch...
            return oRet;
        }    // end of function...
        // Delete wallet source..........
        public  StructNxLib.Ret_BOOL DEL_WLT_ADM_DEPT_SOURCE(STRUCT_MASTER.CMT_WALLET_PARAM_IN oParam)
        {   // start of function...
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            try
            {   // start of try...
                // Result stays false unless the delete below runs, so a null oParam or an
                // exception both report failure.
                oRet.Result = false;
                if (oParam == null)
                    return oRet;
                if (oConnection.State != System.Data.ConnectionState.Open)  // check connection...
                    InitializeDB();
                // Reserve1 carries the department id. A null value converts to 0, which normally
                // matches no row and ends in the "not valid" branch.
                int SourceId = Convert.ToInt32(oParam.Reserve1);
                // first check whether source exists or not.....
                int Count = 0;
                string sqlQuery = "Select count(*) " +
                        " from tbl_WLT_Dept_Source with (nolock) where [DeptID] = @SourceId ";
                using (SqlCommand cmdCQuery = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    cmdCQuery.Parameters.Add("@SourceId", SqlDbType.Int);
                    cmdCQuery.Parameters["@SourceId"].Value = SourceId;
                    using (SqlDataReader readCount = cmdCQuery.ExecuteReader())
                    {   // start of using..
                        if (readCount.Read())
                        {   // start of if...
                            if (!readCount.IsDBNull(0))
                            {  // start of if..
                                Count = Convert.ToInt32(readCount.GetValue(0));
                            }   // end of if..
                        }  // end of if...
                    }   // end of using..
                }   // end of using..
                // The existence check lets the caller tell a missing department apart from a
                // successful delete. Every row with this DeptID is removed, not just one.
                if (Count > 0)
                {  // start of if...
                    string sqlUpdate = " DELETE FROM tbl_WLT_Dept_Source where [DeptID] = @SourceId";
                    using (SqlCommand cmdUpdate = new SqlCommand(sqlUpdate, oConnection))
                    {  // start of using...
                        cmdUpdate.Parameters.Add("@SourceId", SqlDbType.Int);
                        cmdUpdate.Parameters["@SourceId"].Value = SourceId;
                        cmdUpdate.ExecuteNonQuery();
                        // Success is reported once the statement runs, without checking how many
                        // rows it affected.
                        oRet.Result = true;
                        oRet.MSG_USER = "Source Deleted successfully ";
                    }   // end of using...
                }  // end of if...
                else
                {   // start of else...
                    oRet.MSG_USER = "Source Id Not Valid ";
                    oLogMsg.logMsg("DEL_WLT_ADM_DEPT_SOURCE " + oRet.MSG_USER.ToString(), StructNxLib.LogItemSeverity.Information);
                }   // end of else...
            }  // end of try...
            catch (Exception e)
            {  // start of catch....
                oLogMsg.logMsg("DEL_WLT_ADM_DEPT_SOURCE: " + e.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }  // end of catch...
            return oRet;
        }   // end of function...
        /// <summary>
        /// Sets the exchange rate on every source row of one department. Reserve1 holds the
        /// department id and Reserve2 the new rate.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_WLT_ADM_DEPT_EXCH_RATE(STRUCT_MASTER.CMT_WALLET_PARAM_IN oParam)
        {  // start of function..
            StructNxLib.Ret_BOOL oRet = new StructNxLib.Ret_BOOL();
            oRet.Result = false;
            try
            {   // start of try...
                // There is no null check on oParam here. A null oParam throws, the error is
                // logged, and the method returns Result false.
                int DeptID = Convert.ToInt32(oParam.Reserve1);
                // The rate text is parsed with the server's current culture, so a decimal comma or
                // point is read according to that culture.
                double ExchRate = Convert.ToDouble(oParam.Reserve2);
                int Count = 0;
                string sqlQuery = "Select count(*) from tbl_WLT_Dept_Source with (nolock) where [DeptID] = @DeptID ";
                using (SqlCommand cmdQuery = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    cmdQuery.Parameters.Add("@DeptID", SqlDbType.Int);
                    cmdQuery.Parameters["@DeptID"].Value = DeptID;
                    using (SqlDataReader readCount = cmdQuery.ExecuteReader())
                    {   // start of using...
                        if (readCount.Read())
                        {   // start of if...
                            if (!readCount.IsDBNull(0))
                                Count = Convert.ToInt32(readCount.GetValue(0));
                        }   // end of if..
                    }   // end of using....
                }   // end of using...
                // Rows are only updated when the department already has at least one source. An
                // unknown id gets the "not configured" message instead of a silent no-op.
                if (Count > 0)
                {   // start of if...
                    string sqlQuery1 = "Update tbl_WLT_Dept_Source set [ExchRate] = @ExchRate where [DeptID] = @DeptID ";
                    using (SqlCommand cmdQuery = new SqlCommand(sqlQuery1, oConnection))
                    {   // start of using...
                        cmdQuery.Parameters.Add("@DeptID", SqlDbType.Int);
                        cmdQuery.Parameters["@DeptID"].Value = DeptID;
                        cmdQuery.Parameters.Add("@ExchRate", SqlDbType.Float);
                        cmdQuery.Parameters["@ExchRate"].Value = ExchRate;
                        cmdQuery.ExecuteNonQuery();
                        oRet.Result = true;
                        oRet.MSG_USER = "Exchange rate for deposit been updated ";
                        oLogMsg.logMsg("UPDATE_WLT_ADM_DEPT_EXCH_RATE " + oRet.MSG_USER, StructNxLib.LogItemSeverity.Information);
                    }   // end of using...
                }   // end of if...
                else
                {   // start of else...
                    oRet.MSG_USER = "Deposit source not configured ";
                    oLogMsg.logMsg("UPDATE_WLT_ADM_DEPT_EXCH_RATE " + oRet.MSG_USER, StructNxLib.LogItemSeverity.Information);
                }   // end of else...
            }   // end of try...
            catch (Exception e)
            {   // start of catch...
                oLogMsg.logMsg("UPDATE_WLT_ADM_DEPT_EXCH_RATE " + e.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }   // end of catch...
            return oRet;
        }  // end of function....    
        
        // local functions....
        private void ADD_DB_WLT_TM_SNAP(STRUCT_MASTER.WLT_SNAP_TM oWLTSnap)
        { // start of function...
            try
            {
                System.Console.WriteLine(oWLTSnap.Login.ToString() + " " + oWLTSnap.Account.ToString());
                string sqlQuery = " Insert into tbl_WLT_User_Bal_Snap([Profile], [Account], [Timestamp], [Balance], [Pending], [Min_Bal], [Max_Bal], [Dept], [WDraw]) values (@Profile, @Account, ";
                sqlQuery += " @Timestamp, @Balance,  @Pending, @Min_Bal, @Max_Bal, @Dept, @WDraw) ";
                using (SqlCommand cmdQuery = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    cmdQuery.Parameters.Add("@Account", SqlDbType.NVarChar, 30);
                    cmdQuery.Parameters.Add("@Profile", SqlDbType.Int);
                    cmdQuery.Parameters.Add("@Timestamp", SqlDbType.DateTime);
                    cmdQuery.Parameters.Add("@Balance", SqlDbType.Float);
                    cmdQuery.Parameters.Add("@Min_Bal", SqlDbType.Float);
                    cmdQuery.Parameters.Add("@Pending", SqlDbType.Float);
                    cmdQuery.Parameters.Add("@Max_Bal", SqlDbType.Float);
                    // Dept and WDraw are stored as Float because they hold summed amounts, not
                    // department ids.
                    cmdQuery.Parameters.Add("@Dept", SqlDbType.Float);
                    cmdQuery.Parameters.Add("@WDraw", SqlDbType.Float);

                    cmdQuery.Parameters["@Account"].Value = oWLTSnap.Account;
                    cmdQuery.Parameters["@Profile"].Value = oWLTSnap.Login;
                    cmdQuery.Parameters["@Timestamp"].Value = oWLTSnap.dtTm;
                    cmdQuery.Parameters["@Balance"].Value = oWLTSnap.Balance;
                    cmdQuery.Parameters["@Min_Bal"].Value = oWLTSnap.Min_Bal;
                    cmdQuery.Parameters["@Pending"].Value = oWLTSnap.Pending;
                    cmdQuery.Parameters["@Max_Bal"].Value = oWLTSnap.Max_Bal;
                    cmdQuery.Parameters["@Dept"].Value = oWLTSnap.Dept;
                    cmdQuery.Parameters["@WDraw"].Value = oWLTSnap.Wdraw;

                    cmdQuery.ExecuteNonQuery();
                }   // end of using..
            }   // end of try...
            catch (Exception e)
            {   // start of catch..
                oLogMsg.logMsg("ADD_DB_WLT_TM_SNAP " + e.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }   // end of catch...
        }   // end of function...

        /// <summary>
        /// Daily variant. For each account it writes one snapshot per calendar day, from the day of
        /// the first ledger row up to now in UTC. It returns every ledger movement it read.
        /// </summary>
        public List<STRUCT_MASTER.WLT_RET_USER_TRANS> INTIALIZE_WLT_SNAP1()
        {   // start of function...
            List<STRUCT_MASTER.WLT_RET_USER_TRANS> lstRet = new List<STRUCT_MASTER.WLT_RET_USER_TRANS>();
            try
            {   // start of try...
                // The cut-off is taken once, so accounts processed later in a long run still stop
                // at the same moment.
                DateTime dtToday = DateTime.Now.ToUniversalTime();
                
                ArrayList lstAcct = new ArrayList();
                Hashtable hstAcctLogin = new Hashtable();
                // DISTINCT applies to the Account and LoginId pair, so an account with several
                // logins comes back more than once.
                string sqlQuery = "Select DISTINCT(Account), LoginId FROM tbl_UserLedger WITH (NOLOCK)";
                using (SqlCommand cmdQuery = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    using (SqlDataReader readAcct = cmdQuery.ExecuteReader())
                    {   // start of using...
                        while (readAcct.Read())
                        {  // start of while loop...
                            if (!readAcct.IsDBNull(0))
                            {  // start of if...
                                string sAcct = Convert.ToString(readAcct.GetValue(0));
                                int Login = Convert.ToInt32(readAcct.GetValue(1));
                                if (!lstAcct.Contains(sAcct))
                                    lstAcct.Add(sAcct);
                                // Only the first LoginId seen for an account is kept. Later pairs
                                // for the same account are dropped.
                                if(!hstAcctLogin.Contains(sAcct))
                                    hstAcctLogin.Add(sAcct, Login);
                            }   // end of if...
                        }  // end of while loop....
                    }   // end of using...
                }   // end of using...
                foreach (DictionaryEntry keyHash in hstAcctLogin)
                {   // start of foreach loop...
                    string sAcct = (string)keyHash.Key;
                    // The cast relies on the value being stored as a boxed int, which holds
                    // because Convert.ToInt32 produced it above.
                    int Login = (int)keyHash.Value;
                    DateTime dtStart = DateTime.Now.ToUniversalTime();
                    int Count = 0;
                    sqlQuery = "Select top 1 [CreatedOn] from tbl_UserLedger with (nolock) where Account = @Account  order by CreatedOn asc";
                    using (SqlCommand cmdQuery = new SqlCommand(sqlQuery, oConnection))
                    {   // start of using...
                        cmdQuery.Parameters.Add("@Account", SqlDbType.NVarChar, 30);
                        cmdQuery.Parameters["@Account"].Value = sAcct;
                        using (SqlDataReader readAcct = cmdQuery.ExecuteReader())
                        {   // start of using...
                            if (readAcct.Read())
                            {  // start of if...
                                dtStart = Convert.ToDateTime(readAcct.GetValue(0));
                                // Count marks that the account has a ledger row. Without one, no
                                // day loop runs and no snapshot is written.
                                Count = 1;
                            }   // end of if...
                        }   // end of using...
                    }   // end of using...
                    // Each day's window runs from 00:00 of that date up to, but not including,
                    // 00:00 of the next date. For example, first ledger row 2020-03-05 09:10 gives
                    // a window from 2020-03-05 00:00 to 2020-03-06 00:00.
                    DateTime dt = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, 0, 0, 0);
                    if (Count > 0)
                    {   // start of if...
                        bool bFirst = true;
                        
                        
                        // One pass per day. An account whose first row was three and a half days
                        // ago gets four passes.
                        while (dt < dtToday)
                        {   // start of while loop...
                            
                            DateTime dtEnd = new DateTime(dt.Year, dt.Month, dt.Day, 23, 56, 0);
                            STRUCT_MASTER.WLT_SNAP_TM oSnap = new STRUCT_MASTER.WLT_SNAP_TM();
                            oSnap.Account = sAcct;
                            oSnap.dtTm = dtEnd;
                            oSnap.Login = Login;
                            // get balance....
                            sqlQuery = "Select top 1 Balance, Pending, Min_bal, Max_Bal, Profile from tbl_WLT_User_Bal_Snap with (nolock) where Account = @Account  order by [Timestamp] desc ";
                            using (SqlCommand cmdGetSql = new SqlCommand(sqlQuery, oConnection))
                            {   // start of using...
                                cmdGetSql.Parameters.Add("@Account", SqlDbType.NVarChar, 30);
                                cmdGetSql.Parameters["@Account"].Value = sAcct;
                                using (SqlDataReader readBal = cmdGetSql.ExecuteReader())
                                {   // start of using...
                                    if (readBal.Read())
                                    {   // start of if...
                                        if (!readBal.IsDBNull(0))
                                        {  // start of if..
                                            oSnap.Balance = Convert.ToDouble(readBal.GetValue(0));
                                            oSnap.Pending = Convert.ToDouble(readBal.GetValue(1));
                                            oSnap.Min_Bal = Convert.ToDouble(readBal.GetValue(2));
                                            oSnap.Max_Bal = Convert.ToDouble(readBal.GetValue(3));
                                            // Login is taken from the stored snapshot when one
                                            // exists, overriding the login from the ledger pair.
                                            oSnap.Login = Convert.ToInt32(readBal.GetValue(4));
                                        }   // end of if..                                      
                                    }   // end of if..
                                }   // end of using ...
                            }   // end of using...

                            // get all transactions b/w dates
                            sqlQuery = "Select [LoginId], [Status], Debit_Credit, Amount, [CreatedOn] from tbl_UserLedger with (nolock) where Account = @Account and ";
                            sqlQuery += " [CreatedOn] >= @dtStart and [CreatedOn] < @dtEnd ";
                            using (SqlCommand cmdGetSql = new SqlCommand(sqlQuery, oConnection))
                            {   // start of using...
                                cmdGetSql.Parameters.Add("@Account", SqlDbType.NVarChar, 30);
                                cmdGetSql.Parameters["@Account"].Value = sAcct;
                                cmdGetSql.Parameters.Add("@dtStart", SqlDbType.DateTime);
                                cmdGetSql.Parameters["@dtStart"].Value = dt;
                                cmdGetSql.Parameters.Add("@dtEnd", SqlDbType.DateTime);
                                cmdGetSql.Parameters["@dtEnd"].Value = dt.AddDays(1);
                                using (SqlDataReader readGet = cmdGetSql.ExecuteReader())
                                {   // start of using...
                                    while (readGet.Read())
                                    {   // start of while loop...
                                        int Status = Convert.ToInt32(readGet.GetValue(1));
                                        int DC = Convert.ToInt32(readGet.GetValue(2));
                                        double wd = Convert.ToDouble(readGet.GetValue(3));
                                        DateTime tm = Convert.ToDateTime(readGet.GetValue(4));
                                        // Movement times are moved to 23:56 of their date so the
                                        // snapshot time equals the day's 23:56 snapshot time.
                                        tm = new DateTime(tm.Year, tm.Month, tm.Day, 23, 56, 0);

                                        oSnap.DBInst = 0;
                                        // Deposit and withdrawal totals keep adding up within the
                                        // day, based on Debit_Credit: 1 counts as withdrawal, 2 as
                                        // deposit.
                                        if (DC == 1) oSnap.Wdraw += wd;
                                        if (DC == 2) oSnap.Dept += wd;
                                        // bFirst is set once per account, not per day. Only the
                                        // very first movement of the account seeds Balance,
                                        // Min_Bal and Max_Bal with its own amount, whatever its
                                        // direction.
                                        if (bFirst)
                                        {   // start of if...
                                            oSnap.Login = Convert.ToInt32(readGet.GetValue(0));
                                            bFirst = false;
                                            oSnap.Balance = wd;
                                            oSnap.Min_Bal = wd;
                                            oSnap.Max_Bal = wd;
                                            oSnap.dtTm = tm;
                                            oSnap.Account = sAcct;
                                        }   // end of if...
                                        else
                                        {   // start of else...
                                            // After the seed, Debit_Credit 1 subtracts and 2 adds.
                                            // Min_Bal and Max_Bal then track the lowest and
                                            // highest running balance.
                                            if (DC == 1) oSnap.Balance -= wd;
                                            if (DC == 2) oSnap.Balance += wd;
                                            if (oSnap.Balance < oSnap.Min_Bal) oSnap.Min_Bal = oSnap.Balance;
                                            if (oSnap.Balance > oSnap.Max_Bal) oSnap.Max_Bal = oSnap.Balance;                                          
                                        }   // end of else...

                                        STRUCT_MASTER.WLT_RET_USER_TRANS oTran1 = new STRUCT_MASTER.WLT_RET_USER_TRANS();
                                        oTran1.Busi = wd;
                                        oTran1.Dept_WDraw = DC;
                                        oTran1.Lot = 0;
                                        oTran1.Refer = 0;
                                        // The profile copied here is whatever login the snapshot
                                        // holds at this point, after the stored-snapshot or seed
                                        // overrides.
                                        oTran1.Profile = oSnap.Login;  // above specified login....
                                        lstRet.Add(oTran1);
                                    }   // end of while loop...
                                }   // end of using...
                            }   // end of using...
                            // add user balance to transaction db....
                            ADD_DB_WLT_TM_SNAP(oSnap);
                            dt = dt.AddDays(1);
                            // The one-second pause per day adds up. Thirty days for ten accounts
                            // takes at least 300 seconds.
                            System.Threading.Thread.Sleep(1000);
                        }   // end of while loop...
                    }   // end of if...
                    

                }   // end of foreach loop...
            }   // end of try..
            catch (Exception e)
            {  // start of catch..
                oLogMsg.logMsg("INTIALIZE_WLT_SNAP: " + e.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }   // end of catch...
            return lstRet;
        }  // end of function...
        /// <summary>
        /// Change-of-date variant. It walks each account's whole ledger in time order and writes a
        /// snapshot whenever the date changes, plus one after the last row.
        /// </summary>
        public List<STRUCT_MASTER.WLT_RET_USER_TRANS> INTIALIZE_WLT_SNAP()
        {   // start of function...
            List<STRUCT_MASTER.WLT_RET_USER_TRANS> lstRet = new List<STRUCT_MASTER.WLT_RET_USER_TRANS>();
            try
            {   // start of try...
                ArrayList lstAcct = new ArrayList();
                // The account list is built from distinct ledger accounts. The Contains check
                // keeps the order of first appearance and drops repeats.
                string sqlQuery = "Select DISTINCT(Account) FROM tbl_UserLedger WITH (NOLOCK)";
                using (SqlCommand cmdQuery = new SqlCommand(sqlQuery, oConnection))
                {   // start of using...
                    using (SqlDataReader readAcct = cmdQuery.ExecuteReader())
                    {   // start of using...
                        while (readAcct.Read())
                        {  // start of while loop...
                            if (!readAcct.IsDBNull(0))
                            {  // start of if...
                                string sAcct = Convert.ToString(readAcct.GetValue(0));
                                if (!lstAcct.Contains(sAcct))
                                    lstAcct.Add(sAcct);
                            }   // end of if...
                        }  // end of while loop....
                    }   // end of using...
                }   // end of using...
                for (int i = 0; i < lstAcct.Count; i++)
                {   // start of for loop..
                    string sAcct = (string)lstAcct[i];
                    DateTime dtStart = DateTime.Now.ToUniversalTime();
                    int Count = 0;
                    // The count only gates the replay below, so accounts with no ledger rows get
                    // no snapshot.
                    sqlQuery = "Select count(*) from tbl_UserLedger with (nolock) where Account = @Account ";
                    using (SqlCommand cmdQuery = new SqlCommand(sqlQuery, oConnection))
                    {   // start of using...
                        cmdQuery.Parameters.Add("@Account", SqlDbType.NVarChar, 30);
                        cmdQuery.Parameters["@Account"].Value = sAcct;
                        using (SqlDataReader readAcct = cmdQuery.ExecuteReader())
                        {   // start of using...
                            if (readAcct.Read())
                            {  // start of if...
                                Count = Convert.ToInt32(readAcct.GetValue(0));
                            }   // end of if...
                        }   // end of using...
                    }   // end of using...

                    if (Count > 0)
                    {   // start of if...
                        bool bNo = false;
                        STRUCT_MASTER.WLT_SNAP_TM oSnap = new STRUCT_MASTER.WLT_SNAP_TM();
                        bool bFirst = true;
                        // Ascending CreatedOn order is required because the running balance and
                        // the date-change test both depend on reading rows in time order.
                        sqlQuery = "Select [LoginId], [Status], Debit_Credit, Amount, [CreatedOn] from tbl_UserLedger with (nolock) where Account = @Account order by CreatedOn asc";
                        using (SqlCommand cmdGetSql = new SqlCommand(sqlQuery, oConnection))
                        {   // start of using...
                            cmdGetSql.Parameters.Add("@Account", SqlDbType.NVarChar, 30);
                            cmdGetSql.Parameters["@Account"].Value = sAcct;
                            using (SqlDataReader readGet = cmdGetSql.ExecuteReader())
                            {   // start of using...
                                while (readGet.Read())
                                {   // start of while loop...
                                    int Status = Convert.ToInt32(readGet.GetValue(1));
                                    int DC = Convert.ToInt32(readGet.GetValue(2));
                                    double wd = Convert.ToDouble(readGet.GetValue(3));
                                    DateTime tm = Convert.ToDateTime(readGet.GetValue(4));
                                    // Times are normalized to 23:56 so that all rows of one date
                                    // compare equal in the date-change test below.
                                    tm = new DateTime(tm.Year, tm.Month, tm.Day, 23, 56, 0);

                                    // DBInst is cleared on every row and set to 1 only when that
                                    // row caused an insert. The final insert below always writes
                                    // the last date once any row was read.
                                    oSnap.DBInst = 0;
                                    // The first row of the account seeds the balance with its own
                                    // amount, whatever its direction, and sets the first snapshot
                                    // date.
                                    if (bFirst)
                                    {   // start of if...
                                        oSnap.Login = Convert.ToInt32(readGet.GetValue(0));
                                        bFirst = false;
                                        oSnap.Balance = wd;                                        
                                        oSnap.Min_Bal = wd;
                                        oSnap.Max_Bal = wd;
                                        oSnap.dtTm = tm;
                                        oSnap.Account = sAcct;
                                    }   // end of if...
                                    else
                                    {   // start of else...
                                        // The insert runs before this row is applied, so the
                                        // stored balance covers only the previous date's
                                        // movements and carries that date's time.
                                        if (oSnap.dtTm != tm)
                                        {   // start of if...
                                            bNo = true;
                                            ADD_DB_WLT_TM_SNAP(oSnap);
                                            oSnap.DBInst = 1;
                                            // The snapshot object is reused. Its date moves
                                            // forward, while Balance, Min_Bal and Max_Bal keep
                                            // running across dates.
                                            oSnap.dtTm = tm;
                                        }   // end of if...

                                        if (DC == 1) oSnap.Balance -= wd;
                                        if (DC == 2) oSnap.Balance += wd;
                                        if (oSnap.Balance < oSnap.Min_Bal) oSnap.Min_Bal = oSnap.Balance;
                                        if (oSnap.Balance > oSnap.Max_Bal) oSnap.Max_Bal = oSnap.Balance;
                                    }   // end of else...

                                    STRUCT_MASTER.WLT_RET_USER_TRANS oTran1 = new STRUCT_MASTER.WLT_RET_USER_TRANS();
                                    oTran1.Busi = wd;
                                    oTran1.Dept_WDraw = DC;
                                    oTran1.Lot = 0;
                                    oTran1.Refer = 0;
                                    oTran1.Profile = oSnap.Login;  // above specified login....
                                    lstRet.Add(oTran1);
                                }   // end of while loop...
                            }   // end of using...
                        }   // end of using...
                        // add user balance to transaction db....
                        if (!bFirst)
                        {   // start of if..
                            ADD_DB_WLT_TM_SNAP(oSnap);
                        }   // end of if...
                       
                    }   // end of if...
                }   // end of for loop...
            }   // end of try..
            catch (Exception e)
            {  // start of catch..
                // A failure stops the remaining accounts. Snapshots already inserted stay in
                // place, and the movements read so far are still returned.
                oLogMsg.logMsg("INTIALIZE_WLT_SNAP: " + e.Message.ToString(), StructNxLib.LogItemSeverity.Information);
            }   // end of catch...
            return lstRet;
        }  // end of function...
    }   // end of class...
}   // end of namespace.....
