/*
 * Contact contract holding an int LoginID with Email and Phone strings. Phone is text, so
 * formatting such as a leading plus sign or zeros is kept.
 */
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// CMT_USER_CONTACT
    /// </summary>
     [System.Runtime.Serialization.DataContract]
    public class CMT_USER_CONTACT
    {
         [System.Runtime.Serialization.DataMember]
         public int LoginID;

         [System.Runtime.Serialization.DataMember]
         public string Email;

         [System.Runtime.Serialization.DataMember]
         public string Phone;
    }
}
