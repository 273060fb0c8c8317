/*
 * Serializable receipt update for the entry identified by PayID, holding an Amount, a Reference,
 * an ENABLE_DISABLE Waive_Fee switch, a StructNxLib STATUS, an AgentID and a Profile, plus the
 * Key.
 */
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_UPD_RECEIPT
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int PayID;

        [DataMember]
        public double Amount;
        [DataMember]
        public string Reference;
        [DataMember]
        public ENABLE_DISABLE Waive_Fee;

        [DataMember]
        public STATUS Status;
        [DataMember]
        public int AgentID;
        [DataMember]
        public int Profile;

    }
}
