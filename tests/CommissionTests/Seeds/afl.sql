-- AFL side of CommissionLib (profiles 350-399), read at start-up. 351 <- 352, 353 is the referral tree.
-- The daily and monthly marks are in the past, so both earning workers run at start:
-- cash-back of 2026-01-01 from the snapshots of that day (352: Max 30000 in tier 20001 at 0.12% = 36.00;
-- 358: Max 150000 in tier 100001 at 0.16% = 240.00) and the holding bonus of the 30 days up to 2026-01-01
-- from the lowest Min_Bal before it (352: 30000 under 500001 at 40% = 12000; 358: 600000 at 50% = 300000).
UPDATE tbl_Stat_CalcTm SET StatDaily = '2026-01-01 10:00:00', StatMonthly = '2026-01-01 00:00:00';
-- AFL plan 1 (default): cash-back 10% shared through sharing plan 350, holding bonus passed through (FEE) to plan 351
INSERT INTO tbl_AFL_Commission_Plan (CommissionName, EligibleMin, EligibleMax, Validate_T_Busi, Validate_T_Cap, Validate_D_Refer, TradeBreak, Broker_Share_ID, Broker_Share_Type, Broker_Share, Profit_Share_ID, Profit_Share_Type, Profit_Share, Dept_Share_ID, Dept_Share_Type, Dept_Share, WDraw_Share_ID, WDraw_Share_Type, WDraw_Share, Invest_Share_ID, Invest_Share_Type, Invest_Share, Holding_Share_ID, Holding_Share_Type, Holding_Share, CreatedOn, [Default], Rewards) VALUES ('AFL-P1', 0, 100000, 0, 0, 0, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 350, 1, 10, 351, 4, 0, '2024-01-01 00:00:00', 1, '3,5');
INSERT INTO tbl_IBSharing_Lvl (SharingID, LevelIndex, SharingSource, Leve1, Leve2, Leve3, Leve4, Leve5, Leve6, Leve7, Leve8, Leve9, Leve10) VALUES
  (350, 1, 1, '5,0,0', '', '', '', '', '', '', '', '', ''),
  (351, 1, 1, '2,0,0', '', '', '', '', '', '', '', '', '');
