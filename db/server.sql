-- The server database (companies, database servers, versions, agents, SMS, WeChat platform...):
-- the tables of ServerDbContext's mappings and of the server SQL in the code. Loaded by scripts/db.sh.
-- version 20261214054404 (scripts/db.sh loads a file anew into a database holding an older version)
CREATE TABLE IF NOT EXISTS `smshis` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `SmsNumber` longtext NULL,
  `Gallery` longtext NULL,
  `SmsType` tinyint unsigned NOT NULL DEFAULT 0,
  `SmsCount` int NOT NULL DEFAULT 0,
  `Mobile` longtext NULL,
  `MobileCount` int NOT NULL DEFAULT 0,
  `Content` longtext NULL,
  `State` int NOT NULL DEFAULT 0,
  `StateInfo` longtext NULL,
  `TimedID` int NOT NULL DEFAULT 0,
  `CompID` int NOT NULL DEFAULT 0,
  `ShopID` int NOT NULL DEFAULT 0,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `CreateTime2` datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `uCompID` longtext NULL,
  `uShopID` longtext NULL,
  `uStoreID` longtext NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE OR REPLACE VIEW `SmsHis` AS SELECT * FROM `smshis`;
CREATE TABLE IF NOT EXISTS `smsinfo` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `SmsNumber` longtext NULL,
  `SmsPassword` longtext NULL,
  `Gallery_Event_10086` longtext NULL,
  `Gallery_Event_10010` longtext NULL,
  `Gallery_Event_10000` longtext NULL,
  `Gallery_AD_10086` longtext NULL,
  `Gallery_AD_10010` longtext NULL,
  `Gallery_AD_10000` longtext NULL,
  `Balance` int NOT NULL DEFAULT 0,
  `UserTitle` longtext NULL,
  `UserName` longtext NULL,
  `UserAddress` longtext NULL,
  `UserTel` longtext NULL,
  `UserEmail` longtext NULL,
  `UserSign` longtext NULL,
  `UserDesc` longtext NULL,
  `AgentAccount` longtext NULL,
  `KefuID` int NOT NULL DEFAULT 0,
  `KefuName` longtext NULL,
  `State` int NOT NULL DEFAULT 0,
  `IsCustom` tinyint unsigned NOT NULL DEFAULT 0,
  `CreateTime` datetime NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `Client` int NOT NULL DEFAULT 0,
  `GivingSMS` int NOT NULL DEFAULT 0,
  `SmsPasword` varchar(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE OR REPLACE VIEW `SmsInfo` AS SELECT * FROM `smsinfo`;
CREATE TABLE IF NOT EXISTS `StaffQyUser` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `qy_userid` longtext NULL,
  `qy_corpid` longtext NULL,
  `openid` longtext NULL,
  `MasterId` longtext NULL,
  `ShopID` longtext NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_express` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `expName` longtext NULL,
  `simpleName` longtext NULL,
  `phone` longtext NULL,
  `imgUrl` longtext NULL,
  `url` longtext NULL,
  `note` longtext NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_goods_unit` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `UnitName` longtext NULL,
  `IsDelete` int NOT NULL DEFAULT 0,
  `IsEnable` int NOT NULL DEFAULT 0,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_comp_transfer_log` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `CompID` int NOT NULL DEFAULT 0,
  `Type` int NOT NULL DEFAULT 0,
  `State` int NOT NULL DEFAULT 0,
  `OldDBServerID` int NOT NULL DEFAULT 0,
  `NewDBServerID` int NOT NULL DEFAULT 0,
  `TransferOperatorID` int NOT NULL DEFAULT 0,
  `TransferOperatorName` int NOT NULL DEFAULT 0,
  `WithdrawOperatorID` int NOT NULL DEFAULT 0,
  `WithdrawOperatorName` int NOT NULL DEFAULT 0,
  `TransferTime` int NOT NULL DEFAULT 0,
  `WithdrawTime` int NOT NULL DEFAULT 0,
  `VersionType` int NOT NULL DEFAULT 0,
  `SystemType` int NOT NULL DEFAULT 0,
  `Remark` longtext NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_complist` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `CompCode` longtext NULL,
  `CompName` longtext NULL,
  `CompProvince` longtext NULL,
  `CompCity` longtext NULL,
  `CompArea` longtext NULL,
  `CompAddress` longtext NULL,
  `CompTel` longtext NULL,
  `LinkName` longtext NULL,
  `LinkMobile` longtext NULL,
  `LinkEmail` longtext NULL,
  `UserNum` int NOT NULL DEFAULT 0,
  `SmsState` tinyint unsigned NOT NULL DEFAULT 0,
  `SmsEvent` longtext NULL,
  `SmsAd` longtext NULL,
  `SmsMMS` longtext NULL,
  `EmailState` tinyint unsigned NOT NULL DEFAULT 0,
  `EmailCode` longtext NULL,
  `Remark` longtext NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `EndTime` bigint NOT NULL DEFAULT 0,
  `KefuID` int NOT NULL DEFAULT 0,
  `KefuName` longtext NULL,
  `AgentAccount` longtext NULL,
  `DBServerID` int NOT NULL DEFAULT 0,
  `MasterShopID` int NOT NULL DEFAULT 0,
  `State` int NOT NULL DEFAULT 0,
  `From` int NOT NULL DEFAULT 0,
  `WeChatCode` longtext NULL,
  `ClientID` int NOT NULL DEFAULT 0,
  `CustomSkin` tinyint unsigned NOT NULL DEFAULT 0,
  `VersionType` int NOT NULL DEFAULT 0,
  `InterfaceKey` longtext NULL,
  `ComIndustry` int NOT NULL DEFAULT 0,
  `UseDog` longtext NULL,
  `SystemType` int NOT NULL DEFAULT 0,
  `CashNum` int NOT NULL DEFAULT 0,
  `IsEnableQuickPayment` tinyint unsigned NOT NULL DEFAULT 0,
  `MerchantCode` longtext NULL,
  `SignKey` longtext NULL,
  `IsEnablelakalaPayment` int NOT NULL DEFAULT 0,
  `PosDeviceType` longtext NULL,
  `LastLoginTime` longtext NULL,
  `CompStatus` tinyint unsigned NOT NULL DEFAULT 0,
  `WeChatToken` longtext NULL,
  `SPNumber` int NOT NULL DEFAULT 0,
  `M1Type` int NOT NULL DEFAULT 0,
  `AppID` longtext NULL,
  `OriginalAppID` longtext NULL,
  `QRCode` longtext NULL,
  `PublicNumberName` longtext NULL,
  `ServiceType` longtext NULL,
  `VerifyType` longtext NULL,
  `ValueService` tinyint unsigned NOT NULL DEFAULT 0,
  `RegSource` int NOT NULL DEFAULT 0,
  `AgentTag` longtext NULL,
  `ShopNum` int NOT NULL DEFAULT 0,
  `CompSysType` int NOT NULL DEFAULT 0,
  `KefuUID` varchar(255) NULL,
  `KefuUName` varchar(255) NULL,
  `CompSource` varchar(255) NULL,
  `MerchantManageID` varchar(255) NULL,
  `IsFullDataForMember` int NULL,
  `CompState` int NULL,
  `IsShangMiCashier` int NULL,
  `CompType` int NULL,
  `IsTest` int NULL,
  `IsAlreadyLogin` int NULL,
  `CreateUid` int NULL,
  `ToOfficialTime` bigint NULL,
  `InitchainTime` bigint NULL,
  `ExpiryAt` bigint NULL,
  `VersionName` varchar(255) NULL,
  `VersionLogo` varchar(255) NULL,
  `Skin` varchar(255) NULL,
  `ServerName` varchar(255) NULL,
  `DbInfoOutside` text NULL,
  `ReadDbInfoOutside` text NULL,
  `LogDbInfoOutside` text NULL,
  `ReadLogDbInfoOutside` text NULL,
  `DbInfo` text NULL,
  `ReadDbInfo` text NULL,
  `LogDbInfo` text NULL,
  `ReadLogDbInfo` text NULL,
  `DbState` int NULL,
  `AuthorizerAppID` varchar(255) NULL,
  `NickName` varchar(255) NULL,
  `PrincipalName` varchar(255) NULL,
  `Alias` varchar(255) NULL,
  `AuthType` int NULL,
  `AuthPlat` int NULL,
  `IsCustomized` int NULL,
  `IsShowAD` int NULL,
  `IsWelrelixOil` int NULL,
  `CompCategory` varchar(255) NULL,
  `IsOpenWelrelixPng` int NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_quickpaylog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `PayType` longtext NULL,
  `CientID` longtext NULL,
  `TerminalSN` longtext NULL,
  `OrderNum` longtext NULL,
  `StrAmmount` longtext NULL,
  `PayCode` longtext NULL,
  `Subject` longtext NULL,
  `CompID` int NOT NULL DEFAULT 0,
  `CompCode` longtext NULL,
  `ShopID` longtext NULL,
  `ShopName` longtext NULL,
  `MasterID` longtext NULL,
  `Code` longtext NULL,
  `Desc` longtext NULL,
  `FlowNo` longtext NULL,
  `Note` longtext NULL,
  `SellerID` longtext NULL,
  `BuyerID` longtext NULL,
  `BuyerName` longtext NULL,
  `Ammount` longtext NULL,
  `ChannelFlowNo` longtext NULL,
  `ReturnCode` longtext NULL,
  `ChannelResultCode` longtext NULL,
  `DetailErrorCode` longtext NULL,
  `DetailErrorDesc` longtext NULL,
  `CreateTime` longtext NULL,
  `TerminalID` longtext NULL,
  `ChannelType` longtext NULL,
  `PayTime` longtext NULL,
  `NotifyTime` longtext NULL,
  `QueryTime` longtext NULL,
  `NotifyType` int NOT NULL DEFAULT 0,
  `NotifyUrl` longtext NULL,
  `NotifyRemainder` int NOT NULL DEFAULT 0,
  `LogType` int NOT NULL DEFAULT 0,
  `SecretKey` longtext NULL,
  `OrgNo` longtext NULL,
  `Key` longtext NULL,
  `OrderID` longtext NULL,
  `OrderCode` longtext NULL,
  `OrderType` int NOT NULL DEFAULT 0,
  `PayFee` longtext NULL,
  `FeeRate` longtext NULL,
  `PayMode` int NOT NULL DEFAULT 0,
  `OperateType` int NOT NULL DEFAULT 0,
  `DescInfo` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_soft_value_added_module` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ModuleId` int NOT NULL DEFAULT 0,
  `AddedId` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_addedvalue_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ServiceId` int NOT NULL DEFAULT 0,
  `PassDate` longtext NULL,
  `ServiceName` longtext NULL,
  `CompId` int NOT NULL DEFAULT 0,
  `CreateTime` longtext NULL,
  `IsPermanent` tinyint unsigned NOT NULL DEFAULT 0,
  `Type` tinyint unsigned NOT NULL DEFAULT 0,
  `AgentId` longtext NULL,
  `IsDelete` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_comp_mp_info` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `CompID` int NOT NULL DEFAULT 0,
  `longitude` decimal(18,6) NOT NULL DEFAULT 0,
  `latitude` decimal(18,6) NOT NULL DEFAULT 0,
  `CompImage` longtext NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `AppID` longtext NULL,
  `AppSecret` longtext NULL,
  `IsIndependent` int NOT NULL DEFAULT 0,
  `IsNeedAuthorize` int NOT NULL DEFAULT 0,
  `IsAuthorize` int NOT NULL DEFAULT 0,
  `AuditState` int NOT NULL DEFAULT 0,
  `AuditTime` bigint NOT NULL DEFAULT 0,
  `AppletName` longtext NULL,
  `AppletCategory` longtext NULL,
  `AppletAuditID` longtext NULL,
  `AppletAuditFailReason` longtext NULL,
  `AppletQRCode` longtext NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_database` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ServerName` longtext NULL,
  `DbInfoOutside` longtext NULL,
  `ReadDbInfoOutside` longtext NULL,
  `LogDbInfoOutside` longtext NULL,
  `ReadLogDbInfoOutside` longtext NULL,
  `DbInfo` longtext NULL,
  `ReadDbInfo` longtext NULL,
  `LogDbInfo` longtext NULL,
  `ReadLogDbInfo` longtext NULL,
  `UserLogDbInfo` longtext NULL,
  `Remark` longtext NULL,
  `Sort` int NOT NULL DEFAULT 0,
  `IsDelete` int NOT NULL DEFAULT 0,
  `IsCustomized` int NOT NULL DEFAULT 0,
  `IsOpenMultiMerchant` int NOT NULL DEFAULT 0,
  `V8ApiPath` longtext NULL,
  `IsWelrelixOil` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_qywx_authorizer` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `Corpid` longtext NULL,
  `AuthCode` longtext NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_single_mp_template` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `ClassID` longtext NULL,
  `Name` longtext NULL,
  `TemplateUrl` longtext NULL,
  `ImgUrl` longtext NULL,
  `UseNum` int NOT NULL DEFAULT 0,
  `Sort` int NOT NULL DEFAULT 0,
  `PreviewUrl` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_single_mp_template_class` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `ClassName` longtext NULL,
  `Sort` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_smstemp_apply` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `TempKey` longtext NULL,
  `TempCode` int NOT NULL DEFAULT 0,
  `TempName` longtext NULL,
  `TempContent` longtext NULL,
  `State` tinyint unsigned NOT NULL DEFAULT 0,
  `Reason` longtext NULL,
  `CompID` int NOT NULL DEFAULT 0,
  `CompName` longtext NULL,
  `CompCode` longtext NULL,
  `CreateUid` longtext NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `UId` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_version` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `VersionName` longtext NULL,
  `State` int NOT NULL DEFAULT 0,
  `IsDelete` int NOT NULL DEFAULT 0,
  `CreateUid` int NOT NULL DEFAULT 0,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ModifyTime` bigint NOT NULL DEFAULT 0,
  `ModifyUid` int NOT NULL DEFAULT 0,
  `DeleteTime` bigint NOT NULL DEFAULT 0,
  `DeleteUid` int NOT NULL DEFAULT 0,
  `LifetimePrice` decimal(18,2) NOT NULL DEFAULT 0,
  `AnnualPrice` decimal(18,2) NOT NULL DEFAULT 0,
  `IsTest` int NOT NULL DEFAULT 0,
  `AgentTag` longtext NULL,
  `VersionLogo` longtext NULL,
  `ImageUrl` longtext NULL,
  `Skin` varchar(255) NULL,
  `VersionRemark` text NULL,
  `IsSelfReg` int NULL,
  `VersionFlag` int NULL,
  `DataID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_version_module` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `VersionId` int NOT NULL DEFAULT 0,
  `ModuleId` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_wx_authorizer` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `AuthorizeInfo` longtext NULL,
  `InfoType` longtext NULL,
  `ExpirexIn` longtext NULL,
  `AddTime` longtext NULL,
  `CompID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_wxmall_prepayment_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NOT NULL DEFAULT 0,
  `OutTradeNo` longtext NULL,
  `BillType` int NOT NULL DEFAULT 0,
  `BillCode` longtext NULL,
  `MemID` longtext NULL,
  `OpenID` longtext NULL,
  `PayMoney` longtext NULL,
  `Detail` longtext NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `base_category_template` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `temp_key` text NULL,
  `temp_name` varchar(255) NULL,
  `sort` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `category_template_custom_filed` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `temp_key` text NULL,
  `wild_card` varchar(255) NULL,
  `type` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `im531_Order` (
  `id` int NOT NULL AUTO_INCREMENT,
  `status` varchar(255) NULL,
  `OrderName` varchar(255) NULL,
  `Client` int NULL,
  `ClientName` varchar(255) NULL,
  `zDate` datetime NULL,
  `jDate` datetime NULL,
  `Caseno` decimal(18,2) NULL,
  `Express` decimal(18,2) NULL,
  `uid` int NULL,
  `uName` varchar(255) NULL,
  `uDept` varchar(255) NULL,
  `AddTime` datetime NULL,
  `oDate` datetime NULL,
  `ClientTime` datetime NULL,
  `Tax` decimal(18,2) NULL,
  `exType` varchar(255) NULL,
  `exno` varchar(255) NULL,
  `Info` text NULL,
  `IsFirst` tinyint unsigned NULL,
  `RegionId` int NULL,
  PRIMARY KEY (`id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `ipaddress` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Province` varchar(255) NULL,
  `City` varchar(255) NULL,
  `Address` text NULL,
  `Operator` varchar(255) NULL,
  `IpIntStart` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `OnlinePayTodoOrderLog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `CompCode` varchar(255) NULL,
  `State` int NULL,
  `ErrorMsg` text NULL,
  `ChannelType` varchar(255) NULL,
  `OrgNo` varchar(255) NULL,
  `MerchantNo` varchar(255) NULL,
  `TerminalId` varchar(255) NULL,
  `SignKey` text NULL,
  `PayType` varchar(255) NULL,
  `Amount` decimal(18,2) NULL,
  `OutTradeNo` varchar(255) NULL,
  `PayTime` bigint NULL,
  `BuyerID` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `MasterID` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `OrderType` int NULL,
  `BillCode` varchar(255) NULL,
  `Source` int NULL,
  `OrderInfoJson` text NULL,
  `CreateTime` bigint NULL,
  `CheckTime` bigint NULL,
  `QueryTime` bigint NULL,
  `SpeechTime` bigint NULL,
  `OrderTime` bigint NULL,
  `RevokeTime` bigint NULL,
  `ShopMerchantCodeID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `SmsOnlinePayLog` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Remark` text NULL,
  `SmsNumber` varchar(255) NULL,
  `PayMoney` decimal(18,2) NULL,
  `Number` int NULL,
  `BillCode` varchar(255) NULL,
  `PayAccount` varchar(255) NULL,
  `Status` tinyint unsigned NULL,
  `KefuID` int NULL,
  `KefuName` varchar(255) NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `SmsPay` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `SmsNumber` varchar(255) NULL,
  `PayMoney` decimal(18,2) NULL,
  `Number` int NULL,
  `PayType` int NULL,
  `AgentAccount` varchar(255) NULL,
  `KefuName` varchar(255) NULL,
  `CreateTime` datetime NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `SmsTimed` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `SmsNumber` varchar(255) NULL,
  `Gallery_10086` varchar(255) NULL,
  `Gallery_10010` varchar(255) NULL,
  `Gallery_10000` varchar(255) NULL,
  `SmsCount` int NULL,
  `Mobile` longtext NULL,
  `MobileCount` int NULL,
  `Content` text NULL,
  `State` int NULL,
  `CompID` int NULL,
  `ShopID` int NULL,
  `SendTime` bigint NULL,
  `CreateTime` bigint NULL,
  `TryCount` int NULL,
  `MsgType` tinyint unsigned NULL,
  `ErrorMsg` text NULL,
  `uCompID` varchar(255) NULL,
  `uShopID` varchar(255) NULL,
  `uStoreID` varchar(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_agent_client_downloadurl` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `AgentAccount` varchar(255) NULL,
  `AgentTag` varchar(255) NULL,
  `ClientDownloadUrl` text NULL,
  `StrnodeDic` varchar(255) NULL,
  `PosCashierUpdateUrl` text NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_agent_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Account` varchar(255) NULL,
  `IsOpenWelrelixPng` int NULL,
  `Password` varchar(255) NULL,
  `CnName` varchar(255) NULL,
  `Tel` varchar(255) NULL,
  `Address` varchar(255) NULL,
  `Remark` varchar(255) NULL,
  `Prefix` varchar(255) NULL,
  `SmsNumber` int NOT NULL DEFAULT 0,
  `UserNumber` int NOT NULL DEFAULT 0,
  `Domain` varchar(255) NULL,
  `Price` decimal(18,2) NOT NULL DEFAULT 0,
  `IsQuickPay` int NOT NULL DEFAULT 0,
  `HotLine` varchar(255) NULL,
  `CustomerQQ` varchar(255) NULL,
  `QrCode` varchar(255) NULL,
  `JYZUserNumber` int NOT NULL DEFAULT 0,
  `JYZDBServerID` int NOT NULL DEFAULT 0,
  `inst_no` varchar(255) NULL,
  `encryption_key` varchar(255) NULL,
  `IsDisableLogin` int NOT NULL DEFAULT 0,
  `IsSeniorAgent` int NOT NULL DEFAULT 0,
  `IsWelrelixAgent` int NOT NULL DEFAULT 0,
  `WelrelixBalance` decimal(18,2) NOT NULL DEFAULT 0,
  `WelrelixGaveNumber` int NOT NULL DEFAULT 0,
  `PCClientUrl` varchar(255) NULL,
  `AndroidClientUrl` varchar(255) NULL,
  `IOSClientUrl` varchar(255) NULL,
  `QrCodeClientUrl` varchar(255) NULL,
  `CreateAgent` varchar(255) NULL,
  `SmsSign` varchar(255) NULL,
  `IsShowMpAD` int NOT NULL DEFAULT 0,
  `IsEnableOnlineRechargeSms` int NOT NULL DEFAULT 0,
  `IsEnableSmsAd` int NOT NULL DEFAULT 0,
  `SmsAdType` int NOT NULL DEFAULT 0,
  `SmsAdUrl` varchar(255) NULL,
  `WelrelixDefaultVersion` int NOT NULL DEFAULT 0,
  `LuckCanSystem` varchar(255) NULL,
  `IsSalePermanent` int NOT NULL DEFAULT 0,
  `IsSaleAnnualfee` int NOT NULL DEFAULT 0,
  `IsOEM` int NOT NULL DEFAULT 0,
  `IsDelete` int NOT NULL DEFAULT 0,
  `CreateUid` int NOT NULL DEFAULT 0,
  `CreateUser` varchar(255) NULL,
  `CreateTime` bigint NOT NULL DEFAULT 0,
  `ModifyTime` bigint NOT NULL DEFAULT 0,
  `ModifyUid` int NOT NULL DEFAULT 0,
  `DeleteTime` bigint NOT NULL DEFAULT 0,
  `DeleteUid` int NOT NULL DEFAULT 0,
  `NewLandPayOrgNo` varchar(255) NULL,
  `MemjiujiuCompID` int NOT NULL DEFAULT 0,
  `LoginModel` int NOT NULL DEFAULT 0,
  `IsShowHomeAD` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_agent_orgno_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `AgentAccount` varchar(255) NULL,
  `ChannelType` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_cloud_print_device` (
  `ID` varchar(128) NOT NULL DEFAULT '',
  `DeviceCode` varchar(255) NULL,
  `BrandModel` varchar(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_cloud_print_log` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `Printer` varchar(255) NULL,
  `SN` varchar(255) NULL,
  `PrinterPushData` text NULL,
  `ResultData` text NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_comp_default_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Gallery_Event_10086` varchar(255) NULL,
  `Gallery_Event_10010` varchar(255) NULL,
  `Gallery_Event_10000` varchar(255) NULL,
  `Gallery_AD_10086` varchar(255) NULL,
  `Gallery_AD_10010` varchar(255) NULL,
  `Gallery_AD_10000` varchar(255) NULL,
  `DBServer` int NULL,
  `JYZDBServer` int NULL,
  `VSDBServer` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_oils_class` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ClassName` varchar(255) NULL,
  `IsDelete` tinyint unsigned NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_oils_goods` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OilsName` varchar(255) NULL,
  `ClassID` varchar(255) NULL,
  `IsDelete` tinyint unsigned NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_speech_synthesis` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `app_id` varchar(255) NULL,
  `app_key` text NULL,
  `sercert_key` text NULL,
  `package_name` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `sys_user` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `UserName` varchar(255) NULL,
  `Avatar` varchar(255) NULL,
  `WeChatCode` varchar(255) NULL,
  `WeChatQrCode` varchar(255) NULL,
  `NickName` varchar(255) NULL,
  `DingDingCode` varchar(255) NULL,
  `IsWelrelixKefu` int NULL,
  `AgentID` varchar(255) NULL,
  `IsDelete` int NULL,
  `UserAccount` varchar(255) NULL,
  `UserPwd` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- the common dictionary (WelrelixCommonWriteConnStr) CompService reads the authorising companies of the
-- official-account platforms from (label WelrelixMemCloudCompID / MemjiujiuCompID)
CREATE TABLE IF NOT EXISTS `system_dict_data` (
  `id` bigint NOT NULL AUTO_INCREMENT,
  `value` varchar(100) NULL,
  `label` varchar(100) NULL,
  `status` tinyint NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_comp_marketingsms_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `User` varchar(255) NULL,
  `IsClick` int NOT NULL DEFAULT 0,
  `IsSend` int NOT NULL DEFAULT 0,
  `IsAlert` int NOT NULL DEFAULT 0,
  `PopUpTime` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_comp_sys_merchant_create` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompCode` varchar(255) NULL,
  `Msgid` text NULL,
  `IndustryName` varchar(255) NULL,
  `DeviceSN` varchar(255) NULL,
  `CreateData` text NULL,
  `CreateTime` bigint NULL,
  `MerchantShopNum` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_complist_logout` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `State` int NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_dbserver` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `WriteDBInfo_OutSide` text NULL,
  `Sort` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_jjktransferlog` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `JJKCompID` int NULL,
  `JJKCompCode` varchar(255) NULL,
  `JJKCompName` varchar(255) NULL,
  `V8CompID` int NULL,
  `V8CompCode` varchar(255) NULL,
  `V8CompName` varchar(255) NULL,
  `JJKToV8Time` bigint NULL,
  `V8ToJJKTime` bigint NULL,
  `UserName` varchar(255) NULL,
  `State` tinyint unsigned NULL,
  `CreateTime` bigint NULL,
  `Remark` text NULL,
  `TaskOrderStartTime` bigint NULL,
  `TaskOrderUserName` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_login_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Source` int NULL,
  `VersionNumber` varchar(255) NULL,
  `Brand` varchar(255) NULL,
  `ModelNumber` varchar(255) NULL,
  `OperationSystem` varchar(255) NULL,
  `SystemVersion` varchar(255) NULL,
  `IPAddress` text NULL,
  `CompID` int NULL,
  `LoginAccount` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `UserAgent` varchar(255) NULL,
  `Province` varchar(255) NULL,
  `City` varchar(255) NULL,
  `Address` text NULL,
  `Operator` varchar(255) NULL,
  `SystemType` varchar(255) NULL,
  `CompCode` varchar(255) NULL,
  `SourceType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_merchant_manage` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `IsDelete` int NULL,
  `MerchantName` varchar(255) NULL,
  `ChannelType` varchar(255) NULL,
  `MerchantCode` varchar(255) NULL,
  `MerchantCodeStr` varchar(255) NULL,
  `TerminalID` varchar(255) NULL,
  `SignKey` text NULL,
  `WeChatFee` decimal(18,2) NULL,
  `AlipayFee` decimal(18,2) NULL,
  `DebitCardFee` decimal(18,2) NULL,
  `DebitCardFeeLimit` decimal(18,2) NULL,
  `CreditCardFee` decimal(18,2) NULL,
  `Remark` text NULL,
  `AgentID` int NULL,
  `AgentAccount` varchar(255) NULL,
  `CreateUid` int NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` int NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_merchant_posdevice` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DeviceSN` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `DeviceBrand` varchar(255) NULL,
  `MerchantManageID` varchar(255) NULL,
  `Remark` text NULL,
  `CreateUid` int NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` int NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_merchant_shop_relation` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `ShopID` varchar(255) NULL,
  `IsDelete` int NULL,
  `MerchantManageID` varchar(255) NULL,
  `IsDefault` int NULL,
  `CreateUid` int NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` int NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_merchant_shop_shunt` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `ShuntType` int NULL,
  `ShuntRule` int NULL,
  `CreateUid` int NULL,
  `CreateTime` bigint NULL,
  `ModifyTime` bigint NULL,
  `ModifyUid` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_merchant_shop_shunt_details` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ShopID` varchar(255) NULL,
  `MerchantShopShuntID` varchar(255) NULL,
  `MerchantShopRelationID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_merchant_shop_shunt_num` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  `ShuntType` int NULL,
  `CreateTime` bigint NULL,
  `MerchantManageID` varchar(255) NULL,
  `ChannelType` varchar(255) NULL,
  `MerchantCode` varchar(255) NULL,
  `TerminalID` varchar(255) NULL,
  `SignKey` text NULL,
  `WeChatFee` decimal(18,2) NULL,
  `AlipayFee` decimal(18,2) NULL,
  `DebitCardFee` decimal(18,2) NULL,
  `DebitCardFeeLimit` decimal(18,2) NULL,
  `CreditCardFee` decimal(18,2) NULL,
  `UseNum` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_push_setting` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `IsCustomized` int NULL,
  `PackageName` varchar(255) NULL,
  `Name` varchar(255) NULL,
  `AppKey` varchar(255) NULL,
  `MasterSecret` varchar(255) NULL,
  `PushType` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_qyb_database` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ServerName` varchar(255) NULL,
  `DBInfo` text NULL,
  `Remark` text NULL,
  `DBInfoOutside` text NULL,
  `Sort` int NULL,
  `DeadDBInfo` text NULL,
  `SnapshotDBInfo` text NULL,
  `UserLogDBInfo` text NULL,
  `DbStatus` int NULL,
  `UserLogTable` varchar(255) NULL,
  `UserLogHisTable` varchar(255) NULL,
  `DeadDBInfoOutSide` text NULL,
  `SnapshotDBInfoOutSide` text NULL,
  `UserLogDBInfoOutSide` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_soft_menu_module` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Title` varchar(255) NULL,
  `I18n` varchar(255) NULL,
  `Sort` int NULL,
  `State` int NULL,
  `MenuKey` text NULL,
  `Permissions` varchar(255) NULL,
  `ParentId` varchar(255) NULL,
  `IsModule` int NULL,
  `Url` text NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `OnlinePayTodoOrder` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `OutTradeNo` varchar(255) NULL,
  `State` int NULL,
  `CreateUid` varchar(255) NULL,
  `CreateTime` bigint NULL,
  `CompID` int NULL,
  `Amount` decimal(18,2) NULL,
  `BillCode` varchar(255) NULL,
  `BuyerID` varchar(255) NULL,
  `ChannelType` varchar(255) NULL,
  `CheckTime` bigint NULL,
  `CompCode` varchar(255) NULL,
  `ErrorMsg` text NULL,
  `MasterID` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `MerchantNo` varchar(255) NULL,
  `OrderInfoJson` text NULL,
  `OrderType` int NULL,
  `OrgNo` varchar(255) NULL,
  `PayTime` bigint NULL,
  `QueryTime` bigint NULL,
  `PayType` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `ShopMerchantCodeID` varchar(255) NULL,
  `SignKey` text NULL,
  `Source` int NULL,
  `TerminalId` varchar(255) NULL,
  `SpeechTime` bigint NULL,
  `OrderTime` bigint NULL,
  `RevokeTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE OR REPLACE VIEW `tbl_todo_order_info` AS SELECT * FROM `OnlinePayTodoOrder`;
CREATE TABLE IF NOT EXISTS `tbl_v8_addedvalue` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Permissions` varchar(255) NULL,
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
CREATE TABLE IF NOT EXISTS `tbl_v8_comp_wx_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `AuthorizerAppID` varchar(255) NULL,
  `OriginalAppID` varchar(255) NULL,
  `NickName` varchar(255) NULL,
  `QRCode` varchar(255) NULL,
  `ServiceType` varchar(255) NULL,
  `VerifyType` varchar(255) NULL,
  `CompID` int NULL,
  `IsDelete` int NULL,
  `PrincipalName` varchar(255) NULL,
  `Alias` varchar(255) NULL,
  `AuthType` int NULL,
  `AuthPlat` int NULL,
  `AuthorizedTime` bigint NULL,
  `DeleteTime` bigint NULL,
  `DeleteUid` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_lbzs_user_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OpenID` varchar(255) NULL,
  `CompID` varchar(255) NULL,
  `MasterId` varchar(255) NULL,
  `CompCode` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_memberjiujiu` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `UnionID` varchar(255) NULL,
  `OpenID` varchar(255) NULL,
  `MemID` varchar(255) NULL,
  `CompID` int NULL,
  `NickName` varchar(255) NULL,
  `HeadImgUrl` text NULL,
  `CompName` varchar(255) NULL,
  `CompCode` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_menu` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `RouteUrl` text NULL,
  `MenuName` varchar(255) NULL,
  `I18n` varchar(255) NULL,
  `ParentId` int NULL,
  `Sort` int NULL,
  `State` int NULL,
  `Permissions` varchar(255) NULL,
  `SystemType` int NULL,
  `Category` int NULL,
  `IsPage` int NULL,
  `Icon` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_module` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Title` varchar(255) NULL,
  `I18n` varchar(255) NULL,
  `ActionUrl` text NULL,
  `Sort` int NOT NULL DEFAULT 0,
  `State` int NULL,
  `ModuleKey` varchar(255) NULL,
  `Permissions` varchar(255) NULL,
  `ParentId` int NOT NULL DEFAULT 0,
  `IsModule` int NOT NULL DEFAULT 0,
  `SystemType` int NULL,
  `ClientType` int NOT NULL DEFAULT 0,
  `IsOperatorAuth` int NOT NULL DEFAULT 0,
  `ModuleType` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_platform_mp_main_config` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `AppSecret` varchar(255) NULL,
  `AppID` varchar(255) NULL,
  `AgentTag` varchar(255) NULL,
  `SProgramName` varchar(255) NULL,
  `SProgramURL` text NULL,
  `AgentAccount` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_platform_mp_paycode` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_platform_mp_run_mode` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `RunMode` varchar(255) NULL,
  `AppID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_platform_mp_store_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `CompID` int NULL,
  `OpenID` varchar(255) NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_qywx_staff_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `qy_corpid` varchar(255) NULL,
  `qy_userid` varchar(255) NULL,
  `openid` varchar(255) NULL,
  `MasterId` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `CompID` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_restaurant_applet_user_info` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MasterAcc` varchar(255) NULL,
  `CompID` int NULL,
  `CompCode` varchar(255) NULL,
  `ShopID` varchar(255) NULL,
  `OpenID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_restaurant_code` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DeskNo` varchar(255) NULL,
  `CompCode` varchar(255) NULL,
  `ShopId` varchar(255) NULL,
  `Classify` int NULL,
  `QRCodeUrl` text NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_single_mp_authorizer` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `CollectMoneyID` int NULL,
  `authorizer_appid` varchar(255) NULL,
  `authorizer_access_token` text NULL,
  `authorizer_refresh_token` text NULL,
  `authorizer_info` text NULL,
  `ExpirexIn` varchar(255) NULL,
  `AddTime` bigint NULL,
  `CreateTime` bigint NULL,
  `authorizer_origin_id` varchar(255) NULL,
  `user_version` varchar(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_successful_case` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `Title` varchar(255) NULL,
  `Covers` varchar(255) NULL,
  `Views` int NULL,
  `Author` varchar(255) NULL,
  `Content` text NULL,
  `ClassID` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_successful_case_class` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `ClassName` varchar(255) NULL,
  `Sort` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_templatejump_Log` (
  `Id` varchar(128) NOT NULL DEFAULT '',
  `Template` varchar(255) NULL,
  `Action` varchar(255) NULL,
  `CreateTime` bigint NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_version_cashier_menu` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `MenuName` varchar(255) NULL,
  `DefaultIcon` varchar(255) NULL,
  `LightIcon` varchar(255) NULL,
  `Permissions` varchar(255) NULL,
  `MenuSort` int NULL,
  `VersionId` int NOT NULL DEFAULT 0,
  `IsEnable` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_version_datainfo` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `DataName` varchar(255) NULL,
  `DataValue` longtext NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_wx_open_authorizer` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `InfoType` text NULL,
  `AppID` varchar(255) NULL,
  `AuthorizeInfo` text NULL,
  `ExpirexIn` varchar(255) NULL,
  `AddTime` bigint NULL,
  `AppSecret` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_v8_wx_open_platform_config_official` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `StoreManagement` int NULL,
  `AgentTag` varchar(255) NULL,
  `AppID` varchar(255) NULL,
  `AppSecret` varchar(255) NULL,
  `Token` varchar(255) NULL,
  `EncodingAESKey` varchar(255) NULL,
  `PCUrl` varchar(255) NULL,
  `MPUrl` varchar(255) NULL,
  `APIUrl` varchar(255) NULL,
  `POSUrl` varchar(255) NULL,
  `ReportUrl` varchar(255) NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS `tbl_wxserviceplatfrom_order_log` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `OrderId` varchar(255) NULL,
  `EventId` int NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
-- The queue write of AppSMSService.SendSmsSame2016/2023 (Luck.Garvetra.SMS), which the verification-code texts go
-- through: one SmsTimed row, the numbers comma-joined, waiting (State as given: 2) for the gateway.
DELIMITER $$
CREATE OR REPLACE PROCEDURE `P_InsertSmsTimed_2016`(IN SmsNumber varchar(255), IN Gallery_10086 varchar(255),
  IN Gallery_10010 varchar(255), IN Gallery_10000 varchar(255), IN SmsCount int, IN Mobile longtext, IN MobileCount int,
  IN Content text, IN State int, IN CompID int, IN ShopID int, IN SendTime bigint, IN CreateTime bigint,
  IN ucompID varchar(255), IN ushopID varchar(255), IN uStoreID varchar(255))
BEGIN
  INSERT INTO `SmsTimed` (`SmsNumber`, `Gallery_10086`, `Gallery_10010`, `Gallery_10000`, `SmsCount`, `Mobile`, `MobileCount`,
    `Content`, `State`, `CompID`, `ShopID`, `SendTime`, `CreateTime`, `TryCount`, `MsgType`, `ErrorMsg`, `uCompID`, `uShopID`, `uStoreID`)
  VALUES (SmsNumber, Gallery_10086, Gallery_10010, Gallery_10000, SmsCount, Mobile, MobileCount,
    Content, State, CompID, ShopID, SendTime, CreateTime, 0, 0, '', ucompID, ushopID, uStoreID);
END$$
DELIMITER ;
-- The paged reads of the SMS queue and history (Luck.Server.Application's SmsService): Fields of Table (a table or a derived
-- one), WhereString applied, one page (PageIndex from 1) in the order of SortField, descending unless
-- OrderType is 0, and the rows in all in doCount. CP_Page2 is the same under its parameter names.
DELIMITER $$
CREATE OR REPLACE PROCEDURE `QueryDataByPaging`(IN `Table` text, IN Fields text, IN SortField varchar(255), IN PageIndex int,
  IN PageSize int, OUT doCount int, IN OrderType int, IN WhereString text)
BEGIN
  SET @luck_where = IF(IFNULL(WhereString, '') = '', '', CONCAT(' WHERE ', WhereString));
  SET @luck_sql = CONCAT('SELECT COUNT(*) INTO @luck_total FROM ', `Table`, @luck_where);
  PREPARE luck_page FROM @luck_sql; EXECUTE luck_page; DEALLOCATE PREPARE luck_page;
  SET doCount = @luck_total;
  SET @luck_sql = CONCAT('SELECT ', Fields, ' FROM ', `Table`, @luck_where, ' ORDER BY ', SortField, IF(OrderType <> 0, ' DESC', ' ASC'),
    ' LIMIT ', GREATEST(PageIndex - 1, 0) * PageSize, ',', PageSize);
  PREPARE luck_page FROM @luck_sql; EXECUTE luck_page; DEALLOCATE PREPARE luck_page;
END$$
CREATE OR REPLACE PROCEDURE `CP_Page2`(IN tblName varchar(255), IN strGetFields text, IN OrderfldName varchar(255), IN PageIndex int,
  IN PageSize int, OUT doCount int, IN OrderType int, IN strWhere text)
BEGIN
  CALL QueryDataByPaging(tblName, strGetFields, OrderfldName, PageIndex, PageSize, doCount, OrderType, strWhere);
END$$
DELIMITER ;
-- The distance the code's SQL computes between two points (ShopInfoService: the shops nearest a member
-- first; CompService.GetNearbyCompShop): from (lng1, lat1) to (lng2, lat2), on the sphere and in the unit
-- of ShopInfoService.getDistanceNone, its own computation of it (tenths of a metre).
DELIMITER $$
CREATE OR REPLACE FUNCTION `getDistance`(lng1 double, lat1 double, lng2 double, lat2 double) RETURNS double DETERMINISTIC
RETURN ROUND(2 * ASIN(SQRT(POW(SIN(RADIANS(lat1 - lat2) / 2), 2)
  + COS(RADIANS(lat1)) * COS(RADIANS(lat2)) * POW(SIN(RADIANS(lng1 - lng2) / 2), 2))) * 6378.137 * 10000)$$
DELIMITER ;
