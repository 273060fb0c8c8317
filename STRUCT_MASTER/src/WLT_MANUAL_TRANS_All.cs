/*
 * Wraps a WLT_MANUAL_TRANS list with a Count and a double Pending, both set apart from the list
 * itself.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_TRANS_All
    {
        [DataMember]
        public int Count;
        [DataMember]
        public double Pending;
        [DataMember]
        public List<WLT_MANUAL_TRANS> oTrans;
    }
}
