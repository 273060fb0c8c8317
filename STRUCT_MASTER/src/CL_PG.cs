/*
 * Carries payment-gateway statistics, settlement, merchant-client, remark and manual-receipt
 * messages as plain data-contract classes with public fields and no methods or constructors. Every
 * field starts at its default (0, false or null), so each list stays null until a caller assigns
 * it. The *_ALL classes wrap lists of item classes, often next to a Count. Several classes nest
 * others: the admin dashboard aggregate holds timeline, source and performer aggregates, and
 * PG_ADM_SETTLE_INFO serves as the totals block in each settlement view. Every field is a
 * [DataMember] with no Name or Order, so its serialized element name is the field name exactly,
 * and elements are written in alphabetical order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace STRUCT_MASTER
{
    #region-Admin Dashboard-
    /// <summary>
    /// Whole-account settlement summary: overall totals, next and last settlement amounts with
    /// their due values as text, a status, remarks, range totals and the individual settlements in
    /// lstSettle. No total is derived from another here, so each holds only what the producer
    /// wrote.
    /// </summary>
    [DataContract]
    public class PG_STAT_SETTLE_ALL
    {
        /// <summary>
        /// The element name is the field name, spelling included. Renaming Overell_Balance means
        /// data written under the old name is no longer matched, and the field deserializes as 0,
        /// because IsRequired defaults to false.
        /// </summary>
        [DataMember]
        public double Overell_Balance;
        [DataMember]
        public double Overell_Settled;
        [DataMember]
        public double Overell_Refund;
        [DataMember]
        public double Overell_Dispute;
        [DataMember]
        public double Overell_Paid;
        [DataMember]
        public double Overall_Taxes;
        [DataMember]
        public double Overall_Fee;

        [DataMember]
        public double NextSettlment;
        /// <summary>
        /// NextSettleDue and LastSettleDue are free text that nothing here parses, so the writer
        /// and the reader must agree on any date format themselves.
        /// </summary>
        [DataMember]
        public string NextSettleDue;

        [DataMember]
        public double LastSettlment;
        [DataMember]
        public string LastSettleDue;


        /// <summary>
        /// This summary status is a PG_SETTLE_STATUS, a different type from the CMT_PG_TRANS_STATUS
        /// carried by each row in lstSettle.
        /// </summary>
        [DataMember]
        public PG_SETTLE_STATUS Status;
        [DataMember]
        public string AdmRemarks;
        [DataMember]
        public string TransRemarks;

        [DataMember]
        public double Range_Settled;
        [DataMember]
        public double Range_Refund;
        [DataMember]
        public double Range_Dispute;

        /// <summary>
        /// Null until assigned. With the default EmitDefaultValue, a null list is written as a nil
        /// element rather than left out, while an empty list round-trips as empty.
        /// </summary>
        [DataMember]
        public List<PG_STAT_SETTLE> lstSettle;

    }

    /// <summary>
    /// One settlement row: its amount breakdown, text timestamp and remarks, identified by both
    /// SettleID and SettleRef, with a status and LastProcess text.
    /// </summary>
    [DataContract]
    public class PG_STAT_SETTLE
    {

        [DataMember]
        public double Amount_Settle;
        [DataMember]
        public double Amount_Paid;
        [DataMember]
        public double Amount_Hold;
        [DataMember]
        public double Amount_Taxes;
        [DataMember]
        public double Amount_Fee;

        [DataMember]
        public string Timestamp;
        [DataMember]
        public string TransRemarks;
        [DataMember]
        public string AdmRemarks;
        [DataMember]
        public int SettleID;
        [DataMember]
        public string SettleRef;
        [DataMember]
        public CMT_PG_TRANS_STATUS Status;
        [DataMember]
        public string LastProcess;


    }

    /// <summary>
    /// Members without an Order are serialized alphabetically, so this class is written as Field,
    /// Value1, Value2 even though Value2 is declared first. Reordering the declarations has no
    /// effect on the payload.
    /// </summary>
    [DataContract]
    public class PG_STAT_VAR
    {
        [DataMember]
        public string Field;
        [DataMember]
        public double Value2;
        [DataMember]
        public double Value1;
    }
    #endregion

    /// <summary>
    /// Admin dashboard aggregate for one UserID. The contract is not IsReference, so if oStat_DSH
    /// and lstPG_Trans.oStat_DSH point at the same instance, it is written twice and comes back as
    /// two separate objects.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_DSH_ALL
    {
        [DataMember]
        public int UserID;
        [DataMember]
        public string Timestamp;

        [DataMember]
        public PG_STAT_DSH oStat_DSH;
        /// <summary>
        /// lstPG_Trans, lstPG_Source and lstPG_Performers each hold a single aggregate object that
        /// in turn wraps lists.
        /// </summary>
        [DataMember]
        public PG_STAT_ADM_AMT_TRANS_TM_ALL lstPG_Trans;
        [DataMember]
        public PG_STAT_ADM_AMT_SOURCE_TM_ALL lstPG_Source;
        [DataMember]
        public PG_STAT_ADM_AMT_SUB_SOURCE_TM_ALL lstPG_SubSource;
        [DataMember]
        public PG_STAT_ADM_PERFORMER_ALL lstPG_Performers;

    }

    #region-Performers-
    /// <summary>
    /// Six independent performer lists, one per category. Any of them may be null, and nothing
    /// links an entry in one list to an entry in another.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_PERFORMER_ALL
    {
        [DataMember]
        public List<PG_STAT_ADM_PERFORMER> lstCollect;
        [DataMember]
        public List<PG_STAT_ADM_PERFORMER> lstDispute;
        [DataMember]
        public List<PG_STAT_ADM_PERFORMER> lstReject;
        [DataMember]
        public List<PG_STAT_ADM_PERFORMER> lstPending;
        [DataMember]
        public List<PG_STAT_ADM_PERFORMER> lstRefund;
        [DataMember]
        public List<PG_STAT_ADM_PERFORMER> lstSettle;
    }

    [DataContract]
    public class PG_STAT_ADM_PERFORMER
    {
        /// <summary>
        /// Index is a member of its own and does not depend on the row's position in its list.
        /// </summary>
        [DataMember]
        public int Index;
        [DataMember]
        public int UserID;
        [DataMember]
        public string Name;
        [DataMember]
        public double Amount;
        [DataMember]
        public int Transaction;
    }
    #endregion
    #region-Amount_Timeline-

    /// <summary>
    /// Amount timeline: a dashboard stat block plus time points, each with a UserId, a text
    /// Timestamp and a PG_STAT_ADM_AMT_TRANS.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_AMT_TRANS_TM_ALL
    {
        [DataMember]
        public PG_STAT_DSH oStat_DSH;
        [DataMember]
        public List<PG_STAT_ADM_AMT_TRANS_TM> lstTm;

    }
    #endregion
    #region-Amount_Source-

    /// <summary>
    /// Source aggregate: per-source statistics in lstSource_Stat, plus timeline points each tagged
    /// with a PG_TYPE.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_AMT_SOURCE_TM_ALL
    {

        [DataMember]
        public List<PG_STAT_SOURCE> lstSource_Stat;
        [DataMember]
        public List<PG_STAT_ADM_AMT_SOURCE_TM> lstTm;
    }

    /// <summary>
    /// Time-first layout of source data: each PG_STAT_ADM_AMT_SOURCE_TMT holds one Timestamp and a
    /// list of per-type entries. Each entry's oTrans is a PG_STAT_ADM_AMT_SOURCE_TM that carries
    /// its own Timestamp and Type again, so both values appear at two levels and nothing here keeps
    /// them equal.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_AMT_SOURCE_TMT_ALL
    {

        [DataMember]
        public List<PG_STAT_ADM_AMT_SOURCE> PG_Source_Stat;
        [DataMember]
        public List<PG_STAT_ADM_AMT_SOURCE_TMT> lstSourceAll;
    }

    [DataContract]
    public class PG_STAT_ADM_AMT_SOURCE_TMT
    {
        [DataMember]
        public string Timestamp;

        [DataMember]
        public List<PG_STAT_ADM_AMT_SOURCE> lstSource;
    }

    [DataContract]
    public class PG_STAT_ADM_AMT_SOURCE
    {
        [DataMember]
        public PG_TYPE Type;

        [DataMember]
        public PG_STAT_ADM_AMT_SOURCE_TM oTrans;

    }

    [DataContract]
    public class PG_STAT_ADM_AMT_SOURCE_TM
    {
        [DataMember]
        public string Timestamp;
        [DataMember]
        public PG_TYPE Type;
        [DataMember]
        public PG_STAT_ADM_AMT_TRANS oTrans;

    }


    #endregion

    /// <summary>
    /// Element names are case-sensitive, so UserId here and UserID in the other classes are
    /// different serialized names.
    /// </summary>
    [DataContract]
    public class PG_STAT_ADM_AMT_TRANS_TM
    {
        [DataMember]
        public int UserId;
        [DataMember]
        public string Timestamp;

        [DataMember]
        public PG_STAT_ADM_AMT_TRANS oTrans;
    }

    /// <summary>
    /// Country row: numeric CountryID, Country name and ISO text.
    /// </summary>
    [DataContract]
    public class PG_MERCH_DASH
    {
        [DataMember]
        public int CountryID;
        [DataMember]
        public string Country;
        [DataMember]
        public string ISO;


    }

    #region=================MARCHANT GATEWAY API=============================
    /// <summary>
    /// Holds only the identifiers, a PG_STATUS and Remarks, a subset of the members of
    /// PG_MG_CFG_SETTLEMENT.
    /// </summary>
    [DataContract]
    public class PG_MG_CFG_SETTLEMENT_P
    {
        [DataMember]
        public int UserID;
        [DataMember]
        public int SettleID;
        [DataMember]
        public PG_STATUS Status;
        [DataMember]
        public string Remarks;
    }


    /// <summary>
    /// Same members as PG_MG_CFG_SETTLEMENT plus Website and Email.
    /// </summary>
    [DataContract]
    public class PG_MG_CFG_SETTLEMENT_ADM
    {
        [DataMember]
        public int SettleID;
        [DataMember]
        public int UserID;
        [DataMember]
        public string Website;
        [DataMember]
        public string Email;
        [DataMember]
        public CMT_PG_SETTLE_SOURCE oSettleSource;
        /// <summary>
        /// Reserve1 through Reserve8 are plain strings that this class gives no meaning. They hold
        /// whatever text the producer puts in them.
        /// </summary>
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;
        [DataMember]
        public string Reserve4;
        [DataMember]
        public string Reserve5;
        [DataMember]
        public string Reserve6;
        [DataMember]
        public string Reserve7;
        [DataMember]
        public string Reserve8;

        [DataMember]
        public string CreatedOn;
        [DataMember]
        public PG_STATUS Status;
        [DataMember]
        public string Remarks;




    }

    [DataContract]
    public class PG_MG_CFG_SETTLEMENT
    {
        [DataMember]
        public int SettleID;
        [DataMember]
        public int UserID;
        [DataMember]
        public CMT_PG_SETTLE_SOURCE oSettleSource;
        [DataMember]
        public string Reserve1;
        [DataMember]
        public string Reserve2;
        [DataMember]
        public string Reserve3;
        [DataMember]
        public string Reserve4;
        [DataMember]
        public string Reserve5;
        [DataMember]
        public string Reserve6;
        [DataMember]
        public string Reserve7;
        [DataMember]
        public string Reserve8;
        [DataMember]
        public string CreatedOn;
        [DataMember]
        public PG_STATUS Status;
        [DataMember]
        public string Remarks;
    }


    /// <summary>
    /// Reserve1 is an int here, unlike the string Reserve fields of the settlement configuration
    /// classes.
    /// </summary>
    [DataContract]
    public class PG_MG_PARAM
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int UserID;
        [DataMember]
        public int Reserve1;

    }

    [DataContract]
    public class PG_ADM_SETTLE_DAILY_INFO
    {
        [DataMember]
        public string Key;
        [DataMember]
        public string dtDaily;
    }

    /// <summary>
    /// Per-user daily settlement row: contact details, the last remarks, a reference, a
    /// PG_ADM_SETTLE_INFO totals block, a text Timestamp and Logo text.
    /// </summary>
    [DataContract]
    public class PG_ADM_SETTLE_USER_DAILY
    {
        [DataMember]
        public int SettleID;
        [DataMember]
        public int UserID;
        [DataMember]
        public string Currency;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public string Website;
        [DataMember]
        public string Last_AdmRemarks;
        [DataMember]
        public string Last_TransRemarks;
        [DataMember]
        public string Reference;

        [DataMember]
        public PG_ADM_SETTLE_INFO Settle_Info;



        [DataMember]
        public string Timestamp;
        [DataMember]
        public string Logo;
    }

    /// <summary>
    /// Detail of one settlement. It carries two transaction lists of different types:
    /// lstSettle_MGTrans of PG_SETTLE_TRANSACTION and lstSettle_UserTrans of PG_TRANS_RESP. It also
    /// carries Logs as text lines and a totals block.
    /// </summary>
    [DataContract]
    public class PG_SETTLEMENT_INFO
    {
        [DataMember]
        public string SettlementOn;
        [DataMember]
        public List<string> Logs;
        [DataMember]
        public string Reference;
        [DataMember]
        public List<PG_SETTLE_TRANSACTION> lstSettle_MGTrans;
        [DataMember]
        public List<PG_TRANS_RESP> lstSettle_UserTrans;

        [DataMember]
        public PG_ADM_SETTLE_INFO SettleInfo;
        [DataMember]
        public string Last_AdmRemarks;
        [DataMember]
        public string Last_TransRemarks;

        [DataMember]
        public int SettleID;
        [DataMember]
        public int UserID;
        [DataMember]
        public CMT_PG_TRANS_STATUS Status;

    }


    /// <summary>
    /// Count is set separately from lstClnt, so it may differ from lstClnt.Count. Read the list's
    /// own length when iterating.
    /// </summary>
    [DataContract]
    public class PG_MG_CLIENT_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<PG_MG_CLIENT> lstClnt;
    }

    [DataContract]
    public class PG_MG_CLIENT
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int MG_ClntID;
        [DataMember]
        public int UserID;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        /// <summary>
        /// Paid and rejected figures each pair a double amount with an int.
        /// </summary>
        [DataMember]
        public double Amt_Paid;
        [DataMember]
        public int Trans_Paid;
        [DataMember]
        public double Amt_Reject;
        [DataMember]
        public int Trans_Reject;
        [DataMember]
        public string CreatedOn;
        [DataMember]
        public PG_STATUS Status;

    }

    [DataContract]
    public class PG_SETTLEMENT_INFO_PARAM
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int SettleID;

    }

    /// <summary>
    /// Adds SourceRef to the Key and SettleID pair that PG_SETTLEMENT_INFO_PARAM carries.
    /// </summary>
    [DataContract]
    public class PG_SETTLE_TRANS_PARAM
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int SettleID;
        [DataMember]
        public string SourceRef;

    }

    /// <summary>
    /// One settlement transaction. SettleID and User_SettleID are separate ints, and SettleRef,
    /// SettleTransRef and SourceRef are separate references, so none can stand in for another.
    /// </summary>
    [DataContract]
    public class PG_SETTLE_TRANSACTION
    {
        [DataMember]
        public int SettleID;
        [DataMember]
        public int User_SettleID;
        [DataMember]
        public string SettleRef;
        [DataMember]
        public string SettleTransRef;
        [DataMember]
        public string SourceRef;
        [DataMember]
        public string TransRemarks;
        [DataMember]
        public string Receipt;
        [DataMember]
        public double Amount;
        [DataMember]
        public int PaidBy;
        [DataMember]
        public int CreatedBy;

        [DataMember]
        public CMT_PG_SETTLE_SOURCE oSettleSource;
        [DataMember]
        public CMT_PG_SETTLE_REQ_BY oSettleReqBy;
        [DataMember]
        public CMT_PG_TRANS_STATUS oSettle_Status;

        [DataMember]
        public string Timestamp;
    }

    /// <summary>
    /// dtFrom and dtTo are text, and nothing here checks their format or that dtFrom comes before
    /// dtTo.
    /// </summary>
    [DataContract]
    public class PG_ADM_SETTLE_CURR_DAILY_INFO
    {
        [DataMember]
        public string Key;
        [DataMember]
        public string Currency;
        [DataMember]
        public string dtFrom;
        [DataMember]
        public string dtTo;


    }

    /// <summary>
    /// Totals block plus one PG_ADM_SETTLE_CURR_WISE per entry in lstDaily, each of which carries
    /// its own totals and Timestamp.
    /// </summary>
    [DataContract]
    public class PG_ADM_SETTLE_CURR_WISE_ALL
    {
        [DataMember]
        public PG_ADM_SETTLE_INFO Settle_Info;
        [DataMember]
        public List<PG_ADM_SETTLE_CURR_WISE> lstDaily;

    }

    [DataContract]
    public class PG_ADM_SETTLE_CURR_ALL
    {
        [DataMember]
        public string Currency;
        [DataMember]
        public PG_ADM_SETTLE_INFO Settle_Info;

        [DataMember]
        public string Timestamp;
        [DataMember]
        public string Logo;

    }


    [DataContract]
    public class PG_ADM_SETTLE_CURR_WISE
    {
        [DataMember]
        public PG_ADM_SETTLE_INFO Settle_Info;
        [DataMember]
        public string Timestamp;

    }



    /// <summary>
    /// As in PG_MG_CLIENT_ALL, Count is independent of lstClients.Count.
    /// </summary>
    [DataContract]
    public class PG_ADM_MG_CLIENT_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<PG_ADM_MG_CLIENT> lstClients;
    }

    /// <summary>
    /// The members of PG_MG_CLIENT plus MG_WEBSITE, MG_Email and MG_Phone, kept alongside the
    /// separate Email and Phone.
    /// </summary>
    [DataContract]
    public class PG_ADM_MG_CLIENT
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int MG_ClntID;
        [DataMember]
        public int UserID;
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public string MG_WEBSITE;
        [DataMember]
        public string MG_Email;
        [DataMember]
        public string MG_Phone;
        [DataMember]
        public double Amt_Paid;
        [DataMember]
        public int Trans_Paid;
        [DataMember]
        public double Amt_Reject;
        [DataMember]
        public int Trans_Reject;
        [DataMember]
        public string CreatedOn;
        [DataMember]
        public PG_STATUS Status;

    }

    /// <summary>
    /// A filter request: Type and Value select what to match. Initial and MaxCount are plain ints
    /// with no range check here, so zero or negative values pass through unchanged.
    /// </summary>
    [DataContract]
    public class PG_MG_CLIENT_PARAM
    {
        [DataMember]
        public string Key;
        [DataMember]
        public PG_FILTER_TYPE Type;
        [DataMember]
        public string Value;
        [DataMember]
        public int UserID;
        [DataMember]
        public int Initial;
        [DataMember]
        public int MaxCount;

    }

    /// <summary>
    /// Totals block. Its names match the Overell_/Overall_ members of PG_STAT_SETTLE_ALL, but the
    /// balance is called Balance here and Overell_Balance there, so any copy by member name must
    /// map that field explicitly.
    /// </summary>
    [DataContract]
    public class PG_ADM_SETTLE_INFO
    {
        [DataMember]
        public double Overell_Settled;
        [DataMember]
        public double Overell_Refund;
        [DataMember]
        public double Overell_Dispute;
        [DataMember]
        public double Overell_Paid;
        [DataMember]
        public double Overall_Taxes;
        [DataMember]
        public double Overall_Fee;
        [DataMember]
        public double Balance;
    }

    /// <summary>
    /// PG_MG_REMARKS_PARAM carries the same UserID, MsgType and Reference trio without Key or
    /// Message.
    /// </summary>
    [DataContract]
    public class PG_MG_REMARKS_ADD
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int UserID;
        [DataMember]
        public PG_FILTER_MSG MsgType;
        [DataMember]
        public string Reference;
        [DataMember]
        public string Message;
    }

    [DataContract]
    public class PG_MG_REMARK_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<PG_MG_REMARKS> lstRemarks;
    }

    /// <summary>
    /// A remark row holds only Message and Timestamp. The type and reference it was filed under are
    /// not repeated.
    /// </summary>
    [DataContract]
    public class PG_MG_REMARKS
    {
        [DataMember]
        public string Message;
        [DataMember]
        public string Timestamp;
    }

    [DataContract]
    public class PG_MG_REMARKS_PARAM
    {
        [DataMember]
        public int UserID;
        [DataMember]
        public PG_FILTER_MSG MsgType;
        [DataMember]
        public string Reference;
    }

    /// <summary>
    /// Pairs a receipt Reference with a new CMT_PG_TRANS_STATUS for a UserID.
    /// </summary>
    [DataContract]
    public class PG_MG_MANUAL_RECEIPT_STATUS
    {
        [DataMember]
        public string Key;
        [DataMember]
        public int UserID;
        [DataMember]
        public string Reference;
        [DataMember]
        public CMT_PG_TRANS_STATUS Status;

    }

    /// <summary>
    /// Count is independent of lstManualRecpt.Count, as in the other *_ALL wrappers.
    /// </summary>
    [DataContract]
    public class PG_MG_MANUAL_RECEIPT_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<PG_MG_MANUAL_RECEIPT> lstManualRecpt;
    }

    [DataContract]
    public class PG_MG_MANUAL_RECEIPT_ADM_ALL
    {
        [DataMember]
        public int Count;
        [DataMember]
        public List<PG_MG_MANUAL_RECEIPT_ADM> lstManualRecpt;
    }

    /// <summary>
    /// The members of PG_MG_MANUAL_RECEIPT plus Name, Email, Phone and MG_Code.
    /// </summary>
    [DataContract]
    public class PG_MG_MANUAL_RECEIPT_ADM
    {
        [DataMember]
        public string Name;
        [DataMember]
        public string Email;
        [DataMember]
        public string Phone;
        [DataMember]
        public string Reference;
        [DataMember]
        public string dtCreated;
        [DataMember]
        public string MG_Code;
        [DataMember]
        public CMT_PG_TRANS_STATUS Status;
        [DataMember]
        public PG_MG_MANUAL_RECEIPT_INFO ReceiptInfo;

    }

    [DataContract]
    public class PG_MG_MANUAL_RECEIPT
    {
        [DataMember]
        public string Reference;
        [DataMember]
        public string dtCreated;
        [DataMember]
        public CMT_PG_TRANS_STATUS Status;
        [DataMember]
        public PG_MG_MANUAL_RECEIPT_INFO ReceiptInfo;

    }

    /// <summary>
    /// Carries only Key and ReceiptInfo, with no Reference, unlike the listed receipts. The
    /// reference comes back in Ret_MANUAL_RECEIPT.ReferenceNo.
    /// </summary>
    [DataContract]
    public class PG_MG_MANUAL_RECEIPT_ADD
    {
        [DataMember]
        public string Key;
        [DataMember]
        public PG_MG_MANUAL_RECEIPT_INFO ReceiptInfo;
    }


    /// <summary>
    /// Result defaults to false and the strings to null, so a response whose Result is never set
    /// reads as false. ReferenceNo is a different element name from the Reference used by the
    /// receipt classes.
    /// </summary>
    [DataContract]
    public class Ret_MANUAL_RECEIPT
    {
        [DataMember]
        public bool Result;
        [DataMember]
        public string ERR_DEV;
        [DataMember]
        public string MSG_USER;
        [DataMember]
        public string ReferenceNo;

    }

    #endregion
}
