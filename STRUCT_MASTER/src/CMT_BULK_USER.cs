/*
 * Serializable triple of a boolean Key, a UserID and a FileId.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_USER
    {
        [DataMember]
        public bool Key;
        [DataMember]
        public int UserID;
        [DataMember]
        public int FileId;
    }
}
