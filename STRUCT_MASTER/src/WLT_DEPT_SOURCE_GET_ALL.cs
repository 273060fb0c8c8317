/*
 * Carries a list of WLT_DEPT_SOURCE_GET items with a Count that is set separately from the list's
 * length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_DEPT_SOURCE_GET_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<WLT_DEPT_SOURCE_GET> lstGet;
    }
}
