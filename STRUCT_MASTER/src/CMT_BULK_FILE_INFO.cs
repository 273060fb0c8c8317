/*
 * Serializable record of one bulk file, holding identifiers, file name and reference, amount and
 * transaction tallies split into _Req, _Failed and _Success fields, currency, logo and wallet, and
 * enum-typed source, status and bulk type. Its members match CMT_BULK_ADM_FILE_INFO, except that
 * the other type also carries Name and Email.
 */
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_FILE_INFO
    {
        [DataMember]
        public int BulkFileID;
        [DataMember]
        public int Profile;
        [DataMember]
        public string FileName;
        [DataMember]
        public string Reference;
        [DataMember]
        public double Amount_Req;
        [DataMember]
        public double Amount_Failed;
        [DataMember]
        public double Amount_Success;
        [DataMember]
        public int Trans_Req;
        [DataMember]
        public int Trans_Failed;
        [DataMember]
        public int Trans_Success;
        [DataMember]
        public string Currency;
        [DataMember]
        public string Logo;
        [DataMember]
        public string WalletID;
        [DataMember]
        public CMT_BULK_TRANS_SOURCE oSource;
        [DataMember]
        public WLT_TRANS_STATUS oStatus;
        [DataMember]
        public CMT_WLT_BULK_TYPE BulkType;
        [DataMember]
        public TIMESTAMP_INFO Timestamp;
    }
}
