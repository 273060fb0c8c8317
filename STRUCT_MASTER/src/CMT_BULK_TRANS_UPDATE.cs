/*
 * Serializable update for the payout identified by WalletPayoutID, carrying a WLT_TRANS_STATUS
 * together with a RemarksID, free-text Remarks, an OutReference and a Receipt.
 */
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_TRANS_UPDATE
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int WalletPayoutID;
        [DataMember]
        public int RemarksID;
        [DataMember]
        public string OutReference;
        [DataMember]
        public string Receipt;
        [DataMember]
        public string Remarks;

        [DataMember]
        public WLT_TRANS_STATUS Status;
    }
}
