/*
 * Computes commission and bonus earnings in background threads that all share one SQL connection,
 * taking turns through oDBLock. With the AFL constructor, a daily loop computes cashback from
 * snapshot balances and a monthly loop computes a holding bonus from 30-day minimum balances. Both
 * loops queue their earnings on quAFL_DB, and PROCESS_COMM_DB_EVAL stores each one and turns it
 * into a plan-based sharing entry on quAFL_Raw. Each loop keeps its next due time in
 * tbl_Stat_CalcTm and a copy in oStatInfo, and advances both after every run. With the IB
 * constructor, the MT5 manager is opened and settings are loaded, and the caller starts further
 * workers through INITIALIZE_IB_COMM and INITIALIZE_USR_STAT. PROCESS_CALC_IB splits a queued
 * trade commission down a referral chain and raises Evt_WLT_Trans for each level it pays.
 */
using MT5ManagerAPI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using StructCRMLib;
using StructNxLib;
using System.Security;
using LoggerNxLib;
using System.Security.Policy;
using System.Security.Cryptography;
using GenerateRefLib;
using WalletAPI;
using System.Security.Claims;
using System.Data;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting.Messaging;
using MailerNxLib;
using System.Security.Principal;
using System.Reflection.Emit;

namespace CommissionLib
{
    public partial class CommissionLib
    {
        /// <summary>
        /// A plain public delegate field rather than an event, so callers can replace it with = as
        /// well as add to it with +=. It is invoked synchronously from PROCESS_CALC_IB.
        /// </summary>
        public IBWLT_Trans_Hdlr Evt_WLT_Trans;

        /// <summary>
        /// Built by either constructor before InitializeDB runs, and left empty when no DataSource
        /// is configured.
        /// </summary>
        string connString = "";
        LoggerNxLib.LoggerNxLib oLogMsg = null;
        /// <summary>
        /// Every query in this file runs on this one connection, so it has to be open before a
        /// constructor issues its first query.
        /// </summary>
        SqlConnection oConnection = null;
        // The worker threads take turns on the one shared connection.
        readonly object oDBLock = new object();

        MT5ManagerAPI.MT5ManagerAPI oMT5Manager = null;

        GenerateRefLib.GenerateRefLib oGenerateRef = null;
        WalletAPI.WalletAPI oWalletAPI = null;
        MailerNxLib.MailerNxLib oMailerObj = null;

        int DefID = 0;

        Hashtable ht_Commission = new Hashtable();
        Hashtable ht_Sharing = new Hashtable();
        Hashtable ht_UserProfile = new Hashtable();

        
        /// <summary>
        /// Defaults used when tbl_Stat_CalcTm gives no usable row.
        /// </summary>
        DateTime dtCalc = System.DateTime.Now.ToUniversalTime();
        int Duration_Hr  = 3;

        int ManagerIndex = 0;
        int Adjustment = 0;

        /// <summary>
        /// Distinct master IDs read from tbl_IBReferal by either constructor, stored as boxed
        /// longs.
        /// </summary>
        ArrayList arrProfile = new ArrayList();

        Hashtable ht_IB_Profile_Account = new Hashtable();
        Hashtable ht_ReferCode_Profile = new Hashtable();


        /// <summary>
        /// The Unix epoch, used as the base time and as the starting value of the last IB
        /// calculation time.
        /// </summary>
        DateTime dtConstant = new DateTime(1970, 1, 1, 0, 0, 0);
        /// <summary>
        /// Both constructors replace this epoch value with the current UTC time once the database
        /// has been initialised.
        /// </summary>
        DateTime dtLastIBCalc = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// PROCESS_CALC_IB takes one item from this queue per cycle.
        /// </summary>
        Queue quIB_Raw = new Queue();
        Queue quUser_Stat = new Queue();
        /// <summary>
        /// PROCESS_CALC_IB adds business and lot totals here for each commission item it handles.
        /// </summary>
        Queue quReferObj   = new Queue();
        /// <summary>
        /// PROCESS_COMM_DB_EVAL looks up entries here with long keys to find a profile's commission
        /// plan ID.
        /// </summary>
        Hashtable ht_Profile_IB_Info = new Hashtable();

        /// <summary>
        /// Holds the daily and monthly marks that PROCESS_CALC_DAILY_CB and PROCESS_CALC_HDG
        /// compare against and then advance.
        /// </summary>
        StructCRMLib.STAT_CALC_TM oStatInfo = new StructCRMLib.STAT_CALC_TM();

        /// <summary>
        /// PROCESS_COMM_DB_EVAL adds a sharing entry here for every stored earning whose plan has a
        /// sharing ID.
        /// </summary>
        Queue quAFL_Raw = new Queue();
        /// <summary>
        /// Both calculation loops add earnings here, and PROCESS_COMM_DB_EVAL removes and processes
        /// them.
        /// </summary>
        Queue quAFL_DB = new Queue();
        int IB_AFL_TYPE = 3;

        #region === AFL ===
        /// <summary>
        /// The AFL constructor builds the connection, creates the reference, wallet and mailer
        /// helpers, loads the IB master IDs and the calculation marks, and then starts the four AFL
        /// worker threads.
        /// </summary>
        public CommissionLib(StructNxLib.LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, string Log)
        {
            // The logger is created outside the try block so that the catch can still log a setup
            // failure.
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, Log);

