/*
 * Reduced user record holding an int LoginID and ReferBy with Name and Email strings; Name is one
 * string rather than separate first and last parts.
 */
using System.Web;

namespace STRUCT_MASTER
{
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_INFO_SNAP
    {
        [System.Runtime.Serialization.DataMember]
        public int LoginID;
        [System.Runtime.Serialization.DataMember]
        public string Name;
        [System.Runtime.Serialization.DataMember]
        public string Email;
        [System.Runtime.Serialization.DataMember]
        public int ReferBy;
    }
}
