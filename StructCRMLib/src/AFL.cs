/*
 * Data contracts for users, rewards, holding plans, reward triggers, wallet balances and
 * withdrawal requests. Each class is marked DataContract, and only its DataMember fields are
 * serialized, so a field added without DataMember never leaves the process. A member absent from
 * incoming data deserializes to its default: 0, null, or the enum's zero value. Several come in
 * families: a plain type holds the data, an _ADD type wraps it for creation, a _GET type adds the
 * stored id, and some _ALL types hold a list with a Count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace StructCRMLib
{
    /// <summary>
    /// Count is a separate member, not computed from lstUsers; its value is whatever the sender
    /// set.
    /// </summary>
    [DataContract]
    public class AFL_ADM_USER_ALL
    {
        [DataMember]
        public List<AFL_USER_SIGNUP_GET> lstUsers;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// The dates travel as strings, so their format is agreed between the two ends and not checked
    /// by this type; Initial and MaxCount are plain ints sent beside the filter.
    /// </summary>
    [DataContract]
    public class AFL_FILTER_REWRDA_TRG
    {
        [DataMember]
        public ENABLE_DISABLE Status;
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;
        [DataMember]
        public int RewardID;
        [DataMember]
        public FILTER_TYPE oType;
        [DataMember]
        public string Value;
        [DataMember]
        public int MaxCount;
        [DataMember]
        public int Initial;
    }

    /// <summary>
    /// Each AFL_HOLDING_RANGE in lstRange carries its own Min, Max, Interest and caps; these types
    /// hold values only, and any ordering of the ranges or check of Min against Max is left to the
    /// code that reads them.
    /// </summary>
    [DataContract]
    public class AFL_HOLDING
    {
        [DataMember]
        public List<AFL_HOLDING_RANGE> lstRange;
        [DataMember]
        public string Holding;
        [DataMember]
        public int Locking;
    }

    /// <summary>
    /// Wraps AFL_HOLDING for creation; AFL_HOLDING_GET carries the same object plus the HoldingID.
    /// </summary>
    [DataContract]
    public class AFL_HOLDING_ADD
    {
        [DataMember]
        public AFL_HOLDING oHolding;
    }

    [DataContract]
    public class AFL_HOLDING_GET
    {
        [DataMember]
        public AFL_HOLDING oHolding;
        [DataMember]
        public int HoldingID;
    }

    [DataContract]
    public class AFL_HOLDING_RANGE
    {
        [DataMember]
        public int DurationCap;
        [DataMember]
        public double MaxCap;
        [DataMember]
        public double Interest;
        [DataMember]
        public double Max;
        [DataMember]
        public double Min;
    }

    /// <summary>
    /// The Valid_ thresholds come in two groups, plain and Direct_; the business and lot values are
    /// doubles, and the refer values are ints. The three banners are separate string fields, not a
    /// list.
    /// </summary>
    [DataContract]
    public class AFL_REWARD_CFG
    {
        [DataMember]
        public string Reward;
        [DataMember]
        public double Valid_Business;
        [DataMember]
        public double Valid_Lot;
        [DataMember]
        public int Valid_Refer;
        [DataMember]
        public double Valid_Direct_Busi;
        [DataMember]
        public double Valid_Direct_Lot;
        [DataMember]
        public int Valid_Direct_Refer;
        [DataMember]
        public int LockingDays;
        [DataMember]
        public string Banner1;
        [DataMember]
        public string Banner2;
        [DataMember]
        public string Banner3;
        [DataMember]
        public int Duration;
        [DataMember]
        public string RewardInfo;
        [DataMember]
        public string TnC;
        [DataMember]
        public ENABLE_DISABLE oStatus;
    }

    /// <summary>
    /// AFL_REWARD_CFG_ADD and AFL_REWARD_CFG_GET share one AFL_REWARD_CFG; only the _GET form
    /// carries RewardID.
    /// </summary>
    [DataContract]
    public class AFL_REWARD_CFG_ADD
    {
        [DataMember]
        public AFL_REWARD_CFG oCFG;
    }

    [DataContract]
    public class AFL_REWARD_CFG_GET
    {
        [DataMember]
        public AFL_REWARD_CFG oCFG;
        [DataMember]
        public int RewardID;
    }

    [DataContract]
    public class AFL_REWARD_USER_ADD
    {
        [DataMember]
        public int RewardID;
        [DataMember]
        public int Profile;
        /// <summary>
        /// The reward's time: bound as @TmVal and @Time against the datetime columns
        /// TimestampVal and Timestamp.
        /// </summary>
        [DataMember]
        public DateTime dtVal;
        [DataMember]
        public string TriggerLog;
    }

    /// <summary>
    /// Status is a plain int here, not ENABLE_DISABLE, so any integer is carried as is; both times
    /// are TIMESTAMP_INFO, while AFL_REWARD_USER_ADD sends a DateTime.
    /// </summary>
    [DataContract]
    public class AFL_REWARD_USER_GET
    {
        [DataMember]
        public AFL_REWARD_USER_INFO oInfo;
        [DataMember]
        public int RewardTrgID;
        [DataMember]
        public int RewardID;
        [DataMember]
        public int Status;
        [DataMember]
        public TIMESTAMP_INFO dtTm;
        [DataMember]
        public TIMESTAMP_INFO dtTmVal;
    }

    [DataContract]
    public class AFL_REWARD_USER_GET_ALL
    {
        [DataMember]
        public List<AFL_REWARD_USER_GET> lstReward;
        [DataMember]
        public int Count;
    }

    [DataContract]
    public class AFL_REWARD_USER_INFO
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public string TriggerLog;
    }

    /// <summary>
    /// Holds the same ids, status and times as AFL_REWARD_USER_GET in flat form, with the Reward
    /// name in place of the Profile.
    /// </summary>
    [DataContract]
    public class AFL_REWARD_USER_TRG
    {
        [DataMember]
        public int RewardTrgID;
        [DataMember]
        public int RewardID;
        [DataMember]
        public string Reward;
        [DataMember]
        public string TriggerLog;
        [DataMember]
        public TIMESTAMP_INFO dtTm;
        [DataMember]
        public int Status;
        [DataMember]
        public TIMESTAMP_INFO dtTmVal;
    }

    [DataContract]
    public class AFL_USER_ACCOUNT
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public string Account;
    }

    [DataContract]
    public class AFL_USER_CHNG_PWD
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public string Old_Pwd;
        [DataMember]
        public string New_Pwd;
    }

    [DataContract]
    public class AFL_USER_EDIT
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public string First;
        [DataMember]
        public string Last;
        [DataMember]
        public string Addr;
        [DataMember]
        public string City;
        [DataMember]
        public string Country;
        [DataMember]
        public string State;
        [DataMember]
        public string Zipcode;
    }

    /// <summary>
    /// T_Refer and D_Refer are doubles here, while AFL_CLNT_DSH_BCH carries fields of the same
    /// names as ints.
    /// </summary>
    [DataContract]
    public class AFL_USER_INFO
    {
        [DataMember]
        public string First;
        [DataMember]
        public string Last;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public string ReferCode;
        [DataMember]
        public double T_Business;
        [DataMember]
        public double T_Lot;
        [DataMember]
        public double T_Refer;
        [DataMember]
        public double S_Business;
        [DataMember]
        public double S_Lot;
        [DataMember]
        public double D_Business;
        [DataMember]
        public double D_Lot;
        [DataMember]
        public double D_Refer;
        [DataMember]
        public int CommissionPlan;
        [DataMember]
        public string Commission;
        [DataMember]
        public string UserCode;
        [DataMember]
        public string Addr;
        [DataMember]
        public string City;
        [DataMember]
        public string State;
        [DataMember]
        public string Zipcode;
        [DataMember]
        public string Country;
        [DataMember]
        public TIMESTAMP_INFO oUsrCreated;
    }

    [DataContract]
    public class AFL_USER_LOGIN
    {
        [DataMember]
        public string Email_Phone;
        [DataMember]
        public string Password;
    }

    [DataContract]
    public class AFL_USER_RESET_PWD
    {
        [DataMember]
        public string Email_Phone;
    }

    [DataContract]
    public class AFL_USER_SIGNUP
    {
        [DataMember]
        public string Email_Phone;
        [DataMember]
        public string First;
        [DataMember]
        public string Last;
        [DataMember]
        public string Password;
        [DataMember]
        public string ReferCode;
        [DataMember]
        public int Source;
        [DataMember]
        public string IPAddr;
    }

    /// <summary>
    /// ReferBy appears both here and inside oUsrInfo; the two are separate members, and nothing in
    /// these types keeps them equal.
    /// </summary>
    [DataContract]
    public class AFL_USER_SIGNUP_GET
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public AFL_USER_SIGNUP_INFO oUsrInfo;
        [DataMember]
        public ENABLE_DISABLE sLogin;
        [DataMember]
        public ENABLE_DISABLE sTrans;
        [DataMember]
        public string Commission;
        [DataMember]
        public string ReferCode;
        [DataMember]
        public int ReferBy;
        [DataMember]
        public TIMESTAMP_INFO oCreated;
        [DataMember]
        public TIMESTAMP_INFO oLastLogin;
    }

    /// <summary>
    /// Address and contact are nested as USER_ADDR and USER_CONTACT, unlike the flat Addr, City,
    /// State and Zipcode fields that AFL_USER_EDIT uses.
    /// </summary>
    [DataContract]
    public class AFL_USER_SIGNUP_INFO
    {
        [DataMember]
        public string First;
        [DataMember]
        public string Last;
        [DataMember]
        public string Password;
        [DataMember]
        public USER_ADDR oAddr;
        [DataMember]
        public USER_CONTACT oContact;
        [DataMember]
        public int ReferBy;
        [DataMember]
        public int CommissionID;
        [DataMember]
        public int Source;
    }

    [DataContract]
    public class AFL_USER_SIGNUP_RESP
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public string Pwd;
        [DataMember]
        public string User;
        [DataMember]
        public string ReferCode;
    }

    [DataContract]
    public class AFL_USER_WLT_BAL
    {
        [DataMember]
        public double Bal;
        [DataMember]
        public string Tag;
        [DataMember]
        public string Account;
    }

    /// <summary>
    /// Each entry nests AFL_WITHDRAW_REQ with the request id and the user's name and email; Count
    /// is set apart from lstWDraw.
    /// </summary>
    [DataContract]
    public class AFL_WITHDRAW_ADM_ALL
    {
        [DataMember]
        public List<AFL_WITHDRAW_ADM_REQ_GET> lstWDraw;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// ReqID is a long, while profile ids in these types are ints.
    /// </summary>
    [DataContract]
    public class AFL_WITHDRAW_ADM_REQ_GET
    {
        [DataMember]
        public AFL_WITHDRAW_REQ oReq;
        [DataMember]
        public long ReqID;
        [DataMember]
        public int Profile;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
    }

    [DataContract]
    public class AFL_WITHDRAW_REQ
    {
        [DataMember]
        public double Amt;
        [DataMember]
        public string Comment;
        [DataMember]
        public TIMESTAMP_INFO oTime;
        [DataMember]
        public int Status;
    }

    /// <summary>
    /// The user-side form of AFL_WITHDRAW_ADM_REQ_GET, holding the same request and ReqID without
    /// the user fields.
    /// </summary>
    [DataContract]
    public class AFL_WITHDRAW_REQ_GET
    {
        [DataMember]
        public AFL_WITHDRAW_REQ oReq;
        [DataMember]
        public long ReqID;
    }

    /// <summary>
    /// Bal_CB is an int, while Amt is a double.
    /// </summary>
    [DataContract]
    public class AFL_WLT_WDRAW
    {
        [DataMember]
        public int Bal_CB;
        [DataMember]
        public int Profile;
        [DataMember]
        public double Amt;
        [DataMember]
        public string Comment;
    }
}
