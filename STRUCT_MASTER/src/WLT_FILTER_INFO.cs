/*
 * Filter contract that shares the Key, Value, filter type, date and count fields of CMT_FILTER but
 * has no status field. It adds three reserve strings, a CMT_TRANS_TYPE selector, a callback URL
 * and a CreatedBy id. No field is validated.
 */
using System.Web;
namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - GET_FILTERED_LEDGER
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class WLT_FILTER_INFO
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        /// <summary>
        /// dtFrom and dtTo are strings, so no date format or ordering is enforced.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string dtFrom;
        [System.Runtime.Serialization.DataMember]
        public string dtTo;
        [System.Runtime.Serialization.DataMember]
        public string Value;
        /// <summary>
        /// Reserve1 to Reserve3 are free text with no meaning fixed here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Reserve1;
        [System.Runtime.Serialization.DataMember]
        public string Reserve2;
        [System.Runtime.Serialization.DataMember]
        public string Reserve3;
        [System.Runtime.Serialization.DataMember]
        public CMT_FILTER_TYPE oFilter;
        /// <summary>
        /// Initial and MaxCount are 0 when they are not sent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Initial;
        [System.Runtime.Serialization.DataMember]
        public int MaxCount;
        [System.Runtime.Serialization.DataMember]
        public CMT_TRANS_TYPE oTransType;
        [System.Runtime.Serialization.DataMember]
        public string Callback_URL;
        /// <summary>
        /// CreatedBy is an int that is 0 when absent, which cannot be told apart from an explicit
        /// 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int CreatedBy;
    }
}
