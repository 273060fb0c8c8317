/*
 * Data contract holding only a Key string and a Cashcard string; both are null when they are
 * missing from incoming data.
 */
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - INS_USR_CC_AMTFRM_ACC
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CC_FILTER
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public string Cashcard;
    }
}
