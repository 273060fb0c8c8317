/*
 * Serializable user record keyed by an Int64 Ac, carrying mostly string members, an Int32 LE and
 * an EN_MARGIN_MODE Mode.
 */
using System;
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MTM_USERS
    {
        /// <summary>
        /// Member names are the serialized names, so short names such as Ac appear as written on
        /// the wire, and renaming any member changes the contract.
        /// </summary>
        [DataMember]
        public Int64 Ac;
        [DataMember]
        public String FN;
        [DataMember]
        public String LN; 
        [DataMember]
        public String GP;
        [DataMember]
        public String EL;
        [DataMember]
        public String PN;
        [DataMember]
        public String AD;
        [DataMember]
        public String CY;
        [DataMember]
        public String ST;
        [DataMember]
        public String CT;
        [DataMember]
        public String ZC;
        [DataMember]
        public Int32 LE;
        [DataMember]
        public String RT;
        [DataMember]
        public String LT;
        [DataMember]
        public String Server;
        [DataMember]
        public String Company;
        [DataMember]
        public String Type;
        [DataMember]
        public String RiskMgr;
        /// <summary>
        /// Margin is a string here, not a number, so any numeric use needs parsing first.
        /// </summary>
        [DataMember]
        public String Margin;
        [DataMember]
        public String Currency;
        [DataMember]
        public EN_MARGIN_MODE Mode;

        
    }
}
