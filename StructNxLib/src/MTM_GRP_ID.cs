/*
 * Serializable pairing of an int ID with a group name.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_ID
    {
        [DataMember]
        public int ID;

        [DataMember]
        public string Group;
    }
}
