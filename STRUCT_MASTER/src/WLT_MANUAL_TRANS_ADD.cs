/*
 * Serializable add request made of a Key, one WLT_MANUAL_TRANS and a free Tag string.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_TRANS_ADD
    {
        [DataMember]
        public string Key;

        [DataMember]
        public WLT_MANUAL_TRANS oTrans;
        [DataMember] 
        public string Tag;

    }
}
