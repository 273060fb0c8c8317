/*
 * Serializable description of a manager: Int64 number, name, broker, mailbox and server, with
 * group names, MTM_GRP_ID pairs and a list of EN_MANAGER_RIGHT permissions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_INFO
    {
        [DataMember]
        public Int64 Manager;
        [DataMember]
        public String Name;
        [DataMember]
        public String BrokerName;
        [DataMember]
        public String MailBox;
        [DataMember]
        public String Server;

        [DataMember]
        public List<string> lstGrps;
        [DataMember]
        public List<MTM_GRP_ID> lstGrpID;
        [DataMember]
        public List<EN_MANAGER_RIGHT> lstPermit;
    }
}
