using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;
 using Struct_Master;
namespace STRUCT_MASTER
{
    /// <summary>
    /// Generic parameter row. Key names the parameter, and Field3 to Field6 carry free text whose
    /// meaning depends on the Key.
    /// </summary>
    [DataContract]
    public class CMT_IN_PARAM
    {
        [DataMember]
        public string           Key;        // Parameter Key such as TEST_MODE, LOG_FILE_PATH
        [DataMember]
        public string     Field1;     // Parameter Description
        [DataMember]
        public string     Field2;     // DataType of the Parameter 
        [DataMember]
        public string     Field3;
        [DataMember]
        public string     Field4;
        [DataMember]
        public string     Field5;
        [DataMember]
        public string     Field6;
        [DataMember]
        public ENABLE_DISABLE Status; // DISABLE / ENABLE
        [DataMember]
        public STATUS           STATUS;

    }

    /// <summary>
    /// Login log entry sent together with the caller's key.
    /// </summary>
    [DataContract]
    public class CMT_USER_IP_LOG
    {
        [DataMember]
        public string Key;
        [DataMember]
        public KYC_USER_LOGIN_LOG oLog;
    }

    /// <summary>
    /// Access PIN payload together with the caller's key.
    /// </summary>
    [DataContract]
    public class CMT_USR_ACCESS_PIN
    {
        [DataMember]
        public string Key;
        [DataMember]
        public KYC_USR_ACCESS_PIN oPIN;
    }
    /// <summary>
    /// PIN payload together with the caller's key.
    /// </summary>
    [DataContract]
    public class CMT_USR_PIN
    {
        [DataMember]
        public string Key;
        [DataMember]
        public KYC_USR_PIN oPIN;
    }

    /// <summary>
    /// Login outcome. The three CMT_STATUS members are independent, so a user can be allowed to log
    /// in while KYC or trading is still blocked.
    /// </summary>
    [DataContract]
    public class CMT_LOGIN
    {
        [DataMember]
        public int              ProfileId;      // User Profile ID 
        [DataMember]
        public CMT_STATUS       oStat_KYC;      // KYC status of the User
        [DataMember]
        public CMT_STATUS       oStat_Login;    // Login status of the User
        [DataMember]
        public CMT_STATUS       oStat_Trade;    // Trade status of the User
        [DataMember]
        public int              Stage;          // User onboarding stage
        [DataMember]
        public bool             isOK;
        [DataMember]
        public string      Key;
        [DataMember]
        public string           Resp;
        /// <summary>
        /// FeeSource is a plain int with no enum, so its values are interpreted outside this
        /// contract.
        /// </summary>
        [DataMember]
        public int              FeeSource;
        [DataMember]
        public CMT_USER_TYPE    UserType;
    }


    [DataContract]
    public class CMT_COUNTRY
    {
        [DataMember]
        public int CountryID;
        [DataMember]
        public string Country;
        [DataMember]
        public string ISO;
    }

    /// <summary>
    /// Balance snapshot for one account.
    /// </summary>
    [DataContract]
    public class CMT_USER_ACCOUNT
    {
        [DataMember]
        public int       Profile;   // Profile ID
        [DataMember]
        public string     Account;   // Account No.
        [DataMember]
        public double     Balance;   // Balance Amount
        /// <summary>
        /// Pending is carried separately from Balance; nothing in this contract adds the two
        /// together.
        /// </summary>
        [DataMember]
        public double     Pending;   // Pending Amount
        [DataMember]
        public string     dtTime;    // DateTime DDMMYYYY HHMMSS
    }

    /// <summary>
    /// Identifies the exchange-rate pair to delete by its base and sub currency.
    /// </summary>
    [DataContract]
    public class CMT_EXCH_RATE_DEL
    {
        [DataMember]
        public string     Key;        // Application Key
        [DataMember]
        public string     Base;       // Base Currncy
        [DataMember]
        public string     Sub;        // Sub Currency
    }

