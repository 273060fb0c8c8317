/*
 * Declares the data contracts used for payment-gateway operations: request objects, transaction
 * records, status updates, statistics trees and configuration lists. Many of the request objects
 * start with a Key string and then carry user, gateway or filter values. The types hold no logic.
 * DataContractSerializer reads and writes each [DataMember] field under its field name, so
 * renaming a field changes the serialized shape and breaks peers that still use the old name.
 * Several types nest others, such as PG_TRANS_IN holding a PG_TRANS_OUT and the statistics types
 * holding lists of sub-source entries, so one payload can carry a whole tree.
 */
using System;
using System.Runtime.Serialization;
using StructNxLib;

namespace STRUCT_MASTER
{
    #region class PG
    // PG: PAYMENT_GATEWAY

    #endregion

    #region PG_REQ
    #region (Client/M)

    [DataContract]
    public class PG_REQ
    {
        /// <summary>
        /// Key is a plain string and this type does not validate it. The same leading Key field
        /// appears in many request types in this file.
        /// </summary>
        [DataMember] public String Key;
        [DataMember] public int ReqID;

        [DataMember] public int UserID;
        /// <summary>
        /// Status uses the PG_STATUS enum, as PG_TRANS_INFO does. The response rows
        /// PG_TRANS_ADM_RESP and PG_TRANS_RESP use PG_TRANS_STATUS instead, and the two enums are
        /// separate types.
        /// </summary>
        [DataMember] public PG_STATUS Status;
    }
    #endregion

    #region (Admin/A)
    /// <summary>
    /// Admin-side counterpart of PG_REQ. It has the same Key, ReqID, UserID and Status, plus Name,
    /// Email and Country strings.
    /// </summary>
    [DataContract]
    public class PG_ADM_REQ
    {
        [DataMember] public String Key;
        [DataMember] public int ReqID;

        [DataMember] public int UserID;
        [DataMember] public String Name;
        [DataMember] public String Email;
        [DataMember] public String Country;
        [DataMember] public PG_STATUS Status;
    }

    [DataContract]
    public class PG_MG_ADM_PARAM
    {
        [DataMember] public String Key;
        [DataMember] public int UserID;
        /// <summary>
        /// FilterType selects how Value is read. Value is always a string, so a numeric filter
        /// arrives as text and the receiver has to parse it.
        /// </summary>
        [DataMember] public PG_FILTER_TYPE FilterType;
        [DataMember] public String Value;
    }
    #endregion
    #endregion

    #region PG_SOURCE_VALID

    [DataContract]
    public class PG_SOURCE_VALID
    {
        [DataMember] public String Key;

        [DataMember] public String Currency;

        /// <summary>
        /// Pairs one gateway id with a currency string. An unset PG_ID deserializes as 0.
        /// </summary>
        [DataMember] public int PG_ID;
    }
    #endregion

    #region PG_LOGS

    /// <summary>
    /// Unlike the request types around it, this carries no Key. It holds a user, an integer id, a
    /// PG_LOG_TYPE category and free text.
    /// </summary>
    [DataContract]
    public class PG_LOGS
    {
        [DataMember] public int UserID;
        [DataMember] public int PK_ID;
        [DataMember] public PG_LOG_TYPE Type;
        [DataMember] public String Log;
    }
    #endregion

    #region PG_MYPAY_REQ
    [DataContract]
    public class PG_MYPAY_REQ
    {
        [DataMember] public String Key;
        [DataMember] public int UserID;
        [DataMember] public int CountryID;
    }

    #endregion

    #region PG_STATUS

    /// <summary>
    /// Status update addressed by PG_ID rather than by user. UTR and UserRemarks are free strings,
    /// and no length or format is set for them here.
    /// </summary>
    [DataContract]
    public class PG_STATUS_PARAM
    {
        [DataMember] public String Key;
        [DataMember] public int PG_ID;
        [DataMember] public String UserRemarks;
        [DataMember] public String UTR;
        [DataMember] public PG_STATUS Status;
    }

    /// <summary>
    /// Unlike PG_STATUS_PARAM, this targets a user plus a Reference string and takes
    /// PG_TRANS_STATUS. The two update types therefore use different enums for Status.
    /// </summary>
    [DataContract]
    public class PG_TRANS_STATUS_PARAM
    {
        [DataMember] public String Key;
        [DataMember] public int UserID;
        [DataMember] public String Reference;
        [DataMember] public String Remarks;

