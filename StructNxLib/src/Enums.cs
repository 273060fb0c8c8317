using System.Linq;
using System.Runtime.Serialization;

namespace StructNxLib
{
    /// <summary>
    /// Members take 0 to 9 in declaration order, so inserting one renumbers every member after it.
    /// </summary>
    public enum DealType
    {
        SWAP_OTM,
        SWAP_NORMAL,
        SWAP_ITM,
        PROFIT,
        LOSS,
        IB_COMM,
        PARTNER_COMM,
        GROUP_COMM,
        FLOATING_PROFIT,
        FLOATING_LOSS
    }

	/// <summary>
	/// The underlying type is short. RESERVE1 and RESERVE2 hold 5 and 6, which keeps PHONE at 7,
	/// USER_CODE at 8, USER_ID at 9 and STATUS at 10. Data contract enums travel by member name, so
	/// renaming an EnumMember here or below changes what the other side must accept.
	/// </summary>
	[DataContract]
    public enum FILTER_TYPE : short { [EnumMember]NONE, [EnumMember]NAME, [EnumMember]EMAIL, [EnumMember]ACCOUNT, [EnumMember]ANY, [EnumMember]RESERVE1, [EnumMember]RESERVE2, [EnumMember]PHONE, [EnumMember]USER_CODE, [EnumMember]USER_ID, [EnumMember]STATUS, [EnumMember]NAME_ARABIC = 11, ID = USER_ID, PROFILE = USER_ID, Email = EMAIL, Name = NAME, NAME_EN = NAME, NAME_DETAIL = NAME, WORD_PHONE = PHONE};

	/// <summary>
	/// Numbering starts at 1, so an unset field of this type holds 0, which matches no member. The
	/// same holds for REF_TYPE, SINGLE_MULTIPLE, PERC_FIXED, PERC_VALUE, KYC_DOC_TYPE and
	/// KYC_STATUS.
	/// </summary>
	[DataContract]
	public enum RMK_SOURCE { [EnumMember]USER = 1, [EnumMember]TRANSACTION, [EnumMember]LEDGER, [EnumMember]KYC, [EnumMember]REQUEST, CLIENT = USER };

	[DataContract]
	public enum RMK_CREATED_BY { [EnumMember]USER = 1, [EnumMember]ADMIN };

	[DataContract]
	public enum REF_TYPE { [EnumMember] USER_PWD = 1, [EnumMember]ALPHA_NUMERIC_LONG, [EnumMember]ALPHA_NUMERIC_SHORT, [EnumMember]NUMERIC_LONG, [EnumMember]NUMERIC_SHORT, [EnumMember]SHORT_UNIQUE, [EnumMember]TRANS_REF_NUM, [EnumMember]TRANS_REF_ALPNUM, [EnumMember]ALPHA = 9, [EnumMember]ALPHABETICAL = 10, USER_PASS = USER_PWD, NUM_SHORT = NUMERIC_SHORT, NUMERIC = NUMERIC_SHORT, NUM_LONG = NUMERIC_LONG, A_NUM_SHORT = ALPHA_NUMERIC_SHORT, A_NUM_LONG = ALPHA_NUMERIC_LONG, SH_UNI = SHORT_UNIQUE, TRANS_ALP_NUM = TRANS_REF_ALPNUM};

	[DataContract]
	public enum SINGLE_MULTIPLE { [EnumMember]SINGLE = 1, [EnumMember]MULTIPLE };

	[DataContract]
	public enum PERC_FIXED { [EnumMember]PERC = 1, [EnumMember]FIIXED };

	[DataContract]
	public enum PERC_VALUE { [EnumMember]PREC = 1, [EnumMember]VALUE };

	/// <summary>
	/// Values run 0 to 3, while EnExpirationFlags uses bits 1, 2, 4 and 8 in the same order. 1
	/// &lt;&lt; value maps one to the other, e.g. Specified 2 gives 4.
	/// </summary>
	[DataContract]
	public enum ExpirationType { [EnumMember]GTC, [EnumMember] Today, [EnumMember] Specified, [EnumMember] SpecifiedDay };

	/// <summary>
	/// FillOrKill is 0 and ImmediateOrCancel is 1 here, but FILL_FLAGS_FOK is 1 and FILL_FLAGS_IOC
	/// is 2, so a plain cast does not carry the meaning across.
	/// </summary>
	[DataContract]
	public enum FillPolicy { [EnumMember]FillOrKill, [EnumMember]ImmediateOrCancel, [EnumMember]FlashFill, [EnumMember]Any};

