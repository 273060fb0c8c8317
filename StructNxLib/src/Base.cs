/*
 * Declares the enums exchanged through data-contract serialization for tickets, messages, OTP
 * requests, swap modes and USER_BK_STATUS. Members marked with EnumMemberAttribute form each
 * contract, and unmarked members are aliases that reuse another member's number. Some enums start
 * at 0 and others at 1, so the default value of a 1-based enum is no listed member.
 */
using System.Runtime.Serialization;

namespace StructNxLib
{
    [DataContractAttribute()]
    public enum TKTNx_EXEC_DEPARTMENT

    {
        [EnumMemberAttribute()]
        TECHNICAL = 0,
        [EnumMemberAttribute()]
        ACCOUNT = 1,
        [EnumMemberAttribute()]
        COMPLIANCE = 2,
        [EnumMemberAttribute()]
        SUBSCRIBATION = 3
    }

    [DataContractAttribute()]
    public enum TKTNx_MSG_STATUS

    {
        [EnumMemberAttribute()]
        READ = 0,
        [EnumMemberAttribute()]
        UNREAD = 1,
        /// <summary>
        /// Alias without EnumMemberAttribute, so it adds no contract member and holds the same
        /// number as UNREAD (1).
        /// </summary>
        STATUS_MSG_UNREAD = UNREAD
    }

    /// <summary>
    /// Numbers differ from TKTNx_MSG_STATUS: READ is 1 here but 0 there. Casting between the two
    /// turns READ (0) into no member and UNREAD (1) into READ.
    /// </summary>
    [DataContractAttribute()]
    public enum TKTNx_READ_UNREAD
    {
        [EnumMemberAttribute()]
        READ = 1,
        [EnumMemberAttribute()]
        UNREAD = 2
    }

    [DataContractAttribute()]
    public enum TKTNx_SOURCE

    {
        [EnumMemberAttribute()]
        AGENT = 1,
        [EnumMemberAttribute()]
        CLIENT = 2
    }

    [DataContractAttribute()]
    public enum TKTNx_TICKET_PRIORITY

    {
        [EnumMemberAttribute()]
        MINOR = 0,
        [EnumMemberAttribute()]
        MAJOR = 1,
        [EnumMemberAttribute()]
        CRITICAL = 2,
        [EnumMemberAttribute()]
        FATAL = 3
    }

    [DataContractAttribute()]
    public enum TKTNx_TICKET_STATUS

    {
        [EnumMemberAttribute()]
        OPEN = 0,
        [EnumMemberAttribute()]
        CLOSE = 1,
        [EnumMemberAttribute()]
        HOLD = 2
    }

    [DataContractAttribute()]
    public enum TKTNx_TICKET_TYPE

    {
        [EnumMemberAttribute()]
        ENQUIRY = 0,
        [EnumMemberAttribute()]
        INFORMATION = 1,
        [EnumMemberAttribute()]
        SUPPORT = 2
    }

    /// <summary>
    /// Numbering starts at 1, so default(TDK_OTP_SOURCE), which is 0, is none of the listed
    /// members.
    /// </summary>
    [DataContractAttribute()]
    public enum TDK_OTP_SOURCE
    {
        [EnumMemberAttribute()]
        SIGNUP = 1,
        [EnumMemberAttribute()]
        CHG_PWD = 2,
        [EnumMemberAttribute()]
        RESET_PWD = 3,
        [EnumMemberAttribute()]
        REFERCODE = 4,
        [EnumMemberAttribute()]
        LOGIN = 5,
        [EnumMemberAttribute()]
        CHANGE_INFO = 6,
        [EnumMemberAttribute()]
        WITHDRAW_WLT_REQ = 7,
        [EnumMemberAttribute()]
        WITHDRAW_ACC_REQ = 8,
        [EnumMemberAttribute()]
        DEPT_SRC_CHANGE = 9,
        /// <summary>
        /// These aliases carry no EnumMemberAttribute and share numbers with the members above, so
        /// CHANGE_PASSWORD equals CHG_PWD and both are 2.
        /// </summary>
        CHANGE_PASSWORD = CHG_PWD,
        RESET_PASSWORD = RESET_PWD,
        REFER_CODE_VERIFY = REFERCODE
    }
    [DataContractAttribute()]
    public enum TDK_OTP_STATUS
    {
        [EnumMemberAttribute()]
        PENDING = 1,
        [EnumMemberAttribute()]
        SUCCESS = 2,
        [EnumMemberAttribute()]
        REJECT = 3,
        [EnumMemberAttribute()]
        RESUBMIT = 4,
        /// <summary>
        /// Alias for SUCCESS (2), not a separate status.
        /// </summary>
        VERIFIED = SUCCESS,
    }
    [DataContractAttribute()]
    public enum TDK_OTP_TYPE
    {
        [EnumMemberAttribute()]
        EMAIL = 1,
        [EnumMemberAttribute()]
        PHONE = 2,
        [EnumMemberAttribute()]
        BOTH = 3,
        /// <summary>
        /// Alias for PHONE, so SMS and PHONE are both 2.
        /// </summary>
        SMS = PHONE
    }

    /// <summary>
    /// The int underlying type is the default one, written out explicitly.
    /// </summary>
    [DataContractAttribute()]
    public enum SWAP_MODE : int
    {
        [EnumMemberAttribute()]
        SWAP_DISABLED = 0,
        [EnumMemberAttribute()]
        SWAP_BY_POINTS = 1,
        [EnumMemberAttribute()]
        SWAP_BY_SYMBOL_CURRENCY = 2,
        [EnumMemberAttribute()]
        SWAP_BY_MARGIN_CURRENCY = 3,
        [EnumMemberAttribute()]
        SWAP_BY_GROUP_CURRENCY = 4,
        [EnumMemberAttribute()]
        SWAP_BY_INTEREST_CURRENT = 5,
        [EnumMemberAttribute()]
        SWAP_BY_INTEREST_OPEN = 6,
        [EnumMemberAttribute()]
        SWAP_REOPEN_BY_CLOSE_PRICE = 7,
        [EnumMemberAttribute()]
        SWAP_REOPEN_BY_BID = 8,
        [EnumMemberAttribute()]
        SWAP_BY_PROFIT_CURRENCY = 9,
    }
    /// <summary>
    /// Values 1 to 4 have the same names and numbers as TDK_OTP_STATUS, so a cast between the two
    /// keeps them. SUSPEND (5) and UPLOAD (6) have no counterpart there.
    /// </summary>
    [DataContractAttribute()]
    public enum USER_BK_STATUS : int
    {
        [EnumMemberAttribute()]
        PENDING = 1,
        [EnumMemberAttribute()]
        SUCCESS = 2,
        [EnumMemberAttribute()]
        REJECT = 3,
        [EnumMemberAttribute()]
        RESUBMIT = 4,
        [EnumMemberAttribute()]
        SUSPEND = 5,
        [EnumMemberAttribute()]
        UPLOAD = 6
    }

}
