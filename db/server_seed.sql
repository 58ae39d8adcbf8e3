-- Rows the server code reads to reach a company's database: the database server that new
-- companies are placed on (tbl_v8_database, read by registration, SqlSugarTools and the login
-- queries through DBServerID). DbInfo and its siblings are plain text in the form that
-- DBConnectionStrings.GetConnectionStringByMySQL splits: server※port※user※password※database.
INSERT IGNORE INTO tbl_v8_database (Id, ServerName, IsDelete, IsCustomized, IsWelrelixOil,
  DbInfo, DbInfoOutside, LogDbInfo, LogDbInfoOutside, ReadDbInfo, ReadDbInfoOutside, ReadLogDbInfo, ReadLogDbInfoOutside)
VALUES (1, 'local', 0, 0, 0,
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business',
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business',
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business',
  '127.0.0.1※3306※root※※luck_business', '127.0.0.1※3306※root※※luck_business');
-- What registration (CompService.OpenCompInfo, through the management-center stand-in) reads: the
-- registration defaults (sys_comp_default_config: the database server new companies go to, VSDBServer,
-- and the SMS galleries of their accounts) and the trial version (IsTest=1) that the stand-in opens.
INSERT IGNORE INTO sys_comp_default_config (Id, Gallery_Event_10086, Gallery_Event_10010, Gallery_Event_10000,
  Gallery_AD_10086, Gallery_AD_10010, Gallery_AD_10000, DBServer, JYZDBServer, VSDBServer)