	/// <summary>
	/// Values run 0 to 7, and 1 &lt;&lt; value gives the matching EN_TYPES_FLAGS bit. For example,
	/// Buy 0 gives 1 and SellStopLimit 7 gives 128.
	/// </summary>
	[DataContract]
	public enum OrderType { [EnumMember] Buy, [EnumMember] Sell, [EnumMember] BuyLimit, [EnumMember]SellLimit, [EnumMember]BuyStop, [EnumMember]SellStop, [EnumMember]BuyStopLimit, [EnumMember]SellStopLimit, };

	[DataContract]
	public enum OPEN_CLOSE { [EnumMember]OPEN = 0, [EnumMember] CLOSE };

	[DataContract]
	public enum STATUS { [EnumMember]NONE = 0, [EnumMember] PENDING, [EnumMember] CANCELLED, [EnumMember] REJECTED, [EnumMember] IN_PROCESS, [EnumMember] SUCCESS, [EnumMember] FREEZE, [EnumMember] PARTIAL_PROCESS, NEW = PENDING, APPROVED = SUCCESS };

	/// <summary>
	/// Each order type is one bit, so several combine with bitwise OR. TYPE_ALL 255 is the OR of
	/// all eight, 1 through 128.
	/// </summary>
	[DataContract]
	public enum EN_TYPES_FLAGS
	{
		[EnumMember]
		TYPE_NONE = 0,
		/// <summary>
		/// Order type is 'Buy'
		/// </summary>
		[EnumMember]
		TYPE_BUY = 1,
		/// <summary>
		/// Order type is 'Sell'
		/// </summary>
		[EnumMember]
		TYPE_SELL = 2,
		/// <summary>
		/// Order type is 'Buy Limit'
		/// </summary>
		[EnumMember]
		TYPE_BUY_LIMIT = 4,
		/// <summary>
		/// Order type is 'Sell Limit'
		/// </summary>
		[EnumMember]
		TYPE_SELL_LIMIT = 8,
		/// <summary>
		/// Order type is 'Buy Stop'
		/// </summary>
		[EnumMember]
		TYPE_BUY_STOP = 16,
		/// <summary>
		/// Order type is 'Sell stop'
		/// </summary>
		[EnumMember]
		TYPE_SELL_STOP = 32,
		/// <summary>
		/// Order type is 'Buy Stop Limit'
		/// </summary>
		[EnumMember]
		TYPE_BUY_STOP_LIMIT = 64,
		/// <summary>
		/// Order type is 'Sell Stop Limit'
		/// </summary>
		[EnumMember]
		TYPE_SELL_STOP_LIMIT = 128,
		[EnumMember]
		TYPE_ALL = 255,
	};

	/// <summary>
	/// TRADE_DISABLED takes 0 by default, so values run 0 to 4 and match EnTradeMode member for
	/// member.
	/// </summary>
	[DataContract]
	public enum EN_TRADE_MODE
	{
		[EnumMember]
		TRADE_DISABLED,
		[EnumMember]
		TRADE_LONGONLY = 1,
		[EnumMember]
		TRADE_SHORTONLY = 2,
		[EnumMember]
		TRADE_CLOSEONLY = 3,
		[EnumMember]
		TRADE_FULL = 4
	};
	/// <summary>
	/// The first six members take 0 to 5. The exchange modes restart at 32 and count up from there,
	/// so TRADE_MODE_EXCH_BONDS_MOEX is 39.
	/// </summary>
	[DataContract]
	public enum EnCalcMode
	{
		[EnumMember]TRADE_MODE_FOREX,               // Forex mode - calculation of profit and margin for Forex
        [EnumMember]TRADE_MODE_FUTURES,             // Futures mode - calculation of profit and margin for futures
        [EnumMember]TRADE_MODE_CFD,                 // CFD mode - calculation of profit and margin for CFD
        [EnumMember]TRADE_MODE_CFDINDEX,            // CFD index mode - calculation of profit and margin for CFD on indices
        [EnumMember]TRADE_MODE_CFDLEVERAGE,         // CFD leverage mode - calculation of profit and margin for CFD at leverage trading
        [EnumMember]TRADE_MODE_FOREX_NO_LEVERAGE,   // Forex No Leverage mode - calculation of profit and margin for Forex without leverage
        [EnumMember]TRADE_MODE_EXCH_STOCKS = 32,    // Exchange mode - calculation of profit and margin for trading securities on the Exchange
        [EnumMember]TRADE_MODE_EXCH_FUTURES,        // Exchange FORTS mode - calculation of profit and margin for trading futures on the Exchange
        [EnumMember]TRADE_MODE_EXCH_FUTURES_FORTS,  // Exchange FORTS mode - calculation of warranty and commission for trading futures on the FORTS Exchange (Russia)
        [EnumMember]TRADE_MODE_EXCH_OPTIONS,        // Exchange option mode - calculation of warranty and commission for trading options on the Exchange
        [EnumMember]TRADE_MODE_EXCH_OPTIONS_MARGIN, // Exchange option margin mode - calculation of warranty and commission for trading options with margin on the Exchange
        [EnumMember]TRADE_MODE_EXCH_BONDS,          // Exchange OTC mode - calculation of profit and margin for OTC trading on the Exchange
        [EnumMember]TRADE_MODE_EXCH_STOCKS_MOEX,    // Exchange mode - calculation of profit and margin for trading securities on the MOEX Exchange
        [EnumMember]TRADE_MODE_EXCH_BONDS_MOEX      // Exchange OTC mode - calculation of profit and margin for OTC trading on the MOEX Exchange
    };

