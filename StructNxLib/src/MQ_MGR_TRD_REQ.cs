/*
 * Serializable trade request keyed by an Int64 MT4Account, carrying order, ticket and manager
 * numbers as Int32 codes plus symbol, comment, volume and five other doubles.
 */
using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MQ_MGR_TRD_REQ
    {
        [DataMember]
        public Int64 MT4Account;
        [DataMember]
        public Int32 oOrderExec;
        [DataMember]
        public Int32 CounterTicket;
        [DataMember]
        public Int32 ManagerIndex;
        /// <summary>
        /// OPEN_CLOSE and oBSFlag are plain Int32 here, while MQ_POSITION uses the OPEN_CLOSE and
        /// BUY_SELL enums, so moving values between the two needs a cast.
        /// </summary>
        [DataMember]
        public Int32 OPEN_CLOSE;
        [DataMember]
        public Int32 oBSFlag;
        [DataMember]
        public string Symbol;
        [DataMember]
        public string Comment;
        [DataMember]
        public double Volumne;
        [DataMember]
        public double OrderPrice;
        [DataMember]
        public double StopLoss;
        [DataMember]
        public double StopLimit;
        [DataMember]
        public double TargetPrice;
        [DataMember]
        public double Timestamp;
    }
}
