/*
 * Holds several independent data contracts: a transaction row, an account balance snapshot, a user
 * status parameter, and the CMT_USER_ITC group with its record, listing, list item and status
 * shapes. Within the file only CMT_USER_ITC_GET_ALL refers to another of its classes, holding a
 * list of CMT_USER_ITC_GET. CMT_ADM_USER_TRANS embeds CMT_USER_TRANS. Each class serializes under
 * its own field names, so renaming a field changes the wire shape.
 */
using StructNxLib;
using System.Collections.Generic;
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// V2_GET_ADM_USER_TRANSACTION
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_TRANS
    {
        /// <summary>
        /// LedgerId is an int here, while the ledger fields of CMT_USER_ITC are longs.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int LedgerId;
        [System.Runtime.Serialization.DataMember]
        public int LoginId;
        [System.Runtime.Serialization.DataMember]
        public string Account; //V2_ADMIN
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        [System.Runtime.Serialization.DataMember]
        public CMT_SOURCE Source;
        /// <summary>
        /// Trans_type is typed CMT_TRANS_TYPE and Trans_Source CMT_DEBIT_CREDIT, the reverse of the
        /// pairing in CMT_USER_LEDGER_WISE.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_TRANS_TYPE Trans_type;
        /// <summary>
        /// Amount and Fee are independent doubles, and no net figure is derived here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public double Fee;
        [System.Runtime.Serialization.DataMember]
        public CMT_DEBIT_CREDIT Trans_Source;
        [System.Runtime.Serialization.DataMember]
        public string Reference;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Client;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Trans;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Admin;
        /// <summary>
        /// CreatedOn is text and is not parsed here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CreatedOn;
    }

    /// <summary>
    /// UPD_USER_ACCT_SNAPSHOT
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_ACCOUNT_SNAP
    {
        /// <summary>
        /// Profile and Account identify the snapshot; nothing here checks that they belong
        /// together.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        [System.Runtime.Serialization.DataMember]
        public string Account;
        /// <summary>
        /// Balance, Pending, Min and Max are independent doubles, and nothing here keeps Balance
        /// between Min and Max.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double Balance;
        [System.Runtime.Serialization.DataMember]
        public double Pending;
        [System.Runtime.Serialization.DataMember]
        public double Min;
        [System.Runtime.Serialization.DataMember]
        public double Max;
    }

    /// <summary>
    /// INS_ADM_USER_STATUS
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_PARAM_USER_STATUS
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        /// <summary>
        /// Status here is ENABLE_DISABLE, not CMT_STATUS as in the other status fields of this
        /// file.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ENABLE_DISABLE Status;
    }

    // SP = V2_GET_USER_ITC
    // HDR = dbo.[CMT_USER_ITC_HDR]
    /// <summary>
    /// CMT_USER_ITC
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_ITC
    {
        [System.Runtime.Serialization.DataMember]
        public int ProfileFrom;
        [System.Runtime.Serialization.DataMember]
        public int ProfileTo;
        /// <summary>
        /// LedgerFrom and LedgerTo are longs, unlike the int LedgerId of CMT_USER_TRANS.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long LedgerFrom;
        [System.Runtime.Serialization.DataMember]
        public long LedgerTo;
        /// <summary>
        /// Status is a CMT_STATUS that keeps its default when missing from incoming data.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        [System.Runtime.Serialization.DataMember]
        public TIMESTAMP_INFO oTimestamp;
    }

    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_ITC_GET_ALL
    {
        /// <summary>
        /// Count is set separately from lstLedger, and nothing keeps them equal.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Count;
        [System.Runtime.Serialization.DataMember]
        public List<CMT_USER_ITC_GET> lstLedger;
    }

    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_ITC_GET
    {
        /// <summary>
        /// prFrom and prTo are nested CMT_USER_SNAP objects that are null unless assigned.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_SNAP prFrom;
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_SNAP prTo;
        /// <summary>
        /// LedgerFrom here is a CMT_USER_SNAP object, not a long as in CMT_USER_ITC, so the two
        /// same-named fields cannot be copied directly.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_SNAP LedgerFrom;
        /// <summary>
        /// RefTo and RefFrom are two separate reference strings.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string RefTo;
        [System.Runtime.Serialization.DataMember]
        public string RefFrom;
        /// <summary>
        /// Amount is a double that is 0 when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public TIMESTAMP_INFO oTimestamp;
        
    }

    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_ITC_STATUS
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        /// <summary>
        /// LedgerTO and LedgerFROM are longs like CMT_USER_ITC's LedgerTo and LedgerFrom. Their
        /// names differ in case, and data contract names are case-sensitive, so they serialize
        /// under different names.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long LedgerTO;
        [System.Runtime.Serialization.DataMember]
        public long LedgerFROM;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
    }
}
