/*
 * Holds accounts in two forms: an untyped ArrayList, whose elements serialize as object, and a
 * single Accounts string.
 */
using System.Runtime.Serialization;
using System.Collections;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_WLT_CURR_ALL
    {
        [DataMember]
        public ArrayList arrAccount;
        [DataMember]
        public string Accounts;
    }
}
