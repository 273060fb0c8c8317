/*
 * Serializable request naming a group and a commission, both as plain strings.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_COMMISSION_DEL
    {
        [DataMember]
        public string Group;

        [DataMember]
        public string Comm;
    }
}
