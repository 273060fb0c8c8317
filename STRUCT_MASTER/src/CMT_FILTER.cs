/*
 * Generic filter contract that combines a Key, a status, a free-text Value with a CMT_FILTER_TYPE
 * selector, a date range and two counts.
 */
using System.Web;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - Common For Filter
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_FILTER
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        [System.Runtime.Serialization.DataMember]
        public string Value;
        [System.Runtime.Serialization.DataMember]
        public CMT_FILTER_TYPE oFilter;
        /// <summary>
        /// dtFrom and dtTo are strings, so this contract enforces no date format and no ordering
        /// between them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string dtFrom;
        [System.Runtime.Serialization.DataMember]
        public string dtTo;
        /// <summary>
        /// Initial and MaxCount default to 0 when they are not sent, and no range is checked here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Initial;
        [System.Runtime.Serialization.DataMember]
        public int MaxCount;
    }
}
