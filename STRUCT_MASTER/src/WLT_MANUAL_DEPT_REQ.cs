/*
 * Serializable core of a manual DEPT request: RemarkID, UserID, DeptSrcID and Agent as ints, an
 * Amount, a StructNxLib STATUS, and UTR and Receipt strings.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_DEPT_REQ
    {
        [DataMember]
        public int RemarkID;
        [DataMember]
        public int UserID;
        [DataMember]
        public int DeptSrcID;
        [DataMember]
        public double Amount;
        [DataMember]
        public StructNxLib.STATUS Status;
        [DataMember]
        public string UTR;
        [DataMember]
        public string Receipt;
        [DataMember]
        public int Agent;

    }
}
