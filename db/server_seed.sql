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
-- The template company whose business data ChainInitService.InitChainBasicDataForTrial copies into a
-- new company (the default template code mrsjty; its rows are in db/business_seed.sql). Initialised
-- (CompStatus 1), and no service period (EndTime 0): it is read, never logged into.
INSERT IGNORE INTO tbl_complist (Id, CompCode, CompName, SystemType, VersionType, DBServerID, CompStatus, State, CreateTime, EndTime)
VALUES (1, 'mrsjty', '通用模板', 3, 1, 1, 1, 1, 0, 0);
-- The SMS account the verification codes are sent from (Web.config: VCodeSmsAccount = number|password).
INSERT IGNORE INTO SmsInfo (ID, SmsNumber, SmsPassword, State, Balance, Gallery_Event_10086, Gallery_Event_10010,
  Gallery_Event_10000, Gallery_AD_10086, Gallery_AD_10010, Gallery_AD_10000)
VALUES (1, 'luck-vcode', 'luck-vcode', 3, 0, 'local', 'local', 'local', 'local', 'local', 'local');
-- The WeChat open-platform configuration of the product's own application (agent tag luck, the tag
-- registration gives by default), without store management: the password retrieval, the login
-- information and the company's verification codes refuse a company whose application has none (009905).
-- The client URLs hold the host the code compares with the request's (WebHelper.GetHostPort: host:port,
-- the README's start command) and puts behind "http(s)://" itself.
INSERT IGNORE INTO tbl_v8_wx_open_platform_config_official (Id, StoreManagement, AgentTag, AppID, AppSecret, Token,
  EncodingAESKey, PCUrl, MPUrl, APIUrl, POSUrl, ReportUrl)
VALUES (1, 0, 'luck', 'wxluckopen', 'luck-open-secret', 'luck', 'abcdefghijklmnopqrstuvwxyz0123456789ABCDEFG',
  '127.0.0.1:8080', '127.0.0.1:8080', '127.0.0.1:8080', '127.0.0.1:8080', '127.0.0.1:8080');
