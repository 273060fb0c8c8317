/*
 * Carries a list of CMT_BULK_ADM_FILE_INFO records beside a Count that is set separately from the
 * list's length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_ADM_FILE_INFO_ALL
    {
        [DataMember]
        public int Count;

        [DataMember]
        public List<CMT_BULK_ADM_FILE_INFO> lstBulkFiles;
    }
}
