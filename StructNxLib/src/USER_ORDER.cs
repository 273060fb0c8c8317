/*
 * Serializable record of one order for an account: long identifiers, amount, prices, volume and
 * filled volume, side as OrderType, plus string timestamps and state.
 */
using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public  class USER_ORDER
    {
        [DataMember]
        public Double Amount;

        [DataMember]
        public String Timestamp;

        [DataMember]
        public String Comment;

        [DataMember]
        public long OrderID;

        [DataMember]
        public long PosID;

        [DataMember]
        public long Account;

        [DataMember]
        public double SL;

        [DataMember]
        public Double TP;

        [DataMember]
        public string Symbol;

        [DataMember]
        public double Price;

        [DataMember]
        public double Volume;

        [DataMember]
        public double VolumeFill;

        /// <summary>
        /// Buy_Sell has type OrderType, not the BUY_SELL enum used by OPENED and MQ_POSITION, so
        /// converting between them needs an explicit mapping.
        /// </summary>
        [DataMember]
        public OrderType Buy_Sell;

        [DataMember]
        public string Time;
        
        [DataMember]
        public string State;
    }
}
