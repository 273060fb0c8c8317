/*
 * Serializable pair of a boolean Key and a ReceiptInfo string, both sent as data members.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
        [DataContract]
        public class CMT_RECEIPT_VERIFY
        {
            [DataMember]
            public bool Key;
            [DataMember]
            public string ReceiptInfo;
        }

}
