/*
 * Bundles a Count with a list of CMT_CASH_CARD_INFO rows; the two are set separately, and nothing
 * here keeps Count equal to the list length.
 */
using System.Collections.Generic;
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - V2_GET_CASH_CARD
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CASH_CARD_ALL
    {
        [System.Runtime.Serialization.DataMember]
        public int Count;
        [System.Runtime.Serialization.DataMember]
        public List<CMT_CASH_CARD_INFO> lstCash;
    }
}
