/*
 * Serializable bulk file record that carries the same members as CMT_BULK_FILE_INFO plus Name and
 * Email. The amounts and transaction counts are kept as separate _Req, _Failed and _Success
 * fields, and none of them is computed from another here. Every field carries DataMember, so
 * DataContractSerializer writes each one under its field name, and renaming a field changes the
 * wire format.
 */
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    [DataContract]
    public class CMT_BULK_ADM_FILE_INFO
    {
        [DataMember]
        public int BulkFileID;
        [DataMember]
        public int Profile;

        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string FileName;
        [DataMember]
        public string Reference;
        /// <summary>
        /// Totals summed from these doubles can pick up binary floating-point rounding.
        /// </summary>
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