            try
            {
                // When no DataSource is configured, none of the setup below runs and no worker is
                // started, so the object holds only its logger.
                if (oDBConfig.DataSource != null)
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = oDBConfig.DataSource;
                    builder.UserID = oDBConfig.UserID;
                    builder.Password = oDBConfig.Password;
                    builder.InitialCatalog = oDBConfig.InitialCataLog;
                     builder.IntegratedSecurity = false;
                     // The connection attempt gives up after 30 seconds.
                     builder.ConnectTimeout = 30;
                     // MultipleActiveResultSets lets several readers be open at once on the single
                     // shared oConnection, which the worker threads all use.
                     builder.MultipleActiveResultSets = true;
                     builder.AsynchronousProcessing = true;

                    connString = builder.ConnectionString;

                    oLogMsg.logMsg("CommissionLib(): " + oDBConfig.DataSource + " " + oDBConfig.InitialCataLog);

                    InitializeDB();

                    // Each helper writes to its own log file, named after its role.
                    oGenerateRef = new GenerateRefLib.GenerateRefLib(oLoggerINI, oDBConfig, "GenerateRefAFL.log");

                    // IB_AFL_TYPE is fixed at 3 in this class, so the wallet API is always created
                    // with mode 1 here.
                    if(IB_AFL_TYPE == 3)
                        oWalletAPI = new WalletAPI.WalletAPI(oLoggerINI, oDBConfig, "WalletAPIAFL.log", 1);

                    if (IB_AFL_TYPE == 2)
                        oWalletAPI = new WalletAPI.WalletAPI(oLoggerINI, oDBConfig, "WalletAPIAFL.log", 2);

                    oMailerObj = new MailerNxLib.MailerNxLib(oLoggerINI, oDBConfig, "MailerAFL.log");

                    StructNxLib.GENERATE_REF_CFG q = new StructNxLib.GENERATE_REF_CFG();
                    q.oStatus = StructNxLib.ENABLE_DISABLE.ENABLE;
                    q.oType = StructNxLib.REF_TYPE.ALPHA;
                    // Referral codes are set up as 8 alphabetic characters.
                    q.Len = 8;

                    // This has to happen before any worker runs, because reference generation
                    // depends on this configuration.
                    oGenerateRef.INITIAL_REFER(q);

                    // Set only after InitializeDB has returned, so a failure there leaves the
                    // epoch value in place.
                    dtLastIBCalc = System.DateTime.Now.ToUniversalTime();

                    // WITH (NOLOCK) reads without taking shared locks, so rows from uncommitted
                    // transactions can be included.
                    string strPROFILE_IB = "select masterid from tbl_IBReferal with (nolock)";
                    using (SqlCommand oCommand = new SqlCommand(strPROFILE_IB, oConnection))
                    {
                        using (SqlDataReader oDataReader = oCommand.ExecuteReader())
                        {
                            while (oDataReader.Read())
                            {
                                if (!oDataReader.IsDBNull(0))
                                {
                                    long Profile = Convert.ToInt64(oDataReader.GetValue(0));
                                    // ArrayList.Contains compares boxed longs by value, so each
                                    // master ID is listed once.
                                    if (!arrProfile.Contains(Profile))
                                        arrProfile.Add(Profile);
                                }
                            }
                        }
                    }

                    // The columns are read by position from 0 to 5, so the order of this SELECT
                    // list has to match the GetValue indexes below.
                    string CMD = "Select StatTm, Duration_Min, Adjustment, [StatWeekly], [StatMonthly], [StatDaily]  from tbl_Stat_CalcTm with (nolock)";
                    using (SqlCommand oCommand = new SqlCommand(CMD, oConnection))
                    {
                        using (SqlDataReader oDataReader = oCommand.ExecuteReader())
                        {
                            // Only the first settings row is read. If StatTm is NULL, the defaults
                            // stay in place: dtCalc as the current UTC time, 3 for Duration_Hr and
                            // 0 for Adjustment. The oStatInfo dates are then left at
                            // DateTime.MinValue, so both calculation loops fire on their first
                            // pass.
                            if (oDataReader.Read())
                            {
                                if (!oDataReader.IsDBNull(0))
                                {
                                    // Only StatTm is checked for NULL. A NULL in any other column
                                    // makes its Convert call throw, which ends up in the
                                    // constructor's catch.
                                    dtCalc = Convert.ToDateTime(oDataReader.GetValue(0));
                                    Duration_Hr = Convert.ToInt32(oDataReader.GetValue(1));
                                    Adjustment = Convert.ToInt32(oDataReader.GetValue(2));

                                    // oStatInfo copies the values in memory, and the worker loops
                                    // advance these copies themselves.
                                    oStatInfo.dtCalc = dtCalc;
                                    // The Duration_Min column is stored as it stands into both
                                    // Duration_Hr and oStatInfo.Duration_Min, with no unit
                                    // conversion.
                                    oStatInfo.Duration_Min = Duration_Hr;
                                    oStatInfo.Adjustment = Adjustment;
                                    oStatInfo.dtWeekly = Convert.ToDateTime(oDataReader.GetValue(3));
                                    oStatInfo.dtMonthly = Convert.ToDateTime(oDataReader.GetValue(4));
                                    oStatInfo.dtDaily = Convert.ToDateTime(oDataReader.GetValue(5));
                                }
                            }
                        }
                    }

                    // The workers are started only after oStatInfo is loaded, because the loops
                    // compare against its dates. They are foreground threads and loop forever, so
                    // they keep the process alive.
                    ThreadStart th1 = delegate () { PROCESS_UPLOAD_AFL(); };
                    // The Thread objects are not kept, so nothing in this class can join or stop
                    // the workers.
                    Thread thread1 = new Thread(th1);
                    thread1.Start();

                    ThreadStart th2 = delegate () { PROCESS_CALC_DAILY_CB(); };
                    Thread thread2 = new Thread(th2);
                    thread2.Start();

                    ThreadStart th3 = delegate () { PROCESS_CALC_HDG(); };
                    Thread thread3 = new Thread(th3);
                    thread3.Start();

                    ThreadStart th4 = delegate () { PROCESS_COMM_DB_EVAL(); };
                    Thread thread4 = new Thread(th4);
                    thread4.Start();

                    // The value logged after "Min:" is Duration_Hr, which holds the Duration_Min
                    // column.
                    oLogMsg.logMsg("CommissionLib: StatTm [" + dtCalc.ToString("yyyy-MM-dd HH:mm:ss") + ", Min: "+Duration_Hr.ToString()+"]");
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is only logged. Nothing after the failing step runs,
                // including starting the worker threads.
                oLogMsg.logMsg("CommissionLib(): " + ex.Message.ToString());
            }
        }

