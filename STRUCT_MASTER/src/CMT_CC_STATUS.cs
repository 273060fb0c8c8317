/*
 * Data contract pairing a Key, an int Profile and a Cashcard string with a CMT_STATUS value. No
 * field is checked, so an unset Profile arrives as 0 and an unset string as null.
 */
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - UPD_USR_CC_STATUS
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CC_STATUS
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        [System.Runtime.Serialization.DataMember]
        public string Cashcard;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
    }
}