VALUES (1, 'local', 'local', 'local', 'local', 'local', 'local', 1, 1, 1);
INSERT IGNORE INTO tbl_v8_version (Id, VersionName, State, IsDelete, IsTest, AgentTag, DataID)
VALUES (1, '试用版', 1, 0, 1, NULL, 0);
-- The modules (permissions) of the trial version that the code checks an operator's role for
-- (RolePermissions.Contains), of system type 3, for each kind of client (ClientTypeEnum: PC, Client,
-- App, Other: the API's own login), granted to version 1.
INSERT IGNORE INTO tbl_v8_module (Id, Title, Permissions, ParentId, IsModule, SystemType, ClientType, State, ModuleType, Sort)
VALUES (1, 'goods.cargoflow.allocationlist.editinshop', 'goods.cargoflow.allocationlist.editinshop', 0, 1, 3, 0, 1, 0, 1),
  (2, 'goods.cargoflow.allocationlist.editoutshop', 'goods.cargoflow.allocationlist.editoutshop', 0, 1, 3, 0, 1, 0, 2),
  (3, 'goods.cargoflow.deliverylist.editinshop', 'goods.cargoflow.deliverylist.editinshop', 0, 1, 3, 0, 1, 0, 3),
  (4, 'goods.cargoflow.deliverylist.editoutshop', 'goods.cargoflow.deliverylist.editoutshop', 0, 1, 3, 0, 1, 0, 4),
  (5, 'goods.cargoflow.wantcargolist.editsendshop', 'goods.cargoflow.wantcargolist.editsendshop', 0, 1, 3, 0, 1, 0, 5),
  (6, 'goods.cargoflow.wantcargolist.editwantshop', 'goods.cargoflow.wantcargolist.editwantshop', 0, 1, 3, 0, 1, 0, 6),
  (7, 'inventory.manager.stock.stockin', 'inventory.manager.stock.stockin', 0, 1, 3, 0, 1, 0, 7),
  (8, 'inventory.manager.stock.xprice', 'inventory.manager.stock.xprice', 0, 1, 3, 0, 1, 0, 8),
  (9, 'marketing.center.giftcard', 'marketing.center.giftcard', 0, 1, 3, 0, 1, 0, 9),
  (10, 'marketing.center.multgroup', 'marketing.center.multgroup', 0, 1, 3, 0, 1, 0, 10),
  (11, 'wechat.mall', 'wechat.mall', 0, 1, 3, 0, 1, 0, 11),
  (12, 'h5.cashier.order.mall', 'h5.cashier.order.mall', 0, 1, 3, 0, 1, 0, 12),
  (13, 'h5.cashier.venueconsume', 'h5.cashier.venueconsume', 0, 1, 3, 0, 1, 0, 13),
  (14, 'goods.cargoflow.allocationlist.editinshop', 'goods.cargoflow.allocationlist.editinshop', 0, 1, 3, 1, 1, 0, 14),
  (15, 'goods.cargoflow.allocationlist.editoutshop', 'goods.cargoflow.allocationlist.editoutshop', 0, 1, 3, 1, 1, 0, 15),
  (16, 'goods.cargoflow.deliverylist.editinshop', 'goods.cargoflow.deliverylist.editinshop', 0, 1, 3, 1, 1, 0, 16),
  (17, 'goods.cargoflow.deliverylist.editoutshop', 'goods.cargoflow.deliverylist.editoutshop', 0, 1, 3, 1, 1, 0, 17),
  (18, 'goods.cargoflow.wantcargolist.editsendshop', 'goods.cargoflow.wantcargolist.editsendshop', 0, 1, 3, 1, 1, 0, 18),
  (19, 'goods.cargoflow.wantcargolist.editwantshop', 'goods.cargoflow.wantcargolist.editwantshop', 0, 1, 3, 1, 1, 0, 19),
  (20, 'inventory.manager.stock.stockin', 'inventory.manager.stock.stockin', 0, 1, 3, 1, 1, 0, 20),
  (21, 'inventory.manager.stock.xprice', 'inventory.manager.stock.xprice', 0, 1, 3, 1, 1, 0, 21),
  (22, 'marketing.center.giftcard', 'marketing.center.giftcard', 0, 1, 3, 1, 1, 0, 22),
  (23, 'marketing.center.multgroup', 'marketing.center.multgroup', 0, 1, 3, 1, 1, 0, 23),
  (24, 'wechat.mall', 'wechat.mall', 0, 1, 3, 1, 1, 0, 24),
  (25, 'h5.cashier.order.mall', 'h5.cashier.order.mall', 0, 1, 3, 1, 1, 0, 25),
  (26, 'h5.cashier.venueconsume', 'h5.cashier.venueconsume', 0, 1, 3, 1, 1, 0, 26),
  (27, 'goods.cargoflow.allocationlist.editinshop', 'goods.cargoflow.allocationlist.editinshop', 0, 1, 3, 2, 1, 0, 27),
  (28, 'goods.cargoflow.allocationlist.editoutshop', 'goods.cargoflow.allocationlist.editoutshop', 0, 1, 3, 2, 1, 0, 28),
  (29, 'goods.cargoflow.deliverylist.editinshop', 'goods.cargoflow.deliverylist.editinshop', 0, 1, 3, 2, 1, 0, 29),
  (30, 'goods.cargoflow.deliverylist.editoutshop', 'goods.cargoflow.deliverylist.editoutshop', 0, 1, 3, 2, 1, 0, 30),
  (31, 'goods.cargoflow.wantcargolist.editsendshop', 'goods.cargoflow.wantcargolist.editsendshop', 0, 1, 3, 2, 1, 0, 31),
  (32, 'goods.cargoflow.wantcargolist.editwantshop', 'goods.cargoflow.wantcargolist.editwantshop', 0, 1, 3, 2, 1, 0, 32),
  (33, 'inventory.manager.stock.stockin', 'inventory.manager.stock.stockin', 0, 1, 3, 2, 1, 0, 33),
  (34, 'inventory.manager.stock.xprice', 'inventory.manager.stock.xprice', 0, 1, 3, 2, 1, 0, 34),
  (35, 'marketing.center.giftcard', 'marketing.center.giftcard', 0, 1, 3, 2, 1, 0, 35),
  (36, 'marketing.center.multgroup', 'marketing.center.multgroup', 0, 1, 3, 2, 1, 0, 36),
  (37, 'wechat.mall', 'wechat.mall', 0, 1, 3, 2, 1, 0, 37),
  (38, 'h5.cashier.order.mall', 'h5.cashier.order.mall', 0, 1, 3, 2, 1, 0, 38),
  (39, 'h5.cashier.venueconsume', 'h5.cashier.venueconsume', 0, 1, 3, 2, 1, 0, 39),
  (40, 'goods.cargoflow.allocationlist.editinshop', 'goods.cargoflow.allocationlist.editinshop', 0, 1, 3, 3, 1, 0, 40),
  (41, 'goods.cargoflow.allocationlist.editoutshop', 'goods.cargoflow.allocationlist.editoutshop', 0, 1, 3, 3, 1, 0, 41),
  (42, 'goods.cargoflow.deliverylist.editinshop', 'goods.cargoflow.deliverylist.editinshop', 0, 1, 3, 3, 1, 0, 42),
  (43, 'goods.cargoflow.deliverylist.editoutshop', 'goods.cargoflow.deliverylist.editoutshop', 0, 1, 3, 3, 1, 0, 43),
  (44, 'goods.cargoflow.wantcargolist.editsendshop', 'goods.cargoflow.wantcargolist.editsendshop', 0, 1, 3, 3, 1, 0, 44),
  (45, 'goods.cargoflow.wantcargolist.editwantshop', 'goods.cargoflow.wantcargolist.editwantshop', 0, 1, 3, 3, 1, 0, 45),
  (46, 'inventory.manager.stock.stockin', 'inventory.manager.stock.stockin', 0, 1, 3, 3, 1, 0, 46),
  (47, 'inventory.manager.stock.xprice', 'inventory.manager.stock.xprice', 0, 1, 3, 3, 1, 0, 47),
  (48, 'marketing.center.giftcard', 'marketing.center.giftcard', 0, 1, 3, 3, 1, 0, 48),
  (49, 'marketing.center.multgroup', 'marketing.center.multgroup', 0, 1, 3, 3, 1, 0, 49),
  (50, 'wechat.mall', 'wechat.mall', 0, 1, 3, 3, 1, 0, 50),
  (51, 'h5.cashier.order.mall', 'h5.cashier.order.mall', 0, 1, 3, 3, 1, 0, 51),
  (52, 'h5.cashier.venueconsume', 'h5.cashier.venueconsume', 0, 1, 3, 3, 1, 0, 52);
INSERT IGNORE INTO tbl_v8_version_module (Id, VersionId, ModuleId)
VALUES (1, 1, 1), (2, 1, 2), (3, 1, 3), (4, 1, 4), (5, 1, 5), (6, 1, 6), (7, 1, 7), (8, 1, 8), (9, 1, 9), (10, 1, 10), (11, 1, 11), (12, 1, 12), (13, 1, 13),
  (14, 1, 14), (15, 1, 15), (16, 1, 16), (17, 1, 17), (18, 1, 18), (19, 1, 19), (20, 1, 20), (21, 1, 21), (22, 1, 22), (23, 1, 23), (24, 1, 24), (25, 1, 25), (26, 1, 26),
  (27, 1, 27), (28, 1, 28), (29, 1, 29), (30, 1, 30), (31, 1, 31), (32, 1, 32), (33, 1, 33), (34, 1, 34), (35, 1, 35), (36, 1, 36), (37, 1, 37), (38, 1, 38), (39, 1, 39),
  (40, 1, 40), (41, 1, 41), (42, 1, 42), (43, 1, 43), (44, 1, 44), (45, 1, 45), (46, 1, 46), (47, 1, 47), (48, 1, 48), (49, 1, 49), (50, 1, 50), (51, 1, 51), (52, 1, 52);
-- The trial version's cashier menu (SoftVersionService, SaveCashierMenu: the names the code gives an action
-- or keeps, 订单, 交班 and 设置 always listed), each with the permission of its module, of the cashier
-- client (H5) only: the menus are joined to their modules by permission.
INSERT IGNORE INTO tbl_v8_module (Id, Title, Permissions, ParentId, IsModule, SystemType, ClientType, State, ModuleType, Sort)
VALUES (53, 'h5.cashier.opencard', 'h5.cashier.opencard', 0, 1, 3, 1, 1, 0, 53),
  (54, 'h5.cashier.recharge', 'h5.cashier.recharge', 0, 1, 3, 1, 1, 0, 54),
  (55, 'h5.cashier.memswingcard', 'h5.cashier.memswingcard', 0, 1, 3, 1, 1, 0, 55),
  (56, 'h5.cashier.order', 'h5.cashier.order', 0, 1, 3, 1, 1, 0, 56),
  (57, 'h5.cashier.shift', 'h5.cashier.shift', 0, 1, 3, 1, 1, 0, 57),
  (58, 'h5.cashier.setting', 'h5.cashier.setting', 0, 1, 3, 1, 1, 0, 58);
