/*
 * Serializable report records for IB earnings and trading statistics, with no logic of their own.
 * Most come as a single-row type and a wrapper that holds a list of rows, often beside a separate
 * Count, totals or one shared timestamp; none of these aggregate members is computed from the
 * list, so the producer must set each one. Each member's wire name is its field name, so renaming
 * one breaks existing payloads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace StructCRMLib
{
    [DataContract]
    public class TRX_ADM_STAT_DSH
    {
        [DataMember]
        public List<TRX_ADM_STAT_TM> lstStat;
    }

    [DataContract]
    public class TRX_ADM_STAT_TM
    {
    }

    [DataContract]
    public class TRX_IB_ADM_EARN
    {
        [DataMember]
        public double Comm;
        [DataMember]
        public int Count;
        [DataMember]
        public TIMESTAMP_INFO Tm;
    }

    [DataContract]
    public class TRX_IB_ADM_EARN_ALL
    {
        [DataMember]
        public List<TRX_IB_ADM_EARN> lstEarn;
        [DataMember]
        public double OvlAll;
        [DataMember]
        public int Count;
        [DataMember]
        public double Total;
    }

    [DataContract]
    public class TRX_IB_ADM_PROFILE_EARN_DAILY
    {
        [DataMember]
        public TRX_USER_SNAP oUser;
        [DataMember]
        public double Comm;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// Tm sits on the wrapper only, so every row in lstEarn shares one timestamp; the rows carry a
    /// user snapshot, a commission and a count.
    /// </summary>
    [DataContract]
    public class TRX_IB_ADM_PRO_EARN_DAILY_ALL
    {
        [DataMember]
        public List<TRX_IB_ADM_PROFILE_EARN_DAILY> lstEarn;
        [DataMember]
        public int Count;
        [DataMember]
        public TIMESTAMP_INFO Tm;
    }

    /// <summary>
    /// Lvl is on each account row, so rows of different levels can share one list.
    /// </summary>
    [DataContract]
    public class TRX_IB_BY_REFER_ACCOUNT
    {
        [DataMember]
        public TIMESTAMP_INFO Tm;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Lot;
        [DataMember]
        public long Account;
        [DataMember]
        public int Lvl;
    }

    /// <summary>
    /// Groups per-account rows under one user identity; Profile is an int here, while
    /// TRX_IB_EARN_BY_REFER and TRX_IB_REFER use a long.
    /// </summary>
    [DataContract]
    public class TRX_IB_BY_REFER_ACCOUNT_v2
    {
        [DataMember]
        public List<TRX_IB_BY_REFER_ACCOUNT> lstAccount;
        [DataMember]
        public string Email;
        [DataMember]
        public string Name;
        [DataMember]
        public int Profile;
    }

    [DataContract]
    public class TRX_IB_EARN
    {
        [DataMember]
        public TIMESTAMP_INFO Tm;
        [DataMember]
        public int CommID;
        [DataMember]
        public double Comm;
        [DataMember]
        public STATUS Status;
        [DataMember]
        public int From;
    }

    /// <summary>
    /// Profile is an int, unlike the long Profile of TRX_IB_EARN_BY_REFER, so passing that value in
    /// needs a narrowing cast.
    /// </summary>
    [DataContract]
    public class TRX_IB_EARN_ADD
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public TRX_IB_EARN oEarn;
    }

    [DataContract]
    public class TRX_IB_EARN_ADM_GET
    {
        [DataMember]
        public TRX_IB_EARN oEarn;
        [DataMember]
        public TRX_USER_SNAP UserInfo;
    }

    [DataContract]
    public class TRX_IB_EARN_ADM_GET_ALL
    {
        [DataMember]
        public List<TRX_IB_EARN_ADM_GET> lstEarn;
        [DataMember]
        public int Count;
    }

    [DataContract]
    public class TRX_IB_EARN_ALL
    {
        [DataMember]
        public List<TRX_IB_EARN> lstEarn;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// lstEarn holds per-referral rows, while Commission, the T_ fields and oLactCal describe the
    /// whole set.
    /// </summary>
    [DataContract]
    public class TRX_IB_EARN_ALL_v2
    {
        [DataMember]
        public List<TRX_IB_EARN_BY_REFER> lstEarn;
        [DataMember]
        public TIMESTAMP_INFO oLactCal;
        [DataMember]
        public double Commission;
        [DataMember]
        public double T_Business;
        [DataMember]
        public double T_Lots;
        [DataMember]
        public int T_Referred;
        [DataMember]
        public int Count;
    }

    [DataContract]
    public class TRX_IB_EARN_BY_REFER
    {
        [DataMember]
        public TIMESTAMP_INFO Tm;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Lot;
        [DataMember]
        public int Lvl;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public long Profile;
    }

    /// <summary>
    /// Refer and Referby are ints while Profile is a long; Busi and Lot are doubles.
    /// </summary>
    [DataContract]
    public class TRX_IB_REFER
    {
        [DataMember]
        public int Refer;
        [DataMember]
        public int Referby;
        [DataMember]
        public double Busi;
        [DataMember]
        public double Lot;
        [DataMember]
        public long Profile;
    }

    [DataContract]
    public class TRX_IB_SUBIB_EARN
    {
        [DataMember]
        public TRX_USER_SNAP Referal;
        [DataMember]
        public TIMESTAMP_INFO Tm;
        [DataMember]
        public double Comm;
        [DataMember]
        public int Level;
        [DataMember]
        public double Lot;
        [DataMember]
        public STATUS Status;
    }

    /// <summary>
    /// The flat form of a sub-IB earning: Referal is an int ID where TRX_IB_SUBIB_EARN has a
    /// TRX_USER_SNAP, and Status is a plain int where it has STATUS, so moving between the two
    /// forms needs each converted.
    /// </summary>
    [DataContract]
    public class TRX_IB_SUBIB_EARN_ADD
    {
        [DataMember]
        public int EarnID;
        [DataMember]
        public int Profile;
        [DataMember]
        public int Referal;
        [DataMember]
        public double Comm;
        [DataMember]
        public int Level;
        [DataMember]
        public double Lot;
        [DataMember]
        public int Status;
    }

    /// <summary>
    /// Holds sub-IB rows beside one CommID for the whole list; the rows themselves carry no
    /// commission ID.
    /// </summary>
    [DataContract]
    public class TRX_IB_SUBIB_EARN_ALL
    {
        [DataMember]
        public List<TRX_IB_SUBIB_EARN> lstEarn_SubIB;
        [DataMember]
        public int CommID;
    }

    [DataContract]
    public class TRX_IN_PARAM
    {
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
    }

    [DataContract]
    public class TRX_MANAGER
    {
        [DataMember]
        public int ManagerIndex;
        [DataMember]
        public int ManagerID;
        [DataMember]
        public string Password;
        [DataMember]
        public string Server;
        [DataMember]
        public DEMO_LIVE oDemo;
    }

    [DataContract]
    public class TRX_PROFILE
    {
        [DataMember]
        public string Email;
        [DataMember]
        public string First;
        [DataMember]
        public string Phone;
    }

    /// <summary>
    /// Per-symbol trade figures: Buy, Sell, Loss and Pro are int counts, while Lt, PL, Loss_V and
    /// Pro_V are doubles, so each of Loss and Pro has its value in a separate member.
    /// </summary>
    [DataContract]
    public class TRX_STAT_SYMBOL_INFO
    {
        [DataMember]
        public string Symbol;
        [DataMember]
        public double Lt;
        [DataMember]
        public double PL;
        [DataMember]
        public int Buy;
        [DataMember]
        public int Sell;
        [DataMember]
        public int Loss;
        [DataMember]
        public double Loss_V;
        [DataMember]
        public int Pro;
        [DataMember]
        public double Pro_V;
    }

    /// <summary>
    /// A small user snapshot (int UserID, Email, Name) embedded in earning rows in place of a full
    /// profile.
    /// </summary>
    [DataContract]
    public class TRX_USER_SNAP
    {
        [DataMember]
        public int UserID;
        [DataMember]
        public string Email;
        [DataMember]
        public string Name;
    }
}
