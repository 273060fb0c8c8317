/*
 * Flat per-ledger row carrying the owner's identity, status, source, transaction classification,
 * money figures, three remark strings and a creation time as text. Its fields match CMT_USER_TRANS
 * in this namespace, plus inline Name and Email.
 */
using StructNxLib;
using System.Linq;
using System.Web;
namespace STRUCT_MASTER
{
    // select * from dbo.GET_USER_LEDGER_WISE
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_LEDGER_WISE
    {
        /// <summary>
        /// LedgerId and LoginId are ints that are 0 when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int LedgerId;
        [System.Runtime.Serialization.DataMember]
        public int LoginId;
        [System.Runtime.Serialization.DataMember]
        public string Name;
        [System.Runtime.Serialization.DataMember]
        public string Email;
        [System.Runtime.Serialization.DataMember]
        public string Account;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        [System.Runtime.Serialization.DataMember]
        public CMT_SOURCE Source;
        /// <summary>
        /// Trans_Source holds the CMT_TRANS_TYPE value and Trans_type the CMT_DEBIT_CREDIT value,
        /// the reverse of CMT_USER_TRANS. Copying between the two must go by type, not by field
        /// name.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_TRANS_TYPE Trans_Source;
        /// <summary>
        /// Amount and Fee are separate doubles, and no total is derived here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public double Fee;
        [System.Runtime.Serialization.DataMember]
        public CMT_DEBIT_CREDIT Trans_type;
        [System.Runtime.Serialization.DataMember]
        public string Reference;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Client;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Trans;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Admin;
        /// <summary>
        /// CreatedOn is text and is not parsed or checked.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CreatedOn;
    }
}
