/*
 * Serializable message pairing an Int64 manager number with a list of strings, both sent as data
 * members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MGR_ADD_GROUP
    {
        [DataMember]
        public Int64 Manager;
        [DataMember]
        public List<String> lstMgr;
    }
}
