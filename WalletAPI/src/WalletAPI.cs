/*
 * Sets up the wallet service and runs its background statistics work. A constructor builds the SQL
 * connection string and helper libraries and caches country settings. It then runs PROCESS_UPLOAD,
 * which loads account types, tag-to-account groups and deposit sources into hashtables and, when
 * its flag is 1, starts the account-snapshot thread. PROCESS_STAT runs on its own thread for the
 * object's lifetime, draining quStat_Trans and adding each transaction amount into admin and
 * per-user totals, both all-time and per day. All queries go through the one shared oConnection,
 * and the hashtables are instance state seen by every thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using LoggerNxLib;
using CurrencyAPIRate;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.NetworkInformation;
using GenerateRefLib;
using MailerNxLib;
using RemarkLib;
namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Built once by a constructor from the DB config. It stays empty when the config has no
        /// DataSource.
        /// </summary>
        private string connString = "";
        /// <summary>
        /// The single connection every command in this class runs on, across the upload, snapshot
        /// and statistics threads. The connection string enables multiple active result sets so
        /// that more than one reader can be open on it at a time.
        /// </summary>
        private SqlConnection oConnection = null;
        private LoggerNxLib.LoggerNxLib oLogMsg = null;
        private DateTime dtConstant = new DateTime(1970, 1, 1, 0, 0, 0);
        private int Constant_Trade = 1000;
        private MailerNxLib.MailerNxLib oMailerObj = null;
        private GenerateRefLib.GenerateRefLib oGenerateObj = null;
        private RemarkLib.RemarkLib oRemarkObj = null;
        /// <summary>
        /// Keyed by account. PROCESS_STAT reads each queued account's Currency from here, so an
        /// account missing from this table makes that step throw.
        /// </summary>
        private Hashtable ht_User_Account_Info = new Hashtable();
        private Hashtable ht_Adm_Account_Info = new Hashtable();
        private Hashtable ht_User_Account_Rsk = new Hashtable();
        private Hashtable ht_User_Accounts = new Hashtable();
        private Hashtable ht_User_Account_BY_ID = new Hashtable();
        /// <summary>
        /// Maps a tag to a CMT_WLT_CURR_ALL holding that tag's accounts, both as a list and as a
        /// quoted, comma-separated string. PROCESS_UPLOAD fills it from tbl_User_Account_Lmt.
        /// </summary>
        private Hashtable ht_Tag_Accounts = new Hashtable();
        /// <summary>
        /// Country settings from GET_SETTINGS, keyed by the Country field. For a repeated key, only
        /// the first entry is kept.
        /// </summary>
        private Hashtable ht_Country_Config = new Hashtable();
        /// <summary>
        /// Deposit sources keyed by DeptSrcID, filled by PROCESS_UPLOAD.
        /// </summary>
        private Hashtable ht_Dept_Info = new Hashtable();
        private Hashtable ht_Wallet_Users = new Hashtable();
        /// <summary>
        /// Admin account types keyed by AccountTypeId, filled by PROCESS_UPLOAD.
        /// </summary>
        private Hashtable ht_Wallet_Pkg = new Hashtable();
        private ArrayList arrWalletType = new ArrayList();
        /// <summary>
        /// Pending CMT_STAT_TRANS_REQ items. PROCESS_STAT removes each one before processing it, so
        /// an item whose processing throws is not retried.
        /// </summary>
        private Queue quStat_Trans = new Queue();
        private CurrencyAPIRate.CurrencyAPIRate oCurrencyWLT = null;
        private STRUCT_MASTER.CMT_SETTINGS oSettings = null;
        /// <summary>
        /// AccountTypeId of the account type flagged Default. If several are flagged, the last one
        /// read wins. It stays 0 when none is flagged.
        /// </summary>
        private int defAccountTye = 0;
        private int Count = 1000;
        private string URL_Fenrivel = Environment.GetEnvironmentVariable("NX_GATEWAY_URL") ?? "https://client.garlatix.com:4009/";
        private DateTime dt = new DateTime(2026, 8, 29, 0, 10, 0);

        /// <summary>
        /// Builds the service, loads settings and caches, then starts two background threads. One
        /// runs the upload, which in turn starts the snapshot thread, and the other runs the
        /// statistics loop. Any exception after the logger is created is logged and not rethrown,
        /// so the object can end up only partly set up.
        /// </summary>
        public WalletAPI(StructNxLib.LoggerNxINI oLoggerINI, StructNxLib.DBConfigNxINI oDBConfig, string LogName)
        {
            // The logger is created outside the try so that the catch below can always log.
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, "WalletAPI.log");
            try
            {
                oCurrencyWLT = new CurrencyAPIRate.CurrencyAPIRate(oDBConfig, oLoggerINI, "ExchRateAPI_WLT.log");
                // Without a DataSource, no connection string or helper libraries are built, but
                // the wallet types, settings load and threads below still run.
                if (oDBConfig.DataSource != null)
                {
                    // MultipleActiveResultSets is needed because several threads open readers on
                    // the shared oConnection. ConnectTimeout is in seconds.
                    connString = new SqlConnectionStringBuilder
                    {
                        DataSource = oDBConfig.DataSource,
                        UserID = oDBConfig.UserID,
                        Password = oDBConfig.Password,
                        InitialCatalog = oDBConfig.InitialCataLog,
                        IntegratedSecurity = false,
                        ConnectTimeout = 30,
                        MultipleActiveResultSets = true,
                        AsynchronousProcessing = true,
                    }.ConnectionString;

                    oLogMsg.logMsg("Initialize(): " + oDBConfig.DataSource + " " + oDBConfig.InitialCataLog, StructNxLib.LogItemSeverity.PROCESS);
                    InitializeDB();
                    oMailerObj = new MailerNxLib.MailerNxLib(oLoggerINI, oDBConfig, "MailerWalletAPI.log");
                    oGenerateObj = new GenerateRefLib.GenerateRefLib(oLoggerINI, oDBConfig, "GenRefWLT.log");
                    oRemarkObj = new RemarkLib.RemarkLib(oLoggerINI, oDBConfig, "RemarkWLT.log");
                    // Sets up the reference generator for 12-character alpha-numeric references.
                    // GENERATE_REF relies on this having run.
                    StructNxLib.GENERATE_REF_CFG oREF_CFG = new StructNxLib.GENERATE_REF_CFG();
                    oREF_CFG.Len = 12;
                    oREF_CFG.oStatus = StructNxLib.ENABLE_DISABLE.ENABLE;
                    oREF_CFG.oType = StructNxLib.REF_TYPE.ALPHA_NUMERIC_LONG;
                    oGenerateObj.INITIAL_REFER(oREF_CFG);
                }
                // Wallet type names held in arrWalletType. Each constructor adds the same three.
                arrWalletType.Add("AEPS");
                arrWalletType.Add("BALANCE");
                arrWalletType.Add("CREDIT");

                // Each country entry is cached once. The Contains check matters because
                // Hashtable.Add throws on a duplicate key, which would abort the rest of setup,
                // thread starts included.
                oSettings = GET_SETTINGS();
                if (oSettings.lstCountry.Count > 0)
                {
                    for (int i = 0; i < oSettings.lstCountry.Count; i++)
                    {
                        STRUCT_MASTER.CMT_SETTING_COUNTRY Country = oSettings.lstCountry[i];
                        if (!ht_Country_Config.Contains(Country.Country))
                            ht_Country_Config.Add(Country.Country, Country);
                    }
                }
                // Flag 1 makes PROCESS_UPLOAD start the account-snapshot thread after it has
                // loaded the tag cache, so this path results in three background threads.
                ThreadStart myThreadDelegate = new ThreadStart(() => { PROCESS_UPLOAD(1); });
                Thread myThread = new Thread(myThreadDelegate.Invoke);
                myThread.Start();

                // PROCESS_STAT never returns, so this thread lives as long as the process.
                ThreadStart myStatDel = new ThreadStart(() => { PROCESS_STAT(); });
                Thread myStat = new Thread(myStatDel.Invoke);
                myStat.Start();
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("WalletAPI: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
            }
        }
        /// <summary>
        /// Same setup as the first constructor, but the upload runs on the calling thread using the
        /// given Flag before the statistics thread is started. Here exceptions are written to the
        /// console rather than swallowed silently.
        /// </summary>
        public WalletAPI(StructNxLib.LoggerNxINI oLoggerINI, StructNxLib.DBConfigNxINI oDBConfig, string LogName, int Flag)
        {
            // Same logger setup as the first constructor. Here the catch writes to the console
            // instead.
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, "WalletAPI.log");
            try
            {
                oCurrencyWLT = new CurrencyAPIRate.CurrencyAPIRate(oDBConfig, oLoggerINI, "ExchRateAPI_WLT.log");
                if (oDBConfig.DataSource != null)
                {
                    // Same connection settings as the first constructor. Multiple active result
                    // sets let the statistics thread share the connection with this thread.
                    connString = new SqlConnectionStringBuilder
                    {
                        DataSource = oDBConfig.DataSource,
                        UserID = oDBConfig.UserID,
                        Password = oDBConfig.Password,
                        InitialCatalog = oDBConfig.InitialCataLog,
                        IntegratedSecurity = false,
                        ConnectTimeout = 30,
                        MultipleActiveResultSets = true,
                        AsynchronousProcessing = true,
                    }.ConnectionString;

                    oLogMsg.logMsg("Initialize(): " + oDBConfig.DataSource + " " + oDBConfig.InitialCataLog, StructNxLib.LogItemSeverity.PROCESS);
                    InitializeDB();
                    oMailerObj = new MailerNxLib.MailerNxLib(oLoggerINI, oDBConfig, "MailerWalletAPI.log");
                    oGenerateObj = new GenerateRefLib.GenerateRefLib(oLoggerINI, oDBConfig, "GenRefWLT.log");
                    oRemarkObj = new RemarkLib.RemarkLib(oLoggerINI, oDBConfig, "RemarkWLT.log");
                    // Same 12-character alpha-numeric reference setup. GENERATE_REF depends on it.
                    StructNxLib.GENERATE_REF_CFG oREF_CFG = new StructNxLib.GENERATE_REF_CFG();
                    oREF_CFG.Len = 12;
                    oREF_CFG.oStatus = StructNxLib.ENABLE_DISABLE.ENABLE;
                    oREF_CFG.oType = StructNxLib.REF_TYPE.ALPHA_NUMERIC_LONG;
                    oGenerateObj.INITIAL_REFER(oREF_CFG);
                }
                arrWalletType.Add("AEPS");
                arrWalletType.Add("BALANCE");
                arrWalletType.Add("CREDIT");

                // Same duplicate-safe country caching as the first constructor.
                oSettings = GET_SETTINGS();
                if (oSettings.lstCountry.Count > 0)
                {
                    for (int i = 0; i < oSettings.lstCountry.Count; i++)
                    {
                        STRUCT_MASTER.CMT_SETTING_COUNTRY Country = oSettings.lstCountry[i];
                        if (!ht_Country_Config.Contains(Country.Country))
                            ht_Country_Config.Add(Country.Country, Country);
                    }
                }
                // Runs on the caller's thread, so the constructor returns only after the caches
                // are loaded. The snapshot thread starts only if Flag is 1. The statistics thread
                // starts after the upload finishes.
                PROCESS_UPLOAD(Flag);

                // Started last here, so on this path statistics processing begins after the caches
                // have been filled.
                ThreadStart myStatDel = new ThreadStart(() => { PROCESS_STAT(); });
                Thread myStat = new Thread(myStatDel.Invoke);
                myStat.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine("WalletAPI: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
            }
        }
        /// <summary>
        /// Returns a new reference from the generator set up in the constructor. It needs
        /// oGenerateObj, which exists only when the config had a DataSource.
        /// </summary>
        private string GENERATE_REF()
        {
            return oGenerateObj.GET_REF_ALPHA_NUMERIC_LONG();
        }
        /// <summary>
        /// Endless worker that empties quStat_Trans. For each request it does read-then-write
        /// updates on up to four tables: daily admin totals per currency, all-time admin totals per
        /// currency, all-time user totals per account, and daily user totals per account. Each step
        /// selects the current row, adds oStat.Amt to the one column matching the transaction type,
        /// and then updates that column or inserts a new row.
        /// </summary>
        private void PROCESS_STAT()
        {
            while (true)
            {
                try
                {
                    // Requests are processed one at a time until the queue is empty, with a short
                    // pause between items.
                    while (quStat_Trans.Count > 0)
                    {
                        STRUCT_MASTER.CMT_STAT_TRANS_REQ oStat = (STRUCT_MASTER.CMT_STAT_TRANS_REQ)quStat_Trans.Dequeue();
                        // Every time on the same calendar day maps to that day at 23:55:55. For
                        // example, 10:15 and 18:40 on one day both use the same 23:55:55 key, so
                        // they share one daily row.
                        DateTime Daily_WLT_Date = Convert.ToDateTime(oStat.dtTime);
                        Daily_WLT_Date = new DateTime(Daily_WLT_Date.Year, Daily_WLT_Date.Month, Daily_WLT_Date.Day, 23, 55, 55);
                        // A missing account makes this line throw. The outer catch logs the error,
                        // and the request, already removed from the queue, is dropped.
                        string Curr = ((STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oStat.Account]).Currency;

                        // The admin totals have columns only for deposits, withdrawals and internal
                        // transfers, so other types (a transfer's receiving leg) skip both admin blocks.
                        if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT || oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW || oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                        {
                        // This inner try covers only the daily admin table. A failure here is
                        // logged, and the all-time admin and user steps still run for the same
                        // request.
                        try
                        {
                            // Amount and Condition only get a value when a row exists, so an
                            // empty Condition means a new row is inserted.
                            double DBDept = 0, DBWithdraw = 0, DBInternal = 0, Amount = 0;
                            string Condition = "";
                            string qryWLTStat = "Select [Deposit], [Withdraw], [Internal] from Stat_WLT_Adm_Dept_Daily with (nolock) where [Curr] = @Curr and [Timestamp] = @Timestamp ";
                            using (SqlCommand oWLTStat = new SqlCommand(qryWLTStat, oConnection))
                            {
                                oWLTStat.Parameters.Add("@Curr", Curr);
                                oWLTStat.Parameters.Add("@Timestamp", Daily_WLT_Date);
                                using (SqlDataReader oWLTStat_dr = oWLTStat.ExecuteReader())
                                {
                                    while (oWLTStat_dr.Read())
                                    {
                                        // A row whose Deposit is NULL is treated as if no row
                                        // exists, so Condition stays empty and a new row is
                                        // inserted.
                                        if (!oWLTStat_dr.IsDBNull(0))
                                        {
                                            DBDept = Convert.ToDouble(oWLTStat_dr.GetValue(0));
                                            if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                            {
                                                Amount = DBDept + oStat.Amt;
                                                Condition = " [Deposit] = @Deposit ";
                                            }
                                            DBWithdraw = Convert.ToDouble(oWLTStat_dr.GetValue(1));
                                            if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                            {
                                                Amount = DBWithdraw + oStat.Amt;
                                                Condition = " [Withdraw] = @Withdraw ";
                                            }
                                            DBInternal = Convert.ToDouble(oWLTStat_dr.GetValue(2));
                                            if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                            {
                                                Amount = DBInternal + oStat.Amt;
                                                Condition = " [Internal] = @Internal ";
                                            }
                                        }
                                    }
                                }
                            }

                            // On this branch Amount is still 0, because it is only set together
                            // with Condition. The matching column gets oStat.Amt and the other two
                            // columns get 0.
                            if (Condition.Length <= 0)
                            {
                                double Amt = 0;
                                string qryAddUserDept = "Insert into Stat_WLT_Adm_Dept_Daily ( [Deposit], [Withdraw], [Internal], [Curr], [Timestamp]) values (@Deposit, @Withdraw, @Internal, @Curr, @Timestamp)";
                                using (SqlCommand oAddNewUserLimit = new SqlCommand(qryAddUserDept, oConnection))
                                {
                                    oAddNewUserLimit.Parameters.Add("@Curr", Curr);
                                    oAddNewUserLimit.Parameters.Add("@Timestamp", Daily_WLT_Date);
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    {
                                        if(Amount<=0)
                                        Amount = oStat.Amt;
                                        oAddNewUserLimit.Parameters.Add("@Deposit", Amount);
                                    }
                                    else
                                        oAddNewUserLimit.Parameters.Add("@Deposit", Amt);

                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    {
                                        if (Amount <= 0)
                                            Amount = oStat.Amt;
                                        oAddNewUserLimit.Parameters.Add("@Withdraw", Amount);
                                    }
                                    else
                                        oAddNewUserLimit.Parameters.Add("@Withdraw", Amt);

                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    {
                                        if (Amount <= 0)
                                            Amount = oStat.Amt;
                                        oAddNewUserLimit.Parameters.Add("@Internal", Amount);
                                    }
                                    else
                                        oAddNewUserLimit.Parameters.Add("@Internal", Amt);

                                    oAddNewUserLimit.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                // Condition is always one of three fixed column assignments, so
                                // only Deposit, Withdraw or Internal can appear in the SET.
                                // Exactly one matching parameter is added below.
                                string qryUpdBal = "Update Stat_WLT_Adm_Dept_Daily set " + Condition + " where [Curr] = @Curr and [Timestamp] = @Timestamp";
                                using (SqlCommand oUpdBal = new SqlCommand(qryUpdBal, oConnection))
                                {
                                    oUpdBal.Parameters.Add("@Curr", Curr);
                                    oUpdBal.Parameters.Add("@Timestamp", Daily_WLT_Date);
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                        oUpdBal.Parameters.Add("@Deposit", Amount);

                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                        oUpdBal.Parameters.Add("@Withdraw", Amount);

                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                        oUpdBal.Parameters.Add("@Internal", Amount);


                                    oUpdBal.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            oLogMsg.logMsg("PROCESS_STAT: Stat_WLT_Adm_Dept_Daily" + ex.Message.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
                        }

                        // All-time admin totals, one row per currency with no timestamp. The same
                        // read-then-write pattern is used, but errors here reach the outer catch.
                        double Dept = 0, Withdraw = 0, Internal = 0, Now = 0;
                        string DB_Accounts = "";
                        string qryDBWLTStat = "Select [Deposit], [Withdraw], [Internal] from Stat_WLT_Adm_Dept with (nolock) where [Curr] = @Curr ";
                        using (SqlCommand oDBWLTStat = new SqlCommand(qryDBWLTStat, oConnection))
                        {
                            oDBWLTStat.Parameters.Add("@Curr", Curr);
                            using (SqlDataReader oDBWLTStat_dr = oDBWLTStat.ExecuteReader())
                            {
                                while (oDBWLTStat_dr.Read())
                                {
                                    if (!oDBWLTStat_dr.IsDBNull(0))
                                    {
                                        Dept = Convert.ToDouble(oDBWLTStat_dr.GetValue(0));
                                        if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                        {
                                            Now = Dept + oStat.Amt;
                                            DB_Accounts = " [Deposit] = @Deposit ";
                                        }
                                        Withdraw = Convert.ToDouble(oDBWLTStat_dr.GetValue(1));
                                        if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                        {
                                            Now = Withdraw + oStat.Amt;
                                            DB_Accounts = " [Withdraw] = @Withdraw ";
                                        }
                                        Internal = Convert.ToDouble(oDBWLTStat_dr.GetValue(2));
                                        if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                        {
                                            Now = Internal + oStat.Amt;
                                            DB_Accounts = " [Internal] = @Internal ";
                                        }
                                    }
                                }
                            }
                        }

                        // No row was found for this currency. Now is 0 at this point, so the new
                        // row gets oStat.Amt in the matching column and 0 in the others.
                        if (DB_Accounts.Length <= 0)
                        {
                            if (Now <= 0) Now = oStat.Amt;

                            double Amt = 0;
                            string qryAddDBWallet = "Insert into Stat_WLT_Adm_Dept ( [Deposit], [Withdraw], [Internal], [Curr]) values (@Deposit, @Withdraw, @Internal, @Curr)";
                            using (SqlCommand oAddDBWallet = new SqlCommand(qryAddDBWallet, oConnection))
                            {
                                oAddDBWallet.Parameters.Add("@Curr", Curr);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    oAddDBWallet.Parameters.Add("@Deposit", Now);
                                else
                                    oAddDBWallet.Parameters.Add("@Deposit", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    oAddDBWallet.Parameters.Add("@Withdraw", Now);
                                else
                                    oAddDBWallet.Parameters.Add("@Withdraw", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    oAddDBWallet.Parameters.Add("@Internal", Now);
                                else
                                    oAddDBWallet.Parameters.Add("@Internal", Amt);

                                oAddDBWallet.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Example: a stored Withdraw of 1200 and a WITHDRAW of 300 give Now
                            // 1500, which becomes the new Withdraw.
                            string qryUpdDBWallet = "Update Stat_WLT_Adm_Dept set " + DB_Accounts + " where [Curr] = @Curr";
                            using (SqlCommand oUpdDBWallet = new SqlCommand(qryUpdDBWallet, oConnection))
                            {
                                oUpdDBWallet.Parameters.Add("@Curr", Curr);
                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    oUpdDBWallet.Parameters.Add("@Deposit", Now);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    oUpdDBWallet.Parameters.Add("@Withdraw", Now);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    oUpdDBWallet.Parameters.Add("@Receive", Now);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    oUpdDBWallet.Parameters.Add("@Internal", Now);

                                oUpdDBWallet.ExecuteNonQuery();
                            }
                        }
                        }

                        // All-time user totals, run for every request type. INTERNAL is recorded
                        // in the Send column and RECEIVE in the Receive column.
                        double UsrDept = 0, UsrReceive = 0, UsrSend = 0, UsrWithdraw = 0, AmtThen = 0;
                        string User_Accounts = "";
                        string qryUserWalletStat = "Select [Deposit], [Send], [Receive], [Withdraw] from Stat_WLT_Usr_Dept with (nolock) where Account = @Account ";
                        using (SqlCommand oUserWalletStat = new SqlCommand(qryUserWalletStat, oConnection))
                        {
                            oUserWalletStat.Parameters.Add("@Timestamp", Daily_WLT_Date);
                            oUserWalletStat.Parameters.Add("@Account", oStat.Account);
                            using (SqlDataReader oDeptStat_dr = oUserWalletStat.ExecuteReader())
                            {
                                // Only the first matching row is read. The columns come in the
                                // order Deposit, Send, Receive, Withdraw.
                                if (oDeptStat_dr.Read())
                                {
                                    UsrDept = Convert.ToDouble(oDeptStat_dr.GetValue(0));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    {
                                        AmtThen = UsrDept + oStat.Amt;
                                        User_Accounts = " [Deposit] = @Deposit ";
                                    }
                                    UsrSend = Convert.ToDouble(oDeptStat_dr.GetValue(1));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    {
                                        AmtThen = UsrSend + oStat.Amt;
                                        User_Accounts = " [Send] = @Send ";
                                    }
                                    UsrReceive = Convert.ToDouble(oDeptStat_dr.GetValue(2));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    {
                                        AmtThen = UsrReceive + oStat.Amt;
                                        User_Accounts = " [Receive] = @Receive ";
                                    }
                                    UsrWithdraw = Convert.ToDouble(oDeptStat_dr.GetValue(3));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    {
                                        AmtThen = UsrWithdraw + oStat.Amt;
                                        User_Accounts = " [Withdraw] = @Withdraw ";
                                    }
                                }
                            }
                        }
                        // No row for this account. AmtThen becomes oStat.Amt and goes into the
                        // column for the request type, with 0 in the others.
                        if (User_Accounts.Length <= 0)
                        {
                            if (AmtThen <= 0) AmtThen = oStat.Amt;

                            double Amt = 0;
                            string qryAddUserDept = "Insert into Stat_WLT_Usr_Dept ( [Deposit], [Send], [Receive], [Withdraw], Account) values (";
                            qryAddUserDept += " @Deposit, @Send, @Receive, @Withdraw, @Account) ";
                            using (SqlCommand oAddNewUserLimit = new SqlCommand(qryAddUserDept, oConnection))
                            {
                                oAddNewUserLimit.Parameters.Add("@Account", oStat.Account);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    oAddNewUserLimit.Parameters.Add("@Deposit", AmtThen);
                                else
                                    oAddNewUserLimit.Parameters.Add("@Deposit", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    oAddNewUserLimit.Parameters.Add("@Withdraw", AmtThen);
                                else
                                    oAddNewUserLimit.Parameters.Add("@Withdraw", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    oAddNewUserLimit.Parameters.Add("@Receive", AmtThen);
                                else
                                    oAddNewUserLimit.Parameters.Add("@Receive", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    oAddNewUserLimit.Parameters.Add("@Send", AmtThen);
                                else
                                    oAddNewUserLimit.Parameters.Add("@Send", Amt);

                                oAddNewUserLimit.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // User_Accounts is one of four fixed assignments, and exactly one
                            // matching parameter is added below.
                            string qryUpdBal = "Update Stat_WLT_Usr_Dept set " + User_Accounts + " where Account = @Account ";
                            using (SqlCommand oUpdBal = new SqlCommand(qryUpdBal, oConnection))
                            {
                                oUpdBal.Parameters.Add("@Account", oStat.Account);
                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    oUpdBal.Parameters.Add("@Deposit", AmtThen);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    oUpdBal.Parameters.Add("@Withdraw", AmtThen);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    oUpdBal.Parameters.Add("@Receive", AmtThen);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    oUpdBal.Parameters.Add("@Send", AmtThen);
                                oUpdBal.ExecuteNonQuery();
                            }
                        }


                        // Daily user totals, keyed by account and the 23:55:55 day stamp from
                        // above. The column mapping is the same as for the all-time user totals.
                        double UserDayDept = 0, UserDayReceive = 0, UserDaySend = 0, UserDayWithdraw = 0, AmtThenDay = 0;
                        string Day_User_Accounts = "";
                        string qryDayUserWalletStat = "Select [Deposit], [Send], [Receive], [Withdraw] from Stat_WLT_Usr_Dept_Daily with (nolock) where Account = @Account ";
                        qryDayUserWalletStat += " and [Timestamp] = @Timestamp";
                        using (SqlCommand oDayUserWalletStat = new SqlCommand(qryDayUserWalletStat, oConnection))
                        {
                            oDayUserWalletStat.Parameters.Add("@Timestamp", Daily_WLT_Date);
                            oDayUserWalletStat.Parameters.Add("@Account", oStat.Account);
                            using (SqlDataReader oDayDeptStat_dr = oDayUserWalletStat.ExecuteReader())
                            {
                                if (oDayDeptStat_dr.Read())
                                {
                                    UserDayDept = Convert.ToDouble(oDayDeptStat_dr.GetValue(0));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    {
                                        AmtThenDay = UserDayDept + oStat.Amt;
                                        Day_User_Accounts = " [Deposit] = @Deposit ";
                                    }
                                    UserDaySend = Convert.ToDouble(oDayDeptStat_dr.GetValue(1));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    {
                                        AmtThenDay = UserDaySend + oStat.Amt;
                                        Day_User_Accounts = " [Send] = @Send ";
                                    }
                                    UserDayReceive = Convert.ToDouble(oDayDeptStat_dr.GetValue(2));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    {
                                        AmtThenDay = UserDayReceive + oStat.Amt;
                                        Day_User_Accounts = " [Receive] = @Receive ";
                                    }
                                    UserDayWithdraw = Convert.ToDouble(oDayDeptStat_dr.GetValue(3));
                                    if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    {
                                        AmtThenDay = UserDayWithdraw + oStat.Amt;
                                        Day_User_Accounts = " [Withdraw] = @Withdraw ";
                                    }
                                }
                            }
                        }
                        // First request for this account on this day. A new daily row gets
                        // oStat.Amt in the matching column.
                        if (Day_User_Accounts.Length <= 0)
                        {
                            if (AmtThenDay <= 0) AmtThenDay = oStat.Amt;

                            double Amt = 0;
                            string qryAddUserDayDept = "Insert into Stat_WLT_Usr_Dept_Daily ( [Deposit], [Send], [Receive], [Withdraw], Account, [Timestamp] ) values (";
                            qryAddUserDayDept += " @Deposit, @Send, @Receive, @Withdraw, @Account, @Timestamp ) ";
                            using (SqlCommand oAddNewDayUserLimit = new SqlCommand(qryAddUserDayDept, oConnection))
                            {
                                oAddNewDayUserLimit.Parameters.Add("@Account", oStat.Account);
                                oAddNewDayUserLimit.Parameters.Add("@Timestamp", Daily_WLT_Date);
                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    oAddNewDayUserLimit.Parameters.Add("@Deposit", AmtThenDay);
                                else
                                    oAddNewDayUserLimit.Parameters.Add("@Deposit", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    oAddNewDayUserLimit.Parameters.Add("@Withdraw", AmtThenDay);
                                else
                                    oAddNewDayUserLimit.Parameters.Add("@Withdraw", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    oAddNewDayUserLimit.Parameters.Add("@Receive", AmtThenDay);
                                else
                                    oAddNewDayUserLimit.Parameters.Add("@Receive", Amt);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    oAddNewDayUserLimit.Parameters.Add("@Send", AmtThenDay);
                                else
                                    oAddNewDayUserLimit.Parameters.Add("@Send", Amt);

                                oAddNewDayUserLimit.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Example: UserDayReceive 80 and a RECEIVE of 20 give AmtThenDay 100,
                            // which is written to Receive for that day's row.
                            string qryUpdBal = "Update Stat_WLT_Usr_Dept_Daily set " + Day_User_Accounts + " where Account = @Account and [Timestamp] = @Timestamp";
                            using (SqlCommand oUpdBal = new SqlCommand(qryUpdBal, oConnection))
                            {
                                oUpdBal.Parameters.Add("@Account", oStat.Account);
                                oUpdBal.Parameters.Add("@Timestamp", Daily_WLT_Date);
                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.DEPOSIT)
                                    oUpdBal.Parameters.Add("@Deposit", AmtThenDay);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.WITHDRAW)
                                    oUpdBal.Parameters.Add("@Withdraw", AmtThenDay);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.RECEIVE)
                                    oUpdBal.Parameters.Add("@Receive", AmtThenDay);

                                if (oStat.oTransType == STRUCT_MASTER.CMT_TRANS_TYPE.INTERNAL)
                                    oUpdBal.Parameters.Add("@Send", AmtThenDay);

                                oUpdBal.ExecuteNonQuery();
                            }
                        }

                        // 100 ms pause between queued items.
                        Thread.Sleep(100);
                    }
                    // 200 ms pause once the queue is empty. Together with the 1000 ms wait below,
                    // an idle cycle takes about 1.2 seconds.
                    Thread.Sleep(200);
                }
                catch (Exception ex)
                {
                    // Errors outside the inner try drop the current request and end this pass. The
                    // loop then resumes after the sleep below.
                    oLogMsg.logMsg("PROCESS_STAT: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
                }
                // Runs after every pass, including one that ended in an exception, so a repeated
                // failure is retried about once a second.
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Loads the startup caches in a fixed order: account types, then tag groups, then deposit
        /// sources. When Flag is 1, it starts the account-snapshot thread once the tag cache is
        /// built, while deposit sources may still be loading. A single catch covers the whole
        /// method, so an early failure skips every later step, including the snapshot thread start.
        /// </summary>
        private void PROCESS_UPLOAD(int Flag)
        {
            try
            {
                //-----Current Account Snap-----/
                STRUCT_MASTER.CMT_ADM_ACT_TYPE_INFO oAct = new STRUCT_MASTER.CMT_ADM_ACT_TYPE_INFO();
                oAct.Currency = "";
                List<STRUCT_MASTER.CMT_ADM_ACT_TYPE> lstAct = GET_ADM_ACCOUNT_TYPE(oAct);
                // Each account type is cached once by its id, and the default-type id is updated
                // for each enabled Default flag.
                for (int i = 0; i < lstAct.Count; i++)
                {
                    STRUCT_MASTER.CMT_ADM_ACT_TYPE CurrAct = lstAct[i];
                    if (!ht_Wallet_Pkg.Contains(CurrAct.AccountTypeId))
                        ht_Wallet_Pkg.Add(CurrAct.AccountTypeId, CurrAct);

                    if (CurrAct.Default == StructNxLib.ENABLE_DISABLE.ENABLE)
                    {
                        defAccountTye = CurrAct.AccountTypeId;
                        oLogMsg.logMsg("PROCESS_UPLOAD: Default Pkg ID " + defAccountTye.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
                    }
                }
                //-----Current Tag Snap-----/
                string qryActList = "SELECT Account, Tag FROM tbl_User_Account_Lmt with (nolock) order by LoginId asc ";
                // Groups accounts by their Tag into ht_Tag_Accounts. Rows with a NULL Account are
                // skipped.
                using (SqlCommand oActList = new SqlCommand(qryActList, oConnection))
                {
                    using (SqlDataReader oActList_dr = oActList.ExecuteReader())
                    {
                        while (oActList_dr.Read())
                        {
                            if (!oActList_dr.IsDBNull(0))
                            {
                                string Account = Convert.ToString(oActList_dr.GetValue(0));
                                string Tag = Convert.ToString(oActList_dr.GetValue(1));
                                if (!ht_Tag_Accounts.Contains(Tag))
                                {
                                    STRUCT_MASTER.CMT_WLT_CURR_ALL oWalletCurrAll = new STRUCT_MASTER.CMT_WLT_CURR_ALL();
                                    oWalletCurrAll.arrAccount = new ArrayList();
                                    oWalletCurrAll.arrAccount.Add(Account);
                                    // Builds a quoted, comma-separated list with a trailing comma.
                                    // For example, accounts A1 and A2 give 'A1','A2',.
                                    oWalletCurrAll.Accounts += "'" + Account + "',";
                                    ht_Tag_Accounts.Add(Tag, oWalletCurrAll);
                                }
                                else
                                {
                                    STRUCT_MASTER.CMT_WLT_CURR_ALL oWalletCurrAll = (STRUCT_MASTER.CMT_WLT_CURR_ALL)ht_Tag_Accounts[Tag];
                                    // An account listed twice under the same tag is added only
                                    // once, to both the list and the string.
                                    if (!oWalletCurrAll.arrAccount.Contains(Account))
                                    {
                                        oWalletCurrAll.arrAccount.Add(Account);
                                        oWalletCurrAll.Accounts += "'" + Account + "',";
                                        // Writing the value back keeps the table current if
                                        // CMT_WLT_CURR_ALL is a value type, because the cast above
                                        // would then give a copy.
                                        ht_Tag_Accounts[Tag] = oWalletCurrAll;
                                    }
                                }
                            }
                        }
                    }
                }

                // Only Flag 1 starts the snapshot thread. Any other value loads the caches without
                // it.
                if (Flag == 1)
                {
                    ThreadStart myThreadDelegate = new ThreadStart(() => { PROCESS_ACCOUNT_SNAP(); });
                    Thread myThread = new Thread(myThreadDelegate.Invoke);
                    myThread.Start();
                }

                STRUCT_MASTER.CMT_WALLET_PARAM_IN oWallet = new STRUCT_MASTER.CMT_WALLET_PARAM_IN();
                STRUCT_MASTER.WLT_DEPT_SOURCE_GET_ALL oDeptSrcAll = GET_WLT_ADM_DEPT_SOURCE(oWallet);

                // A null list from GET_WLT_ADM_DEPT_SOURCE leaves ht_Dept_Info unchanged.
                if (oDeptSrcAll.lstGet != null)
                {
                    for (int i = 0; i < oDeptSrcAll.lstGet.Count; i++)
                    {
                        STRUCT_MASTER.WLT_DEPT_SOURCE_GET oSource = oDeptSrcAll.lstGet[i];
                        STRUCT_MASTER.WLT_DEPT_SOURCE_INITIAL Initial = new STRUCT_MASTER.WLT_DEPT_SOURCE_INITIAL();
                        Initial.DeptSrcID = oSource.DeptSrcID;
                        Initial.Source = oSource.oSource.Source;
                        Initial.DeptName = oSource.oSource.DeptName;
                        // For a repeated DeptSrcID, the first source read is kept.
                        if (!ht_Dept_Info.Contains(Initial.DeptSrcID))
                            ht_Dept_Info.Add(Initial.DeptSrcID, Initial);
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("PROCESS_UPLOAD " + ex.Message.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
            }
        }
        /// <summary>
        /// Replays the account's ledger rows from the 24 hours ending at dtTo, oldest first. It
        /// starts from Balance and tracks the lowest and highest running balance, along with total
        /// credits (Dept) and debits (WDraw). On an exception, the returned object carries only the
        /// values it was created with.
        /// </summary>
        private STRUCT_MASTER.CMT_STAT_BALANCE CREATE_STAT_MIN_MAX_USR_BALANCE(string Account, double Balance, DateTime dtTo)
        {
            STRUCT_MASTER.CMT_STAT_BALANCE oBal = new STRUCT_MASTER.CMT_STAT_BALANCE();
            try
            {
                // The window excludes dtFrom and includes dtTo, so a row at exactly dtTo counts
                // and a row at exactly dtFrom does not.
                DateTime dtFrom = dtTo.AddDays(-1);
                string qryTrans = " Select Amount, Debit_Credit from tbl_UserLedger where CreatedOn > @dtFrom and CreatedOn <= @dtTo ";
                qryTrans += " and Account = @Account order by CreatedOn asc ";
                // With no ledger rows, Min and Max both equal Balance, and Dept and WDraw stay 0.
                double Min = Balance;
                double Max = Balance;
                double Now = Balance;
                double Dept = 0;
                double WDraw = 0;
                using (SqlCommand oTrans = new SqlCommand(qryTrans, oConnection))
                {
                    oTrans.Parameters.Add("@dtFrom", dtFrom);
                    oTrans.Parameters.Add("@dtTo", dtTo);
                    oTrans.Parameters.Add("@Account", Account);
                    using (SqlDataReader oTrans_dr = oTrans.ExecuteReader())
                    {
                        while (oTrans_dr.Read())
                        {
                            // Rows with a NULL Amount are skipped.
                            if (!oTrans_dr.IsDBNull(0))
                            {
                                double Amount = Convert.ToDouble(oTrans_dr.GetValue(0));
                                int Debit_Credit = Convert.ToInt32(oTrans_dr.GetValue(1));
                                // Debit_Credit 1 subtracts and 2 adds. Any other value leaves the
                                // running balance unchanged. Example: Balance 100, a debit of 30,
                                // then a credit of 50 gives running values 70 and 120, so Min 70,
                                // Max 120, Dept 50 and WDraw 30.
                                if (Debit_Credit == 1) { Now -= Amount; WDraw += Amount; }
                                if (Debit_Credit == 2) { Now += Amount; Dept += Amount; }
                                if (Now < Min) Min = Now;
                                if (Now > Max) Max = Now;
                            }
                        }
                    }
                }
                oBal.Min = Min;
                oBal.Max = Max;
                oBal.Dept = Dept;
                oBal.WDraw = WDraw;
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("CREATE_STAT_MIN_MAX_USR_BALANCE " + ex.Message.ToString(), StructNxLib.LogItemSeverity.EXCEPTION);
            }
            return oBal;
        }
    }
}
