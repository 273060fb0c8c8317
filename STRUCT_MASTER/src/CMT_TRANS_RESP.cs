/*
 * Serializable transaction result with two reference strings, a StructNxLib TIMESTAMP_INFO,
 * Amount, Fee, Fee_Type, a message and a 64-bit LedgerID.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_TRANS_RESP
    {
        [DataMember]
        public string TransRef;
        [DataMember]
        public string TransRefResp;
        [DataMember]
        public StructNxLib.TIMESTAMP_INFO oTransTime;
        [DataMember]
        public double Amount;
        [DataMember]
        public double Fee;
        [DataMember]
        public int Fee_Type;
        [DataMember]
        public string MSG;
        [DataMember]
        public long LedgerID;
    }
}
