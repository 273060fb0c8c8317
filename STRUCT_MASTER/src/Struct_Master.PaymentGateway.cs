/*
 * Declares data-contract types for DataContractSerializer that describe a payment-gateway system:
 * per-user gateway configuration with limits, hourly windows and extra info, merchant onboarding
 * and status requests, payout and bulk beneficiary batches, and dashboard statistics. Every type
 * holds only public fields with no constructors or logic, so each range or allowed value noted
 * beside a field is kept, if at all, by the code that fills or reads it. Configuration nests
 * downward: PG_CONFIG owns a PG_CONFIG_LIMIT, a PG_CONFIG_INFO and a list of PG_TM_CONFIG windows.
 * The *_PARAM classes reuse those nested types to carry one part of a configuration beside a
 * PG_ID. The statistics types compose the same way, with the per-user dashboard bundling several
 * stat blocks into one object.
 */
using StructNxLib;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    //================Payment-NEW Structure==========================

    [DataContract]
    public class PG_CONFIG//Configuration only for user PG
    {
        /// <summary>
        /// PG_CONFIG holds one gateway's settings for a user. A new instance leaves Country,
        /// lstPG_TM, oLimit, oInfo, Gateway and Currency as null, and deserialization does not run
        /// constructors, so readers must check these before use.
        /// </summary>
        [DataMember] public int PG_ID;                                      //Payment Gateway Id for a User
        [DataMember] public int SourceID;                                   //PG-Select can have 1+ sources and once after setting this will always contain 1
        [DataMember] public int Settlement;                                 //Settlement days after 1st transaction in physical account statement
        /// <summary>
        /// Read as a fraction, as the note says, 5% of an amount of 200 is 200 × 0.05 = 10.
        /// </summary>
        [DataMember] public double Fee;                                     //Fee "0.05" for 5%
        [DataMember] public string Gateway;                                 //PaymentGateway (Paypal, Stripe, Razorpay, etc)
        [DataMember] public string Currency;                                //Settlement currency
        [DataMember] public PG_STATUS oPG_Status;                           //Available or Suspended
        [DataMember] public int PrioryIndex;                                //Priory index for transaction
        [DataMember] public PG_TYPE PG_Type;                                // PG_Select <-> Interact
        /// <summary>
        /// Holds integer IDs, not names or codes, and may hold several countries for one gateway.
        /// </summary>
        [DataMember] public List<int> Country;
        /// <summary>
        /// Each entry is one start/end hour pair, so a gateway with morning and evening windows has
        /// two entries in this list.
        /// </summary>
        [DataMember] public List<PG_TM_CONFIG> lstPG_TM;                    //Different Dept Timing like Morning, Evening
        /// <summary>
        /// Uses the same PG_CONFIG_LIMIT type that PG_CONFIG_LIMIT_PARAM carries, so a limit sent
        /// alone has exactly the shape stored here.
        /// </summary>
        [DataMember] public PG_CONFIG_LIMIT oLimit;                         //For Deposits (Incoming amount)
        [DataMember] public PG_CONFIG_INFO oInfo;

        /// <summary>
        /// These running figures sit beside the Lmt_Overall and Lmt_Daily caps in oLimit, which the
        /// notes also place in base currency. CMT_USER_PG_LMT pairs fields with the same names in
        /// the same way.
        /// </summary>
        [DataMember] public double Curr_Overall;                           //Target - Overall only in base currency
        [DataMember] public double Curr_Daily;                             //Target - Daily only in base currency
    }
    /// <summary>
    /// Carries Key and PG_ID with only the settlement days, fee and reserve info of a PG_CONFIG, so
    /// those parts can travel without the limits, windows or status.
    /// </summary>
    [DataContract]
    public class PG_CONFIG_INFO_PARAM
    {
        [DataMember] public string Key;
        [DataMember] public int PG_ID;
        [DataMember] public int Settlement;
        [DataMember] public double Fee;
        [DataMember] public PG_CONFIG_INFO oInfo;
    }
    /// <summary>
    /// Balance and Pending are separate doubles per user. LastUpdate is a plain string, so its
    /// format depends on whoever writes it.
    /// </summary>
    [DataContract]
    public class PG_MG_ACCOUNT
    {
        [DataMember] public int UserID;
        [DataMember] public double Balance;
        [DataMember] public double Pending;
        [DataMember] public string LastUpdate;
    }
    /// <summary>
    /// A payout batch under one MG_Code. PG_PAYOUT_ENTRY has no currency field, so this batch-level
    /// Currency is the only currency its entries' amounts carry.
    /// </summary>
    [DataContract]
    public class PG_PAYOUT_ENTRYs
    {
        [DataMember] public string Key;
        [DataMember] public string MG_Code;
        [DataMember] public string Currency;
        [DataMember] public List<PG_PAYOUT_ENTRY> lstEntries;
    }
    [DataContract]
    public class PG_PAYOUT_ENTRY
    {
        [DataMember] public string Name;
        [DataMember] public string Email;
        [DataMember] public string Phone;
        [DataMember] public double Amount;
        [DataMember] public string Bank;
        [DataMember] public string IFSC_IBAN;
        [DataMember] public string Account;
    }
    /// <summary>
    /// Token is a long here and in PG_PAYOUT_ENTRY_RESP, so a token from a response fits this
    /// request without conversion.
    /// </summary>
    [DataContract]
    public class PG_PAYOUT_PARAM
    {
        [DataMember] public string Key;
        [DataMember] public string MGCode;
        [DataMember] public long Token;
    }
    [DataContract]
    public class PG_PAYOUT_ENTRY_RESP
    {
        [DataMember] public long Token;
        [DataMember] public string Timestamp;
        [DataMember] public string MSG_DEV;
    }
    /// <summary>
    /// Repeats every PG_PAYOUT_ENTRY field and adds a time string, two reference strings and a
    /// WLT_TRANS_STATUS, so an entry read back carries its own status.
    /// </summary>
    [DataContract]
    public class PG_PAYOUT_ENTRY_GET
    {
        [DataMember] public string Tm;
        [DataMember] public string Name;
        [DataMember] public string Email;
        [DataMember] public string Phone;
        [DataMember] public double Amount;
        [DataMember] public string Bank;
        [DataMember] public string IFSC_IBAN;
        [DataMember] public string Account;
        [DataMember] public string Reference;
        [DataMember] public string ReferenceOut;
        [DataMember] public WLT_TRANS_STATUS Status;
    }
    /// <summary>
    /// Carries only the status part of a gateway configuration, chosen by PG_ID.
    /// </summary>
    [DataContract]
    public class PG_CONFIG_STATUS_PARAM//Configuration only for user PG
    {
        [DataMember] public string Key;
        [DataMember] public int PG_ID;
        [DataMember] public PG_STATUS oPG_Status;                                    //Available or Suspended
    }
    /// <summary>
    /// Ten untyped reserve strings. This type gives them no fixed meaning, so their content depends
    /// on the code that fills them for a given gateway.
    /// </summary>
    [DataContract]
    public class PG_CONFIG_INFO
    {
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public string Reserve4;
        [DataMember] public string Reserve5;
        [DataMember] public string Reserve6;
        [DataMember] public string Reserve7;
        [DataMember] public string Reserve8;
        [DataMember] public string Reserve9;
        [DataMember] public string Reserve10;
    }
    /// <summary>
    /// Unlike the other *_PARAM classes here, this one has no Key field, only the gateway ID and
    /// the limit block.
    /// </summary>
    [DataContract]
    public class PG_CONFIG_LIMIT_PARAM
    {
        [DataMember] public int PG_ID;
        [DataMember] public PG_CONFIG_LIMIT oLimit;                                   //For Deposits (Incoming amount)
    }
    [DataContract]
    public class PG_CONFIG_LIMIT
    {
        /// <summary>
        /// Nothing in this type keeps Lmt_Min_Amt at or below Lmt_Max_Amt, or either of them at or
        /// below the daily and overall caps.
        /// </summary>
        [DataMember] public double Lmt_Min_Amt;                             //Min Amount per transaction
        [DataMember] public double Lmt_Max_Amt;                             //Max Amount per transaction
        [DataMember] public double Lmt_Overall;                             //Limit Overall in base currency (at absolute level)
        [DataMember] public double Lmt_Daily;                               //Limit Daily  in base currency (at absolute level)
    }
    [DataContract]
    public class PG_TM_CONFIG                                   //PG - Payment Gateway
    {
        /// <summary>
        /// Whole hours only, so a window such as 9 to 17 cannot express half-hours. A window whose
        /// start is later than its end, such as 22 to 2, is allowed by this type, and how it is
        /// read is left to the caller.
        /// </summary>
        [DataMember] public int Tm_Start;                                   //Time - Start (1 - 24) Hours
        [DataMember] public int Tm_End;                                     //Time - End   (1 - 24) Hours
    }

    //=================CROSS-MONEY-TRANSFER-MERCHANT======================
    [DataContract]
    public class CMT_PG_BULK_BENE_RESP
    {
        /// <summary>
        /// Result of a bulk beneficiary upload: a string ID for the batch, an integer count and the
        /// upload time as a string.
        /// </summary>
        [DataMember] public string ID;
        [DataMember] public int BulkCount;
        [DataMember] public string UploadTm;
    }

    /// <summary>
    /// A bulk query keyed by login ID. CMT_PG_BULK_ID below is the form keyed by a batch's string
    /// ID instead.
    /// </summary>
    [DataContract]
    public class CMT_PG_BULK_LOGIN
    {
        [DataMember] public int LoginID;
        [DataMember] public string Key;
    }

    [DataContract]
    public class CMT_PG_BULK_ID
    {
        [DataMember] public string ID;
        [DataMember] public string Key;
    }

    [DataContract]
    public class CMT_PG_BULK_BENE_INFO
    {
        /// <summary>
        /// Summary of one bulk batch. Count pairs with Success and TotalAmt pairs with SuccessAmt.
        /// For example, 10 entries totalling 1000 with 7 paid for 700 would read Count 10, Success
        /// 7, TotalAmt 1000, SuccessAmt 700.
        /// </summary>
        [DataMember] public int Count;
        [DataMember] public string ID;
        [DataMember] public string Country;
        [DataMember] public CMT_PG_TRANS_STATUS Status;
        [DataMember] public int Success;
        [DataMember] public double TotalAmt;
        [DataMember] public double SuccessAmt;
        [DataMember] public double Fee;
        [DataMember] public string Timestamp;
    }

    [DataContract]
    public class CMT_PG_BULK_BENE
    {
        /// <summary>
        /// A whole batch shares one CountryID. CMT_PG_BENE_INFO has no country field of its own.
        /// </summary>
        [DataMember] public int LoginID;
        [DataMember] public int CountryID;
        [DataMember] public string Key;
        [DataMember] public List<CMT_PG_BENE_INFO> lstBene;
    }

    public class CMT_PG_BENE_INFO
    {
        /// <summary>
        /// One beneficiary row. It keeps three separate comment strings, plus a bank reference in
        /// BK_UTR and an integer PG_BeneID. Its Status uses the same CMT_PG_TRANS_STATUS enum as
        /// the batch summary.
        /// </summary>
        [DataMember] public string Name;
        [DataMember] public string Email;
        [DataMember] public string Phone;
        [DataMember] public string Account;
        [DataMember] public string IFSC_BBN;
        [DataMember] public double Amount;
        [DataMember] public string Comment;
        [DataMember] public string PG_Comment;
        [DataMember] public string BK_Comment;
        [DataMember] public string BK_UTR;
        [DataMember] public int PG_BeneID;
        [DataMember] public CMT_PG_TYPE TransType;
        [DataMember] public CMT_PG_TRANS_STATUS Status;
    }

    public class CMT_USER_PG_LMT
    {
        /// <summary>
        /// One limit record for a single PG_TYPE source. The Lmt_ caps pair with the Curr_ running
        /// totals, and Credit decides whether credit needs approval, as its note says.
        /// </summary>
        [DataMember] public PG_TYPE oPG_Type;           //Paypal, Stripe or UPI
        [DataMember] public double Lmt_Daily;           //Credit - Limit Daily
        [DataMember] public double Lmt_Overall;         //Credit - Limit Overall
        [DataMember] public double Lmt_PerTrans;        //Credit - Limit Per Trans
        [DataMember] public double Curr_Daily;          //Credit - Current Daily
        [DataMember] public double Curr_Overall;        //Credit - Current Overall
        [DataMember] public ENABLE_DISABLE Credit;      //Mer - ENABLE - Enable Allows credit without Admin Approval
    }

    public class CMT_PG_BENE_UPDATE
    {
        /// <summary>
        /// Carries the account, comment, bank-reference and status fields of a beneficiary, but no
        /// Name, Amount or PG_BeneID.
        /// </summary>
        [DataMember] public string Account;
        [DataMember] public string IFSC_BBN;
        [DataMember] public string Comment;
        [DataMember] public string PG_Comment;
        [DataMember] public string BK_Comment;
        [DataMember] public string BK_UTR;
        [DataMember] public CMT_PG_TRANS_STATUS Status;
    }

    [DataContract]
    public class CMT_MERCHANT_ONBOARD 
    {
        /// <summary>
        /// Fields marked Non-Edit are filled from stored data. The others are the ones onboarding
        /// may change.
        /// </summary>
        [DataMember] public string Key;
        [DataMember] public int UserID;
        [DataMember] public bool PG_Allocate;           //Check StPG Module
        [DataMember] public int Settlement_Day;
        [DataMember] public PG_SETTLE_STATUS Status_Settle;
        [DataMember] public string[] PG_Currency;
        [DataMember] public bool Suspend;
        [DataMember] public string BaseCurr;
        [DataMember] public string Logo;
        [DataMember] public PG_STATUS Status;
        [DataMember] public string Website;
        [DataMember] public string ProductInfo;
        [DataMember] public string Email;
        [DataMember] public string MerchantCode;
        [DataMember] public string Phone;                  //Non-Edit
        [DataMember] public string CreatedOn;               //Non-Edit
        /// <summary>
        /// Declared as object, so DataContractSerializer writes type information for the runtime
        /// value, and that value's type must be known to the serializer for both writing and
        /// reading.
        /// </summary>
        [DataMember] public object CountryArr;               //Non-Edit
        [DataMember] public string[] Country;                    //Non-Edit
        [DataMember] public double Balance;                 //Non-Edit
        [DataMember] public double Pending;                 //Non-Edit

        /// <summary>
        /// Deposit and withdrawal settings share CMT_MCHT_CONFIG. The three volume blocks that
        /// follow share CMT_MCHT_VOL_CONFIG for annual, monthly and per-transaction bounds.
        /// </summary>
        [DataMember] public CMT_MCHT_CONFIG ConfigDept;
        [DataMember] public CMT_MCHT_CONFIG ConfigWDraw;
        [DataMember] public CMT_MCHT_VOL_CONFIG cmAnnual;
        [DataMember] public CMT_MCHT_VOL_CONFIG cmMonthly;
        [DataMember] public CMT_MCHT_VOL_CONFIG PerTrans;
    }

    [DataContract]
    public class PG_MG_ADM_CFG_SETTLEMENT
    {
        /// <summary>
        /// One settlement record per merchant, with eight reserve strings whose meaning this type
        /// does not fix.
        /// </summary>
        [DataMember] public int SettleID;                   //Auto
        [DataMember] public int UserID;                     //User - ID
        [DataMember] public string Website;                 //Domain of Merchant
        [DataMember] public string Email;
        [DataMember] public string Phone;
        [DataMember] public CMT_PG_SETTLE_SOURCE oSettleSource;
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public string Reserve4;
        [DataMember] public string Reserve5;
        [DataMember] public string Reserve6;
        [DataMember] public string Reserve7;
        [DataMember] public string Reserve8;
        [DataMember] public string CreatedOn;               //Default
        [DataMember] public PG_STATUS Status;               //Active, Suspend, Terminate
        [DataMember] public string Remarks;
    }

    [DataContract]
    public class CMT_MERCHANT_INFO_REQ
    {
        [DataMember] public string Key;
        [DataMember] public int UserID;
        [DataMember] public string Email;   //UserID and Email both will not merge, Admin will have Email, Reseller will have UserID & Normal User will have both as zero
        [DataMember] public int CreatedBy;
    }

    /// <summary>
    /// Looks up a merchant by a reference string. Source is an integer with no enum type in this
    /// file.
    /// </summary>
    [DataContract]
    public class CMT_MERCHANT_INFO_BY_REF
    {
        [DataMember] public string Key;
        [DataMember] public string Ref;
        [DataMember] public int Source;        
    }

    [DataContract]
    public class CMT_MERCHANT_API_REQ
    {
        [DataMember] public string Key;
        [DataMember] public int UserID;
        [DataMember] public string MerchantRef;
    }

    [DataContract]
    public class CMT_MERCHANT_API_REQ_INFO
    {
        [DataMember] public string Key;
        [DataMember] public int UserID;
        [DataMember] public string Website;
        [DataMember] public string Email;
        [DataMember] public string MerchantRef;
    }

    [DataContract]
    public class CMT_MERCHANT_INITILAIZE_REQ
    {
        [DataMember] public string Key;
        [DataMember] public string MerchantRef;
    }

    [DataContract]
    public class CMT_MERCHANT_STATUS_REQ
    {
        [DataMember] public string Key;
        [DataMember] public int UserID;
        [DataMember] public string BaseCurr;
        [DataMember] public PG_STATUS Status;
        [DataMember] public string Message;
        [DataMember] public int Settle_Day;
        [DataMember] public PG_SETTLE_STATUS Settle_Status;
    }

    [DataContract]
    public class CMT_MCHT_VOL_CONFIG 
    {
        /// <summary>
        /// Count is an integer; the deposit bounds are doubles. Nothing here checks that MinDeposit
        /// is at or below MaxDeposit.
        /// </summary>
        [DataMember] public int Count;                      //Transaction Count through PSP (Defaulted by FW_SP)
        [DataMember] public double MinDeposit;              //MV-Min-Deposit - Volume
        [DataMember] public double MaxDeposit;              //MV-Max-Deposit - Volume
    }

    [DataContract]
    public class CMT_MCHT_CONFIG
    {
        /// <summary>
        /// When Allow is false, the listed sources stay in the list. The flag and the list are
        /// independent fields.
        /// </summary>
        [DataMember] public bool Allow;                      //Dept/WDraw - Allow - Suspend a PG for specific transaction
        [DataMember] public List<PG_TYPE> lstSource;         //List of Sources - From Master PSP
    }
    
    [DataContract]
    public class PG_MRCT_ID_ALL//Glocal Merchant ID
    {
        /// <summary>
        /// Returns all per-gateway merchant IDs in lstMrch, with ERR_MSG as a separate string next
        /// to the list.
        /// </summary>
        [DataMember] public string Trans_Ref;               //Trans-Ref is TransactionID
        [DataMember] public List<PG_MRCT_ID> lstMrch;
        [DataMember] public string ERR_MSG;
    }

    [DataContract]
    public class PG_MRCT_ID                                     //Merchant ID (Glocal) per PG
    {
        /// <summary>
        /// One per-gateway merchant entry. It holds the gateway type, its integer ID and the nested
        /// settlement configuration.
        /// </summary>
        [DataMember]
        public PG_TYPE PG_Type;
        [DataMember]
        public int PG_ID;
        [DataMember]
        public PG_MRCT_CONFIG oConfig;
    }

    [DataContract]
    public class PG_MRCT_CONFIG
    {
        /// <summary>
        /// Six reserve strings follow the named fields, and this type gives them no meaning.
        /// </summary>
        [DataMember]                public string Key;              //Hand-shake Key
        [DataMember]                public string Account;          //Settle A/C (A:BankFI, S:RTA)
        [DataMember]                public int UserID;              //UserID - Merchant
        [DataMember]                public string Currency;         //Settlement ccy
        [DataMember]                public string Reserve1;
        [DataMember]                public string Reserve2;
        [DataMember]                public string Reserve3;
        [DataMember]                public string Reserve4;
        [DataMember]                public string Reserve5;
        [DataMember]                public string Reserve6;
    }
    [DataContract]
    public class PG_MRCT_ID_REQ//Glocal Merchant ID 
    {
        /// <summary>
        /// Request by Key and UserID. IPAddr is a plain string with no format set by this type.
        /// </summary>
        [DataMember] public string Key;
        [DataMember] public int UserID;
        [DataMember] public string IPAddr;
    }

    [DataContract]
    public class PG_COUNTRY
    {
        /// <summary>
        /// Pairs an integer ID with a country name and an ISO code string.
        /// </summary>
        [DataMember] public int CountryID;
        [DataMember] public string Country;
        [DataMember] public string ISO;
    }

    [DataContract]
    public class PG_STAT_DSH                                    //Main Dashboard
    {
        /// <summary>
        /// Each Amt_ double pairs with a Trans_ count of the same stage. The Lst_ fields hold
        /// amounts for the same stages plus one transaction count. No field here links Trans_All to
        /// the other counts.
        /// </summary>
        [DataMember] public double Amt_Recv;
        [DataMember] public int Trans_Recv;
        [DataMember] public double Amt_Settle;
        [DataMember] public int Trans_Settle;
        [DataMember] public double Amt_Reject;
        [DataMember] public int Trans_Reject;
        [DataMember] public double Amt_Pending;
        [DataMember] public int Trans_Pending;
        [DataMember] public double Amt_Hold;
        [DataMember] public int Trans_Hold;
        [DataMember] public int Trans_All;

        [DataMember] public double Lst_Amt_Recv;
        [DataMember] public double Lst_Amt_Settle;
        [DataMember] public double Lst_Amt_Reject;
        [DataMember] public double Lst_Amt_Hold;
        [DataMember] public int Lst_Trans;
    }

    [DataContract]
    public class PG_STAT_X_Y_AXIS
    {
        /// <summary>
        /// A generic chart point: five numeric series plus string X and Y labels.
        /// </summary>
        [DataMember] public double Value1;
        [DataMember] public double Value2;
        [DataMember] public double Value3;
        [DataMember] public double Value4;
        [DataMember] public double Value5;
        [DataMember] public string Value_X;
        [DataMember] public string Value_Y;
    }

    [DataContract]
    public class PG_STAT_PARAM
    {
        [DataMember] public int UserID;
        [DataMember] public PG_TRANS_STATUS Status;
        /// <summary>
        /// The date range is held as strings, and CB_Url is a plain string with no format checked
        /// here.
        /// </summary>
        [DataMember] public string dtStart;
        [DataMember] public string dtEnd;
        [DataMember] public string Key;
        [DataMember] public string CB_Url;
    }

    [DataContract]
    public class PG_STAT_ADM_AMT_SUB_SOURCE_TM_ALL
    {
        /// <summary>
        /// Wraps the list so it serializes as one object rather than a bare list.
        /// </summary>
        [DataMember] public List<PG_STAT_ADM_AMT_SUB_SOURCE_TM> lstTm;
    }

    [DataContract]
    public class PG_STAT_ADM_AMT_SUB_SOURCE_TM
    {
        /// <summary>
        /// The PG_ID, PG_Name and Type fields are noted as coming from the gateway master without
        /// mapping, while oTrans holds the amounts.
        /// </summary>
        [DataMember] public string Timestamp;
        [DataMember] public int PG_ID;                  //PG-Master - No-Mapping
        [DataMember] public string PG_Name;             //PG-Master - No-Mapping
        [DataMember] public PG_TYPE Type;               //PG-Master - No-Mapping
        [DataMember] public PG_STAT_ADM_AMT_TRANS oTrans;
    }

    [DataContract]
    public class PG_STAT_SOURCE
    {
        /// <summary>
        /// Per-source totals with an ICon string kept beside them for display.
        /// </summary>
        [DataMember] public string Source;
        [DataMember] public double Amount_Recv;
        [DataMember] public int Trans_Recv;
        [DataMember] public string ICon;
    }

    [DataContract]
    public class PG_STAT_ADM_AMT_TRANS//Transaction Amount - Admin View
    {
        /// <summary>
        /// Amount and count pairs per transaction stage. Trans_Date is a string, so grouping by
        /// date depends on its text format.
        /// </summary>
        [DataMember] public double Amount_Recv;
        [DataMember] public int Trans_Recv;
        [DataMember] public double Amount_Settle;
        [DataMember] public int Trans_Settle;
        [DataMember] public double Amount_Cancel;
        [DataMember] public int Trans_Cancel;
        [DataMember] public double Amount_Reject;
        [DataMember] public int Trans_Reject;
        [DataMember] public double Amount_Refund;
        [DataMember] public int Trans_Refund;
        [DataMember] public double Amount_Hold;
        [DataMember] public int Trans_Hold;
        [DataMember] public double Amount_Pending;
        [DataMember] public int Trans_Pending;
        [DataMember] public int Trans_All;
        [DataMember] public string Trans_Date;
    }
    [DataContract]
    public class PG_STAT_USR_DSH_ALL
    {
        /// <summary>
        /// Despite the lst prefix, lstSettle, lstPG_Trans and lstPG_Source are each single objects
        /// of *_ALL wrapper types, not List fields. Each needs its own null check, like oStat_DSH.
        /// </summary>
        [DataMember] public int UserID;
        [DataMember] public string Timestamp;
        [DataMember] public PG_STAT_DSH oStat_DSH;              //Main Dashboard - Stat-1
        [DataMember] public PG_STAT_SETTLE_ALL lstSettle;       //Settlement Status - Stat-2
        [DataMember] public PG_STAT_ADM_AMT_TRANS_TM_ALL lstPG_Trans;   //PG Wise - Stat-3
        [DataMember] public PG_STAT_ADM_AMT_SOURCE_TM_ALL lstPG_Source; //Payment Source - Stat-4
    }
}
