/*
 * Serializable add request that pairs a Key with one WLT_MANUAL_DEPT_REQ.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_DEPT_REQ_ADD
    {
        [DataMember]
        public string Key;

        [DataMember]
        public WLT_MANUAL_DEPT_REQ oReq;
    }
}
