/*
 * Ledger query contract that names a profile and account, bounds the query with string dates and
 * the Initial and MaxCount ints, and carries a Callback_URL. It shares the date and count fields
 * of CMT_FILTER but has no status or filter type.
 */
using System.Web;

namespace STRUCT_MASTER
{
    // SELECT * FROM dbo.GET_USER_LEDGER(@oRep)
    // SP = usr.GET_USER_LEDGER
    [System.Runtime.Serialization.DataContract]
    public class CMT_FILTER_LEDGER
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        [System.Runtime.Serialization.DataMember]
        public string Account;
        /// <summary>
        /// The dates stay as text, and nothing here parses them or checks that dtFrom precedes
        /// dtTo.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string dtFrom;
        [System.Runtime.Serialization.DataMember]
        public string dtTo;
        /// <summary>
        /// Initial and MaxCount arrive as 0 when they are omitted.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Initial;
        [System.Runtime.Serialization.DataMember]
        public int MaxCount;
        [System.Runtime.Serialization.DataMember]
        public string Callback_URL;
    }
}
