using StructNxLib;
using System.Runtime.Serialization;

namespace Struct_Master
{
    /// <summary>
    /// Payin entry request wrapping the payin details with the caller's application key. Every
    /// [DataMember] field travels under its own name, so renaming a field changes the wire contract
    /// for both client and server.
    /// </summary>
    [DataContract]
    public class PY_ENTRY_REQ_ADD
    {
        [DataMember]
        public string  Key;              // Referred Application Key
        [DataMember]
        public string  MG_CODE;           // AD / MG
        [DataMember]
        public PY_ENTRY_REQ oReq; 
    }

    /// <summary>
    /// Status lookup for one payin, identified by application key and transaction reference.
    /// </summary>
    [DataContract]
    public class PY_TRANS_STATUS_REQ
    {
        [DataMember]
        public string Key;              // Referred Application Key
        [DataMember]
        public string Reference;    // Transaction Reference 
    }

    /// <summary>
    /// Status change pushed against an existing reference, together with an optional message.
    /// </summary>
    [DataContract]
    public class PY_TRANS_UPDATE_REQ
    {
        [DataMember]
        public string          Key;         // Referred Application Key
        [DataMember]
        public string          Reference;   // Transaction Reference
        [DataMember]
        public PY_TRANS_STATUS Status;      // Updated status to be updated to Reference
        [DataMember]
        public string          Msg;         // Any messages for the status updated
    }


    /// <summary>
    /// Result returned to the user for one payin reference.
    /// </summary>
    [DataContract]
    public class PY_TRANS_USER_RESP
    {
        [DataMember]
        public string         Ref;          // Reference No.
        [DataMember]
        public PY_TRANS_STATUS Status;      // Status of the payin entry
        [DataMember]
        public TIMESTAMP_INFO oTransExec;   // Timestamp for the execution of payin
        /// <summary>
        /// The comment ties this message to the UERR status, so receivers should read it together
        /// with Status.
        /// </summary>
        [DataMember]
        public string         Err_Msg;      // Error Message if Status = UERR
    }

    /// <summary>
    /// Full stored view of a payin entry. It carries both the entry and execution timestamps, so
    /// one record can be shown before and after execution.
    /// </summary>
    [DataContract]
    public class PY_ENTRY_REQ_GET
    {
        [DataMember]
        public PY_ENTRY_REQ  oReq;         // Request to be sent to Pay Cloud to execute the transaction
        [DataMember]
        public PY_TRANS_STATUS Status;      // Status 
        [DataMember]
        public TIMESTAMP_INFO oTransEntry;  // Timestamp for the entry of the transaction
        [DataMember]
        public TIMESTAMP_INFO oTransExec;   // Timestamp for the execution of payin
        [DataMember]
        public string         Ref;          // Reference No.
    }


    /// <summary>
    /// Bank-side details of a payin.
    /// </summary>
    [DataContract]
    public class PY_ENTRY_REQ
    {
        [DataMember]
        public double Amt;            // Amount 
        [DataMember]
        public string Bank;           // Bank Code
        [DataMember]
        public string BankAddr;       // Bank Account Address
        [DataMember]
        public string IFSC_IBAN;      // Code of the Bank - IFSC Code or IBAN Code
        [DataMember]
        public string Account;        // Account No 
    }



    /// <summary>
    /// Search filter for payin transactions. Type selects how Value is interpreted.
    /// </summary>
    [DataContract]
    public class PY_TRANS_FILTER
    {
        [DataMember]
        public string Key;                  // Referred Application Key
        [DataMember]
        public string MG_CODE;              // AD / MG
        [DataMember]
        public PY_TRANS_FILTER_TYPE Type;   // Type of the Filter
        [DataMember]
        public string Value;                // Filter Value MG_CODE, Account No., Order Reference. Status are all mutually exclusive, only search for either one of these without others
        [DataMember]
        public string dtFrom;               // From Date DDMMYYYY
        [DataMember]
        public string dtTo;                 // To Date   DDMMYYYY
    }


    /// <summary>
    /// Check of a one-time code against a messaging-app number.
    /// </summary>
    [DataContract]
    public class WHSTAPP_VERIFY
    {
        [DataMember]
        public string Key;          // Application Key
        [DataMember]
        public string OTP;          // OTP to be verified for validation
        [DataMember]
        public string Whatsapp;     // Whatsapp Number
    }


    /// <summary>
    /// Binds a messaging-app number to a user.
    /// </summary>
    [DataContract]
    public class WHSTAPP_ADD
    {
        [DataMember]
        public string Key;          // Application Key
        [DataMember]
        public long UserID;         // User ID for adding Whatsapp Number
        [DataMember]
        public string Whatsapp;     // Whatsapp Number to be added
    }

    [DataContract]
    public class WHSTAPP_USERS
    {
        [DataMember]
        public long UserID;         // User ID
        [DataMember]
        public string Whatsapp;     // 1. Whatsapp Number - If WTS_ID <= 0.  2. Referral ID / Whatsapp Number - WTS_ID > 0
    }
    
    /// <summary>
    /// A number together with its verification status.
    /// </summary>
    [DataContract]
    public class PHONE_USERS
    {
        [DataMember]
        public WHTS_STATUS Status;  // Status of Whatsapp Number
        [DataMember]
        public string Whatsapp;     // Whatsapp Number

    }

    /// <summary>
    /// Outgoing message addressed to a messaging-app number.
    /// </summary>
    [DataContract]
    public class WTP_USER_MSG
    {
        [DataMember]
        public string WTP;          // Whatsapp Number
        [DataMember]
        public string MSG;          // Message
        [DataMember]
        public string Key;          // Application Key
    }


    /// <summary>
    /// Per-number counter request. Count is an int and defaults to 0 if it is not sent.
    /// </summary>
    [DataContract]
    public class WTP_USER_WPT_ST
    {
        [DataMember]
        public string WTP;          // Whatsapp Number
        [DataMember]
        public int Count;
        [DataMember]
        public string Key;          // Application Key
    }
}
