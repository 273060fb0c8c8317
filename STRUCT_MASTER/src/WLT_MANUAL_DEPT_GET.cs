/*
 * Serializable read form that wraps one WLT_MANUAL_DEPT_REQ with an int LedgerID, a Reference and
 * a TIMESTAMP_INFO.
 */
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_DEPT_GET
    {
        [DataMember]
        public int LedgerID;
        [DataMember]
        public string Reference;
        [DataMember]
        public WLT_MANUAL_DEPT_REQ oReq;
        [DataMember]
        public TIMESTAMP_INFO oTransTm;

    }
}
