/*
 * Serializable message holding two Int64 manager numbers, a list of group strings and a list of
 * EN_MANAGER_RIGHT values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MGR_ADD_PERMIT
    {
        [DataMember]
        public Int64 Manager;
        [DataMember]
        public Int64 ManagerRef;
        [DataMember]
        public List<String> lstGrp;
        [DataMember]
        public List<EN_MANAGER_RIGHT> lstRight;
    }
}