INSERT IGNORE INTO tbl_v8_version_module (Id, VersionId, ModuleId)
VALUES (53, 1, 53), (54, 1, 54), (55, 1, 55), (56, 1, 56), (57, 1, 57), (58, 1, 58);
INSERT IGNORE INTO tbl_v8_version_cashier_menu (Id, MenuName, DefaultIcon, LightIcon, Permissions, MenuSort, VersionId, IsEnable)
VALUES (1, '开卡', 'kaika.png', 'kaika-active.png', 'h5.cashier.opencard', 6, 1, 1),
  (2, '充值', 'chongzhi.png', 'chongzhi-active.png', 'h5.cashier.recharge', 5, 1, 1),
  (3, '刷卡积分', 'shuakajifen.png', 'left-active-24.png', 'h5.cashier.memswingcard', 4, 1, 1),
  (4, '订单', 'dingdan.png', 'dingdan-active.png', 'h5.cashier.order', 3, 1, 1),
  (5, '交班', 'jiaoban.png', 'jiaoban-active.png', 'h5.cashier.shift', 2, 1, 1),
  (6, '设置', 'shezhi.png', 'shezhi-active.png', 'h5.cashier.setting', 1, 1, 1);
-- The automatic staff commission (GetStaffAutomaticCommissionType, a WeChat top-up's commission), for each kind
-- of client and granted to version 1 as the first modules.
INSERT IGNORE INTO tbl_v8_module (Id, Title, Permissions, ParentId, IsModule, SystemType, ClientType, State, ModuleType, Sort)
VALUES (59, 'staff.automaticcommission', 'staff.automaticcommission', 0, 1, 3, 0, 1, 0, 59),
  (60, 'staff.automaticcommission', 'staff.automaticcommission', 0, 1, 3, 1, 1, 0, 60),
  (61, 'staff.automaticcommission', 'staff.automaticcommission', 0, 1, 3, 2, 1, 0, 61),
  (62, 'staff.automaticcommission', 'staff.automaticcommission', 0, 1, 3, 3, 1, 0, 62);
INSERT IGNORE INTO tbl_v8_version_module (Id, VersionId, ModuleId)
VALUES (59, 1, 59), (60, 1, 60), (61, 1, 61), (62, 1, 62);
-- The template company whose business data ChainInitService.InitChainBasicDataForTrial copies into a
-- new company (the default template code mrsjty; its rows are in db/business_seed.sql). Initialised
-- (CompStatus 1), and no service period (EndTime 0): it is read, never logged into.
INSERT IGNORE INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, CreateTime, EndTime)
VALUES (1, 'mrsjty', '通用模板', 3, 1, 1, 1, 1, 0, 0);
-- The SMS account the verification codes are sent from (Web.config: VCodeSmsAccount = number|password).
INSERT IGNORE INTO SmsInfo (ID, SmsNumber, SmsPassword, State, Balance, Gallery_Event_10086, Gallery_Event_10010,
  Gallery_Event_10000, Gallery_AD_10086, Gallery_AD_10010, Gallery_AD_10000)
