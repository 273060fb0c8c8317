/*
 * Data contract for a user's source record: integer ids for profile, source and user source, a
 * status, a CMT_PAYMENT_OUT_SOURCE type, a CLIENT_ADMIN int, ten reserve strings and a nested
 * timestamp. It holds no logic. The header and detail layout in its summary is not enforced by
 * anything in the class.
 */
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// CMT_USER_SOURCE
    /// 
    ///  HDR - T (xSource (+)) --- H (USER DEBIT) -- D (Trans_type)
    ///                        \-- H (USER CREDIT)--- D (Trans_type)
    /// </summary>
    //  INSERT RECORD DBO.[CMT_USER_WALLET_HDR]               [H]
    //  INSERT RECORD DBO.[CMT_USER_WALLET_DTL]  (1)          [D]
    //  INSERT RECORD DBO.[CMT_USER_WALLET_DTL]  (2)
    //  -- T (xSource)
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_PAY_DEPT_SOURCE
    {
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        /// <summary>
        /// SourceID and UserSourceID are separate ints. Both are 0 when absent, which cannot be
        /// told apart from an explicit 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int SourceID;
        [System.Runtime.Serialization.DataMember]
        public int UserSourceID;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        /// <summary>
        /// oSource_Type is serialized as a nested CMT_PAYMENT_OUT_SOURCE value.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_PAYMENT_OUT_SOURCE oSource_Type;
        /// <summary>
        /// CLIENT_ADMIN is a plain int, and any value is accepted because nothing here checks it.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int CLIENT_ADMIN;
        /// <summary>
        /// Reserve1 to Reserve10 are free text with no meaning fixed in this class.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Reserve1;
        [System.Runtime.Serialization.DataMember]
        public string Reserve2;
        [System.Runtime.Serialization.DataMember]
        public string Reserve3;
        [System.Runtime.Serialization.DataMember]
        public string Reserve4;
        [System.Runtime.Serialization.DataMember]
        public string Reserve5;
        [System.Runtime.Serialization.DataMember]
        public string Reserve6;
        [System.Runtime.Serialization.DataMember]
        public string Reserve7;
        [System.Runtime.Serialization.DataMember]
        public string Reserve8;
        [System.Runtime.Serialization.DataMember]
        public string Reserve9;
        [System.Runtime.Serialization.DataMember]
        public string Reserve10;
        /// <summary>
        /// oTimestamp is null unless it is assigned.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public TIMESTAMP_INFO oTimestamp;
    }
}
