/*
 * Wraps a list of per-user transaction rows in one serializable result. Each row pairs a Name and
 * Email string with a nested CMT_USER_TRANS record. The whole graph serializes together. With no
 * Order set on any DataMember, DataContractSerializer writes members alphabetically rather than in
 * declaration order.
 */
using StructNxLib;
using System.Collections.Generic;
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// V2_GET_ADM_USER_TRANSACTION
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_ADM_USER_TRANS_ALL
    {
        /// <summary>
        /// Count is a separate int set by whoever fills the object, so nothing here keeps it equal
        /// to lstLedger's length.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Count;
        [System.Runtime.Serialization.DataMember]
        public List<CMT_ADM_USER_TRANS> lstLedger;
    }

    [System.Runtime.Serialization.DataContract]
    public class CMT_ADM_USER_TRANS
    {
        [System.Runtime.Serialization.DataMember]
        public string Name;
        [System.Runtime.Serialization.DataMember]
        public string Email;
        /// <summary>
        /// Nested record; if never assigned it stays null and is written as null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_USER_TRANS oTrans;
    }
}
