/*
 * Serializable validation result made of a Valid flag, an ERR_MSG string and Daily and Overall
 * double figures.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_TRANS_LIMIT_VALIDATE
    {
        [DataMember]
        public bool Valid;
        [DataMember]
        public string ERR_MSG;
        [DataMember]
        public double Daily;
        [DataMember]
        public double Overall;
    }
}
