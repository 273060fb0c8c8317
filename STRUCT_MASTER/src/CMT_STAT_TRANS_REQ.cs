/*
 * Serializable request holding an Account, a double Amt, a dtTime string and a CMT_TRANS_TYPE,
 * with dtTime's format set by the caller.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_STAT_TRANS_REQ
    {
        [DataMember]
        public string Account;

        [DataMember]
        public double Amt;

        [DataMember]
        public string dtTime;

        [DataMember]
        public CMT_TRANS_TYPE oTransType;
    }
}
