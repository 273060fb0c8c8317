/*
 * Data contract for a user's withdrawal source record: profile and UserWdrawID ints, a status, a
 * Default int, a CMT_PAYMENT_OUT_SOURCE type, ten reserve strings and a nested timestamp. It holds
 * no logic. The header and detail layout in its summary is not enforced by anything in the class.
 */
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// CMT_USER_WDRAW
    /// 
    ///  HDR - T (xWDraw (-)) --- H (USER DEBIT) -- D (Trans_type)
    ///                        \-- H (USER CREDIT)--- D (Trans_type)
    /// </summary>
    //  INSERT RECORD DBO.[CMT_USER_WALLET_HDR]               [H]
    //  INSERT RECORD DBO.[CMT_USER_WALLET_DTL]  (1)          [D]
    //  INSERT RECORD DBO.[CMT_USER_WALLET_DTL]  (2)
    //  -- T (xWDraw)
    [System.Runtime.Serialization.DataContract]
    public class CMT_USER_PAY_WDRAW_SOURCE
    {
        [System.Runtime.Serialization.DataMember]
        public int Profile;
        /// <summary>
        /// UserWdrawID is an int that is 0 when absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int UserWdrawID;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        /// <summary>
        /// Default is an int, not a bool, so any value is accepted; nothing here limits it to 0 or
        /// 1.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Default;
        [System.Runtime.Serialization.DataMember]
        public CMT_PAYMENT_OUT_SOURCE oSource_Type;
        /// <summary>
        /// Reserve1 to Reserve10 are free text slots with no meaning fixed in this class.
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
