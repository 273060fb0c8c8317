/*
 * Declares the data contracts for currency rate sources, source status, per-source and master
 * currency pairs, base-currency bid/ask values and markups, plus the source-type enum. Every field
 * is a public DataMember with no Order set, so DataContractSerializer writes them in alphabetical
 * order rather than declaration order.
 */
using StructNxLib;
using System;
using System.Runtime.Serialization;

namespace CurrencyAPIRate
{
    [DataContract()]
    public class RATE_SOURCE
    {
        [DataMember]
        public Int32 CurrSourceID;
        [DataMember]
        public String URL;
        [DataMember]
        public String BASE;
        [DataMember]
        public Int32 PriorityId;
        [DataMember]
        public RATE_SOURCE_OPEN_EXCH oSourceType; //Source Type
        [DataMember]
        public Int32 RateID;
        [DataMember]
        public ENABLE_DISABLE oStatus;
        [DataMember]
        public String LastScan;



    }

    [DataContract()]
    public class RATE_SOURCE_STATUS
    {
        [DataMember]
        public String Key;
        [DataMember]
        public Int32 CurrSourceID;
        [DataMember]
        public ENABLE_DISABLE oStatus;
        
    }

    [DataContract()]
    public class RATE_SYMBOL
    {
        [DataMember]
        public Int32 SourceID;
        [DataMember]
        public String MasterPair;       
        [DataMember]
        public Double ExchRate;

    }



    
    [DataContract()]
    public class MASTER_SYMBOL
    {
        [DataMember]
        public String SourcePair;
        [DataMember]
        public String MasterPair;
        [DataMember]
        public Int32 Reverse;
        [DataMember]
        public Int32 SymbolID;
    }

    /// <summary>
    /// As a struct it is copied by value, and Double fields that are never assigned read as 0
    /// rather than null.
    /// </summary>
    [DataContract()]
    public struct BASE_CURR
    {
        [DataMember]
        public String Currency;
        [DataMember]
        public Double Base_USD_BID;
        [DataMember]
        public Double Base_USD_ASK;
        [DataMember]
        public Double Base_EUR_BID;
        [DataMember]
        public Double Base_EUR_ASK;
        [DataMember]
        public Double Base_GBP_ASK;
        [DataMember]
        public Double Base_GBP_BID;

    }

    [DataContract()]
    public struct BASE_CURR_MARKUP
    {
        [DataMember]
        public String Currency;
        [DataMember]
        public Double Markup_Bid;
        [DataMember]
        public Double Markup_ASK;
      

    }

    /// <summary>
    /// Only members marked EnumMember take part in serialization, and they are written by name; the
    /// declared values start at 1.
    /// </summary>
    [DataContract()]
    public enum RATE_SOURCE_OPEN_EXCH
    {
        [EnumMember]
        OPEN_EXCHANGE = 1,
        [EnumMember]
        EXCHANGE_RATE = 2
    }

    
}
