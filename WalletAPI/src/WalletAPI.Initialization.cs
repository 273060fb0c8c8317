/*
 * Keeps in-memory wallet account tables filled from the database, serves account lookups from
 * them, and runs a nightly balance snapshot loop alongside helpers for references, account
 * numbers, settings and the SQL connection. The loaders turn each user's rows from
 * GET_USER_RISK_BY_CURR into account records and store them in four shared hashtables: account
 * info and risk keyed by account, and account lists keyed by uppercased email and by profile. They
 * then refresh admin accounts keyed by tag and currency. The GET_USER_ACCOUNT lookups read only
 * those tables, so they return empty results until a loader has run for that profile. Database
 * methods share oConnection and reopen it through InitializeDB when it is not open, and their
 * catch blocks log through oLogMsg without rethrowing, so failures show up as default or partial
 * results.
 */
using RemarkLib;
using Struct_Master;
using StructNxLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Net.Http.Headers;
using System.Data.SqlClient;
using System.Data;
using System.Xml.Serialization;
using System.Net.Mime;
using MailerNxLib;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using LoggerNxLib;

namespace WalletAPI
{
    public partial class WalletAPI
    {
        /// <summary>
        /// Runs forever, waking every minute (Sleep = 60000 ms). Once the UTC time passes 23:56:00
        /// of the current UTC day, it copies every user and admin balance into the snapshot tables,
        /// stamped with that 23:56 time. After a pass it sleeps five minutes and then the regular
        /// minute. For example, a pass starting at 23:56:30 checks again around 00:02:30, when the
        /// new day's 23:56 target lies ahead again, so a day normally yields one pass.
        /// </summary>
        void PROCESS_ACCOUNT_SNAP()
        {
            int Sleep;

            Sleep = 60000;

            while (true)
            {
                try
                {
                    DateTime TimeStamp;
                    DateTime Snapshot_TM;

                    TimeStamp = DateTime.Now.ToUniversalTime();

                    // The target is built from the UTC date with a fixed 23:56:00 time, and this
                    // same value is written as the Timestamp of every row inserted in the pass.
                    Snapshot_TM = new DateTime(TimeStamp.Year, TimeStamp.Month, TimeStamp.Day, 23, 56, 0);

                    if (TimeStamp > Snapshot_TM)
                    {
                        // If the shared connection is not open, InitializeDB replaces it. If that
                        // also fails, the queries below throw and the inner catch logs the error.
                        if (oConnection.State != ConnectionState.Open)
                            InitializeDB();

                        try
                        {
                            List<STRUCT_MASTER.CMT_USER_ACCOUNT_SNAP> lsts_User_Balance;
                            String sSelectQuery;
                            String sInsertQuery;
                            STRUCT_MASTER.CMT_USER_ACCOUNT_SNAP oUser_Snap;

                            // All user rows are collected into this list before any insert runs,
                            // so the reader is closed before insert commands use the same
                            // connection.
                            lsts_User_Balance = new List<STRUCT_MASTER.CMT_USER_ACCOUNT_SNAP>();

                            sSelectQuery = "SELECT LoginId, Account, Balance, Pending FROM tbl_User_Account_Lmt with (nolock) order by LoginId asc ";
                            
                            using (SqlCommand oCommand = new SqlCommand(sSelectQuery, oConnection))
                            {
                                using (SqlDataReader reader = oCommand.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Rows with a null LoginId are skipped, and only that
                                        // first column is null-checked before conversion.
                                        if (!reader.IsDBNull(0))
                                        {
                                            oUser_Snap = new STRUCT_MASTER.CMT_USER_ACCOUNT_SNAP();
                                            // LoginId from the account-limit table becomes the
                                            // snapshot's Profile column.
                                            oUser_Snap.Profile = Convert.ToInt32(reader.GetValue(0));
                                            oUser_Snap.Account = Convert.ToString(reader.GetValue(1));
                                            oUser_Snap.Balance = Convert.ToDouble(reader.GetValue(2));
                                            oUser_Snap.Pending = Convert.ToDouble(reader.GetValue(3));
                                            // Min and Max start at the current balance. Only a
                                            // positive balance asks
                                            // CREATE_STAT_MIN_MAX_USR_BALANCE for values, passing
                                            // account, balance and snapshot time, so a zero or
                                            // negative balance keeps Min = Max = Balance.
                                            oUser_Snap.Min = oUser_Snap.Balance;
                                            oUser_Snap.Max = oUser_Snap.Balance;

                                            if (oUser_Snap.Balance > 0)
                                            {
                                                STRUCT_MASTER.CMT_STAT_BALANCE obj;

                                                obj = CREATE_STAT_MIN_MAX_USR_BALANCE(oUser_Snap.Account, oUser_Snap.Balance, Snapshot_TM);

                                                oUser_Snap.Min = obj.Min;
                                                oUser_Snap.Max = obj.Max;
                                            }

                                            lsts_User_Balance.Add(oUser_Snap);
                                        }

                                    }
                                }
                            }

                            sInsertQuery = "Insert into tbl_WLT_User_Bal_Snap ([Profile], [Account], [Timestamp], [Balance], [Pending], Min_Bal, Max_Bal ) values (@Profile, @Account, @Timestamp, @Balance, @Pending, @Min_Bal, @Max_Bal )";

                            // Each collected user gets one insert with its own command. An
                            // exception on any row jumps to the catch, so the remaining users and
                            // the admin snapshot are not written in this pass.
                            for (int i = 0; i < lsts_User_Balance.Count; i++)
                            {
                                STRUCT_MASTER.CMT_USER_ACCOUNT_SNAP ouser;
                                ouser = (STRUCT_MASTER.CMT_USER_ACCOUNT_SNAP)lsts_User_Balance[i];

                                using (SqlCommand oCommand = new SqlCommand(sInsertQuery, oConnection))
                                {
                                    oCommand.Parameters.Add("@Profile", ouser.Profile);
                                    oCommand.Parameters.Add("@Account", ouser.Account);
                                    oCommand.Parameters.Add("@Timestamp", Snapshot_TM);
                                    oCommand.Parameters.Add("@Balance", ouser.Balance);
                                    oCommand.Parameters.Add("@Pending", ouser.Pending);
                                    oCommand.Parameters.Add("@Min_Bal", ouser.Min);
                                    oCommand.Parameters.Add("@Max_Bal", ouser.Max);

                                    oCommand.ExecuteNonQuery();
                                }
                            }

                            // Admin balances follow the same order: read everything first, then
                            // insert. Admin rows have no min or max columns.
                            List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO> lsts_Adm_Balance;

                            lsts_Adm_Balance = new List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO>();

                            sSelectQuery = "select [Tag], [Currency], [Balance], [Pending] from tbl_WLT_Adm_Account with (nolock) ";

                            using (SqlCommand oCommand = new SqlCommand(sSelectQuery, oConnection))
                            {
                                using (SqlDataReader reader = oCommand.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO oBalance;

                                        // A null Tag skips the row, the same way a null LoginId
                                        // does for users.
                                        if (!reader.IsDBNull(0))
                                        {
                                            oBalance = new STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO();

                                            oBalance.Tag = Convert.ToString(reader.GetValue(0));
                                            oBalance.Currency = Convert.ToString(reader.GetValue(1));
                                            oBalance.Balance = Convert.ToDouble(reader.GetValue(2));
                                            oBalance.Pending = Convert.ToDouble(reader.GetValue(3));

                                            lsts_Adm_Balance.Add(oBalance);
                                        }
                                    }
                                }
                            }

                            // Admin snapshot rows reuse the user pass's Snapshot_TM, so user and
                            // admin rows from one pass share a timestamp.
                            sInsertQuery = "Insert into tbl_WLT_Adm_Snap_TM ([Tag], [Currency], [Timestamp], [Balance], [Pending] ) values (@Tag, @Currency, @Timestamp, @Balance, @Pending )";

                            for (int i = 0; i < lsts_Adm_Balance.Count; i++)
                            {
                                STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO ouser;
                                ouser = (STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO)lsts_Adm_Balance[i];

                                using (SqlCommand oCommand = new SqlCommand(sInsertQuery, oConnection))
                                {
                                    oCommand.Parameters.Add("@Tag", ouser.Tag);
                                    oCommand.Parameters.Add("@Currency", ouser.Currency);
                                    oCommand.Parameters.Add("@Timestamp", Snapshot_TM);
                                    oCommand.Parameters.Add("@Balance", ouser.Balance);
                                    oCommand.Parameters.Add("@Pending", ouser.Pending);
                                    oCommand.ExecuteNonQuery();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed snapshot is logged and still followed by the five-minute
                            // pause below. By then the UTC date has moved on, so the pass is not
                            // retried until the next day's target time.
                            oLogMsg.logMsg("PROCESS_ACCOUNT_SNAP: Snap created " + ex.Message.ToString(), LogItemSeverity.ERROR);
                        }

                        // Five times the one-minute interval, i.e. 300000 ms. This keeps the clock
                        // past midnight UTC before the next check.
                        Thread.Sleep(Sleep * 5);
                    }
                }
                catch (Exception ex)
                {
                    // The outer catch covers the time check and the reconnect. The loop carries on
                    // after the regular one-minute sleep.
                    oLogMsg.logMsg("PROCESS_ACCOUNT_SNAP " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(Sleep);
            }

        }

        #region Initialization


        /// <summary>
        /// Returns the current records for every account listed under a profile. Each record is
        /// read back from ht_User_Account_Info by account, so the values stored by the latest load
        /// win over the copy held in the profile list. Accounts missing from that table are
        /// skipped, and an unknown profile yields an empty list.
        /// </summary>
        public List<STRUCT_MASTER.CMT_USER_ACCOUNT_INFO> GET_USER_ACCOUNT_BY_ID(int Profile)
        {
            List<STRUCT_MASTER.CMT_USER_ACCOUNT_INFO> lsto_Accounts;

            lsto_Accounts = new List<STRUCT_MASTER.CMT_USER_ACCOUNT_INFO>();

            try
            {
                // Hashtable keys compare boxed values by type, so Profile must match the numeric
                // type the loaders stored as the key.
                if (this.ht_User_Account_BY_ID.Contains(Profile))
                {
                    ArrayList Accounts_Info;

                    Accounts_Info = (ArrayList)this.ht_User_Account_BY_ID[Profile];

                    for (int i = 0; i < Accounts_Info.Count; i++)
                    {
                        STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oInfo;

                        oInfo = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)Accounts_Info[i];

                        if (ht_User_Account_Info.Contains(oInfo.Account))
                        {
                            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oInfo2;

                            oInfo2 = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oInfo.Account];

                            lsto_Accounts.Add(oInfo2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_ACCOUNT_BY_ID " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return lsto_Accounts;
        }


        /// <summary>
        /// Finds the account of a profile whose stored Tag equals the uppercased Tag argument, so
        /// stored tags only match if they are already uppercase. The loop does not stop at a match:
        /// when several entries share the tag, the last one present in ht_User_Account_Info is
        /// returned. With no match, a new empty CMT_USER_ACCOUNT_INFO comes back. A null Tag throws
        /// inside the try and is logged.
        /// </summary>
        public STRUCT_MASTER.CMT_USER_ACCOUNT_INFO GET_USER_ACCOUNT_BY_TAG(int Profile, string Tag)
        {
            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oAccount;

            oAccount = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO();

            try
            {
                if (this.ht_User_Account_BY_ID.Contains(Profile))
                {
                    ArrayList Accounts_Info;

                    Accounts_Info = (ArrayList)this.ht_User_Account_BY_ID[Profile];

                    for (int i = 0; i < Accounts_Info.Count; i++)
                    {
                        STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oInfo;

                        oInfo = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)Accounts_Info[i];

                        if (oInfo.Tag == Tag.ToUpper())
                        {
                            if (ht_User_Account_Info.Contains(oInfo.Account))
                            {
                                oAccount = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)ht_User_Account_Info[oInfo.Account];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_ACCOUNT_BY_TAG " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oAccount;
        }

        /// <summary>
        /// Loads one snapshot user's accounts. Each CMT_USER_RISK_LMT row becomes a
        /// CMT_USER_ACCOUNT_INFO that carries the row's balance, pending, account, currency and
        /// tag, plus the user's LoginID as Profile and the user's email. The risk row's own Profile
        /// goes into Login.
        /// </summary>
        public void INITIALIAZE_CLIENT_INDI(STRUCT_MASTER.CMT_USER_INFO_SNAP oUserObj)
        {
            try
            {
                STRUCT_MASTER.CMT_ADM_PARAM_FILTER ofilter;

                ofilter = new STRUCT_MASTER.CMT_ADM_PARAM_FILTER();
                // Empty Key and Currency are passed with the profile in the filter for
                // GET_USER_RISK_BY_CURR.
                ofilter.Profile = oUserObj.LoginID;
                ofilter.Key = "";
                ofilter.Currency = "";

                List<STRUCT_MASTER.CMT_USER_RISK_LMT> ousr_Rsk;

                ousr_Rsk = GET_USER_RISK_BY_CURR(ofilter);

                for (int i = 0; i < ousr_Rsk.Count; i++)
                {
                    STRUCT_MASTER.CMT_USER_RISK_LMT olmt;

                    olmt = ousr_Rsk[i];

                    STRUCT_MASTER.CMT_USER_ACCOUNT_INFO ouser_Acs;

                    ouser_Acs = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO();
                    ouser_Acs.Balance = olmt.Balance;
                    ouser_Acs.Pending = olmt.Pending;
                    ouser_Acs.Account = olmt.AccountID;
                    ouser_Acs.Currency = olmt.Curr;
                    ouser_Acs.Login = olmt.Profile;
                    ouser_Acs.Profile = oUserObj.LoginID;
                    ouser_Acs.Email = oUserObj.Email;
                    ouser_Acs.Tag = olmt.Tag;

                    // The account-keyed tables are upserted, so reloading a user replaces the info
                    // and risk entries for each of its accounts.
                    if (!ht_User_Account_Info.Contains(ouser_Acs.Account))
                        ht_User_Account_Info.Add(ouser_Acs.Account, ouser_Acs);
                    else
                        ht_User_Account_Info[ouser_Acs.Account] = ouser_Acs;

                    // The raw risk-limit row is kept beside the account info, under the same
                    // account key.
                    if (!ht_User_Account_Rsk.Contains(ouser_Acs.Account))
                        ht_User_Account_Rsk.Add(ouser_Acs.Account, olmt);
                    else
                        ht_User_Account_Rsk[ouser_Acs.Account] = olmt;


                    string sEmail;

                    // The email is uppercased, so the email table is keyed case-insensitively as
                    // long as lookups uppercase their key too. A null email throws here, after the
                    // info and risk entries for this account have been stored.
                    sEmail = oUserObj.Email.ToUpper();

                    // The email and profile lists are only appended to and never cleared. Loading
                    // the same user twice therefore leaves two entries per account in them, while
                    // the account-keyed tables keep one.
                    if (!ht_User_Accounts.Contains(sEmail))
                    {
                        ArrayList Accounts_Info;

                        Accounts_Info = new ArrayList();
                        Accounts_Info.Add(ouser_Acs);

                        ht_User_Accounts.Add(sEmail, Accounts_Info);
                    }
                    else
                    {
                        ArrayList Account_Info;

                        Account_Info = (ArrayList)ht_User_Accounts[sEmail];
                        Account_Info.Add(ouser_Acs);

                        ht_User_Accounts[sEmail] = Account_Info;

                    }

                    // The profile list key is the boxed Profile value, and lookups must use the
                    // same numeric type to find it.
                    if (!ht_User_Account_BY_ID.Contains(ouser_Acs.Profile))
                    {
                        ArrayList Accounts_Info;

                        Accounts_Info = new ArrayList();
                        Accounts_Info.Add(ouser_Acs);

                        ht_User_Account_BY_ID.Add(ouser_Acs.Profile, Accounts_Info);
                    }
                    else
                    {
                        ArrayList Account_Info;

                        Account_Info = (ArrayList)ht_User_Account_BY_ID[ouser_Acs.Profile];
                        Account_Info.Add(ouser_Acs);

                        ht_User_Account_BY_ID[ouser_Acs.Profile] = Account_Info;

                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIALIAZE_CLIENT_INDI " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }
        /// <summary>
        /// Stores the caller's table itself as ht_Wallet_Users, not a copy, and loads each
        /// CMT_USER_INFO_SNAP through INITIALIAZE_CLIENT_INDI. That method logs its own failures,
        /// so one bad user does not stop the others or the admin reload.
        /// </summary>
        public void INITIALIAZE_CLIENT(Hashtable ht_Users)
        {
            try
            {
                ht_Wallet_Users = ht_Users;

                foreach (DictionaryEntry de in this.ht_Wallet_Users)
                {
                    STRUCT_MASTER.CMT_USER_INFO_SNAP oUserObj;

                    oUserObj = (STRUCT_MASTER.CMT_USER_INFO_SNAP)de.Value;

                    INITIALIAZE_CLIENT_INDI(oUserObj);

                    Thread.Sleep(1);
                }

                // Admin accounts from GET_ADM_CURRENT_BY_CURR are upserted under Tag + "_" +
                // Currency. For example, Tag "A" with Currency "USD" gives the key "A_USD", and a
                // later row with the same pair replaces the earlier one.
                List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO> lstadm_Accounts;

                lstadm_Accounts = GET_ADM_CURRENT_BY_CURR();

                for (int i = 0; i < lstadm_Accounts.Count; i++)
                {
                    STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO oAdminInfo;

                    oAdminInfo = lstadm_Accounts[i];

                    string sadm_Key;

                    sadm_Key = oAdminInfo.Tag + "_" + oAdminInfo.Currency;

                    if (!ht_Adm_Account_Info.Contains(sadm_Key))
                        ht_Adm_Account_Info.Add(sadm_Key, oAdminInfo);
                    else
                        ht_Adm_Account_Info[sadm_Key] = oAdminInfo;
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIALIAZE_CLIENT " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }
        /// <summary>
        /// Loads a single CMT_USER_INFO the same way INITIALIAZE_CLIENT_INDI loads a snapshot user,
        /// but takes the email from oContact and reopens the connection first. It also refreshes
        /// every admin account, so each single-user load repeats the full admin reload. A null user
        /// returns before any table is touched.
        /// </summary>
        public void INITIAL_WALLET_USER(STRUCT_MASTER.CMT_USER_INFO oUserObj)
        {
            try
            {
                if (oUserObj == null) return;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                STRUCT_MASTER.CMT_ADM_PARAM_FILTER ofilter;

                ofilter = new STRUCT_MASTER.CMT_ADM_PARAM_FILTER();
                ofilter.Profile = oUserObj.LoginID;
                ofilter.Key = "";
                ofilter.Currency = "";

                List<STRUCT_MASTER.CMT_USER_RISK_LMT> ousr_Rsk;

                ousr_Rsk = GET_USER_RISK_BY_CURR(ofilter);

                for (int j = 0; j < ousr_Rsk.Count; j++)
                {
                    STRUCT_MASTER.CMT_USER_RISK_LMT olmt;

                    olmt = ousr_Rsk[j];

                    STRUCT_MASTER.CMT_USER_ACCOUNT_INFO ouser_Acs;

                    ouser_Acs = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO();
                    ouser_Acs.Balance = olmt.Balance;
                    ouser_Acs.Pending = olmt.Pending;
                    ouser_Acs.Account = olmt.AccountID;
                    ouser_Acs.Currency = olmt.Curr;
                    ouser_Acs.Login = olmt.Profile;
                    ouser_Acs.Profile = oUserObj.LoginID;
                    ouser_Acs.Email = oUserObj.oContact.Email;
                    ouser_Acs.Tag = olmt.Tag;

                    if (!ht_User_Account_Info.Contains(ouser_Acs.Account))
                        ht_User_Account_Info.Add(ouser_Acs.Account, ouser_Acs);
                    else
                        ht_User_Account_Info[ouser_Acs.Account] = ouser_Acs;

                    if (!ht_User_Account_Rsk.Contains(ouser_Acs.Account))
                        ht_User_Account_Rsk.Add(ouser_Acs.Account, olmt);
                    else
                        ht_User_Account_Rsk[ouser_Acs.Account] = olmt;


                    string sEmail;

                    // A null oContact or email throws at this point. The info and risk entries for
                    // the account are already stored, but the email and profile lists never
                    // receive it, and the admin reload is skipped.
                    sEmail = oUserObj.oContact.Email.ToUpper();

                    if (!ht_User_Accounts.Contains(sEmail))
                    {
                        ArrayList Accounts_Info;

                        Accounts_Info = new ArrayList();
                        Accounts_Info.Add(ouser_Acs);

                        ht_User_Accounts.Add(sEmail, Accounts_Info);
                    }
                    else
                    {
                        ArrayList Account_Info;

                        Account_Info = (ArrayList)ht_User_Accounts[sEmail];
                        Account_Info.Add(ouser_Acs);

                        ht_User_Accounts[sEmail] = Account_Info;

                    }

                    if (!ht_User_Account_BY_ID.Contains(ouser_Acs.Profile))
                    {
                        ArrayList Accounts_Info;

                        Accounts_Info = new ArrayList();
                        Accounts_Info.Add(ouser_Acs);

                        ht_User_Account_BY_ID.Add(ouser_Acs.Profile, Accounts_Info);
                    }
                    else
                    {
                        ArrayList Account_Info;

                        Account_Info = (ArrayList)ht_User_Account_BY_ID[ouser_Acs.Profile];
                        Account_Info.Add(ouser_Acs);

                        ht_User_Account_BY_ID[ouser_Acs.Profile] = Account_Info;

                    }
                }


                List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO> lstadm_Accounts;

                lstadm_Accounts = GET_ADM_CURRENT_BY_CURR();

                for (int i = 0; i < lstadm_Accounts.Count; i++)
                {
                    STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO oAdminInfo;

                    oAdminInfo = lstadm_Accounts[i];

                    string sadm_Key;

                    sadm_Key = oAdminInfo.Tag + "_" + oAdminInfo.Currency;

                    if (!ht_Adm_Account_Info.Contains(sadm_Key))
                        ht_Adm_Account_Info.Add(sadm_Key, oAdminInfo);
                    else
                        ht_Adm_Account_Info[sadm_Key] = oAdminInfo;
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INTIAL_WALLET_SINGLE " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }

        /// <summary>
        /// Picks one account for a profile. If the profile has exactly one account, that account is
        /// returned whatever Wallet holds. If it has several, the first one whose Account equals
        /// Wallet ignoring case is returned. An empty Wallet with several accounts, no match, or an
        /// unknown profile returns a new empty record. The entry comes from the profile list, so it
        /// holds balances as of the load that added it.
        /// </summary>
        public STRUCT_MASTER.CMT_USER_ACCOUNT_INFO GET_USER_ACCOUNT_BY_ACCOUNT(long Profile, string Wallet)
        {
            STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oAcount;

            oAcount = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO();

            try
            {
                // The table is keyed by the boxed int profile, so the long is cast before the lookup.
                if (this.ht_User_Account_BY_ID.Contains((int)Profile))
                {
                    ArrayList Accounts_Info;

                    Accounts_Info = (ArrayList)this.ht_User_Account_BY_ID[(int)Profile];

                    if (Accounts_Info.Count == 1)
                    {
                        oAcount = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)Accounts_Info[0];
                    }
                    else
                    {

                        // A null Wallet throws here and is logged; the empty record is returned.
                        if (Wallet.Length > 0)
                        {
                            if (Accounts_Info.Count > 1)
                            {
                                for (int i = 0; i < Accounts_Info.Count; i++)
                                {
                                    STRUCT_MASTER.CMT_USER_ACCOUNT_INFO oInfo;

                                    oInfo = (STRUCT_MASTER.CMT_USER_ACCOUNT_INFO)Accounts_Info[i];

                                    if (oInfo.Account.ToUpper() == Wallet.ToUpper())
                                    {
                                        oAcount = oInfo;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_USER_ACCOUNT_BY_ACCOUNT " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oAcount;
        }

        /// <summary>
        /// Adds a user to ht_Wallet_Users under LoginID only when that key is absent, so an
        /// existing entry is kept. No account tables are built. A null user throws inside the try
        /// and is logged.
        /// </summary>
        public void INITIAL_WALLET_PR_INDI(STRUCT_MASTER.CMT_USER_INFO oUserObj)
        {
            try
            {
                if (!ht_Wallet_Users.Contains(oUserObj.LoginID))
                    this.ht_Wallet_Users.Add(oUserObj.LoginID, oUserObj);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIAL_WALLET_PR_INDI " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }
        /// <summary>
        /// Performs the same per-user load as INITIAL_WALLET_USER, inline, for every CMT_USER_INFO
        /// in the caller's table, followed by one admin reload. A single try wraps the whole loop,
        /// so an exception on any user stops the remaining users and skips the admin reload.
        /// </summary>
        public void INITIAL_WALLET_PR(Hashtable ht_Users)
        {
            try
            {
                // Stores the caller's table itself, so later INITIAL_WALLET_PR_INDI calls add
                // users to that same object.
                ht_Wallet_Users = ht_Users;

                foreach (DictionaryEntry de in this.ht_Wallet_Users)
                {
                    STRUCT_MASTER.CMT_USER_INFO oUserObj;

                    oUserObj = (STRUCT_MASTER.CMT_USER_INFO)de.Value;

                    STRUCT_MASTER.CMT_ADM_PARAM_FILTER ofilter;

                    ofilter = new STRUCT_MASTER.CMT_ADM_PARAM_FILTER();
                    ofilter.Profile = oUserObj.LoginID;
                    ofilter.Key = "";
                    ofilter.Currency = "";

                    List<STRUCT_MASTER.CMT_USER_RISK_LMT> ousr_Rsk;

                    ousr_Rsk = GET_USER_RISK_BY_CURR(ofilter);

                    for (int i = 0; i < ousr_Rsk.Count; i++)
                    {
                        STRUCT_MASTER.CMT_USER_RISK_LMT olmt;

                        olmt = ousr_Rsk[i];

                        STRUCT_MASTER.CMT_USER_ACCOUNT_INFO ouser_Acs;

                        ouser_Acs = new STRUCT_MASTER.CMT_USER_ACCOUNT_INFO();
                        ouser_Acs.Balance = olmt.Balance;
                        ouser_Acs.Pending = olmt.Pending;
                        ouser_Acs.Account = olmt.AccountID;
                        ouser_Acs.Currency = olmt.Curr;
                        ouser_Acs.Login = olmt.Profile;
                        ouser_Acs.Profile = oUserObj.LoginID;
                        ouser_Acs.Email = oUserObj.oContact.Email;
                        ouser_Acs.Tag = olmt.Tag;

                        if (!ht_User_Account_Info.Contains(ouser_Acs.Account))
                            ht_User_Account_Info.Add(ouser_Acs.Account, ouser_Acs);
                        else
                            ht_User_Account_Info[ouser_Acs.Account] = ouser_Acs;

                        if (!ht_User_Account_Rsk.Contains(ouser_Acs.Account))
                            ht_User_Account_Rsk.Add(ouser_Acs.Account, olmt);
                        else
                            ht_User_Account_Rsk[ouser_Acs.Account] = olmt;


                        string sEmail;

                        // A user with a null contact or email throws here and ends the whole load
                        // at that point.
                        sEmail = oUserObj.oContact.Email.ToUpper();

                        if (!ht_User_Accounts.Contains(sEmail))
                        {
                            ArrayList Accounts_Info;

                            Accounts_Info = new ArrayList();
                            Accounts_Info.Add(ouser_Acs);

                            ht_User_Accounts.Add(sEmail, Accounts_Info);
                        }
                        else
                        {
                            ArrayList Account_Info;

                            Account_Info = (ArrayList)ht_User_Accounts[sEmail];
                            Account_Info.Add(ouser_Acs);

                            ht_User_Accounts[sEmail] = Account_Info;

                        }

                        if (!ht_User_Account_BY_ID.Contains(ouser_Acs.Profile))
                        {
                            ArrayList Accounts_Info;

                            Accounts_Info = new ArrayList();
                            Accounts_Info.Add(ouser_Acs);

                            ht_User_Account_BY_ID.Add(ouser_Acs.Profile, Accounts_Info);
                        }
                        else
                        {
                            ArrayList Account_Info;

                            Account_Info = (ArrayList)ht_User_Account_BY_ID[ouser_Acs.Profile];
                            Account_Info.Add(ouser_Acs);

                            ht_User_Account_BY_ID[ouser_Acs.Profile] = Account_Info;

                        }
                    }
                }

                List<STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO> lstadm_Accounts;

                lstadm_Accounts = GET_ADM_CURRENT_BY_CURR();

                for (int i = 0; i < lstadm_Accounts.Count; i++)
                {
                    STRUCT_MASTER.CMT_ADM_ACCOUNT_INFO oAdminInfo;

                    oAdminInfo = lstadm_Accounts[i];

                    string sadm_Key;

                    // Uses the same Tag + "_" + Currency key as the other loaders, so all three
                    // keep ht_Adm_Account_Info consistent.
                    sadm_Key = oAdminInfo.Tag + "_" + oAdminInfo.Currency;

                    if (!ht_Adm_Account_Info.Contains(sadm_Key))
                        ht_Adm_Account_Info.Add(sadm_Key, oAdminInfo);
                    else
                        ht_Adm_Account_Info[sadm_Key] = oAdminInfo;
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIAL_WALLET_PR " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

        }


        #endregion

        /// <summary>
        /// Builds a reference string from the milliseconds elapsed between dtConstant and the
        /// current UTC time, followed by the Constant_Trade counter. For example, 123456789 ms with
        /// a counter of 1000 gives "1234567891000". A failure is logged and the reference keeps its
        /// initial value.
        /// </summary>
        string GET_TRANS_REFERENCE()
        {
            string sReference;
            sReference = "";

            try
            {
                DateTime TimeStamp;
                TimeStamp = DateTime.Now.ToUniversalTime();
                TimeSpan tsTimeDifference = TimeStamp - dtConstant;
                long l = (long)tsTimeDifference.TotalMilliseconds;

                string sconstant;

                sconstant = l.ToString() + this.Constant_Trade.ToString();

                sReference = sconstant;

                // The counter advances after use and resets to 1000 when it reaches 9901. Once it
                // is in that range, each reference therefore ends in four digits cycling from 1000
                // to 9900.
                Constant_Trade = Constant_Trade + 1;

                if (Constant_Trade > 9900)
                    Constant_Trade = 1000;
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REFERENCE: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return sReference;
        }

        /// <summary>
        /// Reads the country settings and the first misc settings row into a new CMT_SETTINGS. Both
        /// nested objects are created before the try, so even after a logged failure the caller
        /// gets a non-null country list and URL config, possibly only partly filled.
        /// </summary>
        public STRUCT_MASTER.CMT_SETTINGS GET_SETTINGS()
        {
            STRUCT_MASTER.CMT_SETTINGS oSettings;

            oSettings = new STRUCT_MASTER.CMT_SETTINGS();

            oSettings.lstCountry = new List<STRUCT_MASTER.CMT_SETTING_COUNTRY>();
            oSettings.oURL_Config = new STRUCT_MASTER.CMT_SETTINGS_URL_CONFIG();

            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                String sQuery;
                sQuery = "Select [Country], [Currency], [Status_Login], [Status_KYC] from tbl_Settings_Country with (nolock)";

                using (SqlCommand oCommand = new SqlCommand(sQuery, oConnection))
                {
                    using (SqlDataReader reader = oCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                STRUCT_MASTER.CMT_SETTING_COUNTRY oCountry;

                                oCountry = new STRUCT_MASTER.CMT_SETTING_COUNTRY();
                                oCountry.lstCurrency = new List<string>();

                                oCountry.Country = Convert.ToString(reader.GetValue(0));

                                string[] sCurr;

                                // The Currency column holds a comma-separated list, and each piece
                                // is kept exactly as written. For example, "USD, EUR" gives "USD"
                                // and " EUR", keeping the leading space.
                                sCurr = Convert.ToString(reader.GetValue(1)).Split(',');

                                if (sCurr.Length > 0)
                                {
                                    for (int i = 0; i < sCurr.Length; i++)
                                    {
                                        string sval = sCurr[i];

                                        oCountry.lstCurrency.Add(sval);
                                    }
                                }

                                // The integer status columns are cast directly to
                                // CMT_ACTIVATION_INITIAL. A number with no named member is kept as
                                // an unnamed enum value rather than raising an error.
                                oCountry.oLogin = (STRUCT_MASTER.CMT_ACTIVATION_INITIAL)Convert.ToInt32(reader.GetValue(2));
                                oCountry.oKYC = (STRUCT_MASTER.CMT_ACTIVATION_INITIAL)Convert.ToInt32(reader.GetValue(3));

                                oSettings.lstCountry.Add(oCountry);
                            }
                        }
                    }
                }

                String sQuery_misc;
                sQuery_misc = "select ResetURL, Fee_Source from tbl_Settings_Misc with (nolock)";

                using (SqlCommand oCommand_misc = new SqlCommand(sQuery_misc, oConnection))
                {
                    using (SqlDataReader reader_misc = oCommand_misc.ExecuteReader())
                    {
                        // Only the first row is read, and only when ResetURL is not null. In that
                        // case Fee_Source is converted to an int for WL_Source_Sender_Receipt.
                        if (reader_misc.Read())
                        {
                            if (!reader_misc.IsDBNull(0))
                            {
                                oSettings.oURL_Config.URL_Reset = Convert.ToString(reader_misc.GetValue(0));
                                oSettings.oURL_Config.WL_Source_Sender_Receipt = Convert.ToInt32(reader_misc.GetValue(1));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_SETTINGS " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return oSettings;
        }



        /// <summary>
        /// Replaces oConnection with a new connection opened from connString. If Open fails, the
        /// error is logged and oConnection holds the new unopened connection, so the next caller's
        /// state check tries again.
        /// </summary>
        void InitializeDB()
        {
            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("InitializeDB: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }

        /// <summary>
        /// Generates a numeric account number from local time in the form MMddHHmmss followed by
        /// Count. Count is raised once before the digits are built and once after, so consecutive
        /// calls append values two apart. For example, Count 0 on 7 March at 09:05:02 gives
        /// "0307090502" + "1", which parses to 3070905021 because the leading zero drops, and
        /// leaves Count at 2. A failure returns 0.
        /// </summary>
        long GET_ACCOUNT()
        {
            long lAccount;
            lAccount = 0;

            try
            {
                Count = Count + 1;

                String dd;

                int Mon;

                Mon = DateTime.Now.Month;

                dd = Mon.ToString();

                // Each time part is padded to two digits, so the prefix is always ten characters
                // before Count is appended.
                if (dd.Length == 1) dd = "0" + dd;

                int DY;
                int HR;
                int MIN;

                string ssDY;
                string ssHR;
                string ssMIN;
                string ssSC;

                DY = DateTime.Now.Day;

                ssDY = DY.ToString();

                if (ssDY.Length == 1) ssDY = "0" + ssDY;

                HR = DateTime.Now.Hour;

                ssHR = HR.ToString();

                if (ssHR.Length == 1) ssHR = "0" + ssHR;

                MIN = DateTime.Now.Minute;

                ssMIN = MIN.ToString();

                if (ssMIN.Length == 1) ssMIN = "0" + ssMIN;

                int SEC;

                SEC = DateTime.Now.Second;

                ssSC = SEC.ToString();

                if (ssSC.Length == 1) ssSC = "0" + ssSC;

                string sAcc;

                sAcc = dd + ssDY + ssHR + ssMIN + ssSC + this.Count.ToString();

                Count = Count + 1;

                lAccount = Convert.ToInt64(sAcc);

                // Pausing just over a second means the next sequential call reads a later clock
                // second, so its time prefix differs from this one.
                Thread.Sleep(1009);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_ACCOUNT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return lAccount;
        }

        /// <summary>
        /// Counts the rows in tbl_Adm_AccountType marked [Default] = 1. It returns false when there
        /// is at least one such row and true when there are none. A failed query is logged and also
        /// returns true.
        /// </summary>
        bool VALIDATE_ACCOUNT_TYPE_DEF()
        {
            bool IsOK;
            IsOK = true;

            try
            {
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int iValidateActTypes;

                iValidateActTypes = 0;

                String sQuery;
                sQuery = "Select count(*) from tbl_Adm_AccountType where [Default] = 1 ";

                using (SqlCommand oCommand = new SqlCommand(sQuery, oConnection))
                {
                    using (SqlDataReader reader = oCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                iValidateActTypes = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }

                if (iValidateActTypes > 0)
                    IsOK = false;
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("VALIDATE_ACCOUNT_TYPE_DEF " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return IsOK;
        }
    }


}
