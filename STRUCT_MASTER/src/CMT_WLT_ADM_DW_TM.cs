/*
 * Serializable pairing of a TIMESTAMP_INFO with one CMT_WLT_ADM_DW summary.
 */
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_WLT_ADM_DW_TM
    {
        [DataMember]
        public TIMESTAMP_INFO oTm;
        [DataMember]
        public CMT_WLT_ADM_DW oWLTSmr;
    }
}
