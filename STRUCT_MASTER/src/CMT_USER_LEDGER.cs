/*
 * Flat ledger row that combines transaction figures, balance values and the owner's contact
 * details in one object, so a reader needs no nested lookups. Every value is as set by whoever
 * filled it.
 */
using System.Web;

namespace STRUCT_MASTER
{
    // SELECT * FROM dbo.GET_USER_LEDGER(@oRep)
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_LEDGER
    {
        /// <summary>
        /// LedgerId is an int here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int LedgerId;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        /// <summary>
        /// Amount, Fee, Balance and Pending are independent doubles, and nothing here derives
        /// Balance from Amount or Fee.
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
        public string Remarks_Trans;
        [System.Runtime.Serialization.DataMember]
        public string Remarks_Client;
        /// <summary>
        /// CreatedOn is text, so sorting on it orders by characters and not by time unless the
        /// format happens to sort that way.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CreatedOn;
        
        [System.Runtime.Serialization.DataMember]
        public double Balance;
        [System.Runtime.Serialization.DataMember]
        public double Pending;

        /// <summary>
        /// Phone, Name and Email are copied into each row, so rows for one owner repeat them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Phone;
        [System.Runtime.Serialization.DataMember]
        public string Name;
        [System.Runtime.Serialization.DataMember]
        public string Email;
    }
}
