/*
 * Serializable parameter set that pairs a boolean Key and a UserID with a CMT_BULK_STATUS value
 * and a FileID.
 */
using System.Runtime.Serialization;


namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_FILE_STAT_PARAM
    {
        [DataMember]
        public bool Key;
        [DataMember]
        public int UserID;
        [DataMember]
        public CMT_BULK_STATUS Status;
        [DataMember]
        public int FileID;
    }
}
