/*
 * Shared enums and one struct define the numeric codes exchanged through data contract
 * serialization. Only members marked EnumMember belong to each contract; the unmarked names are
 * aliases with the same value, so a value set through an alias is written under its marked name.
 * Several enums reuse a word with a different number, so a cast between two enum types keeps the
 * number but not the meaning. Enums without a zero member leave a default field at 0, a value
 * outside the contract that the data contract serializer refuses to write.
 */
using StructNxLib;
using System.Linq;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public enum CMT_2FA_AUTHENTICATE
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        GL_AUTH = 1,
        [EnumMember]
        OTP = 2,
        [EnumMember]
        SMART_PIN = 3
    }

    /// <summary>
    /// The values climb from 1 to 4 in step order, but nothing in the type enforces that order, and
    /// a field left at default holds 0, which has no name here.
    /// </summary>
    [DataContract]
    public enum CMT_ACTIVATION_INITIAL
    {
        // Start CLIENT Flow
        [EnumMember]
        ON_SIGNUP = 1,
        [EnumMember]
        ON_OTP_VERIFY = 2,
        [EnumMember]
        ON_KYC_UPLOAD = 3,
        [EnumMember]
        ON_KYC_VERIFIED = 4,
        // End CLIENT Flow
    }

    [DataContract]
    public enum CMT_ACTIVITY_USER_TYPE
    {
        [EnumMember]
        USER = 1,
        [EnumMember]
        ADMIN = 2,
        [EnumMember]
        USER_ADMIN = 3
    }

    [DataContract]
    public enum CMT_BULK_STATUS
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        INITIATED = 2,
        [EnumMember]
        COMPLETED=3,
        [EnumMember]
        PRECRED_COMPLETE = 4,
        [EnumMember]
        BENE_CREDIT_COMPLETE = 5
    }

    /// <summary>
    /// The names and numbers match WLT_TRANS_SOURCE from 1 to 5, which adds GATEWAY at 6, so a cast
    /// from this type to that one keeps its meaning, while the reverse cast breaks for 6.
    /// </summary>
    [DataContract]
    public enum CMT_BULK_TRANS_SOURCE
    {
        [EnumMember]
        BANK = 1,
        [EnumMember]
        CRYPTO = 2,
        [EnumMember]
        WALLET = 3,
        [EnumMember]
        SCAN = 4,
        [EnumMember]
        CASH = 5
    }

    [DataContract]
    public enum CMT_CC_SOURCE
    {
        [EnumMember]
        CLIENT = 1,
        [EnumMember]
        DEALER = 2
    }

    /// <summary>
    /// Written to tbl_CashCard.[Status], which otherwise holds CMT_STATUS values (0 to 7), so a
    /// redeemed card takes 8 and is no longer PENDING.
    /// </summary>
    [DataContract]
    public enum CMT_CC_SUCCESS
    {
        [EnumMember]
        CC_SUCCESS_REDEEM = 8
    }

    [DataContract]
    public enum CMT_DEBIT_CREDIT
    {
        [EnumMember]
        DEBIT = 1,
        [EnumMember]
        CREDIT = 2,
        /// <summary>
        /// The aliases share the numbers 1 and 2, so a switch cannot list both DEBIT and
        /// WALLET_DEBIT as cases, and ToString on 1 may return any name that holds it, so compare
        /// values, not strings.
        /// </summary>
        Debit = DEBIT, WALLET_DEBIT = DEBIT,
        Credit = CREDIT, REFILL_CREDIT = CREDIT
    }
    [DataContract]
    public enum CMT_FILTER_TYPE
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        NAME = 1,
        [EnumMember]
        EMAIL = 2,
        [EnumMember]
        USERID = 3,
        [EnumMember]
        MGCode=4,
        [EnumMember]
        PHONE=5,
        [EnumMember]
        ACCNUM = 6,
        /// <summary>
        /// The aliases point only at NAME, EMAIL and USERID; MGCode, PHONE and ACCNUM have none,
        /// and ProfileID, LoginID, BYPROFILEID and FILTER_BY_WALLETID all resolve to 3.
        /// </summary>
        FILTER_BY_NAME = NAME, User_Name = NAME, UserName = NAME, BYCUSTOMERNAME = NAME,
        Email = EMAIL, FILTER_BY_EMAIL = EMAIL, BYEMAIL = EMAIL,
        FILTER_BY_WALLETID = USERID, ProfileID = USERID, LoginID = USERID, BYPROFILEID = USERID
    }

    [DataContract]
    public enum CMT_KEY_SOURCE
    {
        [EnumMember]
        WALLET = 1,
        [EnumMember]
        BANKING = 2,
        [EnumMember]
        PAYMENT_GATEWAY = 3
    }

    [DataContract]
    public enum CMT_PAYMENT_OUT_SOURCE
    {
        [EnumMember]
        GATEWAY = 1,
        [EnumMember]
        BANK_WIRE = 2,
        [EnumMember]
        CRYPTO = 3,
        [EnumMember]
        CASH = 4,
        [EnumMember]
        PREPAID = 5,
        [EnumMember]
        WALLET = 6
    }

    [DataContract]
    public enum CMT_PG_PLINK_STATUS
    {
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        PAID = 2,
        [EnumMember]
        EXPIRED = 3,
        [EnumMember]
        CANCEL_BY_USER = 4,
        [EnumMember]
        CANCEL_BY_ADMIN = 5
    }

    [DataContract]
    public enum CMT_PG_SETTLE_REQ_BY
    {
        [EnumMember]
        MG = 1, // Merchant Group
        [EnumMember]
        ADMIN = 2
    }

    /// <summary>
    /// Here WALLET is 2 and CRYPTO is 3, the reverse of WLT_TRANS_SOURCE, so casting settlement
    /// source 2 gives WLT_TRANS_SOURCE.CRYPTO.
    /// </summary>
    [DataContract]
    public enum CMT_PG_SETTLE_SOURCE
    {
        [EnumMember]
        BANK = 1,
        [EnumMember]
        WALLET = 2,
        [EnumMember]
        CRYPTO = 3,
        [EnumMember]
        CASH = 4
    }

    /// <summary>
    /// REJECT is 3 here but 4 in PG_TRANS_STATUS, so the two status types do not convert by cast.
    /// </summary>
    [DataContract]
    public enum CMT_PG_TRANS_STATUS
    {
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        SUCCESS = 2,
        [EnumMember]
        REJECT = 3
    }

    [DataContract]
    public enum CMT_PG_TYPE
    {
        [EnumMember]
        NEFT = 1,
        /// <summary>
        /// IMPS is listed before RTGS but holds 3, so Enum.GetValues, which returns members in
        /// value order, gives NEFT, RTGS, IMPS.
        /// </summary>
        [EnumMember]
        IMPS = 3,
        [EnumMember]
        RTGS = 2
    }

    [DataContract]
    public enum CMT_SOURCE
    {
        [EnumMember]
        CASH_CARD = 1,
        [EnumMember]
        CARD = 2,
        [EnumMember]
        BANK_WIRE = 3,
        [EnumMember]
        INTERNAL = 4,
        [EnumMember]
        SCANNER = 5,
        [EnumMember]
        CASH = 6,
        [EnumMember]
        API = 7,
        [EnumMember]
        TRANS_SOURCE_API = 8,
        [EnumMember]
        TRANS_SOURCE_WEB = 9,
        [EnumMember]
        TRANSFERS = 10,
        [EnumMember]
        MERCHANT = 11,
        [EnumMember]
        ADMIN = 12,
        [EnumMember]
        Client = 13
    }

    [DataContract]
    public enum CMT_STATUS
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        SUCCESS = 2,
        [EnumMember]
        REJECT = 3,
        [EnumMember]
        RESUBMIT = 4,
        [EnumMember]
        REFUND = 5,
        [EnumMember]
        SUCCESS_W_PENDING = 6,
        [EnumMember]
        SUCCESS_D_PENDING = 7,
        /// <summary>
        /// INPROCESS is 1 here, while CMT_TRANS_PROCESS_TYPE.INPROCESS is 2, so the same name read
        /// from the wrong type gives a different code.
        /// </summary>
        Pending = PENDING, INPROCESS = PENDING, TRANS_STATUS_AWAITED = PENDING,
        Approved = SUCCESS, COMPLETED = SUCCESS, Confirmed = SUCCESS, TRANS_STATUS_CONFIRMED = SUCCESS, VERIFIED = SUCCESS
    }

    [DataContract]
    public enum CMT_TRANS_PROCESS_TYPE
    {
        [EnumMember]
        AUTO = 1,
        [EnumMember]
        MANUAL = 2,
        /// <summary>
        /// NONE is declared last but equals 0, so it is still the value of an unset field.
        /// </summary>
        [EnumMember]
        NONE = 0,
        APOINT = AUTO, DIRECT_EX = AUTO,
        INPROCESS = MANUAL, MAKER = MANUAL
    }

    [DataContract]
    public enum CMT_TRANS_TYPE
    {
        [EnumMember]
        SEND = 1,
        [EnumMember]
        RECEIVE = 2,
        [EnumMember]
        DEPOSIT = 3,
        [EnumMember]
        WITHDRAW = 4,
        [EnumMember]
        REFUND = 5,
        /// <summary>
        /// The values 5 to 7 share numbers with CMT_STATUS REFUND, SUCCESS_W_PENDING and
        /// SUCCESS_D_PENDING, so a cast between the two types lines up those three and no others.
        /// </summary>
        [EnumMember]
        DEPOSIT_W_PENDING = 6,
        [EnumMember]
        DEPOSIT_D_PENDING = 7,
        [EnumMember]
        BINANCE = 8,
        [EnumMember]
        MERCHANT = 9,
        [EnumMember]
        REFILL = 10,
        [EnumMember]
        FUND_TRANSFER = 11,
        [EnumMember]
        Cashcard = 12,
        [EnumMember]
        LW_FUNDS_WITHDRAW = 13,
        /// <summary>
        /// TRANS_INSTANT_DEBIT equals DEPOSIT (3) and TRANS_INSTANT_CREDIT equals WITHDRAW (4),
        /// while TRANS_INSTANT_INTERNAL is SEND (1) and its _CREDIT form is RECEIVE (2).
        /// </summary>
        Send = SEND, INTERNAL = SEND, TRANS_INSTANT_INTERNAL = SEND,
        Receive = RECEIVE, RECV = RECEIVE, TRANS_INSTANT_INTERNAL_CREDIT = RECEIVE,
        Deposit = DEPOSIT, TRANS_INSTANT_DEBIT = DEPOSIT,
        Withdraw = WITHDRAW, TRANS_INSTANT_CREDIT = WITHDRAW
    }

    /// <summary>
    /// As a struct, it is copied whole on assignment and when passed by value, so changing a copy's
    /// ledger fields leaves the source unchanged.
    /// </summary>
    [DataContract]
    public struct CMT_USER_ITC_INFO
    {
        [DataMember]
        public long Ledger_Send;            //Current ledger from client data
        [DataMember]
        public long Ledger_Recv;            //Current ledger from client data
        [DataMember]
        public TIMESTAMP_INFO oTimestamp;
    };

    [DataContract]
    public enum CMT_USER_TYPE
    {
        [EnumMember]
        USER = 1,
        [EnumMember]
        DEALER = 2,
        [EnumMember]
        MERCHANT = 3
    }

    [DataContract]
    public enum CMT_WLT_BULK_TYPE
    {
        [EnumMember]
        BY_FILE = 1,
        [EnumMember]
        BY_ENTRY = 2
    }

    /// <summary>
    /// APPROVE, SUSPEND and REJECT take 2 to 4 as in PG_STATUS, but there is no SUBMIT, and 0 is
    /// NONE.
    /// </summary>
    [DataContract]
    public enum PG_API_STATUS
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        APPROVE = 2,
        [EnumMember]
        SUSPEND = 3,
        [EnumMember]
        REJECT = 4
    }

    [DataContract]
    public enum PG_FILTER_MSG
    {
        [EnumMember]
        MG_SETTLEMENT = 1,
        [EnumMember]
        MG_SOURCE_SETTLEMENT = 2
    }

    [DataContract]
    public enum PG_FILTER_TYPE
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        CLNT_NAME = 1,
        [EnumMember]
        CLNT_EMAIL = 2,
        [EnumMember]
        CLNT_PHONE = 3,
        [EnumMember]
        TRANS_REF = 4,
        [EnumMember]
        TRANS_REF_OUT = 5,
        [EnumMember]
        MG_NAME = 6,
        [EnumMember]
        MG_EMAIL = 7,
        [EnumMember]
        MG_PHONE = 8,
        [EnumMember]
        MERCHANT_ID = 9,
        [EnumMember]
        MG_WEBSITE = 10
    }

    /// <summary>
    /// INFORMATION at 0 is the default, and comparing levels by number puts WARNING (3) above MAJOR
    /// (2).
    /// </summary>
    [DataContract]
    public enum PG_LOG_TYPE
    {
        [EnumMember]
        INFORMATION = 0,
        [EnumMember]
        MINOR = 1,
        [EnumMember]
        MAJOR = 2,
        [EnumMember]
        WARNING = 3,
        [EnumMember]
        CRITICAL = 4
    }

    [DataContract]
    public enum PG_REQ_SOURCE
    {
        [EnumMember]
        INTEGRATION = 1,
        [EnumMember]
        PAY_BY_LINK = 2,
        [EnumMember]
        PAY_BY_PAGE = 3
    }

    /// <summary>
    /// PENDING is 3 here but 1 in PG_STATUS, and 1 here is SUSPEND, so casting a pending PG_STATUS
    /// value gives SUSPEND.
    /// </summary>
    [DataContract]
    public enum PG_SETTLE_STATUS
    {
        [EnumMember]
        SUSPEND = 1,
        [EnumMember]
        APPROVED = 2,
        [EnumMember]
        PENDING = 3
    }

    /// <summary>
    /// The numbers 1 to 5 match PG_TRANS_STATUS, which alone adds NONE at 0, so a default PG_STATUS
    /// field holds an unnamed 0.
    /// </summary>
    [DataContract]
    public enum PG_STATUS
    {
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        SUCCESS = 2,
        [EnumMember]
        SUSPEND = 3,
        [EnumMember]
        REJECT = 4,
        [EnumMember]
        SUBMIT = 5
    }

    [DataContract]
    public enum PG_TRANS_STATUS
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        SUCCESS = 2,
        [EnumMember]
        SUSPEND = 3,
        [EnumMember]
        REJECT = 4,
        [EnumMember]
        SUBMIT = 5
    }

    [DataContract]
    public enum PG_TYPE
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        WALLET = 1,
        [EnumMember]
        CARD = 2,
        [EnumMember]
        BANK = 3,
        [EnumMember]
        SCAN = 4,
        [EnumMember]
        CRYPTO = 5,
        [EnumMember]
        CASH = 6

    }

    [DataContract]
    public enum WLT_TRANS_SOURCE
    {
        [EnumMember]
        BANK = 1,
        [EnumMember]
        CRYPTO = 2,
        [EnumMember]
        WALLET = 3,
        [EnumMember]
        SCAN = 4,
        [EnumMember]
        CASH = 5,
        [EnumMember]
        GATEWAY = 6,
    }

    [DataContract]
    public enum WLT_TRANS_STATUS
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        PENDING = 1,
        [EnumMember]
        INITIATED = 2,
        [EnumMember]
        PROCESSED = 3,
        [EnumMember]
        PARTIAL_PROCESSED = 4,
        [EnumMember]
        REJECTED = 5,
        [EnumMember]
        ALL_FAIL = 6,
        /// <summary>
        /// These aliases for 3 and 4 lack EnumMember, so they are serialized as PROCESSED and
        /// PARTIAL_PROCESSED.
        /// </summary>
        ALL_SUCCESS = PROCESSED,
        PARTIAL_SUCCESS = PARTIAL_PROCESSED
    }
}
