/*
 * Serializable record of one trade line: account, LP_ID, symbol, group, prices, lot sizes, side
 * and open/close as enums, fees, and three Int64 identifiers for deal, position and order.
 */
using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MQ_POSITION
    {
        [DataMember]
        public Int64 Account;
        [DataMember]
        public Int32 LP_ID;
        [DataMember]
        public string Symbol;
        [DataMember]
        public string Comment;
        [DataMember]
        public string Group;
        [DataMember]
        public Double Profit;
        [DataMember]
        public Double StopLoss;
        [DataMember]
        public double TakeProfit;
        [DataMember]
        public Double Price;
        [DataMember]
        public double Lot;
        [DataMember]
        public double OPEN_FULL_LOT;
        /// <summary>
        /// oOpenClose and oBuy_Sell are enum typed, unlike the Int32 flags in the trade request and
        /// response messages.
        /// </summary>
        [DataMember]
        public OPEN_CLOSE oOpenClose;
        /// <summary>
        /// Ticket and CounterTicket are Int32 while Deal, Position and Order are Int64, so only the
        /// latter three can hold values beyond 2,147,483,647.
        /// </summary>
        [DataMember]
        public Int32 Ticket;
        [DataMember]
        public Int32 CounterTicket;
        [DataMember]
        public BUY_SELL oBuy_Sell;
        [DataMember]
        public TIMESTAMP_INFO uTimestamp;
        [DataMember]
        public double Commission;
        [DataMember]
        public double Taxes;
        [DataMember]
        public Int64 Deal;
        [DataMember]
        public Int64 Position;
        [DataMember]
        public Int64 Order;
        
    }
}
