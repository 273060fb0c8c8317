/*
 * Serializable result record for one bulk payout line. It repeats the payee, amount, source and
 * Reserve members of CMT_BULK_PAYOUT_REQ and adds Reference, Trans_Status, RemarkID,
 * Reference_OUT, Receipt and CreatedOn.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_PAYOUT
    {
        [DataMember]
        public int PayoutID;
        [DataMember]
        public string Reference;
        [DataMember]
        public double Amount;
        [DataMember]
        public CMT_BULK_TRANS_SOURCE WDraw_Source;
        [DataMember]
        public WLT_TRANS_STATUS Trans_Status;
        [DataMember]
        public int RemarkID;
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
        [DataMember]
        public string Reference_OUT;
        [DataMember]
        public string Receipt;
        /// <summary>
        /// CreatedOn is a string, not a date type, so its format is whatever the sender writes and
        /// readers must parse it themselves.
        /// </summary>
        [DataMember]
        public string CreatedOn;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
    }
}
