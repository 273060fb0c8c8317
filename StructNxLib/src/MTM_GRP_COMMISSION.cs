/*
 * Serializable description of one named commission rule: symbol, turnover currency, enum settings
 * for type, range, charge and modes, and a list of MTM_GRP_COMM_TIER tiers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_COMMISSION
    {

        [DataMember]
        public string Name;

        [DataMember]
        public string Desc;

        [DataMember]
        public string Symbol;

        [DataMember]
        public String TurnoverCurr;

        [DataMember]
        public EN_GRP_COMMISSION CommType;

        [DataMember]
        public EN_GRP_COMM_RANGE Range;

        [DataMember]
        public EN_GRP_COMM_CHARGE Charge;

        [DataMember]
        public EN_COMM_MODE_ACTION Mode_Action;

        [DataMember]
        public EN_COMM_MODE_ENTRY Mode_Entry;

        [DataMember]
        public EN_COMM_MODE_PROFIT Mode_Profit;

        /// <summary>
        /// Mode_Charge shares the EN_GRP_COMM_CHARGE type with Charge, but each is its own member
        /// and is serialized separately.
        /// </summary>
        [DataMember]
        public EN_GRP_COMM_CHARGE Mode_Charge;

        [DataMember]
        public List<MTM_GRP_COMM_TIER> lstCommTier;
    }
}