VALUES (1, 'luck-vcode', 'luck-vcode', 3, 0, 'local', 'local', 'local', 'local', 'local', 'local');
-- The SMS account, with its balance and sign, that a registration's success SMS is sent from (Web.config:
-- SMSSendCodeAccount = number|password).
INSERT IGNORE INTO SmsInfo (ID, SmsNumber, SmsPassword, State, Balance, UserSign, Gallery_Event_10086, Gallery_Event_10010,
  Gallery_Event_10000, Gallery_AD_10086, Gallery_AD_10010, Gallery_AD_10000)
VALUES (2, 'luck-notice', 'luck-notice', 3, 10000, '【云帆信息】', 'local', 'local', 'local', 'local', 'local', 'local');
-- The WeChat open-platform configuration of the product's own application (agent tag luck, the tag
-- registration gives by default), without store management: the password retrieval, the login
-- information and the company's verification codes refuse a company whose application has none (009905).
-- The client URLs are hosts (host:port): the code finds the row by the request's host and port
-- (WebHelper.GetHostPort) and puts the scheme before them.
INSERT IGNORE INTO tbl_v8_wx_open_platform_config_official (Id, StoreManagement, AgentTag, AppID, AppSecret, Token,
  EncodingAESKey, PCUrl, MPUrl, APIUrl, POSUrl, ReportUrl)
VALUES (1, 0, 'luck', 'wxluckopen', 'luck-open-secret', 'luck', 'abcdefghijklmnopqrstuvwxyz0123456789ABCDEFG',
  '127.0.0.1:8080', '127.0.0.1:8080', '127.0.0.1:8080', '127.0.0.1:8080', '127.0.0.1:8080');