        #region PROCESS_COMM_DB_EVAL

        /// <summary>
        /// Stores each queued earning through ADD_AFL_EARN and updates the statistics through
        /// UPDATE_AFL_STAT. It then works out the share under the profile's commission plan, chosen
        /// by the earning's source, and queues the result on quAFL_Raw.
        /// </summary>
        void PROCESS_COMM_DB_EVAL()
        {
            while (true)
            {
                while (quAFL_DB.Count > 0)
                {
                    // The item is removed before the lock is taken. The lock then covers the
                    // handling of this single item and is released before the one-second sleep.
                    StructCRMLib.ADL_DB_CFG oCfg = (StructCRMLib.ADL_DB_CFG) quAFL_DB.Dequeue();
                    lock (oDBLock)
                    if (oCfg != null)
                    {
                        // Items of any other Type are dequeued and discarded without a log line.
                        if (oCfg.Type == StructCRMLib.AFL_DB_TYPE.COMMISSION_AFFILIATE)
                        {
                            // For COMMISSION_AFFILIATE items, Data must hold an AFL_USER_EARN,
                            // otherwise this cast throws.
                            StructCRMLib.AFL_USER_EARN oEarn = (StructCRMLib.AFL_USER_EARN)oCfg.Data;
                            StructNxLib.Ret_BOOL oRetAdd = ADD_AFL_EARN(oEarn);
                            // Sharing is only evaluated after the earning row has been stored. If
                            // the insert fails, the entry is logged and dropped, with no retry.
                            if (oRetAdd.Result)
                            {
                                // Mode 3 is used for the monthly equity bonus and Mode 1 for every
                                // other source. It is passed through unchanged to UPDATE_AFL_STAT.
                                int Mode = 1;

                                if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.MONTHLY_EQUITY_BONUS)
                                    Mode = 3;

                                // The earning's time is parsed back from its Tm_Str string with
                                // Convert.ToDateTime, which follows the current culture's date
                                // format.
                                bool blnUpdate = UPDATE_AFL_STAT(oEarn.Profile, Mode, oEarn.Comm, Convert.ToDateTime(oEarn.oTm.Tm_Str));
                                // The result of UPDATE_AFL_STAT only decides whether a log line is
                                // written. Sharing is evaluated either way.
                                if (blnUpdate)
                                    oLogMsg.logMsg("PROCESS_COMM_DB_EVAL: Commission added: " + oEarn.Profile.ToString());

                                // Hashtable keys are boxed values. A boxed int never equals a
                                // boxed long, so Profile must be cast to long to match the keys
                                // stored in ht_Profile_IB_Info.
                                if (ht_Profile_IB_Info.Contains((long)oEarn.Profile))
                                {
                                    StructCRMLib.IB_PROFILE_INFO oInfo = (StructCRMLib.IB_PROFILE_INFO)ht_Profile_IB_Info[(long)oEarn.Profile];
                                    // A CommID of zero or less means no plan is assigned, and the
                                    // earning is logged and goes no further.
                                    if (oInfo.CommID > 0)
                                    {
                                        if (ht_Commission.Contains(oInfo.CommID))
                                        {
                                            StructCRMLib.AFL_COMISSION_PLAN_GET oComm = (StructCRMLib.AFL_COMISSION_PLAN_GET)ht_Commission[oInfo.CommID];
                                            double RawValue = 0;
                                            int SharingID = 0;

                                            // Each source branch below resets RawValue and then
                                            // checks its own sharing type. If the type matches
                                            // none of the four values, RawValue stays 0 but the
                                            // branch's SharingID is still set.
                                            if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.CASHBACK)
                                            {
                                                RawValue = 0;

                                                // PERCENTAGE is rounded to 2 decimals: a share of 10
                                                // on a commission of 50 gives 5.00. MULTIPLIER is
                                                // not rounded, AMOUNT ignores the earning, and FEE
                                                // passes the earning through.
                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.PERCENTAGE)
                                                    RawValue =  Math.Round(oComm.oCommmission.Invest_Share * oEarn.Comm / 100, 2);

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.MULTIPLIER)
                                                    RawValue =  oComm.oCommmission.Invest_Share * oEarn.Comm;

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.AMOUNT)
                                                    RawValue =  oComm.oCommmission.Invest_Share;

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.FEE)
                                                    RawValue =  oEarn.Comm;

                                                SharingID = oComm.oCommmission.Invest_ShareID;
                                            }

                                            // Worked example: a holding share of 10 with the
                                            // PERCENTAGE type, applied to a 4000.00 bonus, gives
                                            // 400.00. With AMOUNT, the result is the fixed share
                                            // whatever the bonus was.
                                            if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.MONTHLY_EQUITY_BONUS)
                                            {
                                                RawValue = 0;

                                                if (oComm.oCommmission.HoldingType == StructCRMLib.AFL_SHARING_TYPE.PERCENTAGE)
                                                    RawValue =  Math.Round(oComm.oCommmission.Holding_Share * oEarn.Comm / 100, 2);

                                                if (oComm.oCommmission.HoldingType == StructCRMLib.AFL_SHARING_TYPE.MULTIPLIER)
                                                    RawValue =  oComm.oCommmission.Holding_Share * oEarn.Comm;

                                                if (oComm.oCommmission.HoldingType == StructCRMLib.AFL_SHARING_TYPE.AMOUNT)
                                                    RawValue =  oComm.oCommmission.Holding_Share;

                                                if (oComm.oCommmission.HoldingType == StructCRMLib.AFL_SHARING_TYPE.FEE)
                                                    RawValue =  oEarn.Comm;

                                                SharingID = oComm.oCommmission.Holding_ShareID;
                                            }

                                            // Deposit earnings use the Dept settings, and
                                            // withdrawals below use the WDraw settings.
                                            if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.DEPOSIT)
                                            {
                                                RawValue = 0;

                                                if (oComm.oCommmission.DeptType == StructCRMLib.AFL_SHARING_TYPE.PERCENTAGE)
                                                    RawValue = Math.Round(oComm.oCommmission.Dept_Share * oEarn.Comm / 100, 2);

                                                if (oComm.oCommmission.DeptType == StructCRMLib.AFL_SHARING_TYPE.MULTIPLIER)
                                                    RawValue = oComm.oCommmission.Dept_Share * oEarn.Comm;

                                                if (oComm.oCommmission.DeptType == StructCRMLib.AFL_SHARING_TYPE.AMOUNT)
                                                    RawValue = oComm.oCommmission.Dept_Share;

                                                if (oComm.oCommmission.DeptType == StructCRMLib.AFL_SHARING_TYPE.FEE)
                                                    RawValue = oEarn.Comm;

                                                SharingID = oComm.oCommmission.Dept_ShareID;
                                            }

                                            if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.WITHDRAWAL)
                                            {
                                                RawValue = 0;
                                                if (oComm.oCommmission.WdrawType == StructCRMLib.AFL_SHARING_TYPE.PERCENTAGE)
                                                    RawValue =  Math.Round(oComm.oCommmission.WDraw_Share * oEarn.Comm / 100, 2);

                                                if (oComm.oCommmission.WdrawType == StructCRMLib.AFL_SHARING_TYPE.MULTIPLIER)
                                                    RawValue =  oComm.oCommmission.WDraw_Share * oEarn.Comm;

                                                if (oComm.oCommmission.WdrawType == StructCRMLib.AFL_SHARING_TYPE.AMOUNT)
                                                    RawValue =  oComm.oCommmission.WDraw_Share;

                                                if (oComm.oCommmission.WdrawType == StructCRMLib.AFL_SHARING_TYPE.FEE)
                                                    RawValue =  oEarn.Comm;

                                                SharingID = oComm.oCommmission.WDraw_ShareID;
                                            }

