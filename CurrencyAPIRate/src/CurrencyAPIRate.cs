/*
 * Polls exchange-rate HTTP sources on background threads and stores each quote both in SQL Server
 * and in in-memory Hashtables. It also derives reverse-pair rates and marked-up bid/ask values per
 * currency. The constructor opens one connection, loads pair mappings from tbl_Curr_DeriveSymbol
 * and sources from tbl_Curr_Source, then starts one poller per source. Each poll deserializes a
 * JSON response and passes every currency to MANAGER_QUOTE_HT. That method upserts
 * tbl_Curr_Master, refreshes ht_Master_Quote and the reverse pair, then calls CALC_RATE_BY_BASE to
 * fill ht_Realtm_Quote. The public methods read these tables or change markups, pair mappings and
 * which source is enabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Collections;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using static System.Net.Mime.MediaTypeNames;
using System.Security.Policy;
using Newtonsoft.Json;
using System.Linq;

namespace CurrencyAPIRate
{
    /// <summary>
    /// One SqlConnection and a set of Hashtables are shared by the constructing thread and every
    /// poller; oQuoteLock is taken on the quote-writing path in MANAGER_QUOTE_HT and
    /// CALC_RATE_BY_BASE.
    /// </summary>
    public class CurrencyAPIRate
    {
        /// <summary>
        /// Stays empty when the config has no DataSource; in that case no SqlConnection is ever
        /// created.
        /// </summary>
        string connString = "";
        /// <summary>
        /// Every query in the class uses this one connection; each caller that finds it not Open
        /// asks InitializeDB for a fresh one.
        /// </summary>
        SqlConnection oConnection = null;
        // The source threads take turns on the connection and the quote tables.
        readonly object oQuoteLock = new object();
        /// <summary>
        /// Maps a source ID to an inner Hashtable of pair string to RATE_SYMBOL; only
        /// MANAGER_QUOTE_HT touches it, inside oQuoteLock.
        /// </summary>
        System.Collections.Hashtable ht_Source_Quote = new System.Collections.Hashtable();
        LoggerNxLib.LoggerNxLib oLogMsg = null;

        /// <summary>
        /// Maps CurrSourceID to RATE_SOURCE; the pollers read a source's status here on every pass
        /// and write back LastScan, and UPDATE_SOURCE_STATUS changes the statuses.
        /// </summary>
        System.Collections.Hashtable ht_Source_Info = new System.Collections.Hashtable();

        /// <summary>
        /// Maps a pair string such as Base + "EUR" to its latest rate as a double, plus inverse
        /// rates stored under mapped source pairs.
        /// </summary>
        System.Collections.Hashtable ht_Master_Quote = new System.Collections.Hashtable();
        /// <summary>
        /// Maps MasterPair to SourcePair; for duplicate MasterPair rows the first one read wins.
        /// </summary>
        System.Collections.Hashtable ht_Master_Source = new System.Collections.Hashtable();
        /// <summary>
        /// Same key as ht_Master_Source but holds the whole MASTER_SYMBOL for GET_BASE_CURR; only
        /// the constructor fills it.
        /// </summary>
        System.Collections.Hashtable ht_Master_Source_ALL = new System.Collections.Hashtable();

        /// <summary>
        /// Maps a currency code, the last three letters of a pair, to the BASE_CURR computed by
        /// CALC_RATE_BY_BASE; a currency appears here only after it has a markup.
        /// </summary>
        System.Collections.Hashtable ht_Realtm_Quote = new System.Collections.Hashtable();

        /// <summary>
        /// Maps a currency code to the BASE_CURR_MARKUP set by ADD_BASE_CURR_MARKUP; a currency
        /// without an entry is never priced into ht_Realtm_Quote.
        /// </summary>
        System.Collections.Hashtable ht_Curr_Markup = new System.Collections.Hashtable();

        /// <summary>
        /// Steps run in a fixed order: logger, connection, pair mappings, then sources and their
        /// threads. Mappings are loaded before any thread starts because MANAGER_QUOTE_HT looks up
        /// ht_Master_Source for reverse quotes. An exception that reaches this level goes to the
        /// console, not the logger.
        /// </summary>
        public CurrencyAPIRate(StructNxLib.DBConfigNxINI oDBConfig, StructNxLib.LoggerNxINI oLoggerINI, string LogFile)
        {
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogFile);

            try
            {

                // Without a DataSource, oConnection stays null. GET_SUB_PAIR and GET_RATE_SOURCE
                // then throw inside their own try blocks and return empty lists, so no poller
                // thread starts.
                if (oDBConfig.DataSource != null)
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = oDBConfig.DataSource;
                    builder.UserID = oDBConfig.UserID;
                    builder.Password = oDBConfig.Password;
                    builder.InitialCatalog = oDBConfig.InitialCataLog;
                    builder.IntegratedSecurity = false;
                    // Seconds Open waits before failing; InitializeDB swallows that failure.
                    builder.ConnectTimeout = 30;
                    // Lets more than one data reader be open at once on the shared connection.
                    builder.MultipleActiveResultSets = true;
                    builder.AsynchronousProcessing = true;

                    connString = builder.ConnectionString;
                    InitializeDB();
                }

                // A row with Symbol X and SymbolMap Y comes back as SourcePair X and MasterPair Y,
                // so the loop below sets ht_Master_Source[Y] = X.
                List<MASTER_SYMBOL> mst_sym = GET_SUB_PAIR();

                for (int i = 0; i < mst_sym.Count; i++)
                {
                    MASTER_SYMBOL zSym = mst_sym[i];

                    if (!ht_Master_Source.Contains(zSym.MasterPair))
                        ht_Master_Source.Add(zSym.MasterPair, zSym.SourcePair);

                    if (!ht_Master_Source_ALL.Contains(zSym.MasterPair))
                        ht_Master_Source_ALL.Add(zSym.MasterPair, zSym);
                }


                List<RATE_SOURCE> lstSource = GET_RATE_SOURCE();

                for (int i = 0; i < lstSource.Count; i++)
                {

                    // Declared inside the loop body, so each delegate captures its own RATE_SOURCE
                    // and not the last one in the list.
                    RATE_SOURCE oRateObj = lstSource[i];

                    // Each source gets a dedicated thread running the poller its Type column names:
                    // GET_EXCHRATEAPI_RATES for EXCHANGE_RATE, GET_OPENRATE_RATES otherwise. The
                    // loop inside never ends, so these threads live for the life of the process.
                    ThreadStart starter = delegate { if (oRateObj.oSourceType == RATE_SOURCE_OPEN_EXCH.EXCHANGE_RATE) GET_EXCHRATEAPI_RATES(oRateObj); else GET_OPENRATE_RATES(oRateObj); };
                    // The pollers are async methods whose Task is discarded. This thread runs each
                    // one only until its first await that does not complete synchronously; after
                    // that the loop continues on thread-pool threads.
                    Thread thread = new Thread(new ThreadStart(starter));

                    // The source is registered before its thread starts: the loop checks
                    // ht_Source_Info before fetching, so its first pass finds the entry.
                    if (!ht_Source_Info.Contains(oRateObj.CurrSourceID))
                        ht_Source_Info.Add(oRateObj.CurrSourceID, oRateObj);
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("CurrencyAPIRate: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// ADD_DEL 1 adds or replaces the markup for Curr, 2 removes it, and any other value does
        /// nothing; Bid and Ask are ignored on removal. A change affects only quotes computed
        /// afterwards. Entries already in ht_Realtm_Quote keep their old values until that
        /// currency's next quote, and removal does not delete them.
        /// </summary>
        public void ADD_BASE_CURR_MARKUP(string Curr, double Bid, double Ask, int ADD_DEL)
        {
            BASE_CURR_MARKUP oMarkup = new BASE_CURR_MARKUP();
            oMarkup.Currency = Curr;
            try
            {
                if (ADD_DEL == 1)
                {
                    oMarkup.Markup_Bid = Bid;
                    oMarkup.Markup_ASK = Ask;

                    if (ht_Curr_Markup.Contains(oMarkup.Currency))
                        ht_Curr_Markup[oMarkup.Currency] = oMarkup;
                    else
                        ht_Curr_Markup.Add(oMarkup.Currency, oMarkup);
                }
                if (ADD_DEL == 2)
                {
                    if (ht_Curr_Markup.Contains(Curr))
                        ht_Curr_Markup.Remove(Curr);
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_BASE_CURR_MARKUP " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
            }
        }
        /// <summary>
        /// Returns one BASE_CURR per currency priced since startup; the list stays empty until a
        /// currency has both a markup and a quote.
        /// </summary>
        public List<BASE_CURR> GET_RATE_BY_BASE()
        {

            List<BASE_CURR> lstBase = new List<BASE_CURR>();

            try
            {
                // Enumerates a shallow copy, so poller threads adding currencies during the loop
                // do not invalidate the enumerator.
                System.Collections.Hashtable ht_Temp = (System.Collections.Hashtable)ht_Realtm_Quote.Clone();


                foreach (System.Collections.DictionaryEntry ctr_Item in ht_Temp)
                {
                    BASE_CURR oBase = (BASE_CURR)ctr_Item.Value;
                    lstBase.Add(oBase);
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_RATE_BY_BASE: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Value);
            }
            return lstBase;

        }

        /// <summary>
        /// Takes the currency from characters 3 to 5 of the pair, so "USDINR" gives "INR"; a pair
        /// shorter than six characters throws and is logged. Bid is Rate minus Markup_Bid and Ask
        /// is Rate plus Markup_ASK, so 83.0 with markups 0.05 and 0.10 gives 82.95 and 83.10.
        /// MANAGER_QUOTE_HT ignores the returned object; results reach callers through
        /// ht_Realtm_Quote.
        /// </summary>
        BASE_CURR CALC_RATE_BY_BASE(string Pair, double Rate)
        {
            BASE_CURR oBase = new BASE_CURR();
            try
            {
                string Curr = Pair.Substring(3, 3);

                if (ht_Curr_Markup.Contains(Curr))
                {
                    BASE_CURR_MARKUP oMarkup = (BASE_CURR_MARKUP)ht_Curr_Markup[Curr];
                    oBase.Currency = Curr;

                    oBase.Base_USD_BID = Rate - oMarkup.Markup_Bid;
                    oBase.Base_USD_ASK = Rate + oMarkup.Markup_ASK;

                    // These keys exist in ht_Master_Quote only after a source whose Base is USD
                    // has published EUR and GBP.
                    string strEUR = "USDEUR";
                    string strGBP = "USDGBP";

                    if (ht_Master_Quote.Contains(strEUR))
                    {
                        double tgEUR = (double)ht_Master_Quote[strEUR];

                        // Cross rate through USD: Rate 83.0 with USDEUR 0.92 gives 83.0 / 0.92 =
                        // 90.217391..., rounded to 90.21739 before the markup is applied.
                        double temp_RateEUR = Rate / tgEUR;
                        temp_RateEUR = Math.Round(temp_RateEUR, 5);

                        oBase.Base_EUR_BID = temp_RateEUR - oMarkup.Markup_Bid;
                        oBase.Base_EUR_ASK = temp_RateEUR + oMarkup.Markup_ASK;
                    }

                    if (ht_Master_Quote.Contains(strGBP))
                    {
                        double tgGBP = (double)ht_Master_Quote[strGBP];
                        // Same division for GBP but without rounding, so 83.0 / 0.79 =
                        // 105.063291...; if GBP has no quote yet, the GBP fields keep what a new
                        // BASE_CURR holds.
                        double temp_RateGBP = Rate / tgGBP;

                        oBase.Base_GBP_BID = temp_RateGBP - oMarkup.Markup_Bid;
                        oBase.Base_GBP_ASK = temp_RateGBP + oMarkup.Markup_ASK;
                    }
                    oLogMsg.logMsg("CALC_RATE_BY_BASE: " + oBase.Currency.ToString() + "," +
                        oBase.Base_GBP_BID.ToString(), StructNxLib.LogItemSeverity.Value);

                    // The shared lock keeps this write from running at the same time as
                    // MANAGER_QUOTE_HT on another source's thread.
                    lock (oQuoteLock)
                    {
                        if (ht_Realtm_Quote.Contains(oBase.Currency))
                            ht_Realtm_Quote[oBase.Currency] = oBase;
                        else
                        {
                            ht_Realtm_Quote.Add(oBase.Currency, oBase);
                        }
                    }

                }
                else
                {
                    oLogMsg.logMsg("CALC_RATE_BY_BASE: No data ", StructNxLib.LogItemSeverity.Value);
                    // The calling poller waits 10 seconds for every unmarked currency in its
                    // response. A pass of fourteen such currencies therefore takes an extra 140
                    // seconds.
                    Thread.Sleep(10000);
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("CALC_RATE_BY_BASE: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Value);
            }
            return oBase;
        }

        /// <summary>
        /// Reads every mapping row. A row with a null Symbol is skipped and a null SymbolMap
        /// becomes an empty string. A null Reverse or ID makes Convert.ToInt32 throw, which ends
        /// the read with the rows gathered so far.
        /// </summary>
        public List<MASTER_SYMBOL> GET_SUB_PAIR()
        {

            List<MASTER_SYMBOL> lstSubMaster = new List<MASTER_SYMBOL>();
            try
            {
                // Reopens a dropped connection; if the reopen fails, ExecuteReader throws and the
                // catch returns what was read.
                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int found = 0;
                string sQuery = "Select Symbol, SymbolMap, Reverse, [ID] from tbl_Curr_DeriveSymbol with (nolock) ";

                using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                {
                    using (SqlDataReader oReader = oCmd.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {
                                MASTER_SYMBOL mst = new MASTER_SYMBOL();
                                mst.SourcePair = Convert.ToString(oReader.GetValue(0));
                                mst.MasterPair = Convert.ToString(oReader.GetValue(1));
                                mst.Reverse = Convert.ToInt32(oReader.GetValue(2));
                                mst.SymbolID = Convert.ToInt32(oReader.GetValue(3));
                                lstSubMaster.Add(mst);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_SUB_PAIR: Database connected ", StructNxLib.LogItemSeverity.Value);
            }
            return lstSubMaster;

        }

        /// <summary>
        /// Result is true once a new mapping is inserted. The row is written the way GET_SUB_PAIR
        /// reads it back (Symbol = SourcePair, SymbolMap = MasterPair), and the duplicate check
        /// matches SymbolMap against MasterPair.
        /// </summary>
        public StructNxLib.Ret_BOOL ADD_SUB_PAIR(MASTER_SYMBOL oMasterSym)
        {
            // Result stays false on null input, when the mapping already exists, and on any
            // database error.
            StructNxLib.Ret_BOOL retObj = new StructNxLib.Ret_BOOL();
            retObj.Result = false;

            try
            {
                if (oMasterSym == null)
                    return retObj;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                int found = 0;
                // Uniqueness is checked on SymbolMap alone, so a second SourcePair for the same
                // MasterPair is not stored.
                string sQuery = "Select count(*) from tbl_Curr_DeriveSymbol with (nolock) where SymbolMap = @SymbolMap ";

                using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                {
                    oCmd.Parameters.Add("@SymbolMap", oMasterSym.MasterPair);

                    using (SqlDataReader oReader = oCmd.ExecuteReader())
                    {
                        if (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                                found = Convert.ToInt32(oReader.GetValue(0));
                        }
                    }
                }

                if (found == 0)
                {
                    string ins_QueryBilling = "Insert into tbl_Curr_DeriveSymbol ( [Symbol], [SymbolMap],[Reverse] ) values (@Symbol, @SymbolMap, @Reverse)";

                    using (SqlCommand ins_oCmdBlng = new SqlCommand(ins_QueryBilling, oConnection))
                    {
                        ins_oCmdBlng.Parameters.Add("@Symbol", oMasterSym.SourcePair);
                        ins_oCmdBlng.Parameters.Add("@SymbolMap", oMasterSym.MasterPair);
                        ins_oCmdBlng.Parameters.Add("@Reverse", oMasterSym.Reverse);
                        ins_oCmdBlng.ExecuteNonQuery();
                        retObj.Result = true;
                    }
                }
                // Runs whether or not a row was inserted, so a mapping already in the table still
                // reaches the in-memory map. ht_Master_Source_ALL is not updated here, so
                // GET_BASE_CURR lists a new mapping only after the constructor runs again.
                if (!ht_Master_Source.Contains(oMasterSym.MasterPair))
                    ht_Master_Source.Add(oMasterSym.MasterPair, oMasterSym.SourcePair);

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("ADD_SUB_PAIR: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Value);
            }
            return retObj;
        }

        /// <summary>
        /// Every call replaces oConnection with a new object. If Open fails, the error is dropped
        /// and the unopened connection stays, so the next caller's State check tries again.
        /// </summary>
        private void InitializeDB()
        {
            try
            {
                oConnection = new SqlConnection(connString);
                oConnection.Open();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Each row with a non-null CurrSourceID becomes one RATE_SOURCE; the constructor starts
        /// one poller per entry in the returned list.
        /// </summary>
        public List<RATE_SOURCE> GET_RATE_SOURCE()
        {

            List<RATE_SOURCE> lstRates = new List<RATE_SOURCE>();
            try
            {


                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                string sQuery = "select [CurrSourceID], [Type], [PriorityIdx], [URL], [Base], [LastScan], [Status] from [dbo].[tbl_Curr_Source] with (nolock)";
                using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                {
                    using (SqlDataReader oReader = oCmd.ExecuteReader())
                    {
                        while (oReader.Read())
                        {
                            if (!oReader.IsDBNull(0))
                            {
                                RATE_SOURCE oRate = new RATE_SOURCE();

                                oRate.CurrSourceID = Convert.ToInt32(oReader.GetValue(0));

                                // The integer is cast straight to the enum, so any Type value
                                // other than EXCHANGE_RATE runs the OPENRATE poller.
                                oRate.oSourceType = (RATE_SOURCE_OPEN_EXCH)Convert.ToInt32(oReader.GetValue(1));
                                oRate.PriorityId = Convert.ToInt32(oReader.GetValue(2));
                                oRate.URL = Convert.ToString(oReader.GetValue(3));
                                oRate.BASE = Convert.ToString(oReader.GetValue(4));

                                // A null LastScan makes Convert.ToDateTime throw, which ends the
                                // read with only the rows before it.
                                DateTime dt = Convert.ToDateTime(oReader.GetValue(5));
                                oRate.LastScan = dt.ToString("yyyy-MM-dd HH:mm:ss");
                                oRate.oStatus = (StructNxLib.ENABLE_DISABLE)Convert.ToInt32(oReader.GetValue(6));

                                lstRates.Add(oRate);
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_RATE_SOURCE: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
            }
            return lstRates;
        }

        /// <summary>
        /// Makes one source the enabled one. In memory every other source is set Disable first.
        /// Then, only when the ID is known, all other rows get Status 0 and the chosen row gets the
        /// requested status, and its cached entry is set Enable. The pollers see the new statuses
        /// on their next pass.
        /// </summary>
        public StructNxLib.Ret_BOOL UPDATE_SOURCE_STATUS(RATE_SOURCE_STATUS oStatus)
        {
            StructNxLib.Ret_BOOL retObj = new StructNxLib.Ret_BOOL();
            retObj.Result = false;
            try
            {
                if (oStatus == null)
                    return retObj;

                if (oConnection.State != ConnectionState.Open)
                    InitializeDB();

                // Iterates a copy because the loop writes back into ht_Source_Info, and setting a
                // value through the indexer bumps the Hashtable's version, which would invalidate
                // an enumerator over that same table.
                System.Collections.Hashtable ht_Temp = (System.Collections.Hashtable)ht_Source_Info.Clone();

                foreach (System.Collections.DictionaryEntry ctr_Item in ht_Temp)
                {
                    RATE_SOURCE oRateItem = (RATE_SOURCE)ctr_Item.Value;
                    if (oRateItem.CurrSourceID != oStatus.CurrSourceID)
                    {
                        oRateItem.oStatus = StructNxLib.ENABLE_DISABLE.Disable;
                        ht_Source_Info[ctr_Item.Key] = oRateItem;
                    }
                }

                if (ht_Source_Info.Contains(oStatus.CurrSourceID))
                {
                    RATE_SOURCE oRateActiveItem = (RATE_SOURCE)ht_Source_Info[oStatus.CurrSourceID];
                    int enable = 0;
                    string upd_QueryBilling1 = "Update tbl_Curr_Source set [Status] = @Status where CurrSourceID <> @CurrSourceID ";

                    using (SqlCommand ins_oCmdBlng = new SqlCommand(upd_QueryBilling1, oConnection))
                    {
                        ins_oCmdBlng.Parameters.Add("@Status", enable);
                        ins_oCmdBlng.Parameters.Add("@CurrSourceID", oStatus.CurrSourceID);
                        ins_oCmdBlng.ExecuteNonQuery();
                    }

                    string upd_QueryBilling = "Update tbl_Curr_Source set [Status] = @Status where CurrSourceID = @CurrSourceID ";

                    using (SqlCommand ins_oCmdBlng = new SqlCommand(upd_QueryBilling, oConnection))
                    {
                        ins_oCmdBlng.Parameters.Add("@Status", (int)oStatus.oStatus);
                        ins_oCmdBlng.Parameters.Add("@CurrSourceID", oStatus.CurrSourceID);
                        ins_oCmdBlng.ExecuteNonQuery();
                        retObj.Result = true;
                        retObj.MSG_USER = "Source updated successfuly ";

                        oRateActiveItem.oStatus = StructNxLib.ENABLE_DISABLE.Enable;
                        ht_Source_Info[oStatus.CurrSourceID] = oRateActiveItem;

                    }
                }

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("UPDATE_SOURCE_STATUS: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Error);
            }
            return retObj;

        }

        /// <summary>
        /// Fetches URL as stored and publishes fourteen currencies as Base + code pairs through
        /// MANAGER_QUOTE_HT, in the order written. USD is copied into the book but not published.
        /// The loop has no exit, so the returned task does not complete.
        /// </summary>
        public async Task<ExchangeRate_OPENRATE> GET_OPENRATE_RATES(RATE_SOURCE oRateObj)
        {
            ExchangeRate_OPENRATE oOrder_Book = new ExchangeRate_OPENRATE();
            oOrder_Book.rates = new SYMBOL_RATES();

            // 1,800,000 ms is 30 minutes between fetches. A disabled source waits twice that, 60
            // minutes, and continue skips the sleep at the bottom of the loop.
            int Sleep1 = 1800000;

            int SourceID = oRateObj.CurrSourceID;

            while (true)
            {
                // A failed fetch is dropped and the source is fetched again after the sleep.
                try
                {

                    // A source missing from ht_Source_Info is not fetched; the loop only sleeps
                    // and checks again.
                    if (ht_Source_Info.Contains(SourceID))
                    {
                        RATE_SOURCE oActiveRateObj = (RATE_SOURCE)ht_Source_Info[SourceID];

                        if (oActiveRateObj.oStatus == StructNxLib.ENABLE_DISABLE.Disable)
                        {
                            Thread.Sleep(Sleep1 * 2);
                            continue;
                        }

                        // URL and Base come from the object the thread started with, and only the
                        // status is read from ht_Source_Info. Changes to URL or Base in the table
                        // therefore take effect only when a new poller is started.
                        string Base = oRateObj.BASE;
                        string baseUrl = oRateObj.URL;

                        using (var httpClient = new HttpClient())
                        {
                            var response = await httpClient.GetAsync(baseUrl);
                            // A non-success status, or a body without rates, throws before any
                            // currency from this pass is published.
                            response.EnsureSuccessStatusCode();

                            var responseBody = await response.Content.ReadAsStringAsync();

                            ExchangeRate_OPENRATE tradeList = JsonConvert.DeserializeObject<ExchangeRate_OPENRATE>(responseBody);

                            oOrder_Book.disclaimer = tradeList.disclaimer;
                            oOrder_Book.license = tradeList.license;
                            oOrder_Book.timestamp = tradeList.timestamp;
                            oOrder_Book.@base = tradeList.@base;

                            oOrder_Book.rates.USD = tradeList.rates.USD;
                            oOrder_Book.rates.AED = tradeList.rates.AED;
                            // Each call counts and then writes a tbl_Curr_Master row, so one pass
                            // makes fourteen pairs of database round trips on the shared
                            // connection.
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.AED, Base + "AED");

                            oOrder_Book.rates.CAD = tradeList.rates.CAD;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.CAD, Base + "CAD");

                            oOrder_Book.rates.CHF = tradeList.rates.CHF;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.CHF, Base + "CHF");

                            oOrder_Book.rates.CNY = tradeList.rates.CNY;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.CNY, Base + "CNY");

                            oOrder_Book.rates.EUR = tradeList.rates.EUR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.EUR, Base + "EUR");

                            oOrder_Book.rates.GBP = tradeList.rates.GBP;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.GBP, Base + "GBP");

                            oOrder_Book.rates.INR = tradeList.rates.INR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.INR, Base + "INR");

                            oOrder_Book.rates.JPY = tradeList.rates.JPY;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.JPY, Base + "JPY");

                            oOrder_Book.rates.BDT = tradeList.rates.BDT;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.BDT, Base + "BDT");

                            oOrder_Book.rates.PKR = tradeList.rates.PKR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.PKR, Base + "PKR");

                            oOrder_Book.rates.RUB = tradeList.rates.RUB;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.RUB, Base + "RUB");
                            oOrder_Book.rates.SEK = tradeList.rates.SEK;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.SEK, Base + "SEK");

                            oOrder_Book.rates.SGD = tradeList.rates.SGD;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.SGD, Base + "SGD");

                            oOrder_Book.rates.THB = tradeList.rates.THB;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.rates.THB, Base + "THB");

                            // Set only after every currency in the pass has been handed to
                            // MANAGER_QUOTE_HT.
                            oRateObj.LastScan = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            ht_Source_Info[oRateObj.CurrSourceID] = oRateObj;

                        }
                    }
                }

                catch (Exception ex)
                {

                }
                System.Threading.Thread.Sleep(Sleep1);
            }
            return oOrder_Book;
        }
        /// <summary>
        /// Works like the OPENRATE poller, except the request URL is URL followed by Base and it
        /// publishes fourteen currencies from conversion_rates.
        /// </summary>
        public async Task<ExchangeRateResponse> GET_EXCHRATEAPI_RATES(RATE_SOURCE oRateObj)
        {
            ExchangeRateResponse oOrder_Book = new ExchangeRateResponse();
            oOrder_Book.conversion_rates = new SYMBOL_RATES();
            // 300,000 ms is 5 minutes. The loop sleeps at both its start and its end, so the first
            // fetch comes 5 minutes after startup and later fetches are 10 minutes apart. A
            // disabled source waits 5 plus 10 minutes between checks.
            int Sleep1 = 300000;

            int SourceID = oRateObj.CurrSourceID;
            string Base = oRateObj.BASE;
            while (true)
            {
                System.Threading.Thread.Sleep(Sleep1);

                try
                {


                    if (ht_Source_Info.Contains(SourceID))
                    {
                        RATE_SOURCE oActiveRateObj = (RATE_SOURCE)ht_Source_Info[SourceID];

                        if (oActiveRateObj.oStatus == StructNxLib.ENABLE_DISABLE.Disable)
                        {
                            Thread.Sleep(Sleep1 * 2);
                            continue;
                        }

                        string baseUrl = oRateObj.URL + Base;

                        using (var httpClient = new HttpClient())
                        {
                            var response = await httpClient.GetAsync(baseUrl);
                            response.EnsureSuccessStatusCode();

                            var responseBody = await response.Content.ReadAsStringAsync();

                            ExchangeRateResponse tradeList = JsonConvert.DeserializeObject<ExchangeRateResponse>(responseBody);

                            oOrder_Book.result = tradeList.result;
                            oOrder_Book.documentation = tradeList.documentation;
                            oOrder_Book.terms_of_use = tradeList.terms_of_use;
                            oOrder_Book.time_last_update_unix = tradeList.time_last_update_unix;
                            oOrder_Book.time_last_update_utc = tradeList.time_last_update_utc;
                            oOrder_Book.time_next_update_unix = tradeList.time_next_update_unix;
                            oOrder_Book.time_next_update_utc = tradeList.time_next_update_utc;
                            oOrder_Book.base_code = tradeList.base_code;

                            oOrder_Book.conversion_rates.USD = tradeList.conversion_rates.USD;

                            oOrder_Book.conversion_rates.MUR = tradeList.conversion_rates.MUR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.MUR, Base + "MUR");

                            oOrder_Book.conversion_rates.AED = tradeList.conversion_rates.AED;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.AED, Base + "AED");

                            oOrder_Book.conversion_rates.AUD = tradeList.conversion_rates.AUD;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.AUD, Base + "AUD");

                            oOrder_Book.conversion_rates.BDT = tradeList.conversion_rates.BDT;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.BDT, Base + "BDT");



                            oOrder_Book.conversion_rates.CAD = tradeList.conversion_rates.CAD;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.CAD, Base + "CAD");

                            oOrder_Book.conversion_rates.CHF = tradeList.conversion_rates.CHF;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.CHF, Base + "CHF");



                            oOrder_Book.conversion_rates.EUR = tradeList.conversion_rates.EUR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.EUR, Base + "EUR");

                            oOrder_Book.conversion_rates.GBP = tradeList.conversion_rates.GBP;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.GBP, Base + "GBP");



                            oOrder_Book.conversion_rates.HKD = tradeList.conversion_rates.HKD;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.HKD, Base + "HKD");

                            oOrder_Book.conversion_rates.RUB = tradeList.conversion_rates.RUB;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.RUB, Base + "RUB");

                            oOrder_Book.conversion_rates.INR = tradeList.conversion_rates.INR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.INR, Base + "INR");

                            oOrder_Book.conversion_rates.JPY = tradeList.conversion_rates.JPY;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.JPY, Base + "JPY");

                            oOrder_Book.conversion_rates.PKR = tradeList.conversion_rates.PKR;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.PKR, Base + "PKR");

                            oOrder_Book.conversion_rates.SGD = tradeList.conversion_rates.SGD;
                            MANAGER_QUOTE_HT(SourceID, oOrder_Book.conversion_rates.SGD, Base + "SGD");

                            oRateObj.LastScan = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            ht_Source_Info[oRateObj.CurrSourceID] = oRateObj;

                        }
                    }
                }
                catch (Exception ex)
                {
                }
                System.Threading.Thread.Sleep(Sleep1);
            }
        }
        /// <summary>
        /// Deserialization target for the EXCHANGE_RATE source; Newtonsoft binds JSON keys to these
        /// properties by name. conversion_rates reuses SYMBOL_RATES, so only currencies defined
        /// there are read.
        /// </summary>
        public class ExchangeRateResponse
        {
            public string result { get; set; }
            public string documentation { get; set; }
            public string terms_of_use { get; set; }
            public int time_last_update_unix { get; set; }
            public string time_last_update_utc { get; set; }
            public int time_next_update_unix { get; set; }
            public string time_next_update_utc { get; set; }
            public string base_code { get; set; }
            public SYMBOL_RATES conversion_rates { get; set; }
        }

        /// <summary>
        /// Returns the latest rate for Pair, or 0 when no source has published it, so a caller
        /// cannot tell an absent pair from a zero rate.
        /// </summary>
        public double GET_SYMBOL_PRICE(string Pair)
        {
            double quote = 0;
            try
            {

                if (ht_Master_Quote.Contains(Pair))
                    quote = (double)ht_Master_Quote[Pair];

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_SYMBOL_PRICE: ", StructNxLib.LogItemSeverity.Value);
            }
            return quote;

        }

        /// <summary>
        /// Lists every mapping loaded at startup with SymbolID in SourceID, SourcePair in
        /// MasterPair and ExchRate 0; no live rate is looked up.
        /// </summary>
        public List<RATE_SYMBOL> GET_BASE_CURR()
        {

            List<RATE_SYMBOL> BaseCurr = new List<RATE_SYMBOL>();

            try
            {
                System.Collections.Hashtable ht_Temp = (System.Collections.Hashtable)ht_Master_Source_ALL.Clone();


                foreach (System.Collections.DictionaryEntry ctr_Item in ht_Temp)
                {

                    string key = (string)ctr_Item.Key;

                    MASTER_SYMBOL zMaster = (MASTER_SYMBOL)ctr_Item.Value;

                    RATE_SYMBOL oBaseCurr = new RATE_SYMBOL();
                    oBaseCurr.SourceID = zMaster.SymbolID;
                    oBaseCurr.MasterPair = zMaster.SourcePair;
                    oBaseCurr.ExchRate = 0;
                    BaseCurr.Add(oBaseCurr);

                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_SYMBOL_PRICE: ", StructNxLib.LogItemSeverity.Value);
            }
            return BaseCurr;

        }

        /// <summary>
        /// Publishes one quote. Under oQuoteLock it records the quote per source, upserts
        /// tbl_Curr_Master for (SourceID, pair), and refreshes ht_Master_Quote and the reverse
        /// pair. It then recomputes the marked-up base quote outside the lock. A failure at any
        /// step is logged and skips the remaining steps, for this quote only.
        /// </summary>
        void MANAGER_QUOTE_HT(int SourceID, double Rate, string pair)
        {
            RATE_SYMBOL rateObj = new RATE_SYMBOL();
            rateObj.SourceID = SourceID;
            rateObj.ExchRate = Rate;
            rateObj.MasterPair = pair;
            try
            {
                lock (oQuoteLock)
                {

                    if (oConnection.State != ConnectionState.Open)
                        InitializeDB();

                    oLogMsg.logMsg("MANAGER_QUOTE_HT: " + pair + "," + Rate.ToString(), StructNxLib.LogItemSeverity.Value);


                    if (!ht_Source_Quote.Contains(rateObj.SourceID))
                    {
                        System.Collections.Hashtable ht_Source = new System.Collections.Hashtable();
                        ht_Source.Add(rateObj.MasterPair, rateObj);

                        ht_Source_Quote.Add(rateObj.SourceID, ht_Source);
                    }
                    else
                    {
                        System.Collections.Hashtable ht_Source = (System.Collections.Hashtable)ht_Source_Quote[rateObj.SourceID];

                        if (ht_Source.Contains(rateObj.MasterPair))
                            ht_Source[rateObj.MasterPair] = rateObj;

                        ht_Source_Quote[rateObj.SourceID] = ht_Source;
                    }



                    // The upsert is a count followed by an insert or update, run under the lock so
                    // that two sources' threads do not both see zero and both insert.
                    int found = 0;

                    string sQuery = "Select count(*) from tbl_Curr_Master with (nolock) where [SourceID] = @SourceID and [SourcePair] = @SourcePair ";

                    using (SqlCommand oCmd = new SqlCommand(sQuery, oConnection))
                    {
                        oCmd.Parameters.Add("@SourceID", rateObj.SourceID);
                        oCmd.Parameters.Add("@SourcePair", pair);

                        using (SqlDataReader oReader = oCmd.ExecuteReader())
                        {
                            if (oReader.Read())
                            {
                                if (!oReader.IsDBNull(0))
                                {
                                    found = Convert.ToInt32(oReader.GetValue(0));
                                }
                            }
                        }
                    }

                    if (found <= 0)
                    {
                        string ins_QueryBilling = "Insert into tbl_Curr_Master ( [SourceID], [SourcePair], Rate ) values (@SourceID, @SourcePair, @Rate)";

                        using (SqlCommand ins_oCmdBlng = new SqlCommand(ins_QueryBilling, oConnection))
                        {
                            ins_oCmdBlng.Parameters.Add("@SourceID", rateObj.SourceID);
                            ins_oCmdBlng.Parameters.Add("@SourcePair", pair);
                            ins_oCmdBlng.Parameters.Add("@Rate", Rate);
                            ins_oCmdBlng.ExecuteNonQuery();
                        }
                    }
                    else
                    {

                        string upd_QueryBilling = "Update tbl_Curr_Master set [Rate] = @Rate where [SourceID] = @SourceID and [SourcePair] = @SourcePair ";

                        using (SqlCommand ins_oCmdBlng = new SqlCommand(upd_QueryBilling, oConnection))
                        {

                            ins_oCmdBlng.Parameters.Add("@SourceID", rateObj.SourceID);
                            ins_oCmdBlng.Parameters.Add("@SourcePair", pair);
                            ins_oCmdBlng.Parameters.Add("@Rate", Rate);
                            ins_oCmdBlng.ExecuteNonQuery();
                        }
                    }

                    // Every quote replaces the pair's entry, so GET_SYMBOL_PRICE and the EUR/GBP legs
                    // in CALC_RATE_BY_BASE use the latest value.
                    ht_Master_Quote[pair] = Rate;


                    // When pair is a mapped MasterPair, its SourcePair gets the inverse rounded to
                    // 5 places: 83.0 gives 1/83 = 0.0120481..., stored as 0.01205. A zero rate
                    // yields positive infinity, not an exception.
                    if (ht_Master_Source.Contains(pair))
                    {
                        string PAIR = (string)ht_Master_Source[pair];
                        double Rev = 1 / Rate;
                        Rev = Math.Round(Rev, 5);

                        ht_Master_Quote[PAIR] = Rev;
                    }

                    oLogMsg.logMsg("MANAGER_QUOTE_HT: " + pair + "," + Rate.ToString(), StructNxLib.LogItemSeverity.Value);
                }

                // Called after the lock is released, so its 10-second wait for an unmarked
                // currency does not hold up other sources; it takes oQuoteLock itself for its own
                // write.
                CALC_RATE_BY_BASE(pair, Rate);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("MANAGER_QUOTE_HT: " + ex.Message.ToString(), StructNxLib.LogItemSeverity.Value);
            }

        }
    }
}
