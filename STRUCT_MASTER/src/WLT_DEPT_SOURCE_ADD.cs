/*
 * Serializable add request that pairs a Key string with one WLT_DEPT_SOURCE.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_DEPT_SOURCE_ADD
    {
        [DataMember]
        public string Key;
        [DataMember]
        public WLT_DEPT_SOURCE oSource;
    }
}
