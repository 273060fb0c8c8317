/*
 * Declares the request and response shapes for EXEC logins and partners, country, state and city
 * records, KYC users, documents and flows, log queries, MXGNx records, and MT and MQ account data.
 * Every class is a data contract whose members are serialized under their own spelling, so
 * renaming a member changes its JSON key and breaks clients that use the old key. Write types
 * usually pair a Key string with a payload object. The matching read types wrap that same payload
 * with its numeric id, as EXEC_PARTNER_GET, KYC_FLOW_PKG_INFO_GET and KYC_STAGE_SUB_TYPE_GET do.
 * The classes hold no logic, so any checks and defaults come from the code that fills or reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Data.SqlTypes;

namespace StructNxLib
{
    /// <summary>
    /// Carries a password change as three separate strings. Nothing here compares NewPwd with
    /// ReCheckPwd or checks OldPwd, so any matching rule must live in the code that receives the
    /// object.
    /// </summary>
    [DataContract]
    public class LOGIN_CHNG_PWD
    {
        [DataMember]
        public String Key;
        [DataMember]
        public int CreatedBy;
        [DataMember]
        public int ExecID;
        [DataMember]
        public string OldPwd;
        [DataMember]
        public string NewPwd;
        [DataMember]
        public string ReCheckPwd;
    }

    /// <summary>
    /// Read shape for one partner. It puts the id and creation stamp beside partner data of type
    /// EXEC_PARTNER_IN, whose lstGrp holds objects with both PkgID and Pkg rather than the plain
    /// strings of EXEC_PARTNER.
    /// </summary>
    [DataContract]
    public class EXEC_PARTNER_GET
    {
        [DataMember]
        public int PartnerId;

        [DataMember]
        public TIMESTAMP_INFO oCreated;

        [DataMember]
        public EXEC_PARTNER_IN oPartner;
    }

    /// <summary>
    /// Write shape for a partner. It pairs Key and CreatedBy with an EXEC_PARTNER, whose lstGrp is
    /// a list of strings, so data taken from an EXEC_PARTNER_IN must have each EXEC_PARTNER_INFO
    /// reduced to a single string.
    /// </summary>
    [DataContract]
    public class EXEC_PARTNER_ADD
    {
        [DataMember]
        public String Key;
        [DataMember]
        public int CreatedBy;
        [DataMember]
        public EXEC_PARTNER oPartner;
    }

    [DataContract]
    public class EXEC_PARTNER_IN
    {
        [DataMember]
        public String Name;

        [DataMember]
        public String Email;

        [DataMember]
        public String Phone;

        [DataMember]
        public int CommType;

        [DataMember]
        public double CommVal;

        /// <summary>
        /// No member in these contracts is marked required or given a default. If the incoming JSON
        /// omits this array, it stays null rather than empty, so readers should check for null
        /// before iterating.
        /// </summary>
        [DataMember]
        public List<EXEC_PARTNER_INFO> lstGrp;

        [DataMember]
        public int ExecID;
    }

    /// <summary>
    /// Has the same members and wire names as EXEC_PARTNER_IN except lstGrp, so JSON for the two
    /// types differs only in the shape of that array.
    /// </summary>
    [DataContract]
    public class EXEC_PARTNER
    {
        [DataMember]
        public String Name;

        [DataMember]
        public String Email;

        [DataMember]
        public String Phone;

        [DataMember]
        public int CommType;

        [DataMember]
        public double CommVal;

        [DataMember]
        public List<string> lstGrp;

        [DataMember]
        public int ExecID;
    }

    [DataContract]
    public class EXEC_PARTNER_INFO
    {
        [DataMember]
        public int PkgID;

        [DataMember]
        public string Pkg;
    }

    /// <summary>
    /// Login result in which the flag Ret travels with ERR_MSG. A missing Ret deserializes as
    /// false, and a missing ERR_MSG as null.
    /// </summary>
    [DataContract]
    public class EXEC_LOGIN_RESP
    {
        [DataMember]
        public int ExecID;
        [DataMember]
        public int CreatedBy;

        [DataMember]
        public EXEC_ROLE_TYPE oRole;

        [DataMember]
        public bool Ret;
        [DataMember]
        public string ERR_MSG;
    }

    /// <summary>
    /// Flattens a city together with its state and country, carrying both the id and the name at
    /// each level. GeL_STATE and GeL_COUNTRY reuse the same member names with fewer levels, so
    /// their JSON keys line up across all three.
    /// </summary>
    [DataContract]
    public class GeL_CITIES
    {
        [DataMember]
        public int CountryID;
        [DataMember]
        public int StateID;
        [DataMember]
        public int CityID;
        [DataMember]
        public string State;
        [DataMember]
        public string City;
        [DataMember]
        public string Country;
    }

    [DataContract]
    public class GeL_STATE
    {
        [DataMember]
        public int CountryID;
        [DataMember]
        public int StateID;
        [DataMember]
        public string State;
        [DataMember]
        public string Country;
    }

    [DataContract]
    public class GeL_COUNTRY
    {
        [DataMember]
        public int CountryID;
        [DataMember]
        public string Country;
    }

    /// <summary>
    /// Drops the country fields and adds a free-text Info string. What goes into Info is not
    /// decided here.
    /// </summary>
    [DataContract]
    public class GeL_CITY_STATE
    {
        [DataMember]
        public int CityID;
        [DataMember]
        public string State;
        [DataMember]
        public string City;
        [DataMember]
        public string Info;
    }

    /// <summary>
    /// Unlike the other contracts, this one exposes auto-properties. DataMember applies to
    /// properties as well as fields, so the JSON keys are Id, Latitude and Longitude exactly as
    /// spelled.
    /// </summary>
    [DataContract]
    public class LocationPoint
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }
    }

    /// <summary>
    /// PIN is typed int, so it travels as a JSON number. A leading zero is not kept: a PIN entered
    /// as 0457 arrives as 457. Any digit-count rule must therefore be checked by the receiver.
    /// </summary>
    [DataContract]
    public class KYC_USR_ACCESS_PIN
    {
        /// <summary>
        /// Profile is Int64 in the KYC contracts, so profile numbers beyond the int range still
        /// bind.
        /// </summary>
        [DataMember]
        public Int64 Profile;

        [DataMember]
        public int Login_Trans;

        [DataMember]
        public int PIN;
    }

    /// <summary>
    /// LoginPin and TransPIN are both ints, with the same leading-zero behaviour as PIN above.
    /// </summary>
    [DataContract]
    public class KYC_USR_PIN
    {
        [DataMember]
        public Int64 Profile;

        [DataMember]
        public int LoginPin;

        [DataMember]
        public int TransPIN;
    }

    /// <summary>
    /// Login check result. isFirst and isSameIP fall back to false when absent, and dtLast stays
    /// null if no earlier stamp is sent.
    /// </summary>
    [DataContract]
    public class KYC_USR_RET
    {
        [DataMember]
        public Ret_BOOL oRet;

        [DataMember]
        public bool isFirst;

        [DataMember]
        public bool isSameIP;

        [DataMember]
        public TIMESTAMP_INFO dtLast;
    }

    [DataContract]
    public class KYC_USER_LOGIN_LOG
    {
        [DataMember]
        public Int64 Profile;

        [DataMember]
        public string IPAddr;
    }

    /// <summary>
    /// Adds the oTm stamp to the same Profile and IPAddr pair as KYC_USER_LOGIN_LOG, so a read-back
    /// entry carries its time.
    /// </summary>
    [DataContract]
    public class KYC_USER_LOGIN_LOG_GET
    {
        [DataMember]
        public Int64 Profile;

        [DataMember]
        public string IPAddr;

        [DataMember]
        public TIMESTAMP_INFO oTm;
    }

    [DataContract]
    public class KYC_DOC
    {
        [DataMember]
        public string Path;

        [DataMember]
        public string Details;

        [DataMember]
        public string Details2;

        [DataMember]
        public string Details3;

        [DataMember]
        public KYC_STAGE oStage;

        [DataMember]
        public KYC_DOC_INFO oKYC_DOC;

        [DataMember]
        public string Key;
    }

    /// <summary>
    /// Declares exactly the same members as KYC_DOC but remains a separate contract type. A JSON
    /// body fits either one, but a member added to one type is not added to the other.
    /// </summary>
    [DataContract]
    public class KYC_USER_STAGE
    {
        [DataMember]
        public string Path;

        [DataMember]
        public string Details;

        [DataMember]
        public string Details2;

        [DataMember]
        public string Details3;

        [DataMember]
        public KYC_STAGE oStage;

        [DataMember]
        public KYC_DOC_INFO oKYC_DOC;

        [DataMember]
        public string Key;
    }

    [DataContract]
    public class KYC_INFO
    {
        [DataMember]
        public int CreatedBy;
        [DataMember]
        public Int64 ProfileId;

        [DataMember]
        public string Key;

        [DataMember]
        public KYC_DOC_TYPE oKYC_Type;
    }

    [DataContract]
    public class KYC_SIGNUP_PERSONAL
    {
        [DataMember]
        public string Key;

        [DataMember]
        public Int64 ProfileId;

        [DataMember]
        public int GenderID;

        [DataMember]
        public int MartialID;

        [DataMember]
        public int EducationID;

        [DataMember]
        public int OccupationID;

        [DataMember]
        public int AnnualID;

        [DataMember]
        public int ExpID;

        [DataMember]
        public string Worth;

        [DataMember]
        public string NominationName;

        [DataMember]
        public string NominationEmail;

        [DataMember]
        public string NominationPan;

        [DataMember]
        public string NominationAdhar;

        [DataMember]
        public int NomineeRelationId;

        [DataMember]
        public string NomineeDOB;
    }

    /// <summary>
    /// Extends the members of KYC_INFO with oStatus and Remarks. The two types share CreatedBy,
    /// ProfileId, Key and oKYC_Type under the same keys.
    /// </summary>
    [DataContract]
    public class KYC_DOC_INFO
    {
        [DataMember]
        public int CreatedBy;

        [DataMember]
        public Int64 ProfileId;

        [DataMember]
        public KYC_DOC_TYPE oKYC_Type;

        [DataMember]
        public KYC_STATUS oStatus;

        [DataMember]
        public string Key;

        [DataMember]
        public string Remarks;
        
    }
     
    /// <summary>
    /// AccountNo and IFSC are strings, so leading zeros and letters pass through unchanged.
    /// Reserve1 to Reserve4 are open string slots whose meaning is not fixed here.
    /// </summary>
    [DataContract]
    public class KYC_BANK_INFO
    {
        [DataMember]
        public Int64 ProfileId;

        [DataMember]
        public string BankName;

        [DataMember]
        public string AccountNo;

        [DataMember]
        public string AccountName;

        [DataMember]
        public string IFSC;

        [DataMember]
        public USER_BK_STATUS Status;

        [DataMember]
        public string Reserve1;

        [DataMember]
        public string Reserve2;

        [DataMember]
        public string Reserve3;

        [DataMember]
        public string Reserve4;
    }


    [DataContract]
    public class KYC_GET_STAGE
    {
        [DataMember]
        public Int64 ProfileId;

        [DataMember]
        public string Key;
    }

    /// <summary>
    /// Defines a flow package. oInfo carries its Tag, and lstFlow lists the stages. KYC_FLOW has no
    /// index of its own, so the array order is the only ordering sent; KYC_FLOW_GET adds FlowIndex
    /// when the flow is read back.
    /// </summary>
    [DataContract]
    public class KYC_FLOW_ADD
    {
        [DataMember]
        public string Key;

        [DataMember]
        public KYC_FLOW_PKG_INFO oInfo;

        [DataMember]
        public List<KYC_FLOW> lstFlow;
    }

    [DataContract]
    public class KYC_FLOW_PKG_INFO_GET
    {
        [DataMember]
        public int PkgID;

        [DataMember]
        public KYC_FLOW_PKG_INFO oInfo;
    }

    [DataContract]
    public class KYC_FLOW_PKG_INFO
    {
        [DataMember]
        public string Tag;

        [DataMember]
        public ENABLE_DISABLE Tag_Status;

        [DataMember]
        public string UsrRemarks;
    }

    /// <summary>
    /// Read shape for a flow looked up by tag. It returns the package with its PkgID and each step
    /// wrapped in KYC_FLOW_GET.
    /// </summary>
    [DataContract]
    public class KYC_FLOW_GET_BY_TAG
    {
        [DataMember]
        public KYC_FLOW_PKG_INFO_GET oPkg;

        [DataMember]
        public List<KYC_FLOW_GET> lstFlow;
    }

    [DataContract]
    public class KYC_FLOW_GET
    {
        [DataMember]
        public int FlowIndex;

        [DataMember]
        public KYC_FLOW oFlow;

        [DataMember]
        public KYC_STAGE_SUB_TYPE oSubInfo;
    }

    /// <summary>
    /// SubType here is an int, while KYC_STAGE_SUB_TYPE.SubType is a string, so the two members
    /// share a name but not a value kind.
    /// </summary>
    [DataContract]
    public class KYC_FLOW
    {
        [DataMember]
        public KYC_STAGE Stage;

        [DataMember]
        public int SubType;
    }

    [DataContract]
    public class KYC_STAGE_SUB_TYPE_GET
    {
        [DataMember]
        public int SubTypeID;

        [DataMember]
        public KYC_STAGE_SUB_TYPE oSubType;
    }

    [DataContract]
    public class KYC_STAGE_SUB_TYPE_ADD
    {
        [DataMember]
        public string Key;

        [DataMember]
        public KYC_STAGE_SUB_TYPE oSubType;
    }

    /// <summary>
    /// Read and write shapes for a sub-type share this payload. The _ADD form pairs it with Key,
    /// and the _GET form pairs it with SubTypeID.
    /// </summary>
    [DataContract]
    public class KYC_STAGE_SUB_TYPE
    {
        [DataMember]
        public KYC_STAGE oStage;

        [DataMember]
        public string SubType;

        [DataMember]
        public string URL;
    }

    /// <summary>
    /// Each login method and pin option has its own switch, so the settings combine freely.
    /// idleTmMin is a plain int with no range enforced here.
    /// </summary>
    [DataContract]
    public class KYC_LOGIN_FLOW
    {
        [DataMember]
        public ENABLE_DISABLE LOGIN_USING_EMAIL_PWD;

        [DataMember]
        public ENABLE_DISABLE LOGIN_USING_EMAIL_OTP;

        [DataMember]
        public ENABLE_DISABLE LOGIN_USING_PHONE_PWD;

        [DataMember]
        public ENABLE_DISABLE LOGIN_USING_PHONE_OTP;

        [DataMember]
        public ENABLE_DISABLE LOGIN_PIN;

        [DataMember]
        public int idleTmMin;

        [DataMember]
        public ENABLE_DISABLE TRANS_PIN;
    }

    /// <summary>
    /// IncrementBY is a long while Type and ManagerID are ints. Both password members are ordinary
    /// strings serialized like the rest.
    /// </summary>
    [DataContract]
    public class MT_IMPORT_EXPORT
    {
        [DataMember]
        public int Type;

        [DataMember]
        public int ManagerID;

        [DataMember]
        public string MTPassword;

        [DataMember]
        public string MTConfig;

        [DataMember]
        public string MTGroup;

        [DataMember]
        public long IncrementBY;

        [DataMember]
        public string ACPassword;
    }

    /// <summary>
    /// dtFrom and dtTo are strings, so their format must be agreed between caller and handler; this
    /// type neither parses nor checks them. Initial and MaxCount default to 0 when omitted.
    /// </summary>
    [DataContract]
    public class LogFilter_Param
    {
        [DataMember]
        public int Initial;

        [DataMember]
        public int MaxCount;

        [DataMember]
        public string Filter;

        [DataMember]
        public string dtFrom;

        [DataMember]
        public string dtTo;

        [DataMember]
        public LogItemSeverity oSeverity;
    }

    /// <summary>
    /// Count is a separate member and nothing ties it to lstLogs.Count. A response may carry, for
    /// example, Count 250 with 50 entries, so readers should not assume the two agree.
    /// </summary>
    [DataContract]
    public class LogInfo_ALL
    {
        [DataMember]
        public int Count;

        [DataMember]
        public List<LogInfo> lstLogs;
    }

    /// <summary>
    /// dtTime is already text here, unlike the DateTime of LogDB, so any formatting happens before
    /// this object is filled.
    /// </summary>
    [DataContract]
    public class LogInfo
    {
        [DataMember]public string dtTime;

        [DataMember]public string Log;

        [DataMember]
        public LogItemSeverity oSeverity;
    }

    /// <summary>
    /// dtTime is a DateTime. When written by DataContractJsonSerializer it goes out in the
    /// /Date(milliseconds)/ form rather than ISO text.
    /// </summary>
    [DataContract]
    public class LogDB
    {
        [DataMember]
        public DateTime dtTime;

        [DataMember]
        public Int64 User;

        [DataMember]
        public string Log;

        [DataMember]
        public LogSource Source;

        [DataMember]
        public LogItemSeverity oSeverity;
    }

    /// <summary>
    /// Same as LogDB except that Source is replaced by the five open strings of oFields.
    /// </summary>
    [DataContract]
    public class LogDB_BYID
    {
        [DataMember]
        public DateTime dtTime;

        [DataMember]
        public Int64 User;

        [DataMember]
        public string Log;

        [DataMember]
        public LogDB_Field oFields;

        [DataMember]
        public LogItemSeverity oSeverity;
    }

    [DataContract]
    public class LogDB_Field
    {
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
    }

    /// <summary>
    /// Pairs Key with five open string slots whose meaning is set by the code that reads them.
    /// </summary>
    [DataContract]
    public class MXGNx_IN_PARAM
    {
        [DataMember]
        public string Key;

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
    }

    /// <summary>
    /// Timestamp and Expiry share the TIMESTAMP_INFO shape. Profile here is an int, while the KYC
    /// contracts carry profile numbers as Int64.
    /// </summary>
    [DataContract]
    public class MXGNx_INFO
    {
        [DataMember]
        public string Key;

        [DataMember]
        public int MsgId;

        [DataMember]
        public int Profile;

        [DataMember]
        public MXGNx_TYPE oMsg;

        [DataMember]
        public string MessageText;

        [DataMember]
        public string MessageImage;

        [DataMember]
        public MXGNx_DISPLAY_TYPE oDisplayType;

        [DataMember]
        public TIMESTAMP_INFO Timestamp;

        [DataMember]
        public TIMESTAMP_INFO Expiry;

        [DataMember]
        public ENABLE_DISABLE ClientRead;

        [DataMember]
        public MXGNx_ACTIVE_STATUS Status;

        [DataMember]
        public int CreatedBy;
    }

    /// <summary>
    /// As with LogInfo_ALL, Count is not derived from lstMsgs, so the two can differ.
    /// </summary>
    [DataContract]
    public class MXGNx_INFO_ALL
    {
        [DataMember]
        public int Count;

        [DataMember]
        public List<MXGNx_INFO> lstMsgs;
    }

    [DataContract]
    public class MT_PARAM
    {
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
    }

    /// <summary>
    /// The account member is MTAccount here but MT4Account in MT_USER_INFO. JSON moved between the
    /// two types must rename that key or the value is lost.
    /// </summary>
    [DataContract]
    public class MT_USER_INFO_BASIC
    {
        [DataMember]
        public Int64 MTAccount;

        [DataMember]
        public int ManagerIndex;

        [DataMember]
        public string First;

        [DataMember]
        public string Last;

        [DataMember]
        public string EmailID;

        [DataMember]
        public string Phone;

        [DataMember]
        public string GroupName;
    }

    [DataContract]
    public class MT_USER_INFO
    {
        [DataMember]
        public Int64 MT4Account;

        [DataMember]
        public int ManagerIndex;

        [DataMember]
        public string First;

        [DataMember]
        public string Last;

        [DataMember]
        public string EmailID;

        [DataMember]
        public string Phone;

        [DataMember]
        public string Address;

        [DataMember]
        public string City;

        [DataMember]
        public string State;

        [DataMember]
        public string Country;

        [DataMember]
        public string ZipCode;

        [DataMember]
        public int Leverage;

        [DataMember]
        public string GroupName;

        [DataMember]
        public ENABLE_DISABLE oEnableTrade;

        [DataMember]
        public ENABLE_DISABLE oEnable;

        [DataMember]
        public ENABLE_DISABLE oReadOnly;

        [DataMember]
        public double Balance;

        [DataMember]
        public double Credit;

        [DataMember]
        public double Equity;

        [DataMember]
        public double Commission;

        [DataMember]
        public double Margin;

        [DataMember]
        public double Marginfree;

        [DataMember]
        public double Marginlevel;

        [DataMember]
        public Int64 Agent_Code;

        [DataMember]
        public string MemberSince;

        /// <summary>
        /// Timestamp_Str and the double Timestamp are separate members, and nothing here keeps them
        /// describing the same moment.
        /// </summary>
        [DataMember]
        public string Timestamp_Str;

        [DataMember]
        public double Timestamp;

        [DataMember]
        public string currency;

        [DataMember]
        public string Error_Msg;

        [DataMember]
        public string Comment;

        [DataMember]
        public int OpenTrades;

        [DataMember]
        public double RealizedPL;

        [DataMember]
        public double UnRealizedPL;

        [DataMember]
        public string Master_Pwd;

        [DataMember]
        public int UserColor;

        [DataMember]
        public string Investor_Pwd;

        [DataMember]
        public TIMESTAMP_INFO Subscribed;

        [DataMember]
        public TIMESTAMP_INFO LastLogin;
    }

    /// <summary>
    /// Depoist is the JSON key as spelled, so clients must use that exact spelling. ERR_COUNT and
    /// ERROR_MSG travel beside lstCLOSE, so a partial list can come back together with errors.
    /// </summary>
    [DataContract]
    public class CLOSED_ALL
    {
        [DataMember]
        public int ERR_COUNT;

        [DataMember]
        public string ERROR_MSG;

        [DataMember]
        public double Depoist;

        [DataMember]
        public double Withdraw;

        [DataMember]
        public double P_L;

        [DataMember]
        public List<CLOSED> lstCLOSE;
    }

    /// <summary>
    /// lstPos and lstPending share the MQ_OPEN_POS element type, so an entry's meaning depends on
    /// which list holds it. Either list may be null when omitted.
    /// </summary>
    [DataContract]
    public class MQ_OPEN_POS_INFO
    {
        [DataMember]
        public Int64 Acc;

        [DataMember]
        public double Bal;

        [DataMember]
        public double Eq;

        [DataMember]
        public double Cr;

        [DataMember]
        public double Mr;

        [DataMember]
        public double MrL;

        [DataMember]
        public double MrF;

        [DataMember]
        public List<MQ_OPEN_POS> lstPos;

        [DataMember]
        public List<MQ_OPEN_POS> lstPending;
    }
}
