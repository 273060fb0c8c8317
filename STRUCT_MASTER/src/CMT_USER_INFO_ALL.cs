/*
 * Result set of CMT_USER_INFO rows with several counters alongside. Each counter is a separate int
 * set by whoever fills the object, so none is computed from lstUserInfo, and nothing keeps them
 * consistent with one another.
 */
using System.Collections.Generic;
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// CMT_USER_INFO_ALL
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_INFO_ALL
    {
        /// <summary>
        /// Count may differ from lstUserInfo.Count, so read each from its own field.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Count;
        [System.Runtime.Serialization.DataMember]
        public int TotalPending;
        [System.Runtime.Serialization.DataMember]
        public int TotalApprove;
        [System.Runtime.Serialization.DataMember]
        public int TotalRejected;
        [System.Runtime.Serialization.DataMember]
        public int TotalTrans;
        [System.Runtime.Serialization.DataMember]
        public int SerCount;
        [System.Runtime.Serialization.DataMember]
        public List<CMT_USER_INFO> lstUserInfo;
    }
}
