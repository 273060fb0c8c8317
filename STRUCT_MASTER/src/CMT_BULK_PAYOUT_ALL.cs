/*
 * Serializable request that carries a batch of CMT_BULK_PAYOUT_REQ entries in lstPayout. Key,
 * Profile, FileName, Currency, WalletID and BulkType are given once for the whole list rather than
 * per entry.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_PAYOUT_ALL
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int Profile;
        [DataMember]
        public string FileName;

        [DataMember]
        public string Currency;       

        [DataMember]
        public string WalletID;

        [DataMember]
        public CMT_WLT_BULK_TYPE BulkType;

        [DataMember]
        public List<CMT_BULK_PAYOUT_REQ> lstPayout;

    }
}
