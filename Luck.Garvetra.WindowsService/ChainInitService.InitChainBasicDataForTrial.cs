/*
 * Builds a new account's starting data by copying an industry template account into the new
 * account's own MySQL database. The method first reads three lookups through the manage-center
 * helpers: the agent's store-management flag, the version's spec data and the merchant shop
 * number. It then checks that the account has not already been set up, picks the template by
 * version, and opens one connection and one transaction on the target. Sections run in a fixed
 * order: fixed configs, main shop and admin, then template-driven copies of payments, goods,
 * staff, reservations, venues, rooms, activities, roles and custom fields. A state write in
 * tbl_complist then decides between commit and failure.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Threading;

namespace Luck.Garvetra.WindowsService
{
    public partial class ChainInitService
    {
        /// <summary>
        /// Copies the default settings and sample data of an industry template account into a new
        /// account's database. All inserts into the new account's database share one transaction on
        /// one connection. Returns a success result when the work completes or nothing needs doing.
        /// When IsTransfer is true, a failure comes back as a result with code "009901". When it is
        /// false, the failure is rethrown. In both cases the init state is first set to 99. shopId
        /// and massterId, when not blank, replace the generated shop and admin ids.
        /// </summary>
        public ToResultJson InitChainBasicDataForTrial(CompInfo item, SMSTemplateConfig templateConfig, SMSWildcardConfig wildcardConfig, SoftPaymentConfig paymentModes, CustomFieldsConfig systemFields, List<GoodsFlavorJsonDto> goodsFlavor, int smsNum = 0, bool IsTransfer = false, string shopId = "", string massterId = "")
        {
            // A StoreManagement value of 1 turns on the operator quota and the expiry date on the
            // new shop. The AgentTag is escaped before it is placed in the SQL text. A null tag is
            // matched as an empty string.
            int merchant = _ServerDapperHelper.Instance.Single<int>($"SELECT StoreManagement FROM tbl_v8_wx_open_platform_config_official WHERE AgentTag='{MySqlHelper.EscapeString(item.AgentTag ?? string.Empty)}' LIMIT 1 ");
            // This holds the version's data record. Its DataValue carries the JSON list of spec
            // names used further down. The value can be null, and that step is skipped when it is.
            var chainInfo = _ServerDapperHelper.Instance.Single<SoftDataDto>($@"SELECT * FROM tbl_v8_version_datainfo WHERE Id=( SELECT DataID FROM tbl_v8_version WHERE ID={item.VersionType})");
            // This row is optional. It only supplies MerchantShopNum for the admin user when that
            // value is present.
            var compSysMerchantCreate = _ServerDapperHelper.Instance.Single<CompSysMerchantCreate>($@"SELECT * FROM tbl_comp_sys_merchant_create WHERE CompCode='{MySqlHelper.EscapeString(item.CompCode ?? string.Empty)}'");
            // The target database is reached through the account's own decrypted connection
            // string. The template data is read through a separate connection further down.
            string compConnStr = DBConnectionStrings.GetConnectionStringByMySQL(item.DBServerID, SecureHelper.DecryptConnectionString(item.DbInfo));
            // The body runs only when the account is not yet marked as initialised, or when this
            // is a transfer. A transfer runs even for an account already marked.
            if (!ChainCompIsInit(item.ID) || IsTransfer)
            {
                //已初始化数据不执行
                var compDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, compConnStr);
                // An existing consume-config row for this CompID means the defaults were already
                // copied. In that case the state is marked as done and nothing is inserted. This
                // keeps a rerun from inserting a second copy of every row.
                if (compDapperHelper.Instance.Single<int>($"select count(1) from sys_consume_config where CompID={item.ID}") > 0)
                {
                    // State 1 means initialised. State 99 is written on failure below.
                    UpdateChainInitState(item.ID, 1);
                }
                else
                {
                    #region 初始化账套基础数据

                    // Picks the template account code from the version type. The mapping is fixed
                    // in the switch. Any version not listed uses the default code.
                    string account = "mrsjty";
                    // VersionType is switched on as an int, and any value not listed, including 0,
                    // falls through to the default branch. A new case only works if its code
                    // matches a CompCode in tbl_complist that also has a tbl_v8_database row. The
                    // template query below filters the outer select by CompCode alone, because
                    // CompStatus 0 appears only inside the WeChat left-join condition. Its inner
                    // join then drops any template without a database row.
                    switch (item.VersionType)
                    {
                        case 1021:

                            account = "mrsjmy";
                            break;
                        case 1062:
                            account = "mrsjlszm";
                            break;
                        case 1049:
                            account = "mrsjetly";
                            break;
                        case 1065:
                            account = "mrsjqpcs";
                            break;
                        case 1038:
                            account = "mrsjydcg";
                            break;
                        case 1036:
                            account = "mrsjysbj";
                            break;
                        case 1020:
                            account = "mrsjqcfw";
                            break;
                        case 1064:
                            account = "mrsjshfw";
                            break;
                        // Every path through the switch assigns account, so the value set when
                        // account is declared above is always overwritten. Only this branch
                        // decides which template an unlisted version gets. Changing just the value
                        // on the declaration would change nothing.
                        default:
                            account = "mrsjty";
                            break;
                    }


                    // The version row is looked up by the same VersionType as the switch, through
                    // the read helper and not through the transaction. When no version row comes
                    // back, the name check below is skipped and the code chosen by the switch
                    // stands.
                    var version = _ServerDapperHelper.Instance.Single<tbl_v8_version>($@"SELECT * FROM tbl_v8_version WHERE ID={item.VersionType}");
                    // A version name containing this text is sent to the same template as case
                    // 1065, whatever its id. This check runs after the switch, so it wins over the
                    // switch.
                    if (version != null && version.VersionName.Contains("棋牌茶室"))
                    {
                        // The template is later found by this code, and the chess-room block
                        // further down compares chainComp.CompCode with the same text. That block
                        // therefore runs for any version that reaches this template, whether
                        // through id 1065 or through its version name.
                        account = "mrsjqpcs";
                    }

                    //连锁数据
                    var chainComp = _MBServerDapperHelper.Instance.Single<CompInfo>(@"select * from (SELECT a.Id,a.CompCode,a.CompName,a.CompProvince,a.CompCity,a.CompArea,a.CompAddress,a.CompTel,a.LinkName,a.LinkMobile,a.UserNum,a.SmsState,a.SmsEvent,a.SmsAd,a.SmsMMS,a.Remark,a.CreateTime,a.EndTime as ExpiryAt,a.KefuUID as KefuID,a.KefuUName as KefuName,a.AgentAccount,a.DBServerID,a.State,a.CompSource as Source,a.ClientID,a.CustomSkin,a.VersionType,a.InterfaceKey,a.ComIndustry,a.SystemType,a.IsEnableQuickPayment,a.MerchantCode,a.SignKey,a.MerchantManageID,a.LastLoginTime,a.M1Type,a.CompStatus,a.ShopNum,a.AgentTag,b.ServerName,b.IsDelete as DbState,b.DbInfo,b.DbInfoOutside,b.LogDbInfo,b.LogDbInfoOutside,b.ReadDbInfo,b.ReadDbInfoOutside,b.ReadLogDbInfo,b.ReadLogDbInfoOutside,c.AuthorizerAppID,c.OriginalAppID,c.NickName,c.QRCode,c.ServiceType,c.VerifyType FROM tbl_complist a INNER JOIN tbl_v8_database b ON a.DBServerID=b.Id LEFT JOIN tbl_v8_comp_wx_info c on a.Id=c.CompID and c.IsDelete=0 and a.SystemType > 2 and a.CompStatus=0) o where o.CompCode='" + account + "'");
                    // This template account lookup has no null check. An unknown template code
                    // therefore fails here, before any transaction is opened.
                    string chainConnStr = DBConnectionStrings.GetConnectionStringByMySQL(chainComp.DBServerID, SecureHelper.DecryptConnectionString(chainComp.DbInfo));
                    // This helper is used only for SELECT statements against the template database
                    // in this method. Its reads run on their own connection outside the
                    // transaction, so a rollback never touches the template database, and a
                    // template read can fail without any insert having been attempted on that
                    // path.
                    var chainDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, chainConnStr);
                    // Everything below writes through this connection and its transaction. A
                    // failure at any step rolls back every insert made into the new account.
                    using (var connection = new MySqlConnection(compConnStr))
                    {
                        // The connection stays open for the whole copy and is disposed when the
                        // using block ends, whether by commit, rollback or early return. Reads of
                        // the target database still go through compDapperHelper, which is a
                        // separate connection and is not enlisted in this transaction.
                        connection.Open();
                        // Every Execute below must pass this transaction. A statement run without
                        // it would not be rolled back by the catch block.
                        var transaction = connection.BeginTransaction();
                        // Any exception from here until Commit lands in the catch below, whether
                        // it comes from a template read, a JSON parse or an insert, so a partial
                        // copy is never committed. Exceptions raised before this point leave the
                        // init state unchanged: the template lookup, opening the connection or
                        // beginning the transaction.
                        try
                        {
                            #region 操作处理

                            #region 初始化默认数据 处理方便查看，没进行封装到私有方法

                            // 收银设置 消费配置
                            var chainSysConsumeConfig = chainDapperHelper.Instance.Single<Luck.Garvetra.Domain.Entities.SysConsumeConfig>("select * from sys_consume_config where CompID=" + chainComp.ID);
                            // InjectFrom copies matching properties from the template row. The Id
                            // and CompID are then overwritten, so the new row does not collide
                            // with the template's row.
                            var sysConsumeConfig = new Luck.Garvetra.Domain.Entities.SysConsumeConfig();
                            sysConsumeConfig.InjectFrom(chainSysConsumeConfig);
                            // This config row gets a fresh generated id. Most rows copied later
                            // use the suffix rule instead, but there is only one consume config
                            // per account and its id is not referenced by any other copied row.
                            sysConsumeConfig.Id = IdWorker.Current.nextId();
                            sysConsumeConfig.CompID = item.ID;
                            // The revoke password is replaced with a fixed default, stored
                            // encrypted. It is never taken from the template.
                            sysConsumeConfig.RevokePwd = SecureHelper.Encrypt("888888");
                            // The second argument is null, so Dapper sends no parameter object and
                            // the statement carries whatever values GetInsertSql wrote into its
                            // text. The third argument binds the statement to the transaction.
                            // Every insert below uses this same call shape.
                            connection.Execute(SqlDbTool.GetInsertSql(sysConsumeConfig, "sys_consume_config", "*"), null, transaction, null, null);

                            // 系统配置 会员配置
                            var chainSysMemberConfig = chainDapperHelper.Instance.Single<Luck.Garvetra.Domain.Entities.SysMemberConfig>("select * from sys_member_config where CompID=" + chainComp.ID);
                            var sysMemberConfig = new Luck.Garvetra.Domain.Entities.SysMemberConfig();
                            // InjectFrom brings over every matching property of the template
                            // member config. Only Id, CompID and the default member password are
                            // replaced after it, so any other member setting in the template is
                            // inherited unchanged by the new account.
                            sysMemberConfig.InjectFrom(chainSysMemberConfig);
                            sysMemberConfig.Id = IdWorker.Current.nextId();
                            sysMemberConfig.CompID = item.ID;
                            // New members get a fixed default password. It is never taken from the
                            // template.
                            sysMemberConfig.MemberDefaultPwd = "123456";
                            connection.Execute(SqlDbTool.GetInsertSql(sysMemberConfig, "sys_member_config", "*"), null, transaction, null, null);


                            // 系统配置 支付配置
                            var chainSysPaymentConfig = chainDapperHelper.Instance.Single<Luck.Garvetra.Domain.Entities.SysPaymentConfig>("select * from sys_payment_config where CompID=" + chainComp.ID);
                            // Only the three payment fields are copied here. Every other column
                            // keeps the defaults of the new entity.
                            var sysPaymentConfig = new Luck.Garvetra.Domain.Entities.SysPaymentConfig();
                            sysPaymentConfig.Id = IdWorker.Current.nextId();
                            sysPaymentConfig.CompID = item.ID;
                            // The payment config starts from a blank entity rather than from
                            // InjectFrom, unlike the consume and member configs above. The three
                            // payment values are therefore the only data the new account takes
                            // from the template's payment row.
                            sysPaymentConfig.MemberDefaultPayment = chainSysPaymentConfig.MemberDefaultPayment;
                            sysPaymentConfig.SankeDefaultPayment = chainSysPaymentConfig.SankeDefaultPayment;
                            sysPaymentConfig.PaymentConfig = chainSysPaymentConfig.PaymentConfig;
                            connection.Execute(SqlDbTool.GetInsertSql(sysPaymentConfig, "sys_payment_config", "*"), null, transaction, null, null);


                            // 基础管理 信息创建 主门店信息
                            Luck.Garvetra.Domain.Entities.ShopInfo shopInfo = new Luck.Garvetra.Domain.Entities.ShopInfo();
                            // The main shop's id is the account ID as a string. Other rows below
                            // use this same value as ShopID, so it must stay in step with the shop
                            // id.
                            shopInfo.Id = item.ID.ToString();
                            // Shop name, region and address are taken straight from the
                            // registration record, so blank registration fields stay blank on the
                            // shop. The admin's address and mobile below are handled differently:
                            // a null or empty value becomes an empty string.
                            shopInfo.ShopName = item.CompName;
                            shopInfo.ShopProvince = item.CompProvince;
                            shopInfo.ShopCity = item.CompCity;
                            shopInfo.ShopArea = item.CompArea;
                            shopInfo.Address = item.CompAddress;
                            shopInfo.CompID = item.ID;
                            // This one timestamp is reused as CreateTime for the admin, the
                            // supplier, the copied goods and classes and most other rows, and
                            // BillDate is derived from it. Flavor rows take a separate timestamp
                            // and technicians keep the template's own time, so those are the
                            // exceptions.
                            shopInfo.CreateTime = DateTime.Now.ToLongValue();
                            shopInfo.IsMasterShop = 1;
                            shopInfo.LinkMan = item.LinkName;
                            shopInfo.LinkMobile = item.LinkMobile;
                            shopInfo.IsDelete = 0;
                            // smsNum is stored as passed, with no check. With the default of 0,
                            // the new shop starts with no message count recorded.
                            shopInfo.MessageNumber = smsNum;
                            shopInfo.DoorPhoto = string.Empty;
                            // Operator quota and expiry apply only when the agent's
                            // store-management flag is 1. Otherwise both stay 0.
                            shopInfo.OperatorNum = merchant == 1 ? 5 : 0;
                            // Expiry is the end of the account's expiry day, stored as the same
                            // long encoding as CreateTime. It stays 0 when State is 2.
                            shopInfo.ExpirationTime = merchant == 1 ? (item.State == 2 ? 0 : DateTime.Parse(item.ExpiryAt.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")).ToLongValue()) : 0;
                            // Shop State is set to 1 regardless of the account's own State. The
                            // account State only matters for ExpirationTime above, where a value
                            // of 2 leaves the expiry at 0.
                            shopInfo.State = 1;
                            // A caller-supplied shop id overrides the account ID. This runs before
                            // the admin is built, so master.ShopID and every later ShopID pick up
                            // the override.
                            if (!string.IsNullOrWhiteSpace(shopId))
                            {
                                // A whitespace-only shopId counts as blank, so the account ID
                                // stays as the shop id. Any other value is used verbatim, without
                                // trimming.
                                shopInfo.Id = shopId;
                            }

                            // 基础管理 信息创建 主管理员信息
                            string password = SecureHelper.MD5("123456");
                            // When KefuName contains the marker "sunmi", the rest of the name
                            // becomes the admin password, stored as MD5. For example, "sunmi123"
                            // gives the MD5 of "123". The stored KefuUName is then cleared.
                            if (!string.IsNullOrWhiteSpace(item.KefuName) && item.KefuName.Contains("sunmi"))
                            {
                                // Replace removes every occurrence of the marker anywhere in the
                                // name, not only a leading one. For example, "xsunmi9" gives the
                                // MD5 of "x9". The hash comes from SecureHelper.MD5, the same
                                // helper used for the "123456" default just above.
                                password = SecureHelper.MD5(item.KefuName.Replace("sunmi", ""));
                                // This update binds its values as named parameters, unlike the
                                // inserts below, which pass no parameter object at all.
                                string updateCompCode = $"update tbl_complist set KefuUName=@KefuName where ID=@ID";
                                // This update uses its own connection outside the transaction. It
                                // is therefore not undone if the copy below fails and rolls back.
                                using (MySqlConnection _conn = new MySqlConnection(DBConnectionStrings.WelrelixManageCenterConnStr))
                                {
                                    // The connection is opened on WelrelixManageCenterConnStr, the
                                    // same write connection that UpdateChainInitState uses.
                                    // KefuUName is cleared as soon as the password has been taken
                                    // from it, before any account data is copied.
                                    _conn.Open();
                                    _conn.Execute(updateCompCode, new
                                    {
                                        ID = item.ID,
                                        KefuName = ""
                                    });
                                }
                            }
                            Luck.Garvetra.Domain.Entities.Master master = new Luck.Garvetra.Domain.Entities.Master();
                            // The admin gets a fresh generated id, which later becomes CreateUid
                            // on most copied rows. When massterId is supplied, it replaces this id
                            // before any of those rows are built, so they all carry the supplied
                            // value.
                            master.Id = IdWorker.Current.nextId();
                            master.CompID = item.ID;
                            master.UserAccount = "admin";
                            // Falls back to a default display name when the account has no contact
                            // name.
                            master.UserName = string.IsNullOrEmpty(item.LinkName) ? "管理员" : item.LinkName;
                            master.Address = string.IsNullOrEmpty(item.CompAddress) ? string.Empty : item.CompAddress;
                            master.CreateTime = shopInfo.CreateTime;
                            master.Mobile = string.IsNullOrEmpty(item.LinkMobile) ? "" : item.LinkMobile;
                            // Password is either the MD5 of "123456" or the MD5 of what is left of
                            // KefuName after the marker is removed, as decided above. It is stored
                            // already hashed.
                            master.Password = password;
                            master.Remark = "";
                            // RoleId is the literal "admin", not one of the tbl_user_role rows
                            // copied near the end, which get suffixed ids.
                            master.RoleId = "admin";
                            // This is read after the shopId override, so the admin belongs to
                            // whichever id the shop row is inserted with.
                            master.ShopID = shopInfo.Id;
                            master.State = 1;
                            master.IsDelete = 0;
                            // Admin is the same object as master, not a copy. Changes made through
                            // either name affect the one row that gets inserted.
                            var Admin = master;
                            // A caller-supplied admin id replaces the generated one. It must be
                            // set before CreateUid is taken from Admin.Id below.
                            if (!string.IsNullOrWhiteSpace(massterId))
                            {
                                Admin.Id = massterId;
                            }

                            if (compSysMerchantCreate != null && !string.IsNullOrWhiteSpace(compSysMerchantCreate.MerchantShopNum))
                            {
                                // MerchantShopNum is set only when the merchant-create row exists
                                // and its value is not blank. Otherwise the entity's default
                                // stays.
                                Admin.MerchantShopNum = compSysMerchantCreate.MerchantShopNum;
                            }

                            // The admin is recorded as its own creator and as the creator of the
                            // shop. Both values are read after any id override.
                            shopInfo.CreateUid = Admin.Id;
                            // This must come after the massterId override above. If the override
                            // were moved below these two lines, CreateUid and shopInfo.CreateUid
                            // would keep the generated id while the user row is inserted with the
                            // supplied one.
                            Admin.CreateUid = Admin.Id;

                            //执行插入
                            connection.Execute(SqlDbTool.GetInsertSql(shopInfo, "tbl_shop", "*"), null, transaction, null, null);
                            // The shop row goes in before the user row that refers to it by
                            // ShopID.
                            connection.Execute(SqlDbTool.GetInsertSql(Admin, "tbl_user", "*"), null, transaction, null, null);


                            //插入自定义账户
                            if (compDapperHelper.Instance.Single<int>("select count(1) from tbl_custom_payment_type where CompID=0") <= 0)
                            {
                                // Ids here are plain counters that start at 1 and follow the order
                                // of paymentModes.Payments. For example, three configured payments
                                // get ids "1", "2" and "3". They use neither the suffix rule nor
                                // IdWorker.
                                int i = 1;
                                foreach (PaymentMode payment in paymentModes.Payments)
                                {
                                    var mentType = new Luck.Garvetra.Domain.Entities.CustomPaymentType();
                                    mentType.Id = i.ToString();
                                    mentType.CompID = 0;
                                    mentType.IsDelete = 0;
                                    mentType.PaymentCode = payment.code;
                                    mentType.PaymentName = payment.name;
                                    mentType.Icon = payment.icon;
                                    mentType.Sort = payment.sort;
                                    // These rows not tied to any account take the time and id of
                                    // the admin who was created during the setup that inserted
                                    // them.
                                    mentType.CreateTime = Admin.CreateTime;
                                    mentType.CreateUid = Admin.Id;

                                    connection.Execute(SqlDbTool.GetInsertSql(mentType, "tbl_custom_payment_type", "*"), null, transaction, null, null);
                                    i++;
                                }
                            }

                            // The template's own payment types are copied after the rows not tied
                            // to an account. This query filters on chainComp.ID, so rows with
                            // CompID 0 in the template database are never copied here.
                            foreach (var paymenytype in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.CustomPaymentType>("select * from tbl_custom_payment_type where CompID=" + chainComp.ID))
                            {
                                var newpaymenytype = new Luck.Garvetra.Domain.Entities.CustomPaymentType();
                                newpaymenytype.InjectFrom(paymenytype);
                                // The suffix rule: a copied row's id is the template id with the
                                // new account ID appended as text. For example, "2001" + 57 gives
                                // "200157". Every reference to a copied row below uses the same
                                // suffix, so relations stay linked inside the new account.
                                newpaymenytype.Id = paymenytype.Id + item.ID;
                                // CompID and CreateUid are overwritten after InjectFrom. Every
                                // other column comes from the template row, including name, code
                                // and sort.
                                newpaymenytype.CompID = item.ID;
                                newpaymenytype.CreateUid = Admin.Id;

                                connection.Execute(SqlDbTool.GetInsertSql(newpaymenytype, "tbl_custom_payment_type", "*"), null, transaction, null, null);
                            }

                            // This produces the JSON {"d":0,"t":0,"m":0,"z":0}. It is used as the
                            // zeroed starting value for both preferential-detail fields.
                            var num = JsonConvert.SerializeObject(new { d = 0, t = 0, m = 0, z = 0 });
                            // 用户交班营收统计
                            var userShiftTurnoverStatistics = new Luck.Garvetra.Domain.Entities.UserShiftTurnoverStatistics();

                            // Creates an opening shift record for the admin, with status 0, at the
                            // account's creation time.
                            userShiftTurnoverStatistics.Id = IdWorker.Current.nextId();
                            // The shift record is tied to the new account. Its ShopID and
                            // OperatorUid below use the shop and admin ids after any caller
                            // override.
                            userShiftTurnoverStatistics.CompID = item.ID;
                            userShiftTurnoverStatistics.ShopID = shopInfo.Id;
                            userShiftTurnoverStatistics.OperatorUid = Admin.Id;
                            userShiftTurnoverStatistics.StatisticalTime = Admin.CreateTime;
                            userShiftTurnoverStatistics.TurnOverStatus = 0;
                            // The detail columns are given a single space instead of an empty
                            // string.
                            userShiftTurnoverStatistics.OpenCardDetail = " ";
                            userShiftTurnoverStatistics.ConsumeDetail = " ";
                            userShiftTurnoverStatistics.PreferentialDetail = num;
                            userShiftTurnoverStatistics.TopUpDetail = " ";
                            userShiftTurnoverStatistics.RechargeCountDetail = " ";
                            userShiftTurnoverStatistics.RechargeCountPreferentialDetail = num;
                            userShiftTurnoverStatistics.ReturnGoodsDetail = " ";
                            userShiftTurnoverStatistics.TotalInComeDetail = " ";
                            userShiftTurnoverStatistics.Remark = string.Empty;
                            userShiftTurnoverStatistics.TurnOverTime = Admin.CreateTime;
                            // This name refers to the same object, so the insert writes exactly
                            // the values set above.
                            var newShiftTurnoverStatistics = userShiftTurnoverStatistics;
                            connection.Execute(SqlDbTool.GetInsertSql(newShiftTurnoverStatistics, "user_shift_turnover_statistics", "*"), null, transaction, null, null);

                            // One SMS template row is written per configured key. TempCode takes
                            // the template's Sort value and TempKey takes its Code.
                            foreach (var temp in templateConfig.Templates.Keys)
                            {
                                // The loop walks the dictionary keys and indexes back into
                                // Templates for each field, and an empty dictionary writes no
                                // rows. Each row gets a fresh id, is enabled with IsAble 1, and is
                                // stored with TempType 1.
                                var newSMSMsgTemplate = new Luck.Garvetra.Domain.Entities.SMSMsgTemplate();
                                newSMSMsgTemplate.Id = IdWorker.Current.nextId();
                                newSMSMsgTemplate.CompID = item.ID;
                                newSMSMsgTemplate.IsAble = 1;
                                newSMSMsgTemplate.TempCode = templateConfig.Templates[temp].Sort;
                                newSMSMsgTemplate.TempKey = templateConfig.Templates[temp].Code;
                                newSMSMsgTemplate.TempContent = templateConfig.Templates[temp].Value;
                                newSMSMsgTemplate.TempName = templateConfig.Templates[temp].Name;
                                newSMSMsgTemplate.TempType = 1;

                                connection.Execute(SqlDbTool.GetInsertSql(newSMSMsgTemplate, "tbl_sms_msg_template", "*"), null, transaction, null, null);
                            }

                            // Bill number rules get keys 0 to 10, each with a fixed prefix and
                            // source table. Keys 0 to 4 all point to tbl_inventory_order and
                            // differ only in prefix. Every counter starts at 0. BillDate is
                            // CreateTime with its last six digits dropped.
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 0,
                                BillStart = "JH",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            // Keys 0 to 10 are written as eleven separate inserts in key order.
                            // Each rule gets its own generated id, but all share one BillDate
                            // because they read the same shopInfo.CreateTime. For example, a
                            // CreateTime of 12345678901234 gives a BillDate of 12345678 for every
                            // key.
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 1,
                                BillStart = "DB",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 2,
                                BillStart = "BS",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 3,
                                BillStart = "BY",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 4,
                                BillStart = "TH",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            // Key 5 is the first rule that points to a table other than
                            // tbl_inventory_order. Keys 5 to 10 each carry their own prefix, and
                            // most also have their own table.
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 5,
                                BillStart = "CZ",
                                BillMax = 0,
                                BillTable = "tbl_topup_log",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 6,
                                BillStart = "BD",
                                BillMax = 0,
                                BillTable = "tbl_member_point_log",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 7,
                                BillStart = "CC",
                                BillMax = 0,
                                BillTable = "tbl_recharge_count_log",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            // Keys 8 and 10 both name tbl_order_log and differ only in prefix,
                            // just as keys 0 to 4 share the inventory table.
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 8,
                                BillStart = "XF",
                                BillMax = 0,
                                BillTable = "tbl_order_log",
                                BillDate = shopInfo.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 9,
                                BillStart = "DH",
                                BillMax = 0,
                                BillTable = "tbl_redeem_order",
                                BillDate = shopInfo.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), null, transaction, null, null);
                            connection.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 10,
                                BillStart = "XT",
                                BillMax = 0,
                                BillTable = "tbl_order_log",
                                BillDate = shopInfo.CreateTime / 1000000,
                            }, "sys_bill_rule", "*"), null, transaction, null, null);

                            // Every new account gets one default supplier, attached to the main
                            // shop.
                            var supplier = new Luck.Garvetra.Domain.Entities.SupplierInfo();
                            // The supplier gets a fresh generated id rather than a suffixed one,
                            // because it is built here and not copied from a template row.
                            supplier.Id = IdWorker.Current.nextId();
                            supplier.Name = "默认供货商";
                            supplier.CreateTime = shopInfo.CreateTime;
                            supplier.IsDelete = 0;
                            supplier.CreateUid = Admin.Id;
                            supplier.CompID = item.ID;
                            // The supplier is tied to the main shop id, which is the account ID
                            // unless shopId overrode it.
                            supplier.ShopID = shopInfo.Id;
                            connection.Execute(SqlDbTool.GetInsertSql(supplier, "tbl_supplier", "*"), null, transaction, null, null);
                            // These are the template's system fields (Type 1, not custom). They
                            // are only used to carry over the enabled and required flags in the
                            // loop below.
                            var customFields = chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.CustomFields>("select * from tbl_custom_fields where `IsDelete`=0 and `Type` =1 and `IsCustom`=0 and `CompID`=" + chainComp.ID);

                            // The field list comes from the passed config, not from the template.
                            // Only IsUsed and IsRequired are overridden, and only when the
                            // template has a row with the same Type and FieldValue.
                            foreach (var fieldSet in systemFields.modules)
                            {
                                // A new row is built for every configured module, even when the
                                // template has no matching field. Only IsUsed and IsRequired can
                                // be replaced from the template below.
                                var model = new Luck.Garvetra.Domain.Entities.CustomFields();
                                model.Id = IdWorker.Current.nextId();
                                // The config's canrequired and canused values are cast to byte to
                                // fit the entity's flag columns.
                                model.CanSetRequired = (byte)fieldSet.canrequired;
                                model.CanSetUsed = (byte)fieldSet.canused;
                                model.CompID = item.ID;
                                model.CreateTime = shopInfo.CreateTime;
                                model.CreateUid = Admin.Id;
                                model.FieldName = fieldSet.name;
                                // Every row built from the config has FieldType 1 and IsCustom 0.
                                // The template's custom fields, with IsCustom 1, are copied
                                // separately near the end of the method.
                                model.FieldType = 1;
                                model.FieldValue = fieldSet.code;
                                model.IsCustom = 0;
                                model.IsDelete = 0;
                                model.IsRequired = fieldSet.required;
                                model.IsUsed = fieldSet.used;
                                model.Type = fieldSet.type;
                                model.Sort = fieldSet.sort;
                                //模板中已有同一字段时沿用其启用和必填设置
                                var first = customFields.FirstOrDefault(p => p.Type == model.Type && p.FieldValue == model.FieldValue);
                                // Only the first template row with the same Type and FieldValue is
                                // used. A code that exists in the template under a different Type
                                // does not match.
                                if (first != null)
                                {
                                    model.IsUsed = first.IsUsed;
                                    model.IsRequired = first.IsRequired;
                                }
                                connection.Execute(SqlDbTool.GetInsertSql(model, "tbl_custom_fields", "*"), null, transaction, null, null);
                            }

                            //初始化物流配送规则

                            var rule = new MPDeliveryRuleSetting()
                            {
                                Id = IdWorker.Current.nextId(),
                                IsSelfTaking = 0,
                                IsExpressDelivery = 1,
                                IsFree = 0,
                                IsCityDelivery = 0,
                                CreateTime = shopInfo.CreateTime,
                                CreateUid = Admin.Id,
                                CompID = item.ID
                            };
                            // The default delivery rule turns on express delivery only. Self
                            // pickup, free delivery and city delivery stay off.
                            connection.Execute(SqlDbTool.GetInsertSql(rule, "mp_delivery_rule_setting", "*"), null, transaction, null, null);

                            //初始化油品，得版本中有油品模块
                            var oilInfos = new List<OilInfo>();
                            // The oil step runs only when the version's module set, directly or
                            // through a parent module, includes a permission starting with
                            // "oils.manager". oilInfos stays an empty list otherwise.
                            if (_MBServerDapperHelper.Instance.Get<SoftModule>($"select * from tbl_v8_module where SystemType={item.SystemType} and State=1 and (Id in (select ModuleId from tbl_v8_version_module where VersionId={item.VersionType}) or ParentId in (select ModuleId from tbl_v8_version_module where VersionId={item.VersionType})) AND Permissions LIKE 'oils.manager%'").Count > 0)
                            {
                                //初始化油类
                                var oilClassInfos = _MBServerDapperHelper.Instance.Get<OilsClassInfo>("SELECT * FROM sys_oils_class");
                                // Oil classes come from the shared sys_oils_class table on the
                                // manage-center read connection, not from the template account.
                                // Every oil-enabled account therefore gets the full class list,
                                // and ClassID keeps the shared class id without the suffix.
                                foreach (var oilClassInfo in oilClassInfos)
                                {
                                    var oilClass = new OilsClass();
                                    oilClass.Id = IdWorker.Current.nextId();
                                    oilClass.ClassID = oilClassInfo.Id;
                                    // Level restriction starts as way 1 with an empty level list
                                    // for each class.
                                    oilClass.LimitLevelWay = 1;
                                    oilClass.LimitLevel = string.Empty;
                                    oilClass.CreateUid = Admin.Id;
                                    oilClass.CreateTime = shopInfo.CreateTime;
                                    oilClass.CompID = item.ID;
                                    connection.Execute(SqlDbTool.GetInsertSql(oilClass, "tbl_oils_class", "*"), null, transaction, null, null);
                                }

                                //初始化油品
                                oilInfos = _MBServerDapperHelper.Instance.Get<OilInfo>("SELECT * FROM sys_oils_goods");
                                // Oil goods also come from the shared sys_oils_goods table. Each
                                // gets a fresh id, while OilGoodID and ClassID keep the shared ids
                                // unsuffixed. oilInfos is reassigned here, so after this block it
                                // holds the shared goods list.
                                foreach (var oilinfo in oilInfos)
                                {
                                    var good = new OilsGoods();
                                    good.Id = IdWorker.Current.nextId();
                                    // Each oil good is attached to the main shop id, including any
                                    // override from shopId.
                                    good.ShopID = shopInfo.Id;
                                    good.OilGoodID = oilinfo.Id;
                                    good.ClassID = oilinfo.ClassID;
                                    good.UnitPrice = 0;
                                    // Class "3" is priced per cubic metre. Every other class is
                                    // priced per litre. Prices start at 0 and the state starts at
                                    // 0.
                                    good.Unit = oilinfo.ClassID == "3" ? "m³" : "升";
                                    good.PurchasePrice = 0;
                                    good.State = 0;
                                    good.CreateUid = Admin.Id;
                                    good.CreateTime = shopInfo.CreateTime;
                                    good.CompID = item.ID;
                                    // All three "enjoy" flags start at 1 for every oil good.
                                    good.IsEnjoyDiscount = 1;
                                    good.IsEnjoyActivity = 1;
                                    good.IsEnjoyCoupon = 1;
                                    connection.Execute(SqlDbTool.GetInsertSql(good, "tbl_oils_goods", "*"), null, transaction, null, null);
                                }
                            }

                            //初始化规格

                            if (chainInfo != null && !string.IsNullOrEmpty(chainInfo.DataValue))
                            {
                                // 反序列化规格名
                                List<Filed> specsList = JsonConvert.DeserializeObject<List<Filed>>(chainInfo.DataValue);
                                // A DataValue that deserializes to null or to an empty list writes
                                // nothing. Malformed JSON makes Newtonsoft.Json throw inside the
                                // try, which rolls back the whole copy.
                                if (specsList != null && specsList.Count > 0)
                                {
                                    foreach (Filed specs in specsList)
                                    {
                                        // Entries with an empty key are skipped along with their
                                        // values.
                                        if (!string.IsNullOrEmpty(specs.key))
                                        {
                                            // These spec names from the version data get fresh
                                            // ids. They are separate from the template's spec
                                            // keys, which are copied after the goods loop with
                                            // suffixed ids. Both sets land in tbl_goods_specs_key.
                                            var specsKey = new Luck.Garvetra.Domain.Entities.GoodsSpecsKey();
                                            specsKey.Id = IdWorker.Current.nextId();
                                            specsKey.SpecsName = specs.key;
                                            specsKey.SpecsSort = 0;
                                            specsKey.IsDelete = 0;
                                            specsKey.CreateTime = shopInfo.CreateTime;
                                            specsKey.CreateUid = Admin.Id;
                                            specsKey.CompID = item.ID;
                                            connection.Execute(SqlDbTool.GetInsertSql(specsKey, "tbl_goods_specs_key", "*"), null, transaction, null, null);

                                            //插入规格值
                                            if (!string.IsNullOrEmpty(specs.value))
                                            {
                                                // Split keeps empty pieces, so "S,,M" also inserts
                                                // an empty value row.
                                                string[] specsValues = specs.value.Split(',');
                                                if (specsValues != null)
                                                {
                                                    foreach (string specsValue in specsValues)
                                                    {
                                                        // Each value points to the key row just inserted
                                                        // through specsKey.Id, and every value has sort 0.
                                                        var valueModel = new Luck.Garvetra.Domain.Entities.GoodsSpecsValue();
                                                        valueModel.Id = IdWorker.Current.nextId();
                                                        valueModel.SpecsId = specsKey.Id;
                                                        valueModel.SpecsValue = specsValue;
                                                        valueModel.SpecsSort = 0;
                                                        valueModel.IsDelete = 0;
                                                        valueModel.CreateTime = shopInfo.CreateTime;
                                                        valueModel.CreateUid = Admin.Id;
                                                        valueModel.CompID = item.ID;
                                                        connection.Execute(SqlDbTool.GetInsertSql(valueModel, "tbl_goods_specs_value", "*"), null, transaction, null, null);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                            //初始化口味
                            if (goodsFlavor != null && goodsFlavor.Any())
                            {
                                // All flavor rows share one timestamp taken before the loop. It is
                                // not shopInfo.CreateTime.
                                var now = DateTime.Now;
                                // Each flavor from the JSON file becomes one tbl_goods_flavor row
                                // with IsTemplate 1 and an empty GoodsID. Its item rows are
                                // inserted right after it.
                                foreach (var item1 in goodsFlavor)
                                {
                                    // Flavor ids go through ToLong, unlike the string ids used for
                                    // most other rows. The value rows reuse that long as their
                                    // FlavorID.
                                    var goodsFlavorModel = new Luck.Garvetra.Domain.Entities.GoodsFlavor
                                    {
                                        Id = IdWorker.Current.nextId().ToLong(),
                                        GoodsID = string.Empty,
                                        FlavorName = item1.FlavorName,
                                        SelectType = item1.SelectType,
                                        IsMustBeSelected = item1.IsMustBeSelected,
                                        MinSelectedItems = item1.MinSelectedItems,
                                        MaxSelectedItems = item1.MaxSelectedItems,
                                        IsTemplate = 1,
                                        IsDelete = 0,
                                        CreateUid = Admin.CreateUid,
                                        CreateTime = now.ToLongValue(),
                                        ShopID = shopInfo.Id,
                                        CompID = Admin.CompID
                                    };
                                    connection.Execute(SqlDbTool.GetInsertSql(goodsFlavorModel, "tbl_goods_flavor", "*"), null, transaction, null, null);
                                    // Items are written right after their flavor, so each value
                                    // row can use goodsFlavorModel.Id as its FlavorID.
                                    foreach (var item2 in item1.Items)
                                    {
                                        // Every item starts at price 0, and only its name and
                                        // selected flag come from the JSON. ShopID and CompID are
                                        // copied from the flavor row, which took them from the
                                        // shop and the admin.
                                        var goodsFlavorValueModel = new Luck.Garvetra.Domain.Entities.GoodsFlavorValue
                                        {
                                            Id = IdWorker.Current.nextId().ToLong(),
                                            FlavorID = goodsFlavorModel.Id,
                                            ItemName = item2.ItemName,
                                            ItemPrice = 0,
                                            IsSelected = item2.IsSelected,
                                            ShopID = goodsFlavorModel.ShopID,
                                            CompID = goodsFlavorModel.CompID
                                        };
                                        connection.Execute(SqlDbTool.GetInsertSql(goodsFlavorValueModel, "tbl_goods_flavor_value", "*"), null, transaction, null, null);
                                    }
                                }
                            }

                            //会员卡等级
                            foreach (var level in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.MemberLevel>("select * from tbl_member_level where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Only the listed level fields carry over from the template.
                                // StartCount is reset to "[]" and ClassDiscountRules to an empty
                                // string, whatever the template held.
                                var newlevel = new Luck.Garvetra.Domain.Entities.MemberLevel();//将老的等级ID和新的拼接
                                // Under the suffix rule, template level "12" in account 57 becomes
                                // "1257". Commission plans, room charge rules and activity level
                                // limits later append the same suffix to level ids, so they point
                                // to these rows.
                                newlevel.Id = level.Id + item.ID;
                                newlevel.LevelName = level.LevelName;
                                newlevel.StartValue = level.StartValue;
                                newlevel.PointPercent = level.PointPercent;
                                newlevel.DiscountPercent = level.DiscountPercent;
                                newlevel.StartCount = "[]";
                                newlevel.TimeCardQty = level.TimeCardQty;
                                newlevel.Remark = level.Remark;
                                newlevel.SaleMoney = level.SaleMoney;
                                newlevel.TopUpRules = level.TopUpRules;
                                newlevel.FixedAmount = level.FixedAmount;
                                newlevel.IsDefault = level.IsDefault;
                                newlevel.IsDelete = 0;
                                newlevel.CreateUid = Admin.Id;
                                newlevel.PointInfo = level.PointInfo;
                                newlevel.CompID = item.ID;
                                newlevel.CreateTime = Admin.CreateTime;
                                newlevel.ClassDiscountRules = "";
                                newlevel.IsOnlineDefault = level.IsOnlineDefault;
                                newlevel.IsEnjoyMemberPrice = level.IsEnjoyMemberPrice;
                                newlevel.LevelIdentifying = level.LevelIdentifying;
                                // The walk-in level takes the account ID as its id instead of the
                                // suffixed id. The walk-in card below points to it through
                                // newlevel.Id, so the two must stay in step.
                                if (newlevel.LevelName == "散客")
                                {
                                    // This override runs before the insert and before the card
                                    // loop below, so the level row and all of its cards use the
                                    // account ID.
                                    newlevel.Id = item.ID.ToString();
                                }
                                connection.Execute(SqlDbTool.GetInsertSql(newlevel, "tbl_member_level", "*"), null, transaction, null, null);

                                //会员卡卡类，将老的等级ID和新的拼接，与上面的对应
                                foreach (var cardclass in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.MemCard>("select * from tbl_member_card where IsDelete=0 and LevelID='" + level.Id + "' and CompID=" + chainComp.ID))
                                {
                                    // Cards are queried by the template level id, level.Id,
                                    // because the template rows still carry unsuffixed ids.
                                    // newlevel.Id is used only on the copy.
                                    string memberID = string.Empty;

                                    // Card "0000" is the walk-in member. The system requires its
                                    // id to be the account ID and its name to be fixed. Only cards
                                    // other than 0000 carry over their personal fields.
                                    if (cardclass.CardID == "0000")
                                    {
                                        // The walk-in card is rebuilt entirely from fixed values.
                                        // Its level link is the only thing taken from the copy
                                        // process, and it comes from newlevel.Id, not from the
                                        // template card.
                                        var newcardclass = new Luck.Garvetra.Domain.Entities.MemCard();
                                        newcardclass.Id = item.ID.ToString();//散客系统规定ID为公司ID
                                        newcardclass.CardID = "0000";
                                        newcardclass.CardName = "散客";
                                        newcardclass.Mobile = "";
                                        newcardclass.LevelID = newlevel.Id.ToString();//在会员卡等级中，ID生成会员卡等级ID
                                        newcardclass.CreateTime = Admin.CreateTime;
                                        newcardclass.ShopID = shopInfo.Id;
                                        // Copied cards get a fixed default password (MD5), not the
                                        // template's password.
                                        newcardclass.PassWord = SecureHelper.MD5("123456");
                                        // RegSource is reset to 0 on the walk-in card and on the
                                        // ordinary copied cards alike.
                                        newcardclass.RegSource = 0;
                                        newcardclass.CompID = item.ID;
                                        newcardclass.CreateUid = Admin.Id;

                                        connection.Execute(SqlDbTool.GetInsertSql(newcardclass, "tbl_member_card", "*"), null, transaction, null, null);

                                        // memberID holds the new card's id for the account row
                                        // written after the if/else.
                                        memberID = newcardclass.Id;

                                    }
                                    else
                                    {
                                        var newcardclass = new Luck.Garvetra.Domain.Entities.MemCard();

                                        // Ordinary cards follow the suffix rule. For example,
                                        // template card "300" in account 57 becomes "30057".
                                        newcardclass.Id = cardclass.Id + item.ID;//同上
                                        newcardclass.CardID = cardclass.CardID;
                                        newcardclass.CardName = cardclass.CardName;
                                        newcardclass.Mobile = cardclass.Mobile;
                                        // LevelID uses newlevel.Id, so a walk-in card ends up
                                        // under the walk-in level's account-ID id.
                                        newcardclass.LevelID = newlevel.Id;
                                        newcardclass.CreateTime = Admin.CreateTime;
                                        newcardclass.ShopID = shopInfo.Id;
                                        // Ordinary cards also get the fixed default password hash.
                                        // The template card's password is never read.
                                        newcardclass.PassWord = SecureHelper.MD5("123456");
                                        newcardclass.RegSource = 0;
                                        newcardclass.CompID = item.ID;
                                        newcardclass.CreateUid = Admin.Id;

                                        newcardclass.Sex = cardclass.Sex;
                                        newcardclass.IdentityCode = cardclass.IdentityCode;
                                        newcardclass.BirthdayType = cardclass.BirthdayType;
                                        newcardclass.BirthdayYear = cardclass.BirthdayYear;
                                        newcardclass.BirthdayMonth = cardclass.BirthdayMonth;
                                        newcardclass.BirthdayDay = cardclass.BirthdayDay;
                                        newcardclass.PassDate = cardclass.PassDate;
                                        newcardclass.Address = cardclass.Address;
                                        newcardclass.PlateNumber = cardclass.PlateNumber;
                                        newcardclass.Avatar = cardclass.Avatar;
                                        // CardMoney and SwingCardPoint are copied as they are, so
                                        // the template's card balances carry over to the new
                                        // account.
                                        newcardclass.CardMoney = cardclass.CardMoney;
                                        newcardclass.OutCardID = cardclass.OutCardID;
                                        newcardclass.Remark = cardclass.Remark;
                                        newcardclass.State = cardclass.State;
                                        newcardclass.SwingCardPoint = cardclass.SwingCardPoint;

                                        connection.Execute(SqlDbTool.GetInsertSql(newcardclass, "tbl_member_card", "*"), null, transaction, null, null);

                                        memberID = newcardclass.Id;
                                    }

                                    // Every copied card, including the walk-in card, gets one
                                    // empty account row keyed by the new card id.
                                    var memberAccount = new Luck.Garvetra.Domain.Entities.MemberAccount();//会员账户
                                    // The account row gets a fresh id and only CompID and MemID
                                    // are set. Its other columns keep the entity defaults.
                                    memberAccount.Id = IdWorker.Current.nextId();
                                    memberAccount.CompID = item.ID;
                                    memberAccount.MemID = memberID;
                                    var newmemberAccount = memberAccount;
                                    connection.Execute(SqlDbTool.GetInsertSql(newmemberAccount, "tbl_member_account", "*"), null, transaction, null, null);
                                }
                            }

                            // This flag is shared across all classes. The first class that
                            // contains a multi-spec goods item sets it, so the template's spec
                            // keys and values are copied once. Without it, every such class would
                            // insert the same suffixed ids again.
                            bool isSpecsCopied = false;
                            //商品分类,要先插入分类，否则有关联商品操作的外键约束
                            foreach (var goodsclass in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsClass>("select * from tbl_goods_class where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                var newgoodsclass = new Luck.Garvetra.Domain.Entities.GoodsClass();
                                // For example, class "8" in account 57 becomes "857". The goods
                                // loop below uses this new id as GoodsClass.
                                newgoodsclass.Id = goodsclass.Id + item.ID;
                                newgoodsclass.ClassName = goodsclass.ClassName;
                                newgoodsclass.CompID = item.ID;
                                newgoodsclass.ShopID = shopInfo.Id;
                                // Parent "0" marks a top-level class and is kept as it is. Any
                                // other parent gets the suffix, so it points to the copied parent
                                // class.
                                newgoodsclass.ParentID = goodsclass.ParentID == "0" ? goodsclass.ParentID : goodsclass.ParentID + item.ID;
                                newgoodsclass.IsDelete = 0;
                                newgoodsclass.CreateUid = Admin.Id;
                                newgoodsclass.CreateTime = shopInfo.CreateTime;

                                newgoodsclass.IsShelf = goodsclass.IsShelf;
                                newgoodsclass.ShelvesStatus = goodsclass.ShelvesStatus;
                                newgoodsclass.Sort = goodsclass.Sort;
                                //重置父级路径
                                var olpd = goodsclass.ParentList.Split('|');
                                string newpd = "0";
                                foreach (var ar in olpd)
                                {
                                    if (ar != "0")
                                    {
                                        newpd = newpd + '|' + ar + item.ID.ToString();
                                    }
                                }
                                newgoodsclass.ParentList = newpd;
                                //执行插入

                                connection.Execute(SqlDbTool.GetInsertSql(newgoodsclass, "tbl_goods_class", "*"), null, transaction, null, null);

                                //商品分类所属门店
                                var oldshelves = chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsClassShelves>("select * from tbl_goods_class_shelves where IsDelete=0 and ClsId = '" + goodsclass.Id + "' and CompID=" + chainComp.ID);
                                // Each class gets one shelves row for the main shop. Only the
                                // first template shelves row, if any, supplies the shelf, status,
                                // own-setup and sort values.
                                var newshelves = new Luck.Garvetra.Domain.Entities.GoodsClassShelves();
                                // The shelves row gets a fresh id. Its defaults are shelf on,
                                // status 1, not own setup and sort 0, and they remain when the
                                // template class has no shelves row.
                                newshelves.Id = IdWorker.Current.nextId();
                                newshelves.CompID = item.ID;
                                newshelves.ShopID = shopInfo.Id;
                                newshelves.ClsId = newgoodsclass.Id;
                                newshelves.IsDelete = 0;
                                newshelves.CreateUid = Admin.Id;
                                newshelves.CreateTime = shopInfo.CreateTime;
                                newshelves.SortNum = 0;
                                newshelves.IsShelf = 1;
                                newshelves.ShelvesStatus = 1;
                                newshelves.IsOwnSetup=0;
                                if (oldshelves.Any())
                                {
                                    var oldshelve = oldshelves.FirstOrDefault();
                                    newshelves.IsShelf = oldshelve.IsShelf;
                                    newshelves.ShelvesStatus = oldshelve.ShelvesStatus;
                                    newshelves.IsOwnSetup = oldshelve.IsOwnSetup;
                                    newshelves.SortNum = oldshelve.SortNum;
                                }
                                connection.Execute(SqlDbTool.GetInsertSql(newshelves, "tbl_goods_class_shelves", "*"), null, transaction, null, null);

                                //商品
                                var goods = chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsInfo>("select * from tbl_goods where IsDelete=0 and GoodsClass='" + goodsclass.Id + "' and CompID=" + chainComp.ID);
                                // This flag is set per class. The spec keys and values are then
                                // copied once, for the first class that has a multi-spec goods item.
                                bool isHasSpecs = false;
                                // Goods are read per template class by the template class id and
                                // written under the new class id. Goods that belong to a deleted
                                // template class are never reached, because the class query
                                // filters on IsDelete.
                                foreach (var good in goods)
                                {
                                    var newgoods = new Luck.Garvetra.Domain.Entities.GoodsInfo();
                                    // For example, goods "77" in account 57 becomes "7757". Shop
                                    // settings, specs, stock, online goods, combo details and
                                    // reservation items rebuild their GoodsID the same way, so
                                    // they find this row.
                                    newgoods.Id = good.Id + item.ID;
                                    newgoods.GoodsClass = newgoodsclass.Id;//由于是新插入的分类，所以分类ID是新的
                                    newgoods.GoodsCode = good.GoodsCode;
                                    newgoods.GoodsName = good.GoodsName;
                                    newgoods.GoodsType = good.GoodsType;
                                    newgoods.CreateTime = shopInfo.CreateTime;
                                    newgoods.ShopID = shopInfo.Id;
                                    newgoods.CompID = item.ID;
                                    newgoods.CreateUid = Admin.Id;
                                    newgoods.NameCode = good.NameCode;
                                    newgoods.Price = good.Price;
                                    newgoods.XPrice = good.XPrice;
                                    newgoods.Images = good.Images;
                                    newgoods.IsPoint = good.IsPoint;
                                    newgoods.PointType = good.PointType;
                                    newgoods.MinDiscount = good.MinDiscount;
                                    newgoods.IsDiscount = good.IsDiscount;
                                    newgoods.Remark = good.Remark;
                                    newgoods.IsGift = good.IsGift;
                                    newgoods.ExchangePoint = good.ExchangePoint;
                                    newgoods.MeasureUnit = good.MeasureUnit;
                                    newgoods.Specials = good.Specials;
                                    newgoods.IsShelf = good.IsShelf;
                                    newgoods.IsWeighable = good.IsWeighable;
                                    newgoods.SpecsType = good.SpecsType;
                                    // SpecsList and SpecsName are copied as text, without
                                    // rewriting any ids they may hold.
                                    newgoods.SpecsList = good.SpecsList;
                                    newgoods.SpecsName = good.SpecsName;
                                    // SalesCount is carried over from the template rather than
                                    // reset.
                                    newgoods.SalesCount = good.SalesCount;
                                    newgoods.IsEnableGoodsFlavor = good.IsEnableGoodsFlavor;
                                    newgoods.SellingPriceType = good.SellingPriceType;
                                    newgoods.LowSellingPrice = good.LowSellingPrice;
                                    newgoods.MaxSellingPrice = good.MaxSellingPrice;
                                    newgoods.Sort = good.Sort;
                                    connection.Execute(SqlDbTool.GetInsertSql(newgoods, "tbl_goods", "*"), null, transaction, null, null);

                                    //门店商品设置
                                    foreach (var setting in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsShopSetting>("select * from tbl_goods_shopsetting where GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                    {
                                        var newsetting = new Luck.Garvetra.Domain.Entities.GoodsShopSetting();
                                        // InjectFrom copies all matching settings from the
                                        // template row first. The lines below then replace the
                                        // ids, CompID and creator.
                                        newsetting.InjectFrom(setting);
                                        // SpecsID, ShopID and GoodsShopID all get the suffix, even
                                        // when the template value points to something not copied
                                        // here. An empty SpecsID becomes just the account ID.
                                        newsetting.Id = setting.Id + item.ID;
                                        newsetting.CompID = item.ID;
                                        newsetting.GoodsID = newgoods.Id;
                                        // For example, a template SpecsID of "901" becomes
                                        // "90157", which matches the suffixed tbl_goods_specs ids
                                        // copied below for multi-spec goods.
                                        newsetting.SpecsID = setting.SpecsID + item.ID;
                                        newsetting.ShopID = setting.ShopID + item.ID;
                                        newsetting.GoodsShopID = setting.GoodsShopID + item.ID;//将老的拼接
                                        newsetting.CreateUid = Admin.Id;
                                        connection.Execute(SqlDbTool.GetInsertSql(newsetting, "tbl_goods_shopsetting", "*"), null, transaction, null, null);
                                    }

                                    // Spec tables are copied only for GoodsType 1 with SpecsType
                                    // 1. Other goods keep their SpecsList text but get no spec
                                    // rows.
                                    if (newgoods.GoodsType == 1 && newgoods.SpecsType == 1)
                                    {
                                        // Setting the flag here triggers the spec key copy after
                                        // this class's goods loop, unless an earlier class has
                                        // already done it.
                                        isHasSpecs = true;
                                        //商品多规格个性
                                        foreach (var specs in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsSpecs>("select * from tbl_goods_specs where IsDelete=0 and  GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                        {
                                            var newspecs = new Luck.Garvetra.Domain.Entities.GoodsSpecs();
                                            // InjectFrom copies every matching spec column. The
                                            // id, CompID and goods link are then replaced.
                                            newspecs.InjectFrom(specs);
                                            newspecs.Id = specs.Id + item.ID;
                                            newspecs.CompID = item.ID;
                                            newspecs.GoodsId = newgoods.Id;
                                            //执行插入
                                            connection.Execute(SqlDbTool.GetInsertSql(newspecs, "tbl_goods_specs", "*"), null, transaction, null, null);

                                            //商品个相应性详情
                                            foreach (var detail in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsSpecsDetail>("select * from tbl_goods_specs_detail where GoodsSpecsID='" + specs.Id + "' and CompID=" + chainComp.ID))
                                            {
                                                var newdetail = new Luck.Garvetra.Domain.Entities.GoodsSpecsDetail();
                                                newdetail.InjectFrom(detail);
                                                // Detail rows are read by the template spec id and
                                                // written under the new spec id, so each detail
                                                // stays with its own spec.
                                                newdetail.Id = detail.Id + item.ID;
                                                newdetail.CompID = item.ID;
                                                newdetail.GoodsSpecsID = newspecs.Id;
                                                // The key and value ids get the suffix to match the
                                                // spec key and value rows copied after the goods
                                                // loop.
                                                newdetail.SpecsKeyID = detail.SpecsKeyID + item.ID;
                                                newdetail.SpecsValueID = detail.SpecsValueID + item.ID;

                                                //执行插入
                                                connection.Execute(SqlDbTool.GetInsertSql(newdetail, "tbl_goods_specs_detail", "*"), null, transaction, null, null);
                                            }
                                        }

                                        //商品规格个性列表
                                        foreach (var slist in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsSpecsList>("select * from tbl_goods_specs_list where GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                        {
                                            var newslist = new Luck.Garvetra.Domain.Entities.GoodsSpecsList();
                                            newslist.InjectFrom(slist);
                                            // Spec list rows are read by the template goods id,
                                            // not through the spec rows above. Their key and value
                                            // ids get the same suffix as the detail rows.
                                            newslist.Id = slist.Id + item.ID;
                                            newslist.CompID = item.ID;
                                            newslist.GoodsID = newgoods.Id;
                                            newslist.SpecsKeyID = slist.SpecsKeyID + item.ID;
                                            newslist.SpecsValueID = slist.SpecsValueID + item.ID;
                                            //执行插入
                                            connection.Execute(SqlDbTool.GetInsertSql(newslist, "tbl_goods_specs_list", "*"), null, transaction, null, null);
                                        }
                                    }

                                    //线上商品
                                    foreach (var onlinegoods in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.MPMallShelvesGoods>("select * from mp_mall_shelves_goods where GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                    {
                                        // Online goods keep every matching column from the
                                        // template except id, CompID, creator, goods link and
                                        // freight template.
                                        var newonlinegoods = new Luck.Garvetra.Domain.Entities.MPMallShelvesGoods();
                                        newonlinegoods.InjectFrom(onlinegoods);
                                        newonlinegoods.Id = onlinegoods.Id + item.ID;
                                        newonlinegoods.CompID = item.ID;
                                        newonlinegoods.CreateUid = Admin.Id;
                                        newonlinegoods.GoodsID = newgoods.Id;
                                        // The freight template is not carried over. Online goods
                                        // start with none.
                                        newonlinegoods.FreightTemplateID = string.Empty;
                                        connection.Execute(SqlDbTool.GetInsertSql(newonlinegoods, "mp_mall_shelves_goods", "*"), null, transaction, null, null);
                                    }
                                    //线上商品分享信息
                                    foreach (var shareinfo in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.MPMallShelvesGoodsInfo>("select * from mp_mall_shelves_goods_info where GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                    {
                                        var newshareinfo = new Luck.Garvetra.Domain.Entities.MPMallShelvesGoodsInfo();
                                        newshareinfo.InjectFrom(shareinfo);
                                        // Share info rows follow the same suffix and goods link as
                                        // the online goods rows above.
                                        newshareinfo.Id = shareinfo.Id + item.ID;
                                        newshareinfo.CompID = item.ID;
                                        newshareinfo.GoodsID = newgoods.Id;
                                        connection.Execute(SqlDbTool.GetInsertSql(newshareinfo, "mp_mall_shelves_goods_info", "*"), null, transaction, null, null);
                                    }
                                    //商品库存
                                    foreach (var stock in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsStock>("select * from tbl_goods_stock where GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                    {
                                        var newstock = new Luck.Garvetra.Domain.Entities.GoodsStock();
                                        // Stock rows are rebuilt field by field. Name and code
                                        // come from the new goods row, while quantity and average
                                        // price come from the template stock.
                                        newstock.Id = stock.Id + item.ID;
                                        newstock.GoodsID = newgoods.Id;
                                        newstock.GoodsCode = newgoods.GoodsCode;
                                        newstock.GoodsName = newgoods.GoodsName;
                                        newstock.StockNum = stock.StockNum;
                                        newstock.AveragePrice = stock.AveragePrice;
                                        // The stock's SpecsId gets the suffix just like the spec
                                        // ids, so it matches tbl_goods_specs_detail and the spec
                                        // list.
                                        newstock.SpecsId = stock.SpecsId + item.ID;
                                        // Every stock row goes to the main shop, whatever shop it
                                        // belonged to in the template.
                                        newstock.CreateTime = shopInfo.CreateTime;
                                        newstock.ShopID = shopInfo.Id;
                                        newstock.CompID = item.ID;
                                        newstock.CreateUid = Admin.Id;
                                        connection.Execute(SqlDbTool.GetInsertSql(newstock, "tbl_goods_stock", "*"), null, transaction, null, null);
                                    }
                                    // Time-billing rules exist only for GoodsType 3.
                                    if (newgoods.GoodsType == 3)
                                    {
                                        //商品计时规则
                                        foreach (var tr in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsTimeRule>("select * from tbl_goods_time_rule where GoodsID='" + good.Id + "' and CompID=" + chainComp.ID))
                                        {
                                            // Only the listed pricing and timing fields carry
                                            // over. The ids, goods link, shop, account, creator
                                            // and time are set for the new account.
                                            var newtr = new Luck.Garvetra.Domain.Entities.GoodsTimeRule()
                                            {
                                                Id = tr.Id + item.ID,
                                                GoodsID = newgoods.Id,
                                                CreateTime = shopInfo.CreateTime,
                                                ShopID = shopInfo.Id,
                                                CompID = item.ID,
                                                CreateUid = Admin.Id,
                                                ExceedMinMinutes = tr.ExceedMinMinutes,
                                                ExceedMinutes = tr.ExceedMinutes,
                                                ExceedPrice = tr.ExceedPrice,
                                                Price = tr.Price,
                                                SpecialTimeSlot = tr.SpecialTimeSlot,
                                                StartMinMinutes = tr.StartMinMinutes,
                                                StartMinutes = tr.StartMinutes,
                                                StartPrice = tr.StartPrice
                                            };
                                            connection.Execute(SqlDbTool.GetInsertSql(newtr, "tbl_goods_time_rule", "*"), null, transaction, null, null);
                                        }
                                    }
                                }

                                // This copies the template's whole spec key set, not only the keys
                                // used by this class. The suffix keeps the ids that the goods spec
                                // rows point to in step.
                                if (isHasSpecs && !isSpecsCopied)
                                {
                                    isSpecsCopied = true;
                                    //规格名
                                    foreach (var specs in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsSpecsKey>("select * from tbl_goods_specs_key where IsDelete=0 and CompID=" + chainComp.ID))
                                    {
                                        // Every template spec key that is not deleted is copied
                                        // with the suffix, so it matches the SpecsKeyID values
                                        // written into the detail and list rows above.
                                        var newgoodspecs = new Luck.Garvetra.Domain.Entities.GoodsSpecsKey();
                                        newgoodspecs.InjectFrom(specs);
                                        newgoodspecs.Id = specs.Id + item.ID;
                                        newgoodspecs.CompID = item.ID;
                                        newgoodspecs.CreateUid = Admin.Id;
                                        connection.Execute(SqlDbTool.GetInsertSql(newgoodspecs, "tbl_goods_specs_key", "*"), null, transaction, null, null);

                                        //规格值

                                        foreach (var value in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.GoodsSpecsValue>("select * from tbl_goods_specs_value where  IsDelete=0 and SpecsId='" + specs.Id + "' and CompID=" + chainComp.ID))
                                        {
                                            var newvalue = new Luck.Garvetra.Domain.Entities.GoodsSpecsValue();
                                            newvalue.InjectFrom(value);
                                            // Spec values are read by the template key id and
                                            // linked to the new key through newgoodspecs.Id.
                                            newvalue.Id = value.Id + item.ID;
                                            newvalue.CompID = item.ID;
                                            newvalue.CreateUid = Admin.Id;
                                            newvalue.SpecsId = newgoodspecs.Id;
                                            connection.Execute(SqlDbTool.GetInsertSql(newvalue, "tbl_goods_specs_value", "*"), null, transaction, null, null);
                                        }
                                    }
                                }


                            }


                            //商品单位
                            foreach (var goods_Unit_Log in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.VIPGoodsUnitLog>("select * from tbl_goods_unit_log where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Unit rows get fresh ids. UnitID keeps the template row's own id
                                // without the suffix.
                                var newunitlog = new Luck.Garvetra.Domain.Entities.VIPGoodsUnitLog()
                                {
                                    Id = IdWorker.Current.nextId().ToLong(),
                                    UnitID = goods_Unit_Log.Id,
                                    UnitName = goods_Unit_Log.UnitName,
                                    CompID = item.ID,
                                    IsDelete = 0,
                                    IsEnable = goods_Unit_Log.IsEnable,
                                    CreateUid = Admin.Id,
                                    CreateTime = shopInfo.CreateTime,
                                    Sort = goods_Unit_Log.Sort,
                                    IsSystem = goods_Unit_Log.IsSystem
                                };
                                // Each unit row waits one millisecond before its insert, so N unit
                                // rows add at least N milliseconds while the transaction stays
                                // open.
                                Thread.Sleep(1);
                                //执行插入
                                connection.Execute(SqlDbTool.GetInsertSql(newunitlog, "tbl_goods_unit_log", "*"), null, transaction, null, null);
                            }


                            //套餐
                            foreach (var combo in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ComboInfo>("select * from tbl_combo where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Combos are copied field by field. For example, combo "4" in
                                // account 57 becomes "457". Its detail rows are read by the
                                // template combo id.
                                var newcombo = new Luck.Garvetra.Domain.Entities.ComboInfo();
                                newcombo.Id = combo.Id + item.ID;
                                newcombo.ComboCode = combo.ComboCode;
                                newcombo.ComboName = combo.ComboName;
                                newcombo.ComboType = combo.ComboType;
                                newcombo.Number = combo.Number;
                                newcombo.Price = combo.Price;
                                newcombo.IsPoint = combo.IsPoint;
                                newcombo.PointType = combo.PointType;
                                newcombo.IsDiscount = combo.IsDiscount;
                                newcombo.MinDiscount = combo.MinDiscount;
                                // A blank combo detail is stored as an empty JSON array.
                                newcombo.ComboDetail = string.IsNullOrWhiteSpace(combo.ComboDetail) ? "[]" : combo.ComboDetail;
                                newcombo.Remark = combo.Remark;
                                newcombo.Images = combo.Images;
                                newcombo.CompID = item.ID;
                                newcombo.ShopID = shopInfo.Id;
                                newcombo.CreateUid = Admin.Id;
                                newcombo.CreateTime = shopInfo.CreateTime;
                                //执行插入
                                connection.Execute(SqlDbTool.GetInsertSql(newcombo, "tbl_combo", "*"), null, transaction, null, null);

                                //套餐详情
                                foreach (var comboDetail in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ComboGoodsDetail>("select * from tbl_combo_detail where ComboId='" + combo.Id + "' and CompID=" + chainComp.ID))
                                {
                                    var newcomboDetail = new Luck.Garvetra.Domain.Entities.ComboGoodsDetail();
                                    newcomboDetail.Id = comboDetail.Id + item.ID;
                                    // Details point to the new combo through newcombo.Id.
                                    newcomboDetail.ComboID = newcombo.Id;
                                    newcomboDetail.CompID = item.ID;
                                    newcomboDetail.ShopID = shopInfo.Id;
                                    newcomboDetail.GoodsCode = comboDetail.GoodsCode;
                                    newcomboDetail.GoodsName = comboDetail.GoodsName;
                                    // GoodsID gets the suffix so it points to the copied goods.
                                    // This only resolves when that goods item was copied above.
                                    newcomboDetail.GoodsID = comboDetail.GoodsID + item.ID;
                                    newcomboDetail.Qty = comboDetail.Qty;
                                    newcomboDetail.GoodsType = comboDetail.GoodsType;
                                    //执行插入
                                    connection.Execute(SqlDbTool.GetInsertSql(newcomboDetail, "tbl_combo_detail", "*"), null, transaction, null, null);
                                }
                            }

                            //次卡consume
                            foreach (var combo in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.CountComboInfo>("select * from tbl_count_combo where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Count combos follow the same pattern as combos. The id gets the
                                // suffix, and the detail rows are read by the template combo id
                                // and linked to newcombo.Id.
                                var newcombo = new Luck.Garvetra.Domain.Entities.CountComboInfo();
                                newcombo.Id = combo.Id + item.ID;
                                newcombo.ComboCode = combo.ComboCode;
                                newcombo.ComboName = combo.ComboName;
                                newcombo.ComboImg = combo.ComboImg;
                                newcombo.Number = combo.Number;
                                newcombo.Price = combo.Price;
                                newcombo.IsPoint = combo.IsPoint;
                                newcombo.PointType = combo.PointType;
                                newcombo.TotalNum = combo.TotalNum;
                                newcombo.IsDelete = 0;
                                newcombo.IsEnable = combo.IsEnable;
                                newcombo.Remark = combo.Remark;
                                newcombo.CompID = item.ID;
                                newcombo.ShopID = shopInfo.Id;
                                newcombo.CreateUid = Admin.Id;
                                newcombo.CreateTime = shopInfo.CreateTime;

                                //执行插入
                                connection.Execute(SqlDbTool.GetInsertSql(newcombo, "tbl_count_combo", "*"), null, transaction, null, null);

                                //次卡详情
                                foreach (var comboDetail in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.CountComboDetail>("select * from tbl_count_combo_detail where ComboID='" + combo.Id + "' and CompID=" + chainComp.ID))
                                {
                                    var newcomboDetail = new Luck.Garvetra.Domain.Entities.CountComboDetail();
                                    newcomboDetail.Id = comboDetail.Id + item.ID;
                                    newcomboDetail.ComboID = newcombo.Id;
                                    newcomboDetail.CompID = item.ID;
                                    newcomboDetail.ShopID = shopInfo.Id;
                                    newcomboDetail.EffectiveValue = comboDetail.EffectiveValue;
                                    newcomboDetail.EffectiveType = comboDetail.EffectiveType;
                                    // GoodsID gets the suffix, as in the combo details above, so
                                    // it points to the copied goods.
                                    newcomboDetail.GoodsID = comboDetail.GoodsID + item.ID;
                                    newcomboDetail.Qty = comboDetail.Qty;

                                    //执行插入
                                    connection.Execute(SqlDbTool.GetInsertSql(newcomboDetail, "tbl_count_combo_detail", "*"), null, transaction, null, null);
                                }
                            }

                            //员工分类
                            foreach (var staffclass in chainDapperHelper.Instance.Get<StaffClass>("select * from tbl_staff_class where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Staff classes get suffixed ids. Staff are then read per template
                                // class and linked to newclass.Id.
                                var newclass = new StaffClass();
                                newclass.Id = staffclass.Id + item.ID;
                                newclass.ClassName = staffclass.ClassName;
                                newclass.CreateTime = shopInfo.CreateTime;
                                newclass.IsDelete = 0;
                                newclass.CreateUid = Admin.Id;
                                newclass.CompID = item.ID;
                                newclass.Remark = staffclass.Remark;
                                // The template's default class name is renamed for the new
                                // account.
                                if (newclass.ClassName == "默认分类")
                                {
                                    newclass.ClassName = "默认部门";
                                }
                                connection.Execute(SqlDbTool.GetInsertSql(newclass, "tbl_staff_class", "*"), null, transaction, null, null);

                                //员工
                                foreach (var staff in chainDapperHelper.Instance.Get<StaffInfo>("select * from tbl_staff where ClassID='" + staffclass.Id + "' and CompID=" + chainComp.ID))
                                {
                                    // The staff query has no IsDelete filter, so every template
                                    // staff row in the class is copied. IsDelete itself is not set
                                    // from the template row.
                                    var newstaff = new StaffInfo();
                                    newstaff.Id = staff.Id + item.ID;
                                    newstaff.StaffName = staff.StaffName;
                                    newstaff.Mobile = staff.Mobile;
                                    newstaff.ShopID = shopInfo.Id;
                                    newstaff.ClassID = newclass.Id;
                                    newstaff.Address = staff.Address;
                                    newstaff.IsCount = staff.IsCount;
                                    newstaff.IsPay = staff.IsPay;
                                    newstaff.IsReg = staff.IsReg;
                                    newstaff.IsSales = staff.IsSales;
                                    newstaff.IsCombo = staff.IsCombo;
                                    newstaff.IsOils = staff.IsOils;
                                    newstaff.Sex = staff.Sex;
                                    // AscriptionUserID is copied unchanged, without the suffix.
                                    // Only the staff member with the admin name is relinked below.
                                    newstaff.AscriptionUserID = staff.AscriptionUserID;
                                    newstaff.AutomaticCommissionType = staff.AutomaticCommissionType;
                                    newstaff.Described = staff.Described;
                                    newstaff.CompID = item.ID;
                                    newstaff.CreateTime = shopInfo.CreateTime;
                                    newstaff.CreateUid = Admin.Id;
                                    // The staff member with the admin name is linked to the new
                                    // admin user.
                                    if (newstaff.StaffName == "管理员")
                                    {
                                        newstaff.AscriptionUserID = Admin.Id;
                                    }
                                    connection.Execute(SqlDbTool.GetInsertSql(newstaff, "tbl_staff", "*"), null, transaction, null, null);

                                    //主账户员工
                                    foreach (var staffmaster in chainDapperHelper.Instance.Get<StaffMaster>("select * from tbl_staff_master where IsDelete=0 and StaffId='" + staff.Id + "' and CompID=" + chainComp.ID))
                                    {
                                        // The staff-to-master link always points to the new admin,
                                        // whichever master it had in the template.
                                        var newstaffmaster = new Luck.Garvetra.Domain.StaffMaster();
                                        // Staff-master links get fresh ids and keep only the
                                        // template's Role.
                                        newstaffmaster.Id = IdWorker.Current.nextId();
                                        newstaffmaster.CompID = item.ID;
                                        newstaffmaster.ShopID = shopInfo.Id;
                                        newstaffmaster.MasterId = Admin.Id;
                                        newstaffmaster.Role = staffmaster.Role;
                                        newstaffmaster.StaffId = newstaff.Id; ;
                                        newstaffmaster.IsDelete = 0;
                                        newstaffmaster.CreateTime = shopInfo.CreateTime;
                                        connection.Execute(SqlDbTool.GetInsertSql(newstaffmaster, "tbl_staff_master", "*"), null, transaction, null, null);
                                    }
                                }
                            }

                            //员工提成
                            foreach (var staffcommission in chainDapperHelper.Instance.Get<StaffCommissionPlan>("select * from tbl_staff_commission_plan where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Commission plans keep every amount, unit and mode field. Only
                                // their links to goods, goods classes, staff classes and levels
                                // are rewritten.
                                var newstaffplan = new Luck.Garvetra.Domain.Entities.StaffCommissionPlan();
                                newstaffplan.Id = staffcommission.Id + item.ID;
                                newstaffplan.ComissionModel = staffcommission.ComissionModel;
                                // Blank links are stored as null. GoodsClassID is stored as an
                                // empty string instead. A link that is present gets the suffix.
                                newstaffplan.GoodsID = string.IsNullOrWhiteSpace(staffcommission.GoodsID) ? null : staffcommission.GoodsID + item.ID;
                                newstaffplan.StaffClassID = string.IsNullOrWhiteSpace(staffcommission.StaffClassID) ? null : staffcommission.StaffClassID + item.ID;
                                newstaffplan.MemLevelID = string.IsNullOrWhiteSpace(staffcommission.MemLevelID) ? null : staffcommission.MemLevelID + item.ID;
                                newstaffplan.Money = staffcommission.Money;
                                newstaffplan.Point = staffcommission.Point;
                                newstaffplan.Other = staffcommission.Other;
                                newstaffplan.MoneyUnit = staffcommission.MoneyUnit;
                                newstaffplan.PointUnit = staffcommission.PointUnit;
                                newstaffplan.OtherUnit = staffcommission.OtherUnit;
                                newstaffplan.Project = staffcommission.Project;
                                newstaffplan.ProjectUnit = staffcommission.ProjectUnit;
                                newstaffplan.ComissionType = staffcommission.ComissionType;
                                newstaffplan.Remark = staffcommission.Remark;
                                newstaffplan.GoodsClassID = string.IsNullOrWhiteSpace(staffcommission.GoodsClassID) ? "" : staffcommission.GoodsClassID + item.ID;
                                newstaffplan.AssignComissionType = staffcommission.AssignComissionType;
                                newstaffplan.AssignMoney = staffcommission.AssignMoney;
                                newstaffplan.AssignPoint = staffcommission.AssignPoint;
                                newstaffplan.AssignOther = staffcommission.AssignOther;
                                newstaffplan.AssignMoneyUnit = staffcommission.AssignMoneyUnit;
                                newstaffplan.AssignPointUnit = staffcommission.AssignPointUnit;
                                newstaffplan.AssignOtherUnit = staffcommission.AssignOtherUnit;
                                newstaffplan.AssignProject = staffcommission.AssignProject;
                                newstaffplan.AssignProjectUnit = staffcommission.AssignProjectUnit;
                                newstaffplan.ComissionBase = staffcommission.ComissionBase;
                                newstaffplan.DeductCosts = staffcommission.DeductCosts;
                                newstaffplan.DeductCostsUnit = staffcommission.DeductCostsUnit;
                                newstaffplan.AssignComissionBase = staffcommission.AssignComissionBase;
                                newstaffplan.AssignDeductCosts = staffcommission.AssignDeductCosts;
                                newstaffplan.AssignDeductCostsUnit = staffcommission.AssignDeductCostsUnit;
                                newstaffplan.IsDelete = 0;
                                newstaffplan.CreateTime = shopInfo.CreateTime;
                                newstaffplan.CreateUid = Admin.Id;
                                // A template ShopID is kept as it is, without the suffix. Only a
                                // blank one becomes the main shop.
                                newstaffplan.ShopID = string.IsNullOrWhiteSpace(staffcommission.ShopID) ? shopInfo.Id : staffcommission.ShopID;
                                newstaffplan.CompID = item.ID;
                                connection.Execute(SqlDbTool.GetInsertSql(newstaffplan, "tbl_staff_commission_plan", "*"), null, transaction, null, null);
                            }
                            //预约排班
                            foreach (var shift in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ReservationSchedulingShift>("select * from tbl_reservation_scheduling_shift where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Shifts get suffixed ids, so the weekday shift ids in the groups
                                // below still point to them.
                                var newshift = new Luck.Garvetra.Domain.Entities.ReservationSchedulingShift();
                                newshift.Id = shift.Id + item.ID;
                                newshift.ShiftName = shift.ShiftName;
                                newshift.TimeSlot = shift.TimeSlot;
                                newshift.IsDelete = 0;
                                newshift.CreateTime = shopInfo.CreateTime;
                                newshift.CreateUid = Admin.Id;
                                newshift.ShopID = shopInfo.Id;
                                newshift.CompID = item.ID;
                                connection.Execute(SqlDbTool.GetInsertSql(newshift, "tbl_reservation_scheduling_shift", "*"), null, transaction, null, null);
                            }
                            foreach (var group in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ReservationSchedulingGroup>("select * from tbl_reservation_scheduling_group where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                // Group ids get the suffix, so the staff scheduling rows below
                                // find them through GroupID.
                                var newgroup = new Luck.Garvetra.Domain.Entities.ReservationSchedulingGroup();
                                newgroup.Id = group.Id + item.ID;
                                newgroup.GroupName = group.GroupName;
                                // Each weekday shift id gets the suffix so it matches the copied
                                // shifts. A blank day stays empty.
                                newgroup.MondayTSID = string.IsNullOrWhiteSpace(group.MondayTSID) ? string.Empty : group.MondayTSID + item.ID;
                                newgroup.MondayTSName = group.MondayTSName;
                                newgroup.TuesdayTSID = string.IsNullOrWhiteSpace(group.TuesdayTSID) ? string.Empty : group.TuesdayTSID + item.ID;
                                newgroup.TuesdayTSName = group.TuesdayTSName;
                                newgroup.WednesdayTSID = string.IsNullOrWhiteSpace(group.WednesdayTSID) ? string.Empty : group.WednesdayTSID + item.ID;
                                newgroup.WednesdayTSName = group.WednesdayTSName;
                                newgroup.ThursdayTSID = string.IsNullOrWhiteSpace(group.ThursdayTSID) ? string.Empty : group.ThursdayTSID + item.ID;
                                newgroup.ThursdayTSName = group.ThursdayTSName;
                                newgroup.FridayTSID = string.IsNullOrWhiteSpace(group.FridayTSID) ? string.Empty : group.FridayTSID + item.ID;
                                newgroup.FridayTSName = group.FridayTSName;
                                newgroup.SaturdayTSID = string.IsNullOrWhiteSpace(group.SaturdayTSID) ? string.Empty : group.SaturdayTSID + item.ID;
                                newgroup.SaturdayTSName = group.SaturdayTSName;
                                newgroup.SundayTSID = string.IsNullOrWhiteSpace(group.SundayTSID) ? string.Empty : group.SundayTSID + item.ID;
                                newgroup.SundayTSName = group.SundayTSName;
                                newgroup.IsDelete = 0;
                                newgroup.CreateTime = shopInfo.CreateTime;
                                newgroup.CreateUid = Admin.Id;
                                newgroup.ShopID = shopInfo.Id;
                                newgroup.CompID = item.ID;
                                connection.Execute(SqlDbTool.GetInsertSql(newgroup, "tbl_reservation_scheduling_group", "*"), null, transaction, null, null);
                            }
                            // These rows have no IsDelete filter, so deleted template rows are
                            // copied too.
                            foreach (var staff in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ReservationStaffScheduling>("select * from tbl_reservation_staff_scheduling where CompID=" + chainComp.ID))
                            {
                                var newstaff = new Luck.Garvetra.Domain.Entities.ReservationStaffScheduling();
                                newstaff.Id = staff.Id + item.ID;
                                // StaffID and GroupID get the suffix to match the copied staff and
                                // groups. A blank value becomes just the account ID.
                                newstaff.StaffID = staff.StaffID + item.ID;
                                newstaff.GroupID = staff.GroupID + item.ID;
                                newstaff.CompID = item.ID;
                                connection.Execute(SqlDbTool.GetInsertSql(newstaff, "tbl_reservation_staff_scheduling", "*"), null, transaction, null, null);
                            }
                            foreach (var technician in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ReservationTechnician>("select * from tbl_reservation_technician where CompID=" + chainComp.ID))
                            {
                                // Technicians are read with no IsDelete filter, and IsDelete is
                                // carried over. A deleted template technician therefore stays
                                // deleted in the new account.
                                var newtechnician = new Luck.Garvetra.Domain.Entities.ReservationTechnician();
                                newtechnician.Id = technician.Id + item.ID;
                                newtechnician.CompID = item.ID;
                                newtechnician.Avatar = technician.Avatar;
                                newtechnician.Content = technician.Content;
                                // CreateTime comes from the template technician, unlike most
                                // copied rows, which take the new shop's creation time.
                                newtechnician.CreateTime = technician.CreateTime;
                                newtechnician.CreateUid = Admin.Id;
                                newtechnician.IsDelete = technician.IsDelete;
                                newtechnician.NickName = technician.NickName;
                                // Each comma-separated project id gets the suffix, so it points
                                // to the copied item. For example, "5,6" with ID 57 becomes
                                // "557,657".
                                newtechnician.Projects = technician.Projects?.Replace(",", item.ID + ",") + item.ID;
                                newtechnician.ShopID = shopInfo.Id;
                                newtechnician.StaffID = technician.StaffID + item.ID;
                                newtechnician.Summary = technician.Summary;
                                newtechnician.TechnicianState = technician.TechnicianState;
                                newtechnician.TechnicianTitle = technician.TechnicianTitle;
                                connection.Execute(SqlDbTool.GetInsertSql(newtechnician, "tbl_reservation_technician", "*"), null, transaction, null, null);
                            }

                            //转移场地设置
                            var venueSetting = chainDapperHelper.Instance.Single<VenueSetting>("select * from tbl_venue_setting where CompID=" + chainComp.ID + " and ShopID='" + chainComp.ID + "'");
                            // The template's venue setting is read with ShopID equal to the
                            // template account ID, in line with the rule that a main shop's id is
                            // its account ID. Only the listed switches and minute values carry
                            // over, and the new row gets a fresh id.
                            var newVenueSetting = new VenueSetting()
                            {
                                Id = IdWorker.Current.nextId(),
                                IsOpenNotice = venueSetting.IsOpenNotice,
                                RrueMin = venueSetting.RrueMin,
                                BackMin = venueSetting.BackMin,
                                IsFirstPay = venueSetting.IsFirstPay,
                                IsContain = venueSetting.IsContain,
                                IsAutoOpen = venueSetting.IsAutoOpen,
                                IsAutoClose = venueSetting.IsAutoClose,
                                CloseDelayTime = venueSetting.CloseDelayTime,
                                CompID = item.ID,
                                ShopID = shopInfo.Id
                            };
                            connection.Execute(SqlDbTool.GetInsertSql(newVenueSetting, "tbl_venue_setting", "*"), null, transaction, null, null);



                            // Venue time rules get suffixed ids, so each venue's RuleID below
                            // points to one of them.
                            foreach (var venueTime in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.VenueTimeRule>("select * from tbl_venue_time_rule where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                var newVenueTime = new Luck.Garvetra.Domain.Entities.VenueTimeRule();
                                newVenueTime.Id = venueTime.Id + item.ID;
                                newVenueTime.Title = venueTime.Title;
                                newVenueTime.StartMinutes = venueTime.StartMinutes;
                                newVenueTime.MinCalculateMinutes = venueTime.MinCalculateMinutes;
                                newVenueTime.Price = venueTime.Price;
                                newVenueTime.Specials = venueTime.Specials;
                                newVenueTime.PointWay = venueTime.PointWay;
                                newVenueTime.WithPointValue = venueTime.WithPointValue;
                                newVenueTime.SpecialTimeSlot = venueTime.SpecialTimeSlot;
                                newVenueTime.LimitMinAmount = venueTime.LimitMinAmount;
                                newVenueTime.LimitMaxAmount = venueTime.LimitMaxAmount;
                                newVenueTime.LimitMinMemberAmount = venueTime.LimitMinMemberAmount;
                                newVenueTime.LimitMaxMemberAmount = venueTime.LimitMaxMemberAmount;
                                newVenueTime.CompID = item.ID;
                                newVenueTime.IsDelete = 0;
                                newVenueTime.CreateTime = shopInfo.CreateTime;
                                newVenueTime.CreateUid = Admin.Id;
                                newVenueTime.ShopID = shopInfo.Id;
                                connection.Execute(SqlDbTool.GetInsertSql(newVenueTime, "tbl_venue_time_rule", "*"), null, transaction, null, null);

                            }


                            // Regions are copied first. The venues in each region are then read by
                            // the template region id and linked to newVenueRegion.Id.
                            foreach (var venueRegion in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.VenueRegion>("select * from tbl_venue_region where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                var newVenueRegion = new Luck.Garvetra.Domain.Entities.VenueRegion();
                                newVenueRegion.Id = venueRegion.Id + item.ID;
                                newVenueRegion.RegionName = venueRegion.RegionName;
                                newVenueRegion.CompID = item.ID;
                                newVenueRegion.IsDelete = 0;
                                newVenueRegion.CreateTime = shopInfo.CreateTime;
                                newVenueRegion.CreateUid = Admin.Id;
                                newVenueRegion.ShopID = shopInfo.Id;
                                connection.Execute(SqlDbTool.GetInsertSql(newVenueRegion, "tbl_venue_region", "*"), null, transaction, null, null);

                                foreach (var venue in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.VenueInfo>("select * from tbl_venue where IsDelete=0 and RegionID='" + venueRegion.Id + "' and CompID=" + chainComp.ID))
                                {
                                    var newVenue = new Luck.Garvetra.Domain.Entities.VenueInfo();
                                    newVenue.Id = venue.Id + item.ID;
                                    newVenue.VenueName = venue.VenueName;
                                    // Every copied venue starts with status 1, whatever its status
                                    // in the template.
                                    newVenue.VenueStatus = 1;
                                    // RuleID gets the suffix so it points to the copied venue time
                                    // rule.
                                    newVenue.RuleID = venue.RuleID + item.ID;
                                    newVenue.RegionID = newVenueRegion.Id;
                                    newVenue.Cost = venue.Cost;
                                    newVenue.CompID = item.ID;
                                    newVenue.IsDelete = 0;
                                    newVenue.CreateTime = shopInfo.CreateTime;
                                    newVenue.CreateUid = Admin.Id;
                                    newVenue.ShopID = shopInfo.Id;
                                    connection.Execute(SqlDbTool.GetInsertSql(newVenue, "tbl_venue", "*"), null, transaction, null, null);
                                }
                            }

                            foreach (var venueCombo in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.VenueCombo>("select * from tbl_venue_combo where IsDelete=0 and CompID=" + chainComp.ID))
                            {

                                string newRegionIds = string.Empty;
                                // Each comma-separated id gets the suffix and the trailing comma
                                // is trimmed. For example, "5,6" with ID 57 becomes "557,657".
                                foreach (var o in venueCombo.RegionId.Split(',').ToArray())
                                {
                                    // The loop runs over every piece of RegionId, including empty
                                    // ones. An empty RegionId therefore becomes just the account
                                    // ID after the trim: "" gives "57," and then "57".
                                    newRegionIds += o + item.ID.ToString() + ",";
                                }
                                string newVenueIds = string.Empty;
                                foreach (var o in venueCombo.VenueIds.Split(',').ToArray())
                                {
                                    newVenueIds += o + item.ID.ToString() + ",";
                                }
                                var newVenueCombo = new Luck.Garvetra.Domain.Entities.VenueCombo();
                                newVenueCombo.Id = venueCombo.Id + item.ID;
                                newVenueCombo.ActName = venueCombo.ActName;
                                newVenueCombo.ValidType = venueCombo.ValidType;
                                newVenueCombo.ValidStartTime = venueCombo.ValidStartTime;
                                newVenueCombo.ValidEndTime = venueCombo.ValidEndTime;
                                newVenueCombo.ValidDays = venueCombo.ValidDays;
                                newVenueCombo.RegionId = newRegionIds.TrimEnd(',');
                                newVenueCombo.VenueIds = newVenueIds.TrimEnd(',');
                                newVenueCombo.Price = venueCombo.Price;
                                newVenueCombo.MemPrice = venueCombo.MemPrice;
                                newVenueCombo.UseTime = venueCombo.UseTime;
                                newVenueCombo.CompID = item.ID;
                                newVenueCombo.IsDelete = 0;
                                newVenueCombo.CreateTime = shopInfo.CreateTime;
                                newVenueCombo.CreateUid = Admin.Id;
                                newVenueCombo.ShopID = shopInfo.Id;
                                newVenueCombo.DeleteTime = 0;
                                newVenueCombo.ModifyTime = 0;
                                // This call passes false as the extra insert flag. The same is
                                // done for activities and roles below.
                                connection.Execute(SqlDbTool.GetInsertSql(newVenueCombo, "tbl_venue_combo", "*", false), null, transaction, null, null);
                            }

                            // 房包初始化数据
                            foreach (var regionInfo in chainDapperHelper.Instance.Get<RoomRegion>("select * from tbl_room_region where IsDelete = 0 and CompID = " + chainComp.ID))
                            {
                                // Room regions and rooms follow the venue pattern. The region id
                                // gets the suffix, rooms are read by the template region id and
                                // linked to the new region, and room status is reset to 1.
                                var newRoomRegion = new RoomRegion();
                                newRoomRegion.Id = regionInfo.Id + item.ID;
                                newRoomRegion.RegionName = regionInfo.RegionName;
                                newRoomRegion.CompID = item.ID;
                                newRoomRegion.IsDelete = 0;
                                newRoomRegion.CreateTime = shopInfo.CreateTime;
                                newRoomRegion.CreateUid = Admin.Id;
                                newRoomRegion.ShopID = shopInfo.Id;
                                connection.Execute(SqlDbTool.GetInsertSql(newRoomRegion, "tbl_room_region", "*"), null, transaction, null, null);

                                foreach (var room in chainDapperHelper.Instance.Get<RoomInfo>("select * from tbl_room where IsDelete = 0 and RegionID='" + regionInfo.Id + "' and CompID = " + chainComp.ID))
                                {
                                    var newRoom = new RoomInfo();
                                    newRoom.Id = room.Id + item.ID;
                                    newRoom.RoomName = room.RoomName;
                                    newRoom.RoomStatus = 1;
                                    newRoom.RegionID = newRoomRegion.Id;
                                    newRoom.CompID = item.ID;
                                    newRoom.IsDelete = 0;
                                    newRoom.CreateTime = shopInfo.CreateTime;
                                    newRoom.CreateUid = Admin.Id;
                                    newRoom.ShopID = shopInfo.Id;
                                    connection.Execute(SqlDbTool.GetInsertSql(newRoom, "tbl_room", "*"), null, transaction, null, null);
                                }
                            }

                            // 新棋牌房包初始化数据
                            if (chainComp.CompCode == "mrsjqpcs")
                            {
                                // This block runs only for the chess-room template. Charge rules
                                // are read with compId compared as text, which matches the text
                                // compId stored on the copies.
                                foreach (var chainComData in chainDapperHelper.Instance.Get<RoomChargeRule>("select * from tbl_new_room_charge_rule where is_delete=0 and compId='" + chainComp.ID + "'"))
                                {
                                    var chainOldData = new RoomChargeRule();
                                    // The rule id and rule_id both get the suffix. compId is
                                    // stored as text.
                                    chainOldData.id = chainComData.id + item.ID;
                                    chainOldData.rule_name = chainComData.rule_name;
                                    chainOldData.is_member_point = chainComData.is_member_point;
                                    chainOldData.is_activity = chainComData.is_activity;
                                    chainOldData.is_member_price = chainComData.is_member_price;
                                    chainOldData.start_minute = chainComData.start_minute;
                                    chainOldData.start_money = chainComData.start_money;
                                    chainOldData.member_money = chainComData.member_money;
                                    chainOldData.open_reminder = chainComData.open_reminder;
                                    chainOldData.reminder_minute = chainComData.reminder_minute;
                                    chainOldData.charge_type = chainComData.charge_type;
                                    chainOldData.multi_time_type = chainComData.multi_time_type;
                                    chainOldData.charge_exceed_type = chainComData.charge_exceed_type;
                                    chainOldData.charge_exceed_interval_start = chainComData.charge_exceed_interval_start;
                                    chainOldData.charge_exceed_interval_to = chainComData.charge_exceed_interval_to;
                                    chainOldData.charge_exceed_interval_end = chainComData.charge_exceed_interval_end;
                                    chainOldData.charge_cross_type = chainComData.charge_cross_type;
                                    chainOldData.charge_minute = chainComData.charge_minute;
                                    chainOldData.charge_money = chainComData.charge_money;
                                    chainOldData.charge_member_money = chainComData.charge_member_money;
                                    // rule_id gets the suffix like id. The area rows below point
                                    // to these same suffixed values through default_rule_id,
                                    // more_rules and the area-rule link.
                                    chainOldData.rule_id = chainComData.rule_id + item.ID;
                                    chainOldData.compId = item.ID.ToString();
                                    chainOldData.is_delete = 0;
                                    chainOldData.create_time = shopInfo.CreateTime;
                                    chainOldData.create_uid = Admin.Id;
                                    chainOldData.shop_id = shopInfo.Id;
                                    chainOldData.revision = chainComData.revision;
                                    // Each member level id inside the JSON gets the suffix, so the
                                    // prices stay linked to the copied levels. For example, level
                                    // "3" becomes "357". A null, empty or "[]" value is stored as
                                    // "[]".
                                    if (!string.IsNullOrEmpty(chainComData.level_money) && chainComData.level_money != "[]")
                                    {
                                        // Level money is rebuilt entry by entry, keeping only
                                        // level and money. For example, an entry with level "3" in
                                        // account 57 is written with level "357".
                                        List<RoomChargeRuleLevelMoney> _memberLevel = new List<RoomChargeRuleLevelMoney>();
                                        List<RoomChargeRuleLevelMoney> level_money = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RoomChargeRuleLevelMoney>>(chainComData.level_money);
                                        foreach (var x in level_money)
                                        {
                                            var _member_money = new RoomChargeRuleLevelMoney();
                                            _member_money.level = x.level + item.ID;
                                            _member_money.money = x.money;
                                            _memberLevel.Add(_member_money);
                                        }
                                        chainOldData.level_money = Newtonsoft.Json.JsonConvert.SerializeObject(_memberLevel);
                                    }
                                    else
                                    {
                                        chainOldData.level_money = "[]";
                                    }
                                    // charge_level_money is rebuilt the same way as level_money,
                                    // with the same "[]" default.
                                    if (!string.IsNullOrEmpty(chainComData.charge_level_money) && chainComData.charge_level_money != "[]")
                                    {
                                        List<RoomChargeRuleLevelMoney> charge_memberLevel = new List<RoomChargeRuleLevelMoney>();
                                        List<RoomChargeRuleLevelMoney> charge_member_money = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RoomChargeRuleLevelMoney>>(chainComData.charge_level_money);
                                        foreach (var x in charge_member_money)
                                        {
                                            var _charge_member_money = new RoomChargeRuleLevelMoney();
                                            _charge_member_money.level = x.level + item.ID;
                                            _charge_member_money.money = x.money;
                                            charge_memberLevel.Add(_charge_member_money);
                                        }
                                        chainOldData.charge_level_money = Newtonsoft.Json.JsonConvert.SerializeObject(charge_memberLevel);
                                    }
                                    else
                                    {
                                        chainOldData.charge_level_money = "[]";
                                    }
                                    // charge_rule has a different JSON shape for each charge_type
                                    // from 1 to 4. Each shape is rebuilt so its nested member
                                    // level ids get the suffix. Any other type leaves charge_rule
                                    // unset on the new row.
                                    if (!string.IsNullOrEmpty(chainComData.charge_rule))
                                    {
                                        // Type 1 keeps money, member money and the rebuilt member
                                        // level list.
                                        if (chainComData.charge_type == 1)
                                        {
                                            RoomChargeRuleTypeDto _charge_rule_type_dot = new RoomChargeRuleTypeDto();
                                            List<RoomChargeRuleLevelMoney> memberLevel = new List<RoomChargeRuleLevelMoney>();
                                            RoomChargeRuleTypeDto charge_rule = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomChargeRuleTypeDto>(chainComData.charge_rule);
                                            if (charge_rule.memberLevel != null && charge_rule.memberLevel.Any())
                                            {
                                                foreach (var x in charge_rule.memberLevel)
                                                {
                                                    var _member_money = new RoomChargeRuleLevelMoney();
                                                    _member_money.level = x.level + item.ID;
                                                    _member_money.money = x.money;
                                                    memberLevel.Add(_member_money);

                                                }
                                            }
                                            // Only these fields are carried into the rebuilt rule.
                                            // Any other JSON properties of the stored rule are
                                            // dropped.
                                            _charge_rule_type_dot.money = charge_rule.money;
                                            _charge_rule_type_dot.memberMoney = charge_rule.memberMoney;
                                            _charge_rule_type_dot.memberLevel = memberLevel;
                                            chainOldData.charge_rule = Newtonsoft.Json.JsonConvert.SerializeObject(_charge_rule_type_dot);
                                        }
                                        else if (chainComData.charge_type == 2)
                                        {
                                            // Type 2 keeps the same fields as type 1, plus hour.
                                            RoomChargeRuleTypeTwoDto charge_rule_type = new RoomChargeRuleTypeTwoDto();
                                            List<RoomChargeRuleLevelMoney> memberLevel = new List<RoomChargeRuleLevelMoney>();
                                            RoomChargeRuleTypeTwoDto charge_rule = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomChargeRuleTypeTwoDto>(chainComData.charge_rule);
                                            if (charge_rule.memberLevel != null && charge_rule.memberLevel.Any())
                                            {
                                                foreach (var x in charge_rule.memberLevel)
                                                {
                                                    var _member_money = new RoomChargeRuleLevelMoney();
                                                    _member_money.level = x.level + item.ID;
                                                    _member_money.money = x.money;
                                                    memberLevel.Add(_member_money);

                                                }
                                            }
                                            charge_rule_type.hour = charge_rule.hour;
                                            charge_rule_type.money = charge_rule.money;
                                            charge_rule_type.memberMoney = charge_rule.memberMoney;
                                            charge_rule_type.memberLevel = memberLevel;
                                            chainOldData.charge_rule = Newtonsoft.Json.JsonConvert.SerializeObject(charge_rule_type);
                                        }
                                        else if (chainComData.charge_type == 3)
                                        {
                                            // Type 3 is a JSON array of time slots. Each slot
                                            // keeps start, end, date text, money and member money,
                                            // plus its own rebuilt level list. A slot with no
                                            // levels gets an empty list.
                                            List<RoomChargeRuleTypeThreeDto> charge_rule_type = new List<RoomChargeRuleTypeThreeDto>();
                                            List<RoomChargeRuleTypeThreeDto> charge_rule = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RoomChargeRuleTypeThreeDto>>(chainComData.charge_rule);
                                            foreach (var y in charge_rule)
                                            {
                                                List<RoomChargeRuleLevelMoney> memberLevel = new List<RoomChargeRuleLevelMoney>();
                                                var chargyRule = new RoomChargeRuleTypeThreeDto();
                                                if (y.memberLevel != null && y.memberLevel.Any())
                                                {
                                                    foreach (var x in y.memberLevel)
                                                    {
                                                        var _member_money = new RoomChargeRuleLevelMoney();
                                                        _member_money.level = x.level + item.ID;
                                                        _member_money.money = x.money;
                                                        memberLevel.Add(_member_money);

                                                    }
                                                }
                                                chargyRule.start = y.start;
                                                chargyRule.end = y.end;
                                                chargyRule.money = y.money;
                                                chargyRule.memberMoney = y.memberMoney;
                                                chargyRule.dateStr = y.dateStr;
                                                chargyRule.memberLevel = memberLevel;
                                                charge_rule_type.Add(chargyRule);
                                            }

                                            chainOldData.charge_rule = Newtonsoft.Json.JsonConvert.SerializeObject(charge_rule_type);
                                        }
                                        else if (chainComData.charge_type == 4)
                                        {
                                            // Type 4 starts from an empty object, so a section
                                            // missing from the template stays missing in the copy.
                                            RoomChargeRuleTypeFourDto charge_rule_type = new RoomChargeRuleTypeFourDto();
                                            RoomChargeRuleTypeFourDto charge_rule = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomChargeRuleTypeFourDto>(chainComData.charge_rule);
                                            // Type 4 holds two optional sections. A section is
                                            // written only when it is present in the source, and
                                            // each nested level list is rebuilt with the suffix.
                                            if (charge_rule.timeQuantumByHour != null)
                                            {
                                                RoomChargeTimeQuantumByHour byHour = new RoomChargeTimeQuantumByHour();
                                                // The exceed settings carry only the three interval
                                                // values.
                                                if (charge_rule.timeQuantumByHour.exceed != null)
                                                {
                                                    var exceed = charge_rule.timeQuantumByHour.exceed;
                                                    var exceed_byHour = new RoomChargeRuleTypeFourHourDto();
                                                    exceed_byHour.chargeExceedIntervalEnd = exceed.chargeExceedIntervalEnd;
                                                    exceed_byHour.chargeExceedIntervalStart = exceed.chargeExceedIntervalStart;
                                                    exceed_byHour.chargeExceedIntervalTo = exceed.chargeExceedIntervalTo;
                                                    byHour.exceed = exceed_byHour;
                                                }
                                                // info is always assigned, so a by-hour section that
                                                // has no info entries gets an empty list.
                                                List<RoomChargeRuleTypeThreeDto> info = new List<RoomChargeRuleTypeThreeDto>();
                                                if (charge_rule.timeQuantumByHour.info != null && charge_rule.timeQuantumByHour.info.Any())
                                                {
                                                    foreach (var x in charge_rule.timeQuantumByHour.info)
                                                    {
                                                        var _info = new RoomChargeRuleTypeThreeDto()
                                                        {
                                                            start = x.start,
                                                            end = x.end,
                                                            dateStr = x.dateStr,
                                                            money = x.money,
                                                            memberMoney = x.memberMoney,
                                                        };
                                                        List<RoomChargeRuleLevelMoney> memberLevel = new List<RoomChargeRuleLevelMoney>();
                                                        if (x.memberLevel != null && x.memberLevel.Any())
                                                        {
                                                            foreach (var y in x.memberLevel)
                                                            {
                                                                var _member_money = new RoomChargeRuleLevelMoney();
                                                                _member_money.level = y.level + item.ID;
                                                                _member_money.money = y.money;
                                                                memberLevel.Add(_member_money);

                                                            }
                                                        }
                                                        _info.memberLevel = memberLevel;
                                                        info.Add(_info);
                                                    }
                                                }
                                                byHour.info = info;
                                                charge_rule_type.timeQuantumByHour = byHour;
                                            }
                                            if (charge_rule.timeQuantumByTimeQuantum != null)
                                            {
                                                // Unlike the by-hour section, info is assigned here
                                                // only when the template has entries. An empty
                                                // template list leaves it unset.
                                                RoomChargeTimeQuantumByTimeQuantum byTimeQuantum = new RoomChargeTimeQuantumByTimeQuantum();
                                                if (charge_rule.timeQuantumByTimeQuantum.info != null && charge_rule.timeQuantumByTimeQuantum.info.Any())
                                                {
                                                    List<RoomChargeRuleTypeFourTimeQuantumDto> info = new List<RoomChargeRuleTypeFourTimeQuantumDto>();
                                                    foreach (var x in charge_rule.timeQuantumByTimeQuantum.info)
                                                    {
                                                        var _info = new RoomChargeRuleTypeFourTimeQuantumDto()
                                                        {
                                                            hour = x.hour,
                                                            start = x.start,
                                                            end = x.end,
                                                            dateStr = x.dateStr,
                                                            money = x.money,
                                                            memberMoney = x.memberMoney,
                                                        };
                                                        List<RoomChargeRuleLevelMoney> memberLevel = new List<RoomChargeRuleLevelMoney>();
                                                        if (x.memberLevel != null && x.memberLevel.Any())
                                                        {
                                                            foreach (var y in x.memberLevel)
                                                            {
                                                                var _member_money = new RoomChargeRuleLevelMoney();
                                                                _member_money.level = y.level + item.ID;
                                                                _member_money.money = y.money;
                                                                memberLevel.Add(_member_money);

                                                            }
                                                        }
                                                        _info.memberLevel = memberLevel;
                                                        info.Add(_info);
                                                    }
                                                    byTimeQuantum.info = info;
                                                }
                                                charge_rule_type.timeQuantumByTimeQuantum = byTimeQuantum;
                                            }
                                            chainOldData.charge_rule = Newtonsoft.Json.JsonConvert.SerializeObject(charge_rule_type);
                                        }
                                    }
                                    // The rule is inserted after all of its JSON fields are
                                    // rebuilt. A parse failure in any of them throws before this
                                    // insert and rolls back the copy.
                                    connection.Execute(SqlDbTool.GetInsertSql(chainOldData, "tbl_new_room_charge_rule", "*"), null, transaction, null, null);
                                }

                                //棋牌区域人
                                foreach (var temp in chainDapperHelper.Instance.Get<RoomRegionNew>("select * from tbl_new_room_area where is_delete=0 and compId='" + chainComp.ID + "'"))
                                {
                                    // Area ids get the suffix. default_rule_id gets it too, so it
                                    // points to a copied charge rule.
                                    var newTemp = new RoomRegionNew();
                                    newTemp.id = temp.id + item.ID;
                                    newTemp.area_name = temp.area_name;
                                    newTemp.default_rule_id = temp.default_rule_id + item.ID;
                                    newTemp.compId = item.ID.ToString();
                                    newTemp.is_delete = 0;
                                    newTemp.create_time = shopInfo.CreateTime;
                                    newTemp.create_uid = Admin.Id;
                                    newTemp.shop_id = shopInfo.Id;
                                    newTemp.revision = temp.revision;
                                    string more_rules = string.Empty;
                                    // Empty segments are kept as empty, so list positions do not
                                    // move. For example, "1,,2" with ID 57 becomes "157,,257" once
                                    // the last comma is cut. A null more_rules throws.
                                    foreach (var more_rule in temp.more_rules.Split(','))
                                    {
                                        if (!string.IsNullOrEmpty(more_rule))
                                        {
                                            more_rules += more_rule + item.ID.ToString() + ",";
                                        }
                                        else
                                        {
                                            more_rules += ",";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(more_rules))
                                    {
                                        // This cuts the final character, which is always the comma
                                        // added by the loop above, since every pass appends
                                        // exactly one comma.
                                        more_rules = more_rules.Substring(0, more_rules.Length - 1);
                                    }
                                    newTemp.more_rules = more_rules;
                                    connection.Execute(SqlDbTool.GetInsertSql(newTemp, "tbl_new_room_area", "*"), null, transaction, null, null);

                                    //棋牌区域规则中间人
                                    foreach (var ra in chainDapperHelper.Instance.Get<RoomAreaRule>("select * from tbl_new_room_area_rule where area_id='" + temp.id + "'"))
                                    {
                                        // Area-rule links are read only by the template area id,
                                        // with no compId filter. Each is rewritten with the new
                                        // area id and a suffixed rule id.
                                        var _ra = new RoomAreaRule()
                                        {
                                            area_id = newTemp.id,
                                            rule_id = ra.rule_id + item.ID
                                        };
                                        connection.Execute(SqlDbTool.GetInsertSql(_ra, "tbl_new_room_area_rule", "*"), null, transaction, null, null);

                                    }

                                    //棋牌房人
                                    foreach (var venue in chainDapperHelper.Instance.Get<RoomInfoNew>("select * from tbl_new_room where is_delete=0 and compId='" + chainComp.ID + "' and area_id='" + temp.id + "'"))
                                    {
                                        // Rooms are read per template area and linked to
                                        // newTemp.id. occupy_timeslot is copied, while room_status
                                        // is reset to 1.
                                        var newVenue = new RoomInfoNew();
                                        newVenue.id = venue.id + item.ID;
                                        newVenue.area_id = newTemp.id;
                                        newVenue.room_name = venue.room_name;
                                        newVenue.room_status = 1;
                                        newVenue.occupy_timeslot = venue.occupy_timeslot;
                                        newVenue.compId = item.ID.ToString();
                                        newVenue.is_delete = 0;
                                        newVenue.create_time = shopInfo.CreateTime;
                                        newVenue.create_uid = Admin.Id;
                                        newVenue.shop_id = shopInfo.Id;
                                        newVenue.revision = venue.revision;
                                        connection.Execute(SqlDbTool.GetInsertSql(newVenue, "tbl_new_room", "*"), null, transaction, null, null);
                                    }
                                }
                            }

                            // 预约初始化数据
                            var reservationSettings = chainDapperHelper.Instance.Single<ReservationSettings>("select * from tbl_reservation_settings where CompID=" + chainComp.ID + " and ShopID='" + chainComp.ID + "'");
                            // This row is optional. It is read by the template's main-shop id, and
                            // nothing is written when it is missing.
                            if (reservationSettings != null)
                            {
                                // Only the listed reservation options carry over. The new row gets
                                // a fresh id and belongs to the main shop.
                                var newReservationSetting = new Luck.Garvetra.Domain.Entities.ReservationSettings();
                                newReservationSetting.Id = IdWorker.Current.nextId();
                                newReservationSetting.WithMostAdvanceDays = reservationSettings.WithMostAdvanceDays;
                                newReservationSetting.WithLeastAdvanceHour = reservationSettings.WithLeastAdvanceHour;
                                newReservationSetting.WithMostTimes = reservationSettings.WithMostTimes;
                                newReservationSetting.IsAllowCancelAfterPay = reservationSettings.IsAllowCancelAfterPay;
                                newReservationSetting.HowHoursCancelReservation = reservationSettings.HowHoursCancelReservation;
                                newReservationSetting.IsPayOther = reservationSettings.IsPayOther;
                                newReservationSetting.IsPayMoney = reservationSettings.IsPayMoney;
                                newReservationSetting.IsPayCash = reservationSettings.IsPayCash;
                                newReservationSetting.WithAdvanceMinuteToRemind = reservationSettings.WithAdvanceMinuteToRemind;
                                newReservationSetting.IsWeChatPush = reservationSettings.IsWeChatPush;
                                newReservationSetting.IsSmsPush = reservationSettings.IsSmsPush;
                                newReservationSetting.IsStaffAppointment = reservationSettings.IsStaffAppointment;
                                newReservationSetting.StaffAppellation = reservationSettings.StaffAppellation;
                                newReservationSetting.ReservationTime = reservationSettings.ReservationTime;
                                newReservationSetting.NoReservationTime = reservationSettings.NoReservationTime;
                                newReservationSetting.TypesettingStyle = reservationSettings.TypesettingStyle;
                                newReservationSetting.IsSuccessRemind = reservationSettings.IsSuccessRemind;
                                newReservationSetting.IsToPointRemind = reservationSettings.IsToPointRemind;
                                newReservationSetting.IsOrderNotice = reservationSettings.IsOrderNotice;
                                newReservationSetting.IsShopSmsRemind = reservationSettings.IsShopSmsRemind;
                                newReservationSetting.RemindPhone = reservationSettings.RemindPhone;
                                newReservationSetting.IsCloudPrint = reservationSettings.IsCloudPrint;
                                // The cloud print device is not carried over.
                                newReservationSetting.EquipmentID = "";
                                newReservationSetting.IsAllowNoProject = reservationSettings.IsAllowNoProject;
                                newReservationSetting.TimeInterval = reservationSettings.TimeInterval;
                                newReservationSetting.AvailableTimes = reservationSettings.AvailableTimes;
                                newReservationSetting.Banner = reservationSettings.Banner;
                                newReservationSetting.IsSecondaryCard = reservationSettings.IsSecondaryCard;
                                newReservationSetting.IsArrivalStopPay = reservationSettings.IsArrivalStopPay;
                                newReservationSetting.IsNoticeStaff = reservationSettings.IsNoticeStaff;
                                newReservationSetting.CompID = item.ID;
                                newReservationSetting.CreateTime = shopInfo.CreateTime;
                                newReservationSetting.CreateUid = Admin.Id;
                                newReservationSetting.ShopID = shopInfo.Id;
                                connection.Execute(SqlDbTool.GetInsertSql(newReservationSetting, "tbl_reservation_settings", "*"), null, transaction, null, null);
                            }
                            // Reservation items link to goods and classes through the suffix, so
                            // ClassID and GoodsID resolve only when those rows were copied above.
                            foreach (var reservationItem in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.ReservationItem>("select * from tbl_reservation_item where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                var newReservationItem = new Luck.Garvetra.Domain.Entities.ReservationItem();
                                newReservationItem.Id = reservationItem.Id + item.ID;
                                // For example, ClassID "8" and GoodsID "77" in account 57 become
                                // "857" and "7757".
                                newReservationItem.ClassID = reservationItem.ClassID + item.ID;
                                newReservationItem.GoodsID = reservationItem.GoodsID + item.ID;
                                newReservationItem.GoodsName = reservationItem.GoodsName;
                                newReservationItem.GoodsImg = reservationItem.GoodsImg;
                                newReservationItem.UsedShopID = shopInfo.Id;
                                newReservationItem.ServiceMode = reservationItem.ServiceMode;
                                newReservationItem.ServiceTimes = reservationItem.ServiceTimes;
                                newReservationItem.AvailableTimes = reservationItem.AvailableTimes;
                                newReservationItem.Price = reservationItem.Price;
                                newReservationItem.Content = reservationItem.Content;
                                newReservationItem.State = reservationItem.State;
                                newReservationItem.Sort = reservationItem.Sort;
                                newReservationItem.TimeInterval = reservationItem.TimeInterval;
                                newReservationItem.MinAppointmentDuration = reservationItem.MinAppointmentDuration;
                                newReservationItem.MaxAppointmentDuration = reservationItem.MaxAppointmentDuration;
                                // Room ids get the suffix even when blank, so an empty RoomID
                                // becomes just the account ID.
                                newReservationItem.RoomRegionID = reservationItem.RoomRegionID + item.ID;
                                newReservationItem.RoomID = reservationItem.RoomID + item.ID;
                                newReservationItem.RoomName = reservationItem.RoomName;
                                newReservationItem.BillMode = reservationItem.BillMode;
                                newReservationItem.DepositType = reservationItem.DepositType;
                                newReservationItem.DepositAmount = reservationItem.DepositAmount;
                                newReservationItem.CompID = item.ID;
                                newReservationItem.IsDelete = 0;
                                newReservationItem.CreateTime = shopInfo.CreateTime;
                                newReservationItem.CreateUid = Admin.Id;
                                newReservationItem.ShopID = shopInfo.Id;
                                connection.Execute(SqlDbTool.GetInsertSql(newReservationItem, "tbl_reservation_item", "*"), null, transaction, null, null);
                            }

                            #endregion

                            #region 营销活动98 99

                            // Activities keep their rules, validity and double-reward flags. The
                            // level limits are rewritten below so that they name copied levels.
                            foreach (var activity in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.Activity>("select * from tbl_activity where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                var newactivity = new Luck.Garvetra.Domain.Entities.Activity();
                                newactivity.Id = activity.Id + item.ID;
                                newactivity.ActName = activity.ActName;
                                newactivity.ActType = activity.ActType;
                                newactivity.AccountType = activity.AccountType;
                                newactivity.LimitUsedAmount = activity.LimitUsedAmount;
                                newactivity.IsGiveMoney = activity.IsGiveMoney;
                                newactivity.GiveMoney = activity.GiveMoney;
                                newactivity.IsGivePoint = activity.IsGivePoint;
                                newactivity.GivePoint = activity.GivePoint;
                                // Coupon and count-combo gifts are turned off, and the shop limit
                                // becomes "all shops" with an empty list. These reference data
                                // that is not copied here.
                                newactivity.IsGiveConpon = 0;
                                newactivity.GiveConpon = "[]";
                                newactivity.IsReduceAmount = activity.IsReduceAmount;
                                newactivity.ReduceAmount = activity.ReduceAmount;
                                newactivity.LimitLevelWay = activity.LimitLevelWay;
                                newactivity.LimitLevel = activity.LimitLevel;
                                newactivity.LimitShopWay = 1;
                                newactivity.LimitShop = "[]";
                                newactivity.IsEnable = activity.IsEnable;
                                newactivity.ValidType = activity.ValidType;
                                newactivity.ValidStartTime = activity.ValidStartTime;
                                newactivity.ValidEndTime = activity.ValidEndTime;
                                newactivity.ValidDays = activity.ValidDays;
                                newactivity.BirthdayValidRule = activity.BirthdayValidRule;
                                newactivity.ActIsDouble = activity.ActIsDouble;
                                newactivity.SubIsDouble = activity.SubIsDouble;
                                newactivity.PointIsDouble = activity.PointIsDouble;
                                newactivity.LimitOilWay = activity.LimitOilWay;
                                newactivity.LimitOil = activity.LimitOil;
                                newactivity.LimitNewLevelWay = activity.LimitNewLevelWay;
                                newactivity.LimitNewLevel = activity.LimitNewLevel;
                                newactivity.AwardingWay = activity.AwardingWay;
                                newactivity.Awarding = activity.Awarding;
                                newactivity.IsGiveCountCombo = 0;
                                newactivity.IsDelete = 0;
                                newactivity.CreateTime = shopInfo.CreateTime;
                                newactivity.CreateUid = Admin.Id;
                                newactivity.CompID = item.ID;
                                newactivity.ModifyTime = 0;
                                newactivity.DeleteTime = 0;

                                // Each level id gets the suffix and a trailing comma is left in
                                // place. For example, "3,4" with ID 57 becomes "357,457,". Blank
                                // pieces are dropped.
                                if (!string.IsNullOrEmpty(newactivity.LimitLevel))
                                {
                                    // Only LimitLevel and LimitNewLevel are rewritten. LimitOil
                                    // and Awarding are copied unchanged.
                                    var strls = newactivity.LimitLevel.Split(',');
                                    var nstrls = string.Empty;
                                    foreach (var strl in strls)
                                    {
                                        if (!string.IsNullOrWhiteSpace(strl))
                                        {
                                            nstrls += strl + item.ID.ToString() + ",";
                                        }
                                    }
                                    // A list made only of separators, such as ",", ends up as an
                                    // empty string, because no piece passes the whitespace check.
                                    newactivity.LimitLevel = nstrls;
                                }
                                if (!string.IsNullOrEmpty(newactivity.LimitNewLevel))
                                {
                                    var strls = newactivity.LimitNewLevel.Split(',');
                                    var nstrls = string.Empty;
                                    foreach (var strl in strls)
                                    {
                                        if (!string.IsNullOrWhiteSpace(strl))
                                        {
                                            nstrls += strl + item.ID.ToString() + ",";
                                        }
                                    }
                                    newactivity.LimitNewLevel = nstrls;
                                }
                                connection.Execute(SqlDbTool.GetInsertSql(newactivity, "tbl_activity", "*", false), null, transaction, null, null);
                            }



                            #endregion

                            #region 其他数据

                            // Roles get suffixed ids, and empty strings replace null permission
                            // sets. The admin created above does not point to these rows, because
                            // its RoleId is the literal "admin".
                            foreach (var userRole in chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.MasterRole>("select * from tbl_user_role where IsDelete=0 and CompID=" + chainComp.ID))
                            {
                                var newuserRole = new Luck.Garvetra.Domain.Entities.MasterRole();
                                newuserRole.Id = userRole.Id + item.ID;
                                newuserRole.RoleName = userRole.RoleName;
                                newuserRole.PCPermissions = string.IsNullOrEmpty(userRole.PCPermissions) ? "" : userRole.PCPermissions;
                                newuserRole.ClientPermissions = string.IsNullOrEmpty(userRole.ClientPermissions) ? "" : userRole.ClientPermissions;
                                newuserRole.AppPermissions = string.IsNullOrEmpty(userRole.AppPermissions) ? "" : userRole.AppPermissions;
                                newuserRole.IsDelete = 0;
                                newuserRole.CreateTime = shopInfo.CreateTime;
                                newuserRole.CreateUid = Admin.Id;
                                newuserRole.ShopID = shopInfo.Id;
                                newuserRole.CompID = item.ID;
                                newuserRole.DeleteTime = 0;
                                newuserRole.ModifyTime = 0;
                                connection.Execute(SqlDbTool.GetInsertSql(newuserRole, "tbl_user_role", "*", false), null, transaction, null, null);
                            }


                            #region  自定义字段

                            // Only custom fields (IsCustom 1) are copied as they stand. System
                            // fields were built from the config earlier.
                            var customFieldlist = chainDapperHelper.Instance.Get<Luck.Garvetra.Domain.Entities.CustomFields>("select * from tbl_custom_fields where IsDelete=0 and IsCustom=1 and CompID=" + chainComp.ID).ToList();

                            // Custom fields are read into a list first. Each then becomes a new
                            // row with a suffixed id, and the template's Type, value, flags and
                            // sort all carry over.
                            foreach (var customField in customFieldlist)
                            {

                                Luck.Garvetra.Domain.Entities.CustomFields model = new Luck.Garvetra.Domain.Entities.CustomFields();
                                model.Id = customField.Id + item.ID;
                                model.Type = customField.Type;
                                model.FieldName = customField.FieldName;
                                model.FieldType = customField.FieldType;
                                model.FieldValue = customField.FieldValue;
                                model.IsRequired = customField.IsRequired;
                                model.IsUsed = customField.IsUsed;
                                model.IsCustom = customField.IsCustom;
                                model.CanSetRequired = customField.CanSetRequired;
                                model.CanSetUsed = customField.CanSetUsed;
                                model.IsDelete = 0;
                                model.CreateTime = shopInfo.CreateTime;
                                model.CreateUid = Admin.Id;
                                model.CompID = item.ID;
                                model.Sort = customField.Sort;
                                // This call passes true as the extra insert flag, where the venue
                                // combo, activity and role inserts pass false. What the flag does
                                // is decided inside GetInsertSql.
                                connection.Execute(SqlDbTool.GetInsertSql(model, "tbl_custom_fields", "*", true), null, transaction, null, null);
                            }
                            #endregion
                            #endregion
                            // The init state is set to 1 before commit. If no row was updated, the
                            // state becomes 99. A transfer then returns a failure result;
                            // otherwise the exception below reaches the catch block, which rolls
                            // back. The early return skips Commit without an explicit Rollback.
                            if (UpdateChainInitState(item.ID, 1) < 1)
                            {
                                // This write uses its own connection outside the transaction, so
                                // the 99 mark is not undone when the copy is not committed.
                                UpdateChainInitState(item.ID, 99);
                                if (IsTransfer)
                                {
                                    return new ToResultJson(0, "009901", $"更新企业初始化状态失败-{item.CompCode}-{item.CompName}");
                                }
                                else
                                {
                                    throw new Exception($"更新企业初始化状态失败回滚事务-{item.CompCode}-{item.CompName}");
                                }
                            }
                            // Commit runs only after every insert and the state update have
                            // succeeded.
                            transaction.Commit();
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // Rollback undoes every insert made on the target connection. The
                            // KefuUName update and the state writes used other connections and are
                            // not affected by it.
                            transaction.Rollback();
                            // The init state is written even though the inserts were rolled back,
                            // so failed setups are marked 99.
                            UpdateChainInitState(item.ID, 99);
                            // The code "009901" is used both here and for the state-update failure
                            // above, and only the message text tells the two apart.
                            if (IsTransfer)
                            {
                                return new ToResultJson(0, "009901", $"企业初始化失败-{item.CompCode}-{item.CompName}-{ex.Message}");
                            }
                            else
                            {
                                // throw ex resets the exception's stack trace to this line.
                                throw ex;
                            }
                        }
                    }

                    #endregion
                }

            }
            // Also returned when nothing was done, because the account was already initialised or
            // already had its config.
            return new ToResultJson(1, "");
        }
    }
}
