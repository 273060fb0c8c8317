/*
 * Serializable records with no logic: a queue item whose untyped payload is picked by its Type, a
 * user's account figures with a timestamped wrapper, and a set of calculation times. Each member's
 * wire name is its field name, so renaming one breaks payloads written under the old name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace StructCRMLib
{
    /// <summary>
    /// Whatever runtime type goes into Data must be known to DataContractSerializer, for example
    /// through KnownType, or serializing this object fails.
    /// </summary>
    [DataContract]
    public class ADL_DB_CFG
    {
        [DataMember]
        public AFL_DB_TYPE Type;
        /// <summary>
        /// Payload of the queued item; its kind depends on Type (an AFL_USER_EARN for
        /// COMMISSION_AFFILIATE), so the consumer casts it back.
        /// </summary>
        [DataMember]
        public object Data;
    }

    [DataContract]
    public class CMT_USER_STAT
    {
        [DataMember]
        public double Dept;
        [DataMember]
        public double Lot;
        [DataMember]
        public double NetPL;
        [DataMember]
        public double WDraw;
        [DataMember]
        public double Loss;
        [DataMember]
        public long Account;
        [DataMember]
        public long Profile;
        [DataMember]
        public double Profit;
        [DataMember]
        public double Bal;
        [DataMember]
        public double Equ;
    }

    [DataContract]
    public class CMT_USER_STAT_TM
    {
        [DataMember]
        public CMT_USER_STAT oStat;
        [DataMember]
        public DateTime dtTm;
    }

    [DataContract]
    public class STAT_CALC_TM
    {
        [DataMember]
        public DateTime dtCalc;
        [DataMember]
        public int Duration_Min;
        [DataMember]
        public int Adjustment;
        [DataMember]
        public DateTime dtWeekly;
        [DataMember]
        public DateTime dtMonthly;
        [DataMember]
        public DateTime dtDaily;
    }
}
