/*
 * Serializable record that ties a Profile number and an Email to an Account string in a given
 * Currency.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_RECEIPT_ACCOUNT
    {
        [DataMember]
        public int Profile;
        [DataMember]
        public string Email;
        [DataMember]
        public string Currency;
        [DataMember]
        public string Account;
    }
}
