/*
 * Defines two serializable types. OPENED_ALL wraps an ERROR_MSG, a P_L double and a list of OPENED
 * entries. Each OPENED describes one open trade with identifiers, account, symbol, side, lot,
 * prices, times, fees and profit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class OPENED_ALL
    {
        [DataMember]
        public string ERROR_MSG;
        [DataMember]
        public double  P_L;
        [DataMember]
        public List<OPENED> lstOPEN;
    }
    [DataContract]
    public class OPENED
    {
        /// <summary>
        /// Ticket, Deal, OrderId and Position are Int32 here but Int64 in MQ_POSITION, so values
        /// above 2,147,483,647 cannot be carried in this type.
        /// </summary>
        [DataMember]
        public Int32 Ticket;
        [DataMember]
        public Int32 Deal;
        [DataMember]
        public Int32 OrderId;
        [DataMember]
        public Int32 Position;
        [DataMember]
        public Int32 ManagerIndex;
        [DataMember]
        public Int32 MT4_MT5;
        [DataMember]
        public Int64 MT4Account;
        [DataMember]
        public string Symbol;
        [DataMember]
        public BUY_SELL BUY_SELL;
        [DataMember]
        public double Lot;
        [DataMember]
        public double Open_Price;
        [DataMember]
        public string Open_Time;
        [DataMember]
        public string Modified;
        [DataMember]
        public string Comment;
        [DataMember]
        public double Stop_Loss;
        [DataMember]
        public double Target_Price;
        /// <summary>
        /// Open_Time is a string and Open_Time_Sec an Int32, and the two are sent side by side.
        /// </summary>
        [DataMember]
        public Int32 Open_Time_Sec;
        [DataMember]
        public double Profit;
        [DataMember]
        public double Taxes;
        [DataMember]
        public double Swap;
        [DataMember]
        public double Commission;

    }
}
