/*
 * Serializable flat record of one manual transaction. It holds user, bank, agent and PayId
 * numbers, a WLT_TRANS_SOURCE, a StructNxLib STATUS, amount and currency, UTR and Receipt, display
 * fields such as Email, UserName, BankName and BankAccount, a Reference, a UserCode and an
 * UnReadCount.
 */
using StructNxLib;
using System.Runtime.Serialization;

namespace STRUCT_MASTER
{
    [DataContract]
    public class WLT_MANUAL_TRANS
    {
        #region members
        [DataMember]
        public int RemarkID;
        [DataMember]
        public int UserID;
        [DataMember]
        public int BankID;
        [DataMember]
        public WLT_TRANS_SOURCE Source;
        [DataMember]
        public StructNxLib.STATUS Status;
        [DataMember]
        public double Amount;
        [DataMember]
        public string Currency;
        [DataMember]
        public string UTR;
        [DataMember]
        public string Receipt;
        [DataMember]
        public int Agent;
        [DataMember]
        public int PayId;
        [DataMember]
        public string Email;
        [DataMember]
        public string UserName;
        [DataMember]
        public string BankName;
        [DataMember]
        public string BankAccount;
        [DataMember]
        public string Reference;
        /// <summary>
        /// Timestamp is a plain string here, unlike the TIMESTAMP_INFO used by sibling types, so
        /// readers must parse its text.
        /// </summary>
        [DataMember]
        public string Timestamp;
        [DataMember]
        public string UserCode;
        [DataMember]
        public int UnReadCount;

        #endregion members
    }
}
