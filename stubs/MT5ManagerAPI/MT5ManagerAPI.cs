// Stand-in for the MT5 trading server's manager API (the trading server can't be had here; test/dev only).
// It serves what a tester gives it, from plain files in the folder that [MT_DLL_PATH] Path names:
//   accounts.txt  one account a line:  <login> <balance> <equity>
//   deals.txt     one deal a line:     <login> <yyyy-MM-dd HH:mm:ss> <TRADE|BALANCE> <symbol> <BUY|SELL> <volume> <profit>
// Volume is in lots x 10000 as the server reports it; a BALANCE line's profit is the amount of the operation.
// Lines starting with '#' are ignored. The files are read on every call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StructNxLib;

namespace MT5ManagerAPI
{
    public class MT5ManagerAPI
    {
        private readonly string dataFolder;
        private readonly List<MT_MANAGER_INFO> lstManagers = new List<MT_MANAGER_INFO>();
        private readonly LoggerNxLib.LoggerNxLib oLogMsg;

        public MT5ManagerAPI(LoggerNxINI oLoggerINI, DBConfigNxINI oDBConfig, MTDLLPATHINI oMTConfigINI, string LogName)
        {
            oLogMsg = new LoggerNxLib.LoggerNxLib(oLoggerINI, oDBConfig, LogName);
            dataFolder = Directory.Exists(oMTConfigINI.Path) ? oMTConfigINI.Path : Path.GetDirectoryName(oMTConfigINI.Path);
        }

        /// <summary>Connects a manager and returns its index (from 1) in Result.</summary>
        public Ret_INT INITIAL_ADD_MANAGER(MT_MANAGER_INFO oManInfo)
        {
            lock (lstManagers)
            {
                lstManagers.Add(oManInfo);
                oLogMsg.logMsg("INITIAL_ADD_MANAGER: manager " + oManInfo.ManagerID + " on " + oManInfo.ServerConfig, LogItemSeverity.logSeverityInfo);
                return new Ret_INT { Result = lstManagers.Count };
            }
        }

        /// <summary>Server time in seconds since 1970-01-01 (UTC now).</summary>
        public double GET_SERVER_TIME(int ManagerIndex)
        {
            return Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
        }

        /// <summary>The account's deals whose time falls in [dtFrom, dtTo).</summary>
        public USER_DEAL_ALL GET_IB_USER_DEALS(long Account, string dtFrom, string dtTo, int ManagerIndex)
        {
            USER_DEAL_ALL oAll = new USER_DEAL_ALL { lstDeal = new List<USER_DEAL>() };
            DateTime dtStart = ParseTime(dtFrom), dtEnd = ParseTime(dtTo);
            long DealID = 0;
            foreach (string[] f in ReadLines("deals.txt"))
            {
                DealID++;
                DateTime dtDeal = ParseTime(f[1] + " " + f[2]);
                if (Convert.ToInt64(f[0]) != Account || dtDeal < dtStart || dtDeal >= dtEnd)
                    continue;
                bool blnTrade = f[3].Equals("TRADE", StringComparison.OrdinalIgnoreCase);
                USER_DEAL oDeal = new USER_DEAL
                {
                    DealID = DealID,
                    Account = Account,
                    Timestamp = dtDeal.ToString("yyyy-MM-dd HH:mm:ss"),
                    oSubType = blnTrade ? BALANCE_CREDIT.CREDIT_DEPOSIT : BALANCE_CREDIT.BALANCE,
                    Symbol = f[4],
                    Buy_Sell = f[5].Equals("SELL", StringComparison.OrdinalIgnoreCase) ? BUY_SELL_I.SELL : BUY_SELL_I.BUY,
                    Volume = double.Parse(f[6], CultureInfo.InvariantCulture),
                    Profit = double.Parse(f[7], CultureInfo.InvariantCulture)
                };
                oAll.lstDeal.Add(oDeal);
            }
            return oAll;
        }

        /// <summary>The account's balance and equity, or an empty record (MT4Accont 0) when unknown.</summary>
        public MQ_ACCOUNT_INFO GET_ACCOUNT_INFO(long Account, int ManagerIndex)
        {
            foreach (string[] f in ReadLines("accounts.txt"))
            {
                if (Convert.ToInt64(f[0]) == Account)
                    return new MQ_ACCOUNT_INFO
                    {
                        MT4Accont = Account,
                        Balance = double.Parse(f[1], CultureInfo.InvariantCulture),
                        Equity = double.Parse(f[2], CultureInfo.InvariantCulture)
                    };
            }
            return new MQ_ACCOUNT_INFO { ERR_MSG = "Account not found" };
        }

        private IEnumerable<string[]> ReadLines(string FileName)
        {
            string sFile = Path.Combine(dataFolder, FileName);
            if (!File.Exists(sFile))
                yield break;
            foreach (string sLine in File.ReadAllLines(sFile))
            {
                if (sLine.Trim().Length == 0 || sLine.TrimStart().StartsWith("#"))
                    continue;
                yield return sLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private static DateTime ParseTime(string sTime)
        {
            return DateTime.ParseExact(sTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
