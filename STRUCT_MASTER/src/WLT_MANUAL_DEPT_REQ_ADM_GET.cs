/*
 * Serializable admin view of one manual DEPT request, holding PayID, the short
 * WLT_DEPT_SOURCE_INITIAL, the WLT_MANUAL_DEPT_REQ, a timestamp, Reference, LedgerID, Amount_Orig
 * and ExchRate. It matches WLT_MANUAL_DEPT_REQ_CLNT_GET plus Name and Email.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_DEPT_REQ_ADM_GET
    {
        [DataMember]
        public int PayID;
        [DataMember]
        public WLT_DEPT_SOURCE_INITIAL oSrcInfo;
        [DataMember]
        public WLT_MANUAL_DEPT_REQ oInfo;
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public string Reference;
        [DataMember]
        public int LedgerID;
        [DataMember]
        public double Amount_Orig;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public double ExchRate;


    }
}
