/*
 * Data contract pairing a Key and Cashcard string with an int Pin; a missing Pin deserializes as
 * 0, and leading zeros are lost.
 */
using System.Web;

namespace STRUCT_MASTER
{
    // WORK - UPD_USR_CC_PIN_CHNG
    [System.Runtime.Serialization.DataContract]
    public class CMT_CC_PIN_CHNG
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public string Cashcard;
        [System.Runtime.Serialization.DataMember]
        public int Pin;
    }
}
