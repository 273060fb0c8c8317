/*
 * Carries a list of WLT_MANUAL_DEPT_REQ_ADM_GET items with a Count kept apart from the list's
 * length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_DEPT_REQ_ADM_GET_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<WLT_MANUAL_DEPT_REQ_ADM_GET> lstReq;
    }
}
