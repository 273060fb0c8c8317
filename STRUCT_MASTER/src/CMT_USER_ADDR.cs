/*
 * Address contract keyed by an int LoginID, with every address part held as an unvalidated string.
 * Zipcode is text, so a code such as 01234 keeps its leading 0.
 */
using System.Web;

namespace STRUCT_MASTER
{
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_ADDR
    {
         [System.Runtime.Serialization.DataMember]
        public int LoginID;
        [System.Runtime.Serialization.DataMember]
        public string Address;
        [System.Runtime.Serialization.DataMember]
        public string City;
        [System.Runtime.Serialization.DataMember]
        public string State;
        [System.Runtime.Serialization.DataMember]
        public string Zipcode;
        [System.Runtime.Serialization.DataMember]
        public string Country;
    }
}
