/*
 * Holds three data contracts used around cash cards: a request shape, a result shape that pairs a
 * success flag and two message strings with card figures, and a separate details shape. None holds
 * logic or checks, so every value leaves exactly as the caller set it. Each DataMember field's
 * name is also its serialized name, so renaming a field changes the wire shape. Any member missing
 * from incoming data keeps its default of 0, false or null.
 */
using System;
using System.Web;
using StructNxLib;

namespace STRUCT_MASTER
{
    /// <summary>
    /// WORK - INS_USR_CASH_CARD
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CMT_CASH_CARD
    {
        [System.Runtime.Serialization.DataMember]
        public string Key;
        [System.Runtime.Serialization.DataMember]
        public int ProfileID;
        /// <summary>
        /// Pin is an int, so leading zeros are not kept: a pin entered as 0042 is held as 42.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Pin;
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public string Account;
        [System.Runtime.Serialization.DataMember]
        public string Remarks;
        /// <summary>
        /// Source is typed CMT_CC_SOURCE and is serialized as a nested member.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public CMT_CC_SOURCE Source;
        [System.Runtime.Serialization.DataMember]
        public string Callback_URL;
    }

    [System.Runtime.Serialization.DataContract]
    public class CASH_CARD_DETAILS
    {
       /// <summary>
       /// Result is false when the member is absent from incoming data, because the serializer
       /// leaves the default in place.
       /// </summary>
       [System.Runtime.Serialization.DataMember]
        public Boolean Result;
        /// <summary>
        /// ERR_DEV and MSG_USER are two independent strings; either may be null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ERR_DEV;
        [System.Runtime.Serialization.DataMember]
        public string MSG_USER;
        [System.Runtime.Serialization.DataMember]
        public int Pin;
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public string Currency;
        /// <summary>
        /// Cashcard is plain text, so its case and length are not checked in this class.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Cashcard;
    }

        /// <summary>
        /// Nothing in this file links MG_DETAILS to the two cash card classes above.
        /// </summary>
        [System.Runtime.Serialization.DataContract]
    public class MG_DETAILS 
    {
       [System.Runtime.Serialization.DataMember]
        public string First;
        [System.Runtime.Serialization.DataMember]
        public string User_Email;
        [System.Runtime.Serialization.DataMember]
        public string Reference;
        /// <summary>
        /// CreatedOn is text, so no date parsing or format check happens here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string CreatedOn;
        [System.Runtime.Serialization.DataMember]
        public double Amount;
        [System.Runtime.Serialization.DataMember]
        public string Account;
        [System.Runtime.Serialization.DataMember]
        public string Currency;
    }
}
