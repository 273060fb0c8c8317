/*
 * Serializable admin filter holding a Key, three Reserve strings, a list of profile numbers, a
 * FILTER_TYPE with its Value, integer Initial and MaxCount values, and a dtFrom to dtTo range
 * given as strings that readers must parse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_ADM_FILTER_INFO
    {
        [DataMember]
        public string Key;
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;
        [DataMember]
        public List<int> lstProfile;
        [DataMember]
        public FILTER_TYPE oType;
        [DataMember]
        public string Value;
        [DataMember]
        public int Initial;
        [DataMember]
        public int MaxCount;
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;
    }
}
