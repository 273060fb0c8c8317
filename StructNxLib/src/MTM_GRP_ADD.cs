/*
 * Serializable request to create a group: name, type, an Int64 admin login, a reference group,
 * currency and margin settings, plus lists of per-symbol settings and commissions.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_ADD
    {
        [DataMember]
        public string Group;
        [DataMember]
        public int  GroupType;
        [DataMember]
        public long Login_ADM;
        [DataMember]
        public string GroupRef;
        [DataMember]
        public string Currency;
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
        /// Both lists deserialize as null when absent from the payload, because the serializer runs
        /// no constructors or field initializers; check them before iterating.
        /// </summary>
        [DataMember]
        public List<MTM_GRP_SYMBOL_INFO> lstSymbols ;
        [DataMember]
        public List<MTM_GRP_COMMISSION> lstGrpComm;
    }
}
