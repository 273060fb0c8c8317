/*
 * Data contracts for commission plans, commission records and statistics, referral commission
 * reports and user earnings. Only DataMember fields are serialized, and members absent from
 * incoming data deserialize to their defaults. Several row classes have an _ALL container with a
 * list and a Count, and some add an overall OvlComm. Record times travel as TIMESTAMP_INFO except
 * in AFL_RAW_DATA, which carries a DateTime, while the filter types take their dates as strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace StructCRMLib
{
    /// <summary>
    /// ovlCommission holds the overall totals and lstComm the daily rows; Count is set separately
    /// from the list.
    /// </summary>
    [DataContract]
    public class AFL_ADM_COMMISSION_DAILY
    {
        [DataMember]
        public AFL_OVL_COMMISSION ovlCommission;
        [DataMember]
        public List<AFL_OVL_COMM_DAILY> lstComm;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// Src and Type are ints here, while AFL_RAW_DATA and AFL_RFR_SRC_COMM type their source as
    /// AFL_COMMISSION_SOURCE.
    /// </summary>
    [DataContract]
    public class AFL_ADM_COMM_STAT
    {
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Value;
        [DataMember]
        public int Src;
        [DataMember]
        public int Type;
    }

    /// <summary>
    /// Dates arrive as strings whose format this type does not check; oSrc and Filter are plain
    /// ints.
    /// </summary>
    [DataContract]
    public class AFL_ADM_COMM_TYPE
    {
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;
        [DataMember]
        public int oSrc;
        [DataMember]
        public int Filter;
        [DataMember]
        public int MaxCount;
        [DataMember]
        public int Initial;
    }

    /// <summary>
    /// Has no members, so each entry of lstChrt in AFL_CLNT_DSH_BCH serializes with no content.
    /// </summary>
    [DataContract]
    public class AFL_CLNT_CHRT_COMM
    {
    }

    /// <summary>
    /// The totals mirror those of AFL_USER_INFO, but with the referral counts as ints.
    /// </summary>
    [DataContract]
    public class AFL_CLNT_DSH_BCH
    {
        [DataMember]
        public List<AFL_CLNT_CHRT_COMM> lstChrt;
        [DataMember]
        public List<AFL_CLNT_OVL_COMM> lstComm;
        [DataMember]
        public double T_Business;
        [DataMember]
        public int T_Refer;
        [DataMember]
        public double S_Business;
        [DataMember]
        public double D_Business;
        [DataMember]
        public int D_Refer;
    }

    /// <summary>
    /// Like AFL_CLNT_CHRT_COMM, it has no members, so lstComm entries carry no fields.
    /// </summary>
    [DataContract]
    public class AFL_CLNT_OVL_COMM
    {
    }

    /// <summary>
    /// The dates are strings; Profile, Initial, MaxCount and Referal are plain ints.
    /// </summary>
    [DataContract]
    public class AFL_CLT_FILTER
    {
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;
        [DataMember]
        public int Profile;
        [DataMember]
        public int Initial;
        [DataMember]
        public int MaxCount;
        [DataMember]
        public int Referal;
    }

    /// <summary>
    /// The plan holds six sharing blocks, each an int id, an AFL_SHARING_TYPE and a double share:
    /// Broker, Profit, Dept, WDraw, Invest and Holding. How a share is applied depends on its type
    /// and is decided by the code that reads it. lstRewards holds reward ids as ints.
    /// </summary>
    [DataContract]
    public class AFL_COMISSION
    {
        [DataMember]
        public string Commission;
        [DataMember]
        public double Min_Amt;
        [DataMember]
        public double Max_Amt;
        [DataMember]
        public double Validate_T_Busi;
        [DataMember]
        public double Validate_T_Cap;
        [DataMember]
        public double Validate_D_Refer;
        [DataMember]
        public int TradeBreak;
        [DataMember]
        public int Broker_ShareID;
        [DataMember]
        public AFL_SHARING_TYPE BrokingType;
        [DataMember]
        public double Broker_Share;
        [DataMember]
        public int Profit_ShareID;
        [DataMember]
        public AFL_SHARING_TYPE ProfitType;
        [DataMember]
        public double Profit_Share;
        [DataMember]
        public int Dept_ShareID;
        [DataMember]
        public AFL_SHARING_TYPE DeptType;
        [DataMember]
        public double Dept_Share;
        [DataMember]
        public int WDraw_ShareID;
        [DataMember]
        public AFL_SHARING_TYPE WdrawType;
        [DataMember]
        public double WDraw_Share;
        [DataMember]
        public int Invest_ShareID;
        [DataMember]
        public AFL_SHARING_TYPE InvestType;
        [DataMember]
        public double Invest_Share;
        [DataMember]
        public int Holding_ShareID;
        [DataMember]
        public AFL_SHARING_TYPE HoldingType;
        [DataMember]
        public double Holding_Share;
        [DataMember]
        public ENABLE_DISABLE Default;
        [DataMember]
        public List<int> lstRewards;
    }

    /// <summary>
    /// The _ADD and _GET forms wrap the same AFL_COMISSION in oCommmission; only _GET adds
    /// CommissionID.
    /// </summary>
    [DataContract]
    public class AFL_COMISSION_PLAN_ADD
    {
        [DataMember]
        public AFL_COMISSION oCommmission;
    }

    [DataContract]
    public class AFL_COMISSION_PLAN_GET
    {
        [DataMember]
        public AFL_COMISSION oCommmission;
        [DataMember]
        public int CommissionID;
    }

    [DataContract]
    public class AFL_IN_PARAM
    {
        [DataMember]
        public string Reserve1;
    }

    /// <summary>
    /// Holds DailyCash, LvlIncome, five values Val1 to Val5 and the time they were last set;
    /// AFL_OVL_COMMISSION_UPD sends one Val with an int Type.
    /// </summary>
    [DataContract]
    public class AFL_OVL_COMMISSION
    {
        [DataMember]
        public double DailyCash;
        [DataMember]
        public double LvlIncome;
        [DataMember]
        public double Val1;
        [DataMember]
        public double Val2;
        [DataMember]
        public double Val3;
        [DataMember]
        public double Val4;
        [DataMember]
        public double Val5;
        [DataMember]
        public TIMESTAMP_INFO oLastUpdt;
    }

    [DataContract]
    public class AFL_OVL_COMMISSION_UPD
    {
        [DataMember]
        public double Val;
        [DataMember]
        public int Type;
    }

    [DataContract]
    public class AFL_OVL_COMM_DAILY
    {
        [DataMember]
        public double Comm;
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public int Src;
        [DataMember]
        public string Comment;
    }

    /// <summary>
    /// Carries two raw values with an AFL_COMMISSION_SOURCE, a profile, a SharingID and a DateTime,
    /// unlike the TIMESTAMP_INFO used by the other records here.
    /// </summary>
    [DataContract]
    public class AFL_RAW_DATA
    {
        [DataMember]
        public double Value1;
        [DataMember]
        public double Value2;
        [DataMember]
        public AFL_COMMISSION_SOURCE Source;
        [DataMember]
        public int Profile;
        [DataMember]
        public DateTime dtTm;
        [DataMember]
        public int SharingID;
    }

    [DataContract]
    public class AFL_REFR_PRM_COMM
    {
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public int Profile;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Value;
    }

    /// <summary>
    /// Wraps a single AFL_REFR_PRM_COMM, not a list, and has no Count.
    /// </summary>
    [DataContract]
    public class AFL_REFR_PRM_COMM_ALL
    {
        [DataMember]
        public AFL_REFR_PRM_COMM oPrm;
    }

    /// <summary>
    /// Adds Level and Referral to the fields of AFL_REFR_PRM_COMM.
    /// </summary>
    [DataContract]
    public class AFL_REFR_PRM_LVL_COMM
    {
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public int Profile;
        [DataMember]
        public int Level;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Value;
        [DataMember]
        public int Referral;
    }

    /// <summary>
    /// OvlComm is a separate member, not summed from lstStar, and Count is likewise set apart from
    /// the list.
    /// </summary>
    [DataContract]
    public class AFL_REFR_PRM_LVL_COMM_ALL
    {
        [DataMember]
        public List<AFL_REFR_PRM_LVL_COMM> lstStar;
        [DataMember]
        public int Count;
        [DataMember]
        public double OvlComm;
    }

    /// <summary>
    /// Carries Source and Level together, but unlike AFL_REFR_PRM_LVL_COMM it has no Referral.
    /// </summary>
    [DataContract]
    public class AFL_REFR_PRM_LVL_SRC_COMM
    {
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public int Profile;
        [DataMember]
        public int Source;
        [DataMember]
        public int Level;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Value;
    }

    [DataContract]
    public class AFL_REFR_PRM_LVL_SRC_COMM_ALL
    {
        [DataMember]
        public List<AFL_REFR_PRM_LVL_SRC_COMM> lstStar;
        [DataMember]
        public int Count;
        [DataMember]
        public double OvlComm;
    }

    [DataContract]
    public class AFL_REFR_PRM_SRC_COMM
    {
        [DataMember]
        public int Source;
        [DataMember]
        public double Comm;
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public double Value;
        [DataMember]
        public int Referral;
        [DataMember]
        public int Profile;
    }

    /// <summary>
    /// Unlike the two level containers, it has a list and Count but no OvlComm.
    /// </summary>
    [DataContract]
    public class AFL_REFR_PRM_SRC_COMM_ALL
    {
        [DataMember]
        public List<AFL_REFR_PRM_SRC_COMM> lstStar;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// Keeps the raw Value1 and Value2 beside the computed Comm, with Lvl and Referal as ints.
    /// </summary>
    [DataContract]
    public class AFL_RFR_SRC_COMM
    {
        [DataMember]
        public double Comm;
        [DataMember]
        public AFL_COMMISSION_SOURCE oSource;
        [DataMember]
        public int Lvl;
        [DataMember]
        public int Referal;
        [DataMember]
        public int Profile;
        [DataMember]
        public double Value1;
        [DataMember]
        public double Value2;
        [DataMember]
        public string Comment;
        [DataMember]
        public TIMESTAMP_INFO oTm;
    }

    [DataContract]
    public class AFL_RFR_SRC_COMM_ALL
    {
        [DataMember]
        public List<AFL_RFR_SRC_COMM_GET> lstComm;
        [DataMember]
        public int Count;
    }

    /// <summary>
    /// Adds the name, email and phone of a user next to the record.
    /// </summary>
    [DataContract]
    public class AFL_RFR_SRC_COMM_GET
    {
        [DataMember]
        public AFL_RFR_SRC_COMM oComm;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
    }

    [DataContract]
    public class AFL_USER_EARN
    {
        /// <summary>
        /// An int: the engine casts it to long before looking up ht_Profile_IB_Info.
        /// </summary>
        [DataMember]
        public int Profile;
        [DataMember]
        public AFL_COMMISSION_SOURCE oSource;
        [DataMember]
        public string Comment;
        [DataMember]
        public double Comm;
        [DataMember]
        public TIMESTAMP_INFO oTm;
    }

    /// <summary>
    /// Has no list: a single Comm with its Comment, an int CommToWLT and a double Todays.
    /// </summary>
    [DataContract]
    public class AFL_USER_EARN_ALL
    {
        [DataMember]
        public double Comm;
        [DataMember]
        public string Comment;
        [DataMember]
        public int CommToWLT;
        [DataMember]
        public double Todays;
    }

    [DataContract]
    public class AFL_USER_EARN_SRC_ALL
    {
        [DataMember]
        public double Comm;
        [DataMember]
        public AFL_COMMISSION_SOURCE oSource;
        [DataMember]
        public string Comment;
    }

    /// <summary>
    /// Three Perc_ fields and three Today fields share the suffixes CB, HD and Lvl; RewardID_Achi
    /// and RewardID_Await are two separate reward ids.
    /// </summary>
    [DataContract]
    public class AFL_USER_STAT
    {
        [DataMember]
        public double OvlEarn;
        [DataMember]
        public double OvlLvl;
        [DataMember]
        public TIMESTAMP_INFO oStat;
        [DataMember]
        public int RewardID_Achi;
        [DataMember]
        public int RewardID_Await;
        [DataMember]
        public double Perc_CB;
        [DataMember]
        public double Perc_HD;
        [DataMember]
        public double Perc_Lvl;
        [DataMember]
        public double TodayCB;
        [DataMember]
        public double TodayHD;
        [DataMember]
        public double TodayLvl;
    }

    /// <summary>
    /// All three members are ints, so any value of Login_Trans or Value is carried as is.
    /// </summary>
    [DataContract]
    public class AFL_USER_STATUS_UPT
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public int Login_Trans;
        [DataMember]
        public int Value;
    }
}
