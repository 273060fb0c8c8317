/*
 * Serializable summary of an existing group, with server, company, digit count, currency, the same
 * margin and stop-out settings as MTM_GRP_ADD, and its symbol and commission lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_BRIEF
    {
        [DataMember]
        public string Group;

        [DataMember]
        public string Server;

        [DataMember]
        public string Company;

        [DataMember]
        public int Digit;

        [DataMember]
        public string Currency;

        [DataMember]
        public EN_MARGIN_MODE MarginMode;

        [DataMember]
        public EN_SO_MODE SoMode;

        [DataMember]
        public double Margin;

        [DataMember]
        public double StopOut;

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
        public List<MTM_GRP_SYMBOL_INFO> lstSymbols;

        /// <summary>
        /// The commission list is named lstCommission here but lstGrpComm in MTM_GRP_ADD, so
        /// copying between the two types must map these members by hand.
        /// </summary>
        [DataMember]
        public List<MTM_GRP_COMMISSION> lstCommission;
        
    }
}
