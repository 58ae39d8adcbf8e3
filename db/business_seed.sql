-- The template company mrsjty (tbl_complist Id 1, db/server_seed.sql) in the business database its
-- row points at: the rows InitChainBasicDataForTrial reads from it without a check (the consume,
-- member and payment settings, the main shop's venue settings) and the walk-in level and card it
-- copies, with the values ChainInitService.InitChainBasicData gives a company of its own.
INSERT IGNORE INTO sys_consume_config (Id, CompID, MoneyPrecision, PointPrecision, IsAllowModifyGoodsPrice, IsAllowModifyOrderTotal,
  PointOffsetCashPrecent, GoodsIsSharedBetweenShop, IsEnableECRules, EWSCodeType, EWSCodeFormat, IsAllowModifyCommission,
  IsForbidInputCardID, ManyStaffCommissionWay, IsSystemSMS, IsSMSMemCountMerge, IsEnableOrderArchive, OrderArchiveDays,
  ZeroErasingUnit, BirthdayActivityRule, IsAllowUseManyConpon, IsEnableRevokePwd, IsAllowGiveWayMoney)
VALUES ('1', 1, 0, 0, 1, 1, 1, 1, 0, 0, 0, 1, 0, 2, 1, 0, 1, 90, 2, 1, 0, 1, 1);
INSERT IGNORE INTO sys_member_config (Id, CompID, MemberDefaultPwd, IsVerifyMobileForRegister, MemberIsSharedBetweenShop,
  DailyMoneyUseLimit, IsEnableMoneyWithdrawCash, IsEnableSecurityPwd, MoneyWithdrawCashPrecent, RegisterIsAllowModifyAccount,
  IsReservedMember, IsAllowOnlineMemberShip, IsAllowPhoneRepeat, IsHideTotalPoint, IsHideTotalBuy)
VALUES ('1', 1, '123456', 1, 1, 0, 1, 0, 1, 1, 1, 1, 0, 0, 0);
INSERT IGNORE INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig)
VALUES ('1', 1, '002', '001', '[{"code":"001","name":"现金","icon":"xianjin.png","sort":1},{"code":"002","name":"余额","icon":"yue.png","sort":2},{"code":"003","name":"积分","icon":"jifen.png","sort":3},{"code":"004","name":"银行卡","icon":"yinhangka.png","sort":4},{"code":"010","name":"微信","icon":"weixin.png","sort":8},{"code":"020","name":"支付宝","icon":"zhifubao.png","sort":10},{"code":"200","name":"数字人民币","icon":"shuzirenminbi.png","sort":12}]');
INSERT IGNORE INTO tbl_venue_setting (Id, CompID, ShopID) VALUES ('1', 1, '1');
INSERT IGNORE INTO tbl_member_level (Id, LevelName, StartValue, PointPercent, DiscountPercent, StartCount, TimeCardQty, Remark,
  SaleMoney, TopUpRules, FixedAmount, IsDefault, IsDelete, PointInfo, CompID, ClassDiscountRules)
VALUES ('1', '散客', 0, 0, 1, '', 0, '', 0, '', 0, 0, 0, '0|0', 1, '');
INSERT IGNORE INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, RegSource, CompID, Sex, IsDelete)
VALUES ('1', '0000', '散客', '', '1', '1', 0, 1, 2, 0);
