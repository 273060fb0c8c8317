/*
 * Serializable input for a single bulk payout entry, holding payee name, email and phone, an
 * amount, a CMT_BULK_TRANS_SOURCE and eight string slots, Reserve1 to Reserve8.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_PAYOUT_REQ
    {
        [DataMember]
        public int PayoutID;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public double Amount;
        [DataMember]
        public CMT_BULK_TRANS_SOURCE WDraw_Source;
        /// <summary>
        /// The Reserve fields have no typed meaning here, so their contents are fixed only by
        /// whoever fills and reads them.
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
        [DataMember]
        public string Reserve8;


    }
}
