/*
 * Serializable message holding swap settings for one Grp and Symbol pair: a SWAP_MODE, long and
 * short values, two int counts and one double per weekday.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContract]
    public class MGR_GRP_SYMBOL_SWAP
    {
        [DataMember]
        public string Grp;
        [DataMember]
        public string Symbol;
        [DataMember]
        public SWAP_MODE oMode;
        [DataMember]
        public double Swap_LONG_Pos;
        [DataMember]
        public double Swap_SHORT_Pos;
        [DataMember]
        public int DayinYr;
        [DataMember]
        public int Holiday;
        /// <summary>
        /// Sunday_M through Saturday_M are seven separate members, not an array, so code that reads
        /// them by day index must map each day to its member by name.
        /// </summary>
        [DataMember]
        public double Sunday_M;
        [DataMember]
        public double Monday_M;
        [DataMember]
        public double Tuesday_M;
        [DataMember]
        public double Wednesday_M;
        [DataMember]
        public double Thursday_M;
        [DataMember]
        public double Friday_M;
        [DataMember]
        public double Saturday_M;

    }
}
