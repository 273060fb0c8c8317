/*
 * Serializable request wrapping one MTM_GRP_COMMISSION with a target group and an int Edit_Add
 * code.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_COMMISSION_ADD
    {
        [DataMember]
        public string Group;

        [DataMember]
        public int Edit_Add;

        [DataMember]
        public MTM_GRP_COMMISSION oGrpComm;
    }
}
