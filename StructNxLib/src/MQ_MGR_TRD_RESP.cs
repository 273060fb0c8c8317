/*
 * Serializable reply to a trade request. It repeats the account, manager index, symbol and side,
 * and adds order, deal and position numbers, profit, volume, price and an ERR_MSG string.
 */
using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MQ_MGR_TRD_RESP
    {
        [DataMember]
        public Int64 MT4Account;
        [DataMember]
        public Int32 Manager_Index;
        /// <summary>
        /// OrderId is Int32 while DealId and PositionId are Int64, so an order number above
        /// 2,147,483,647 fails to deserialize into this member.
        /// </summary>
        [DataMember]
        public Int32 OrderId;
        [DataMember]
        public Int64 DealId;
        [DataMember]
        public Int64 PositionId;
        [DataMember]
        public Int32 oBSFlag;
        [DataMember]
        public string Symbol;
        [DataMember]
        public Double PL;
        [DataMember]
        public string Comment;
        [DataMember]
        public string ERR_MSG;
        [DataMember]
        public Double Volume;
        [DataMember]
        public Double OrderPrice;
        [DataMember]
        public Double LastTimeStamp;
        [DataMember]
        public string OpenTime;
    }
}
