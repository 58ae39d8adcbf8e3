-- A company's business database: the tables of GarvetraDbContext's mappings and of the SQL in
-- the code run on a company's connection. Loaded by scripts/db.sh.
CREATE TABLE IF NOT EXISTS `mp_delaydelivery_log` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `BillCode` varchar(255) NULL,
  `OpenID` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_home_setting_good` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `GoodsID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_home_setting_group` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `GroupActivityID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_home_setting_recharge` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `ActivityID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_clockstoprecordlog` (
  `Id` bigint NOT NULL DEFAULT 0,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `GoodsTimeDetailID` varchar(255) NULL,
  `StartTime` bigint NOT NULL DEFAULT 0,
  `EndTime` bigint NOT NULL DEFAULT 0,
  `Price` decimal(18,2) NOT NULL DEFAULT 0,
  `TotalPrice` decimal(18,2) NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  `OrderID` varchar(255) NULL,
  `ShopID` varchar(50) NOT NULL DEFAULT '',
  `MasterID` varchar(255) NULL,
  `ClockStopDuration` int NOT NULL DEFAULT 0,
  `IsOverdue` int NOT NULL DEFAULT 0,
  `IsAutoRecovery` int NOT NULL DEFAULT 0,
  `GoodsID` varchar(255) NULL,
  `RoomID` varchar(255) NULL,
  PRIMARY KEY (`Id`, `CreateTime`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_game_memnum` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `MemID` varchar(255) NULL,
  `GameID` varchar(255) NULL,
  `Qty` int NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_memtag` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `MemID` varchar(255) NULL,
  `MemTagID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ActionType` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_memtag_del` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `MemID` varchar(255) NULL,
  `MemTagID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  `DelTime` bigint NOT NULL DEFAULT 0,
  `ActionType` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_new_room` (
  `id` varchar(128) NOT NULL DEFAULT '',
  `area_id` varchar(255) NULL,
  `room_name` varchar(255) NULL,
  `room_status` int NOT NULL DEFAULT 0,
  `occupy_timeslot` varchar(255) NULL,
  `shop_id` varchar(50) NOT NULL DEFAULT '',
  `compId` varchar(255) NOT NULL DEFAULT '',
  `revision` varchar(255) NULL,
  `create_uid` varchar(255) NULL,
  `create_time` bigint NOT NULL DEFAULT 0,
  `modify_uid` varchar(255) NULL,
  `modify_time` bigint NOT NULL DEFAULT 0,
  `is_delete` int NOT NULL DEFAULT 0,
  `delete_uid` varchar(255) NULL,
  `delete_time` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_new_room_area` (
  `id` varchar(128) NOT NULL DEFAULT '',
  `area_name` varchar(255) NULL,
  `default_rule_id` varchar(255) NULL,
  `more_rules` varchar(255) NULL,
  `shop_id` varchar(50) NOT NULL DEFAULT '',
  `compId` varchar(255) NOT NULL DEFAULT '',
  `revision` int NOT NULL DEFAULT 0,
  `create_uid` varchar(255) NULL,
  `create_time` bigint NOT NULL DEFAULT 0,
  `modify_uid` varchar(255) NULL,
  `modify_time` bigint NOT NULL DEFAULT 0,
  `is_delete` int NOT NULL DEFAULT 0,
  `delete_uid` varchar(255) NULL,
  `delete_time` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_new_room_charge_rule` (
  `id` varchar(128) NOT NULL DEFAULT '',
  `rule_name` varchar(255) NULL,
  `is_member_point` int NOT NULL DEFAULT 0,
  `is_activity` int NOT NULL DEFAULT 0,
  `is_member_price` int NOT NULL DEFAULT 0,
  `start_minute` int NOT NULL DEFAULT 0,
  `start_money` decimal(18,2) NOT NULL DEFAULT 0,
  `member_money` decimal(18,2) NOT NULL DEFAULT 0,
  `level_money` varchar(255) NULL,
  `open_reminder` int NOT NULL DEFAULT 0,
  `reminder_minute` int NOT NULL DEFAULT 0,
  `charge_type` int NOT NULL DEFAULT 0,
  `multi_time_type` int NOT NULL DEFAULT 0,
  `charge_rule` varchar(255) NULL,
  `charge_exceed_type` int NOT NULL DEFAULT 0,
  `charge_exceed_interval_start` int NOT NULL DEFAULT 0,
  `charge_exceed_interval_to` int NOT NULL DEFAULT 0,
  `charge_exceed_interval_end` int NOT NULL DEFAULT 0,
  `charge_cross_type` int NOT NULL DEFAULT 0,
  `charge_minute` int NOT NULL DEFAULT 0,
  `charge_money` decimal(18,2) NOT NULL DEFAULT 0,
  `charge_member_money` decimal(18,2) NOT NULL DEFAULT 0,
  `charge_level_money` varchar(255) NULL,
  `rule_id` varchar(255) NULL,
  `shop_id` varchar(50) NOT NULL DEFAULT '',
  `compId` varchar(255) NOT NULL DEFAULT '',
  `revision` int NOT NULL DEFAULT 0,
  `create_uid` varchar(255) NULL,
  `create_time` bigint NOT NULL DEFAULT 0,
  `modify_uid` varchar(255) NULL,
  `modify_time` bigint NOT NULL DEFAULT 0,
  `is_delete` int NOT NULL DEFAULT 0,
  `delete_uid` varchar(255) NULL,
  `delete_time` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_oils_pricechange_log` (
  `Id` bigint NOT NULL DEFAULT 0,
  `OilGoodID` varchar(255) NULL,
  `RulesID` bigint NOT NULL DEFAULT 0,
  `ChangeType` int NOT NULL DEFAULT 0,
  `StartMoney` decimal(18,2) NOT NULL DEFAULT 0,
  `EndMoney` decimal(18,2) NOT NULL DEFAULT 0,
  `CreateUid` varchar(255) NULL,
  `Remark` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ShopID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_oils_pricechange_rules` (
  `Id` bigint NOT NULL DEFAULT 0,
  `OilGoodID` varchar(255) NULL,
  `RulesType` int NOT NULL DEFAULT 0,
  `TimeType` int NOT NULL DEFAULT 0,
  `StartTime` bigint NOT NULL DEFAULT 0,
  `EndTime` bigint NOT NULL DEFAULT 0,
  `WeekOrMonth` varchar(255) NULL,
  `PriceChangeTime` bigint NOT NULL DEFAULT 0,
  `OilsSpecial` decimal(18,2) NOT NULL DEFAULT 0,
  `IsEnjoyDiscount` int NOT NULL DEFAULT 0,
  `IsEnjoyActivity` int NOT NULL DEFAULT 0,
  `IsEnjoyCoupon` int NOT NULL DEFAULT 0,
  `IsUsed` int NOT NULL DEFAULT 0,
  `IsDelete` int NOT NULL DEFAULT 0,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `CreateUid` varchar(255) NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_restaurant_backkitchen_config` (
  `Id` bigint NOT NULL DEFAULT 0,
  `RulesOrderNo` int NOT NULL DEFAULT 0,
  `RulesOrderNoStart` varchar(255) NULL,
  `EatForPay` int NOT NULL DEFAULT 0,
  `CallNo` int NOT NULL DEFAULT 0,
  `AutoReceive` int NOT NULL DEFAULT 0,
  `DiningMode` int NOT NULL DEFAULT 0,
  `AutoReceivePrint` int NOT NULL DEFAULT 0,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `ShopID` varchar(50) NOT NULL DEFAULT '',
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_venue_device` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `VenueID` varchar(255) NULL,
  `DeviceID` varchar(255) NULL,
  `DeviceName` varchar(255) NULL,
  `ProductID` varchar(255) NULL,
  `ProductName` varchar(255) NULL,
  `DeviceOnline` int NOT NULL DEFAULT 0,
  `DeviceStatus` int NOT NULL DEFAULT 0,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `IsDelete` int NOT NULL DEFAULT 0,
  `DeleteUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `CompID` int NOT NULL DEFAULT 0,
  `ShopID` varchar(50) NOT NULL DEFAULT '',
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_venue_setting` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `IsOpenNotice` tinyint unsigned NOT NULL DEFAULT 0,
  `RrueMin` int NOT NULL DEFAULT 0,
  `BackMin` int NOT NULL DEFAULT 0,
  `IsFirstPay` tinyint unsigned NOT NULL DEFAULT 0,
  `IsContain` tinyint unsigned NOT NULL DEFAULT 0,
  `IsAutoOpen` int NOT NULL DEFAULT 0,
  `IsAutoClose` int NOT NULL DEFAULT 0,
  `CloseDelayTime` int NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_autoreply` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `Title` varchar(255) NULL,
  `KeyWords` varchar(255) NULL,
  `MatchModel` int NOT NULL DEFAULT 0,
  `ReplyType` int NOT NULL DEFAULT 0,
  `IsAttention` int NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ModifyTime` bigint NOT NULL DEFAULT 0,
  `ModifyUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_autoreply_detail` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `AutoReplyID` varchar(255) NULL,
  `Content` varchar(255) NULL,
  `DetailType` int NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_category_template_custom_content` (
  `id` varchar(128) NOT NULL DEFAULT '',
  `category_temp_id` varchar(255) NULL,
  `compId` int NOT NULL DEFAULT 0,
  `content_json` varchar(255) NULL,
  `authorizer_appid` varchar(255) NULL,
  `auth_type` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_push_msg_category_template` (
  `id` varchar(128) NOT NULL DEFAULT '',
  `temp_key` varchar(255) NULL,
  `temp_code` varchar(255) NULL,
  `temp_name` varchar(255) NULL,
  `state` int NOT NULL DEFAULT 0,
  `bind_state` int NOT NULL DEFAULT 0,
  `temp_title` varchar(255) NULL,
  `compId` int NOT NULL DEFAULT 0,
  `temp_content` varchar(255) NULL,
  `authorizer_appid` varchar(255) NULL,
  `auth_type` int NOT NULL DEFAULT 0,
  `jump_url` varchar(255) NULL,
  `sort` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_replymaterial` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `Title` varchar(255) NULL,
  `Author` varchar(255) NULL,
  `CoverImage` varchar(255) NULL,
  `IsShowCover` int NOT NULL DEFAULT 0,
  `Synopsis` varchar(255) NULL,
  `Content` varchar(255) NULL,
  `ArticleType` int NOT NULL DEFAULT 0,
  `JumpAddress` varchar(255) NULL,
  `JumpAddressName` varchar(255) NULL,
  `ParentID` varchar(255) NULL,
  `WxContent` varchar(255) NULL,
  `WxImage` varchar(255) NULL,
  `CompID` int NOT NULL DEFAULT 0,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ModifyTime` bigint NOT NULL DEFAULT 0,
  `ModifyUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_evaluate_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Content` text NULL,
  `OverallScore` int NULL,
  `ServiceAttitude` int NULL,
  `LogisticsService` int NULL,
  `CreateTime` bigint NULL,
  `EvaluateImgs` text NULL,
  `OpenID` varchar(255) NULL,
  `CompID` int NULL,
  `GoodsID` varchar(255) NULL,
  `State` int NULL,
  `BillCode` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_freight_rules_template` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `TemplateName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_groupbuying_grouplog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ActivityName` varchar(255) NULL,
  `MemberNumber` int NULL,
  `GroupNumber` int NULL,
  `GroupState` int NULL,
  `CreateTime` bigint NULL,
  `GroupTime` bigint NULL,
  `CompID` int NULL,
  `GoodsID` varchar(255) NULL,
  `GroupEffectiveTime` decimal(18,2) NULL,
  `GroupSettingID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_groupbuying_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `BillCode` varchar(255) NULL,
  `OpenID` varchar(255) NULL,
  `GroupID` varchar(255) NULL,
  `IsTroupe` int NULL,
  `TroupeOpenID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_groupbuying_setting` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ActivityName` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  `Price` decimal(18,2) NULL,
  `GroupNumber` int NULL,
  `GroupStartTime` bigint NULL,
  `GroupEndTime` bigint NULL,
  `State` int NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `SpecsID` varchar(255) NULL,
  `GroupEffectiveTime` decimal(18,2) NULL,
  `BuyNumber` int NULL,
  `IsAssemble` tinyint unsigned NULL,
  `ActivityImage` text NULL,
  `TotalGroupNumber` int NULL,
  `GoodsPrice` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_groupbuying_setting_goods` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `GroupID` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_home_setting_notice` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `NoticeID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_mall_shelves_goods` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `ShelvesStatus` int NULL,
  `FreightTemplate` int NULL,
  `FixedFreight` decimal(18,2) NULL,
  `FreightTemplateID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_mall_shelves_goods_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodImage1` text NULL,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  `GoodImage2` text NULL,
  `GoodImage3` text NULL,
  `GoodImage4` text NULL,
  `GoodImage5` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_notice` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Title` varchar(255) NULL,
  `IsDelete` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_shopping_cart` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `OpenID` varchar(255) NULL,
  `Number` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_sign_continuitylog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ContinuitySignDay` int NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_sign_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateTime` bigint NULL,
  `ContinuitySignDay` int NULL,
  `ContinuitySignPoint` decimal(18,2) NULL,
  `GivePoint` decimal(18,2) NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_sign_log_conpon` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Qty` int NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `mp_sign_rule` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_bill_rule` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `BillKey` int NULL,
  `BillStart` varchar(255) NULL,
  `BillMax` bigint NULL,
  `BillTable` varchar(255) NULL,
  `BillDate` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_consume_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `MoneyPrecision` int NULL,
  `PointPrecision` int NULL,
  `IsAllowModifyGoodsPrice` int NULL,
  `IsAllowModifyGoodsTotal` int NULL,
  `IsAllowTouristsConsume` int NULL,
  `IsAllowModifyOrderTotal` int NULL,
  `IsQuickPayAccountingMode` int NULL,
  `DailyMoneyUseLimit` decimal(18,2) NULL,
  `IsEnablePayForWeChatRegister` int NULL,
  `PointOffsetCashPrecent` decimal(18,2) NULL,
  `MoneyWithdrawCashPrecent` decimal(18,2) NULL,
  `GoodsIsSharedBetweenShop` int NULL,
  `JCXFDetailIsSharedBetweenShop` text NULL,
  `RevokePwd` varchar(255) NULL,
  `IsEnableECRules` int NULL,
  `EWSCodeType` int NULL,
  `EWSCodeFormat` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_giveaccount_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `FirstUseAccount` int NULL,
  `GiveAccountUseRatio` decimal(18,2) NULL,
  `GiveAccountUseMoney` decimal(18,2) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_member_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `IsEnablePwdForRegister` int NULL,
  `MemberDefaultPwd` varchar(255) NULL,
  `IsEnablePwdForConsume` int NULL,
  `IsEnablePwdForRedeem` int NULL,
  `RecommendPoint` decimal(18,2) NULL,
  `IsVerifyMobileForRegister` int NULL,
  `MemberIsSharedBetweenShop` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_payment_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `PaymentConfig` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_activity` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ActName` varchar(255) NULL,
  `LimitUsedAmount` decimal(18,2) NULL,
  `IsGiveMoney` int NULL,
  `GiveMoney` decimal(18,2) NULL,
  `ActType` int NULL,
  `IsEnable` int NULL,
  `IsDelete` int NULL,
  `CompID` int NULL,
  `ValidType` int NULL,
  `ValidEndTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_advancechargelog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `ReservationBillCode` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `PaymentCode` varchar(255) NULL,
  `PaymentAmount` decimal(18,2) NULL,
  `PaymentCreateTime` bigint NULL,
  `RefundAmount` decimal(18,2) NULL,
  `RefundCode` varchar(255) NULL,
  `RefundCreateTime` bigint NULL,
  `SettlementAmount` decimal(18,2) NULL,
  `SettlementCode` varchar(255) NULL,
  `SettlementCreateTime` bigint NULL,
  `CreateTime` bigint NULL,
  `ChangeType` int NULL,
  `PayContent` text NULL,
  `DeletePaymentCode` varchar(255) NULL,
  `CancelPaymentCode` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `SecondaryCardDetail` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_bankcardpay_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `PayFlowNo` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_cardbycount` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_cargolist_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OrderID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_cargolist_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `BillCode` varchar(255) NULL,
  `ApplyStatus` int NULL,
  `VldTime` bigint NULL,
  `ListType` int NULL,
  `FormOrderID` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_cashier_menu` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MenuName` varchar(255) NULL,
  `DefaultIcon` varchar(255) NULL,
  `LightIcon` varchar(255) NULL,
  `Permissions` varchar(255) NULL,
  `ActionUrl` text NULL,
  `CompID` int NULL,
  `MenuSort` int NULL,
  `IsEnable` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_chowline_classify` (
  `Id` int NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_chowline_order` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ChowlineNo` varchar(255) NULL,
  `ClassifyId` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `EatTime` bigint NULL,
  `OutTime` bigint NULL,
  `PeopleCount` int NULL,
  `WaitTime` int NULL,
  `OrderId` varchar(255) NULL,
  `CompID` int NULL,
  `ShopId` varchar(255) NULL,
  `OpenID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_clientsn_login_log` (
  `id` int NOT NULL AUTO_INCREMENT,
  `clientSn` varchar(255) NULL,
  `compId` int NULL,
  `compCode` varchar(255) NULL,
  `shopId` varchar(255) NULL,
  `createTime` bigint NULL,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_combo` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ComboCode` varchar(255) NULL,
  `ComboName` varchar(255) NULL,
  `Price` decimal(18,2) NULL,
  `IsPoint` int NULL,
  `Images` text NULL,
  `PointType` decimal(18,2) NULL,
  `IsDiscount` int NULL,
  `MinDiscount` decimal(18,2) NULL,
  `ComboDetail` text NULL,
  `CreateTime` bigint NULL,
  `SellingPriceType` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `CompID` int NULL,
  `CreateUid` varchar(255) NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ComboType` int NULL,
  `Number` decimal(18,2) NULL,
  `Remark` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_combo_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ComboId` varchar(255) NULL,
  `GoodsId` varchar(255) NULL,
  `CompID` int NULL,
  `GoodsType` int NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `Qty` decimal(18,2) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_commissionplan` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_conpon` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `IsDelete` int NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `ValidType` int NULL,
  `Category` int NULL,
  `SendCount` int NULL,
  `Title` varchar(255) NULL,
  `IsTransfer` int NULL,
  `ValidDays` int NULL,
  `DiscountValue` decimal(18,2) NULL,
  `ValidStartTime` bigint NULL,
  `ValidEndTime` bigint NULL,
  `UseType` int NULL,
  `WithUseAmount` decimal(18,2) NULL,
  `DiscountGoodsCode` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_conpon_send_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `State` int NULL,
  `OriginalQuota` decimal(18,2) NULL,
  `Quota` decimal(18,2) NULL,
  `StartTime` bigint NULL,
  `EndTime` bigint NULL,
  `ConponCode` varchar(255) NULL,
  `SendTime` bigint NULL,
  `IsTransferred` int NULL,
  `CompID` int NULL,
  `ConponID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `Category` int NULL,
  `MemID` varchar(255) NULL,
  `UseTime` bigint NULL,
  `ShopID` varchar(255) NULL,
  `GetConpunWay` int NULL,
  `ActivityUseId` varchar(255) NULL,
  `IsCardTicket` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_conpon_transfer_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ConponCode` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  `ToMemID` varchar(255) NULL,
  `ConponID` varchar(255) NULL,
  `SendConponID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_conpon_use_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateTime` bigint NULL,
  `ConponSendID` varchar(255) NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `ConponID` varchar(255) NULL,
  `OrderID` varchar(255) NULL,
  `ConponQuota` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_consumer_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DiscountMoney` decimal(18,2) NULL,
  `CreateTime` bigint NULL,
  `BillCode` varchar(255) NULL,
  `ConsumeShopId` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `YId` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_count_combo` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ComboCode` varchar(255) NULL,
  `ComboName` varchar(255) NULL,
  `Price` decimal(18,2) NULL,
  `ComboImg` text NULL,
  `Images` text NULL,
  `IsPoint` int NULL,
  `PointType` decimal(18,2) NULL,
  `Number` decimal(18,2) NULL,
  `TotalNum` decimal(18,2) NULL,
  `Remark` text NULL,
  `ShopID` varchar(255) NULL,
  `IsEnable` int NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_count_combo_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `Qty` int NULL,
  `ComboId` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_custom_field_value` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ModelID` varchar(255) NULL,
  `CompId` int NULL,
  `CustomType` int NULL,
  `CustomID` varchar(255) NULL,
  `ModelValue` text NULL,
  `FieldId` varchar(255) NULL,
  `FieldValue` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_custom_fields` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Type` int NULL,
  `FieldName` varchar(255) NULL,
  `FieldType` int NULL,
  `FieldValue` text NULL,
  `IsRequired` int NULL,
  `IsUsed` int NULL,
  `IsCustom` int NULL,
  `IsDelete` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `CanSetRequired` tinyint unsigned NULL,
  `CanSetUsed` tinyint unsigned NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `Sort` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_custom_payment_type` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_customfield` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_customfieldval` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_do_task_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `IsExportDetail` int NULL,
  `TaskState` int NULL,
  `TaskType` int NULL,
  `OperationScript` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_enterprise_external` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `name` varchar(255) NULL,
  `gender` varchar(255) NULL,
  `avatar` varchar(255) NULL,
  `type` int NULL,
  `ShopID` varchar(255) NULL,
  `MasterId` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `external_userid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `GoodsType` int NULL,
  `IsDelete` int NULL,
  `Price` decimal(18,2) NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `NameCode` varchar(255) NULL,
  `GoodsClass` varchar(255) NULL,
  `XPrice` decimal(18,2) NULL,
  `Images` text NULL,
  `MeasureUnit` varchar(255) NULL,
  `IsShelf` int NULL,
  `Sort` int NULL,
  `ShopID` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `IsGift` int NULL,
  `Specials` decimal(18,2) NULL,
  `IsDiscount` int NULL,
  `MinDiscount` decimal(18,2) NULL,
  `PointType` decimal(18,2) NULL,
  `SpecsType` int NULL,
  `ExchangePoint` decimal(18,2) NULL,
  `IsPoint` int NULL,
  `IsWeighable` int NULL,
  `SpecsList` text NULL,
  `SpecsName` varchar(255) NULL,
  `IsEnableGoodsFlavor` int NULL,
  `SellingPriceType` int NULL,
  `SalesCount` int NULL,
  `Remark` text NULL,
  `LowSellingPrice` decimal(18,2) NULL,
  `MaxSellingPrice` decimal(18,2) NULL,
  `CreateUid` varchar(255) NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_class` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ClassName` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ParentID` varchar(255) NULL,
  `ParentList` text NULL,
  `ShopID` varchar(255) NULL,
  `Sort` int NULL,
  `IsShelf` int NULL,
  `ShelvesStatus` int NULL,
  `SalesNum` decimal(18,2) NULL,
  `ConsumeAmount` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_class_shelves` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ClsId` varchar(255) NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `IsShelf` int NULL,
  `IsDelete` int NULL,
  `DeleteUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_flavor` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `FlavorName` varchar(255) NULL,
  `SelectType` int NULL,
  `IsMustBeSelected` int NULL,
  `MinSelectedItems` int NULL,
  `MaxSelectedItems` int NULL,
  `CompID` int NULL,
  `IsTemplate` int NULL,
  `IsDelete` int NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_giveaway_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `GoodsType` int NULL,
  `GiveawayNum` decimal(18,2) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `MemID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_secondarycode` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `IsGift` int NULL,
  `GoodsCode` varchar(255) NULL,
  `NameCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `GoodsId` varchar(255) NULL,
  `SecondaryCode` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_shopsetting` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Price` decimal(18,2) NULL,
  `ShopID` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  `GoodsShopID` varchar(255) NULL,
  `SpecsID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_specs` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `SpecsNo` varchar(255) NULL,
  `SpecsDetail` text NULL,
  `Price` decimal(18,2) NULL,
  `Specials` decimal(18,2) NULL,
  `XPrice` decimal(18,2) NULL,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `IsEnable` int NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_specs_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsSpecsID` varchar(255) NULL,
  `SpecsKeyID` text NULL,
  `SpecsValueID` text NULL,
  `SoftNum` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_specs_key` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `SpecsName` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_specs_list` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `SpecsKeyID` text NULL,
  `CompID` int NULL,
  `GoodsID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_specs_value` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `SpecsValue` text NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `SpecsId` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_stock` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `StockNum` decimal(18,2) NULL,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `IsShelf` int NULL,
  `IsGift` int NULL,
  `SpecsId` varchar(255) NULL,
  `GoodsCode` varchar(255) NULL,
  `AveragePrice` decimal(18,2) NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `GoodsName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_stock_change_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OldQty` decimal(18,2) NULL,
  `NewQty` decimal(18,2) NULL,
  `BillCode` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  `SpecsId` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_time_rule` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goods_unit_log` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `IsDelete` int NULL,
  `IsEnable` int NULL,
  `CompID` int NULL,
  `Sort` int NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goodsbills` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goodsclass` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goodscombo` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goodsstock` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_goodsstocklist` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_group_buy_vouchers_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `order_id` varchar(255) NULL,
  `check_status` int NULL,
  `compId` int NULL,
  `create_time` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_headquarters_financial_settlement` (
  `Id` int NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_inventory_order` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Remark` text NULL,
  `BillCode` varchar(255) NULL,
  `CompId` int NULL,
  `SupplierID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `Number` decimal(18,2) NULL,
  `CreateTime` bigint NULL,
  `InShop` varchar(255) NULL,
  `OutShop` varchar(255) NULL,
  `BillType` int NULL,
  `TotalMoney` decimal(18,2) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_inventory_order_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `BatchCode` varchar(255) NULL,
  `Number` decimal(18,2) NULL,
  `GoodsPrice` decimal(18,2) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `SpecsId` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `ManType` int NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `Remark` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_game` (
  `id` int NOT NULL AUTO_INCREMENT,
  `GameName` varchar(255) NULL,
  `CompID` int NULL,
  `LuckDrawType` tinyint unsigned NULL,
  `StartTime` bigint NULL,
  `EndTime` bigint NULL,
  `LuckDrawLimit` decimal(18,2) NULL,
  `GameState` tinyint unsigned NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_game_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GameLogID` varchar(255) NULL,
  `GameType` tinyint unsigned NULL,
  `GameName` varchar(255) NULL,
  `PrizeName` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `IsWinning` tinyint unsigned NULL,
  `CompID` int NULL,
  `MemID` varchar(255) NULL,
  `GameLogState` int NULL,
  `GameID` varchar(255) NULL,
  `GamePrizeID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_gameprize` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `PrizeName` varchar(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_giftcard` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GiftCardName` varchar(255) NULL,
  `GiftCardType` int NULL,
  `GiftCardAmount` decimal(18,2) NULL,
  `GiftCardState` int NULL,
  `ExtractType` int NULL,
  `CreateTime` bigint NULL,
  `GetQuanity` int NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_giftcard_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GiftCardCode` varchar(255) NULL,
  `GiftCardState` int NULL,
  `Remark` text NULL,
  `GiftNo` int NULL,
  `GiftNoNew` varchar(255) NULL,
  `GiftCardID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_giftcard_section` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Channel` varchar(255) NULL,
  `CompID` int NULL,
  `GiftCardID` varchar(255) NULL,
  `StartNum` int NULL,
  `EndNum` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_giftcard_writeoff_freightlog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `OutTradeNo` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_giftcard_writeoff_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GiftCardState` int NULL,
  `GiftCardAmount` decimal(18,2) NULL,
  `LogisticsType` int NULL,
  `WriteOffMemID` varchar(255) NULL,
  `WriteOffTime` bigint NULL,
  `ShopID` varchar(255) NULL,
  `Remark` text NULL,
  `ConsigneeName` text NULL,
  `ConsigneeMobile` text NULL,
  `ConsigneeAddress` text NULL,
  `ExpressNo` varchar(255) NULL,
  `ExpressName` varchar(255) NULL,
  `ExpressCode` varchar(255) NULL,
  `Province` varchar(255) NULL,
  `City` varchar(255) NULL,
  `Area` varchar(255) NULL,
  `CompID` int NULL,
  `GiftCardID` varchar(255) NULL,
  `GiftCardLogID` varchar(255) NULL,
  `Freight` decimal(18,2) NULL,
  `GiftCardCode` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_marketing_memtag` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `TagName` varchar(255) NULL,
  `TagColor` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_master` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MasterAccount` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_masterrole` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `RoleName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_memaddress` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_account` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Money` decimal(18,2) NULL,
  `PetrolMoney` decimal(18,2) NULL,
  `DieselOilMoney` decimal(18,2) NULL,
  `NaturalGasMoney` decimal(18,2) NULL,
  `Point` decimal(18,2) NULL,
  `TotalPay` decimal(18,2) NULL,
  `TotalPoint` decimal(18,2) NULL,
  `RemainingCount` decimal(18,2) NULL,
  `TotalBuy` decimal(18,2) NULL,
  `LastBuy` bigint NULL,
  `GiveMoney` decimal(18,2) NULL,
  `CompID` int NULL,
  `MemID` varchar(255) NULL,
  `TotalCount` decimal(18,2) NULL,
  `TotalGiveMoney` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_balance_changesrecord` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Money` decimal(18,2) NULL,
  `AccountType` int NULL,
  `VestInShop` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_card` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CardID` varchar(255) NULL,
  `CardName` varchar(255) NULL,
  `Avatar` varchar(255) NULL,
  `PassDate` bigint NULL,
  `State` int NULL,
  `CompID` int NULL,
  `LevelID` varchar(255) NULL,
  `IsDelete` int NULL,
  `Sex` int NULL,
  `CreateTime` bigint NULL,
  `BirthdayMonth` int NULL,
  `BirthdayDay` int NULL,
  `Mobile` varchar(255) NULL,
  `OutCardID` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `PlateNumber` varchar(255) NULL,
  `CardMoney` decimal(18,2) NULL,
  `IdentityCode` varchar(255) NULL,
  `IsBindWeChat` int NULL,
  `BirthdayType` int NULL,
  `Password` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `BirthdayYear` int NULL,
  `Referer` varchar(255) NULL,
  `RefererCardID` varchar(255) NULL,
  `RefererName` varchar(255) NULL,
  `ExtTree` varchar(255) NULL,
  `Staff` varchar(255) NULL,
  `StaffName` varchar(255) NULL,
  `Address` text NULL,
  `Remark` text NULL,
  `RegSource` int NULL,
  `WeChatCode` varchar(255) NULL,
  `SwingCardPoint` int NULL,
  `MemID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_count_card` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MemID` varchar(255) NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `TotalNum` decimal(18,2) NULL,
  `Number` decimal(18,2) NULL,
  `PassDate` bigint NULL,
  `IsLimit` int NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `GoodsID` varchar(255) NULL,
  `BillCode` varchar(255) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `DiscountAmount` decimal(18,2) NULL,
  `ItemPrice` decimal(18,2) NULL,
  `Price` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_count_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateTime` bigint NULL,
  `BillCode` varchar(255) NULL,
  `CountID` varchar(255) NULL,
  `CompID` int NULL,
  `ChangeType` int NULL,
  `ChangeCount` decimal(18,2) NULL,
  `GoodsID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_daughtercard` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MemId` varchar(255) NULL,
  `DauCardID` varchar(255) NULL,
  `DauCardName` varchar(255) NULL,
  `DauMobile` varchar(255) NULL,
  `PlateNumber` varchar(255) NULL,
  `SingleQuota` decimal(18,2) NULL,
  `SurplusQuota` decimal(18,2) NULL,
  `UseQuota` decimal(18,2) NULL,
  `PassDate` bigint NULL,
  `Remark` text NULL,
  `State` int NULL,
  `PassWord` varchar(255) NULL,
  `IsOpenPwd` int NULL,
  `IsLimitQuota` int NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_delay_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `PassDate` bigint NULL,
  `DelayTime` bigint NULL,
  `Money` decimal(18,2) NULL,
  `MoneyType` int NULL,
  `Remark` text NULL,
  `CreateTime` bigint NULL,
  `MemID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `DelayNum` int NULL,
  `DelayType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_level` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `LevelName` varchar(255) NULL,
  `PointPercent` decimal(18,2) NULL,
  `PointInfo` text NULL,
  `DiscountPercent` decimal(18,2) NULL,
  `SaleMoney` decimal(18,2) NULL,
  `TimeCardQty` int NULL,
  `Remark` text NULL,
  `CompID` int NULL,
  `ClassDiscountRules` varchar(255) NULL,
  `IsEnjoyMemberPrice` int NULL,
  `LevelIdentifying` varchar(255) NULL,
  `IsDelete` int NULL,
  `StartValue` decimal(18,2) NULL,
  `StartCount` varchar(255) NULL,
  `TimeCardType` int NULL,
  `UpLevelType` tinyint unsigned NULL,
  `UpLevelNum` decimal(18,2) NULL,
  `UpLevelID` varchar(255) NULL,
  `UpLevelDown` tinyint unsigned NULL,
  `TopUpRules` varchar(255) NULL,
  `FixedAmount` decimal(18,2) NULL,
  `IsDefault` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `IsOnlineDefault` int NULL,
  `Shops` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_level_upgrade` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `LevelID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `UpLevelID` varchar(255) NULL,
  `IsPoint` int NULL,
  `IsTotalPay` int NULL,
  `IsTotalBuy` int NULL,
  `IsTotalPoint` int NULL,
  `PointValue` decimal(18,2) NULL,
  `TotalPayValue` decimal(18,2) NULL,
  `TotalBuyValue` decimal(18,2) NULL,
  `TotalPointValue` decimal(18,2) NULL,
  `IsAutoDown` int NULL,
  `IsConditionAnd` int NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_money_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `StartMoney` decimal(18,2) NULL,
  `ChangeMoney` decimal(18,2) NULL,
  `EndMoney` decimal(18,2) NULL,
  `ChangeInfo` text NULL,
  `AccountType` int NULL,
  `CreateTime` bigint NULL,
  `MemID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `BillCode` varchar(255) NULL,
  `ChangeType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_point_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `ChangePoint` decimal(18,2) NULL,
  `ChangeInfo` text NULL,
  `CreateTime` bigint NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `StartPoint` decimal(18,2) NULL,
  `EndPoint` decimal(18,2) NULL,
  `PointType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_sellingcard_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CardMoney` decimal(18,2) NULL,
  `RefundableQty` decimal(18,2) NULL,
  `Number` decimal(18,2) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `CompID` int NULL,
  `OrderCode` varchar(255) NULL,
  `BillCode` varchar(255) NULL,
  `RevokeState` int NULL,
  `OrderType` int NULL,
  `DiscountMoney` decimal(18,2) NULL,
  `IsResting` int NULL,
  `MemID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `RevokeUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_member_swingcard_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Point` decimal(18,2) NULL,
  `CreateTime` bigint NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_memcard` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_memdelaylog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_memlevel` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `LevelName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_moneylog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_new_room_area_rule` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `area_id` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_oils_discount` (
  `Id` int NOT NULL AUTO_INCREMENT,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_commission_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `StaffID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_daughtercard_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DauCardID` varchar(255) NULL,
  `DauCardName` varchar(255) NULL,
  `StartQuota` varchar(255) NULL,
  `ChangeQuota` varchar(255) NULL,
  `EndQuota` varchar(255) NULL,
  `ChangeType` int NULL,
  `CreateTime` bigint NULL,
  `DauID` varchar(255) NULL,
  `CompId` int NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `Number` decimal(18,2) NULL,
  `Profit` decimal(18,2) NULL,
  `DiscountAmount` decimal(18,2) NULL,
  `CouponAmount` decimal(18,2) NULL,
  `CompID` int NULL,
  `OrderID` varchar(255) NULL,
  `RefundableQty` decimal(18,2) NULL,
  `OrderCode` varchar(255) NULL,
  `IndustryObjectID` varchar(255) NULL,
  `DiscountPrice` decimal(18,2) NULL,
  `GoodsName` varchar(255) NULL,
  `IsWriteOff` int NULL,
  `WriteOffCode` varchar(255) NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_detail_goodsflavor` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OrderID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_freeze_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `TodoId` varchar(255) NULL,
  `RevokeState` int NULL,
  `RevokeTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_goodstime_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DiscountMoney` decimal(18,2) NULL,
  `RefundableQty` decimal(18,2) NULL,
  `CompID` int NULL,
  `OrderCode` varchar(255) NULL,
  `StartTime` bigint NULL,
  `EndTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `HandCode` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `OrderType` int NULL,
  `TotalMoney` decimal(18,2) NULL,
  `OpenStaffID` varchar(255) NULL,
  `RoomID` varchar(255) NULL,
  `OpenType` int NULL,
  `IsResting` int NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `RevokeState` int NULL,
  `Postage` decimal(18,2) NULL,
  `DiscountMoney` decimal(18,2) NULL,
  `ActivityAmount` decimal(18,2) NULL,
  `SingleAmount` decimal(18,2) NULL,
  `ZeroAmount` decimal(18,2) NULL,
  `CouponAmount` decimal(18,2) NULL,
  `SourceBillCode` varchar(255) NULL,
  `OpenID` varchar(255) NULL,
  `Source` int NULL,
  `TotalNum` decimal(18,2) NULL,
  `Remark` text NULL,
  `RefundTime` bigint NULL,
  `RefundReason` varchar(255) NULL,
  `RefundRemark` text NULL,
  `RefundVoucher` varchar(255) NULL,
  `PlateNumber` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `IsDelete` int NULL,
  `LogisticsWay` int NULL,
  `Profit` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_oils_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OilsClassName` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `OilGunNum` varchar(255) NULL,
  `CompID` int NULL,
  `OilsID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_payment` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `IndustryObjectID` varchar(255) NULL,
  `OrderStatus` int NULL,
  `PaymentCode` varchar(255) NULL,
  `PayAmount` decimal(18,2) NULL,
  `OrderID` varchar(255) NULL,
  `OrderType` int NULL,
  `CreateTime` bigint NULL,
  `PayContent` text NULL,
  `PayFee` varchar(255) NULL,
  `FeeRate` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `OrderTime` bigint NULL,
  `ShopID` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_temp` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `OutTradeNo` varchar(255) NULL,
  `MerchantNo` varchar(255) NULL,
  `ChannelType` varchar(255) NULL,
  `PayType` varchar(255) NULL,
  `State` int NULL,
  `ErrorMsg` text NULL,
  `TerminalTrace` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_order_venue_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `OrderID` varchar(255) NULL,
  `StartTime` bigint NULL,
  `EndTime` bigint NULL,
  `MemID` varchar(255) NULL,
  `MainID` varchar(255) NULL,
  `ChargesType` int NULL,
  `HaveTime` bigint NULL,
  `IsPay` int NULL,
  `OtherMainID` varchar(255) NULL,
  `CostPrice` decimal(18,2) NULL,
  `CostMemPrice` decimal(18,2) NULL,
  `BillingTime` bigint NULL,
  `OrderVenueId` varchar(255) NULL,
  `IsOverTime` int NULL,
  `VenueID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_orderdetail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_orderlog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_ordertemp_account_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OrderTempID` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `StartMoney` decimal(18,2) NULL,
  `ChangeMoney` decimal(18,2) NULL,
  `EndMoney` decimal(18,2) NULL,
  `AccountType` int NULL,
  `ChangeType` int NULL,
  `ChangeInfo` text NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_outlay_cate` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Name` varchar(255) NULL,
  `Icon` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_outlay_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CateId` varchar(255) NULL,
  `ParentCateId` varchar(255) NULL,
  `Money` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_pointlog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_quickpaylog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OrderNum` varchar(255) NULL,
  `OperateType` int NULL,
  `FlowNo` varchar(255) NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `MasterID` varchar(255) NULL,
  `OrderID` varchar(255) NULL,
  `OrderCode` varchar(255) NULL,
  `OrderType` int NULL,
  `PayFee` varchar(255) NULL,
  `FeeRate` varchar(255) NULL,
  `PayMode` int NULL,
  `ShopName` varchar(255) NULL,
  `CompCode` varchar(255) NULL,
  `QuickPayLogID` varchar(255) NULL,
  `CientID` varchar(255) NULL,
  `StrAmmount` varchar(255) NULL,
  `PayType` varchar(255) NULL,
  `PayTime` varchar(255) NULL,
  `CreateTime` varchar(255) NULL,
  `ReturnCode` varchar(255) NULL,
  `DetailErrorCode` text NULL,
  `DetailErrorDesc` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_recharge_count_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `IsCombo` int NULL,
  `Number` decimal(18,2) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `CouponAmount` decimal(18,2) NULL,
  `DiscountAmount` decimal(18,2) NULL,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  `GoodsCode` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `IsLimit` int NULL,
  `OrderID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_recharge_count_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `BillCode` varchar(255) NULL,
  `CompID` int NULL,
  `CreateTime` bigint NULL,
  `RevokeState` int NULL,
  `DiscountMoney` decimal(18,2) NULL,
  `Remark` text NULL,
  `MemID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `RevokeUid` varchar(255) NULL,
  `TotalMoney` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_referersetup` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_item` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ClassID` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  `RoomRegionID` varchar(255) NULL,
  `RoomID` varchar(255) NULL,
  `DepositType` int NULL,
  `DepositAmount` decimal(18,2) NULL,
  `TimeInterval` decimal(18,2) NULL,
  `CompID` int NULL,
  `ServiceMode` int NULL,
  `ShopID` varchar(255) NULL,
  `GoodsName` varchar(255) NULL,
  `GoodsImg` text NULL,
  `UsedShopID` varchar(255) NULL,
  `ServiceTimes` int NULL,
  `AvailableTimes` int NULL,
  `Content` text NULL,
  `State` int NULL,
  `Sort` int NULL,
  `MinAppointmentDuration` decimal(18,2) NULL,
  `MaxAppointmentDuration` decimal(18,2) NULL,
  `BillMode` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_order` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ResDate` bigint NULL,
  `TimeSlot` varchar(255) NULL,
  `CustomerNum` int NULL,
  `Mobile` varchar(255) NULL,
  `CustomerName` varchar(255) NULL,
  `CustomerAddress` text NULL,
  `Remark` text NULL,
  `ProjectID` varchar(255) NULL,
  `TecID` varchar(255) NULL,
  `ServiceMode` int NULL,
  `MemID` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `BillMode` int NULL,
  `OldMoney` decimal(18,2) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `BillCode` varchar(255) NULL,
  `PaymentType` int NULL,
  `GoodsName` varchar(255) NULL,
  `ResCode` varchar(255) NULL,
  `RevokeState` int NULL,
  `AdvanceChargeAmount` decimal(18,2) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_scheduling_group` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GroupName` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_scheduling_shift` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_settings` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_staff_scheduling` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GroupID` varchar(255) NULL,
  `StaffID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_reservation_technician` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `NickName` varchar(255) NULL,
  `CompID` int NULL,
  `StaffID` varchar(255) NULL,
  `IsDelete` int NULL,
  `TechnicianState` int NULL,
  `TechnicianTitle` varchar(255) NULL,
  `Avatar` varchar(255) NULL,
  `Summary` varchar(255) NULL,
  `Content` text NULL,
  `Projects` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_restaurant_equipment` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Name` varchar(255) NULL,
  `Classify` int NULL,
  `Number` decimal(18,2) NULL,
  `Brand` varchar(255) NULL,
  `VoiceType` int NULL,
  `TicketSize` int NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_restaurant_order_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `RestaurantOrderId` varchar(255) NULL,
  `CompID` int NULL,
  `Quanity` decimal(18,2) NULL,
  `RestaurantUnionOrderId` varchar(255) NULL,
  `OrderID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_restaurant_order_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CallNo` varchar(255) NULL,
  `OrderId` varchar(255) NULL,
  `CompID` int NULL,
  `CreateTime` bigint NULL,
  `RestaurantStatus` int NULL,
  `DeskNo` varchar(255) NULL,
  `UnionOrderId` varchar(255) NULL,
  `BillCode` varchar(255) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `OrderFlag` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `OpenID` varchar(255) NULL,
  `OrderCode` varchar(255) NULL,
  `OrderOpenID` varchar(255) NULL,
  `RoomID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_restaurant_qrcode_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `QRCodeNumber` varchar(255) NULL,
  `QRCodePath` varchar(255) NULL,
  `Pattern` int NULL,
  `RoomID` varchar(255) NULL,
  `GenerateType` int NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_return_visit` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Phone` varchar(255) NULL,
  `Avatar` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `Isdelete` int NULL,
  `MasterId` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_returnvisit_item` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ReturnVisitId` varchar(255) NULL,
  `Classify` int NULL,
  `NextTime` bigint NULL,
  `MasterAccount` varchar(255) NULL,
  `Content` text NULL,
  `Isdelete` int NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_role_premission` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DepthCode` varchar(255) NULL,
  `ToolBarValue` int NULL,
  `RowValue` int NULL,
  `RoleId` varchar(255) NULL,
  `ModelId` varchar(255) NULL,
  `CompID` int NULL,
  `State` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_room` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `RoomName` varchar(255) NULL,
  `RegionID` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_room_region` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `RegionName` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_shop` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ShopName` varchar(255) NULL,
  `ShopProvince` varchar(255) NULL,
  `ShopCity` varchar(255) NULL,
  `ShopArea` varchar(255) NULL,
  `Address` text NULL,
  `Lng` decimal(18,2) NULL,
  `Lat` decimal(18,2) NULL,
  `LinkMan` varchar(255) NULL,
  `LinkMobile` varchar(255) NULL,
  `MessageNumber` int NULL,
  `Remark` text NULL,
  `IsMasterShop` int NULL,
  `DoorPhoto` varchar(255) NULL,
  `OperatorNum` int NULL,
  `ExpirationTime` bigint NULL,
  `State` int NULL,
  `PayTerminalID` varchar(255) NULL,
  `PaySignKey` text NULL,
  `PayMerchantCode` varchar(255) NULL,
  `Qrcode` varchar(255) NULL,
  `WeChatAppID` varchar(255) NULL,
  `EquipmentID` varchar(255) NULL,
  `SmsSign` text NULL,
  `BusinessLicenseName` varchar(255) NULL,
  `IsVoiceReminder` int NULL,
  `LastLoginTime` bigint NULL,
  `StaffID` varchar(255) NULL,
  `StaffName` varchar(255) NULL,
  `ClassName` varchar(255) NULL,
  `ClassID` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `IndustryId` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_shop_sms_change_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ShopID` varchar(255) NULL,
  `ShopName` varchar(255) NULL,
  `OptionType` int NULL,
  `StartSMS` int NULL,
  `ChangeNum` int NULL,
  `EndSMS` int NULL,
  `Remark` text NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_sms_msg_template` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `TempName` varchar(255) NULL,
  `TempKey` text NULL,
  `TempCode` int NULL,
  `TempType` int NULL,
  `TempContent` text NULL,
  `IsAble` int NULL,
  `CompID` int NULL,
  `State` int NULL,
  `Reason` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_staff` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `StaffName` varchar(255) NULL,
  `ClassID` varchar(255) NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `Mobile` varchar(255) NULL,
  `Address` text NULL,
  `IsReg` int NULL,
  `IsSales` int NULL,
  `IsPay` int NULL,
  `IsCount` int NULL,
  `IsCombo` tinyint unsigned NULL,
  `IsOils` int NULL,
  `Sex` int NULL,
  `OpenID` varchar(255) NULL,
  `AscriptionUserID` varchar(255) NULL,
  `AutomaticCommissionType` varchar(255) NULL,
  `Described` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_staff_class` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ClassName` varchar(255) NULL,
  `CompID` int NULL,
  `Remark` text NULL,
  `IsDelete` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_staff_commission_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `StaffID` varchar(255) NULL,
  `StaffType` int NULL,
  `OrderCode` varchar(255) NULL,
  `Remark` text NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `Point` decimal(18,2) NULL,
  `GoodsID` varchar(255) NULL,
  `LevelID` varchar(255) NULL,
  `Money` decimal(18,2) NULL,
  `Other` decimal(18,2) NULL,
  `Project` decimal(18,2) NULL,
  `ClassID` varchar(255) NULL,
  `StaffName` varchar(255) NULL,
  `OrderDetailID` text NULL,
  `SpecsId` varchar(255) NULL,
  `AssignType` int NULL,
  `ComissionBase` int NULL,
  `DeductCosts` decimal(18,2) NULL,
  `DeductCostsUnit` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_staff_commission_plan` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `MemLevelID` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `StaffClassID` varchar(255) NULL,
  `GoodsClassID` varchar(255) NULL,
  `IsDelete` int NULL,
  `CompID` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ComissionModel` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_staff_master` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Role` int NULL,
  `MasterId` varchar(255) NULL,
  `StaffId` varchar(255) NULL,
  `IsDelete` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_staffclass` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_stafflog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_supplier` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompId` int NULL,
  `Name` varchar(255) NULL,
  `Address` text NULL,
  `Link` varchar(255) NULL,
  `Telephone` varchar(255) NULL,
  `Remark` text NULL,
  `IsDelete` tinyint unsigned NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` varchar(255) NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_tagprint_detail_user` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `compId` int NULL,
  `shop_id` varchar(255) NULL,
  `create_uid` varchar(255) NULL,
  `tagid` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_topup_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  `CreateUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `RevokeUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `TotalMoney` decimal(18,2) NULL,
  `BillCode` varchar(255) NULL,
  `RevokeState` int NULL,
  `GiveMoney` decimal(18,2) NULL,
  `RealMoney` decimal(18,2) NULL,
  `Remark` text NULL,
  `AccountType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_user` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `UserName` varchar(255) NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `IsDelete` int NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `Password` varchar(255) NULL,
  `UserAccount` varchar(255) NULL,
  `Mobile` varchar(255) NULL,
  `Address` text NULL,
  `State` int NULL,
  `Remark` text NULL,
  `RoleId` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `IsSMS` int NULL,
  `IsVoice` int NULL,
  `IsProgram` int NULL,
  `ConsumePayChannel` varchar(255) NULL,
  `RechargePayChannel` varchar(255) NULL,
  `MerchantShopNum` varchar(255) NULL,
  `CanLogin` int NULL,
  `ManageDataType` int NULL,
  `RoleName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_user_role` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `RoleName` varchar(255) NULL,
  `PCPermissions` varchar(255) NULL,
  `ClientPermissions` varchar(255) NULL,
  `AppPermissions` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `Remark` text NULL,
  `CreateUid` varchar(255) NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` varchar(255) NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_addedvalue_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `IsPermanent` tinyint unsigned NULL,
  `AgentId` varchar(255) NULL,
  `IsDelete` int NULL,
  `PassDate` bigint NULL,
  `CompId` int NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_addedvalue_log_detail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `AddvalueId` text NULL,
  `ServiceName` varchar(255) NULL,
  `ShopLogId` varchar(255) NULL,
  `LogId` varchar(255) NULL,
  `Permissions` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_addedvalue_log_shopdetail` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `PassDate` bigint NULL,
  `CompId` int NULL,
  `ShopID` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `LogId` varchar(255) NULL,
  `IsDelete` int NULL,
  `AddvalueId` text NULL,
  `ServiceName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_single_mp_template` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Name` varchar(255) NULL,
  `TemplateUrl` text NULL,
  `ImgUrl` text NULL,
  `UseNum` int NULL,
  `PreviewUrl` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_venue` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `VenueName` varchar(255) NULL,
  `VenueStatus` int NULL,
  `CompID` int NULL,
  `RuleID` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` varchar(255) NULL,
  `RegionID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_venue_combo` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `IsDelete` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_venue_region` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `IsDelete` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_venue_time_rule` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Price` decimal(18,2) NULL,
  `Specials` decimal(18,2) NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_article` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Title` varchar(255) NULL,
  `synopsis` varchar(255) NULL,
  `UrlImage` text NULL,
  `TypeId` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_auto_send_ticket_rule` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MasterID` varchar(255) NULL,
  `CardVolumeID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_card_package` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `card_id` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_card_ticket` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `title` varchar(255) NULL,
  `VolumeID` varchar(255) NULL,
  `IsDelete` int NULL,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_freight_rules_template` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `TemplateName` varchar(255) NULL,
  `FreightTemplate` int NULL,
  `UniformTemplateFee` decimal(18,2) NULL,
  `ServiceArea` varchar(255) NULL,
  `CompId` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_mall_collection` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MemID` varchar(255) NULL,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_mall_consignee_address` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `Consignee` text NULL,
  `Mobile` varchar(255) NULL,
  `Address` text NULL,
  `CompID` int NULL,
  `MemID` varchar(255) NULL,
  `Province` varchar(255) NULL,
  `City` varchar(255) NULL,
  `Area` varchar(255) NULL,
  `ZipCode` varchar(255) NULL,
  `IsDefault` int NULL,
  `CreateTime` datetime NULL,
  `AreaCode` varchar(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_mall_evaluation` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MemID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_mall_order_receiving_way` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DeliveryTime` bigint NULL,
  `BillCode` varchar(255) NULL,
  `CompID` int NULL,
  `ConsigneeID` text NULL,
  `ExpressNo` varchar(255) NULL,
  `ExpressCode` varchar(255) NULL,
  `ExpressName` varchar(255) NULL,
  `OrderID` varchar(255) NULL,
  `DeliveryStatus` int NULL,
  `DeliveryUid` varchar(255) NULL,
  `RemindCount` int NULL,
  `RemindTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_mall_shelves_goods` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  `ShelvesStatus` int NULL,
  `ShopID` varchar(255) NULL,
  `FreightTemplateID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_mall_shopping_cart` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Number` decimal(18,2) NULL,
  `TotalMoney` decimal(18,2) NULL,
  `GoodsID` varchar(255) NULL,
  `CompID` int NULL,
  `MemID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_member` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CreateTime` bigint NULL,
  `OpenID` varchar(255) NULL,
  `AppID` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  `AppType` int NULL,
  `UnionID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_member_register_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CustomfieldId` varchar(255) NULL,
  `CompID` int NULL,
  `IsCustomfield` int NULL,
  `RegisterType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_push_msg_template` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_reply_msg` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `JumpAddress` text NULL,
  `SId` varchar(255) NULL,
  `type` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `wx_user_fans` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OpenID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