        [DataMember] public PG_TRANS_STATUS Status;
    }
    #endregion

    #region PG_TRANS_FILTER
    /// <summary>
    /// Report filter that combines several parts: a typed text filter (oFilterType plus Value), a
    /// transaction-status filter, a source-type filter, a user, a row window and a date range.
    /// </summary>
    [DataContract]
    public class PG_FILTER_TRANS_RPT
    {
        [DataMember] public PG_FILTER_TYPE oFilterType;
        [DataMember] public String Value;

        [DataMember] public PG_TRANS_STATUS oFilter_Trans;
        [DataMember] public PG_TYPE oFilter_Source;

        [DataMember] public Int32 UserId;
        /// <summary>
        /// Initial and MaxCount have no range check here, so zero or negative values serialize
        /// unchanged.
        /// </summary>
        [DataMember] public Int32 Initial;
        [DataMember] public Int32 MaxCount;
        /// <summary>
        /// dtFrom and dtTo are strings, so the type fixes no date format. An empty or malformed
        /// value deserializes without error.
        /// </summary>
        [DataMember] public String dtFrom;
        [DataMember] public String dtTo;
    }

    /// <summary>
    /// Simpler filter that uses the general FILTER_TYPE enum instead of PG_FILTER_TYPE. It has no
    /// status, source or user fields.
    /// </summary>
    [DataContract]
    public class PG_FILTER_TRANS
    {
        [DataMember] public FILTER_TYPE Type;
        [DataMember] public String Value;

        [DataMember] public String dtFrom;
        [DataMember] public String dtTo;

        [DataMember] public Int32 Initial;
        [DataMember] public Int32 MaxCount;
    }
    #endregion

    #region PG_STAT_ADM
    #region PG_STAT_ADM_SOURCE_BY_ID

    /// <summary>
    /// Per-gateway statistics that identify one gateway by PG_Type, PG_ID and PG_Name and list one
    /// amount entry per Timestamp string. PG_Type is an int here, while other types use the PG_TYPE
    /// enum.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_SOURCE_SS_BY_ID
    {
        [DataMember] public int PG_Type;
        [DataMember] public int PG_ID;
        [DataMember] public String PG_Name;
        /// <summary>
        /// A list missing from the payload deserializes as null rather than empty, so readers
        /// should test for null before iterating.
        /// </summary>
        [DataMember] public System.Collections.Generic.List<PG_STAT_ADM_SUB_SOURCE_BYID_TM> lstPG_Trans;
    }


    [DataContract]
    public class PG_STAT_ADM_SUB_SOURCE_BYID_TM
    {
        [DataMember] public String Timestamp;
        [DataMember] public PG_STAT_ADM_AMT_TRANS oTrans;
    }

    #endregion
    #region PG_STAT_ADM_SOURCE
    /// <summary>
    /// Statistics for one gateway type in three lists. lstPGID_Stat_Rng and lstPGID_Stat_All are
    /// flat lists of PG_STAT_ADM_SUB_SOURCE. lstSS_Stat groups the same entry type under Timestamp
    /// strings through PG_STAT_ADM_SUB_SOURCE_TM.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_SOURCE_SS_TM
    {
        [DataMember] public int PG_Type;
        [DataMember] public System.Collections.Generic.List<PG_STAT_ADM_SUB_SOURCE> lstPGID_Stat_Rng;
        [DataMember] public System.Collections.Generic.List<PG_STAT_ADM_SUB_SOURCE> lstPGID_Stat_All;
        [DataMember] public System.Collections.Generic.List<PG_STAT_ADM_SUB_SOURCE_TM> lstSS_Stat;
    }

    [DataContract]
    public class PG_STAT_ADM_SUB_SOURCE_TM
    {
        [DataMember] public String Timestamp;
        [DataMember] public System.Collections.Generic.List<PG_STAT_ADM_SUB_SOURCE> lstSourceStat;

    }

    /// <summary>
    /// Leaf of the statistics tree: one sub-source id and name with its PG_STAT_ADM_AMT_TRANS in
    /// oTrans.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_SUB_SOURCE
    {
        [DataMember] public int PG_ID;
        [DataMember] public String PG_Sub_Name;
        [DataMember] public PG_STAT_ADM_AMT_TRANS oTrans;
    }