	/// <summary>
	/// ORDER_FLAGS_ALL 127 is the OR of the seven bits 1 through 64.
	/// </summary>
	[DataContract]
	public enum EnOrderFlags
	{
		[EnumMember]ORDER_FLAGS_NONE = 0,          // Order has no flags
        [EnumMember]ORDER_FLAGS_MARKET = 1,        // Order is market
        [EnumMember]ORDER_FLAGS_LIMIT = 2,         // Order is limit
        [EnumMember]ORDER_FLAGS_STOP = 4,          // Order is stop
        [EnumMember]ORDER_FLAGS_STOP_LIMIT = 8,    // Order is stop limit
        [EnumMember]ORDER_FLAGS_SL = 16,           // Order is in stop loss
        [EnumMember]ORDER_FLAGS_TP = 32,           // Order is in take profit
        [EnumMember]ORDER_FLAGS_CLOSEBY = 64,      // Order is in close by
        [EnumMember]ORDER_FLAGS_ALL = 127

	};

	[DataContract]
	public enum EnSectors
	{
		[EnumMember]SECTOR_UNDEFINED,                     // Underfined
        [EnumMember]SECTOR_BASIC_MATERIALS,               // Basic materials
        [EnumMember]SECTOR_COMMUNICATION_SERVICES,        // Communication services
        [EnumMember]SECTOR_CONSUMER_CYCLICAL,             // Consumer cyclical
        [EnumMember]SECTOR_CONSUMER_DEFENSIVE,            // Consumer defensive
        [EnumMember]SECTOR_ENERGY,                        // Energy
        [EnumMember]SECTOR_FINANCIAL,                     // Financial
        [EnumMember]SECTOR_HEALTHCARE,                    // Healthcare
        [EnumMember]SECTOR_INDUSTRIALS,                   // Industrials
        [EnumMember]SECTOR_REAL_ESTATE,                   // Real estate
        [EnumMember]SECTOR_TECHNOLOGY,                    // Technology
        [EnumMember]SECTOR_UTILITIES,                     // Utilities
        [EnumMember]SECTOR_CURRENCY,                      // Currency
        [EnumMember]SECTOR_CURRENCY_CRYPTO,               // Currency crypto
        [EnumMember]SECTOR_INDEXES,                      // Indexes
        [EnumMember]SECTOR_COMMODITIES                    // Commodities
    };

	[DataContract]
	public enum En_FREE_MARGIN_PROFIT_MODE
	{
		[EnumMember]FREE_MARGIN_PROFIT_PL,        // Floating P/L
        [EnumMember]FREE_MARGIN_PROFIT_LOSS       // Losses only
    };

	[DataContract]
	public enum EnTradeMode
	{
		[EnumMember]TRADE_DISABLED,             // Trade is disabled for the symbol
        [EnumMember]TRADE_LONGONLY,             // Allowed only long positions
        [EnumMember]TRADE_SHORTONLY,            // Allowed only short positions
        [EnumMember]TRADE_CLOSEONLY,            // Allowed only position close operations
        [EnumMember]TRADE_FULL                  // No trade restrictions
    };

