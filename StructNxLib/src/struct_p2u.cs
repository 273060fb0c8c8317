/*
 * Defines plain data-contract classes for order requests and replies, notifications, rating
 * packages and user ratings, remark threads, support tickets and OTP requests. Each class is a set
 * of public fields marked [DataMember], so DataContractSerializer writes exactly those fields;
 * there are no methods, constructors or checks. Classes nest by holding other contracts or lists
 * of them. For example, TKTNx_RAISE_TKT wraps a TKTNx_MASTER and a TKTNx_MESSAGE. No Name or Order
 * is set, so each field name is its wire name and members are written in alphabetical order.
 * Renaming a field or class therefore changes the contract, while reordering declarations does
 * not.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    /// <summary>
    /// Reply shape for an order. It shares Login, Symbol, Lot, Price and Comment with MTQ_NEW_ORDER
    /// and adds Ticket, the cost totals, Status, Openime and the Bal and Equ figures.
    /// </summary>
    [DataContract]
    public class MTQ_NEW_ORDER_RESP
    {
        /// <summary>
        /// Login is a long here and in MTQ_NEW_ORDER, so a value copied from request to reply needs
        /// no narrowing.
        /// </summary>
        [DataMember] public long    Login;
        
        [DataMember] public string  Symbol;

	    [DataMember] public string  Comment;
        /// <summary>
        /// Ticket is a long, while the TKTNx support-ticket classes use an int sTicket, so the two
        /// are separate fields of different types.
        /// </summary>
        [DataMember] public long    Ticket;

        [DataMember] public double	Commission; //---- total commission on order
        [DataMember] public double	Fee;         //--- total taxes & charge

        [DataMember] public double              Price;       // for market order this param is not mandatory. It‟s to be used by brokers to make sure the request was filled within
        [DataMember] public double              Lot;
        [DataMember] public OrderState          Status;
        /// <summary>
        /// Openime is a bare long rather than a TIMESTAMP_INFO or string, and its unit is not fixed
        /// here, so writer and reader must agree on it.
        /// </summary>
        [DataMember] public long                Openime;
        /// <summary>
        /// Bal and Equ are sent as given; nothing in this class recomputes them from Price, Lot,
        /// Commission or Fee.
        /// </summary>
        [DataMember] public double              Bal;
        [DataMember] public double              Equ;
        
    }

    /// <summary>
    /// Order request that combines account and instrument, size and price, protective levels, the
    /// enum-typed order, fill and trade kinds, and expiry.
    /// </summary>
    [DataContract]
    public class MTQ_NEW_ORDER
    {
        [DataMember] public long Login;

        [DataMember] public string Symbol;
        
        [DataMember] public double Lot;         // Lot-size. Divide by 100 after sending limit order to play with FXLot/Bullion-Lot
        
        [DataMember] public double Price;       // for market order this param is not mandatory. It‟s to be used by brokers to make sure the request was filled within

        [DataMember] public double SL;          // Stop Loss in Render Format
        [DataMember] public double PL;          // Profit Loss in Render Format

        [DataMember] public OrderType        ordType;    // specify the order type : BUY or SELL
        [DataMember] public FillPolicy       fillType;   // specify the order fill policy (IOC or FOK)
        [DataMember] public TradeType        trdType;   // specify the type of order stop loss take profit 

        [DataMember] public double StopLimit;    //--- STOPLIMIT
        [DataMember] public ExpirationType   Expiry;       // expiration of the order
        /// <summary>
        /// Nothing here links ExpTime to the Expiry value, and ExpTime arrives as 0 when a sender
        /// leaves it out.
        /// </summary>
        [DataMember] public long             ExpTime;

        [DataMember] public string Comment; 
     
         [DataMember] public int MgrIndex;    // NOT user for now MgrIndex => int manager

         /// <summary>
         /// Omitted DataMembers deserialize to their defaults because no constructor runs. A
         /// request sent without OPEN_CLOSE therefore arrives with 0, the CLOSE setting, not 1.
         /// </summary>
         [DataMember] public int OPEN_CLOSE; // set to 1 for NOT change any position; 0 = CLOSE
         [DataMember] public long CounterTicket; // Counter Ticket for OPEN_CLOSE option ONLY
        [DataMember] public int OMC;    // OPEN_CLOSE Mode
    }

    /// <summary>
    /// Count travels beside lstNotify, but nothing keeps it equal to the list length, and lstNotify
    /// stays null unless the sender sets it.
    /// </summary>
    [DataContract]
    public class NOTIFY_INFO_BY_PROFILE
    {
        [DataMember] public int Count;
        [DataMember] public List<NOTIFY_INFO_SNAP_GET> lstNotify;
    }

    /// <summary>
    /// Request keyed by Key with five free string parameters. Their meaning comes from whichever
    /// call receives them, not from this class.
    /// </summary>
    [DataContract]
    public class NOTIFY_IN_PARAM
    {
        [DataMember] public string Key;
        [DataMember] public string Param1;
        [DataMember] public string Param2;
        [DataMember] public string Param3;
        [DataMember] public string Param4;
        [DataMember] public string Param5;
    }

    /// <summary>
    /// Pairs a NotifyID with a NOTIFY_INFO body. NOTIFY_INFO_SNAP_GET does the same for the
    /// snapshot form, and NOTIFY_INFO_ADD puts a target Profile in place of the id.
    /// </summary>
    [DataContract]
    public class NOTIFY_INFO_GET
    {
        [DataMember] public long NotifyID;
        [DataMember] public NOTIFY_INFO oNotify;
    }

    [DataContract]
    public class NOTIFY_INFO_SNAP_GET
    {
        [DataMember] public long NotifyID;
        [DataMember] public NOTIFY_INFO_SNAP oNotify;
    }

    [DataContract]
    public class NOTIFY_INFO_ADD
    {
        [DataMember] public long Profile;
        [DataMember] public NOTIFY_INFO oNotify;
    }

    /// <summary>
    /// Has the same fields as NOTIFY_INFO plus Auc_Ref and ProductID. The different declaration
    /// order has no effect on the wire because members are written alphabetically.
    /// </summary>
    [DataContract]
    public class NOTIFY_INFO_SNAP
    {
        /// <summary>
        /// oNotifyType and Read_UnRead are plain ints rather than enums, so any value passes
        /// through serialization unchecked.
        /// </summary>
        [DataMember] public int oNotifyType;
        [DataMember] public string Subject;
        [DataMember] public string Text;
        
        [DataMember] public string Auc_Ref;
        [DataMember] public int ProductID;

        [DataMember] public int Read_UnRead;
        /// <summary>
        /// oTm is a nested TIMESTAMP_INFO contract and is null when the sender omits it.
        /// </summary>
        [DataMember] public TIMESTAMP_INFO oTm;

        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public string Reserve4;
        [DataMember] public string Reserve5;

    }

    [DataContract]
    public class NOTIFY_INFO
    {
        [DataMember] public int oNotifyType;
        [DataMember] public string Subject;
        [DataMember] public string Text;

        [DataMember] public int Read_UnRead;
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public string Reserve4;
        [DataMember] public string Reserve5;
        [DataMember] public TIMESTAMP_INFO oTm;

    }

    /// <summary>
    /// Same shape as NOTIFY_IN_PARAM but a separate contract name, so the two cannot be swapped on
    /// the wire.
    /// </summary>
    [DataContract]
    public class RATG_IN_PARAM
    {
        [DataMember] public string Key;
        [DataMember] public string Param1;
        [DataMember] public string Param2;
        [DataMember] public string Param3;
        [DataMember] public string Param4;
        [DataMember] public string Param5;
    }

    /// <summary>
    /// RATG_PKG sends a package body with a Key, and RATG_PKG_GET returns it with its RatingID. The
    /// body is a Tag plus a list of RATG_PKG_FIELD_INFO entries, each holding a Weightage and a
    /// Field.
    /// </summary>
    [DataContract]
    public class RATG_PKG
    {
        [DataMember] public string Key;
        [DataMember] public RATG_PKG_INFO oPkgInfo;
    }

    [DataContract]
    public class RATG_PKG_GET
    {
        [DataMember] public int RatingID;
        [DataMember] public RATG_PKG_INFO oPkgInfo;
    }

    /// <summary>
    /// Tag header plus the package's fields, each field wrapped with its FieldID in a
    /// RATG_PKG_FIELD_GET.
    /// </summary>
    [DataContract]
    public class RATG_PKG_FIELD
    {
        [DataMember] public RATG_TAG_INFO oTag;
        [DataMember] public List<RATG_PKG_FIELD_GET> oPkgField;
    }

    [DataContract]
    public class RATG_TAG_INFO
    {
        [DataMember] public int RatingID;
        [DataMember] public string Tag;
    }

    [DataContract]
    public class RATG_PKG_INFO
    {
        [DataMember] public string Tag;
        [DataMember] public List<RATG_PKG_FIELD_INFO> lstField;
    }

    [DataContract]
    public class RATG_PKG_FIELD_GET
    {
        [DataMember] public int FieldID;
        [DataMember] public RATG_PKG_FIELD_INFO oInfo;
    }

    /// <summary>
    /// Addresses one field by the RatingID and FieldID pair and carries its Weightage and Field
    /// text in oField, with Key alongside as in the other request classes.
    /// </summary>
    [DataContract]
    public class RATG_PKG_FIELD_ADD
    {
        [DataMember] public string Key;
        [DataMember] public int RatingID;
        [DataMember] public int FieldID;
        [DataMember] public RATG_PKG_FIELD_INFO oField;
    }

    [DataContract]
    public class RATG_PKG_FIELD_INFO
    {
        /// <summary>
        /// Weightage is a free double; no range or total across a package's fields is enforced by
        /// these classes.
        /// </summary>
        [DataMember] public double Weightage;
        [DataMember] public string Field;            
    }



    /// <summary>
    /// One score per FieldID. USR_POINT_RATING_ADD sends a list of these under one RatingID, and a
    /// duplicate FieldID in that list is passed through as is.
    /// </summary>
    [DataContract]
    public class USR_POINT_RATING
    {
        [DataMember] public int FieldID;
        [DataMember] public double Rating;
    }

    /// <summary>
    /// Ties one USR_TAG_RATING (Count, Tag, Rating) to a Profile. USR_RATING_ALL then lists these
    /// entries with its own Count.
    /// </summary>
    [DataContract]
    public class USR_PROFILE_TAG_RATING
    {
        [DataMember] public long Profile;
        [DataMember] public USR_TAG_RATING oRating;
    }

    [DataContract]
    public class USR_TAG_RATING
    {
        [DataMember] public int Count;
        [DataMember] public string Tag;
        [DataMember] public double Rating;
    }

    [DataContract]
    public class USR_RATING_ALL
    {
        [DataMember] public int Count;
        [DataMember] public List<USR_PROFILE_TAG_RATING> lstRating;
    }

    [DataContract]
    public class USR_POINT_RATING_ADD
    {
        [DataMember] public string Key;
        [DataMember] public int RatingID;
        [DataMember] public string Code;
        [DataMember] public string Remarks;
        [DataMember] public List<USR_POINT_RATING> lstRating;
    }

    /// <summary>
    /// Spelled WeightAge here but Weightage in RATG_PKG_FIELD_INFO. Because field names are wire
    /// names, the two serialize under different element names.
    /// </summary>
    [DataContract]
    public class USR_FIELD_INFO
    {
        [DataMember] public int FieldID;
        [DataMember] public double WeightAge;
    }   
    
    [DataContract]
    public class USR_FDBK_FIELD
    {
        [DataMember] public int FieldID;
        [DataMember] public string Field;        
    }

    /// <summary>
    /// Form shape made of an int Status, three reserve strings, and the list of FieldID and Field
    /// pairs in lstField.
    /// </summary>
    [DataContract]
    public class RATG_USR_FDBK_FORM
    {
        [DataMember] public int Status;
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public List<USR_FDBK_FIELD> lstField;
    }


    /// <summary>
    /// Carries Key, two long ids (Profile and FeedBckBy), Tag and Email, plus four reserve strings.
    /// </summary>
    [DataContract]
    public class RATG_USR_CODE
    {       
        [DataMember] public string Key;

        [DataMember] public long Profile;
        [DataMember] public long FeedBckBy;
        [DataMember] public string Tag;

        [DataMember] public string Email;
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public string Reserve4;
    }

    [DataContract]
    public class RATG_USR_RATING
    {
        [DataMember] public double Rating;
        [DataMember] public int Count;
    }

    /// <summary>
    /// OvlRate and Count are sent as given. Nothing here derives OvlRate from lstRate or checks
    /// Count against it, so a reader should not assume they agree.
    /// </summary>
    [DataContract]
    public class RATG_USR_INFO
    {
        [DataMember] public double OvlRate;
        [DataMember] public int Count;
        [DataMember] public List<RATG_USR_PER_RATE> lstRate;
    }

    [DataContract]
    public class RATG_FILD_INFO
    {
        [DataMember] public string Value1;
        [DataMember] public string Value2;        
        [DataMember] public RATG_USR_PER_RATE oUsrRate;
    }

    /// <summary>
    /// Same Count-plus-list pattern, listing RATG_USR_PER_RATE entries (Rate and Fdbk) in lstCnt.
    /// </summary>
    [DataContract]
    public class RATG_RPT_USR_PER_RATE
    {
      [DataMember] public int Count;
      [DataMember] public List<RATG_USR_PER_RATE> lstCnt;
    }

    [DataContract]
    public class RATG_USR_PER_RATE
    {
        [DataMember] public double Rate;
        [DataMember] public string Fdbk;
    }


    [DataContract]
    public class RATG_FDBK_FORM
    {
        [DataMember] public int Field;
    }

    /// <summary>
    /// Filter is an int selector and Value its string argument; neither is validated here.
    /// </summary>
    [DataContract]
    public class RATG_FDBK_FILTER
    {
        [DataMember] public string Key;
        [DataMember] public int Filter;
        [DataMember] public string Value;
    }

    [DataContract]
    public class RMK_MESSAGE_PARAM
    {
        [DataMember] public string Key;
        [DataMember] public int RemarkID;
    }

    /// <summary>
    /// Has no RemarkID, while RMK_ADD_MESSAGE refers to one. RMK_USER_MESSAGE combines these header
    /// fields with its RemarkID and a list of RMK_LIST_MESSAGE entries.
    /// </summary>
    [DataContract]
    public class RMK_INITIAL_MESSAGE_ADD
    {
        [DataMember] public int UserID;
        [DataMember] public string Reference;
        [DataMember] public string Message;
        [DataMember] public string Attachment;
        [DataMember] public string Subject;
        [DataMember] public RMK_SOURCE Source;
        [DataMember] public RMK_CREATED_BY CreatedBy;
    }

    [DataContract]
    public class RMK_LIST_MESSAGE
    {
        [DataMember] public string Message;
        [DataMember] public string Attachment;
        /// <summary>
        /// CreatedOn is a string, not a TIMESTAMP_INFO as in the ticket and notification classes,
        /// so its format is whatever the sender writes.
        /// </summary>
        [DataMember] public string CreatedOn;
        [DataMember] public RMK_SOURCE Source;

        [DataMember] public RMK_CREATED_BY CreatedBy;
    }

    [DataContract]
    public class RMK_ADD_MESSAGE
    {
        [DataMember] public int RemarkID;
        /// <summary>
        /// In the v1 remark classes ReadFlag sits only on the added message; RMK_LIST_MESSAGE
        /// carries no per-message flag.
        /// </summary>
        [DataMember] public ENABLE_DISABLE ReadFlag;

        [DataMember] public string Message;
        [DataMember] public string Attachment;
        [DataMember] public RMK_CREATED_BY CreatedBy;            
    }

    [DataContract]
    public class RMK_USER_MESSAGE
    {
        [DataMember] public int RemarkID;
        [DataMember] public int UserID;
        [DataMember] public string Reference;
        [DataMember] public string Subject;
        [DataMember] public string CreatedOn;
        [DataMember] public RMK_SOURCE Source;

        [DataMember] public RMK_CREATED_BY CreatedBy;
        [DataMember] public List<RMK_LIST_MESSAGE> lstMesaage;
    }

    /// <summary>
    /// The _v2 classes are separate contracts because the class name is the contract name. This one
    /// adds the int Admin_Client to the fields of RMK_MESSAGE_PARAM.
    /// </summary>
    [DataContract]
    public class RMK_MESSAGE_PARAM_v2
    {
        [DataMember] public string Key;
        [DataMember] public int RemarkID;
        [DataMember] public int Admin_Client;
    }

    /// <summary>
    /// Holds exactly the fields of RMK_INITIAL_MESSAGE_ADD; only the contract name differs, which
    /// keeps v1 and v2 payloads distinct on the wire.
    /// </summary>
    [DataContract]
    public class RMK_INITIAL_MESSAGE_ADD_v2
    {
        [DataMember] public int UserID;
        [DataMember] public string Reference;
        [DataMember] public string Message;
        [DataMember] public string Attachment;
        [DataMember] public string Subject;
        [DataMember] public RMK_SOURCE Source;
        [DataMember] public RMK_CREATED_BY CreatedBy;
  
    }

    /// <summary>
    /// Holds exactly the fields of RMK_ADD_MESSAGE, with the same RemarkID reference and ReadFlag.
    /// </summary>
    [DataContract]
    public class RMK_ADD_MESSAGE_v2
    {
        [DataMember] public int RemarkID;
        [DataMember] public ENABLE_DISABLE ReadFlag;

        [DataMember] public string Message;
        [DataMember] public string Attachment;
        [DataMember] public RMK_CREATED_BY CreatedBy;
    }

    [DataContract]
    public class RMK_USER_MESSAGE_v2
    {
        [DataMember] public int RemarkID;
        [DataMember] public int UserID;
        [DataMember] public string Reference;
        [DataMember] public string Subject;
        [DataMember] public string CreatedOn;
        [DataMember] public RMK_SOURCE Source;

        [DataMember] public RMK_CREATED_BY CreatedBy;
        [DataMember] public List<RMK_LIST_MESSAGE_v2> lstMesaage;
    }

    /// <summary>
    /// Unlike RMK_LIST_MESSAGE, each listed message carries its own ReadFlag, so
    /// RMK_USER_MESSAGE_v2 can return read state per message.
    /// </summary>
    [DataContract]
    public class RMK_LIST_MESSAGE_v2
    {
        [DataMember] public string Message;
        [DataMember] public string Attachment;

        [DataMember] public ENABLE_DISABLE ReadFlag;

        [DataMember] public string CreatedOn;
        [DataMember] public RMK_SOURCE Source;

        [DataMember] public RMK_CREATED_BY CreatedBy;
    }

    /// <summary>
    /// Key plus five reserve strings, matching the free-parameter pattern of the NOTIFY and RATG
    /// request classes.
    /// </summary>
    [DataContract]
    public class TKTNx_PARAM
    {
        [DataMember] public string Key;
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
        [DataMember] public string Reserve4;
        [DataMember] public string Reserve5;
    }

    /// <summary>
    /// Ticket header with int ids, subject and name text, and enum-typed department, priority,
    /// type, status and chat read state, stamped with a TIMESTAMP_INFO.
    /// </summary>
    [DataContract]
    public class TKTNx_MASTER
    {
        /// <summary>
        /// sTicket is also a field of TKTNx_MESSAGE with the same int type, and
        /// TKTNx_CLNT_MESSAGE_ALL carries a separate Ticketid next to its message list.
        /// </summary>
        [DataMember] public int sTicket;
        [DataMember] public int uMasterId;
        [DataMember] public int uAgent;
        [DataMember] public string uSubject;
        [DataMember] public string uName;
        [DataMember] public string uProductRef; //Auction Ref No

        [DataMember] public TKTNx_EXEC_DEPARTMENT uDepartment;
        [DataMember] public TKTNx_TICKET_PRIORITY uPriority;

        [DataMember] public TKTNx_TICKET_TYPE uType;
        [DataMember] public TKTNx_TICKET_STATUS uStatus;

        [DataMember] public TKTNx_READ_UNREAD oChatStatus;

        [DataMember] public TIMESTAMP_INFO sTimestamp;        
    }

    /// <summary>
    /// Bundles Key with a header and a message. TKTNx_SUPPORT_TKT holds the same pair without Key
    /// and adds an ERR_MSG string.
    /// </summary>
    [DataContract]
    public class TKTNx_RAISE_TKT
    {
        [DataMember] public string Key;                
        [DataMember] public TKTNx_MASTER uTkt_Master;
        [DataMember] public TKTNx_MESSAGE uTkt_Message;
    }

    /// <summary>
    /// TKTNx_MESSAGE_ALL and TKTNx_CLNT_ALL have identical fields but separate contract names. In
    /// both, Count is not tied to the length of lstTicket.
    /// </summary>
    [DataContract]
    public class TKTNx_MESSAGE_ALL
    {
        [DataMember] public int Count;
        [DataMember] public List<TKTNx_MASTER> lstTicket;
    }

    [DataContract]
    public class TKTNx_CLNT_MESSAGE_ALL
    {
        [DataMember] public int Count;
        [DataMember] public int Ticketid;
        [DataMember] public List<TKTNx_MESSAGE> lstTicket;
    }

    [DataContract]
    public class TKTNx_CLNT_ALL
    {
        [DataMember] public int Count;
        [DataMember] public List<TKTNx_MASTER> lstTicket;
    }

    [DataContract]
    public class TKTNx_SUPPORT_TKT
    {       
        [DataMember] public TKTNx_MASTER uTkt_Master;
        [DataMember] public TKTNx_MESSAGE uTkt_Message;
        [DataMember] public string ERR_MSG;
    }

    [DataContract]
    public class TKTNx_MESSAGE
    {
        [DataMember] public int sMessageId;
        [DataMember] public int sTicket;
        [DataMember] public string uName;
        [DataMember] public string uMessage;
        [DataMember] public string uAttachment;
        [DataMember] public TKTNx_MSG_STATUS uStatus;
        [DataMember] public TKTNx_SOURCE uSource;        
        [DataMember] public TIMESTAMP_INFO sTimestamp;        
    }

    /// <summary>
    /// TDK_GENERATE_OTP and TDK_VALIDATE_OTP share ProfileId, Type and Source. The validate form
    /// replaces Key and the reserves with the Code string.
    /// </summary>
    [DataContract]
    public class TDK_GENERATE_OTP
    {
        [DataMember] public long ProfileId;
        [DataMember] public TDK_OTP_TYPE Type;
        [DataMember] public TDK_OTP_SOURCE Source;

        [DataMember] public string Key;
        [DataMember] public string Reserve1;
        [DataMember] public string Reserve2;
        [DataMember] public string Reserve3;
    }

    [DataContract]
    public class TDK_VALIDATE_OTP
    {
        [DataMember] public long ProfileId;
        [DataMember] public TDK_OTP_TYPE Type;
        [DataMember] public TDK_OTP_SOURCE Source;
        
        [DataMember] public string Code;
    }

    /// <summary>
    /// Pairs a TDK_OTP_STATUS with a *_LOTP_Time string for email and again for phone. The times
    /// are strings, so their format is set by the sender.
    /// </summary>
    [DataContract]
    public class TDK_VERIFY_OTP_STATUS
    {
        [DataMember] public TDK_OTP_STATUS oEmail_Verify;
        [DataMember] public string Email_LOTP_Time;

        [DataMember] public TDK_OTP_STATUS oPhone_Verify;
        [DataMember] public string Phone_LOTP_Time;
    }

    /// <summary>
    /// Result and Timestamp come with two separate text fields, ERR_DEV and MSG_USER, which stay
    /// null unless the sender fills them.
    /// </summary>
    [DataContract]
    public class Ret_BOOL_OTP_TIME
    {
        [DataMember] public bool Result;

        [DataMember] public string Timestamp;

        [DataMember] public string ERR_DEV;
        [DataMember] public string MSG_USER;
    }
}
