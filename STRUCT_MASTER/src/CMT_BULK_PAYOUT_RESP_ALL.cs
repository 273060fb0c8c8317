/*
 * Serializable response that bundles a list of CMT_BULK_PAYOUT results with a Key, a Profile and
 * one CMT_BULK_TRANS_SOURCE for the whole list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_PAYOUT_RESP_ALL
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int Profile;
        [DataMember]
        public CMT_BULK_TRANS_SOURCE oSource;
        [DataMember]
        public List<CMT_BULK_PAYOUT> lstPayout;

    }
}
