/*
 * Serializable client view of one manual DEPT request, with the same members as
 * WLT_MANUAL_DEPT_REQ_ADM_GET but without Name and Email. Amount_Orig and ExchRate sit beside the
 * Amount inside oInfo, and this type does not compute one from another.
 */
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_DEPT_REQ_CLNT_GET
    {
        [DataMember]
        public int PayID;
        [DataMember]
        public WLT_MANUAL_DEPT_REQ oInfo;
        [DataMember]
        public WLT_DEPT_SOURCE_INITIAL oSrcInfo;
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public string Reference;
        [DataMember]
        public int LedgerID;
        [DataMember]
        public double Amount_Orig;
        [DataMember]
        public double ExchRate;

    }
}