	/// <summary>
	/// TIME_FLAGS_ALL 15 is 1 | 2 | 4 | 8.
	/// </summary>
	[DataContract]
	public enum EnExpirationFlags
	{
		[EnumMember]TIME_FLAGS_NONE = 0,       // None
        [EnumMember]TIME_FLAGS_GTC = 1,        // Good till cancel order
        [EnumMember]TIME_FLAGS_DAY = 2,        // Good till current trading day order
        [EnumMember]TIME_FLAGS_SPECIFIED = 4,  // The order will be effective till the specified date
        [EnumMember]TIME_FLAGS_SPECIFIED_DAY = 8,// The order will be effective till 23:59:59 of the specified day. If this time appears to be out of a trading session, the expiration is processed at the nearest trading time.
        [EnumMember]TIME_FLAGS_ALL = 15
    };
	/// <summary>
	/// FILL_FLAGS_ALL 3 is FOK 1 | IOC 2.
	/// </summary>
	[DataContract]
	public enum EnFillingFlags
	{
		[EnumMember]FILL_FLAGS_NONE = 0,          // None
        [EnumMember]FILL_FLAGS_FOK = 1,           // Fill Or Kill
        [EnumMember]FILL_FLAGS_IOC = 2,           // Immediate Or Cancel
        [EnumMember]FILL_FLAGS_ALL = 3
    };

	[DataContract]
	public enum EnGTCMode
	{
		[EnumMember]ORDERS_GTC = 0,          // Pending orders and stop loss/take profit levels are active until explicitly canceled
        [EnumMember]ORDERS_DAILY,            // Pending orders and stop loss/take profit levels are only valid during the day of placing them; at the end of the trading day, they will be deleted automatically
        [EnumMember]ORDERS_DAILY_NO_STOPS    // Same as 'Pending Orders Valid for Day', however stop loss/take profit levels remain valid until cancelled
    };

	/// <summary>
	/// MARGIN_FLAGS_ALL 15 is the OR of the four bits 1, 2, 4 and 8.
	/// </summary>
	[DataContract]
	public enum EnMarginFlags
	{
		[EnumMember]MARGIN_FLAGS_NONE = 0,         // None
        [EnumMember]MARGIN_FLAGS_CHECK_PROCESS = 1,      // Margin check is performed during trade operations - opening/modification/closing
        [EnumMember]MARGIN_FLAGS_CHECK_SLTP = 2,         // Margin check is performed when warrant gets close to stop loss or take profit levels
        [EnumMember]MARGIN_FLAGS_HEDGE_LARGE_LEG = 4,    // Accounting and consideration of hedged margin: only greater of two legs is to be taken (not supported on MetaTrader 5)
        [EnumMember]MARGIN_FLAGS_EXCLUDE_PL = 8,         // when calculating the margin, subtract the current position profit from the account balance
        [EnumMember]MARGIN_FLAGS_ALL = 15
    };

	[DataContract]
	public enum EnSwapMode
	{
		[EnumMember]SWAP_DISABLED,             // Swaps disabled (no swaps)
        [EnumMember]SWAP_BY_POINTS,            // Swaps are charged in points
        [EnumMember]SWAP_BY_SYMBOL_CURRENCY,   // Swaps are charged in the symbol currency
        [EnumMember]SWAP_BY_MARGIN_CURRENCY,   // Swaps are charged in the margin currency
        [EnumMember]SWAP_BY_GROUP_CURRENCY,    // Swaps are charged according to currency symbols group
        [EnumMember]SWAP_BY_INTEREST_CURRENT,  // Swaps are charged as annual interest in percents from the current symbol price and broker servers time
        [EnumMember]SWAP_BY_INTEREST_OPEN,     // Swaps are charged as annual interest in percents from the open symbol price and broker servers time
        [EnumMember]SWAP_REOPEN_BY_CLOSE_PRICE,// Positions are re-opened at close price and difference is charged to swap account
        [EnumMember]SWAP_REOPEN_BY_BID,        // Positions are re-opened at current Bid price and difference is charged to money account
        [EnumMember]SWAP_BY_PROFIT_CURRENCY    // Swaps are charged in profit calculation currency (currency of profit from opening positions)
    };

