/*
 * Declares plain data-transfer classes that hold only public fields and no behaviour, grouped by
 * region into admin, settlement, report and wallet shapes. Each class marked [DataContract] is
 * handled by DataContractSerializer, which writes only the fields tagged [DataMember] and uses the
 * field name as the wire name, so renaming a field changes the contract. Parameter classes mostly
 * pair a Key string with a user or profile id and filter values. Envelope classes wrap a List of
 * row classes next to a Count or Msg. On deserialization no constructor runs, so a member missing
 * from the payload stays at its default: zero for numbers, null for strings and lists.
 */
using System;
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
  #region BASE STRUCTS
  #region CMT_ADM STRUCTS
  
  /// <summary>
  /// One manual receipt row; Amount is a bare double and Currency a free string, so nothing in this
  /// shape checks that the two belong together.
  /// </summary>
  [DataContract]
  public class PG_MG_MANUAL_RECEIPT_INFO
  {
    [DataMember] public int ManualID;
    [DataMember] public int RemarkID;
    [DataMember] public int UserID;
    [DataMember] public double Amount;
    [DataMember] public string Currency;
    [DataMember] public string Remarks;
    [DataMember] public string UTR;
    [DataMember] public string Receipt;
    [DataMember] public string Curr_Logo;
  } // PG_MG_MANUAL_RECEIPT_INFO

  /// <summary>
  /// Envelope for API request rows; Count and lst_APIs are set independently, so Count need not
  /// equal lst_APIs.Count, and an omitted list arrives as null rather than empty.
  /// </summary>
  [DataContract]
  public class PG_MG_API_REQ_ALL
  {
    [DataMember] public int Count;
    [DataMember] public System.Collections.Generic.List<PG_MG_API_REQ_INFO> lst_APIs;
  }

  /// <summary>
  /// UserID is a long here but an int in most other classes, so copying it into them needs an
  /// explicit cast, which in the default unchecked context wraps any value above 2147483647.
  /// </summary>
  [DataContract]
  public class PG_MG_API_REQ_INFO
  {
    [DataMember] public string Website;
    [DataMember] public string Email;
    [DataMember] public long UserID;
    [DataMember] public string MerchantRef;
    [DataMember] public string API_Key;
    [DataMember] public int RemarkID;
    [DataMember] public PG_API_STATUS Status;
    /// <summary>
    /// Kept as a string, so no date format is enforced during serialization.
    /// </summary>
    [DataMember] public string Timestamp;
  }
  /// <summary>
  /// Credential bundle made only of strings; none is validated or required by the contract, so any
  /// of them may arrive null.
  /// </summary>
  [DataContract]
  public class PG_MG_API_CRED {
    [DataMember] public string MerchantRef;
    [DataMember] public string API_Key;
    [DataMember] public string Redirect_URL;
    [DataMember] public string Token;
    [DataMember] public string UserRemarks;
    [DataMember] public string IPAddress;
  }

  /// <summary>
  /// Has the same three members as PG_MG_API_STATUS_REQ, but the data contract name defaults to the
  /// class name, so the two are not interchangeable on the wire.
  /// </summary>
  [DataContract]
  public class PG_MG_API_REFRESH_REQ
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public PG_API_STATUS Status;
  }

  [DataContract]
  public class API_KEY_STATUS
  {
    [DataMember] public string Email;
    [DataMember] public string Time;
    [DataMember] public string MG_Req;
    [DataMember] public string Key;
  }

  /// <summary>
  /// Initial and MaxCount are plain ints with no range rule, so a negative or zero value passes
  /// through serialization unchanged and must be handled by whatever reads it.
  /// </summary>
  [DataContract]
  public class PG_MG_API_ADM_REQ
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public int Initial;
    [DataMember] public int MaxCount;
    [DataMember] public string Ref;
    [DataMember] public PG_API_STATUS Status;
  }

  [DataContract]
  public class PG_MG_API_STATUS_REQ
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public PG_API_STATUS Status;
  }

  [DataContract]
  public class PG_MG_API_PARAM
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public string Currency;
  }

  /// <summary>
  /// Same two fee lists as PG_MG_USER_CONFIG_FEE plus Key, UserID and Currency; assigning one list
  /// field to the other copies the list reference, not its items.
  /// </summary>
  [DataContract]
  public class PG_MG_USER_CONFIG_FEE_ADD
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public string Currency;
    [DataMember] public System.Collections.Generic.List<PG_MG_CONFIG_FEE> lstDept_Fee;
    [DataMember] public System.Collections.Generic.List<PG_MG_CONFIG_FEE> lstWDraw_Fee;
  }

  [DataContract]
  public class PG_MG_USER_CONFIG_FEE
  {
    [DataMember] public System.Collections.Generic.List<PG_MG_CONFIG_FEE> lstDept_Fee;
    [DataMember] public System.Collections.Generic.List<PG_MG_CONFIG_FEE> lstWDraw_Fee;
  }

  /// <summary>
  /// The limit fields carry no ordering rule: Lmt_Min 500 with Lmt_Max 100 serializes without
  /// complaint, so consistency checks belong to the code that consumes the fee row.
  /// </summary>
  [DataContract]
  public class PG_MG_CONFIG_FEE
  {
    [DataMember] public ENABLE_DISABLE Config_Status;
    [DataMember] public PG_TYPE Config_Source;
    [DataMember] public double Fee;
    [DataMember] public double Lmt_Min;
    [DataMember] public double Lmt_Max;
    [DataMember] public double Lmt_Daily;
    [DataMember] public double Lmt_Overall;
  }

  /// <summary>
  /// Last holds the most recent status value, with its time kept as an unformatted string in
  /// LastUpdate.
  /// </summary>
  [DataContract]
  public class PG_MG_API_REQ_STATUS
  {
    [DataMember] public int UserID;
    [DataMember] public PG_API_STATUS Last;
    [DataMember] public string LastUpdate;
  } // PG_MG_API_REQ_STATUS
  #endregion CMT_ADM STRUCTS

  #region SETTLEMENT

  /// <summary>
  /// Identifies one settlement by UserSettleID and SettleTransRef together with the status to
  /// record for it.
  /// </summary>
  [DataContract]
  public class PG_MG_TRANS_SETTLE_STATUS
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public int UserSettleID;
    [DataMember] public string SettleTransRef;
    [DataMember] public CMT_PG_TRANS_STATUS Status;
  } // PG_MG_TRANS_SETTLE_STATUS
  #endregion SETTLEMENT

  #region TRANS RPT
  /// <summary>
  /// Envelope pairing a message string with transaction snapshot rows; the trailing underscore is
  /// part of the contract name.
  /// </summary>
  [DataContract]
  public class PG_TRANS_SNAP_
  {
    [DataMember] public string Msg;
    [DataMember] public System.Collections.Generic.List<PG_TRANS_SNAP> lstTrans;
  }

  /// <summary>
  /// Date is a string, so report ordering by date is textual unless the reader parses it.
  /// </summary>
  [DataContract]
  public class PG_TRANS_SNAP
  {
    [DataMember] public double Amount;
    [DataMember] public string Name;
    [DataMember] public string Date;
  }
  #endregion TRANS RPT

  #region WITHDRAW RPT
  /// <summary>
  /// Envelope pairing a message string with settlement rows.
  /// </summary>
  [DataContract]
  public class PG_WTP_SETTLE_A
  {
    [DataMember] public string Msg;
    [DataMember] public System.Collections.Generic.List<PG_WTP_SETTLE> lstSettle;
  }

  /// <summary>
  /// UserID is a long here, unlike the int ids in most other parameter classes.
  /// </summary>
  [DataContract]
  public class PG_TRANS_PARAM
  {
    [DataMember] public string Key;
    [DataMember] public int Count;
    [DataMember] public long UserID;
  }

  /// <summary>
  /// One settlement row with its source and status as enum values.
  /// </summary>
  [DataContract]
  public class PG_WTP_SETTLE
  {
    [DataMember] public double Amount;
    [DataMember] public CMT_PG_SETTLE_SOURCE Source;
    [DataMember] public CMT_PG_TRANS_STATUS Status;
    [DataMember] public string Date;
  }
  #endregion WITHDRAW RPT

  #region EARNING RPT
  /// <summary>
  /// Carries a list of id strings for one user and currency; an omitted list deserializes as null.
  /// </summary>
  [DataContract]
  public class PG_MG_CURR_PG_IDs
  {
    [DataMember] public string Key;
    [DataMember] public int UserID;
    [DataMember] public string Currency;
    [DataMember] public System.Collections.Generic.List<string> lstPG_Ids;
    [DataMember] public string Timestamp;
  }

  public class PG_MG_CURR_LOGO
  {
    [DataMember] public string Curr;
    [DataMember] public string Logo;
  }
  #endregion EARNING RPT

  /// <summary>
  /// Six untyped string slots next to Key; nothing here fixes what each slot holds, so producer and
  /// consumer must agree on the position of every value.
  /// </summary>
  [DataContract]
  public class CMT_WLT_PARAM
  {
    [DataMember] public string Key;
    [DataMember] public string Field1;
    [DataMember] public string Field2;
    [DataMember] public string Field3;
    [DataMember] public string Field4;
    [DataMember] public string Field5;
    [DataMember] public string Field6;
  } // CMT_WLT_PARAM

  #region CMT_ADM STRUCTS
  [DataContract]
  public class CMT_ADM_ACT_TYPE_INFO
  {
    [DataMember] public string Key;
    [DataMember] public string Currency;
  }

  [DataContract]
  public class CMT_PARAM_INFO
  {
    [DataMember] public string Key;
    [DataMember] public int AccountTypeId;
  }

  [DataContract]
  public class CMT_ACC_FILTER
  {
    [DataMember] public string Key;
    [DataMember] public int AccountType;
    [DataMember] public string Currency;
  }

  /// <summary>
  /// Identity fields for one profile; Profile is an int id with no uniqueness rule in this shape.
  /// </summary>
  [DataContract]
  public class CMT_USER_BASIC
  {
    [DataMember] public int Profile;
    [DataMember] public string Name;
    [DataMember] public string Email;
    [DataMember] public string Phone;
  }

  /// <summary>
  /// Self-referencing: usrTo and usrFrom each hold another snapshot, so the serializer walks nested
  /// levels, and without IsReference on the contract a cycle in that chain makes serialization
  /// throw.
  /// </summary>
  [DataContract]
  public class CMT_USER_SNAP
  {
    [DataMember] public int Profile;
    [DataMember] public double Amount;
    [DataMember] public CMT_USER_SNAP usrTo;
    [DataMember] public CMT_USER_SNAP usrFrom;
    [DataMember] public string ReferTo;
    [DataMember] public string ReferFrom;
  }

  /// <summary>
  /// Reused four times by both CMT_ADM_ACT_TYPE and CMT_USER_RISK_LMT to attach a fee and process
  /// type to each direction of movement.
  /// </summary>
  [DataContract]
  public class CMT_ADM_ACT_TRANS
  {
    [DataMember] public double Fee;
    [DataMember] public CMT_TRANS_PROCESS_TYPE Type;
  }

  /// <summary>
  /// dtFrom and dtTo are strings, so the range is neither parsed nor checked for order here.
  /// </summary>
  [DataContract]
  public class PG_TO_WLT_PARAM
  {
    [DataMember] public string Key;
    [DataMember] public string dtFrom;
    [DataMember] public string dtTo;
    [DataMember] public int Profile;
  }

  /// <summary>
  /// Envelope of report rows; Count is set separately from lstRpt and need not match it.
  /// </summary>
  [DataContract]
  public class CMT_PG_TO_WLT_RPT
  {
    [DataMember] public int Count;
    [DataMember] public System.Collections.Generic.List<CMT_PG_TO_WLT> lstRpt;
  }

  /// <summary>
  /// One report row; PG_WL_ID and Profile are independent ints, and Amount is a double.
  /// </summary>
  [DataContract]
  public class CMT_PG_TO_WLT
  {
    [DataMember] public string Key;
    [DataMember] public string Account;
    [DataMember] public string Merchant;
    [DataMember] public string SettlementRef;
    [DataMember] public string CreatedOn;
    [DataMember] public int Profile;
    [DataMember] public int PG_WL_ID;
    [DataMember] public double Amount;
  }

  /// <summary>
  /// Account type definition with 28 limit doubles in Non/plain pairs for Send, Recv, Upload,
  /// TurnOver and WDraw, each with Overall, Single and Daily, except TurnOver, which has no Single;
  /// the four Info_ members hold per-direction fee settings.
  /// </summary>
  [DataContract]
  public class CMT_ADM_ACT_TYPE
  {
    [DataMember] public int AccountTypeId;
    [DataMember] public string AccountType;
    [DataMember] public string Key;
    [DataMember] public ENABLE_DISABLE Multiple;
    [DataMember] public string Currency;
    [DataMember] public double Lmt_UserNonSend_Overall;
    [DataMember] public double Lmt_UserNonSend_Single;
    [DataMember] public double Lmt_UserNonSend_Daily;
    [DataMember] public double Lmt_UserSend_Overall;
    [DataMember] public double Lmt_UserSend_Single;
    [DataMember] public double Lmt_UserSend_Daily;
    [DataMember] public double Lmt_UserNonRecv_Overall;
    [DataMember] public double Lmt_UserNonRecv_Single;
    [DataMember] public double Lmt_UserNonRecv_Daily;
    [DataMember] public double Lmt_UserRecv_Overall;
    [DataMember] public double Lmt_UserRecv_Single;
    [DataMember] public double Lmt_UserRecv_Daily;
    [DataMember] public double Lmt_UserNonUpload_Overall;
    [DataMember] public double Lmt_UserNonUpload_Single;
    [DataMember] public double Lmt_UserNonUpload_Daily;
    [DataMember] public double Lmt_UserUpload_Overall;
    [DataMember] public double Lmt_UserUpload_Single;
    [DataMember] public double Lmt_UserUpload_Daily;
    [DataMember] public double Lmt_UserNonTurnOver_Overall;
    [DataMember] public double Lmt_UserNonTurnOver_Daily;
    [DataMember] public double Lmt_UserTurnOver_Overall;
    [DataMember] public double Lmt_UserTurnOver_Daily;
    [DataMember] public double Lmt_UserNonWDraw_Overall;
    [DataMember] public double Lmt_UserNonWDraw_Single;
    [DataMember] public double Lmt_UserNonWDraw_Daily;
    [DataMember] public double Lmt_UserWDraw_Overall;
    [DataMember] public double Lmt_UserWDraw_Single;
    [DataMember] public double Lmt_UserWDraw_Daily;
    [DataMember] public ENABLE_DISABLE Default;
    [DataMember] public TIMESTAMP_INFO CreatedOn;
    [DataMember] public CMT_ADM_ACT_TRANS Info_Dept;
    [DataMember] public CMT_ADM_ACT_TRANS Info_WDraw;
    [DataMember] public CMT_ADM_ACT_TRANS Info_Send;
    [DataMember] public CMT_ADM_ACT_TRANS Info_Recv;
  }

  /// <summary>
  /// A single limit row for one account and transaction type, with an enable flag that sits apart
  /// from the three limit amounts.
  /// </summary>
  [DataContract]
  public class CMT_ADM_LMT
  {
    [DataMember] public int Profile;
    [DataMember] public string Account;
    [DataMember] public CMT_TRANS_TYPE oTransType;
    [DataMember] public string Key;
    [DataMember] public double Lmt_PerTrans;
    [DataMember] public double Lmt_Daily;
    [DataMember] public double Lmt_Overall;
    [DataMember] public ENABLE_DISABLE Status;
  }
  #endregion CMT_ADM STRUCTS

  #region CMT_USER STRUCTS

  /// <summary>
  /// Per-account risk view that combines balances, the four per-direction fee settings and four
  /// limit objects; any of the object members arrives null when omitted.
  /// </summary>
  [DataContract]
  public class CMT_USER_RISK_LMT
  {
    [DataMember] public int Profile;
    [DataMember] public string Key;
    [DataMember] public string Tag;
    [DataMember] public string AccountID;
    [DataMember] public string Curr;
    [DataMember] public string Logo;

    [DataMember] public ENABLE_DISABLE Risk_Status;
    [DataMember] public ENABLE_DISABLE Debit;
    [DataMember] public ENABLE_DISABLE Credit;

    [DataMember] public double Balance;
    [DataMember] public double Pending;

    [DataMember] public CMT_ADM_ACT_TRANS Info_Dept;
    [DataMember] public CMT_ADM_ACT_TRANS Info_WDraw;
    [DataMember] public CMT_ADM_ACT_TRANS Info_Send;
    [DataMember] public CMT_ADM_ACT_TRANS Info_Recv;

    [DataMember] public CMT_LMT_CURR oRecv;
    [DataMember] public CMT_LMT_CURR oSend;
    [DataMember] public CMT_LMT_CURR oDeposit;
    [DataMember] public CMT_LMT_CURR oWithdraw;
    [DataMember] public TIMESTAMP_INFO oTimestamp;
  }

  /// <summary>
  /// Admin account summary; CMT_USER_ACCOUNT_INFO repeats these four members and adds the user
  /// identity fields.
  /// </summary>
  [DataContract]
  public class CMT_ADM_ACCOUNT_INFO
  {
    [DataMember] public double Balance;
    [DataMember] public double Pending;
    [DataMember] public string Currency;
    [DataMember] public string Tag;
  } // CMT_ADM_ACCOUNT_INFO

  [DataContract]
  public class CMT_USER_ACCOUNT_INFO
  {
    [DataMember] public int Profile;
    [DataMember] public string Account;
    [DataMember] public string Email;
    [DataMember] public int Login;
    [DataMember] public double Balance;
    [DataMember] public double Pending;
    [DataMember] public string Currency;
    [DataMember] public string Tag;
  } // CMT_USER_ACCOUNT_INFO
  #endregion CMT_USER STRUCTS

  /// <summary>
  /// Filter combining Key, profile, creator id and currency.
  /// </summary>
  [DataContract]
  public class CMT_ADM_PARAM_FILTER
  {
    [DataMember] public string Key;
    [DataMember] public int Profile;
    [DataMember] public int CreatedBy;
    [DataMember] public string Currency;
  }
  #endregion BASE STRUCTS

  #region CMT_WALLET STRUCTS

  /// <summary>
  /// Six untyped reserve strings next to Key; their meaning depends entirely on the agreed
  /// position.
  /// </summary>
  [DataContract]
  public class CMT_WALLET_PARAM_IN
  {
    [DataMember] public string Key;
    [DataMember] public string Reserve1;
    [DataMember] public string Reserve2;
    [DataMember] public string Reserve3;
    [DataMember] public string Reserve4;
    [DataMember] public string Reserve5;
    [DataMember] public string Reserve6;
  }

  /// <summary>
  /// Holds separate send and receive fees for one process type.
  /// </summary>
  [DataContract]
  public class CMT_USER_VALIDATE_FEE_PROCESS
  {
    [DataMember] public double Fee_Send;
    [DataMember] public double Fee_Recv;
    [DataMember] public CMT_TRANS_PROCESS_TYPE Type;
  } // CMT_USER_VALIDATE_FEE_PROCESS

  #region TRANS RPT
  /// <summary>
  /// Envelope of ledger rows; Count is set independently of lstLedger.
  /// </summary>
  [DataContract]
  public class CMT_USER_TRANS_ALL
  {
    [DataMember] public int Count;
    [DataMember] public System.Collections.Generic.List<CMT_USER_TRANS> lstLedger;
  } // CMT_USER_TRANS_ALL

  /// <summary>
  /// ValidateAmt is the amount the account is checked against.
  /// </summary>
  [DataContract]
  public class CMT_PARAM_USER_ACCOUNT_VALIDATE
  {
    [DataMember] public string Key;
    [DataMember] public int Profile;
    [DataMember] public string Account;
    [DataMember] public double ValidateAmt;
  } // CMT_PARAM_USER_ACCOUNT_VALIDATE

  /// <summary>
  /// The account string travels under the member name Accouunt exactly as spelled, so a payload
  /// using Account leaves this field null.
  /// </summary>
  [DataContract]
  public class CMT_PARAM_USER_TRANS
  {
    [DataMember] public string Key;
    [DataMember] public string Accouunt;
    [DataMember] public double Amount;
    [DataMember] public double Fee;
    [DataMember] public int Profile;
    [DataMember] public CMT_STATUS Status;
    [DataMember] public CMT_DEBIT_CREDIT Trans_Type;
  } // CMT_PARAM_USER_TRANS

  /// <summary>
  /// Compact statement row whose wire names are the short field names as written, such as Amt, St,
  /// Ty and Sr.
  /// </summary>
  [DataContract]
  public class CMT_WLT_MINI_STATE
  {
    [DataMember] public string Account;
    [DataMember] public double Amt;
    [DataMember] public TIMESTAMP_INFO oTm;
    [DataMember] public string Name;
    [DataMember] public CMT_STATUS St;
    [DataMember] public CMT_DEBIT_CREDIT Ty;
    [DataMember] public CMT_SOURCE Sr;
  } // CMT_WLT_MINI_STATE

  /// <summary>
  /// Admin ledger envelope with summary totals; nothing in the shape enforces that Closing follows
  /// from OpenBalance, Dept and WDraw.
  /// </summary>
  [DataContract]
  public class CMT_USER_LEDGER_ADM_ALL
  {
    [DataMember] public int Count;
    [DataMember] public double OpenBalance;
    [DataMember] public double OpenPending;
    [DataMember] public double Closing;
    [DataMember] public double Dept;
    [DataMember] public double WDraw;
    [DataMember] public System.Collections.Generic.List<CMT_USER_LEDGER_ADM> lstLedgerADM;
  }

  /// <summary>
  /// Pairs contact details and current balances with one transaction row in oTrans.
  /// </summary>
  [DataContract]
  public class CMT_USER_LEDGER_ADM
  {
    [DataMember] public string Name;
    [DataMember] public string Email;
    [DataMember] public string Phone;
    [DataMember] public double Balance;
    [DataMember] public double Pending;
    [DataMember] public CMT_USER_TRANS oTrans;
  }

  /// <summary>
  /// User ledger envelope; the opening, closing, debit and credit totals are separate fields with
  /// no computed relation between them.
  /// </summary>
  [DataContract]
  public class CMT_USER_LEDGER_ALL
  {
    [DataMember] public int Count;
    [DataMember] public double OpenBalance;
    [DataMember] public double OpenPending;
    [DataMember] public double CloseBalance;
    [DataMember] public double ClosePending;
    [DataMember] public double Debit;
    [DataMember] public double Credit;
    [DataMember] public System.Collections.Generic.List<CMT_USER_LEDGER> lstLedger;
  }
  #endregion TRANS RPT
  #endregion CMT_WALLET STRUCTS
}
