/*
 * Serializable read form of a WLT_DEPT_SOURCE that adds its DeptSrcID, a TIMESTAMP_INFO and a
 * StructNxLib STATUS.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_DEPT_SOURCE_GET
    {
        [DataMember]
        public int DeptSrcID;
        [DataMember]
        public WLT_DEPT_SOURCE oSource;
        [DataMember]
        public TIMESTAMP_INFO Tm;
        [DataMember]
        public STATUS oStatus;
    }
}
