/*
 * Declares message shapes only: every class is a [DataContract] with public [DataMember] fields
 * and no methods, so the code that fills, sends and reads them is elsewhere. Several classes nest
 * others, so one serialization call moves a whole response. The *_BY_USERID wrappers pair an
 * account summary with lists of rows, MQ_ADM_OHLC_ADD carries a list of MQ_ADM_OHLC bars, and
 * MQ_SYMBOL_PROP carries weekly session lists. No member sets Name, Order or IsRequired, so each
 * field name is its serialized name, and a member absent from incoming data is left at 0 or null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace StructNxLib
{
    /// <summary>
    /// Nothing here validates contents: Key may be null or empty, and lstGrp may arrive null when
    /// the member is omitted or empty when it is sent without items, so readers must handle both
    /// before iterating it.
    /// </summary>
    [DataContract]
    public class MQ_MGR_USERs_REQ
    {
        [DataMember]
        public string Key;

        [DataMember]
        public int ManagerIndex;

        [DataMember]
        public long Admin;

        [DataMember]
        public List<string> lstGrp;
    }

    /// <summary>
    /// Account is a long while CreatedBy and ManagerIndex are ints; an omitted member leaves its
    /// field at 0, so a sent 0 cannot be told apart from a missing value.
    /// </summary>
    [DataContract]
    public class MQ_MGR_DATA_REQ_BY_ID_MID
    {
        [DataMember]
        public string Key;
        [DataMember]
        public long Account;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public int ManagerIndex;
    }
    /// <summary>
    /// Nine independent doubles reused by the closed-position, transaction, deal and order wrappers
    /// below; nothing here checks that the values agree with one another.
    /// </summary>
    [DataContract]
    public class MQ_MGR_ACCOUNT_INFO
    {
        [DataMember]
        public double Profit;
        [DataMember]
        public double Deposit;
        [DataMember]
        public double Withdraw;
        [DataMember]
        public double Credit;
        [DataMember]
        public double Balance;
        [DataMember]
        public double Equity;
        [DataMember]
        public double Margin;
        [DataMember]
        public double MarginFree;
        [DataMember]
        public double Fee;
    }
    /// <summary>
    /// The wrappers pair oAccount with a list of types declared elsewhere, such as MQ_ADM_POS;
    /// those element types must themselves be serializable, or serializing the wrapper fails.
    /// </summary>
    [DataContract]
    public class MQ_MGR_CLOSED_POS_BY_USERID
    {
        [DataMember]
        public MQ_MGR_ACCOUNT_INFO oAccount;

        [DataMember]
        public List<MQ_ADM_POS> lstPos;

    }
    [DataContract]
    public class MQ_MGR_TRANS_HIS_BY_USERID
    {
        [DataMember]
        public MQ_MGR_ACCOUNT_INFO oAccount;

        [DataMember]
        public List<MQ_MGR_TRANS_HIS> lstTrans;

    }
    [DataContract]
    public class MQ_MGR_DEAL_BY_USERID
    {
        [DataMember]
        public MQ_MGR_ACCOUNT_INFO oAccount;

        [DataMember]
        public List<MQ_MGR_DEAL> lstDeal;

    }
    /// <summary>
    /// The list is named lstDeal although it holds MQ_MGR_ORDER items; the field name is the
    /// serialized name, so renaming it changes the format every peer reads.
    /// </summary>
    [DataContract]
    public class MQ_MGR_ORDER_BY_USERID
    {
        [DataMember]
        public MQ_MGR_ACCOUNT_INFO oAccount;

        [DataMember]
        public List<MQ_MGR_ORDER> lstDeal;

    }
    /// <summary>
    /// Unlike the wrappers above, oAccount here is MQ_ACCOUNT_INFO rather than MQ_MGR_ACCOUNT_INFO,
    /// so readers get a different set of fields. It also carries lstPending alongside lstPos.
    /// </summary>
    [DataContract]
    public class MQ_MGR_OPEN_POS_BY_USERID
    {
        [DataMember]
        public MQ_ACCOUNT_INFO oAccount;

        [DataMember]
        public List<MQ_ADM_POS> lstPos;

        [DataMember]
        public List<MQ_ADM_PENDING_POS> lstPending;

    }

    /// <summary>
    /// All four members are strings with no defaults; an omitted one arrives as null rather than
    /// empty, so code comparing them must treat null explicitly.
    /// </summary>
    [DataContract]
    public class MQ_ADM_ORD_PARAM
    {
        [DataMember()]
        public string Grp;

        [DataMember()]
        public string Sym;

        [DataMember()]
        public string St;

        [DataMember()]
        public string Ct;
    }

    /// <summary>
    /// DataContract() and DataMember() with empty parentheses behave the same as the bare
    /// attributes used elsewhere in this file.
    /// </summary>
    [DataContract()]
    public class MQ_ADM_ORD
    {
        [DataMember()]
        public string Sy;
        /// <summary>
        /// Tm is a string here but a long in USER_ORD, so the two order shapes cannot be copied
        /// field for field without converting the time.
        /// </summary>
        [DataMember()]
        public string Tm;
        [DataMember()]
        public long L;
        [DataMember()]
        public long Ord;
        [DataMember()]
        public double V;
        [DataMember()]
        public double VM;
        [DataMember()]
        public double P;
        [DataMember()]
        public double SL;
        [DataMember()]
        public double TP;
        [DataMember()]
        public string Tmc;
        [DataMember()]
        public int Re;
        [DataMember()]
        public double PC;
        [DataMember()]
        public string Cm;
        [DataMember()]
        public OrderType BS;
        [DataMember()]
        public OrderState St;
        [DataMember()]
        public PlacedType Pt;
    }

    /// <summary>
    /// lstDel holds plain strings, not MQ_ADM_OHLC objects, so a removal request carries no price
    /// data. One Sy string goes with any number of lstDel entries.
    /// </summary>
    [DataContract]
    public class MQ_ADM_OHLC_DEL
    {
        [DataMember]
        public string Sy;
        [DataMember]
        public List<string> lstDel;
    }

    /// <summary>
    /// A single Sy goes with any number of bars in lst. Nothing here sorts the bars or removes
    /// duplicate Tm values, and an omitted lst arrives null.
    /// </summary>
    [DataContract]
    public class MQ_ADM_OHLC_ADD
    {
        [DataMember]
        public string Sy;

        [DataMember]
        public List<MQ_ADM_OHLC> lst;
    }

    /// <summary>
    /// The six doubles have no range checks, so any required relation between them must be enforced
    /// by the code that builds the bars.
    /// </summary>
    [DataContract]
    public class MQ_ADM_OHLC
    {
        [DataMember]
        public string Tm;

        [DataMember]
        public double O;

        [DataMember]
        public double H;

        [DataMember]
        public double L;

        [DataMember]
        public double C;

        [DataMember]
        public double TV;

        [DataMember]
        public double V;
    }


    /// <summary>
    /// V is a ulong, unlike the double V in MQ_ADM_ORD and MQ_ADM_DEAL, so copying between these
    /// shapes needs an explicit conversion.
    /// </summary>
    [DataContract]
    public class MQ_ADM_TICK
    {
        [DataMember]
        public string dt;     // timestamp from server
        [DataMember]
        public double B;       // bid
        [DataMember]
        public double A;       // ask
        [DataMember]
        public double L;       // last trade Price
        [DataMember]
        public ulong V;       // volume

    }


    /// <summary>
    /// Action and In_Out are plain ints here, while USER_DEAL uses the BUY_SELL_I and DEAL_IN_OUT
    /// enums, so mapping between the two shapes needs casts whose numbers match those enum members.
    /// </summary>
    [DataContract()]
    public class MQ_ADM_DEAL
    {
        [DataMember()]
        public string Sy;
        [DataMember()]
        public string Tm;
        [DataMember()]
        public long L;
        [DataMember()]
        public long Ord;
        [DataMember()]
        public long Deal;
        [DataMember()]
        public long Pos;
        [DataMember()]
        public int Action;
        [DataMember()]
        public int In_Out;
        [DataMember()]
        public double V;
        [DataMember()]
        public double VC;
        [DataMember()]
        public double P;
        [DataMember()]
        public double SL;
        [DataMember()]
        public double TP;
        [DataMember()]
        public double MB;
        [DataMember()]
        public double MA;
        [DataMember()]
        public double ML;
        [DataMember()]
        public int Re;
        [DataMember()]
        public double Co;
        [DataMember()]
        public double Fee;
        [DataMember()]
        public double Sw;
        [DataMember()]
        public double Pr;
        [DataMember()]
        public string Cm;
    }


    /// <summary>
    /// expireFlags, fillFlag and ordFlag are lists of enum values, so several flags travel as
    /// separate list entries, and an omitted list arrives null rather than empty.
    /// </summary>
    [DataContract]
    public class MQ_ADM_SYMBOL_COM
    {
        [DataMember()]
        public string Secu;

        [DataMember]
        public string Symbol;

        [DataMember()]
        public string Source;

        [DataMember()]
        public string Desc;

        /// <summary>
        /// Digits is a uint while Base_Digit, Profit_Digit and Margin_Digit are ints, so arithmetic
        /// mixing them needs a cast.
        /// </summary>
        [DataMember()]
        public uint Digits;

        [DataMember()]
        public int Spread;

        [DataMember()]
        public int Background;

        [DataMember()]
        public int MktDepth;

        [DataMember()]
        public int ChrtMode;

        [DataMember()]
        public int SprdBalance;


        [DataMember()]
        public EnSectors Sector;

        [DataMember()]
        public string Path;

        [DataMember()]
        public string ICON;

        [DataMember()]
        public string Base_Curr;

        [DataMember()]
        public int Base_Digit;

        [DataMember()]
        public string Profit_Curr;

        [DataMember()]
        public int Profit_Digit;

        [DataMember()]
        public string Margin_Curr;

        [DataMember()]
        public int Margin_Digit;

        [DataMember()]
        public double Contractsize;

        [DataMember()]
        public double Tickvalue;

        [DataMember()]
        public double Ticksize;

        [DataMember()]
        public EnCalcMode CalcMode;

        /// <summary>
        /// EnTradeMode here is a different enum type from the EN_TRADE_MODE used by
        /// MQ_SYMBOL_PROP.Trade_Mode, so values are not directly assignable between the two
        /// classes.
        /// </summary>
        [DataMember()]
        public EnTradeMode TradeMode;

        [DataMember()]
        public EnGTCMode GTCMode;

        [DataMember()]
        public List<EnExpirationFlags> expireFlags;

        [DataMember()]
        public List<EnFillingFlags> fillFlag;

        [DataMember()]
        public List<EnOrderFlags> ordFlag;

        /// <summary>
        /// Lot limits are doubles here, but MQ_SYMBOL_PROP holds MinVol and MaxVol as longs. An
        /// explicit (long) cast drops any fraction, so 0.01 becomes 0.
        /// </summary>
        [DataMember()]
        public double MinLot;

        [DataMember()]
        public double StepLot;

        [DataMember()]
        public double MaxLot;

        [DataMember()]
        public double LimitLot;

        [DataMember()]
        public int Limit_Stop;

        [DataMember()]
        public int Freeze;

        [DataMember()]
        public EN_EXECUTION_MODE Execution;

        [DataMember()]
        public double Margin_Initial;

        [DataMember()]
        public double Margin_Maintainence;

        [DataMember()]
        public double Margin_Hedged;

        [DataMember()]
        public EnSwapMode SwapMode;

        [DataMember()]
        public double LongPos;

        [DataMember()]
        public double ShortPos;


        [DataMember()]
        public int DayYear;

        /// <summary>
        /// Seven per-day swap fields run Monday to Sunday. MQ_SYMBOL_PROP has only Monday to
        /// Saturday and names two of them Swap_Wednes and Swap_Thurs, so mapping code must pair
        /// them by hand.
        /// </summary>
        [DataMember()]
        public double Swap_Monday;

        [DataMember()]
        public double Swap_Tuesday;

        [DataMember()]
        public double Swap_Wednesday;

        [DataMember()]
        public double Swap_Thursday;

        [DataMember()]
        public double Swap_Friday;

        [DataMember()]
        public double Swap_Saturday;

        [DataMember()]
        public double Swap_Sunday;
    }


    /// <summary>
    /// WDay is a plain int with no range check, and one day may hold several sessions in
    /// lstSession, none, or a null list.
    /// </summary>
    [DataContract]
    public class MQ_SYMBOL_SESSION_INFO_WK
    {
        [DataMember]
        public int WDay;
        [DataMember]
        public List<MQ_SYMBOL_SESSION_INFO> lstSession;
    }

    /// <summary>
    /// Each time is split into hour and minute ints. For example, 9:30 to 17:00 is STT_HH 9, STT_MM
    /// 30, END_HH 17, END_MM 0. Nothing checks that the end follows the start or that values stay
    /// within 0–23 and 0–59.
    /// </summary>
    [DataContract]
    public class MQ_SYMBOL_SESSION_INFO
    {
        [DataMember]
        public int STT_HH;

        [DataMember]
        public int STT_MM;

        [DataMember]
        public int END_HH;

        [DataMember]
        public int END_MM;
    }


    /// <summary>
    /// Quote and trade sessions travel as two separate weekly lists. Sector is a string here,
    /// unlike the EnSectors enum in MQ_ADM_SYMBOL_COM.
    /// </summary>
    [DataContract]
    public class MQ_SYMBOL_PROP
    {
        [DataMember]
        public String Symbol;                ///< Symbol
        [DataMember]
        public String Path;                  ///< Category
        [DataMember]
        public String Info;                  ///< Description
        [DataMember]
        public String Sector;                ///< Sector
        [DataMember]
        public Int32 Digit;                ///< Precision
        /// <summary>
        /// ContractSize is an Int32 here but Contractsize is a double in MQ_ADM_SYMBOL_COM, so
        /// copying a fractional value between them loses the fraction.
        /// </summary>
        [DataMember]
        public Int32 ContractSize;            ///< Contract Size
        [DataMember]
        public Int32 Spread;             ///< Spread
        [DataMember]
        public Int32 SpreadBal;          ///< SpreadBal
        [DataMember]
        public Int32 SpreadDiff;         ///< Spread Diff
        [DataMember]
        public String Margin_Curr;           ///< Margin
        [DataMember]
        public String Profit_Curr;           ///< Profit
        [DataMember]
        public EN_EXECUTION_MODE Exec_Mode;           ///< Execution Mode
        [DataMember]
        public EnGTCMode GTC_Mode;            ///< GTC Mode
        [DataMember]
        public EN_TRADE_MODE Trade_Mode;           ///< Trade Mode
        [DataMember]
        public EnCalcMode Calc_Mode;           ///< Calc Mode
        [DataMember]
        public List<EnExpirationFlags> expireFlags;
        [DataMember]
        public List<EnFillingFlags> fillFlag;
        [DataMember]
        public List<EnOrderFlags> ordFlag;
        [DataMember]
        public long MinVol;                  ///< Min Volume
        [DataMember]
        public long MaxVol;                  ///< Max Volume
        [DataMember]
        public double Vol_Step;                 ///< Vol Step
        [DataMember]
        public String Swap_type;             ///< Swap type
        [DataMember]
        public double Swap_Long;                ///< swap Long
        [DataMember]
        public double Swap_Short;               ///< Swap Short
        [DataMember]
        public int Subscribe;            ///< Subscribe
        [DataMember]
        public double Swap_Monday;                                //4. Monday Stamp
        [DataMember]
        public double Swap_Tuesday;                               //5. Tuesday Stamp
        [DataMember]
        public double Swap_Wednes;                                //6.Wednesday Stamp
        [DataMember]
        public double Swap_Thurs;                                 // 7.Thursday Stamp
        [DataMember]
        public double Swap_Friday;                                //8.Friday Stamp
        [DataMember]
        public double Swap_Saturday;                              //9.Saturday Stamp

        [DataMember]
        public List<MQ_SYMBOL_SESSION_INFO_WK> lstTm_Quote;
        [DataMember]
        public List<MQ_SYMBOL_SESSION_INFO_WK> lstTm_Trade;


        /// <summary>
        /// The INITIAL_ fields here and the MAINTAIN_ fields below use the same eight suffixes in
        /// the same order, one double per suffix in each set.
        /// </summary>
        [DataMember]
        public double Liquidity_M;           ///< Liquidity Multiplier
        [DataMember]
        public double Currency_M;            ///< Currency Multiplier
        [DataMember]
        public double INITIAL_MK_B;          ///< Initial Margin MKB
        [DataMember]
        public double INITIAL_LM_B;          ///< Initial Margin LMB
        [DataMember]
        public double INITIAL_ST_B;          ///< Initial Margin STB
        [DataMember]
        public double INITIAL_SL_B;          ///< Initial Margin SLB
        [DataMember]
        public double INITIAL_MK_S;          ///< Initial Margin MKS
        [DataMember]
        public double INITIAL_LM_S;          ///< Initial Margin LMS
        [DataMember]
        public double INITIAL_ST_S;          ///< Initial Margin STS
        [DataMember]
        public double INITIAL_SL_S;          ///< Initial Margin SLS
        [DataMember]
        public double MAINTAIN_MK_B;
        [DataMember]
        public double MAINTAIN_LM_B;
        [DataMember]
        public double MAINTAIN_ST_B;
        [DataMember]
        public double MAINTAIN_SL_B;
        [DataMember]
        public double MAINTAIN_MK_S;
        [DataMember]
        public double MAINTAIN_LM_S;
        [DataMember]
        public double MAINTAIN_ST_S;
        [DataMember]
        public double MAINTAIN_SL_S;
    }


    /// <summary>
    /// The five totals travel with lstDeal, but nothing here derives them from the list; whoever
    /// fills this object must keep them in step.
    /// </summary>
    [DataContract]
    public class USER_DEAL_ALL
    {
        [DataMember]
        public double Deposit;

        [DataMember]
        public double Withdraw;

        [DataMember]
        public double Swap;

        [DataMember]
        public double Profit;

        [DataMember]
        public double Commission;

        [DataMember]
        public List<USER_DEAL> lstDeal;
    }

    /// <summary>
    /// Uses the same DEPOIST_WITDRAW and BALANCE_CREDIT enums as USER_DEAL, but Timestamp is
    /// TIMESTAMP_INFO here while USER_DEAL.Timestamp is a string.
    /// </summary>
    [DataContract]
    public class MT4_TRANSACTION
    {
        [DataMember]
        public string TransactionID;

        [DataMember]
        public long MT4Account;

        [DataMember]
        public string Name;

        [DataMember]
        public string EmailID;

        [DataMember]
        public DEPOIST_WITDRAW oTransType;

        [DataMember]
        public BALANCE_CREDIT oSubType;

        [DataMember]
        public MT4_USER_STATUS oStatus;

        [DataMember]
        public double Amount;

        [DataMember]
        public double Taxes;

        [DataMember]
        public double Commission;

        [DataMember]
        public TIMESTAMP_INFO Timestamp;

        [DataMember]
        public string Source;

        [DataMember]
        public string Comment;
    }


    /// <summary>
    /// Open and close times are TIMESTAMP_INFO rather than strings, and oBS uses the BUY_SELL_I
    /// enum that USER_DEAL.Buy_Sell also uses.
    /// </summary>
    [DataContract]
    public class MQ_USER_POS
    {
        [DataMember]
        public string Sy;
        [DataMember]
        public TIMESTAMP_INFO dtOp;
        [DataMember]
        public TIMESTAMP_INFO dtCl;
        [DataMember]
        public double Op;
        [DataMember]
        public double Cl;
        [DataMember]
        public double TP;
        [DataMember]
        public double SL;
        [DataMember]
        public double LtO;
        [DataMember]
        public double LtC;
        [DataMember]
        public double Comm;
        [DataMember]
        public double Sw;
        [DataMember]
        public double Fe;
        [DataMember]
        public double Pr;
        [DataMember]
        public long PosID;
        [DataMember]
        public BUY_SELL_I oBS;
        [DataMember]
        public string Cm;
    }

    /// <summary>
    /// As in USER_DEAL_ALL, no code here ties the nine summary doubles to the contents of lstDeal
    /// or lstPos.
    /// </summary>
    [DataContract]
    public class MQ_USER_HISTORY
    {
        [DataMember]
        public double Pr;
        [DataMember]
        public double Ba;
        [DataMember]
        public double De;
        [DataMember]
        public double Wd;
        [DataMember]
        public double Cr;
        [DataMember]
        public double Com;
        [DataMember]
        public double PL;
        [DataMember]
        public double Sw;
        [DataMember]
        public double Fe;
        [DataMember]
        public List<USER_DEAL> lstDeal;
        [DataMember]
        public List<MQ_USER_POS> lstPos;

    }

  


    /// <summary>
    /// Timestamp is a string, so sorting rows by it orders text rather than time.
    /// </summary>
    [DataContract]
    public class USER_DEAL
    {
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

        [DataMember]
        public long DealID;

        [DataMember]
        public long OrderID;

        [DataMember]
        public long PositionID;

        [DataMember]
        public long Account;

        [DataMember]
        public string Symbol;

        [DataMember]
        public double Price;

        [DataMember]
        public double SL;

        [DataMember]
        public double TP;

        [DataMember]
        public double Volume;

        [DataMember]
        public BUY_SELL_I Buy_Sell;

        [DataMember]
        public double Profit;

        [DataMember]
        public double VolumeC;

        [DataMember]
        public DEAL_IN_OUT oINT;

        [DataMember]
        public double Commission;
    }

    /// <summary>
    /// Same Filled and Cancelled ints as USER_ORD_ALL below, but the list holds USER_ORDER rather
    /// than USER_ORD. The contract name comes from the class name, so the two are separate types in
    /// serialized data.
    /// </summary>
    [DataContract]
    public class USER_ORDER_ALL
    {
        [DataMember]
        public int Filled;

        [DataMember]
        public int Cancelled;

        [DataMember]
        public List<USER_ORDER> lstOrd;
    }

    /// <summary>
    /// The deal list is spelled lstDeals here but lstDeal in other classes; serialized names follow
    /// each spelling exactly, so code reading both shapes must use both names.
    /// </summary>
    [DataContract]
    public class MGR_USR_HISTORY
    {
        [DataMember]
        public MQ_ACCOUNT_INFO Acc;

        [DataMember]
        public List<USER_DEAL> lstDeals;

        [DataMember]
        public List<MQ_ADM_POS> lstPos;
    }


    /// <summary>
    /// ERR_MSG is the only string among the numeric fields; a reply whose numbers were never set
    /// still deserializes with zeros in them.
    /// </summary>
    [DataContract]
    public class MQ_ACCOUNT_INFO
    {
        /// <summary>
        /// The serialized name is MT4Accont exactly as spelled, so renaming the field changes the
        /// name peers must send and expect.
        /// </summary>
        [DataMember]
        public long MT4Accont;                //MT4 Account

        [DataMember]
        public double Balance;                //Ballance

        [DataMember]
        public double Equity;                 //Equity

        [DataMember]
        public double Credit;                 //Credit

        [DataMember]
        public double Margin;                 //Margin

        [DataMember]
        public double Margin_Level;           //Margin Level

        [DataMember]
        public double TotalDept;              //Total Depoist

        [DataMember]
        public double TotalWithdraw;          //Total Withdraw

        [DataMember]
        public double FreeMargin;             //Free Margin

        [DataMember]
        public string ERR_MSG;
    }


    /// <summary>
    /// Filled and Cancelled are independent ints; nothing requires them to match the number of
    /// entries in lstOrd.
    /// </summary>
    [DataContract]
    public class USER_ORD_ALL
    {
        [DataMember]
        public int Filled;

        [DataMember]
        public int Cancelled;

        [DataMember]
        public List<USER_ORD> lstOrd;

    }

    /// <summary>
    /// Shares the OrderType, OrderState and PlacedType enums with MQ_ADM_ORD, so changing those
    /// enums alters both contracts at once.
    /// </summary>
    [DataContract]
    public class USER_ORD
    {
        [DataMember]
        public double Pr;

        [DataMember]
        public double SL;

        [DataMember]
        public double TP;

        [DataMember]
        public long Tm;

        [DataMember]
        public long OId;

        [DataMember]
        public string S;

        [DataMember]
        public double V;

        [DataMember]
        public double VF;

        [DataMember]
        public OrderType BS;

        [DataMember]
        public OrderState St;

        [DataMember]
        public PlacedType Pt;
    }

}
