/*
 * Serializable pair of a boolean Key and a UserID.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_FILE_BYUSER
    {
        [DataMember]
        public bool Key;
        [DataMember]
        public int UserID;
    }
}
