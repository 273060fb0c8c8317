/*
 * Keeps a table of login sessions keyed by random token strings that expire after a set number of
 * idle minutes. The constructor starts two endless threads: one keeps a queue of pre-made tokens
 * topped up, and the other removes sessions that have gone idle too long. GENERATE_USER_SESSION
 * takes a token from the queue, or makes one on the spot when the queue is empty, and records a
 * stamp for the user under it. VALIDATE_USER_SESSION looks the token up and refreshes its
 * last-used time, which pushes back its expiry. The queue and the table are shared across threads,
 * and every change to them happens under their SyncRoot locks.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Threading;
using StructNxLib;

namespace AuthenticationAPI
{
    public class SESSION_STAMP
    {
        public Int64 Login;
        public string Session;
        public DateTime dtCreated;
        /// <summary>
        /// Last time the session was created or validated, in UTC; the idle timeout is measured
        /// from this value.
        /// </summary>
        public DateTime dtLast;
    }
    public class SESSION_RET
    {
        public Int64 Login;
        public Boolean isActive;
        public string Msg;
    }
    public class SESSION_CREATE
    {
        public Int64 Login;
        public string Session;
        public string Msg;
    }
    public class AuthenticationAPI
    {
        LoggerNxLib.LoggerNxLib oLogMsg = null;

        private const string Alphabet = "abcdefghijklmnopqrstuvwxyz";
        private const string AlphabetBig = "ABCDEFGHIJKLMNOPQRSTUVXYZ";
        private const string Numbers = "0123456789";
        private const string SymbolPrm = "!@#$%^&*()-_=+[]{}<>?";

        /// <summary>
        /// Token length in characters; the constructor replaces this default.
        /// </summary>
        private int SessionLen = 35;

        /// <summary>
        /// Holds pre-made token strings that GENERATE_SESSION fills and GET_SESSION_TOKEN drains.
        /// </summary>
        Queue quToken = new Queue();
        /// <summary>
        /// Maps each token string to its SESSION_STAMP.
        /// </summary>
        Hashtable ht_Session_UserID = new Hashtable();
        /// <summary>
        /// Idle timeout in minutes; the constructor replaces this default.
        /// </summary>
        private int ValidSessionDur = 15;

        private void VALIDATE_SESSION()
        {
            while (true)
            {
                DateTime dtNow = DateTime.Now.ToUniversalTime();
                try
                {
                    // The loop walks a shallow copy so the live table can change while it runs.
                    // The stamps are the same objects, so a dtLast refreshed in the meantime is
                    // seen by the check under the lock.
                    Hashtable ht_cln = (Hashtable)ht_Session_UserID.Clone();
                    foreach (DictionaryEntry oNode in ht_cln)
                    {
                        SESSION_STAMP s_stamp = (SESSION_STAMP)oNode.Value;
                        // With a 15 minute timeout, a session last used 14.9 minutes ago is kept
                        // and one used 15.0 minutes ago is removed.
                        if ((dtNow - s_stamp.dtLast).TotalMinutes < ValidSessionDur) continue;

                        lock (ht_Session_UserID.SyncRoot)
                        if (ht_Session_UserID.Contains(s_stamp.Session) && (dtNow - s_stamp.dtLast).TotalMinutes >= ValidSessionDur)
                        {
                            ht_Session_UserID.Remove(s_stamp.Session);
                            oLogMsg.logMsg("VALIDATE_SESSION: Session deleted for user " + s_stamp.Login.ToString(), LogItemSeverity.Important);
                        }
                    }
                }
                catch (Exception exp1)
                {
                    oLogMsg.logMsg("VALIDATE_SESSION " + exp1.Message.ToString(), LogItemSeverity.Important);
                }
                // Sweeps about once a second, so a session can outlive its timeout by up to a
                // second.
                Thread.Sleep(1000);
            }
        }
        private string GET_SESSION_TOKEN()
        {
            string sToken = "";
            try
            {
                lock (quToken.SyncRoot)
                if (quToken.Count > 0)
                    sToken = (string)quToken.Dequeue();
                else
                    sToken = GENERATE_TOKEN(SessionLen);
            }
            catch (Exception exp1)
            {
                oLogMsg.logMsg("GET_REF_ALPHA_NUMERIC_SHORT: " + exp1.Message.ToString(), LogItemSeverity.Important);
            }
            return sToken;
        }
        private string GENERATE_TOKEN(int length)
        {
            // 26 lowercase letters, 26 uppercase letters and 21 symbols give 73 characters. For
            // example, a random value of 100 gives 100 % 73 = 27, which picks 'B'.
            string allowedChars = Alphabet + Alphabet.ToUpper() + SymbolPrm;
            char[] result = new char[length];
            try
            {
                using (var rng = RandomNumberGenerator.Create())
                {
                    // Each character takes four fresh random bytes, read as one unsigned integer.
                    byte[] uintBuffer = new byte[sizeof(uint)];
                    for (int i = 0; i < length; i++)
                    {
                        rng.GetBytes(uintBuffer);
                        uint num = BitConverter.ToUInt32(uintBuffer, 0);
                        result[i] = allowedChars[(int)(num % (uint)allowedChars.Length)];
                    }
                }
            }
            catch (Exception exp1)
            {
                oLogMsg.logMsg("GENERATE_USR_PWD: " + exp1.Message.ToString(), LogItemSeverity.Important);
            }
            return new string(result);
        }
        private void GENERATE_SESSION()
        {
            // Remembers every token queued since midnight UTC so that a duplicate drawn the same
            // day is dropped instead of queued.
            ArrayList arLst = new ArrayList();
            DateTime dt_grbg_vol = DateTime.Now.ToUniversalTime();
            DateTime dt_grbg = new DateTime(dt_grbg_vol.Year, dt_grbg_vol.Month, dt_grbg_vol.Day, 0, 0, 0);
            while (true)
            {
                try
                {
                    // Tops the queue up to 500 tokens at one attempt every 50 ms, then checks
                    // again every second once the queue is full.
                    while (quToken.Count < 500)
                    {
                        DateTime dtNow = DateTime.Now.ToUniversalTime();
                        try
                        {
                            // On the first pass after the UTC date changes, no token is made. The
                            // list and queue are cleared and the day marker moves forward, so
                            // filling starts again on the next pass.
                            if (dt_grbg.Day == dtNow.Day && dt_grbg.Year == dtNow.Year && dt_grbg.Month == dtNow.Month)
                            {
                                string sToken = GENERATE_TOKEN(SessionLen);
                                if (!arLst.Contains(sToken))
                                {
                                    lock (quToken.SyncRoot) quToken.Enqueue(sToken);
                                    arLst.Add(sToken);
                                }
                            }
                            else
                            {
                                //Delete the queue and token when the day rolls over
                                arLst.Clear();
                                lock (quToken.SyncRoot) quToken.Clear();

                                dt_grbg = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, 0, 0, 0);
                            }

                            Thread.Sleep(50);
                        }
                        catch (Exception exp1)
                        {
                            oLogMsg.logMsg("ALPHA_NUMERIC_SHORT: " + exp1.Message.ToString(), LogItemSeverity.Important);
                        }
                    }
                }
                catch (Exception exp1)
                {
                    oLogMsg.logMsg("GENERATE_SESSION " + exp1.Message.ToString(), LogItemSeverity.Important);
                }
                Thread.Sleep(1000);
            }
        }
        public AuthenticationAPI(LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig,
            string LogName, int _SessionLen, int ValidSession)
        {
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
            try
            {
                // Both settings are stored before the threads start, so the threads use the new
                // length and timeout from their first pass.
                SessionLen = _SessionLen;
                ValidSessionDur = ValidSession;

                ThreadStart oThreadGen = delegate
                {
                    GENERATE_SESSION();
                };

                Thread oTrd = new Thread(oThreadGen);
                oTrd.Start();

                ThreadStart oThreadVal = delegate
                {
                    VALIDATE_SESSION();
                };

                Thread oTrdVal = new Thread(oThreadVal);
                oTrdVal.Start();
            }
            catch (Exception exp)
            {
                oLogMsg.logMsg("AuthenticationAPI " + exp.Message.ToString(), LogItemSeverity.Important);
            }
        }

        public SESSION_CREATE GENERATE_USER_SESSION(Int64 UserID)
        {
            SESSION_CREATE ret_ses = new SESSION_CREATE();
            ret_ses.Session = "";
            string sToken = GET_SESSION_TOKEN();
            try
            {
                // An empty token means GET_SESSION_TOKEN failed, so no stamp is stored and Login
                // is set to 0.
                if (sToken.Length > 0)
                {
                    SESSION_STAMP s_stamp = new SESSION_STAMP();
                    s_stamp.dtCreated = DateTime.Now.ToUniversalTime();
                    s_stamp.dtLast = DateTime.Now.ToUniversalTime();
                    s_stamp.Login = UserID;
                    s_stamp.Session = sToken;

                    lock (ht_Session_UserID.SyncRoot)
                    if (!ht_Session_UserID.Contains(sToken))
                        ht_Session_UserID.Add(sToken, s_stamp);

                    ret_ses.Session = sToken;
                    ret_ses.Login = UserID;
                }
                else
                {
                    ret_ses.Msg = "Failed to create session";
                    ret_ses.Login = 0;
                }
            }
            catch (Exception exp)
            {
                oLogMsg.logMsg("GENERATE_USER_SESSION: Failed to create session " + exp.Message.ToString(), LogItemSeverity.Important);
            }
            return ret_ses;
        }
        public SESSION_RET VALIDATE_USER_SESSION(string Session)
        {
            SESSION_RET ret_ses = new SESSION_RET();
            ret_ses.isActive = false;
            try
            {
                // Lookup and refresh run under the same lock that the sweeper uses, so a session
                // cannot be removed partway through being validated.
                lock (ht_Session_UserID.SyncRoot)
                if (ht_Session_UserID.Contains(Session))
                {
                    SESSION_STAMP s_stamp = (SESSION_STAMP)ht_Session_UserID[Session];
                    // Each successful validation resets the idle timer, which makes the expiry
                    // sliding.
                    s_stamp.dtLast = DateTime.Now.ToUniversalTime();

                    ret_ses.isActive = true;
                    ret_ses.Login = s_stamp.Login;

                    ht_Session_UserID[Session] = s_stamp;
                }
                else
                {
                    // Unknown tokens and expired tokens that the sweeper has already removed both
                    // get this message, with isActive left false and Login left 0.
                    ret_ses.Msg = "Invalid/Expired session, re-authenticate for the token ";
                }
            }
            catch (Exception exp1)
            {
                oLogMsg.logMsg("VALIDATE_USER_SESSION: " + exp1.Message.ToString(), LogItemSeverity.Important);
            }

            return ret_ses;
        }
    }
}