	/// <summary>
	/// SUNDAY through SATURDAY take 0 to 6, the same numbering as System.DayOfWeek, so a cast keeps
	/// the day. SWAP_DAY_DISABLED is 7 and matches no day.
	/// </summary>
	[DataContract]
	public enum EnSwapDays
	{
		[EnumMember]SWAP_DAY_SUNDAY,       // Sunday
        [EnumMember]SWAP_DAY_MONDAY,       // Monday
        [EnumMember]SWAP_DAY_TUESDAY,      // Tuesday
        [EnumMember]SWAP_DAY_WEDNESDAY,    // Wednesday
        [EnumMember]SWAP_DAY_THURSDAY,     // Thursday
        [EnumMember]SWAP_DAY_FRIDAY,       // Friday
        [EnumMember]SWAP_DAY_SATURDAY,     // Saturday
        [EnumMember]SWAP_DAY_DISABLED      // Swaps disabled
    };

	[DataContract]
	public enum EnSwapFlags
	{
		[EnumMember]SWAP_FLAGS_NONE = 0,                // None
        [EnumMember]SWAP_FLAGS_CONSIDER_HOLIDAYS = 1    // Account for all days before holiday
    };

	[DataContract]
	public enum MXGNx_TYPE
	{
		[EnumMember]INFORMATION,
		[EnumMember]WARNING,
		[EnumMember]MESSAGE
	};

	[DataContract]
	public enum MXGNx_ACTIVE_STATUS
	{
		[EnumMember]ACTIVE,
		[EnumMember]IN_ACTIVE
	};

	[DataContract]
	public enum MXGNx_DISPLAY_TYPE
	{
		[EnumMember]POP,
		[EnumMember]BOTH
	};

	[DataContract]
	public enum EXEC_ROLE_TYPE
	{
		[EnumMember]NONE,
		[EnumMember]SUPER_ADMIN,
		[EnumMember]ADMIN,
		[EnumMember]EMPLOYEE,
		[EnumMember]PARTNER,
		[EnumMember]PRIME_ADMIN = 5,
		[EnumMember]ADMIN_DIRECTOR = 6,
		[EnumMember]EXECUTIVE_FRAMEWORK_DEF = 7
	};

	/// <summary>
	/// ALL is 0, so a field of this type that was never assigned reads as ALL.
	/// </summary>
	[DataContract]
	public enum MT4_USER_STATUS
	{
		[EnumMember]ALL = 0,
		[EnumMember]CONFIRMED = 1,
		[EnumMember]REJECTED = 2,
		[EnumMember]PENDING = 3
	};

	[DataContract]
	public enum KYC_INFORM_TYPE
	{
		[EnumMember]INPUT_ONLY = 1,
		[EnumMember]INPUT_UPLOAD,
		[EnumMember]TEXT_ONLY
	};

	[DataContract]
	public enum KYC_DOC_TYPE
	{
		[EnumMember]PAN_CARD = 1,
		[EnumMember]AADHAR_ID,
		[EnumMember]PERSONAL_ADDR,
		[EnumMember]BANK_STATEMENT,
		[EnumMember]SIGNATURE,
		[EnumMember]VIDEO_VERIFY,
		[EnumMember]AGREEMENT,
		[EnumMember]PASSPORT,
		[EnumMember]CANCELLED_CHEQUE,
		[EnumMember]UTILITY_BILL,
		[EnumMember]DISCLAIMER
	};

	/// <summary>
	/// Stage numbers are not document type numbers. VIDEO is 3 here but VIDEO_VERIFY is 6 in
	/// KYC_DOC_TYPE, and AGREEMENT is 6 here but 7 there.
	/// </summary>
	[DataContract]
	public enum KYC_STAGE
	{
		[EnumMember]NONE,
		[EnumMember]PAN_CARD,
		[EnumMember]AADDHAR,
		[EnumMember]VIDEO,
		[EnumMember]BANK,
		[EnumMember]SIGNATURE,
		[EnumMember]AGREEMENT,
		[EnumMember]DISCLAIMER,
		[EnumMember]PERSONAL_INFO
	};

	/// <summary>
	/// NONE is 1 rather than 0, so an unset field holds 0 and matches neither member.
	/// </summary>
	[DataContract]
	public enum KYC_VERIFY_TYPE
	{
		[EnumMember]NONE = 1,
		[EnumMember]OTP_VERIFY
	};

