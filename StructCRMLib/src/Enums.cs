using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StructNxLib;

namespace StructCRMLib
{
    /// <summary>
    /// Stored as an int in the Source column of the affiliate earning tables and cast back from it,
    /// so the values are part of the data. Numbering starts at 1: a Source filter of 0 or less
    /// means "all sources" (GET_ADM_AFL_DAILY_COMM), and an unset field matches no member.
    /// CASH_BACK is another name for CASHBACK, so the backfill and the daily cash-back job record
    /// the same source; it carries no EnumMember, so the wire name stays CASHBACK.
    /// </summary>
    [DataContract]
    public enum AFL_COMMISSION_SOURCE
    {
        [EnumMember] CASHBACK = 1,
        [EnumMember] MONTHLY_EQUITY_BONUS,
        [EnumMember] DEPOSIT,
        [EnumMember] WITHDRAWAL,
        [EnumMember] PROFITABLE_BONUS,
        [EnumMember] COMISSION,
        CASH_BACK = CASHBACK
    };

    /// <summary>
    /// Kind of an item on the affiliate DB queue. Never stored, so the values are free.
    /// </summary>
    [DataContract]
    public enum AFL_DB_TYPE { [EnumMember] COMMISSION_AFFILIATE, [EnumMember] INSERT_AFL_ADM_EARN };

    /// <summary>
    /// Stored as an int in the *_Share_Type columns of tbl_AFL_Commission_Plan and cast back from
    /// them. Numbering starts at 1, so an unset type matches no member and computes no share.
    /// </summary>
    [DataContract]
    public enum AFL_SHARING_TYPE { [EnumMember] PERCENTAGE = 1, [EnumMember] MULTIPLIER, [EnumMember] AMOUNT, [EnumMember] FEE };

    /// <summary>
    /// Stored as an int in tbl_IBSharing_Plan.Source and tbl_IBSharing_Lvl.SharingSource and cast
    /// back from them. Numbering starts at 1, so an unset source matches no member.
    /// </summary>
    [DataContract]
    public enum IBNx_COMMISSION_SOURCE_TYPE { [EnumMember] TRADE = 1, [EnumMember] BALANCE, [EnumMember] BALANCE_WITHDRAW, [EnumMember] COMMISSION };
}
