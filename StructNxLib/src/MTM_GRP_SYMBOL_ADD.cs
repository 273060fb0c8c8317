/*
 * Serializable request applying margin and stop-out settings and a list of per-symbol settings to
 * one group, without the currency and identity members that MTM_GRP_ADD carries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_SYMBOL_ADD
    {
        [DataMember]
        public string Group;
        [DataMember]
        public double Margin;
        [DataMember]
        public double StopOut;
        [DataMember]
        public EN_MARGIN_MODE MarginMode;
        
        [DataMember]
        public ENABLE_DISABLE SO_HEDGED;
        [DataMember]
        public ENABLE_DISABLE CO_NEG_BALANCE;
        [DataMember]
        public ENABLE_DISABLE WD_CREDIT;
        [DataMember]
        public EN_FREE_MARGIN_MODE oMarginFreeMode;
        [DataMember]
        public En_FREE_MARGIN_PROFIT_MODE oMarginFreeModePL;
        [DataMember]
        public EN_SO_MODE SoMode;
        /// <summary>
        /// A missing lstSymbols arrives as null, not as an empty list, after deserialization.
        /// </summary>
        [DataMember]
        public List<MTM_GRP_SYMBOL_INFO> lstSymbols;
    }
}
