/*
 * Serializable reply holding an ERROR_MSG string and a list of MT_USER_INFO entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MT_USER_ALL
    {
        [DataMember]
        public string ERROR_MSG;
        [DataMember]
        public List<MT_USER_INFO> lstUsers;
    }
}
