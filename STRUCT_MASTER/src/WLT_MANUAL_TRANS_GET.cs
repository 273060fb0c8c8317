/*
 * Serializable pairing of a UserID, Name and Email with one WLT_MANUAL_TRANS.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_TRANS_GET
    {
        [DataMember]
        public int UserID;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public WLT_MANUAL_TRANS oTransInfo;
    }
}