    /// <summary>
    /// Request over the dtStart to dtEnd range, both passed as strings. CB_Url is carried as text
    /// with no URL check.
    /// </summary>
    [DataContract]
    public class PG_STAT_SUB_SOURCE_PARAM
    {
        [DataMember] public PG_TYPE oPG_Type;
        [DataMember] public int PG_ID;
        [DataMember] public String dtStart;
        [DataMember] public String dtEnd;
        [DataMember] public String Key;
        [DataMember] public String CB_Url;
    }
    #endregion

    #region SUB_SOURCE
    public class PG_STAT_SUB_SOURCE
    {
        [DataMember] public int PG_ID;

    }
    #endregion
    #endregion

    #region SUB_SOURCE_PARAM
    /// <summary>
    /// Has the same six field names and types as PG_STAT_SUB_SOURCE_PARAM but is declared without
    /// [DataContract]. Values move between the two only by copying field by field.
    /// </summary>
    public class PG_SUB_SOURCE
    {
        [DataMember] public PG_TYPE oPG_Type;
        [DataMember] public int PG_ID;
        [DataMember] public String dtStart;
        [DataMember] public String dtEnd;
        [DataMember] public String Key;
        [DataMember] public String CB_Url;
    }

    #endregion

    #region TRANS_RESPONSE
    /// <summary>
    /// Admin transaction page. Count is sent alongside lstTrans, and nothing here ties Count to the
    /// list's length.
    /// </summary>
    [DataContract]
    public class PG_TRANS_ADM_ALL
    {
        [DataMember] public int Count;
        [DataMember] public System.Collections.Generic.List<PG_TRANS_ADM_RESP> lstTrans;
    }

    /// <summary>
    /// One admin-view transaction row. It combines merchant contact fields (MG_), gateway identity,
    /// amounts, client contact fields (CLNT_), transaction status and settlement state.
    /// </summary>
    [DataContract]
    public class PG_TRANS_ADM_RESP
    {
        [DataMember] public TIMESTAMP_INFO Timestamp;

        [DataMember] public String MG_Name; // MG: MERCHANT/PROVIDER
        [DataMember] public String MG_Email;
        [DataMember] public String MG_Phone;

        [DataMember] public int MerchantID;
        [DataMember] public int TransID;
        [DataMember] public int PG_ID;
        [DataMember] public PG_TYPE PG_TYPE;

        [DataMember] public String PG_REF;
        [DataMember] public String PG_REQ_SOURCE;

        /// <summary>
        /// Amount and Fee are separate Double values, and the type does not say whether Fee is
        /// included in Amount.
        /// </summary>
        [DataMember] public Double Amount;
        [DataMember] public Double Fee;

        [DataMember] public String CLNT_Name;
        [DataMember] public String CLNT_Email;
        [DataMember] public String CLNT_Phone;

        [DataMember] public String PG_TRANS_REF;  // Merchant Own Reference

        [DataMember] public PG_TRANS_STATUS Status;
        /// <summary>
        /// dtSettle is a string and Status_Settle is a PG_SETTLE_STATUS. Both are recorded
        /// independently of Status.
        /// </summary>
        [DataMember] public String dtSettle;
        [DataMember] public PG_SETTLE_STATUS Status_Settle;

    }
    #endregion

    #region (CMT_PG_TRANS_AltPay)
    /// <summary>
    /// PG_TRANS_ALL pages PG_TRANS_INFO rows and GET_PG_TRANS_ALL pages PG_TRANS_RESP rows. Both
    /// carry Count separately from the list.
    /// </summary>
    [DataContract]
    public class PG_TRANS_ALL
    {
        [DataMember] public int Count;
        [DataMember] public System.Collections.Generic.List<PG_TRANS_INFO> lstTrans;
    }

    [DataContract]
    public class GET_PG_TRANS_ALL
    {
        [DataMember] public int Count;
        [DataMember] public System.Collections.Generic.List<PG_TRANS_RESP> lstTrans;
    }


    /// <summary>
    /// Flattened transaction record. It has the request-side fields of PG_TRANS_IN (Amount_Req,
    /// UserID, LedgerID, CreatedOn) and the outcome fields of PG_TRANS_OUT (Amount_Resp, Pay_UTR,
    /// remarks, Status).
    /// </summary>
    [DataContract]
    public class PG_TRANS_INFO
    {
        [DataMember] public String Key;

