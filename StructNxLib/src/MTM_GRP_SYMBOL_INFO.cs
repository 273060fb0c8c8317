/*
 * Serializable per-symbol settings inside a group: spreads, trade and execution modes, volume
 * limits, order flag lists, stop and freeze levels, margin values, swap values, and sixteen
 * initial and maintenance rate doubles. Smaller messages split the same symbol data.
 * MTM_GRP_SYMBOL_MARGIN_RATE repeats Liquidity_M, Currency_M and every INITIAL_ and MAINTAIN_
 * member under the same names, and MGR_GRP_SYMBOL_SWAP holds swap settings as doubles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_GRP_SYMBOL_INFO
    {
        [DataMember]
        public string Symbol;

        [DataMember]
        public int SpreadDiff;

        [DataMember]
        public int SpreadDiffBal;

        [DataMember]
        public EnTradeMode TradeMode;

        [DataMember]
        public int MarginLmt;

        /// <summary>
        /// The volume members are Int64 and cannot hold fractions; casting 0.01 to long gives 0.
        /// </summary>
        [DataMember]
        public Int64 VolLimit;

        [DataMember]
        public Int64 VolMax;

        [DataMember]
        public Int64 VolMin;

        [DataMember]
        public Int64 VolStep;

        [DataMember]
        public EN_EXECUTION_MODE ExecMode;

        /// <summary>
        /// The three flag members are lists of enum values, one element per flag, not a combined
        /// bit mask. A null list and an empty list stay distinct after deserialization.
        /// </summary>
        [DataMember]
        public List<EnExpirationFlags> expireFlags;

        [DataMember]
        public List<EnFillingFlags> fillFlag;

        [DataMember]
        public List<EnOrderFlags> ordFlag;

        [DataMember]
        public Int32  StopsLevel;

        [DataMember]
        public Int32 FreezeLevel;
        
        [DataMember]
        public Int64 MarginHedged;
        
        [DataMember]
        public Int64 MarginInitial;
        
        [DataMember]
        public Int64 MarginMaintenance;
        
        [DataMember]
        public Int64 MarginRateCurrency;
        
        [DataMember]
        public Int64 MarginRateInitial;
        
        [DataMember]
        public Int64 MarginRateLiquidity;

        /// <summary>
        /// SwapMode has type EnSwapMode, a different type from the SWAP_MODE in
        /// MGR_GRP_SYMBOL_SWAP. The swap amounts here are Int64 where that message uses doubles, so
        /// (long)2.5 yields 2.
        /// </summary>
        [DataMember]
        public EnSwapMode SwapMode;
        [DataMember]
        public Int64 Swap_Long;
        [DataMember]
        public Int64 Swap_Short;
        [DataMember]
        public Int64 Swap_Sunday;
        [DataMember]
        public Int64 Swap_Monday;
        [DataMember]
        public Int64 Swap_Tuesday;
        [DataMember]
        public Int64 Swap_Wednesday;
        [DataMember]
        public Int64 Swap_Thursday;
        [DataMember]
        public Int64 Swap_Friday;
        [DataMember]
        public Int64 Swap_Saturday;
        [DataMember]
        public Int64 SwapYrDay;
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