                                            // Profitable bonuses use the same Invest settings as
                                            // CASHBACK, so the two sources always share by the
                                            // same rule.
                                            if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.PROFITABLE_BONUS)
                                            {
                                                RawValue = 0;

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.PERCENTAGE)
                                                    RawValue =  Math.Round(oComm.oCommmission.Invest_Share * oEarn.Comm / 100, 2);

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.MULTIPLIER)
                                                    RawValue =  oComm.oCommmission.Invest_Share * oEarn.Comm;

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.AMOUNT)
                                                    RawValue =  oComm.oCommmission.Invest_Share;

                                                if (oComm.oCommmission.InvestType == StructCRMLib.AFL_SHARING_TYPE.FEE)
                                                    RawValue =  oEarn.Comm;

                                                SharingID = oComm.oCommmission.Invest_ShareID;
                                            }

                                            // Trade commissions use the Profit settings of the
                                            // plan.
                                            if (oEarn.oSource == StructCRMLib.AFL_COMMISSION_SOURCE.COMISSION)
                                            {
                                                RawValue = 0;

                                                if (oComm.oCommmission.ProfitType == StructCRMLib.AFL_SHARING_TYPE.PERCENTAGE)
                                                    RawValue =  Math.Round(oComm.oCommmission.Profit_Share * oEarn.Comm / 100, 2);

                                                if (oComm.oCommmission.ProfitType == StructCRMLib.AFL_SHARING_TYPE.MULTIPLIER)
                                                    RawValue =  oComm.oCommmission.Profit_Share * oEarn.Comm;

                                                if (oComm.oCommmission.ProfitType == StructCRMLib.AFL_SHARING_TYPE.AMOUNT)
                                                    RawValue =  oComm.oCommmission.Profit_Share;

                                                if (oComm.oCommmission.ProfitType == StructCRMLib.AFL_SHARING_TYPE.FEE)
                                                    RawValue =  oEarn.Comm;

                                                SharingID = oComm.oCommmission.Profit_ShareID;
                                            }
                                            // An entry is queued for raw processing whenever a
                                            // sharing ID is set, even if RawValue came out as 0. A
                                            // source not matched by any branch leaves SharingID at
                                            // 0 and is only logged.
                                            if (SharingID > 0)
                                            {
                                                StructCRMLib.AFL_RAW_DATA oData = new StructCRMLib.AFL_RAW_DATA();
                                                oData.Source = oEarn.oSource;
                                                oData.Profile = oEarn.Profile;
                                                oData.Value1 = RawValue;
                                                // The time is parsed from Tm_Str a second time, in
                                                // the same way as for the statistics update.
                                                oData.dtTm = Convert.ToDateTime(oEarn.oTm.Tm_Str);
                                                oData.SharingID = SharingID;
                                                quAFL_Raw.Enqueue(oData);
                                            }
                                            else
                                                oLogMsg.logMsg("PROCESS_COMM_DB_EVAL: Sharing ID not configured for commission plan " + oInfo.CommID.ToString()+" - "+ SharingID.ToString(), StructNxLib.LogItemSeverity.Error);
                                        }
                                        else
                                            oLogMsg.logMsg("PROCESS_COMM_DB_EVAL: Invalid commission plan not configured " + oInfo.CommID.ToString(), StructNxLib.LogItemSeverity.Error);
                                    }
                                    else
                                        oLogMsg.logMsg("PROCESS_COMM_DB_EVAL: No commission plan configured for Profile: " + oEarn.Profile.ToString(), StructNxLib.LogItemSeverity.Error);
                                }
                                else
                                    oLogMsg.logMsg("PROCESS_COMM_DB_EVAL: No profile does not exists" + oEarn.Profile.ToString(), StructNxLib.LogItemSeverity.Error);
                            }
                            else
                                oLogMsg.logMsg("PROCESS_COMM_DB_EVAL: Failed to add commission" + oEarn.Profile.ToString(), StructNxLib.LogItemSeverity.Error);
                        }
                    }

                    // While the queue has items they are handled one per second, with a 10 second
                    // pause once it is empty.
                    Thread.Sleep(1000);
                }

                // This longer pause only happens once a pass has emptied the queue.
                Thread.Sleep(10000);
            }
        }

        #endregion

        #region PROCESS_CALC_HDG

        /// <summary>
        /// Once the monthly mark has passed, finds the lowest balance-snapshot minimum of each
        /// BALANCE account over the past 30 days. It turns that minimum into a percentage bonus by
        /// tier, queues the bonus on quAFL_DB and moves the mark forward 30 days.
        /// </summary>
        void PROCESS_CALC_HDG()
        {
            Hashtable ht = new Hashtable ();
            // These are upper thresholds. A minimum balance below 500001 earns 40 percent, one
            // from 500001 up to but not including 500000000 earns 50 percent, and a higher one
            // earns nothing.
            ht.Add(500001L, 40.00);
            ht.Add(500000000L, 50.00);

            // 3000 * 100 is 300000 ms, so the monthly holding check wakes every 5 minutes and does
            // nothing until the current time passes oStatInfo.dtMonthly.
            int Interval = 3000 * 100;

            while (true)
            {
                // The lock is held for the whole run, including every account query, and is
                // released before the sleep, so the other workers wait while a monthly run is in
                // progress.
                lock (oDBLock)
                try
                {
                    DateTime dtNow = System.DateTime.Now.ToUniversalTime();
                    // The mark is compared with the current UTC time, so the stored StatMonthly is
                    // treated as UTC.
                    if (dtNow > oStatInfo.dtMonthly)
                    {
                        // The window covers the 30 days up to the monthly mark: exclusive of
                        // dtMonthly - 30 days and inclusive of dtMonthly. The lowest Min_Bal
                        // snapshot inside it is what gets paid on.
                        DateTime dtFrm = oStatInfo.dtMonthly.AddDays(-30);
                        DateTime dtTo = oStatInfo.dtMonthly;

                        ArrayList arrAC = new ArrayList();
                        // All accounts are collected before any per-account query runs, and they
                        // are processed in LoginId order. Rows whose LoginId is NULL are skipped.
                        string strSql = "Select LoginId, Account from tbl_User_Account_Lmt with (nolock) where Tag = 'BALANCE' order by LoginId asc ";
                        using (SqlCommand oCommand = new SqlCommand(strSql, oConnection))
                        {
                            using (SqlDataReader oDataReader = oCommand.ExecuteReader())
                            {
                                while (oDataReader.Read())
                                {
                                    if (!oDataReader.IsDBNull(0))
                                    {
                                        StructCRMLib.AFL_USER_ACCOUNT oAcc = new StructCRMLib.AFL_USER_ACCOUNT();

                                        oAcc.Profile = Convert.ToInt32(oDataReader.GetValue(0));
                                        oAcc.Account = Convert.ToString(oDataReader.GetValue(1));

                                        arrAC.Add(oAcc);
                                    }
                                }
                            }
                        }

                        for (int Cnt = 0; Cnt < arrAC.Count; Cnt++)
                        {
                            StructCRMLib.AFL_USER_ACCOUNT oAcc = (StructCRMLib.AFL_USER_ACCOUNT)arrAC[Cnt];

                            // The query is parameterised and run once per account, against the
                            // same window for all of them.
                            string strStat = "Select MIN(Min_Bal) from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] > @dtFrm and [Timestamp] <= @dtTo and [Account] = @Account";
                            using (SqlCommand oCmd = new SqlCommand(strStat, oConnection))
                            {
                                oCmd.Parameters.Add("@dtFrm", dtFrm);
                                oCmd.Parameters.Add("@dtTo", dtTo);
                                oCmd.Parameters.Add("@Account", oAcc.Account);
                                using (SqlDataReader oReader = oCmd.ExecuteReader())
                                {
                                    if (oReader.Read())
                                    {
                                        if (!oReader.IsDBNull(0))
                                        {
                                            double Bal = Convert.ToDouble(oReader.GetValue(0));
                                            // Accounts with no snapshot in the window (NULL MIN)
                                            // or a minimum of zero or less earn nothing.
                                            if (Bal > 0)
                                            {
                                                // The tier is the lowest threshold above Bal. Hashtable
                                                // does not enumerate in order, so every entry is examined.
                                                double Bonus = 0, Perc = 0;
                                                foreach(DictionaryEntry item in ht)
                                                {
                                                    double Tier = Convert.ToDouble(item.Key);
                                                    // A Bonus of 0 stands for no tier found yet. That
                                                    // works because every threshold in ht is positive.
                                                    if (Bal < Tier && (Bonus == 0 || Tier < Bonus))
                                                    {
                                                        Bonus = Tier;
                                                        Perc = (double)item.Value;
                                                    }
                                                }
                                                if (Bonus > 0)
                                                {
                                                        // Worked example: a minimum balance of 10000 under a
                                                        // tier of 40 gives 10000 * 40 / 100 = 4000.00. The
                                                        // bonus is rounded to 2 decimals.
                                                        double Holding_Bonus = Math.Round(Bal * Perc / 100, 2);

                                                        StructCRMLib.AFL_USER_EARN oEarn = new StructCRMLib.AFL_USER_EARN();

                                                        oEarn.Profile = oAcc.Profile;
                                                        oEarn.Comment = "";
                                                        oEarn.oSource = StructCRMLib.AFL_COMMISSION_SOURCE.MONTHLY_EQUITY_BONUS;
                                                        // Every bonus in one run carries the end of the
                                                        // window as its timestamp, not the time of the run.
                                                        oEarn.oTm = GET_TIMESTAMP(dtTo);
                                                        oEarn.Comm = Holding_Bonus;
                                                        quAFL_DB.Enqueue(new StructCRMLib.ADL_DB_CFG { Type = StructCRMLib.AFL_DB_TYPE.COMMISSION_AFFILIATE, Data = oEarn });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The next mark is always 30 days after the current one, not a calendar
                        // month. It is written even when no account earned a bonus, so a run is
                        // never repeated for the same mark.
                        DateTime dtChk = oStatInfo.dtMonthly.AddDays(30);
                        string strWUpdt = "Update tbl_Stat_CalcTm set StatMonthly = @StatMthly  ";
                        using (SqlCommand oWCmd = new SqlCommand(strWUpdt, oConnection))
                        {
                            oWCmd.Parameters.Add("@StatMthly", dtChk);
                            // The UPDATE has no WHERE clause, so it sets StatMonthly on every row
                            // of tbl_Stat_CalcTm, while the constructor reads only the first row.
                            oWCmd.ExecuteNonQuery();
                        }
                        // The copy in memory is updated only after the database write succeeds. If
                        // the write throws, the catch logs it and the same month is processed
                        // again on the next cycle.
                        oStatInfo.dtMonthly = dtChk;
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("PROCESS_CALC_HDG " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
                }

                // The sleep is outside the lock, so the other workers can use the connection in
                // between.
                Thread.Sleep(Interval);
            }
        }

        #endregion

        #region PROCESS_CALC_DAILY_CB

        /// <summary>
        /// The tier of a balance in a table of lower thresholds (threshold -> rate) is the highest
        /// threshold below it. Hashtable does not enumerate in order, so every entry is examined.
        /// Returns 0, with a rate of 0, when no threshold is below the balance.
        /// </summary>
        static double GET_TIER_BELOW(Hashtable ht, double Bal, out double Perc)
        {
            double Tier = 0;
            Perc = 0;
            foreach (DictionaryEntry item in ht)
            {
                double Threshold = Convert.ToDouble(item.Key);
                // The comparison is strict, so a balance exactly equal to a threshold falls into
                // the tier below it. For example, a Max of 20001 gets tier 1 at 0.1, which gives
                // 20.00.
                if (Threshold < Bal && Threshold > Tier)
                {
                    Tier = Threshold;
                    Perc = (double)item.Value;
                }
            }
            return Tier;
        }

        /// <summary>
        /// Once the daily mark has passed, turns each recent balance snapshot into a cashback
        /// earning, using the tiered rate of its maximum balance. It queues these on quAFL_DB and
        /// moves the mark forward one day.
        /// </summary>
        void PROCESS_CALC_DAILY_CB()
        {
            Hashtable ht = new Hashtable();
            // These are lower thresholds, and the rates are percentages divided by 100 later. A
            // Max of 600000 falls in tier 500001 at 0.20 and gives 600000 * 0.20 / 100 = 1200.00.
            ht.Add(1L, 0.1);
            ht.Add(20001L, 0.12);
            ht.Add(50001L, 0.14);
            ht.Add(100001L, 0.16);
            ht.Add(500001L, 0.20);
            while (true)
            {
                lock (oDBLock)
                try
                {
                    DateTime dtNow = System.DateTime.Now.ToUniversalTime();
                    if (dtNow > oStatInfo.dtDaily)
                    {
                        // All cashback entries from one run carry the current daily mark as their
                        // time, not the snapshot time.
                        StructNxLib.TIMESTAMP_INFO oTm_Trx = GET_TIMESTAMP(oStatInfo.dtDaily);

                        // Transaction > 6 hours
                        DateTime dtFrm = oStatInfo.dtDaily.AddHours(-6);
                        DateTime dtTo = oStatInfo.dtDaily.AddDays(1);

                        // The query filters only on the lower bound dtFrm, six hours before the
                        // mark, so rows are not limited to a single account or profile.
                        string strStat = "Select Min_Bal, Max_Bal, Balance, Profile from tbl_WLT_User_Bal_Snap with (nolock) where [Timestamp] > @dtFrm ";
                        using (SqlCommand oCmd = new SqlCommand(strStat, oConnection))
                        {
                            oCmd.Parameters.Add("@dtFrm", dtFrm);
                            using (SqlDataReader oReader = oCmd.ExecuteReader())
                            {
                                // Every snapshot row is turned into a cashback entry.
                                while (oReader.Read())
                                {
                                        double Min = Convert.ToDouble(oReader.GetValue(0));
                                        double Max = Convert.ToDouble(oReader.GetValue(1));
                                        double Bal = Convert.ToDouble(oReader.GetValue(2));
                                        int Profile = Convert.ToInt32(oReader.GetValue(3));

                                    double Perc;
                                    // The tier and the amount both depend on Max_Bal alone. A Max
                                    // of 1 or less finds no tier and produces no entry.
                                    double Bonus = GET_TIER_BELOW(ht, Max, out Perc);
                                    if (Bonus > 0)
                                    {
                                            // The amount is taken from the balance the tier was
                                            // chosen by. For example, a Max of 30000 in tier 20001
                                            // at 0.12 gives 30000 * 0.12 / 100 = 36.00.
                                            double AddVal = Math.Round(Max * Perc / 100, 2);

                                            StructCRMLib.AFL_USER_EARN oEarn = new StructCRMLib.AFL_USER_EARN();
                                            oEarn.Profile = Profile;
                                            // The comment records the threshold of the chosen
                                            // tier, not the rate.
                                            oEarn.Comment = " Commission generated @" + Bonus.ToString();
                                            oEarn.oSource = StructCRMLib.AFL_COMMISSION_SOURCE.CASHBACK;
                                            oEarn.oTm = oTm_Trx;
                                            oEarn.Comm = AddVal;
                                            quAFL_DB.Enqueue(new StructCRMLib.ADL_DB_CFG { Type = StructCRMLib.AFL_DB_TYPE.COMMISSION_AFFILIATE, Data = oEarn });
                                    }
                                }
                            }
                        }

                        // The next daily mark is one day after the current one.
                        DateTime dtChk = oStatInfo.dtDaily.AddDays(1);
                        string strWUpdt = "Update tbl_Stat_CalcTm set StatDaily = @StatWkly  ";
                        using (SqlCommand oWCmd = new SqlCommand(strWUpdt, oConnection))
                        {
                            oWCmd.Parameters.Add("@StatWkly", dtChk);
                            oWCmd.ExecuteNonQuery();
                        }
                        // The mark moves only after the read loop and the database write have
                        // finished. A throw anywhere earlier leaves dtDaily unchanged, so the same
                        // day is processed again on the next cycle.
                        oStatInfo.dtDaily = dtChk;

                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("PROCESS_CALC_DAILY_CB: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
                }

                // A daily mark that has fallen behind catches up one day per 10-second cycle.
                Thread.Sleep(10000);
            }
        }

        #endregion

        #endregion

        #region === IB ==

        /// <summary>
        /// This IB constructor opens the MT5 manager and loads settings, but it does not start any
        /// loops. INITIALIZE_IB_COMM and INITIALIZE_USR_STAT start them separately. It never reads
        /// the weekly, monthly or daily marks.
        /// </summary>
        public CommissionLib(StructNxLib.LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, StructNxLib.MTDLLPATHINI oMTConfigINI, string Log)
        {
            // The logger is created before the try block so that a failure while creating the MT5
            // manager can still be logged.
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, Log);

            try
            {
                // The MT5 manager is created before the DataSource check, so it exists even when
                // no database is configured. If it throws, none of the database setup runs.
                oMT5Manager = new MT5ManagerAPI.MT5ManagerAPI(oLoggerINI, oDBConfig, oMTConfigINI, Log + "MT5.log");

                if (oDBConfig.DataSource != null)
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = oDBConfig.DataSource;
                    builder.UserID = oDBConfig.UserID;
                    builder.Password = oDBConfig.Password;
                    builder.InitialCatalog = oDBConfig.InitialCataLog;
                    builder.IntegratedSecurity = false;
                    builder.ConnectTimeout = 30;
                    builder.MultipleActiveResultSets = true;
                    builder.AsynchronousProcessing = true;

                    connString = builder.ConnectionString;

                    oLogMsg.logMsg("CommissionLib(): " + oDBConfig.DataSource + " " + oDBConfig.InitialCataLog);

                    InitializeDB();

                   dtLastIBCalc = System.DateTime.Now.ToUniversalTime();

                    string strPROFILE_IB = "select masterid from tbl_IBReferal with (nolock)";
                    using (SqlCommand oCommand = new SqlCommand(strPROFILE_IB, oConnection))
                    {
                        using (SqlDataReader oDataReader = oCommand.ExecuteReader())
                        {
                            while (oDataReader.Read())
                            {
                                if (!oDataReader.IsDBNull(0))
                                {
                                    long Profile = Convert.ToInt64(oDataReader.GetValue(0));
                                    if (!arrProfile.Contains(Profile))
                                        arrProfile.Add(Profile);
                                }
                            }
                        }
                    }

                    // Only three columns are read here. The values go into dtCalc, Duration_Hr and
                    // Adjustment, and oStatInfo keeps its defaults.
                    string CMD = "Select StatTm, Duration_Min, Adjustment  from tbl_Stat_CalcTm with (nolock)";
                    using (SqlCommand oCommand = new SqlCommand(CMD, oConnection))
                    {
                        using (SqlDataReader oDataReader = oCommand.ExecuteReader())
                        {
                            if (oDataReader.Read())
                            {
                                if (!oDataReader.IsDBNull(0))
                                {
                                    dtCalc = Convert.ToDateTime(oDataReader.GetValue(0));
                                    Duration_Hr = Convert.ToInt32(oDataReader.GetValue(1));
                                    Adjustment = Convert.ToInt32(oDataReader.GetValue(2));
                                }
                            }
                        }
                    }

                    // The value shown after "Min:" is Duration_Hr, which was read from the
                    // Duration_Min column.
                    oLogMsg.logMsg("CommissionLib: StatTm [" + dtCalc.ToString("yyyy-MM-dd HH:mm:ss") + ", Min: " + Duration_Hr.ToString() + "]");
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("CommissionLib(): " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Starts a thread running PROCESS_UPLOAD_INITIAL and returns at once. Each call starts
        /// another such thread.
        /// </summary>
        public void INITIALIZE_IB_COMM()
        {
            try
            {
                // Start-up is logged at Error severity.
                oLogMsg.logMsg("INITIALIZE_IB_COMM: IB Data started ", StructNxLib.LogItemSeverity.Error);

                ThreadStart th1 = delegate () { PROCESS_UPLOAD_INITIAL(); };
                Thread thread1 = new Thread(th1);
                thread1.Start();
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIALIZE_IB_COMM: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
            }
        }

        /// <summary>
        /// Starts a thread running IMPORT_USER_STAT_FROM_START and returns straight away. Nothing
        /// stops this method from being called more than once.
        /// </summary>
        public void INITIALIZE_USR_STAT()
        {
            try
            {
                oLogMsg.logMsg("INITIALIZE_USR_STAT: IB Data started ", StructNxLib.LogItemSeverity.Error);

                ThreadStart th2 = delegate () { IMPORT_USER_STAT_FROM_START(); };
                Thread thread2 = new Thread(th2);
                thread2.Start();
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIALIZE_USR_STAT: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
            }
        }

        /// <summary>
        /// Takes one trade commission from quIB_Raw and loads the profile's referral chain and the
        /// broker's sharing plan. It pays each level by that level's rate times the lot size,
        /// records the earning, raises Evt_WLT_Trans and queues the business and lot totals.
        /// </summary>
        void PROCESS_CALC_IB()
        {
            while (true)
            {
                lock (oDBLock)
                try
                {
                    // At most one queued commission is processed per 10 second cycle.
                    if (quIB_Raw.Count > 0)
                    {
                        // The item is dequeued before any work is done on it, so any exception
                        // later in the pass is only logged and the item is not retried.
                        StructCRMLib.IB_COMMISSION_DATA oComm = (StructCRMLib.IB_COMMISSION_DATA)quIB_Raw.Dequeue();

                        StructCRMLib.TRX_IN_PARAM oTrx = new StructCRMLib.TRX_IN_PARAM();
                        oTrx.Reserve1 = oComm.Profile.ToString();
                        // The profile ID is passed as a string in Reserve1, and the chain that
                        // comes back decides how many levels can be paid.
                        List<long> lstRefer = GET_IBX_Lvl_REFEREAL_REVER(oTrx);
                        // Worked example: a referral chain of 4 entries gives SelectedIdx 3. The
                        // sharing-plan entry at index 2 is used, and levels 1 to 3 are paid.
                        int SelectedIdx = (lstRefer.Count - 1);
                        // A SharingBrokID of zero or less skips every payout, but the totals below
                        // are still queued.
                        if (oComm.SharingBrokID > 0)
                        {
                            StructCRMLib.TRX_IN_PARAM oTrx1 = new StructCRMLib.TRX_IN_PARAM();
                            oTrx1.Reserve1 = oComm.SharingBrokID.ToString();
                            // The broker ID is also passed as a string in Reserve1 to fetch its
                            // sharing plan.
                            StructCRMLib.IBNx_SHARING_PLAN_GET oShare = GET_IBNx_SHARING_PLAN(oTrx1);

                            // The plan must have at least SelectedIdx entries for anyone to be
                            // paid. A chain of a single entry has no one to pay.
                            if (SelectedIdx >= 1 && SelectedIdx <= oShare.lstShare.Count)
                            {
                                int Idx = (SelectedIdx - 1);
                                List<StructCRMLib.IBNx_LVL_COMM_INFO> lstComm = new List<StructCRMLib.IBNx_LVL_COMM_INFO>();
                                StructCRMLib.IBNx_SHARING_PLAN_INFO oPlanTmp = oShare.lstShare[Idx];
                                // Entry 0 of lstRefer is never paid, because levels start at 1.
                                // Beyond level 10, lstComm keeps the level 10 list.
                                for (int yCnt = 1; yCnt < lstRefer.Count; yCnt++)
                                {
                                    // A level whose list is null sets lstComm to null, so that
                                    // level is skipped even if an earlier level had a list.
                                    if (yCnt == 1) lstComm = oPlanTmp.lstCommission1;
                                    if (yCnt == 2) lstComm = oPlanTmp.lstCommission2;
                                    if (yCnt == 3) lstComm = oPlanTmp.lstCommission3;
                                    if (yCnt == 4) lstComm = oPlanTmp.lstCommission4;
                                    if (yCnt == 5) lstComm = oPlanTmp.lstCommission5;
                                    if (yCnt == 6) lstComm = oPlanTmp.lstCommission6;
                                    if (yCnt == 7) lstComm = oPlanTmp.lstCommission7;
                                    if (yCnt == 8) lstComm = oPlanTmp.lstCommission8;
                                    if (yCnt == 9) lstComm = oPlanTmp.lstCommission9;
                                    if (yCnt == 10) lstComm = oPlanTmp.lstCommission10;
                                    if (lstComm != null)
                                    {
                                        // The payee for level yCnt is the chain entry at the same
                                        // index.
                                        long ReferBy = lstRefer[yCnt];
                                        // Only the first rate in each level's list is used.
                                        StructCRMLib.IBNx_LVL_COMM_INFO oPercent = lstComm[0];

                                        // Worked example: a rate of 5 on 0.37 lots gives 1.85.
                                        double dEarn = Math.Round(oPercent.Comm * oComm.Lot, 2);

                                        StructCRMLib.IB_REFERAL_COMM_INFO oIB = new StructCRMLib.IB_REFERAL_COMM_INFO();
                                        oIB.Account = oComm.Account;
                                        oIB.Lvl = yCnt;
                                        oIB.oSource = StructCRMLib.IBNx_COMMISSION_SOURCE_TYPE.COMMISSION;
                                        oIB.Profile = oComm.Profile;
                                        oIB.ReferBy = ReferBy;
                                        oIB.dtScan = oComm.dtTm;
                                        oIB.Lot = oComm.Lot;
                                        oIB.Comm = dEarn;
                                        oIB.Dept = oComm.CommDataDept;
                                        // The full chain is passed with each level's earning, and
                                        // the row is stored before the wallet event is raised.
                                        ADD_IB_SUBIB_EARN(oIB, lstRefer);

                                        StructCRMLib.IBNx_WALT_TRANS oWlt = new StructCRMLib.IBNx_WALT_TRANS();
                                        // MasterID holds the profile that traded and ReferBy holds
                                        // the payee for this level, matching the remarks text.
                                        oWlt.MasterID = oComm.Profile;
                                        oWlt.ReferBy = ReferBy;
                                        oWlt.Amt = dEarn;
                                        oWlt.Remarks = "IB Commission from " + ReferBy.ToString();
                                        oLogMsg.logMsg("PROCESS_CALC_IB: " + oWlt.Remarks + " " + dEarn.ToString(), StructNxLib.LogItemSeverity.Error);

                                        IB_WLTDEPT_Args oWalArgs = new IB_WLTDEPT_Args(oWlt);

                                        // The event is raised synchronously with a new object as
                                        // sender, and only when a handler is attached. The earning
                                        // row has already been written before this point.
                                        if (Evt_WLT_Trans != null)
                                            Evt_WLT_Trans(new object(), oWalArgs);
                                    }
                                }
                            }
                        }
                        // The business and lot figures are queued whether or not any level was
                        // paid, as long as either figure is positive.
                        if ((oComm.CommDataDept > 0) || (oComm.Lot > 0))
                        {
                            StructCRMLib.TRX_IB_REFER oRefer = new StructCRMLib.TRX_IB_REFER();
                            oRefer.Profile = oComm.Profile;
                            // Refer is always 0 for entries queued from here, with only Busi and
                            // Lot carrying values.
                            oRefer.Refer = 0;
                            oRefer.Busi = oComm.CommDataDept;
                            oRefer.Lot = oComm.Lot;
                            quReferObj.Enqueue(oRefer);
                        }
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("PROCESS_CALC_IB(): " + ex.Message.ToString());
                }
                // The sleep is outside the lock, so one item is handled roughly every 10 seconds
                // while others wait in the queue.
                Thread.Sleep(10000);
            }
        }

        #endregion

    }
}
