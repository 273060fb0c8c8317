using System.Web;

namespace STRUCT_MASTER
{
    // SP = V2_GET_USR_CASH_CARD
    // [TABLE]dbo.[CMT_CASH_CARD_INFO]
    
    /// <summary>
    /// USER INFORMATION FOR CASH CARD
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CC_USER_INFO
    {
        /// <summary>
        /// Each party of a card is described by this small shape, once for the sender and once for
        /// the receiver.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string First;
        [System.Runtime.Serialization.DataMember]
        public string Last;
        [System.Runtime.Serialization.DataMember]
        public string Email;
    }
}
