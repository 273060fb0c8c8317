/*
 * Defines the message shapes this library exchanges: plain classes whose public fields are all
 * marked for data-contract serialization, with no constructors, methods or validation. Several
 * types nest others or hold lists of them, such as manager statistics with user, position and
 * order lists, routing rules with conditions, and gateways with translations and parameters. No
 * DataMember sets Name, Order or IsRequired. Each element therefore takes its field's exact name,
 * the serializer orders elements alphabetically rather than by declaration, and a missing element
 * deserializes to the field's default of 0, false or null. Renaming a field changes the wire
 * format.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    /// <summary>
    /// BAL_CREDIT is a bare int here, unlike the BALANCE_CREDIT enum in USER_TRANS, so the contract
    /// passes any integer through unchecked. Timestamp is a 64-bit number rather than the string
    /// used by USER_TRANS.
    /// </summary>
    [DataContract]
    public class MQ_TRANS1
    {
        [DataMember]
        public int BAL_CREDIT;
        [DataMember]
        public Int64 Login;
        [DataMember]
        public Int64 Ticket;
        [DataMember]
        public double Amount;
        [DataMember]
        public Int64 Timestamp;
        [DataMember]
        public string Comment;
    }

    /// <summary>
    /// Holds a tick for one symbol. LTQ is an integer quantity while the three prices are doubles,
    /// so a fractional quantity cannot be carried.
    /// </summary>
    [DataContract]
    public class MQ_SYMBOL_TICK
    {
        [DataMember]
        public string Symbol;
        [DataMember]
        public double LTP;
        [DataMember]
        public Int64 LTQ;
        [DataMember]
        public double ASK;
        [DataMember]
        public double BID;
        [DataMember]
        public int ManagerIndex;
    }

    /// <summary>
    /// Nests MT4_USER_STATUS and TIMESTAMP_INFO, so those types must also be serializable by the
    /// data contract serializer for this class to round-trip. uAmount and uAmount_Dest are
    /// independent doubles, and nothing here ties one to the other.
    /// </summary>
    [DataContract]
    public class MQ_INTERNAL_ACC_TRANSFER
    {
        [DataMember]
        public int sInternalId;
        [DataMember]
        public Int64 uSource_Account;
        [DataMember]
        public Int64 uDest_Account;
        [DataMember]
        public int uDealerId;
        [DataMember]
        public int uManagerIndex;
        [DataMember]
        public double uAmount;
        [DataMember]
        public double uAmount_Dest;
        [DataMember]
        public double uCommission;
        [DataMember]
        public string uComment;
        [DataMember]
        public MT4_USER_STATUS oStatus;
        [DataMember]
        public TIMESTAMP_INFO sTimestamp;
    }

    /// <summary>
    /// dtFrom and dtTo are plain strings, so the contract accepts any text and imposes no date
    /// format. USER_TRANS_REQ has the same shape with Account in place of Login.
    /// </summary>
    [DataContract]
    public class MMT_USR_HISTORY_INFO
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Login;
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;
    }

    /// <summary>
    /// The list has no initializer. It is null on a new instance and after deserializing a message
    /// that omits it, so check it before iterating.
    /// </summary>
    [DataContract]
    public class MT4_TRANSACTION_ALL
    {
        [DataMember]
        public List<MT4_TRANSACTION> lstTRANS;
        [DataMember]
        public string Error_Msg;
    }

    /// <summary>
    /// Both ticket fields are 32-bit ints, while MQ_TRANS1 and USER_TRANS_RESP hold tickets as
    /// Int64. Copying a 64-bit ticket in needs an explicit cast, and values above int.MaxValue wrap
    /// in an unchecked context. The type carries both an int sStatus and a bool Status.
    /// </summary>
    [DataContract]
    public class MQ_INTERNAL_ACC_TRANSFER_RESP
    {
        [DataMember]
        public int uSource_Ticket;
        [DataMember]
        public int uDest_Ticket;
        [DataMember]
        public int sStatus;
        [DataMember]
        public double sAmount;
        [DataMember]
        public string sComment;
        [DataMember]
        public bool Status;
        [DataMember]
        public string MSG_USER;
    }

    /// <summary>
    /// Pairs an Int64 account with its two password strings and an error text. Every string
    /// defaults to null when absent from the message.
    /// </summary>
    [DataContract]
    public class MT_USER_CREDENTIALS
    {
        [DataMember]
        public Int64 MT4Account;
        [DataMember]
        public string ERR_MSG;
        [DataMember]
        public string Master_Pwd;
        [DataMember]
        public string Investor_Pwd;
    }

    /// <summary>
    /// All fields are strings except Mode, an EN_MARGIN_MODE enum. GROUP_INFO stores margin mode as
    /// the plain int Margin_Mode instead, so moving a value between the two needs a cast.
    /// </summary>
    [DataContract]
    public class MTM_GRP_INFO
    {
        [DataMember]
        public string Group;
        [DataMember]
        public string Server;
        [DataMember]
        public string Company;
        [DataMember]
        public string Type;
        [DataMember]
        public string RiskMgr;
        [DataMember]
        public string Margin;
        [DataMember]
        public string Currency;
        [DataMember]
        public EN_MARGIN_MODE Mode;
    }

    /// <summary>
    /// Nests a full MT_DEAL alongside its own Amount and Comment. Nothing here keeps those in step
    /// with the values inside oDeal.
    /// </summary>
    [DataContract]
    public class MT_TRANS_DEAL
    {
        [DataMember]
        public int DealerId;
        [DataMember]
        public int ManagerIndex;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public MT_DEAL oDeal;
        [DataMember]
        public double Amount;
        [DataMember]
        public string Comment;
    }

    /// <summary>
    /// The counters are Int64 and unrelated to the list lengths. A sender can fill User_Count and
    /// lstUsers independently, so the two may disagree. Each list is null when omitted.
    /// </summary>
    [DataContract]
    public class MTM_MGR_STAT
    {
        [DataMember]
        public int ManagerID;
        [DataMember]
        public Int64 User_Count;
        [DataMember]
        public Int64 Pos_Count;
        [DataMember]
        public Int64 Online_Count;
        [DataMember]
        public Int64 Order_Count;
        [DataMember]
        public List<MT_USERS> lstUsers;
        [DataMember]
        public List<MQ_ADM_POS> lstPos;
        [DataMember]
        public List<MQ_ADM_ORD> lstOrd;
    }



    //--------------------------------COMMON STRUCTS---------------
    [DataContract]
    public class USER_TRANS_REQ
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;
    }

    /// <summary>
    /// Every spread and volume limit is an int, so fractional limits cannot be expressed in this
    /// message.
    /// </summary>
    [DataContract]
    public class MQ_GRP_SYMBOL_INFO
    {
        [DataMember]
        public string sSymbol;
        [DataMember]
        public int sSpread_Diff;
        [DataMember]
        public int sSpread_Bal;
        [DataMember]
        public int sMin;
        [DataMember]
        public int sStep;        
        [DataMember]
        public int sMax;
        [DataMember]
        public int sLimit;
    }

    /// <summary>
    /// Carries both a double sSpread and an int sSpread_Diff. ContractSize is an int, which caps it
    /// at int.MaxValue.
    /// </summary>
    [DataContract]
    public class MQ_SYMBOL_INFO
    {
        [DataMember]
        public int sSymblId;
        [DataMember]
        public int sSourceId;
        [DataMember]
        public string sSymbol;
        [DataMember]
        public double sSpread;
        [DataMember]
        public int sSpread_Diff;
        [DataMember]
        public double Swap_Long;
        [DataMember]
        public double Swap_Short;
        [DataMember]
        public double Tick_Size;
        [DataMember]
        public double Tick_Value;
        [DataMember]
        public int Digit;
        [DataMember]
        public int ContractSize;
        [DataMember]
        public int ManagerIndex;
        [DataMember]
        public ENABLE_DISABLE uStatus;
    };

    /// <summary>
    /// MT4_MT5 is a bare int rather than an enum, so the contract does not limit it to any set of
    /// values. Password travels as an ordinary serialized string field.
    /// </summary>
    [DataContract]
    public class MT_MANAGER_INFO
    {
        [DataMember]
        public int ManagerID;
        [DataMember]
        public int CreatedBy;
        [DataMember]
        public int Manager_Index;
        [DataMember]
        public ENABLE_DISABLE oStatus;
        [DataMember]
        public string Password;
        [DataMember]
        public string ServerConfig;
        [DataMember]
        public string ServerCODE;
        [DataMember]
        public DEMO_LIVE oDemo;
        [DataMember]
        public int MT4_MT5;
    }

    /// <summary>
    /// Qty and Commission are Int64 while Price and Profit are doubles. A fractional commission
    /// cannot be carried here.
    /// </summary>
    [DataContract]
    public class MQ_MGR_CLOSE_DEAL_INFO
    {
        [DataMember]
        public Int64 Account;
        [DataMember]
        public Int64 Position;
        [DataMember]
        public Int64 Deal;
        [DataMember]
        public double Price;
        [DataMember]
        public Int64 Qty;
        [DataMember]
        public double Profit;
        [DataMember]
        public Int64 Commission;
        [DataMember]
        public Int64 Timestamp;
    }

    /// <summary>
    /// Holds only group names as strings. GROUP_INFO_ALL carries full GROUP_INFO records. Both use
    /// ERROR_MSG, while other types here spell it ERR_MSG or Error_Msg, and the exact spelling is
    /// the element name on the wire.
    /// </summary>
    [DataContract]
    public class GROUP_ALL
    {
        [DataMember]
        public string ERROR_MSG;
        [DataMember]
        public List<string> lstGroups;
    }

    [DataContract]
    public class GROUP_INFO_ALL
    {
        [DataMember]
        public string ERROR_MSG;
        [DataMember]
        public List<GROUP_INFO> lstGroup;
    }

    /// <summary>
    /// Margin_Mode is an int here but an EN_MARGIN_MODE enum in MTM_GRP_INFO. Margin_Call,
    /// Margin_StopOut and Default_Leverage are ints, and Default_Depoist is a double.
    /// </summary>
    [DataContract]
    public class GROUP_INFO
    {
        [DataMember]
        public string GroupName;
        [DataMember]
        public string Currency;
        [DataMember]
        public int Margin_Call;
        [DataMember]
        public int Timeout;
        [DataMember]
        public int Margin_Mode;
        [DataMember]
        public int Margin_StopOut;
        [DataMember]
        public ENABLE_DISABLE oStatus;
        [DataMember]
        public int Default_Leverage;
        [DataMember]
        public double Default_Depoist;
    }

    /// <summary>
    /// Account is UInt64 here but Int64 in every other type in this file. Converting between them
    /// needs a cast, and under unchecked arithmetic a negative Int64 becomes a very large UInt64.
    /// </summary>
    [DataContract]
    public class MT_LOGIN_USER
    {
        [DataMember]
        public UInt64 Account;
        [DataMember]
        public string Password;
        [DataMember]
        public int BrokerID;
    }

    /// <summary>
    /// Result is a bool here, while Ret_BIGINT's Result is an Int64. Callers must choose the
    /// matching type, because the element names are identical but the value types are not.
    /// </summary>
    [DataContract]
    public class Ret_BIG
    {
        [DataMember]
        public Int64 Key;
        [DataMember]
        public bool Result;
        [DataMember]
        public string ADM_MSG;
        [DataMember]
        public string ERR_MSG; 
    }

    /// <summary>
    /// Uses MSG_USER where Ret_BIG uses ADM_MSG. The wire names differ, so the two result types
    /// cannot stand in for each other.
    /// </summary>
    [DataContract]
    public class Ret_BIGINT
    {
        [DataMember]
        public Int64 Key;
        [DataMember]
        public Int64 Result;
        [DataMember]
        public string MSG_USER;
        [DataMember]
        public string ERR_MSG; 
    }

    /// <summary>
    /// Shares its personal and account fields with USER_SIGNUP_AP and adds Broker and AdmID. The
    /// two classes declare Group and Comment in opposite orders, but alphabetical serialization
    /// makes that order irrelevant on the wire.
    /// </summary>
    [DataContract]
    public class USER_SIGNUP
    {
        [DataMember]
        public string Key;
        [DataMember]
        public string First; 
        [DataMember]
        public string Last;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public string Addr;
        [DataMember]
        public string City;
        [DataMember]
        public string Country;
        [DataMember]
        public string ZipCode;
        [DataMember]
        public string Comment;
        [DataMember]
        public string Group;
        [DataMember]
        public int Leverage;
        [DataMember]
        public int ManagerIndex;
        [DataMember]
        public int Broker;
        [DataMember]
        public Int64 AdmID;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public string Password;
    };

    [DataContract]
    public class MGR_LOGIN_RESP
    {
        [DataMember]
        public Int64 Admin;
        [DataMember]
        public Int64 Manager;
    }

    [DataContract]
    public class USER_CRED
    {
        [DataMember]
        public Int64 Account;
        [DataMember]
        public string Password;
    };

    /// <summary>
    /// The manager index is serialized as MIndex, not ManagerIndex as elsewhere. A client must send
    /// that exact element name, or the field stays 0.
    /// </summary>
    [DataContract]
    public class MT_USER_GET
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public int MIndex;
    };

    /// <summary>
    /// USER_CHH_PWD and USER_CHH_LVR share Key and Account and differ only in their third field: a
    /// string password here, an int leverage in the other.
    /// </summary>
    [DataContract]
    public class USER_CHH_PWD
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public string Password;
    }

    [DataContract]
    public class USER_CHH_LVR
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public int Leverage;
    }

    /// <summary>
    /// MemberSince is a string rather than a date type, so its format is whatever the sender
    /// writes. Balance is the only numeric money field.
    /// </summary>
    [DataContract]
    public class USER_INFO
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
        public string Addr;
        [DataMember]
        public string City;
        [DataMember]
        public string Country;
        [DataMember]
        public string ZipCode;
        [DataMember]
        public string Comment;
        [DataMember]
        public string Group;
        [DataMember]
        public int Leverage;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public string MemberSince;
        [DataMember]
        public double Balance;
    };

    [DataContract]
    public class USER_REQ
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
    }

    [DataContract]
    public class USER_TRANS_RESP
    {
        [DataMember]
        public Int64 Account;
        [DataMember]
        public Int64 Ticket;
        [DataMember]
        public string Msg;
    }

    /// <summary>
    /// BALANCE_CREDIT and DEPT_WDRAW are bare ints, while USER_TRANS uses enums with similar
    /// meanings. Amount is Int64 here, unlike the double amounts in the other types, so only whole
    /// values can be requested.
    /// </summary>
    [DataContract]
    public class USER_DEPT_WDRAW
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public int BALANCE_CREDIT;
        [DataMember]
        public int DEPT_WDRAW;
        [DataMember]
        public Int64 Amount;
        [DataMember]
        public string Remarks; 
    }

    /// <summary>
    /// Every money and margin figure is a double. Nothing here derives Equity, FreeMargin or
    /// Margin_Level from the other fields, so each arrives exactly as the sender set it.
    /// </summary>
    [DataContract]
    public class USER_ACCOUNT
    {
        [DataMember]
        public Int64 Account;
        [DataMember]
        public double Balance;
        [DataMember]
        public double Equity;
        [DataMember]
        public double Credit;
        [DataMember]
        public double Margin;
        [DataMember]
        public double Margin_Level;
        [DataMember]
        public double FreeMargin;
    }

    /// <summary>
    /// Uses the DEPOIST_WITDRAW and BALANCE_CREDIT enums, so both must be data-contract
    /// serializable. Timestamp is a string, unlike the Int64 timestamps in MQ_TRANS1 and
    /// MQ_MGR_CLOSE_DEAL_INFO.
    /// </summary>
    [DataContract]
    public class USER_TRANS
    {
        [DataMember]
        public string Reference;
        [DataMember]
        public DEPOIST_WITDRAW oTransType;
        [DataMember]
        public BALANCE_CREDIT oSubType;
        [DataMember]
        public double Amount;
        [DataMember]
        public string Timestamp;
        [DataMember]
        public string Comment;
    }

    [DataContract]
    public class USER_SIGNUP_AP
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int ManagerIndex;
        [DataMember]
        public string First;
        [DataMember]
        public string Last;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public string Addr;
        [DataMember]
        public string City;
        [DataMember]
        public string Country;
        [DataMember]
        public string ZipCode;
        [DataMember]
        public string Group;
        [DataMember]
        public string Comment;
        [DataMember]
        public int Leverage;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public string Password;
    }

    /// <summary>
    /// From and To are plain strings with no format the contract checks. Access is an
    /// EN_FIREWALL_ACCESS enum.
    /// </summary>
    [DataContract]
    public class MQ_SECU_FRL
    {
        [DataMember]
        public Int64 Login;
        [DataMember]
        public string From;
        [DataMember]
        public string To;
        [DataMember]
        public string Comment;
        [DataMember]
        public EN_FIREWALL_ACCESS Access;
    }

    /// <summary>
    /// Wraps a MQ_ROUTING_GET, so adding a route sends the same shape that reading one returns.
    /// MQ_ROUTING_DEL instead names a route only by ManagerID and Name.
    /// </summary>
    [DataContract]
    public class MQ_ROUTING_ADD
    {
        [DataMember]
        public int ManagerID;
        [DataMember]
        public MQ_ROUTING_GET oRouting;
    }

    [DataContract]
    public class MQ_ROUTING_DEL
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int ManagerID;
        [DataMember]
        public string Name;
    }

    /// <summary>
    /// lstCondition holds the int-based MQ_ROUTING_CONDITION_IN, not the enum-based
    /// MQ_ROUTING_CONDITION. oAction, and the entries of lstReq and lstFlag, are raw ints. Any list
    /// omitted from a message is null after deserialization.
    /// </summary>
    [DataContract]
    public class MQ_ROUTING_GET
    {
        [DataMember]
        public ENABLE_DISABLE oStatus;
        [DataMember]
        public string Name;
        [DataMember]
        public List<MQ_ROUTING_CONDITION_IN> lstCondition;
        [DataMember]
        public List<int> lstReq;
        [DataMember]
        public int oAction;
        [DataMember]
        public int Value;
        [DataMember]
        public List<int> lstFlag;
        [DataMember]
        public List<Int64> lstLogin;
    }

    /// <summary>
    /// Mirrors MQ_ROUTING_CONDITION field for field, with ints in place of enums. Converting needs
    /// a cast per field, and C# allows casting an int with no named enum member.
    /// </summary>
    [DataContract]
    public class MQ_ROUTING_CONDITION_IN
    {
        [DataMember]
        public int oCond;
        [DataMember]
        public int oCondType;
        [DataMember]
        public int oCondRule;
        [DataMember]
        public string Value;
    }


    /// <summary>
    /// Uses the same field names as MQ_ROUTING_CONDITION_IN, so both produce the same element
    /// names. Their value types differ, as EN_ROUTE_CONDITION, EN_CONDITION_TYPE and
    /// EN_CONDITION_RULE versus int.
    /// </summary>
    [DataContract]
    public class MQ_ROUTING_CONDITION
    {
        [DataMember]
        public EN_ROUTE_CONDITION oCond;
        [DataMember]
        public EN_CONDITION_TYPE oCondType;
        [DataMember]
        public EN_CONDITION_RULE oCondRule;
        [DataMember]
        public string Value;
    }

    /// <summary>
    /// The net fields are stored, not computed. Nothing here keeps net_Vol consistent with
    /// t_Buy_Vol and t_Sell_Vol, or net_Pr with the two price totals.
    /// </summary>
    [DataContract]
    public class MQ_PROFILE_EXPOS
    {
        [DataMember]
        public string Sy;
        [DataMember]
        public double t_Buy_Vol;
        [DataMember]
        public double t_Sell_Vol;
        [DataMember]
        public double net_Vol;
        [DataMember]
        public double t_Buy_Pr;
        [DataMember]
        public double t_Sell_Pr;
        [DataMember]
        public double net_Pr;
        [DataMember]
        public double net_Prf;
        [DataMember]
        public double Rate;
        [DataMember]
        public double USD;
    }

    /// <summary>
    /// ManagerIndex is Int64 here but int in most other types, so copying between them may need a
    /// cast. lstTm is a single Int64 value despite its name.
    /// </summary>
    [DataContract]
    public class MQ_LOG_REQ
    {
        [DataMember]
        public string Key;
        [DataMember]
        public Int64 Account;
        [DataMember]
        public Int64 lstTm;
        [DataMember]
        public Int64 ManagerIndex;
    }


    /// <summary>
    /// Every field is a string, so the time in Tm has no enforced format.
    /// </summary>
    [DataContract]
    public class MQ_USR_LOGS
    {
        [DataMember]
        public string Tm;
        [DataMember]
        public string Src;
        [DataMember]
        public string Msg;
    }

    /// <summary>
    /// CPU is a string, while CPU_Ttl, CPU_Cred and CPU_Usage are ints. ServID is Int64.
    /// </summary>
    [DataContract]
    public class MQ_SERVINFO
    {
        [DataMember]
        public string Grp;
        [DataMember]
        public string Serv;
        [DataMember]
        public string CPU;
        [DataMember]
        public int CPU_Ttl;
        [DataMember]
        public int CPU_Cred;
        [DataMember]
        public int CPU_Usage;
        [DataMember]
        public string ServTm;
        [DataMember]
        public Int64 ServID;
    }

    /// <summary>
    /// Nests lists of MQ_GW_TRANSLATE and MQ_GW_PARAM, which default to null when absent. The _tr
    /// fields, including the password, are ordinary serialized strings.
    /// </summary>
    [DataContract]
    public class MQ_GATEWAY
    {
        [DataMember]
        public ENABLE_DISABLE Status;
        [DataMember]
        public string Name;
        [DataMember]
        public string Module;
        [DataMember]
        public int TradeFlag;
        [DataMember]
        public string _trServer;
        [DataMember]
        public string _trLogin;
        [DataMember]
        public string _trPass;
        [DataMember]
        public List<string> lstGrp;
        [DataMember]
        public List<string> lstSymbol;
        [DataMember]
        public List<MQ_GW_TRANSLATE> lstTrans;
        [DataMember]
        public List<MQ_GW_PARAM> lstParam;
    }

    /// <summary>
    /// Bid_MP and Ask_MP are ints tied to each Symbol and Source pair.
    /// </summary>
    [DataContract]
    public class MQ_GW_TRANSLATE
    {
        [DataMember]
        public string Symbol;
        [DataMember]
        public string Source;
        [DataMember]
        public int Bid_MP;
        [DataMember]
        public int Ask_MP;
    }

    /// <summary>
    /// Holds a name and value pair as two strings. A List can hold several entries with the same
    /// Name, since nothing here deduplicates.
    /// </summary>
    [DataContract]
    public class MQ_GW_PARAM
    {
        [DataMember]
        public string Name;
        [DataMember]
        public string Value;
    }

    /// <summary>
    /// Carries only a symbol and its two prices, with no volume, time or manager index.
    /// </summary>
    [DataContract]
    public class MQ_SYMBOL_QUOTE
    {
        [DataMember]
        public string Sym;
        [DataMember]
        public double Bid;
        [DataMember]
        public double Ask;
    }
}
