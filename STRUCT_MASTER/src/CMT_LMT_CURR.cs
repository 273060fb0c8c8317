/*
 * Pairs a CMT_ADM_LMT value with two doubles; both doubles default to 0 when absent, and nothing
 * here relates them to Lmt_Stat.
 */
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - V2_GET_USR_OTP
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_LMT_CURR
    {
        [System.Runtime.Serialization.DataMember]
        public CMT_ADM_LMT Lmt_Stat;
        [System.Runtime.Serialization.DataMember]
        public double Curr_Daily;
        [System.Runtime.Serialization.DataMember]
        public double Curr_Overall;
    }
}
