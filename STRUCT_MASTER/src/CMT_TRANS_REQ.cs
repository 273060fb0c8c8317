/*
 * Serializable transaction request carrying a Key, ReceiptID and SenderID, Remarks, Amount and
 * Fee, a CMT_TRANS_TYPE, two integer fee settings and a CallBack string.
 */
using System;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_TRANS_REQ
    {
        [DataMember]
        public string Key;
        [DataMember]
        public string ReceiptID;
        [DataMember]
        public string SenderID;
        [DataMember]
        public string Remarks;
        [DataMember]
        public double Amount;
        [DataMember]
        public double Fee;
        [DataMember]
        public CMT_TRANS_TYPE Type;
        /// <summary>
        /// Fee_Source_Dest and Fee_Type are plain ints, so this type does not restrict them to any
        /// set of codes.
        /// </summary>
        [DataMember]
        public int Fee_Source_Dest;
        [DataMember]
        public int Fee_Type;
        [DataMember]
        public string CallBack;
    }

}
