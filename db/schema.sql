-- Back-office database schema (SQL Server dialect): every table the libraries read or write.
-- Plain tables: no indexes or constraints beyond PRIMARY KEY on identity columns.

-- Logger (008)
CREATE TABLE [dbo].[tbl_Log_Master] (
  [Timestamp] datetime NULL,
  [Logs] nvarchar(max) NULL,
  [LogSeverity] int NULL,
  [User] bigint NULL,
  [LogSource] int NULL
);

CREATE TABLE [dbo].[tbl_Log_Master_ByID] (
  [Timestamp] datetime NULL,
  [Logs] nvarchar(max) NULL,
  [LogSeverity] int NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL,
  [Reserve5] nvarchar(255) NULL
);

-- Executives and permissions (006)
CREATE TABLE [dbo].[tbl_EC_Master] (
  [EC_MasterID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Master] nvarchar(100) NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_EC_SubMaster] (
  [EC_SubMasterID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [MasterID] int NULL,
  [SubMaster] nvarchar(100) NULL,
  [Add] int NULL,
  [Edit] int NULL,
  [Access] int NULL,
  [Delete] int NULL,
  [AccessAll] int NULL
);

CREATE TABLE [dbo].[tbl_EC_Exec] (
  [ExecID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [ExecName] nvarchar(200) NULL,
  [Email] nvarchar(200) NULL,
  [Phone] nvarchar(50) NULL,
  [Country] nvarchar(100) NULL,
  [Status] int NULL,
  [Password] nvarchar(200) NULL,
  [Code] nvarchar(50) NULL,
  [CreatedOn] datetime NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Type] int NULL,
  [CreatedBy] int NULL
);

CREATE TABLE [dbo].[tbl_EC_Exec_Permit] (
  [ExecID] int NULL,
  [Master] int NULL,
  [SubMaster] int NULL,
  [Add] int NULL,
  [Edit] int NULL,
  [Access] int NULL,
  [Delete] int NULL,
  [AccessAll] int NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[tbl_EC_Hier_Permit] (
  [HierType] int NULL,
  [Master] int NULL,
  [SubMaster] int NULL,
  [Add] int NULL,
  [Edit] int NULL,
  [Access] int NULL,
  [Delete] int NULL,
  [AccessAll] int NULL,
  [Timestamp] datetime NULL
);

-- Users, KYC, OTP, messages, tickets (009, 011, 012, 013, tbl_Users is owned elsewhere)
CREATE TABLE [dbo].[tbl_Users] (
  [ProfileID] int NULL,
  [First] nvarchar(100) NULL,
  [Last] nvarchar(100) NULL,
  [Name] nvarchar(200) NULL,
  [Email] nvarchar(200) NULL,
  [Phone] nvarchar(50) NULL,
  [Password] nvarchar(200) NULL,
  [UserCode] nvarchar(100) NULL,
  [ReferCode] nvarchar(50) NULL,
  [Addr] nvarchar(500) NULL,
  [City] nvarchar(100) NULL,
  [State] nvarchar(100) NULL,
  [Country] nvarchar(100) NULL,
  [Zipcode] nvarchar(20) NULL,
  [Status_Login] int NULL,
  [Stage] int NULL,
  [CreatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_MessageCenter] (
  [MsgId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Message] nvarchar(max) NULL,
  [Image] nvarchar(500) NULL,
  [Type] int NULL,
  [DisplayType] int NULL,
  [ClientRead] int NULL,
  [Expiry] datetime NULL,
  [CreatedOn] datetime NULL,
  [ProfileId] int NULL
);

CREATE TABLE [dbo].[tbl_MessageCenter_Read] (
  [MsgId] int NULL,
  [ProfileId] int NULL
);

CREATE TABLE [dbo].[tbl_Ticket] (
  [TicketId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [ProfileId] int NULL,
  [Agent] int NULL,
  [Subject] nvarchar(500) NULL,
  [Name] nvarchar(200) NULL,
  [CreatedOn] datetime NULL,
  [Type] int NULL,
  [Status] int NULL,
  [Priority] int NULL,
  [Department] int NULL,
  [ProductRef] nvarchar(100) NULL,
  [Unread_Client] int NULL,
  [Unread_Admin] int NULL
);

CREATE TABLE [dbo].[tbl_Ticket_Info] (
  [MessageId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [TicketId] int NULL,
  [Name] nvarchar(200) NULL,
  [Message] nvarchar(max) NULL,
  [Attachment] nvarchar(max) NULL,
  [CreatedOn] datetime NULL,
  [Source] int NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_Kyc_Doc] (
  [ProfileID] bigint NULL,
  [Type] int NULL,
  [Status] int NULL,
  [Path] nvarchar(500) NULL,
  [Details] nvarchar(max) NULL,
  [Details2] nvarchar(max) NULL,
  [Details3] nvarchar(max) NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_User_Personal] (
  [Profile] bigint NULL,
  [Martial] int NULL,
  [EduQuali] int NULL,
  [Occupation] int NULL,
  [AnnualIncome] int NULL,
  [ExpYrs] int NULL,
  [NetWorth] nvarchar(100) NULL,
  [NomineeName] nvarchar(200) NULL,
  [NomineeEmail] nvarchar(200) NULL,
  [NomineePan] nvarchar(50) NULL,
  [NomineeAdhar] nvarchar(50) NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL,
  [NomineeRelationID] int NULL,
  [NomineeDOB] nvarchar(50) NULL
);

CREATE TABLE [dbo].[tbl_User_Bank] (
  [ProfileID] bigint NULL,
  [BankName] nvarchar(200) NULL,
  [BankAccount] nvarchar(200) NULL,
  [IFSC] nvarchar(50) NULL,
  [BankAccountNo] nvarchar(100) NULL,
  [Status] int NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL
);

CREATE TABLE [dbo].[tbl_OTPs] (
  [ProfileId] bigint NULL,
  [OTP_Type] int NULL,
  [OTP_Source] int NULL,
  [Code] nvarchar(20) NULL,
  [Status] int NULL,
  [CreatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_2FA_OTPs] (
  [ProfileId] int NULL,
  [Code] nvarchar(20) NULL,
  [CreatedOn] datetime NULL,
  [Status] int NULL
);

-- Mailer settings and templates (016)
CREATE TABLE [dbo].[tbl_Mail_SMTP] (
  [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [DealerId] int NULL,
  [Server] nvarchar(200) NULL,
  [Port] int NULL,
  [PartnerId] int NULL,
  [UserName] nvarchar(200) NULL,
  [Password] nvarchar(200) NULL,
  [EnableSSL] bit NULL,
  [Timeout] int NULL
);

CREATE TABLE [dbo].[tbl_Mail_Template] (
  [MailID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [DealerId] int NULL,
  [MailType] nvarchar(100) NULL,
  [MailSubject] nvarchar(500) NULL,
  [MailBody] nvarchar(max) NULL,
  [MailTemplate] nvarchar(max) NULL,
  [MailCc] nvarchar(max) NULL,
  [MailBcc] nvarchar(max) NULL
);

-- Remark threads (017, read by 014)
CREATE TABLE [dbo].[tbl_Cfg_Remarks] (
  [RemarkID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [UserID] bigint NULL,
  [Reference] nvarchar(100) NULL,
  [Subject] nvarchar(500) NULL,
  [Source] int NULL,
  [CreatedBy] int NULL,
  [Status] int NULL,
  [LastClntCount] int NULL DEFAULT 0,
  [LastAdmCount] int NULL DEFAULT 0,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_Cfg_Remarks_Msg] (
  [MsgID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [RemarkID] int NULL,
  [Message] nvarchar(max) NULL,
  [Attachment] nvarchar(max) NULL,
  [Source] int NULL,
  [CreatedBy] int NULL,
  [CreatedOn] datetime NULL
);

-- Wallet settings, packages and accounts (014)
CREATE TABLE [dbo].[tbl_Settings_Country] (
  [Country] nvarchar(100) NULL,
  [Currency] nvarchar(200) NULL,
  [Status_Login] int NULL,
  [Status_KYC] int NULL
);

CREATE TABLE [dbo].[tbl_Settings_Misc] (
  [ResetURL] nvarchar(500) NULL,
  [Fee_Source] int NULL
);

CREATE TABLE [dbo].[tbl_Adm_AccountType] (
  [AccountTypeId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [AccountType] nvarchar(100) NULL,
  [Currency] nvarchar(10) NULL,
  [Lmt_UserNonSend_Overall] float NULL,
  [Lmt_UserNonSend_Single] float NULL,
  [Lmt_UserNonSend_Daily] float NULL,
  [Lmt_UserSend_Overall] float NULL,
  [Lmt_UserSend_Single] float NULL,
  [Lmt_UserSend_Daily] float NULL,
  [Lmt_UserNonRecv_Overall] float NULL,
  [Lmt_UserNonRecv_Single] float NULL,
  [Lmt_UserNonRecv_Daily] float NULL,
  [Lmt_UserRecv_Overall] float NULL,
  [Lmt_UserRecv_Single] float NULL,
  [Lmt_UserRecv_Daily] float NULL,
  [Lmt_UserNonWDraw_Overall] float NULL,
  [Lmt_UserNonWDraw_Single] float NULL,
  [Lmt_UserNonWDraw_Daily] float NULL,
  [Lmt_UserWDraw_Overall] float NULL,
  [Lmt_UserWDraw_Single] float NULL,
  [Lmt_UserWDraw_Daily] float NULL,
  [Lmt_UserNonUpload_Overall] float NULL,
  [Lmt_UserNonUpload_Single] float NULL,
  [Lmt_UserNonUpload_Daily] float NULL,
  [Lmt_UserUpload_Overall] float NULL,
  [Lmt_UserUpload_Single] float NULL,
  [Lmt_UserUpload_Daily] float NULL,
  [Lmt_UserNonTurnOver_Overall] float NULL,
  [Lmt_UserNonTurnOver_Daily] float NULL,
  [Lmt_UserTurnOver_Overall] float NULL,
  [Lmt_UserTurnOver_Daily] float NULL,
  [Default] int NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL,
  [Fee_Dept] float NULL,
  [Fee_WDraw] float NULL,
  [Fee_Send] float NULL,
  [Fee_Recv] float NULL,
  [Process_Dept] int NULL,
  [Process_WDraw] int NULL,
  [Process_Send] int NULL,
  [Process_Recv] int NULL,
  [Multiple] int NULL
);

CREATE TABLE [dbo].[tbl_User_Account_Lmt] (
  [LoginId] int NULL,
  [Account] nvarchar(30) NULL,
  [Currency] nvarchar(10) NULL,
  [Status] int NULL,
  [Balance] float NULL,
  [Pending] float NULL,
  [Status_PerTrans_Recv] int NULL,
  [Lmt_PerTrans_Recv] float NULL,
  [Lmt_Daily_Recv] float NULL,
  [Curr_Daily_Recv] float NULL,
  [Lmt_Overall_Recv] float NULL,
  [Curr_Overall_Recv] float NULL,
  [Status_PerTrans_Send] int NULL,
  [Lmt_PerTrans_Send] float NULL,
  [Lmt_Daily_Send] float NULL,
  [Curr_Daily_Send] float NULL,
  [Lmt_Overall_Send] float NULL,
  [Curr_Overall_Send] float NULL,
  [Status_PerTrans_Dept] int NULL,
  [Lmt_PerTrans_Dept] float NULL,
  [Lmt_Daily_Dept] float NULL,
  [Curr_Daily_Dept] float NULL,
  [Lmt_Overall_Dept] float NULL,
  [Curr_Overall_Dept] float NULL,
  [Status_PerTrans_WDraw] int NULL,
  [Lmt_PerTrans_WDraw] float NULL,
  [Lmt_Daily_WDraw] float NULL,
  [Curr_Daily_WDraw] float NULL,
  [Lmt_Overall_WDraw] float NULL,
  [Curr_Overall_WDraw] float NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL,
  [Fee_Dept] float NULL,
  [Fee_WDraw] float NULL,
  [Fee_Send] float NULL,
  [Fee_Recv] float NULL,
  [Process_Dept] int NULL,
  [Process_WDraw] int NULL,
  [Process_Send] int NULL,
  [Process_Recv] int NULL,
  [Debit] int NULL,
  [Credit] int NULL,
  [Tag] nvarchar(20) NULL
);

CREATE TABLE [dbo].[tbl_WLT_Adm_Account] (
  [Tag] nvarchar(20) NULL,
  [Currency] nvarchar(10) NULL,
  [Balance] float NULL,
  [Pending] float NULL,
  [Fee] float NULL
);

CREATE TABLE [dbo].[tbl_Adm_Curr_ExchRate] (
  [BaseCurr] nvarchar(10) NULL,
  [Logo] nvarchar(500) NULL
);

-- Wallet ledger, transfers and payment sources (014)
CREATE TABLE [dbo].[tbl_UserLedger] (
  [LedgerId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [LoginId] int NULL,
  [Account] nvarchar(30) NULL,
  [Status] int NULL,
  [Source] int NULL,
  [TransType] int NULL,
  [Amount] float NULL,
  [Fee] float NULL,
  [Debit_Credit] int NULL,
  [Reference] nvarchar(50) NULL,
  [Remarks_Client] nvarchar(500) NULL,
  [Remarks_Admin] nvarchar(500) NULL,
  [CreatedOn] datetime NULL,
  [ScheduledOn] datetime NULL,
  [Remarks_Trans] nvarchar(500) NULL,
  [ExchRate] float NULL
);

CREATE TABLE [dbo].[tbl_Internal_Transfer] (
  [Timestamp] datetime NULL,
  [LedgerId_Send] bigint NULL,
  [LedgerId_Recv] bigint NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_User_Out_Trans] (
  [TransID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [LoginID] int NULL,
  [LedgerID] bigint NULL,
  [TransType] int NULL,
  [Dept_WDrawID] int NULL,
  [Status] int NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL,
  [Reserve5] nvarchar(255) NULL,
  [Reserve6] nvarchar(255) NULL,
  [CreatedOn] datetime NULL,
  [Reserve7] nvarchar(255) NULL,
  [Reserve8] nvarchar(255) NULL,
  [Reserve9] nvarchar(255) NULL,
  [Reserve10] nvarchar(255) NULL
);

CREATE TABLE [dbo].[tbl_User_Dept] (
  [LoginID] int NULL,
  [SourceID] int NULL,
  [UserSourceID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [SourceType] int NULL,
  [USER_ADMIN] int NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL,
  [Reserve5] nvarchar(255) NULL,
  [Reserve6] nvarchar(255) NULL,
  [Reserve7] nvarchar(255) NULL,
  [Reserve8] nvarchar(255) NULL,
  [Reserve9] nvarchar(255) NULL,
  [Reserve10] nvarchar(255) NULL,
  [Status] int NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_User_WDraw] (
  [UserWdrawID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [LoginID] int NULL,
  [Status] int NULL,
  [Default] int NULL,
  [SourceType] int NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL,
  [Reserve5] nvarchar(255) NULL,
  [Reserve6] nvarchar(255) NULL,
  [Reserve7] nvarchar(255) NULL,
  [Reserve8] nvarchar(255) NULL,
  [Reserve9] nvarchar(255) NULL,
  [Reserve10] nvarchar(255) NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_CashCard] (
  [CashCardID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Cashcard] nvarchar(50) NULL,
  [Source] int NULL,
  [Status] int NULL,
  [Amount] decimal(18,4) NULL,
  [Currency] nvarchar(10) NULL,
  [Pin] int NULL,
  [CreatedTo] int NULL,
  [CreatedFrom] int NULL,
  [LedgerTo] bigint NULL,
  [LedgerFrom] bigint NULL,
  [Remarks] nvarchar(255) NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_WLT_Bulk_File] (
  [WalletFileID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Reference] nvarchar(50) NULL,
  [FileName] nvarchar(255) NULL,
  [Total_Amt_Req] float NULL,
  [Total_Amt_Success] float NULL,
  [Total_Amt_Failed] float NULL,
  [Total_Trans_Req] int NULL,
  [Total_Trans_Success] int NULL,
  [Total_Trans_Failed] int NULL,
  [Currency] nvarchar(10) NULL,
  [WalletID] nvarchar(50) NULL,
  [WDraw_Source] int NULL,
  [UserID] int NULL,
  [CreatedOn] datetime NULL,
  [UpdatedOn] datetime NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_WLT_Bulk_Payout] (
  [WalletPayoutID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Reference] nvarchar(50) NULL,
  [Amount] float NULL,
  [UserID] int NULL,
  [WDrawSource] int NULL,
  [FileID] int NULL,
  [Status] int NULL,
  [RemarkID] int NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL,
  [Reserve5] nvarchar(255) NULL,
  [Reserve6] nvarchar(255) NULL,
  [Reserve7] nvarchar(255) NULL,
  [Reserve8] nvarchar(255) NULL,
  [OutReference] nvarchar(100) NULL,
  [Receipt] nvarchar(500) NULL,
  [CreatedOn] datetime NULL,
  [Name] nvarchar(200) NULL,
  [Email] nvarchar(200) NULL,
  [Phone] nvarchar(50) NULL
);

-- Manual deposits, bank receipts and deposit sources (014)
CREATE TABLE [dbo].[tbl_WLT_Manual_Dept] (
  [PayID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [RemarkID] int NULL,
  [UserID] int NULL,
  [DeptSrcID] int NULL,
  [Status] int NULL,
  [Amount] float NULL,
  [UTR] nvarchar(100) NULL,
  [Receipt] nvarchar(500) NULL,
  [Timestamp] datetime NULL,
  [Reference] nvarchar(50) NULL,
  [Agent] int NULL,
  [LedgerID] bigint NULL,
  [Amount_Orig] float NULL,
  [ExchRate] float NULL
);

CREATE TABLE [dbo].[tbl_Trans_Manual_Recpt] (
  [PayID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [RemarkID] int NULL,
  [UserID] int NULL,
  [BankID] int NULL,
  [Source] int NULL,
  [Type] int NULL,
  [Status] int NULL,
  [Amount] float NULL,
  [Currency] nvarchar(10) NULL,
  [UTR] nvarchar(100) NULL,
  [Receipt] nvarchar(500) NULL,
  [Timestamp] datetime NULL,
  [Reference] nvarchar(50) NULL,
  [Agent] int NULL,
  [LedgerID] bigint NULL
);

CREATE TABLE [dbo].[tbl_Trans_Bank] (
  [BankID] int NULL,
  [Bank] nvarchar(200) NULL
);

CREATE TABLE [dbo].[tbl_WLT_Dept_Source] (
  [DeptID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [SrcID] int NULL,
  [Status] int NULL,
  [CreatedBy] int NULL,
  [Fee] float NULL,
  [Processing] nvarchar(50) NULL,
  [Currency] nvarchar(10) NULL,
  [Reserve1] nvarchar(255) NULL,
  [Reserve2] nvarchar(255) NULL,
  [Reserve3] nvarchar(255) NULL,
  [Reserve4] nvarchar(255) NULL,
  [Reserve5] nvarchar(255) NULL,
  [Reserve6] nvarchar(255) NULL,
  [Reserve7] nvarchar(255) NULL,
  [CreatedOn] datetime NULL,
  [DeptName] nvarchar(100) NULL,
  [BaseCurr] nvarchar(10) NULL,
  [ExchRate] float NULL,
  [AUTO_MANUAL] int NULL
);

-- Wallet snapshots and statistics (014)
CREATE TABLE [dbo].[tbl_WLT_User_Bal_Snap] (
  [Profile] int NULL,
  [Account] nvarchar(30) NULL,
  [Timestamp] datetime NULL,
  [Balance] float NULL,
  [Pending] float NULL,
  [Min_Bal] float NULL,
  [Max_Bal] float NULL,
  [Dept] float NULL,
  [WDraw] float NULL
);

CREATE TABLE [dbo].[tbl_WLT_User_Bal_Snap_T] (
  [Timestamp] datetime NULL,
  [Account] nvarchar(30) NULL,
  [Balance] float NULL,
  [Min_Bal] float NULL,
  [Max_Bal] float NULL
);

CREATE TABLE [dbo].[tbl_WLT_Adm_Snap_TM] (
  [Tag] nvarchar(20) NULL,
  [Currency] nvarchar(10) NULL,
  [Timestamp] datetime NULL,
  [Balance] float NULL,
  [Pending] float NULL
);

CREATE TABLE [dbo].[Stat_WLT_Adm_Dept_Daily] (
  [Deposit] float NULL,
  [Withdraw] float NULL,
  [Internal] float NULL,
  [Curr] nvarchar(10) NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[Stat_WLT_Adm_Dept] (
  [Deposit] float NULL,
  [Withdraw] float NULL,
  [Internal] float NULL,
  [Curr] nvarchar(10) NULL
);

CREATE TABLE [dbo].[Stat_WLT_Usr_Dept] (
  [Deposit] float NULL,
  [Send] float NULL,
  [Receive] float NULL,
  [Withdraw] float NULL,
  [Account] nvarchar(30) NULL
);

CREATE TABLE [dbo].[Stat_WLT_Usr_Dept_Daily] (
  [Deposit] float NULL,
  [Send] float NULL,
  [Receive] float NULL,
  [Withdraw] float NULL,
  [Account] nvarchar(30) NULL,
  [Timestamp] datetime NULL
);

-- Exchange rates (005)
CREATE TABLE [dbo].[tbl_Curr_Source] (
  [CurrSourceID] int NULL,
  [Type] int NULL,
  [PriorityIdx] int NULL,
  [URL] nvarchar(500) NULL,
  [Base] nvarchar(10) NULL,
  [LastScan] datetime NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_Curr_DeriveSymbol] (
  [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Symbol] nvarchar(20) NULL,
  [SymbolMap] nvarchar(20) NULL,
  [Reverse] int NULL
);

CREATE TABLE [dbo].[tbl_Curr_Master] (
  [SourceID] int NULL,
  [SourcePair] nvarchar(20) NULL,
  [Rate] float NULL
);

-- IB referrals, plans and commissions (003)
CREATE TABLE [dbo].[tbl_IBReferal] (
  [MasterId] bigint NULL,
  [ReferredBy] bigint NULL,
  [CommissionPlan] int NULL,
  [Status] int NULL,
  [TotalBusiness] float NULL,
  [TotalLots] float NULL,
  [TotalRefer] int NULL,
  [SelfBusiness] float NULL,
  [SelfLots] float NULL,
  [SelfRefer] int NULL,
  [DirectBusiness] float NULL,
  [Directlot] float NULL,
  [DirectRefer] int NULL,
  [FormId] int NULL
);

CREATE TABLE [dbo].[tbl_Stat_CalcTm] (
  [StatTm] datetime NULL,
  [Duration_Min] int NULL,
  [Adjustment] int NULL,
  [StatWeekly] datetime NULL,
  [StatMonthly] datetime NULL,
  [StatDaily] datetime NULL
);

CREATE TABLE [dbo].[tbl_Manager] (
  [ManagerIndex] int NULL,
  [ManagerID] int NULL,
  [Password] nvarchar(200) NULL,
  [ServerConfig] nvarchar(500) NULL,
  [DEMO_LIVE] int NULL
);

CREATE TABLE [dbo].[tbl_IBCommission_Plan] (
  [CommissionId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [CommissionName] nvarchar(100) NULL,
  [TradeBreak] int NULL,
  [Broker_Share_ID] int NULL,
  [Broker_Share] float NULL,
  [Profit_Share_ID] int NULL,
  [Profit_Share] float NULL,
  [Dept_Share_ID] int NULL,
  [Dept_Share] float NULL,
  [WDraw_Share_ID] int NULL,
  [WDraw_Share] float NULL,
  [CreatedOn] datetime NULL,
  [Default] int NULL
);

CREATE TABLE [dbo].[tbl_IBSharing_Plan] (
  [SharingID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [SharingName] nvarchar(100) NULL,
  [CreatedOn] datetime NULL,
  [Source] int NULL
);

CREATE TABLE [dbo].[tbl_IBSharing_Lvl] (
  [CommShareId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [SharingID] int NULL,
  [LevelIndex] int NULL,
  [SharingSource] int NULL,
  [Leve1] nvarchar(max) NULL,
  [Leve2] nvarchar(max) NULL,
  [Leve3] nvarchar(max) NULL,
  [Leve4] nvarchar(max) NULL,
  [Leve5] nvarchar(max) NULL,
  [Leve6] nvarchar(max) NULL,
  [Leve7] nvarchar(max) NULL,
  [Leve8] nvarchar(max) NULL,
  [Leve9] nvarchar(max) NULL,
  [Leve10] nvarchar(max) NULL
);

CREATE TABLE [dbo].[tbl_IB_Def_Pkg_CommP] (
  [PkgID] int NULL,
  [CommID] int NULL
);

CREATE TABLE [dbo].[tbl_IB_SubIB_Earn] (
  [EarNID] int NULL,
  [Profile] bigint NULL,
  [Referral] bigint NULL,
  [Commission] float NULL,
  [Timestamp] datetime NULL,
  [Level] int NULL,
  [Lot] float NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_IB_SubIB_Comm] (
  [Account] bigint NULL,
  [Profile] bigint NULL,
  [Referral] bigint NULL,
  [Commission] float NULL,
  [Timestamp] datetime NULL,
  [Level] int NULL,
  [Lot] float NULL
);

CREATE TABLE [dbo].[tbl_IB_Earn] (
  [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Profile] bigint NULL,
  [Commission] float NULL,
  [Timestamp] datetime NULL,
  [FromCount] int NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_IB_Adm_Daily_Earn] (
  [Commission] float NULL,
  [Timestamp] datetime NULL,
  [FromCount] int NULL
);

CREATE TABLE [dbo].[tbl_IB_Adm_Earn_Ovl] (
  [Commission] float NULL,
  [FromCount] int NULL
);

-- Trading statistics (003)
CREATE TABLE [dbo].[tbl_Stat_Daily_Snap] (
  [w_Deposit] float NULL,
  [w_Withdraw] float NULL,
  [a_Deposit] float NULL,
  [a_Withdraw] float NULL,
  [Lots] float NULL,
  [Profit] float NULL,
  [Loss] float NULL,
  [NetPL] float NULL,
  [Commission] float NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[tbl_Stat_Overall_Snap] (
  [w_Deposit] float NULL,
  [w_Withdraw] float NULL,
  [a_Deposit] float NULL,
  [a_Withdraw] float NULL,
  [Lots] float NULL,
  [Profit] float NULL,
  [Loss] float NULL,
  [NetPL] float NULL,
  [Commission] float NULL,
  [ActiveTrader] int NULL,
  [InActiveTrader] int NULL,
  [LastUpdated] datetime NULL
);

CREATE TABLE [dbo].[tbl_Stat_Overall_User] (
  [MasterID] bigint NULL,
  [Account] bigint NULL,
  [TradedLot] float NULL,
  [Profit] float NULL,
  [Loss] float NULL,
  [Dept] float NULL,
  [WDraw] float NULL,
  [NetPL] float NULL,
  [LastUpdatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_Stat_Daily_User] (
  [Timestamp] datetime NULL,
  [Profile] bigint NULL,
  [Account] bigint NULL,
  [TradedLot] float NULL,
  [Profit] float NULL,
  [Loss] float NULL,
  [NetPL] float NULL,
  [Balance] float NULL,
  [Equity] float NULL,
  [Dept] float NULL,
  [WDraw] float NULL,
  [Drawdown] float NULL,
  [LastUpdatedOn] datetime NULL
);

-- Affiliate users, plans and signup (003)
CREATE TABLE [dbo].[tbl_AFL_Commission_Plan] (
  [CommissionId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [CommissionName] nvarchar(100) NULL,
  [EligibleMin] float NULL,
  [EligibleMax] float NULL,
  [Validate_T_Busi] float NULL,
  [Validate_T_Cap] float NULL,
  [Validate_D_Refer] float NULL,
  [TradeBreak] int NULL,
  [Broker_Share_ID] int NULL,
  [Broker_Share_Type] int NULL,
  [Broker_Share] float NULL,
  [Profit_Share_ID] int NULL,
  [Profit_Share_Type] int NULL,
  [Profit_Share] float NULL,
  [Dept_Share_ID] int NULL,
  [Dept_Share_Type] int NULL,
  [Dept_Share] float NULL,
  [WDraw_Share_ID] int NULL,
  [WDraw_Share_Type] int NULL,
  [WDraw_Share] float NULL,
  [Invest_Share_ID] int NULL,
  [Invest_Share_Type] int NULL,
  [Invest_Share] float NULL,
  [Holding_Share_ID] int NULL,
  [Holding_Share_Type] int NULL,
  [Holding_Share] float NULL,
  [CreatedOn] datetime NULL,
  [Default] int NULL,
  [Rewards] nvarchar(500) NULL
);

CREATE TABLE [dbo].[tbl_AFL_Users] (
  [ProfileID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Stage] int NULL,
  [First] nvarchar(100) NULL,
  [Last] nvarchar(100) NULL,
  [Phone] nvarchar(50) NULL,
  [Email] nvarchar(200) NULL,
  [Password] nvarchar(200) NULL,
  [Pass_Pin] nvarchar(200) NULL,
  [Status_Login] int NULL,
  [Status_Trade] int NULL,
  [Status_KYC] int NULL,
  [Source] int NULL,
  [RMID] int NULL,
  [Addr] nvarchar(500) NULL,
  [City] nvarchar(100) NULL,
  [State] nvarchar(100) NULL,
  [Country] nvarchar(100) NULL,
  [Zipcode] nvarchar(20) NULL,
  [CreatedOn] datetime NULL,
  [ModifiedOn] datetime NULL,
  [LastLogin] datetime NULL,
  [PkgID] int NULL,
  [ReferCode] nvarchar(50) NULL,
  [ReferBy] int NULL
);

CREATE TABLE [dbo].[tbl_AFL_Signup_Temp] (
  [AFL_TempID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [First] nvarchar(100) NULL,
  [Last] nvarchar(100) NULL,
  [UserName] nvarchar(200) NULL,
  [Password] nvarchar(200) NULL,
  [Refer] nvarchar(50) NULL,
  [IPAddr] nvarchar(50) NULL,
  [Signupcode] nvarchar(50) NULL,
  [Source] int NULL,
  [Status] int NULL,
  [CreatedOn] datetime NULL
);

CREATE TABLE [dbo].[tbl_Temp_UIDs] (
  [Token] nvarchar(100) NULL,
  [Profile] int NULL,
  [TypeID] int NULL,
  [Status] int NULL,
  [CreatedOn] datetime NULL
);

-- Affiliate earnings and level income (003)
CREATE TABLE [dbo].[tbl_AFL_Earn_Daily] (
  [Profile] int NULL,
  [Commission] float NULL,
  [Timestamp] datetime NULL,
  [Source] int NULL,
  [Comment] nvarchar(500) NULL
);

CREATE TABLE [dbo].[tbl_AFL_Earn_Src_Ovl] (
  [Profile] int NULL,
  [Source] int NULL,
  [Commission] float NULL,
  [Comment] nvarchar(500) NULL
);

CREATE TABLE [dbo].[tbl_AFL_Earn_Ovl] (
  [Profile] int NULL,
  [Commission] float NULL,
  [Comment] nvarchar(500) NULL
);

CREATE TABLE [dbo].[tbl_AFL_Adm_Lvl_Daily] (
  [Commission] float NULL,
  [Value] float NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[tbl_AFL_Adm_Earn_Daily] (
  [Commission] float NULL,
  [Timestamp] datetime NULL,
  [Source] int NULL,
  [Comment] nvarchar(500) NULL
);

CREATE TABLE [dbo].[tbl_AFL_Adm_Ovl_Com] (
  [DailyCash] float NULL,
  [LvlIncome] float NULL,
  [Val1] float NULL,
  [Val2] float NULL,
  [Val3] float NULL,
  [Val4] float NULL,
  [Val5] float NULL,
  [LastTm] datetime NULL
);

CREATE TABLE [dbo].[tbl_AFL_Lvl_Prm_Src_Lvl_Comm] (
  [Profile] int NULL,
  [Source] int NULL,
  [Level] int NULL,
  [Commission] float NULL,
  [Value] float NULL,
  [Timestamp] datetime NULL,
  [From] int NULL,
  [Comment] nvarchar(500) NULL
);

CREATE TABLE [dbo].[tbl_AFL_Lvl_Prm_Src_Comm] (
  [Profile] int NULL,
  [Source] int NULL,
  [Commission] float NULL,
  [Value] float NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[tbl_AFL_Lvl_Prm_Lvl_Comm] (
  [Profile] int NULL,
  [Level] int NULL,
  [Commission] float NULL,
  [Value] float NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[tbl_AFL_Lvl_Prm_Comm] (
  [Profile] int NULL,
  [Commission] float NULL,
  [Value] float NULL,
  [Timestamp] datetime NULL
);

CREATE TABLE [dbo].[tbl_AFL_Lvl_Sub_Comm] (
  [Timestamp] datetime NULL,
  [Profile] int NULL,
  [Referral] int NULL,
  [Source] int NULL,
  [Commission] float NULL,
  [Level] int NULL,
  [Value] float NULL
);

CREATE TABLE [dbo].[tbl_AFL_Stat_DSH] (
  [Profile] int NULL,
  [UpdatedOn] datetime NULL,
  [RewardID_Achi] int NULL,
  [RewardID_Await] int NULL,
  [Perc_Val1] float NULL,
  [Perc_Val2] float NULL,
  [Perc_Val3] float NULL,
  [Recent_Val1] float NULL,
  [Recent_Val2] float NULL,
  [Recent_Val3] float NULL
);

-- Affiliate rewards, holding packages and withdrawals (003)
CREATE TABLE [dbo].[tbl_AFL_Reward_Cfg] (
  [RewardID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Reward] nvarchar(200) NULL,
  [T_Business] float NULL,
  [T_Lot] float NULL,
  [T_Refer] int NULL,
  [S_Business] float NULL,
  [S_Lot] float NULL,
  [S_Refer] int NULL,
  [Locking_Days] int NULL,
  [BannerPath1] nvarchar(500) NULL,
  [BannerPath2] nvarchar(500) NULL,
  [BannerPath3] nvarchar(500) NULL,
  [Duration_Valid] int NULL,
  [RewardInfo] nvarchar(max) NULL,
  [RewardTC] nvarchar(max) NULL,
  [Status] int NULL
);

CREATE TABLE [dbo].[tbl_AFL_Reward_Trg] (
  [RewardTrgID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [RewardID] int NULL,
  [Profile] int NULL,
  [TriggerLog] nvarchar(max) NULL,
  [Timestamp] datetime NULL,
  [Status] int NULL,
  [TimestampVal] datetime NULL
);

CREATE TABLE [dbo].[tbl_AFL_Holding] (
  [HoldingID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [Holding] nvarchar(100) NULL,
  [RangeCfg] nvarchar(max) NULL,
  [LockingDays] int NULL
);

CREATE TABLE [dbo].[tbl_WLT_WDraw] (
  [WDrawReq] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
  [ProfileID] bigint NULL,
  [Amt] money NULL,
  [CB_BL] int NULL,
  [Comment] nvarchar(500) NULL,
  [Timestamp] datetime NULL,
  [Status] int NULL
);

-- Single-row tables that must exist
INSERT INTO [dbo].[tbl_Stat_CalcTm] ([StatTm], [Duration_Min], [Adjustment], [StatWeekly], [StatMonthly], [StatDaily]) VALUES ('2026-01-01 00:00:00', 60, 0, '2026-01-01 00:00:00', '2026-01-01 00:00:00', '2026-01-01 00:00:00');
INSERT INTO [dbo].[tbl_Stat_Overall_Snap] ([w_Deposit], [w_Withdraw], [a_Deposit], [a_Withdraw], [Lots], [Profit], [Loss], [NetPL], [Commission], [ActiveTrader], [InActiveTrader], [LastUpdated]) VALUES (0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, '2026-01-01 00:00:00');
INSERT INTO [dbo].[tbl_AFL_Adm_Ovl_Com] ([DailyCash], [LvlIncome], [Val1], [Val2], [Val3], [Val4], [Val5], [LastTm]) VALUES (0, 0, 0, 0, 0, 0, 0, '2026-01-01 00:00:00');
INSERT INTO [dbo].[tbl_Settings_Misc] ([ResetURL], [Fee_Source]) VALUES ('', 0);

-- Settings that point at this machine: the stand-ins of the README's start (SMTP on 2525, rate sources on 8480).
INSERT INTO [dbo].[tbl_Mail_SMTP] ([DealerId], [Server], [Port], [PartnerId], [UserName], [Password], [EnableSSL], [Timeout]) VALUES (1001, '127.0.0.1', 2525, 1001, 'noreply@nx.test', '', 0, 10000);
INSERT INTO [dbo].[tbl_Curr_Source] ([CurrSourceID], [Type], [PriorityIdx], [URL], [Base], [LastScan], [Status]) VALUES (1, 1, 1, 'http://127.0.0.1:8480/openrate', 'USD', '2026-01-01 00:00:00', 1);
INSERT INTO [dbo].[tbl_Curr_Source] ([CurrSourceID], [Type], [PriorityIdx], [URL], [Base], [LastScan], [Status]) VALUES (2, 2, 2, 'http://127.0.0.1:8480/exchrate/', 'USD', '2026-01-01 00:00:00', 1);

-- Mail templates of dealer 1001, one per MailType the code sends, with the tokens its caller fills.
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'OTP_EMAIL', 'OTP [#OTP]', 'Dear [#User_Name], your OTP is [#OTP].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'LOGIN_CREDENTIALS', 'Your login credentials', 'Dear [#User_Name], log in with [#Email] and password [#Pass].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'WLT_ACCOUNT', 'Wallet [#ACCOUNT] opened', 'Dear [#User_Name], your [#CURRENCY] wallet account [#ACCOUNT] was opened on [#TIME].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'WLT_CASHCARD_CREATE', 'Cash card [#REFERENCE]', 'Dear [#User_Name], a cash card of [#AMOUNT] [#CURRENCY] was issued from [#WLT_ACCOUNT] on [#TIME].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'WLT_CASHCARD_REDEEM', 'Cash card [#REFERENCE] redeemed', 'Dear [#User_Name], [#AMOUNT] [#CURRENCY] was credited to [#WLT_CREDIT_ACCOUNT] on [#TIME].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'AFL_SIGNUP', 'Signup code [#Code]', 'Dear [#User_Name], your signup code is [#Code].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'AFL_RESET_URL', 'Reset token [#Token]', 'Dear [#User_Name], your password reset token is [#Token].', '', '');
INSERT INTO [dbo].[tbl_Mail_Template] ([DealerId], [MailType], [MailSubject], [MailBody], [MailCc], [MailBcc]) VALUES (1001, 'AFL_RESET_PWD', 'New password [#Pass]', 'Dear [#User_Name], your new password is [#Pass].', '', '');
