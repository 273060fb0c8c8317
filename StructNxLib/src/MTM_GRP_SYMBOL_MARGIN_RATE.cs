/*
 * Serializable set of margin rates for one group and symbol. It holds Liquidity_M, Currency_M and
 * sixteen doubles, eight INITIAL_ and eight MAINTAIN_, with each prefix paired with MK, LM, ST and
 * SL and a _B or _S suffix.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_SYMBOL_MARGIN_RATE
    {
        [DataMember]
        public string Group;
        [DataMember]
        public string Symbol;
        [DataMember]
        public double Liquidity_M;
        [DataMember]
        public double Currency_M;
        [DataMember]
        public double INITIAL_MK_B;
        [DataMember]
        public double INITIAL_LM_B;
        [DataMember]
        public double INITIAL_ST_B;
        [DataMember]
        public double INITIAL_SL_B;
        [DataMember]
        public double INITIAL_MK_S;
        [DataMember]
        public double INITIAL_LM_S;
        [DataMember]
        public double INITIAL_ST_S;
        [DataMember]
        public double INITIAL_SL_S;

        /// <summary>
        /// The MAINTAIN_ members mirror the INITIAL_ ones one for one. Both sets carry the same
        /// names as in MTM_GRP_SYMBOL_INFO, so values can be copied member by member.
        /// </summary>
        [DataMember]
        public double MAINTAIN_MK_B;
        [DataMember]
        public double MAINTAIN_LM_B;
        [DataMember]
        public double MAINTAIN_ST_B;
        [DataMember]
        public double MAINTAIN_SL_B;
        [DataMember]
        public double MAINTAIN_MK_S;
        [DataMember]
        public double MAINTAIN_LM_S;
        [DataMember]
        public double MAINTAIN_ST_S;
        [DataMember]
        public double MAINTAIN_SL_S;
    }
}
