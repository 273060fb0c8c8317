/*
 * Declares contracts for pay pages and merchant API whitelist entries. These cover a pay-page
 * transaction with merchant-supplied ids, an admin view of a page with merchant contact details,
 * and whitelist lookup and record types. As in the gateway contracts, each [DataMember] serializes
 * under its field name.
 */
using System;
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{

    #region PG_PAYPAGE_TRANS
    [DataContract]
    public class CMT_PG_PPAGE_TRANS_INFO
    {
        [DataMember] public String Key;
        /// <summary>
        /// TransID is a String, unlike the int transaction ids elsewhere, so it accepts any id
        /// format the merchant sends.
        /// </summary>
        [DataMember] public String TransID;    // Merchant Provided ID
        [DataMember] public Int64 PageID;
        [DataMember] public Double Amount;
        [DataMember] public String Reference;  // Merchant Provided Reference
        [DataMember] public String Currency;
        [DataMember] public String Name;
        [DataMember] public String Email;
        [DataMember] public String Phone;

        [DataMember] public String Logo;
        [DataMember] public PG_TRANS_STATUS Status;
    }

    #endregion

    #region ADM_PAYPAGE_REQ
    [DataContract]
    public class CMT_PG_ADM_PPAGE_GET
    {
        [DataMember] public String Reference; // Admin Provided Reference
        [DataMember] public String MG_Name; // MG: MERCHANT/PROVIDER
        [DataMember] public String MG_Email;
        [DataMember] public String MG_Code;
        [DataMember] public String MG_Phone;

        /// <summary>
        /// oPG_Info and Timestmp are nested objects and stay null if absent from the payload.
        /// ExpiryOn is a plain string.
        /// </summary>
        [DataMember] public CMT_PG_PPAGE_INFO oPG_Info;
        [DataMember] public TIMESTAMP_INFO Timestmp;
        [DataMember] public String ExpiryOn;
    }
    #endregion

    #region PG_MG_API_IP_WL
    [DataContract]
    public class PG_MG_API_IP_WL_GET
    {
        [DataMember] public String Key;
        [DataMember] public String Value;
        [DataMember] public int UserID;
    }
    /// <summary>
    /// One whitelist record that links a user and gateway to an IPAddr, a Website and an Email,
    /// each a free string.
    /// </summary>
    [DataContract]
    public class PG_MG_API_IP_WL
    {
        [DataMember] public String Key;
        [DataMember] public int UserID;        
        [DataMember] public int PG_ID;        
        [DataMember] public String CreatedOn;        
        [DataMember] public String IPAddr;        
        [DataMember] public String Website;        
        [DataMember] public String Email;        
    }
    #endregion

}
