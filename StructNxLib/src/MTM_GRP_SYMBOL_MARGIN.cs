/*
 * Serializable group-level margin message with MarginCall, StopOut and Perc_Money as ints, plus
 * two ENABLE_DISABLE switches; its StopOut holds only whole numbers, unlike the double in
 * MTM_GRP_ADD.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_SYMBOL_MARGIN
    {
        [DataMember]
        public string Group;
        [DataMember]
        public int MarginCall;
        [DataMember]
        public int StopOut;
        [DataMember]
        public int Perc_Money;
        [DataMember]
        public ENABLE_DISABLE CompensateNeg;
        [DataMember]
        public ENABLE_DISABLE WithdrawCredit;
    }
}
