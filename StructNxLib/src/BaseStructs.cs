/*
 * Defines plain data-contract shapes: result wrappers, filters, configuration groups, DEPT source
 * and receipt records, withdrawal requests, executive roles and permissions, and login payloads.
 * None of the types has methods, constructors or initializers. They only nest one another. The
 * _ADD types pair a Key with a payload, the source, receipt and withdrawal _GET types add stored
 * IDs, status or timestamps around that payload, and the _GET_ALL types pair a Count with a list.
 * Only [DataMember] fields are serialized, and no member sets an explicit Name, so each field name
 * is its wire name and renaming a field changes the serialized form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace StructNxLib
{
    //--01 Return Codes
    //---------------
    [DataContract]
    public class Ret_BOOL
    {
        /// <summary>
        /// Each Ret_ wrapper keeps the result apart from two message strings. A member that is
        /// never set stays false, 0 or null.
        /// </summary>
        [DataMember]
        public bool Result;       // true/false

        [DataMember]
        public string ERR_DEV;    // Message to Developer or Monitoring App

        [DataMember]
        public string MSG_USER;           // Message to User
    }

    [DataContract]
    public class Ret_BIGINT_W
    {
        [DataMember]
        public long Result;

        /// <summary>
        /// Timestamp travels as a plain string, unlike TIMESTAMP_INFO, which carries both a numeric
        /// and a text form.
        /// </summary>
        [DataMember]
        public string Timestamp;  // RETURN: SERVER TIMESTAMP

        [DataMember]
        public string ERR_DEV;    // Message to Developer or Monitoring App

        [DataMember]
        public string MSG_USER;           // Message to User
    }

    [DataContract]
    public class Ret_INT
    {
        [DataMember]
        public int Result;
        [DataMember]
        public string ERR_DEV;    // Message to Developer or Monitoring App
        [DataMember]
        public string MSG_USER;   // Message to User
    }

    [DataContract]
    public class Ret_STRING
    {
        [DataMember]
        public string Result;
        [DataMember]
        public string ERR_DEV;    // Message to Developer or Monitoring App
        [DataMember]
        public string MSG_USER;           // Message to User
    }

    //--02 Filter
    //---------------
    [DataContract]
    public class FILTER_INFO
    {

        [DataMember]
        public string Key;

        [DataMember]
        public FILTER_TYPE oType;

        [DataMember]
        public string Value;
        /// <summary>
        /// Reserve1 to Reserve3 have no meaning fixed by this type.
        /// </summary>
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;
        /// <summary>
        /// Initial and MaxCount together describe a window of results. With no initializer, a
        /// sender that omits them leaves both at 0.
        /// </summary>
        [DataMember]
        public int Initial;     // Start Index
        [DataMember]
        public int MaxCount;    // Max Count
        /// <summary>
        /// dtFrom and dtTo are plain strings, so this type checks no date format; the receiving
        /// side must be able to parse whatever is sent.
        /// </summary>
        [DataMember]
        public string dtFrom;

        [DataMember]
        public string dtTo;

        /// <summary>
        /// UserID and ExecID are int here, while some receipt-status and withdrawal types below
        /// hold UserID as long.
        /// </summary>
        [DataMember]
        public int UserID;

        [DataMember]
        public int ExecID;
    }

    [DataContract]
    public class TIMESTAMP_INFO
    {
        /// <summary>
        /// Tm_Secs and Tm_Str are set independently; nothing in this type keeps the number and the
        /// string describing the same moment.
        /// </summary>
        [DataMember]
        public long Tm_Secs;

        [DataMember]
        public string Tm_Str;
    }


    //--03 USER_ADDR
    //--------------
    [DataContract]
    public class USER_ADDR
    {
        /// <summary>
        /// Every address part, Zipcode included, is a string, so leading zeros and letters in
        /// postal codes are kept as sent.
        /// </summary>
        [DataMember]
        public string Address;

        [DataMember]
        public string City;

        [DataMember]
        public string State;

        [DataMember]
        public string Zipcode;

        [DataMember]
        public string Country;
    }

    //--04 USER_CONTACT
    //--------------
    [DataContract]
    public class USER_CONTACT
    {
        [DataMember]
        public string Email;

        [DataMember]
        public string Phone;
    }




    //--CONFIG
    //---------------------
    [DataContract]
    public class LoggerNxINI
    {
        /// <summary>
        /// The logger limits are raw ints with no range enforced here, so a zero or negative value
        /// is passed on as is.
        /// </summary>
        [DataMember]
        public string LogPath;

        [DataMember]
        public int MaxLogFileLen;

        [DataMember]
        public int MaxNumOldLogFiles;

        [DataMember]
        public LogType LogType;
    }
    [DataContract]
    public class SessionINI
    {
        /// <summary>
        /// Activate uses ENABLE_DISABLE, while SOCK_CONFIG_INI below keeps its ENABLE_SSL switch as
        /// a plain int.
        /// </summary>
        [DataMember]
        public ENABLE_DISABLE Activate;
        [DataMember]
        public int Session_Token_Len;
        [DataMember]
        public int Session_Idle_Min;
    }
    [DataContract]
    public class DBConfigNxINI
    {
        /// <summary>
        /// DataSource, UserID, Password and InitialCataLog are kept as separate strings; this type
        /// does not combine them.
        /// </summary>
        [DataMember]
        public string DataSource;
        [DataMember]
        public string UserID;
        [DataMember]
        public string Password;
        [DataMember]
        public string InitialCataLog;
    }
    [DataContract]
    public class MTDLLPATHINI
    {
        [DataMember]
        public string Path;
        [DataMember]
        public long Verify;
    }
    [DataContract]
    public class SOCK_CONFIG_INI
    {
        [DataMember]
        public int ENABLE_SSL;
        [DataMember]
        public string Web_Quote;
        [DataMember]
        public string Web_Trade;
        [DataMember]
        public string Web_Reserve1;
        [DataMember]
        public string Web_Reserve2;
        [DataMember]
        public string Web_Reserve3;
        [DataMember]
        public string SSL_Path;
        [DataMember]
        public string SSL_Pwd;
    }

    //----DEPT
    //----------------
    // 1. ADMIN_USERID
    //-----------------
    [DataContract]
    public class ADM_USERID_FILTER
    {
        [DataMember]
        public string Key;

        /// <summary>
        /// lstProfile has no initializer, so it is null unless the sender includes it; code
        /// iterating it needs a null check.
        /// </summary>
        [DataMember]
        public List<int> lstProfile;

        [DataMember]
        public int Initial;

        /// <summary>
        /// Maxcount has a lower-case c, unlike FILTER_INFO.MaxCount, and since the field name is
        /// the wire name the two serialize as different members.
        /// </summary>
        [DataMember]
        public int Maxcount;

        [DataMember]
        public string dtFrom;

        [DataMember]
        public string dtTo;
    }

    [DataContract]
    public class DEPT_USER_SNAP
    {
        /// <summary>
        /// Small user summary that DEPT_TRANS_RECEIPT_ADM_GET embeds as oUser.
        /// </summary>
        [DataMember]
        public int UserID;

        [DataMember]
        public string Name;

        [DataMember]
        public string Email;    

    }
    //--2. DEPT_SOURCE
    [DataContract]
    public class DEPT_SOURCE_ADD
    {
        /// <summary>
        /// Carries no stored ID; that appears only in DEPT_SOURCE_GET as BankID.
        /// </summary>
        [DataMember]
        public string Key;

        [DataMember]
        public DEPT_SOURCE oSource;
    }


    [DataContract]
    public class DEPT_SOURCE_GET_ALL
    {
        /// <summary>
        /// Count is stored separately from lstGet rather than derived from it, so whoever fills
        /// this object sets both.
        /// </summary>
        [DataMember]
        public int Count;
        [DataMember]
        public List<DEPT_SOURCE_GET> lstGet;
    }

    [DataContract]
    public class DEPT_SOURCE_GET
    {
        /// <summary>
        /// Wraps the same DEPT_SOURCE that DEPT_SOURCE_ADD sends, adding BankID and a
        /// TIMESTAMP_INFO.
        /// </summary>
        [DataMember]
        public int BankID;

        [DataMember]
        public DEPT_SOURCE oSource;

        [DataMember]
        public TIMESTAMP_INFO Tm;
    }

    [DataContract]
    public class DEPT_SOURCE
    {
        /// <summary>
        /// WDRAW_REQ_INFO uses the same DEPT_SOURCE_INDEX type for its Source, so both refer to
        /// sources the same way.
        /// </summary>
        [DataMember]
        public DEPT_SOURCE_INDEX Source;

        [DataMember]
        public string DeptName;

        [DataMember]
        public double Fee;

        [DataMember]
        public string Processing;

        [DataMember]
        public string Currency;
        /// <summary>
        /// Reserve1 to Reserve7 have no fixed meaning in this type.
        /// </summary>
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2; 
        [DataMember]
        public string Reserve3;
        [DataMember]
        public string Reserve4;
        [DataMember]
        public string Reserve5;
        [DataMember]
        public string Reserve6;
        [DataMember]
        public string Reserve7;
    }


    //--3. DEPT_TRANS_RECEIPT

    [DataContract]
    public class DEPT_TRANS_RECEIPT_ADD
    {
        [DataMember]
        public string Key;  // UUID

        /// <summary>
        /// Sends one DEPT_TRANS_RECEIPT with its Key; PayID comes back only in the GET types.
        /// </summary>
        [DataMember]
        public DEPT_TRANS_RECEIPT oReceipt;
    }
    [DataContract]
    public class DEPT_TRANS_RECEIPT_GET_ALL
    {
        [DataMember]
        public int Count;
        /// <summary>
        /// lstTrans holds DEPT_TRANS_RECEIPT_ADM_GET items, which carry the user summary and
        /// DeptName, not the plainer DEPT_DEPT_TRANS_RECEIPT_GET. Count is set apart from the list.
        /// </summary>
        [DataMember]
        public List<DEPT_TRANS_RECEIPT_ADM_GET> lstTrans;
    }

    [DataContract]
    public class DEPT_DEPT_TRANS_RECEIPT_GET
    {
        [DataMember]
        public int PayID;

        [DataMember]
        public DEPT_TRANS_RECEIPT oReceipt;

        [DataMember]
        public TIMESTAMP_INFO Tm;
    }
    [DataContract]
    public class DEPT_TRANS_RECEIPT_ADM_GET
    {
        [DataMember]
        public int PayID;

        [DataMember]
        public DEPT_USER_SNAP oUser;

        [DataMember]
        public string DeptName;

        [DataMember]
        public DEPT_TRANS_RECEIPT oReceipt;

        [DataMember]
        public TIMESTAMP_INFO Tm;

    }


       // 3.1 Receipt DS
    [DataContract]
    public class DEPT_TRANS_RECEIPT
    {
        /// <summary>
        /// UserID, RemarkID and DeptSourceID hold IDs as ints rather than embedded objects.
        /// </summary>
        [DataMember]
        public int UserID;

        [DataMember]
        public int RemarkID;

        [DataMember]
        public int DeptSourceID;

        [DataMember]
        public STATUS Status;

        [DataMember]
        public double Amount;

        [DataMember]
        public string Curr;

        [DataMember]
        public string Refer;

        [DataMember]
        public string ReferIN;

        [DataMember]
        public string Receipt;

    }

    [DataContract]
    public class DEPT_TRANS_RECEIPT_STATUS
    {
        [DataMember]
        public string Key;  // UUID

        /// <summary>
        /// UserID is a long here, while DEPT_TRANS_RECEIPT.UserID is an int, so a value above
        /// int.MaxValue does not fit when copied into a receipt.
        /// </summary>
        [DataMember]
        public long UserID;

        [DataMember]
        public int PayID;

        [DataMember]
        public STATUS Status;

        [DataMember]
        public double Amount;

        [DataMember]
        public string Remarks;

    }



    //--05 WITHDRAW
    // 5-1) WITHDRAW REQUEST

    [DataContract]
    public class WDRAW_REQ_ADD
    {
        [DataMember]
        public string Key;  // UUID

        [DataMember]
        public WDRAW_REQ_INFO oReq;
    }    
    [DataContract]
    public class WDRAW_REQ_ADM_GET_ALL
    {
        [DataMember]
        public int Count;
        /// <summary>
        /// lst_Wdraw is null until set, and Count is filled separately from it.
        /// </summary>
        [DataMember]
        public List<WDRAW_REQ_ADM_GET> lst_Wdraw;
    }
    [DataContract]
    public class WDRAW_REQ_ADM_GET
    {

        /// <summary>
        /// Name and Email sit beside oGet rather than in a DEPT_USER_SNAP, so the admin listings of
        /// withdrawals and of receipts give the user in different shapes.
        /// </summary>
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public WDRAW_REQ_GET oGet;
    }

    [DataContract]
    public class WDRAW_REQ_GET
    {
        [DataMember]
        public int ReqID;

        [DataMember]
        public WDRAW_REQ_INFO oReq;

        /// <summary>
        /// Status, Reference and CreatedOn are kept outside WDRAW_REQ_INFO, so the request payload
        /// holds none of them. CreatedOn is a string, not a TIMESTAMP_INFO.
        /// </summary>
        [DataMember]
        public STATUS Status;

        [DataMember]
        public string Reference;

        [DataMember]
        public string CreatedOn;

    }

    [DataContract]
    public class WDRAW_REQ_TRANS
    {
        [DataMember]
        public int ReqID;

        [DataMember]
        public int LedgerID;

        [DataMember]
        public double Amount;

        [DataMember]
        public string Remarks;

        [DataMember]
        public string Trans_Ref;


    }

    [DataContract]
    public class WDRAW_REQ_INFO
    {

        /// <summary>
        /// UserID is long here, as in the status types, but int in DEPT_USER_SNAP and FILTER_INFO.
        /// </summary>
        [DataMember]
        public long UserID;

        [DataMember]
        public double Amount;

        [DataMember]
        public DEPT_SOURCE_INDEX Source;

        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;
        [DataMember]
        public string Reserve4;
        [DataMember]
        public string Reserve5;
        [DataMember]
        public string Reserve6;
        [DataMember]
        public string Reserve7;
        [DataMember]
        public string Reserve8;
    }
    [DataContract]
    public class WDRAW_TRANS_STATUS
    {

        [DataMember]
        public string Key;  // UUID
        [DataMember]
        public long UserID;

        /// <summary>
        /// PeqID is the member name on the wire, so a sender must use PeqID, not ReqID, for this
        /// type.
        /// </summary>
        [DataMember]
        public int PeqID;

        [DataMember]
        public STATUS Status;

        [DataMember]
        public double Amount;

        [DataMember]
        public string Remarks;

        [DataMember]
        public string Trans_Ref;

    }

    [DataContract]
    public class WDRAW_TRANS_REQ_PARAM
    {

        [DataMember]
        public string Key;  // UUID
        [DataMember]
        public int ID;

   
    }



    //-----------------------
    //--06 EXEC

    [DataContract]
    public class EXEC_DEPT_MASTER
    {

        [DataMember]
        public string Key;  // UUID

        [DataMember]
        public int MasterID;

        [DataMember]
        public string Master;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public ENABLE_DISABLE oEnable;
    }

    [DataContract]
    public class EXEC_DEPT_MASTER_STATUS
    {

        /// <summary>
        /// Repeats the EXEC_DEPT_MASTER members without the Master name, so the record is named by
        /// MasterID alone.
        /// </summary>
        [DataMember]
        public string Key;

        [DataMember]
        public int MasterID;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public ENABLE_DISABLE oEnable;
    }

    [DataContract]
    public class EXEC_USER_MASTER_SUB
    {
        [DataMember]
        public int UserID; 

        /// <summary>
        /// oPermit here is a list of EXEC_DEPT_MASTER_SUB, while the member of the same name inside
        /// EXEC_DEPT_MASTER_SUB is a single EXEC_PERMIT, so the name alone does not give the type.
        /// </summary>
        [DataMember]
        public List<EXEC_DEPT_MASTER_SUB> oPermit;

    }
    [DataContract]
    public class EXEC_DEPT_MASTER_SUB
    {
        [DataMember]
        public string Key;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public int MasterID;

        [DataMember]
        public int SubMasterID;

        [DataMember]
        public string SubMaster;

        [DataMember]
        public string Master;

        /// <summary>
        /// Each entry repeats both IDs and both names, so it can be read without its parent master.
        /// </summary>
        [DataMember]
        public EXEC_PERMIT oPermit;
    }

    [DataContract]
    public class EXEC_ROLE_PR
    {
        [DataMember]
        public string Key;

        [DataMember]
        public EXEC_ROLE_TYPE oType;

        [DataMember]
        public int CreatedBy;    // ExecID

        /// <summary>
        /// Permissions nest three levels: a list of EXEC_USER_MASTER_PR by MasterID, each holding
        /// EXEC_DEPT_MASTER_SUB_PR entries by SubMasterID, each holding one EXEC_PERMIT of flags.
        /// </summary>
        [DataMember]
        public List<EXEC_USER_MASTER_PR> oMasterPermit;

    }
    [DataContract]
    public class EXEC_USER_PR
    {
        [DataMember]
        public string Key;

        [DataMember]
        public int UserID;

        [DataMember]
        public int CreatedBy;    // ExecID

        /// <summary>
        /// Same nested permission list as EXEC_ROLE_PR, but aimed at one UserID instead of a role
        /// type.
        /// </summary>
        [DataMember]
        public List<EXEC_USER_MASTER_PR> oMasterPermit;
    }

    [DataContract]
    public class EXEC_USER_MASTER_PR
    {
        [DataMember]
        public int MasterID;

        /// <summary>
        /// oSubMasterPermit is null unless sent, and a null list and an empty list serialize
        /// differently.
        /// </summary>
        [DataMember]
        public List<EXEC_DEPT_MASTER_SUB_PR> oSubMasterPermit;
    }

    [DataContract]
    public class EXEC_DEPT_MASTER_SUB_PR
    {
        [DataMember]
        public int SubMasterID;

        [DataMember]
        public string SubMaster;

        [DataMember]
        public EXEC_PERMIT oPermit;
    }

    [DataContract]
    public class EXEC_SUB_PERMIT
    {
        /// <summary>
        /// Sets the flags for one sub-master by MasterID and SubMasterID, without the whole nested
        /// tree.
        /// </summary>
        [DataMember]
        public string Key;

        [DataMember]
        public int MasterID;

        [DataMember]
        public int SubMasterID;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public EXEC_PERMIT oPermit;
    }

    [DataContract]
    public class EXEC_PERMIT
    {
        [DataMember]
        public ENABLE_DISABLE Add;

        [DataMember]
        public ENABLE_DISABLE Delete;

        [DataMember]
        public ENABLE_DISABLE Access;

        [DataMember]
        public ENABLE_DISABLE Edit;

        /// <summary>
        /// Access_All is a separate ENABLE_DISABLE and is not derived from Add, Delete, Access or
        /// Edit in this type.
        /// </summary>
        [DataMember]
        public ENABLE_DISABLE Access_All;
    }

    [DataContract]
    public class EXEC_PERMITs
    {
        /// <summary>
        /// Lists only sub-master IDs under a master, with no flags. EXECUTIVE_INFO uses this type,
        /// while EXECUTIVE_INFO_RO uses the flagged EXEC_PERMIT_RO.
        /// </summary>
        [DataMember]
        public int MasterID;

        [DataMember]
        public List<int> SubMasters;
    }

    [DataContract]
    public class EXEC_SUB_PERMITs
    {
        /// <summary>
        /// Has four flags and no Access_All, unlike EXEC_PERMIT.
        /// </summary>
        [DataMember]
        public int SubMasterID;

        [DataMember]
        public ENABLE_DISABLE Add;

        [DataMember]
        public ENABLE_DISABLE Delete;

        [DataMember]
        public ENABLE_DISABLE Access;

        [DataMember]
        public ENABLE_DISABLE Edit;
    }

    [DataContract]
    public class EXEC_PERMIT_RO
    {
        [DataMember]
        public int MasterID;

        [DataMember]
        public string Master;

        /// <summary>
        /// Pairs a master and its name with a flat list of sub-master flags, the shape that
        /// EXECUTIVE_HIER_GET and EXECUTIVE_INFO_RO carry.
        /// </summary>
        [DataMember]
        public List<EXEC_SUB_PERMIT_RO> SubMasters;
    }

    [DataContract]
    public class EXEC_SUB_PERMIT_RO
    {
        [DataMember]
        public int SubMasterID;

        [DataMember]
        public string SubMaster;        

        [DataMember]
        public ENABLE_DISABLE Add;

        [DataMember]
        public ENABLE_DISABLE Delete;

        [DataMember]
        public ENABLE_DISABLE Access;

        [DataMember]
        public ENABLE_DISABLE Edit;

        /// <summary>
        /// AccessAll has no underscore, so it serializes under a different name than
        /// EXEC_PERMIT.Access_All, and values must be copied between the two by hand.
        /// </summary>
        [DataMember]
        public ENABLE_DISABLE AccessAll;
    }

    [DataContract]
    public class EXEC_INFO_SNAP
    {

        [DataMember]
        public int ExecID;
        [DataMember]
        public string Name;

        [DataMember]
        public string Email;
        [DataMember]
        public EXEC_ROLE_TYPE oType;
    }

    [DataContract]
    public class EXECUTIVE_HIER_GET
    {
        [DataMember]
        public string Key; // UUID

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public EXEC_ROLE_TYPE oRole;

        [DataMember]
        public List<EXEC_PERMIT_RO> lstPermit;
    }

    [DataContract]
    public class EXECUTIVE_INFO_RO
    {
        
        [DataMember]
        public string Key;

        [DataMember]
        public int ExecID;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public EXEC_ROLE_TYPE oRole;

        [DataMember]
        public string Name;

        [DataMember]
        public string Email;

        [DataMember]
        public string Phone;

        [DataMember]
        public string Country;

        /// <summary>
        /// Status is the executive's own ENABLE_DISABLE, separate from the per-master flags in
        /// lstPermit.
        /// </summary>
        [DataMember]
        public ENABLE_DISABLE Status;

        [DataMember]
        public List<EXEC_PERMIT_RO> lstPermit;

        [DataMember]
        public TIMESTAMP_INFO TimeStampInfo;

       
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;

        
    }



    [DataContract]
    public class EXECUTIVE_LOGIN_RESP
    {
        /// <summary>
        /// Reports failure through Valid and a single ERR_MSG instead of the ERR_DEV and MSG_USER
        /// pair of the Ret_ types.
        /// </summary>
        [DataMember]
        public bool Valid;

        [DataMember]
        public int ExecID;

        [DataMember]
        public string OTP;

        [DataMember]
        public string ERR_MSG;
    }
    
    [DataContract]
    public class EXECUTIVE_INFO
    {
        [DataMember]
        public string Key;

        [DataMember]
        public int CreatedBy;

        [DataMember]
        public int ExecID;

        [DataMember]
        public string Name;

        [DataMember]
        public string Email;

        [DataMember]
        public string Phone;

        [DataMember]
        public string Country;

        [DataMember]
        public ENABLE_DISABLE Status;

        [DataMember]
        public List<EXEC_PERMITs> lstPermit;

        [DataMember]
        public TIMESTAMP_INFO TimeStampInfo;

        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;

        /// <summary>
        /// oRole is declared last, but members without an Order serialize in alphabetical order, so
        /// field position in the class does not set wire order.
        /// </summary>
        [DataMember]
        public EXEC_ROLE_TYPE oRole;
    }




    //----LOGIN
    //--------------

    [DataContract]
    public class LOGIN_INFO
    {
        [DataMember]
        public string Key;

        [DataMember]
        public string Email;

        [DataMember]
        public string Password;

        [DataMember]
        public string IPAddr;
    }

    [DataContract]
    public class LOGIN_INFO_UNAME
    {
        [DataMember]
        public string Key;

        [DataMember]
        public string Phone;
    }

    [DataContract]
    public class LOGIN_PERMIT_INFO
    {
        [DataMember]
        public string Key;  // UUID

        /// <summary>
        /// ExecID and CreatedBy are separate ints, so the two can name different executives.
        /// </summary>
        [DataMember]
        public int ExecID;  // Logged by

        [DataMember]
        public int CreatedBy;

    }
}