	[DataContract]
	public enum KYC_STATUS
	{
		[EnumMember]PENDING = 1,
		[EnumMember]SUCCESS,
		[EnumMember]REJECT,
		[EnumMember]RESUBMIT,
		[EnumMember]SUSPEND,
		[EnumMember]UPLOAD,
		Pending = PENDING,
		Approve = SUCCESS
	};

	/// <summary>
	/// Unlike most of the other KYC enums, NONE here is 0, so an unset field reads as NONE.
	/// </summary>
	[DataContract]
	public enum KYC_SUB_TYPE
	{
		[EnumMember]NONE = 0,
		[EnumMember]AADHAR_ID_DIGI = 1,
		[EnumMember]AADHAR_ID_OTP
	};

	[DataContract]
	public enum MT_FILTER_ACCOUNT : short
	{
		[EnumMember]NONE = 0,
		[EnumMember]BY_EMAIL = 1,
		[EnumMember]BY_NAME = 2,
		[EnumMember]BY_ACCOUNT = 3,
		[EnumMember]BY_GROUP = 4
	};

	/// <summary>
	/// Values are fixed from 2 to 7 on a short. 0 and 1 have no member.
	/// </summary>
	[DataContract]
	public enum MT_DEAL : short
	{
		[EnumMember]DEAL_BALANCE = 2,
		[EnumMember]DEAL_CREDIT = 3,
		[EnumMember]DEAL_CHARGE = 4,
		[EnumMember]DEAL_CORRECTION = 5,
		[EnumMember]DEAL_BONUS = 6,
		[EnumMember]DEAL_COMMISSION = 7
	};

	/// <summary>
	/// SUCCESS is 0, so a status field that was never assigned reads as SUCCESS.
	/// </summary>
	[DataContract]
	public enum MailNx_STATUS
	{
		[EnumMember]SUCCESS,
		[EnumMember]PENDING,
		[EnumMember]REJECTED
	};

	/// <summary>
	/// Debug 0 through Fatal 4 rise with severity. None is 5, above every real level.
	/// </summary>
	[DataContract]
	public enum LogItemSeverity
	{
		[EnumMember]logSeverityNone = 5,//None - Nothing shall be logged
		[EnumMember]logSeverityDebug = 0,
		[EnumMember]logSeverityInfo = 1,
		[EnumMember]logSeverityWarning = 2,
		[EnumMember]logSeverityError = 3,
		[EnumMember]logSeverityFatal = 4,
		[EnumMember]ALL = 99,//No severity filter in GET_ADM_LOGS, not a level
		DEBUG = logSeverityDebug, Debug = logSeverityDebug, LDBG = logSeverityDebug, VERBOSE = logSeverityDebug, L0 = logSeverityDebug,
		INFO = logSeverityInfo, Info = logSeverityInfo, INFORM = logSeverityInfo, Information = logSeverityInfo, INFORMATION = logSeverityInfo, Informational = logSeverityInfo, LINFO = logSeverityInfo, S_INFO = logSeverityInfo,
		Important = logSeverityInfo, None = logSeverityInfo, L1 = logSeverityInfo, Low = logSeverityInfo, MAX = logSeverityInfo, MAX_MIN = logSeverityInfo, PROCESS = logSeverityInfo, Value = logSeverityInfo,
		WARNING = logSeverityWarning, Medium = logSeverityWarning,
		ERROR = logSeverityError, Error = logSeverityError, error = logSeverityError, ERR = logSeverityError, LERROR = logSeverityError, S_ERROR = logSeverityError, EXCEPTION = logSeverityError, L3 = logSeverityError,
		FATAL = logSeverityFatal, Fatal = logSeverityFatal, CRITICAL = logSeverityFatal, Critical = logSeverityFatal
	};

	[DataContract]
	public enum LogSource
	{
		[EnumMember]None = 0,
		[EnumMember]Client = 0,
		[EnumMember]Admin = 1,
		[EnumMember]Both = 2,
		UNKNOWN = None
	};

	/// <summary>
	/// logDB_File is its own value 2, not logFile | logDB, which would give 1.
	/// </summary>
	[DataContract]
	public enum LogType
	{
		[EnumMember]logFile = 0,
		[EnumMember]logDB = 1,
		[EnumMember]logDB_File = 2,
		DATABASE = logDB,
		BOTH = logDB_File
	};

	[DataContract]
	public enum OrderState { };

	[DataContract]
	public enum PlacedType { };

	[DataContract]
	public enum TradeType { };
}
