/*
 * Serializable per-symbol message for one group with int spread, balance and margin values and
 * four ENABLE_DISABLE toggles.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_SYMBOL_SPREAD
    {
        [DataMember]
        public string Group;

        [DataMember]
        public string Symbol;

        /// <summary>
        /// All five numeric members are int, so a value such as 1.5 cannot be carried and would
        /// have to be rounded before it is set.
        /// </summary>
        [DataMember]
        public int SpreadDiff;

        [DataMember]
        public int BalanceDiff;

        [DataMember]
        public int InitialMargin;

        [DataMember]
        public int HedgedMargin;

        [DataMember]
        public int MaintainMargin;

        [DataMember]
        public ENABLE_DISABLE DefaultSetting;

        [DataMember]
        public ENABLE_DISABLE Calc_Hedge;

        [DataMember]
        public ENABLE_DISABLE Excl_long_pl;

        [DataMember]
        public ENABLE_DISABLE ReCalc_Margin;

    }
}
