/*
 * Serializable tier of a commission rule, giving From and To bounds, a commission value, Min and
 * Max, an enum mode and volume type, and a currency.
 */
using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract] 
    public class MTM_GRP_COMM_TIER
    {
        [DataMember]
        public double From;
        [DataMember]
        public double To;
        [DataMember]
        public double Commisison;
        [DataMember]
        public double Min;
        [DataMember]
        public double Max;

        [DataMember]
        public EN_COMM_MODE Mode;

        [DataMember]
        public EN_COMM_VOL_TYPE Type;

        [DataMember]
        public string Currency;
    }
}