SET IDENTITY_INSERT tbl_AFL_Users ON;
INSERT INTO tbl_AFL_Users (ProfileID, Stage, First, Last, Phone, Email, Password, Pass_Pin, Status_Login, Status_Trade, Status_KYC, Source, RMID, Addr, City, State, Country, Zipcode, CreatedOn, ModifiedOn, LastLogin, PkgID, ReferCode, ReferBy) VALUES
  (351, 1, 'Bob', 'Afl', '351351', 'bob@afl.test', 'pw351', 'pw351', 1, 1, 2, 1, 1, '', '', '', '', '', '2024-01-01 00:00:00', '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1, 'AFLREF351', 0),
  (352, 1, 'Cid', 'Afl', '352352', 'cid@afl.test', 'pw352', 'pw352', 1, 1, 2, 1, 1, '', '', '', '', '', '2024-01-02 00:00:00', '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1, 'AFLREF352', 351),
  (353, 1, 'Dan', 'Afl', '353353', 'dan@afl.test', 'pw353', 'pw353', 1, 1, 2, 1, 1, '', '', '', '', '', '2024-01-03 00:00:00', '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1, 'AFLREF353', 351),
  (356, 1, 'Eve', 'Afl', '356356', 'eve@afl.test', 'pw356', 'pw356', 1, 1, 2, 1, 1, '', '', '', '', '', '2024-01-06 00:00:00', '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1, 'AFLREF356', 0),
  (357, 1, 'Fay', 'Afl', '357357', 'fay@afl.test', 'pw357', 'pw357', 1, 1, 2, 1, 1, '', '', '', '', '', '2024-01-07 00:00:00', '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1, 'AFLREF357', 0),
  (358, 1, 'Hal', 'Afl', '358358', 'hal@afl.test', 'pw358', 'pw358', 1, 1, 2, 1, 1, '', '', '', '', '', '2024-01-08 00:00:00', '2024-01-01 00:00:00', '2024-01-01 00:00:00', 1, 'AFLREF358', 0);
SET IDENTITY_INSERT tbl_AFL_Users OFF;
INSERT INTO tbl_IBReferal (MasterId, ReferredBy, CommissionPlan, Status, TotalBusiness, TotalLots, TotalRefer, SelfBusiness, SelfLots, SelfRefer, DirectBusiness, Directlot, DirectRefer, FormId) VALUES
  (351, 0, 1, 1, 0, 0, 0, 0, 0, 0, 250, 1.5, 2, 0),
  (352, 351, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (353, 351, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO tbl_Users (ProfileID, First, Last, Email, Phone, Password, UserCode, ReferCode, Addr, City, State, Country, Zipcode, CreatedOn) VALUES
  (351, 'Bob', 'Afl', 'bob@afl.test', '351351', 'pw', 'U351', 'AFLREF351', '', '', '', '', '', '2024-01-01 00:00:00'),
  (352, 'Cid', 'Afl', 'cid@afl.test', '352352', 'pw', 'U352', 'AFLREF352', '', '', '', '', '', '2024-01-01 00:00:00'),
  (356, 'Eve', 'Afl', 'eve@afl.test', '356356', 'pw', 'U356', 'AFLREF356', '', '', '', '', '', '2024-01-01 00:00:00'),
  (357, 'Fay', 'Afl', 'fay@afl.test', '357357', 'pw', 'U357', 'AFLREF357', '', '', '', '', '', '2024-01-01 00:00:00'),
  (398, 'Gus', 'Afl', 'gus@afl.test', '398398', 'old398', 'U398', 'AFLREF398', '', '', '', '', '', '2024-01-01 00:00:00');
-- BALANCE wallet accounts; 357 may not send (its wallet calls fail)
INSERT INTO tbl_User_Account_Lmt (LoginId, Account, Currency, Status, Balance, Pending, Status_PerTrans_Recv, Lmt_PerTrans_Recv, Lmt_Daily_Recv, Curr_Daily_Recv, Lmt_Overall_Recv, Curr_Overall_Recv, Status_PerTrans_Send, Lmt_PerTrans_Send, Lmt_Daily_Send, Curr_Daily_Send, Lmt_Overall_Send, Curr_Overall_Send, Status_PerTrans_Dept, Lmt_PerTrans_Dept, Lmt_Daily_Dept, Curr_Daily_Dept, Lmt_Overall_Dept, Curr_Overall_Dept, Status_PerTrans_WDraw, Lmt_PerTrans_WDraw, Lmt_Daily_WDraw, Curr_Daily_WDraw, Lmt_Overall_WDraw, Curr_Overall_WDraw, CreatedOn, UpdatedOn, Fee_Dept, Fee_WDraw, Fee_Send, Fee_Recv, Process_Dept, Process_WDraw, Process_Send, Process_Recv, Debit, Credit, Tag) VALUES
  (352, 'AFL352', 'INR', 1, 30000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 'BALANCE'),
  (353, 'AFL353', 'INR', 1, 0, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 'BALANCE'),
  (356, 'AFL356', 'INR', 1, 500, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 'BALANCE'),
  (357, 'AFL357', 'INR', 1, 500, 0, 1, 1000000, 1000000, 0, 1000000, 0, 2, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 'BALANCE'),
  (358, 'AFL358', 'INR', 1, 150000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, 1, 1000000, 1000000, 0, 1000000, 0, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 'BALANCE');
INSERT INTO tbl_WLT_User_Bal_Snap (Profile, Account, [Timestamp], Balance, Pending, Min_Bal, Max_Bal, Dept, WDraw) VALUES
  (352, 'AFL352', '2025-12-20 00:00:00', 30000, 0, 30000, 30000, 0, 0),
  (352, 'AFL352', '2026-01-01 12:00:00', 30000, 0, 0, 30000, 0, 0),
  (358, 'AFL358', '2025-12-20 00:00:00', 600000, 0, 600000, 600000, 0, 0),
  (358, 'AFL358', '2026-01-01 12:00:00', 150000, 0, 0, 150000, 0, 0);
-- wallet package for accounts opened on signup
INSERT INTO tbl_Adm_AccountType (AccountType, Currency, Lmt_UserNonSend_Overall, Lmt_UserNonSend_Single, Lmt_UserNonSend_Daily, Lmt_UserSend_Overall, Lmt_UserSend_Single, Lmt_UserSend_Daily, Lmt_UserNonRecv_Overall, Lmt_UserNonRecv_Single, Lmt_UserNonRecv_Daily, Lmt_UserRecv_Overall, Lmt_UserRecv_Single, Lmt_UserRecv_Daily, Lmt_UserNonWDraw_Overall, Lmt_UserNonWDraw_Single, Lmt_UserNonWDraw_Daily, Lmt_UserWDraw_Overall, Lmt_UserWDraw_Single, Lmt_UserWDraw_Daily, Lmt_UserNonUpload_Overall, Lmt_UserNonUpload_Single, Lmt_UserNonUpload_Daily, Lmt_UserUpload_Overall, Lmt_UserUpload_Single, Lmt_UserUpload_Daily, Lmt_UserNonTurnOver_Overall, Lmt_UserNonTurnOver_Daily, Lmt_UserTurnOver_Overall, Lmt_UserTurnOver_Daily, [Default], CreatedOn, UpdatedOn, Fee_Dept, Fee_WDraw, Fee_Send, Fee_Recv, Process_Dept, Process_WDraw, Process_Send, Process_Recv, Multiple) VALUES ('AFL-INR', 'INR', 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1000000, 1, '2024-01-01 00:00:00', '2024-01-01 00:00:00', 0, 0, 0, 0, 1, 1, 1, 1, 1);
INSERT INTO tbl_WLT_Adm_Account (Tag, Currency, Balance, Pending, Fee) VALUES ('BALANCE', 'INR', 0, 0, 0);
-- yesterday's dashboard row of 353 (the backfill starts a new day on it); an overall earning of 355 with no daily row
INSERT INTO tbl_AFL_Stat_DSH (Profile, UpdatedOn, RewardID_Achi, RewardID_Await, Perc_Val1, Perc_Val2, Perc_Val3, Recent_Val1, Recent_Val2, Recent_Val3) VALUES (353, '2026-01-02 10:00:00', 0, 0, 0, 0, 0, 5, 7, 0);
INSERT INTO tbl_AFL_Earn_Ovl (Profile, Commission, Comment) VALUES (355, 7.5, 'seed');
INSERT INTO tbl_AFL_Lvl_Sub_Comm ([Timestamp], Profile, Referral, Source, Commission, [Level], [Value]) VALUES ('2024-05-02 10:00:00', 354, 352, 1, 2.5, 1, 50.5);
-- a pending withdrawal of 357, whose refund the wallet refuses
INSERT INTO tbl_WLT_WDraw (ProfileID, Amt, CB_BL, Comment, [Timestamp], Status) VALUES (357, 40, 1, 'seed', '2024-05-03 10:00:00', 1);
