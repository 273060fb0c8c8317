/*
 * Keeps ready-made reference strings of several kinds: numeric, alphanumeric, time-stamped short
 * codes, transaction numbers and passwords. The constructor seeds ht_Status with one disabled
 * config per reference type and then starts one endless background thread per type. Once
 * INITIAL_REFER marks a type Selected, its thread fills a synchronized queue up to 500 entries.
 * Most threads also skip duplicates and clear everything when the UTC day changes; the
 * transaction-number buffer clears when the UTC hour changes. Callers take values through the
 * public GET_ methods, which dequeue under the queue's SyncRoot, and most of them build a value on
 * the spot when the queue is empty. Encrypt and Decrypt are separate AES helpers that use a key
 * and IV derived from fixed inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using StructNxLib;
using LoggerNxLib;


namespace GenerateRefLib
{
    /// <summary>
    /// All mutable state is shared between the caller's threads and the eight generator threads the
    /// constructor starts: the queues, ht_Status and refsuNiqList.
    /// </summary>
    public class GenerateRefLib
    {
        /// <summary>
        /// Character pools for the random parts. GENERATE_REF_INITIAL lowercases its output, so
        /// letters drawn from AlphabetBig through it come out lowercase unless the caller
        /// upper-cases them again.
        /// </summary>
        const string Alphabet = "abcdefghijklmnopqrstuvwxyz";
        const string AlphabetBig = "ABCDEFGHIJKLMNOPQRSTUVXYZ";
        const string Numbers = "0123456789";
        /// <summary>
        /// Symbols has 25 characters, so GENERATE_REF_SH_UQ can index it with any UTC hour from 0
        /// to 23.
        /// </summary>
        const string Symbols = "!@#$%^&*()-_=+[]{}<>?|:;.";
        const string SymbolPrm = "!@#$%^&*()-_=+[]{}<>?";
        
        /// <summary>
        /// Stays empty when the DB config has no DataSource; in that case InitializeDB is never
        /// called and GetLogConnString returns the empty string unchanged.
        /// </summary>
        private String connString = "";
        /// <summary>
        /// Opened once by InitializeDB. If opening fails it stays non-null but not open.
        /// </summary>
        private SqlConnection oConnection = null;
        private LoggerNxLib.LoggerNxLib oLogMsg = null;
        /// <summary>
        /// Each queue is filled by its own generator thread, up to 500 entries, and drained by the
        /// matching GET_ method. The GET_ methods lock SyncRoot so that the Count test and the
        /// Dequeue act as one step.
        /// </summary>
        private Queue quRefUsrPwd = Queue.Synchronized(new Queue());
        private Queue quRefNShort = Queue.Synchronized(new Queue());
        private Queue quRefNLong = Queue.Synchronized(new Queue());
        private Queue quRefANShort = Queue.Synchronized(new Queue());
        private Queue quRefANLong = Queue.Synchronized(new Queue());
        private Queue quRefSHUNiq = Queue.Synchronized(new Queue());
        // The short unique references handed out today, by the buffer and by GET_REF_SH_UNIQ.
        private ArrayList refsuNiqList = new ArrayList();
        /// <summary>
        /// Transaction buffers. quTransRefNum is cleared on every UTC hour change and
        /// quTransRefALNU on every UTC day change.
        /// </summary>
        private Queue quTransRefNum = Queue.Synchronized(new Queue());
        private Queue quTransRefALNU = Queue.Synchronized(new Queue());
        /// <summary>
        /// Maps REF_TYPE to its GENERATE_REF_CFG. Each generator thread reads its entry once per
        /// outer pass and acts only when oStatus is Selected and the entry exists.
        /// </summary>
        private Hashtable ht_Status = new Hashtable();
        /// <summary>
        /// Base time for the elapsed-milliseconds part of GENERATE_REF_ANL and GENERATE_REF_NL; the
        /// count grows by 1000 every second after it.
        /// </summary>
        private  DateTime dtConst = new DateTime(2026, 1, 1, 0, 0, 0);

        /// <summary>
        ///    GenerateRefLib is a constructor for the class GenerateRefLib
        /// </summary> 
        /// <param name="oLoggerINI"> oLoggerINI is a property of type LoggerNxINI having 
        /// logger related values </param>
        /// <param name="oDBConfig"> oDBConfig of type DBConfigNxINI having db related config </param>
        /// <param name="LogName"> file name for log </param>
        public GenerateRefLib(LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, string LogName)
        {
            // The logger is created before the try block so that the catch at the end of the
            // constructor can always log.
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);

            try
            {
                // Without a DataSource no connection string is built and no database connection is
                // made, but the configs and the threads below are still set up.
                if (oDBConfig.DataSource != null)
                {
                    connString = new SqlConnectionStringBuilder
                    {
                        DataSource = oDBConfig.DataSource,
                        UserID = oDBConfig.UserID,
                        Password = oDBConfig.Password,
                        InitialCatalog = oDBConfig.InitialCataLog,
                        IntegratedSecurity = false,
                        ConnectTimeout = 30,
                        MultipleActiveResultSets = true,
                        AsynchronousProcessing = true
                    }.ConnectionString;

                    // Logs the connection string with its password masked by GetLogConnString,
                    // never the raw string.
                    oLogMsg.logMsg("Initialize(): " + GetLogConnString(), LogItemSeverity.INFO);
                    // InitializeDB catches and logs its own errors, so a failed connection does
                    // not stop the threads from starting.
                    InitializeDB();
                }

                // Every type starts NotSelected, so the threads only idle until INITIAL_REFER
                // enables a type. The Contains guard keeps the first config stored for a type, and
                // later blocks for a type already present change nothing. Len is what the
                // NUM_SHORT, NUM_LONG, A_NUM_LONG and USER_PASS threads pass to their generators.
                GENERATE_REF_CFG user = new GENERATE_REF_CFG();
                user.oStatus = ENABLE_DISABLE.NotSelected;
                user.Len = 10;
                user.oType = REF_TYPE.USER_PASS;
                if (!ht_Status.Contains(user.oType))
                    ht_Status[user.oType] = user;

                GENERATE_REF_CFG tns = new GENERATE_REF_CFG();
                tns.oStatus = ENABLE_DISABLE.NotSelected;
                tns.Len = 6;
                tns.oType = REF_TYPE.NUM_SHORT;
                if (!ht_Status.Contains(tns.oType))
                    ht_Status[tns.oType] = tns;

                GENERATE_REF_CFG tna = new GENERATE_REF_CFG();
                tna.oStatus = ENABLE_DISABLE.NotSelected;
                tna.Len = 14;
                tna.oType = REF_TYPE.NUM_LONG;
                if (!ht_Status.Contains(tna.oType))
                    ht_Status[tna.oType] = tna;

                GENERATE_REF_CFG anl = new GENERATE_REF_CFG();
                anl.oStatus = ENABLE_DISABLE.NotSelected;
                anl.Len = 8;
                anl.oType = REF_TYPE.A_NUM_SHORT;
                if (!ht_Status.Contains(anl.oType))
                    ht_Status[anl.oType] = anl;

                GENERATE_REF_CFG ans = new GENERATE_REF_CFG();
                ans.oStatus = ENABLE_DISABLE.NotSelected;
                ans.Len = 10;
                ans.oType = REF_TYPE.A_NUM_LONG;
                if (!ht_Status.Contains(ans.oType))
                    ht_Status[ans.oType] = ans;

                GENERATE_REF_CFG ns = new GENERATE_REF_CFG();
                ns.oStatus = ENABLE_DISABLE.NotSelected;
                ns.Len = 10;
                ns.oType = REF_TYPE.USER_PASS;
                if (!ht_Status.Contains(ns.oType))
                    ht_Status[ns.oType] = ns;

                GENERATE_REF_CFG nl = new GENERATE_REF_CFG();
                nl.oStatus = ENABLE_DISABLE.NotSelected;
                nl.Len = 7;
                nl.oType = REF_TYPE.SH_UNI;
                if (!ht_Status.Contains(nl.oType))
                    ht_Status[nl.oType] = nl;

                GENERATE_REF_CFG sur = new GENERATE_REF_CFG();
                sur.oStatus = ENABLE_DISABLE.NotSelected;
                sur.Len = 10;
                sur.oType = REF_TYPE.USER_PASS;
                if (!ht_Status.Contains(ns.oType))
                    ht_Status[ns.oType] = sur;

                GENERATE_REF_CFG trn = new GENERATE_REF_CFG();
                trn.oStatus = ENABLE_DISABLE.NotSelected;
                trn.Len = 10;
                trn.oType = REF_TYPE.TRANS_REF_NUM;
                if (!ht_Status.Contains(trn.oType))
                    ht_Status[trn.oType] = trn;

                GENERATE_REF_CFG ta = new GENERATE_REF_CFG();
                ta.oStatus = ENABLE_DISABLE.NotSelected;
                ta.Len = 10;
                ta.oType = REF_TYPE.TRANS_ALP_NUM;
                if (!ht_Status.Contains(ta.oType))
                    ht_Status[ta.oType] = ta;

                /* Start threads for REF initiate */

                ThreadStart Rnl = delegate ()
                {
                    GENERATE_REF_NUMERIC_LONG();
                };
                // Eight threads are started this way, one per generator loop, and no handle is
                // kept. They run while(true) and are foreground threads by default, so they keep
                // the process alive until it is ended by other means.
                Thread tRnl = new Thread(new ThreadStart(Rnl));
                tRnl.Start();

                ThreadStart Rns = delegate ()
                {
                    GENERATE_REF_NUMERIC_SHORT();
                };
                Thread tRns = new Thread(new ThreadStart(Rns));
                tRns.Start();

                ThreadStart Ranl = delegate ()
                {
                    GENERATE_REF_ALPHA_NUMERIC_LONG();
                };
                Thread tRanl = new Thread(new ThreadStart(Ranl));
                tRanl.Start();

                ThreadStart Rans = delegate ()
                {
                    GENERATE_REF_ALPHA_NUMERIC_SHORT();
                };
                Thread tRans = new Thread(new ThreadStart(Rans));
                tRans.Start();

                ThreadStart Rsu = delegate ()
                {
                    GENERATE_REF_SH_UNI();
                };
                Thread tRsu = new Thread(new ThreadStart(Rsu));
                tRsu.Start();

                ThreadStart RUP = delegate ()
                {
                    GENERATE_REF_USER_PASS();
                };
                Thread tRUP = new Thread(new ThreadStart(RUP));
                tRUP.Start();

                ThreadStart trefn = delegate ()
                {
                    GENERATE_REF_TRANS_NUM();
                };
                Thread tTrefn = new Thread(new ThreadStart(trefn));
                tTrefn.Start();

                ThreadStart tran = delegate ()
                {
                    GENERATE_REF_TRANS_ALPNUM();
                };
                Thread ttran = new Thread(new ThreadStart(tran));
                ttran.Start();

                
            }

            catch (Exception ex)
            {
                // Only the masked connection string is logged here, not the exception.
                oLogMsg.logMsg("GenerateRefLib(): " + GetLogConnString(), LogItemSeverity.ERROR);
            }
        }

        /// <summary>
        /// GetLogConnString returns the connection string with the password masked for logging
        /// </summary>
        /// <return> @string </return>
        private string GetLogConnString()
        {
            // An empty string cannot be parsed back into a builder in a useful way, so it is
            // returned as-is.
            if (string.IsNullOrEmpty(connString))
                return connString;
            SqlConnectionStringBuilder oBuilder = new SqlConnectionStringBuilder(connString);
            // The password is replaced in a copy built from connString; connString itself keeps
            // the real password.
            oBuilder.Password = "*****";
            return oBuilder.ConnectionString;
        }

        /// <summary>
        /// InitializeDB is a function that Initializes databse with the connection string
        /// and opens the database connection
        /// </summary>
        private void InitializeDB()
        {
            try
            {
                // Any failure, such as a bad server or bad login, is logged and swallowed. Callers
                // cannot tell from the constructor whether the connection opened.
                oConnection = new SqlConnection(connString);
                oConnection.Open();
                oLogMsg.logMsg("InitializeDB: Database connected ", LogItemSeverity.DEBUG);
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("InitializeDB: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
        }

        /// <summary>
        /// GET_FORMAT_YY_MM is a function that returns a letter for the month and a character for the year 
        /// </summary>
        /// <param name="dtTm">takes datetime parameter is given.</param>
        /// <return> @string </return>
        private string GET_FORMAT_YY_MM(DateTime dtTm)
        {
            string cstr = "";

            try
            {
                // Month 1 to 12 maps to char codes 65 to 76, which are 'A' to 'L'. For example,
                // month 3 gives 67, which is 'C'.
                int cMon = 64 + dtTm.Month;
                char cname = (char)cMon;
                // The year character is code 50 plus the years since 2000, so it moves up one code
                // point per year. The result is always two characters, month letter first.
                int cYr = dtTm.Year - 2000 + 50;
                char cyrname = (char)cYr;
                cstr = cname.ToString() + cyrname.ToString();

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_FORMAT_YY_MM: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return cstr;
        }



         /// <summary>
        /// GET_FORMAT_YYHHDD is a function that returns the current date in the format yyyyMMdd 
        /// </summary>
        /// <param name="dtTm">takes datetime parameter is given.</param>
        /// <return> @string </return>
        private string GET_FORMAT_YYHHDD(DateTime dtTm)
        {
            string cstr = "";
            // The value comes from the local clock at the moment of the call; dtTm is not read.
            cstr = System.DateTime.Now.ToString("yyyyMMdd");
            return cstr;
        }

        /// <summary>
        /// INITIAL_REFER is a function that initializes the reference type to generate it for the reference objects
        /// </summary>
        /// <param name="oCfg">takes structure object of type GENERATE_REF_CFG is given as parameter.</param>
        public void INITIAL_REFER(GENERATE_REF_CFG oCfg)
        {
            try
            {
                // Only types already seeded by the constructor can be replaced; any other type is
                // ignored silently. A thread sees the new config on its next outer pass, within
                // about a second. A thread already inside its fill loop keeps the old config until
                // its queue reaches 500.
                if(ht_Status.Contains(oCfg.oType))
                    ht_Status[oCfg.oType] = oCfg;            
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("INITIAL_REFER: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
          
        }


        /// <summary>
        /// GENERATE_REF_INITIAL is a function that returns random string of string length given
        /// </summary>
        /// <param name="Ref">string of characters to pick from.</param>
        /// <param name="Len">Interger for the length of the required string.</param>
        /// <return> @string </return>
        private string GENERATE_REF_INITIAL(string Ref, int Len)
        {
            string str = Ref;
            // Each call seeds a new Random from a GUID hash, so calls made close together do not
            // share a seed taken from the clock.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            // Makes Len independent picks from Ref, with repeats allowed, and then lowercases the
            // result. A Len of 0 gives an empty string.
            string cstr = new string(Enumerable.Repeat(str, Len).Select(s => s[random.Next(s.Length)]).ToArray()).ToString().ToLower();
            return cstr;
        }

        private string GENERATE_PWD()
        {
            string strPwd = "";

            try
            {                
                // Builds an 11-character pool: 4 lowercase letters, 4 letters from AlphabetBig
                // (lowercased by GENERATE_REF_INITIAL) and 3 symbols. It then draws 8 characters
                // from that pool, so the result has no digits and no uppercase letters.
                string ach = GENERATE_REF_INITIAL(Alphabet, 4);
                string achbig = GENERATE_REF_INITIAL(AlphabetBig, 4);
                string chs = GENERATE_REF_INITIAL(SymbolPrm, 3);
                string pwdserver = ach + achbig + chs;
                strPwd = GENERATE_REF_INITIAL(pwdserver, 8);

            }
            catch(Exception ex)
            {
                oLogMsg.logMsg("GENERATE_PWD " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }            
            return strPwd;
        }

        public string GENERATE_USR_PWD(int length)
        {
            // Pool of 26 lowercase letters, 26 uppercase letters, 10 digits and 21 symbols, which
            // is 83 characters.
            string chars = Alphabet+ Alphabet.ToUpper()+"0123456789!@#$%^&*()-_=+[]{}<>?";
            // Created before the try block, so a negative length throws OverflowException to the
            // caller instead of being logged.
            char[] pwd = new char[length];

            try
            {
                using (var rng = RandomNumberGenerator.Create())
                {
                    byte[] bytes = new byte[4];
                    for (int i = 0; i < length; i++)
                    {
                        // Every character uses four fresh bytes from the cryptographic generator,
                        // read as an unsigned 32-bit value and reduced modulo 83. For example, a
                        // value of 100 gives index 17, which is 'r'.
                        rng.GetBytes(bytes);
                        uint randomValue = BitConverter.ToUInt32(bytes, 0);
                        pwd[i] = chars[(int)(randomValue % (uint)chars.Length)];
                    }

                }
            }
            catch (Exception ex)
            {
                // If the generator fails partway, the slots not yet filled stay '\0' and are still
                // returned.
                oLogMsg.logMsg("GENERATE_USR_PWD: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return new string(pwd);
        }
        /// <summary>
        /// Background loop for USER_PASS. It keeps up to 500 passwords of oCfg.Len characters, each
        /// of which has passed VALIDATE_PWD. It does not check for duplicates and does not reset by
        /// day.
        /// </summary>
        private void GENERATE_REF_USER_PASS()
        {
            REF_TYPE refType = REF_TYPE.USER_PASS;
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {
                            // Each attempt waits 50 ms, so filling an empty buffer takes at least
                            // 25 seconds. It takes longer when candidates are rejected.
                            while (quRefUsrPwd.Count < 500) // Bufferize 
                            {
                                try
                                {
                                    string strusr_pass = GENERATE_USR_PWD(oCfg.Len);
                                    
                                    // Rejected candidates are dropped and the loop tries again. A
                                    // configured Len below 8 never passes, so with such a Len the
                                    // buffer stays empty.
                                    if (VALIDATE_PWD(strusr_pass))
                                        quRefUsrPwd.Enqueue(strusr_pass);
                                    Thread.Sleep(50);

                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_USER_PASS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_USER_PASS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }
                Thread.Sleep(1000);
            }
        }

        public string GET_REF_USR_PWD()
        {
            string strRef = "";
            try
            {
                // Returns an empty string when the buffer is empty; unlike the other getters, it
                // does not generate a value on demand.
                lock (quRefUsrPwd.SyncRoot)
                if (quRefUsrPwd.Count > 0)
                    strRef = (string)quRefUsrPwd.Dequeue();               
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_USR_PWD: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }

        /// <summary>
        /// Background loop for A_NUM_SHORT. It keeps up to 500 refs from GENERATE_REF_ANS(4) that
        /// are unique within the current UTC day. oCfg.Len is not read here.
        /// </summary>
        private void GENERATE_REF_ALPHA_NUMERIC_SHORT()
        {
            REF_TYPE refType = REF_TYPE.A_NUM_SHORT;
            // Holds every ref enqueued today, so a value dequeued earlier today is still counted
            // as used.
            ArrayList refANShort = new ArrayList();
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            // Today's UTC midnight. Only the year, month and day of this value are compared later.
            DateTime _CheckTm = new DateTime(_CurrentTm.Year, _CurrentTm.Month, _CurrentTm.Day, 0, 0, 0);
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {
                            while (quRefANShort.Count < 500) // Bufferize 
                            {
                                DateTime _CNT = DateTime.Now.ToUniversalTime();
                                try
                                {

                                    // On the same UTC date, a new candidate is generated and
                                    // queued unless it was already made today.
                                    if (_CheckTm.Day == _CNT.Day && _CheckTm.Year == _CNT.Year && _CheckTm.Month == _CNT.Month)
                                    {
                                        string strRef = GENERATE_REF_ANS(4);

                                        if (!refANShort.Contains(strRef))
                                        {
                                            quRefANShort.Enqueue(strRef);
                                            refANShort.Add(strRef);
                                        }
                                            
                                    }
                                    else
                                    {
                                        // On a new UTC date, the list and all refs still queued
                                        // from the previous day are dropped. This pass queues
                                        // nothing; generation resumes on the next iteration.
                                        refANShort.Clear();
                                        quRefANShort.Clear();
                                        _CheckTm = new DateTime(_CNT.Year, _CNT.Month, _CNT.Day, 0, 0, 0);
                                    }
                                    Thread.Sleep(50);

                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("ALPHA_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("ALPHA_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }
                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Produces 10 characters: the month letter, 7 random characters and the two-digit UTC day.
        /// For example, on day 5 of month 3 the result looks like "C" plus seven characters plus
        /// "05".
        /// </summary>
        private string GENERATE_REF_ANS(int Len)
        {
            string strRef = "";
            
            try
            {
                // Each digit appears twice in this pool, so every digit is equally likely.
                string strA = "01234567890123456789";
                Random random = new Random(Guid.NewGuid().GetHashCode());
                string str = new string(Enumerable.Repeat(strA, Len).Select(s => s[random.Next(s.Length)]).ToArray()).ToString().ToLower();
                string strY = AlphabetBig;
                Random random1 = new Random(Guid.NewGuid().GetHashCode());
                // Len letters from AlphabetBig, lowercased here and upper-cased again later.
                // Together with the digits they form the 8-character pool strRed when Len is 4.
                string str1 = new string(Enumerable.Repeat(strY, Len).Select(s => s[random1.Next(s.Length)]).ToArray()).ToString().ToLower();
                string strRed = str + str1;
                
                DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
                int cMon = 64 + _CurrentTm.Month;
                char cnameMon = (char)cMon;
                string strDat = _CurrentTm.Day.ToString();
                if (strDat.Length == 1)
                    strDat = "0" + strDat;
                
                // Draws strRed.Length characters from strRed with repeats allowed, so any pool
                // character may appear several times or not at all. The result is then
                // upper-cased.
                strRef = new string(Enumerable.Repeat(strRed, strRed.Length).Select(s => s[random1.Next(s.Length)]).ToArray()).ToString().ToUpper();
                // Drops the last character, so a Len of 4 leaves 7 random characters.
                strRef = strRef.Substring(0, strRef.Length - 1);
                // The month letter uses the same 64 + month mapping as GET_FORMAT_YY_MM. The day
                // is zero-padded to two digits.
                strRef = cnameMon.ToString() + strRef + strDat;

            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_REF_ANL: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }
        public string GET_REF_ALPHA_NUMERIC_SHORT()
        {
            string strRef = "";

            try
            {
                lock (quRefANShort.SyncRoot)
                if (quRefANShort.Count > 0)
                    strRef = (string)quRefANShort.Dequeue();
                else
                {
                    // A ref made on demand is not added to the thread's list of today's refs, so
                    // the buffer may later hand out the same value.
                    strRef = GENERATE_REF_ANS(4);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_ALPHA_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }
        public string GET_REF_ALPHA_NUMERIC_LONG()
        {
            string strRef = "";

            try
            {
                lock (quRefANLong.SyncRoot)
                if (quRefANLong.Count > 0)
                    strRef = (string)quRefANLong.Dequeue();
                else
                {
                    // The on-demand ref uses 12 letters, while the buffered ones use oCfg.Len,
                    // which defaults to 10, so the two can differ in length.
                    strRef = GENERATE_REF_ANL(12);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_ALPHA_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }

        /// <summary>
        /// GENERATE_REF_ANL is a function that returns the alphanumeric ref made of a letter for the month,
        /// a character for the year, the milliseconds elapsed since dtConst and random letters.
        /// </summary>
        /// <param name="Len">No of requested random letters</param>
        /// <return> @string</return>
        private string GENERATE_REF_ANL(int Len)
        {
            // Layout: the two-character month and year code from GET_FORMAT_YY_MM, then the
            // milliseconds since dtConst, then Len random letters, all upper-case. With Len 12 the
            // length is 14 plus the number of digits in the millisecond count.
            string str = "";
            string strA = AlphabetBig;
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            // Computed outside the try block, but GET_FORMAT_YY_MM catches its own errors and
            // returns an empty string on failure.
            string strDt = GET_FORMAT_YY_MM(_CurrentTm);

            try
            {
                Random random = new Random(Guid.NewGuid().GetHashCode());
                string str1 = new string(Enumerable.Repeat(strA, Len).Select(s => s[random.Next(s.Length)]).ToArray()).ToString().ToLower();
                TimeSpan TS = _CurrentTm - dtConst;
                // Whole milliseconds between now in UTC and dtConst. Before dtConst the value is
                // negative, and its minus sign appears in the ref.
                long nNano = (long)TS.TotalMilliseconds;

                string strDateRef = strDt + nNano.ToString() + str1;
                str = strDateRef.ToUpper();

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_REF_ANL: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return str;
        }


        /// <summary>
        /// GENERATE_ALPHA_NUMERIC_LONG is a thread function that keeps a buffer of unique alphanumeric long
        /// refs for the current day and keeps running in background.
        /// </summary>
        private void GENERATE_REF_ALPHA_NUMERIC_LONG()
        {
             // Background loop for A_NUM_LONG. It keeps up to 500 refs from
             // GENERATE_REF_ANL(oCfg.Len) that are unique within the UTC day.
             REF_TYPE refType = REF_TYPE.A_NUM_LONG;

            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            DateTime _CheckTm = new DateTime(_CurrentTm.Year, _CurrentTm.Month, _CurrentTm.Day, 0, 0, 0);
            ArrayList refANLongList = new ArrayList();
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {
                            while (quRefANLong.Count <500 ) // Bufferize 
                            {
                                DateTime _CNT = DateTime.Now.ToUniversalTime();
                                // The 50 ms wait runs before generation, so two candidates in a
                                // row usually differ in their millisecond part as well as in their
                                // random letters.
                                Thread.Sleep(50);
                                try
                                {

                                    if (_CheckTm.Day == _CNT.Day && _CheckTm.Year == _CNT.Year && _CheckTm.Month == _CNT.Month)
                                    {
                                        string strRef = GENERATE_REF_ANL(oCfg.Len);
                                        if (!refANLongList.Contains(strRef))
                                        {
                                            quRefANLong.Enqueue(strRef);
                                            refANLongList.Add(strRef);
                                        }
                                    }
                                    else
                                    {
                                        // Stores the current time instead of midnight. This does
                                        // no harm, because only year, month and day are compared.
                                        _CheckTm = _CNT;
                                        quRefANLong.Clear();
                                        refANLongList.Clear();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_ALPHA_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_ALPHA_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }
                Thread.Sleep(1000);
            }
        }

        public string GET_REF_NUMERIC_LONG()
        {
            string strRef = "";

            try
            {
                lock (quRefNLong.SyncRoot)
                if (quRefNLong.Count > 0)
                    strRef = (string)quRefNLong.Dequeue();
                else
                {
                    // The on-demand fallback always uses 10 random digits and does not record the
                    // value in the thread's list.
                    strRef = GENERATE_REF_NL(10);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;

        }

        private string GENERATE_REF_NL(int Len)
        {
            string str = "";
            // Pool of digits only, so the result is all digits: Len random digits followed by the
            // milliseconds since dtConst.
            string strA = "01234567891236456789";
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();

            try
            {
                Random random = new Random(Guid.NewGuid().GetHashCode());
                string strRef = new string(Enumerable.Repeat(strA, Len).Select(s => s[random.Next(s.Length)]).ToArray()).ToString().ToLower();
                TimeSpan TS = _CurrentTm - dtConst;
                long nNano = (long)TS.TotalMilliseconds;
                // For example, Len 10 gives ten random digits followed by the elapsed-millisecond
                // count; the count grows by 1000 every second.
                str = strRef + nNano.ToString();

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_REF_NL: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return str;
        }

        /// <summary>
        /// Background loop for NUM_LONG. It keeps up to 500 refs from GENERATE_REF_NL(oCfg.Len)
        /// that are unique within the current UTC day, and clears the queue and list when the date
        /// changes.
        /// </summary>
        private void GENERATE_REF_NUMERIC_LONG()
        {
            REF_TYPE refType = REF_TYPE.NUM_LONG;

            ArrayList refnLongList = new ArrayList();
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            DateTime _CheckTm = new DateTime(_CurrentTm.Year, _CurrentTm.Month, _CurrentTm.Day, 0, 0, 0);
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {
                            while (quRefNLong.Count < 500) // Bufferize 
                            {
                                DateTime _CNT = DateTime.Now.ToUniversalTime();
                                Thread.Sleep(50);
                                try
                                {

                                    if (_CheckTm.Day == _CNT.Day && _CheckTm.Year == _CNT.Year && _CheckTm.Month == _CNT.Month)
                                    {
                                        string strRef = GENERATE_REF_NL(oCfg.Len);
                                        
                                        if (!refnLongList.Contains(strRef))
                                        {
                                            quRefNLong.Enqueue(strRef);
                                            refnLongList.Add(strRef);
                                        }
                                    }
                                    else
                                    {
                                        _CheckTm = _CNT;
                                        quRefNLong.Clear();
                                        refnLongList.Clear();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(1000);
            }
        }

        public string GET_REF_NUMERIC_SHORT()
        {
            string strRef = "";

            try
            {
                lock (quRefNShort.SyncRoot)
                if (quRefNShort.Count > 0)
                    strRef = (string)quRefNShort.Dequeue();
                else
                {
                    // The on-demand fallback uses 6 digits, the same as the seeded NUM_SHORT
                    // default, and does not record the value.
                    strRef = GENERATE_REF_NS(6);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;

        }

        /// <summary>
        /// Background loop for NUM_SHORT. It keeps up to 500 refs of oCfg.Len digits that are
        /// unique within the UTC day. With the default Len of 6 there are 9^6 = 531441 possible
        /// values.
        /// </summary>
        private void GENERATE_REF_NUMERIC_SHORT()
        {
            REF_TYPE refType = REF_TYPE.NUM_SHORT;
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            DateTime _CheckTm = new DateTime(_CurrentTm.Year, _CurrentTm.Month, _CurrentTm.Day, 0, 0, 0);
            ArrayList refnShortList = new ArrayList();
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {

                            while (quRefNShort.Count < 500) // Bufferize 
                            {
                                DateTime _CNT = DateTime.Now.ToUniversalTime();
                                Thread.Sleep(50);
                                try
                                {

                                    if (_CheckTm.Day == _CNT.Day && _CheckTm.Year == _CNT.Year && _CheckTm.Month == _CNT.Month)
                                    {
                                        string strRef = GENERATE_REF_NS(oCfg.Len);                                        

                                        // Rejects the empty string that GENERATE_REF_NS returns on
                                        // failure, and any ref whose length is not the configured
                                        // one.
                                        if (strRef.Length == oCfg.Len)
                                        {
                                            if (!refnShortList.Contains(strRef))
                                            {
                                                quRefNShort.Enqueue(strRef);
                                                refnShortList.Add(strRef);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        _CheckTm = _CNT;
                                        quRefNShort.Clear();
                                        refnShortList.Clear();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_NUMERIC_LONG: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(1000);
            }
        }

        private string GENERATE_REF_NS(int Len)
        {
            string strRef = "";
            // The pool has no '0', so every digit is 1 to 9 and the number never starts with zero.
            string strA = "123456789123456789";            

            try
            {
                Random random = new Random(Guid.NewGuid().GetHashCode());
                string str = new string(Enumerable.Repeat(strA, Len).Select(s => s[random.Next(s.Length)]).ToArray()).ToString().ToLower();

                // Returns from inside the try block on success; strRef stays empty and is returned
                // only after a caught exception.
                return str;
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_REF_NS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;

        }

        /// <summary>
        /// Builds 9 characters from the current UTC time: a year character, a month letter, the
        /// two-digit day, a symbol for the hour, the two-digit minute and the two-digit second. Two
        /// calls in the same second give the same string.
        /// </summary>
        private string GENERATE_REF_SH_UQ()
        {
            string str = "";            

            try
            {
                DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
                char c = 'A', cm = 'v', cs='!';
                // The year character goes up one code point per year.
                int nref = _CurrentTm.Year - 2022 + 66;
                
                c = (char)nref;
                // Month 1 to 12 maps to codes 99 to 110, which are 'c' to 'n'; month 3 gives 'e'.
                nref = _CurrentTm.Month + 98;
                cm = (char)nref;
                string stday = _CurrentTm.Day.ToString();
                if (stday.Length == 1)
                    stday = "0" + stday;
                // Picks the hour symbol by position in Symbols: hour 0 gives '!' and hour 5 gives
                // '^'.
                if (Symbols.Length > 24)
                    cs = Symbols[_CurrentTm.Hour];

                string stmin = _CurrentTm.Minute.ToString();
                if (stmin.Length == 1)
                    stmin = "0" + stmin;
                string strsec = _CurrentTm.Second.ToString();
                if (strsec.Length == 1)
                    strsec = "0" + strsec;

                // For example, month 3, day 5, 05:07:09 UTC gives the year character, then
                // "e05^0709".
                str = c.ToString() + cm.ToString() + stday + cs.ToString()+ stmin + strsec;

            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_REF_NS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }


            return str;
        }
        /// <summary>
        /// Background loop for SH_UNI. Because each ref encodes the second it was made, the loop
        /// waits over a second between attempts. Filling 500 entries therefore takes at least about
        /// nine minutes. oCfg.Len is not read.
        /// </summary>
        private void GENERATE_REF_SH_UNI()
        {
            REF_TYPE refType = REF_TYPE.SH_UNI;
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            DateTime _CheckTm = new DateTime(_CurrentTm.Year, _CurrentTm.Month, _CurrentTm.Day, 0, 0, 0);
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {

                            while (quRefSHUNiq.Count < 500) // Bufferize 
                            {
                                DateTime _CNT = DateTime.Now.ToUniversalTime();
                                // The 1100 ms wait puts each attempt in a later second than the
                                // one before it, so consecutive candidates differ.
                                Thread.Sleep(1100);
                                try
                                {
                                    if (_CheckTm.Day == _CNT.Day && _CheckTm.Year == _CNT.Year && _CheckTm.Month == _CNT.Month)
                                    {
                                        string strRef = GENERATE_REF_SH_UQ();
                                        // refsuNiqList is shared with GET_REF_SH_UNIQ, so the
                                        // Contains check and both adds run under the queue's
                                        // SyncRoot, the same lock that method holds.
                                        lock (quRefSHUNiq.SyncRoot)
                                        if (!refsuNiqList.Contains(strRef))
                                        {
                                            quRefSHUNiq.Enqueue(strRef);
                                            refsuNiqList.Add(strRef);
                                        }
                                    }
                                    else
                                    {
                                        // On a new UTC date, the queue and today's list are
                                        // emptied. This pass queues nothing.
                                        _CheckTm = _CNT;
                                        quRefSHUNiq.Clear();
                                        refsuNiqList.Clear();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_SH_UNI: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_SH_UNI: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }
                Thread.Sleep(1000);
            }
        }


        public string GET_REF_SH_UNIQ()
        {
            string strRef = "";

            try
            {
                lock (quRefSHUNiq.SyncRoot)
                if (quRefSHUNiq.Count > 0)
                    strRef = (string)quRefSHUNiq.Dequeue();
                else
                {
                    // The reference changes each second: one already handed out waits for the next.
                    strRef = GENERATE_REF_SH_UQ();
                    // The lock stays held while waiting, so other callers of this method block
                    // until the clock moves on, which can take up to about a second.
                    while (refsuNiqList.Contains(strRef))
                    {
                        Thread.Sleep(100);
                        strRef = GENERATE_REF_SH_UQ();
                    }
                    // Recording the value stops the generator thread from queuing the same string
                    // later in the day.
                    refsuNiqList.Add(strRef);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_SH_UNIQ: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }
      


        ///<summary>
        /// VALIDATE_PWD is a function that validates the Password standards and returns bool value 
        ///    Return val
        /// 1. Length should be at least 8
        /// 2. There should be atleast 1 number
        /// 3. There should be more than 3 letters
        /// 4. There should be atleast 1 special character
        /// @bool
        /// </summary>
        public bool VALIDATE_PWD(string _Pwd)
        {
            // Returns true only when the string has at least 8 characters, at least 4 letters of
            // either case, at least 1 digit and at least 1 counted symbol. A null string throws
            // inside the try block, is logged, and gives false.
            bool _RetVal = false;
            try
            {
                if (_Pwd.Length >= 8) // check  1
                {
                    int up = 0, lw = 0, nm = 0, sls = 0;
                    for (int i = 0; i < _Pwd.Length; i++)
                    {
                        int ch = _Pwd[i];
                        // Counts ASCII classes by code: 48 to 57 are digits, 65 to 90 uppercase,
                        // 97 to 122 lowercase. Space through '/' (32 to 47) and '[' through '`'
                        // (91 to 96) count as symbols. Codes 58 to 64 and 123 to 126, such as '?',
                        // '<' and '{', fall in no class.
                        if (ch >= 48 && ch <= 57)
                        {
                            nm++;
                        }
                        if (ch >= 65 && ch <= 90)
                        {
                            up++;
                        }
                        if (ch >= 97 && ch <= 122)
                        {
                            lw++;
                        }
                        if (ch >= 32 && ch <= 47)
                        {
                            sls++;
                        }
                        if (ch >= 91 && ch <= 96)
                        {
                            sls++;
                        }
                    }
                    int abc = lw + up;
                    // For example, "abcD1!xy" has 6 letters, 1 digit and '!' (code 33), so it
                    // passes. "abcDEFG?1" fails, because '?' is code 63 and is not counted as a
                    // symbol.
                    if (abc > 3 && sls > 0 && nm > 0)
                    { _RetVal = true; }

                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("VALIDATE_PWD: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return _RetVal;
        }


        /// <summary>
        /// Get the transaction Ref unique .
        /// </summary>
        public string GET_REF_TRANS_NUM_DAILY()
        {
            string strRef = "";

            try
            {
                // The buffer holds Flag 2 refs of 15 characters; the fallback makes a Flag 1 ref
                // of 17 characters, so the length depends on whether the buffer had a value.
                lock (quTransRefNum.SyncRoot)
                if (quTransRefNum.Count > 0)
                    strRef = (string)quTransRefNum.Dequeue();
                else
                {
                    strRef = GENERATE_TRANS_REF_NUM_UNIQ(1);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }

        /// <summary>
        /// Thread function to generate numbers for transactoon And keeps running in background.
        /// </summary>
        private void GENERATE_REF_TRANS_NUM()
        {
            // Background loop for TRANS_REF_NUM. It keeps up to 500 Flag 2 refs that are unique
            // within the current UTC hour.
            REF_TYPE refType = REF_TYPE.TRANS_REF_NUM;
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            DateTime _CheckTm = new DateTime(_CurrentTm.Year,_CurrentTm.Month,_CurrentTm.Day,0,0,0);
            ArrayList tnTransList = new ArrayList();
            while (true)
            {
                try
                {                    
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {

                            while (quTransRefNum.Count < 500) // Bufferize 
                            {
                                DateTime _CNT = DateTime.Now.ToUniversalTime();
                                Thread.Sleep(50);
                                try
                                {
                                    
                                    // The hour is compared as well, so the queue and list are
                                    // cleared at every UTC hour change and the queued refs always
                                    // carry the current hour prefix. _CheckTm starts at hour 0, so
                                    // the first pass in any other hour clears them at once.
                                    if (_CheckTm.Day == _CNT.Day && _CheckTm.Year == _CNT.Year && _CheckTm.Month == _CNT.Month && _CheckTm.Hour == _CNT.Hour)
                                    {
                                        string strRef = GENERATE_TRANS_REF_NUM_UNIQ(2);
                                        if (!tnTransList.Contains(strRef))
                                        {
                                            quTransRefNum.Enqueue(strRef);
                                            tnTransList.Add(strRef);
                                        }
                                    }
                                    else
                                    {
                                        _CheckTm = _CNT;
                                        quTransRefNum.Clear();
                                        tnTransList.Clear();                                        
                                    }
                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_TRANS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_TRANS: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Transaction numbers generator refnum --->
        /// 'Day DD' + 'Month MM' + 4 digit year 'YYYY' + 'Hour HH', followed by
        /// 5 random digits for Flag 2, or 'Minutes MM' + 'Seconds SS' + 3 random digits for Flag 1.
        /// </summary>
        private string GENERATE_TRANS_REF_NUM_UNIQ(int Flag)
        {
            // Both layouts start with ddMMyyyyHH in UTC. Flag 2 adds 5 random digits, for 15
            // characters in total. Flag 1 adds mmss and 3 random digits, for 17 characters. Any
            // other Flag returns an empty string.
            string trnref = "";

            try
            {
                DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
                string sYr = _CurrentTm.Year.ToString();                
                string sMon = _CurrentTm.Month.ToString();
                if (sMon.Length == 1)
                    sMon = "0" + sMon;

                string sDay = _CurrentTm.Day.ToString();
                if (sDay.Length == 1)
                    sDay = "0" + sDay;

                string shrs = _CurrentTm.Hour.ToString();
                if (shrs.Length == 1)
                    shrs = "0" + shrs;

                // For example, day 5, month 3, hour 14 gives "0503", then the four-digit year,
                // then "14".
                string strdt = sDay + sMon + sYr + shrs;
                if (Flag == 2)
                {
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    // Next excludes its upper bound, so the value is 10000 to 99998 and always
                    // five digits.
                    int nrand = random.Next(10000, 99999);
                    trnref = strdt + nrand.ToString();
                }

                if (Flag == 1)
                {

                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    // The value is 100 to 998 and always three digits.
                    int nrand = random.Next(100, 999);
                    string sMin = _CurrentTm.Minute.ToString();
                    if (sMin.Length == 1)
                        sMin = "0" + sMin;
                    string sSec = _CurrentTm.Second.ToString();
                    if (sSec.Length == 1)
                        sSec = "0" + sSec;

                    trnref = strdt + sMin + sSec + nrand.ToString();
                }
            }
            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_TRANS_REF_NUM_UNIQ: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }
            return trnref;
        }

        public string GET_REF_TRANS_ALP_NUM_DAILY()
        {
            string strRef = "";

            try
            {
                lock (quTransRefALNU.SyncRoot)
                if (quTransRefALNU.Count > 0)
                    strRef = (string)quTransRefALNU.Dequeue();
                else
                {
                    // The fallback uses the mixed letter and digit pool, the same one as the
                    // buffered values, and is not recorded in the thread's list.
                    strRef = GENERATE_TRANS_REF_ALPNUM_UNIQ(1);
                }
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GET_REF_NUMERIC_SHORT: " + ex.Message.ToString(), LogItemSeverity.ERROR);
            }

            return strRef;
        }

        private string GENERATE_TRANS_REF_ALPNUM_UNIQ(int Flag)
        {
            string str = "";
            // Flag 2 switches to a letters-only pool; every other Flag uses letters and digits.
            string strA = "ABCDEFGHIJKLMNOPQRSTUVXYZ0123456789123645";

            if (Flag == 2)
                strA = "ABCDEFGHIJKLMNOPQRSTUVXYZABCDEFGHIJKLMNOPQRSTUVXYZ";

            
            try
            {
                Random random = new Random(Guid.NewGuid().GetHashCode());
                // Always 16 characters drawn from the chosen pool, with repeats allowed.
                string strRef = new string(Enumerable.Repeat(strA, 16).Select(s => s[random.Next(s.Length)]).ToArray()).ToString().ToUpper();
                str = strRef;
            }

            catch (Exception ex)
            {
                oLogMsg.logMsg("GENERATE_TRANS_REF_ALPNUM_UNIQ: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                return str;
            }

            return str;
        }



        /// <summary>
        /// The encrypt function 
        /// </summary>
        /// <returns>
        /// The encrypted string.
        /// </returns>
        /// <param name="encryptString">
        ///  The string to encrypt.
        /// </param>
        public String Encrypt(String encryptString)
        {
            String encryptCode = "ENCRYPTION_KEY_PLACEHOLDER";
            // The text is encoded as UTF-16 (Encoding.Unicode); Decrypt must decode with the same
            // encoding.
            byte[] _toEncry = Encoding.Unicode.GetBytes(encryptString);
            
            using (Aes aes = Aes.Create())
            {
                // The key and IV are derived from a fixed passphrase and salt, so every call uses
                // the same key and IV, and the same input always gives the same Base64 output.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(encryptCode, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                // GetBytes continues one derived stream: the first 32 bytes are the key and the
                // next 16 the IV. Decrypt must take them in the same order and sizes.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(_toEncry, 0, _toEncry.Length);
                        // Closing the CryptoStream writes the final padded block, which must
                        // happen before ms.ToArray reads the result.
                        cs.Close();
                    }
                    // The ciphertext is returned as standard Base64, which can contain '+', '/'
                    // and '='.
                    encryptString = Convert.ToBase64String(ms.ToArray());
                }
            }
            return encryptString;
        }


        /// <summary>
        /// The function for decrypting the string.
        /// Works on basis of UNICODE characters.
        /// </summary>
        /// <returns>
        /// The string decrypted
        /// </returns>
        /// <param name="cipherText">
        /// The string to decrypt
        /// </param>
        public String Decrypt(String cipherText)
        {

            String encryptCode = "ENCRYPTION_KEY_PLACEHOLDER";
            // Turns spaces back into '+', since a '+' in Base64 text comes back as a space after
            // URL form decoding.
            cipherText = cipherText.Replace(" ", "+");
            // Not wrapped in try: bad Base64 throws FormatException to the caller.
            byte[] _tDecry = Convert.FromBase64String(cipherText);
            

            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(encryptCode, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(_tDecry, 0, _tDecry.Length);
                        // Closing finalizes the decryption; a wrong key or corrupted text usually
                        // fails the padding check here and throws CryptographicException.
                        cs.Close();
                    }
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
                        
            
            return cipherText;
        }

        /// <summary>
        /// Thread function to generate alphanumeric refs for transactoon And keeps running in background.
        /// </summary>
        private void GENERATE_REF_TRANS_ALPNUM()
        {
            // Background loop for TRANS_ALP_NUM. It keeps up to 500 16-character refs from
            // GENERATE_TRANS_REF_ALPNUM_UNIQ(1).
            REF_TYPE refType = REF_TYPE.TRANS_ALP_NUM;
            DateTime _CurrentTm = DateTime.Now.ToUniversalTime();
            DateTime _CheckTm = new DateTime(_CurrentTm.Year, _CurrentTm.Month, _CurrentTm.Day, 0, 0, 0);
            ArrayList tnAlphaList = new ArrayList();
            while (true)
            {
                try
                {
                    if (ht_Status.Contains(refType))
                    {
                        GENERATE_REF_CFG oCfg = (GENERATE_REF_CFG)ht_Status[refType];
                        if (oCfg.oStatus == ENABLE_DISABLE.Selected)
                        {
                            DateTime _CNT = DateTime.Now.ToUniversalTime();
                            // Only the day of the month is compared, and only once per outer pass.
                            // A fill loop that runs past midnight is not cleared until the next
                            // pass.
                            if (_CheckTm.Day != _CNT.Day)
                            {
                                // Clears the queue but not tnAlphaList, so a ref is checked
                                // against every value enqueued since the thread started, not just
                                // today's.
                                quTransRefALNU.Clear();
                                _CheckTm = new DateTime(_CNT.Year, _CNT.Month, _CNT.Day, 0, 0, 0);
                            }

                            while (quTransRefALNU.Count < 500) // Bufferize 
                            {
                                
                                Thread.Sleep(50);
                                try
                                {
                                    // Uses Flag 1 (letters and digits) for buffered values, the
                                    // same pool as the on-demand fallback.
                                    string strRef = GENERATE_TRANS_REF_ALPNUM_UNIQ(1);                                    
                                    if (!tnAlphaList.Contains(strRef))
                                    {
                                        quTransRefALNU.Enqueue(strRef);
                                        tnAlphaList.Add(strRef);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    oLogMsg.logMsg("GENERATE_REF_TRANS_ALPNUM: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                                }
                            }


                        }
                    }
                }
                catch (Exception ex)
                {
                    oLogMsg.logMsg("GENERATE_REF_TRANS_ALPNUM: " + ex.Message.ToString(), LogItemSeverity.ERROR);
                }

                Thread.Sleep(1000);
            }
        }
    }
}
