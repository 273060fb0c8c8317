using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    // SP = V2_GET_USR_CASH_CARD
    // [TABLE]dbo.[CMT_CASH_CARD_INFO]
    
    /// <summary>
    /// CMT_CASH_CARD_INFO
    /// 
    /// --- DATA TABLE - [CMT_CASH_CARD_INFO]
    /// # CashCardID,     --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # CreatedBy,      --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # LedgerID_To     --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # LedgerID_From   --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # Source          --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # CashCard        --- [COMP_VAR - 30] --- [CASE - UPPER] --- == AUTO - REF_NO [CR77] ==
    /// # Currency        --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # Pin,            --- [COMP_ID] --- [Mandatory]
    /// # Amount,         --- [COMP_ID] --- [Mandatory]
    /// # Status,         --- [COMP_ID] --- Optional [DEFAULT - NULL]
    /// # Reserve1,       --- [COMP_VAR - 100]
    /// # Reserve2,       --- [COMP_VAR - 100]
    /// # Reserve3,       --- [COMP_VAR - 100]
    /// # Reserve4,       --- [COMP_VAR - 100]
    /// # Reserve5,       --- [COMP_VAR - 100]
    /// # Reserve6,       --- [COMP_VAR - 100]
    /// # Reserve7,       --- [COMP_VAR - 100]
    /// # Reserve8,       --- [COMP_VAR - 100]
    /// # Reserve9,       --- [COMP_VAR - 100]
    /// # Reserve10,      --- [COMP_VAR - 100]
    /// # Timestamp       --- [COMP_DATE_TIME]
    /// # LastUpdated     --- [COMP_DATE_TIME]
    /// # UpdatedBy 
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CASH_CARD_INFO
    {
        /// <summary>
        /// Per the table summary, Cashcard is stored as upper case, up to 30 characters. Compare
        /// card strings with that in mind.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public int CashCardID;
        /// <summary>
        /// CC_CreatedTo and CC_CreatedFrom are profile ids. LedgerID_To and LedgerID_From are the
        /// matching ledger entries.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int CC_CreatedTo;
        [System.Runtime.Serialization.DataMember]
        public int CC_CreatedFrom;
        [System.Runtime.Serialization.DataMember]
        public long LedgerID_To;
        [System.Runtime.Serialization.DataMember]
        public long LedgerID_From;
        [System.Runtime.Serialization.DataMember]
        public CMT_CC_SOURCE Source_CreatedBy;
        [System.Runtime.Serialization.DataMember]
        public string Cashcard;
        [System.Runtime.Serialization.DataMember]
        public string Currency;
        /// <summary>
        /// Pin and Amount are mandatory in the table. On the wire an omitted int or double arrives
        /// as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Pin;
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public CMT_STATUS Status;
        /// <summary>
        /// Either nested party may be null when the row has no sender or no receiver.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_CC_USER_INFO oCashCard_To;
        [System.Runtime.Serialization.DataMember]
        public CMT_CC_USER_INFO oCashCard_From;
        [System.Runtime.Serialization.DataMember]
        public string Remarks;
        [System.Runtime.Serialization.DataMember]
        public TIMESTAMP_INFO oTimestamp;
    }
}