    /// <summary>
    /// Login request. The password travels as a plain string member of the contract.
    /// </summary>
    [DataContract]
    public class CMT_LOGIN_IN
    {
        [DataMember]
        public string Key;                  // Referred Application Key
        [DataMember]
        public string     User;               // User Login ID   
        [DataMember]
        public string Password;           // Password of the User
        [DataMember]
        public string     IPAddr;             // IP Address of the User calling
        [DataMember]
        public string     Acc_Device;         // Identify the device 
        [DataMember]
        public string     Acc_Device_Info;    // Device Version Information

    }

    /// <summary>
    /// Address update for a profile. DOB is free text with no format fixed here.
    /// </summary>
    [DataContract]
    public class CMT_USER_ADDR_IN
    {
        [DataMember]
        public int          ProfileId;    // User Profile ID
        [DataMember]
        public CMT_USER_ADDR oUserAddr;    // User Address
        [DataMember]
        public string           DOB;        // Date of Birth
        [DataMember]
        public string     Key;       // Referred Application Key
    }

    /// <summary>
    /// Sign-up data. Country is a string here, while CMT_COUNTRY identifies a country by an int
    /// CountryID.
    /// </summary>
    [DataContract]
    public class CMT_USER_SIGNUP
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
        public CMT_USER_TYPE Type;
        [DataMember]
        public string Country;
    }

    /// <summary>
    /// Business user details, with KYC documents referenced by string.
    /// </summary>
    [DataContract]
    public class CMT_USER_TYPE_BUSINESS
    {
        [DataMember]
        public int UserID;
        [DataMember]
        public string Register;
        [DataMember]
        public string Jurisication;
        [DataMember]
        public string Company_Name;
        [DataMember]
        public string Company_Addr;
        [DataMember]
        public string Company_Email;
        [DataMember]
        public string Company_Phone;
        [DataMember]
        public string KYC_COI;
        [DataMember]
        public string KYC_Sharefolder;
        [DataMember]
        public string KYC_Addr;
        [DataMember]
        public string CreatedOn;
    }

    [DataContract]
    public class CMT_PARAM_USER_ACCOUNT
    {
        [DataMember]
        public string   Key;        // Application Key 
        [DataMember]
        public int      Profile;    // User Profile ID
        [DataMember]
        public string   Account;    // User Account No 
    }

    /// <summary>
    /// Sets all three user statuses in one call. Omitted statuses arrive as the enum's zero value.
    /// </summary>
    [DataContract]
    public class CMT_USER_STATUS
    {
        [DataMember]
        public string           Key;          // Login Key
        [DataMember]
        public int              LoginID;      // Login ID
        [DataMember]
        public CMT_STATUS       Status_Login; // Login Status
        [DataMember]
        public CMT_STATUS       Status_KYC;   // KYC Status
        [DataMember]
        public CMT_STATUS       Status_Trade; // Trade Status
    }
    [DataContract]
    public class PROFILE_IMAGE
    {
        [DataMember]
        public string Path;          // Image Path
        [DataMember]
        public int LoginID;      // Login ID
    }

    /// <summary>
    /// Password reset using a reset code instead of the old password.
    /// </summary>
    [DataContract]
    public class CMT_USER_RESET
    {
        [DataMember]
        public string           Key;          // Login Key
        [DataMember]
        public string       ResetCode;      // Reset Code
        [DataMember]
        public string       Password;       // New Password
    }
    [DataContract]
    public class CMT_USER_RESET_LINK
    {
        [DataMember]
        public string Key;          // Login Key
        [DataMember]
        public string Email;      // User Email
    }

    /// <summary>
    /// Password change that carries the old password along with the new one.
    /// </summary>
    [DataContract]
    public class CMT_USER_PWD
    {
        [DataMember]
        public string           Key;          // Login Key
        [DataMember]
        public int              LoginID;      // Login ID
        [DataMember]
        public string           OldPwd;       // Old Password
        [DataMember]
        public string           NewPwd;       // New Password
    }

    // Curreny Conversion Rate Structure for Admin Page
    [DataContract]
    public class CMT_ADM_CURR_RATE
    {
        [DataMember]
        public string                   BaseCurr;       // Base Currency
        [DataMember]
        public string                   Key;            // Communication Key
        [DataMember]
        public double                   ExchRate;       // Exchange Rate
        /// <summary>
        /// Markups are percentages held as doubles, separately for each direction; for example, 1.5
        /// stands for 1.5 percent.
        /// </summary>
        [DataMember]
        public double                   Markup_Plus;    // Markup Plus %
        [DataMember]
        public double                   Markup_Minus;   // Markup Minus %
        [DataMember]
        public string                   Logo;           // Currcny PNG Logo 
        [DataMember]
        public List<CMT_EXCH_RATE>      lstExch;
        [DataMember]
        public int  SourceID;
        [DataMember]
        public string SourcePair;
    }

    [DataContract]
    public class CMT_EXCH_RATE
    {
        [DataMember]
        public string   Pair;
        [DataMember]
        public double ExchRate;
    }

    /// <summary>
    /// Selects the rate source for a pair under a base currency.
    /// </summary>
    [DataContract]
    public class CMT_EXCH_RATE_SOURCE
    {
        [DataMember]
        public string Key;          // Application Key
        [DataMember]
        public string Pair;         // Currency Pair
        [DataMember]
        public string BaseCurr;           // Base Currency
    }

    /// <summary>
    /// Payment-source switches for wallet, bank and gateway. Each one defaults to the enum's zero
    /// value if it is omitted.
    /// </summary>
    [DataContract]
    public class CMT_USER_PG_PERMIT
    {
        [DataMember]
        public ENABLE_DISABLE Wallet;
        [DataMember]
        public ENABLE_DISABLE Bank;
        [DataMember]
        public ENABLE_DISABLE Gateway;
    }

    /// <summary>
    /// Same shape as CMT_USER_PG_PERMIT but a separate contract, so a change to one does not carry
    /// over to the other.
    /// </summary>
    [DataContract]
    public class CMT_USER_FUNC_PERMIT
    {
        [DataMember]
        public ENABLE_DISABLE Wallet;
        [DataMember]
        public ENABLE_DISABLE Bank;
        [DataMember]
        public ENABLE_DISABLE Gateway;
    }

    [DataContract]
    public class CMT_ADM_PERMIT_SOURCE
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int UserID;   
    }

    /// <summary>
    /// Permission lists grouped by source kind. Any list may be null if it is not sent.
    /// </summary>
    [DataContract]
    public class CMT_USER_PERMIT_SOURCE_GET
    {
        [DataMember]
        public List<CMT_USER_PERMIT_VALUE> lstWallet;
        [DataMember]
        public List<CMT_USER_PERMIT_VALUE> lstBank;
        [DataMember]
        public List<CMT_USER_PERMIT_VALUE> lstGateway;
    }

    /// <summary>
    /// Sets the permission for one source kind. Status applies to the source as a whole, and
    /// lstUsrPermit holds the per-account entries.
    /// </summary>
    [DataContract]
    public class CMT_USER_PERMIT_SOURCE
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int UserID;
        [DataMember]
        public CMT_KEY_SOURCE Source;
        [DataMember]
        public ENABLE_DISABLE Status;
        [DataMember]
        public List<CMT_USER_PERMIT_VALUE> lstUsrPermit;   
    }

    /// <summary>
    /// Per-account permission with debit and credit switched independently.
    /// </summary>
    [DataContract]
    public class CMT_USER_PERMIT_VALUE
    {
        [DataMember]
        public string   Account;
        [DataMember]
        public string   Logo;
        [DataMember]
        public ENABLE_DISABLE Debit;
        [DataMember]
        public ENABLE_DISABLE Credit;
    }

    // Payment Page Status Structure
    [DataContract]
    public class CMT_PG_PPAGE_STATUS_PARAM
    {
        [DataMember]
        public string Key;          // Communication Key
        [DataMember]
        public string Reference;    // Reference No / Payment Link Unique Reference No
        [DataMember]
        public CMT_PG_PLINK_STATUS Status;
    }

    // Payment Page / Link Reference No 
    [DataContract]
    public class CMT_PG_PLINK_REF_PARAM
    {
        [DataMember]
        public string Key;          // Communication Key
        [DataMember]
        public string Reference;    // Reference No / Payment Link / Transaction ID 
        [DataMember]
        public int Initial;
        [DataMember]
        public int MaxCount;
    }

    // Payment Page / Link User ID Parameters
    [DataContract]
    public class CMT_PG_PLINK_UID_PARAM
    {
        [DataMember]
        public string Key;          // Communication Key
        [DataMember]
        public long UserID;         // Merchant User ID 
        [DataMember]
        public string dtFrom;       // From Date DDMMYYY
        [DataMember]
        public string dtTo;         // To Date DDMMYYY
        [DataMember]
        public int Initial;
        [DataMember]
        public int MaxCount;
    }

    // Payment Link Status Parameters
    [DataContract]
    public class CMT_PG_PLINK_STATUS_PARAM
    {
        [DataMember]
        public string Key;          // Communication Key
        [DataMember]
        public string Reference;    // Reference No / Payment Link Unique Reference No
        [DataMember]
        public CMT_PG_PLINK_STATUS Status;
    }


    // Payment Link Return Messages for Transaction Completeion
    [DataContract]
    public class CMT_PG_PLINK_TRANS
    {
        [DataMember]
        public string Key;          // Communication Key
        [DataMember]
        public string Reference;    // Reference No / Payment Link Unique Reference No
        [DataMember]
        public double Amount;       // Return is the settlement amount in Base Currency for the transaction. For Info Purpose only
        [DataMember]
        public bool Paid;           // true / false 
    }

    [DataContract]
    public class CMT_PG_PLINK_BY_USER_STATUS
    {
        [DataMember]
        public string Key;          // Communication Key
        [DataMember]
        public string Reference;    // Reference No / Payment Link / Transaction ID 
        [DataMember]
        public double Amount;       // Merchant Invoice / to be paid at shop / invoice 
        [DataMember]
        public CMT_PG_PLINK_STATUS Status;   // Payment Status
    }

    // Payment Link Creation 
    [DataContract]
    public class CMT_PG_PLINK_CREATE
    {
        [DataMember]
        public string Key;              // Communication Key
        [DataMember]
        public long UserID;             // Merchant User ID 
        [DataMember]
        public double Amount;           // Merchat Invoice Amount to be paid
        [DataMember]
        public string Currency;         // Currency of the Invoice
        [DataMember]
        public string Name;               // Payment Description
        [DataMember]
        public string Email;            // Payment Email
        [DataMember]
        public string Phone;            // Payment Phone 
        [DataMember]
        public string Message;          // Extended Payment Information
        [DataMember]
        public string InvoiceURL;       // URL to point to Invoice to be supplied by Merchant to download Invoice
        [DataMember]
        public ENABLE_DISABLE clnPriceEdit; //   ENABLE = 1 , DISABLE = 2
    }

    /// <summary>
    /// Changes the amount on an existing link, identified by its reference.
    /// </summary>
    [DataContract]
    public class CMT_PG_PLINK_PRICE_EDIT
    {
        [DataMember]
        public string Key;              // Communication Key
        [DataMember]
        public string Reference;        // Unique Reference No / Payment Link Reference No 
        [DataMember]
        public double Amount;           // Merchant Invoice Amount to be edited
    }

    // Payment Link Entire Retrieval for ADMIN
    [DataContract]
    public class CMT_PG_PLINK_GET_ADM_ALL
    {
        /// <summary>
        /// Count is a separate member and is not computed from the list length here, so the sender
        /// must set it.
        /// </summary>
        [DataMember]
        public int Count;
        [DataMember]
        public List<CMT_PG_PLINK_GET_ADM> lstGetParam;

    }

    // Paumeny Linmk Retrieval Structure 
    [DataContract]
    public class CMT_PG_PLINK_GET_ADM
    {
        [DataMember]
        public string MG_Name;                     // Merchant Name
        [DataMember]
        public string MG_Phone;                    // Merchant Phone
        [DataMember]
        public string MG_Email;                    // Merhant Email 
        [DataMember]
        public List<CMT_PG_PLINK_GET> lstPGLink;
    }

    // Payment Link Entire Retrieval 
    [DataContract]
    public class CMT_PG_PLINK_GET_ALL
    {
        /// <summary>
        /// Count is sent separately from lstLink; it is not derived from the list here.
        /// </summary>
        [DataMember]
        public int Count;
        [DataMember]
        public List<CMT_PG_PLINK_GET> lstLink;
    }

    // Paumeny Linmk Retrieval Structure 
    [DataContract]
    public class CMT_PG_PLINK_GET
    {
        [DataMember]
        public int LinkID;
        [DataMember]
        public long UserID;                         // Merhant User ID 
        [DataMember]
        public string Reference;                    // Upayemnt Link 
        [DataMember]
        public double Amount;                       // Amount to be paid
        [DataMember]
        public string Currency;                     // Currency
        [DataMember]
        public string Name;                         // Customer description
        [DataMember]
        public string Email;                        // Cutomer Email
        [DataMember]
        public string Phone;                        // Customer Phone 
        [DataMember]
        public string Message;                      // Customer Message
        [DataMember]
        public string MG_Name;                     // Merchant Name
        [DataMember]
        public string MG_Phone;                    // Merchant Phone
        [DataMember]
        public string MG_Email;                    // Merhant Email 
        [DataMember]
        public string MG_Code;                    // Merchant Code
        [DataMember]
        public string InvoiceURL;                   // Invoice URL for Customer to point on the Payment Link 
        [DataMember]
        public CMT_PG_PLINK_STATUS Status;          // Payment Link Status
        [DataMember]
        public TIMESTAMP_INFO Timestamp;            // Creataion timestamp
        [DataMember]
        public string ExpiryDt;                     // Expiry Date
        [DataMember]
        public ENABLE_DISABLE  clnPriceEdit;        // Edit Pirce Option - ENABLE=1 / DISABLE = 2
        [DataMember]
        public string Logo;
    }

    // Payment Page Information Structure
    [DataContract]
    public class CMT_PG_PPAGE_INFO
    {
        [DataMember]
        public string Key;              // Communication Key
        [DataMember]
        public long UserID;             // Merchant User ID 
        [DataMember]
        public int PageID;
        [DataMember]
        public double AmountMax;        // Payment Page Amt Limit
        [DataMember]
        public double AmountRecv;       // Amount Received
        [DataMember]
        public string Currency;         // Page / Merchant Settlment Currency
        [DataMember]
        public CMT_PG_PLINK_STATUS Status;    
        [DataMember]
        public string Expiry;           // Payment Page Expiry
        [DataMember]
        public string Message;          // Any information related to Payment - well maximum of 256 characters br 512 bytes
        [DataMember]
        public string Reserve1URL;      // Reserve URL 1 / Extended information beyond 256 characters
        [DataMember]
        public string Reserve2URL;      // Reserve URL 2 / Extended information beyond 256 characters 
        [DataMember]
        public string Logo;
    }

    [DataContract]
    public class CMT_PG_MG_PPAGE_GET
    {
        [DataMember]
        public string Reference;
        [DataMember]
        public CMT_PG_PPAGE_INFO oPG_Info;  // Payment Page Information
        [DataMember]
        public TIMESTAMP_INFO Timestmp;     
        /// <summary>
        /// Expiry is repeated here for the UI, next to oPG_Info.Expiry.
        /// </summary>
        [DataMember]
        public string ExpiryOn;        // Pment Page Expiry Date Information - replication all informtion for UI to perform
    }

    // Admin Payment Page Get
    [DataContract]
    public class CMT_PG_ADM_PPAGE_GET_ALL
    {
        /// <summary>
        /// Count is set by the sender and is not taken from lstPage_All.
        /// </summary>
        [DataMember]
        public int Count;
        [DataMember]
        public List<CMT_PG_ADM_PPAGE_GET> lstPage_All; // Admin View of all payment page of all users - just another summary of the CMT_PG_ADM_PPAGE_GET
    }

    // Payment Page Transaction Information 
    [DataContract]
    public class CMT_PG_PPAGE_TRANS_INFO_ALL
    {
        /// <summary>
        /// Count is set by the sender and is not taken from lstTrans_All.
        /// </summary>
        [DataMember]
        public int Count;
        [DataMember]
        public List<CMT_PG_PPAGE_TRANS_INFO> lstTrans_All;
    }
}