        [DataMember] public int PG_TransID;
        [DataMember] public int PG_ID;
        [DataMember] public String Gateway;
        [DataMember] public String Pay_UTR;
        [DataMember] public String Source;

        /// <summary>
        /// Amount_Req and Amount_Resp are separate fields, so the requested and reported amounts
        /// can differ within one record.
        /// </summary>
        [DataMember] public Double Amount_Req;
        [DataMember] public Double Amount_Resp;
        [DataMember] public String Currency;
        [DataMember] public int UserID;
        [DataMember] public String Name;
        [DataMember] public String Email;
        [DataMember] public String UserRemarks;
        /// <summary>
        /// LedgerID is Int64, while the other ids in this type are int.
        /// </summary>
        [DataMember] public Int64 LedgerID;
        [DataMember] public PG_STATUS Status;
        [DataMember] public String CreatedOn;
    }

    /// <summary>
    /// Response row close to PG_TRANS_ADM_RESP, but without the merchant contact fields.
    /// PG_Req_Source is a PG_REQ_SOURCE enum instead of a string, and the row adds Curr and
    /// dtTrans.
    /// </summary>
    [DataContract]
    public class PG_TRANS_RESP
    {
        [DataMember] public String PG_REF;

        [DataMember] public int PG_TransID;
        [DataMember] public PG_REQ_SOURCE PG_Req_Source;

        [DataMember] public int PG_UserID;
        [DataMember] public int PG_ID;
        [DataMember] public PG_TYPE PG_TYPE;
        [DataMember] public Double Amount;
        [DataMember] public Double Fee;
        [DataMember] public String Curr;

        [DataMember] public String CLNT_Name;
        [DataMember] public String CLNT_Email;
        [DataMember] public String CLNT_Phone;

        [DataMember] public String PG_TRANS_REF;  // Merchant Own Reference

        [DataMember] public PG_TRANS_STATUS Status;
        [DataMember] public String dtTrans;
        [DataMember] public String dtSettle;
        [DataMember] public PG_SETTLE_STATUS Status_Settle;
    }

    // Initialized

    [DataContract]
    public class PG_TRANS_IN
    {
        [DataMember] public String Key;

        [DataMember] public int PG_TransID;
        [DataMember] public int PG_ID;

        [DataMember] public Double Amount_Req;
        [DataMember] public int UserID;
        [DataMember] public Int64 LedgerID;
        [DataMember] public String CreatedOn;

        /// <summary>
        /// oTransOut nests the PG_TRANS_OUT half. It stays null unless it is set or present in the
        /// payload.
        /// </summary>
        [DataMember] public PG_TRANS_OUT oTransOut;
    }
    /// <summary>
    /// Pairs a PG_TRANS_OUT with only a gateway id. It has none of the transaction id, amount or
    /// Key that PG_TRANS_IN carries.
    /// </summary>
    [DataContract]
    public class PG_TRANS_OUT_PARAM
    {
        [DataMember] public int PG_ID;
        [DataMember] public PG_TRANS_OUT oTransOut;
    }

    [DataContract]
    public class PG_TRANS_OUT
    {
        [DataMember] public Double Amount_Resp;
        [DataMember] public String Pay_UTR;
        /// <summary>
        /// Serialized as Pay_UserRemaks, exactly as spelled. It does not match UserRemarks in
        /// PG_TRANS_INFO, so values have to be copied explicitly between the two.
        /// </summary>
        [DataMember] public String Pay_UserRemaks;
        [DataMember] public PG_STATUS Status;
    }

    #endregion

    #region PG_CONFIG_TM
    [DataContract]
    public class PG_CONFIG_TM_PARAM
    {
        [DataMember] public String Key;
        [DataMember] public int PG_ID;
        /// <summary>
        /// lstPG_TM holds the PG_TM_CONFIG entries for the single gateway named in PG_ID.
        /// </summary>
        [DataMember] public System.Collections.Generic.List<PG_TM_CONFIG> lstPG_TM;
    }
    #endregion

    #region PG_Source
    /// <summary>
    /// Display entry for a source: id, name, logo and time, all as plain values with no Key.
    /// </summary>
    [DataContract]
    public class PG_SOURCE
    {
        [DataMember] public int SourceID;
        [DataMember] public string Source;

        [DataMember] public string Logo;
        [DataMember] public string Time;

    }
    #endregion
}
