-- Core libraries (profiles 100-199): users read by KYC, OTP, activation and the message centre's lookup.
INSERT INTO tbl_Users ([ProfileID], [First], [Name], [Email], [Password], [Status_Login], [Stage]) VALUES (101, 'Kay', 'Kay', 'kay@core.test', 'k@1', 1, 0);
INSERT INTO tbl_Users ([ProfileID], [First], [Name], [Email], [Password], [Status_Login], [Stage]) VALUES (102, 'Ann', 'Ann', 'ann@core.test', 'p@ss', 1, 0);
INSERT INTO tbl_Users ([ProfileID], [First], [Name], [Email], [Password], [Status_Login], [Stage]) VALUES (104, 'Mo', 'Mo', 'mo@core.test', 'm@1', 1, 0);
