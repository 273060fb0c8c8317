/*
 * Pairs a Count with a list of transaction rows. Each row is identified by profile, transaction,
 * ledger and Dept_WDraw_ID ids and carries a status, a debit/credit value, ten reserve strings and
 * a nested timestamp. Count and the list are filled separately, and nothing here keeps them equal.
 */
using System.Collections.Generic;
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    //  SP = GET_USER_OUT_TRANSACTIONS
    /// <summary>
    /// CMT_USER_OUT_TRANS_ALL
    /// </summary>
     [System.Runtime.Serialization.DataContract]
    public class CMT_USER_OUT_TRANS_ALL
    {
        /// <summary>
        /// Count is not derived from lstTrans; a reader that needs the list size should use
        /// lstTrans.Count.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Count;
        [System.Runtime.Serialization.DataMember]
        public List<CMT_USER_OUT_TRANS> lstTrans;
    }

     // SP = GET_USER_OUT_TRANSACTIONS
     // [TABLE]dbo.[CMT_USER_OUT_TRANSACTIONS]
     /// <summary>
     /// CMT_USER_OUT_TRANS
     /// </summary>
     [System.Runtime.Serialization.DataContract]
     public class CMT_USER_OUT_TRANS
     {
         [System.Runtime.Serialization.DataMember]
         public int Profile;
         [System.Runtime.Serialization.DataMember]
         public int TransID;
         /// <summary>
         /// LedgerID is a long while Profile, TransID and Dept_WDraw_ID are ints, so only the
         /// ledger id can hold values beyond the Int32 range.
         /// </summary>
         [System.Runtime.Serialization.DataMember]
         public long LedgerID;
         [System.Runtime.Serialization.DataMember]
         public int Dept_WDraw_ID;
         /// <summary>
         /// Status is a CMT_STATUS and oTransType a CMT_DEBIT_CREDIT; each defaults when missing
         /// from incoming data.
         /// </summary>
         [System.Runtime.Serialization.DataMember]
         public CMT_STATUS Status;
         [System.Runtime.Serialization.DataMember]
         public CMT_DEBIT_CREDIT oTransType;
         /// <summary>
         /// Reserve1 to Reserve10 are free text slots whose meaning is not fixed in this class, and
         /// any that are left unset serialize as null.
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
         /// oTimestamp is a nested TIMESTAMP_INFO that is null if never assigned.
         /// </summary>
         [System.Runtime.Serialization.DataMember]
         public TIMESTAMP_INFO oTimestamp;
     }
}
