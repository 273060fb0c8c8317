/*
 * Data contract carrying a card number and int pin together with a Profile_To int, an Account
 * string and a callback URL. Nothing here checks any of them.
 */
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - V2_UPD_USR_CC_REDEEM
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CC_REDEEM
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public string Cashcard;
        [System.Runtime.Serialization.DataMember]
        public int Pin;
        /// <summary>
        /// Profile_To is 0 when it is not supplied, which cannot be told apart from an explicit 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Profile_To;
        [System.Runtime.Serialization.DataMember]
        public string Account;
        [System.Runtime.Serialization.DataMember]
        public string Callback_URL;
    }
}
