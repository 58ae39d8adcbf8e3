using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace Luck.Garvetra.WindowsService
{
    public partial class ChainInitService
    {

        public ToResultJson InitChainBasicData(CompInfo item, SMSTemplateConfig templateConfig,
            SMSWildcardConfig wildcardConfig, SoftPaymentConfig paymentModes,
            CustomFieldsConfig systemFields, 
            List<GoodsFlavorJsonDto> goodsFlavor,int smsNum = 0, bool IsTransfer = false, string shopId = "", string massterId = "")
        {
            var ManageStoreNumTag = _ServerDapperHelper.Instance.Single<int>($"SELECT StoreManagement FROM tbl_v8_wx_open_platform_config_official WHERE AgentTag='{(global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(item.AgentTag ?? ""))}' LIMIT 1 ");
            var systemType = item.SystemType;

            SoftDataDto dataModel = _ServerDapperHelper.Instance.Single<SoftDataDto>($"SELECT * FROM tbl_v8_version_datainfo WHERE Id=( SELECT DataID FROM tbl_v8_version WHERE ID={item.VersionType})");

            var createParam = _ServerDapperHelper.Instance.Single<CompSysMerchantCreate>($"SELECT * FROM tbl_comp_sys_merchant_create WHERE CompCode='{(global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(item.CompCode ?? ""))}'");

            // tbl_comp提取 DBServerID DBName DBUserName DBPassword DBPort
            var chainConnStr = DBConnectionStrings.GetConnectionStringByMySQL(
                    item.DBServerID,
                    SecureHelper.DecryptConnectionString(item.DbInfo));

            // 企业未初始化 => 执行初始化
            if (!ChainCompIsInit(item.ID) || IsTransfer)
            {
                var myChainDBHelper = new GarvetraDapperHelper(DatabaseType.MySql, chainConnStr);
                var count = myChainDBHelper.Instance.Single<int>($"select count(1) from sys_consume_config where CompID={item.ID}");
                if (count > 0)
                {

                    UpdateChainInitState(item.ID, 1);
                }
                else
                {
                    using (MySqlConnection myChainConn = new MySqlConnection(chainConnStr))
                    {
                        myChainConn.Open();
                        IDbTransaction myChainTran = myChainConn.BeginTransaction();
                        try
                        {
                            //创建消费配置
                            var sysConsumeConfig = new SysConsumeConfig()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                MoneyPrecision = 0,
                                PointPrecision = 0,

                                IsAllowModifyGoodsPrice = 1,
                                IsAllowModifyOrderTotal = 1,
                                PointOffsetCashPrecent = 1,
                                GoodsIsSharedBetweenShop = 1,

                                RevokePwd = SecureHelper.Encrypt("888888"),

                                IsEnableECRules = 0,
                                EWSCodeType = 0,
                                EWSCodeFormat = 0,
                                IsAllowModifyCommission = 1,
                                IsForbidInputCardID = 0,
                                ManyStaffCommissionWay = 2,
                                IsSystemSMS = 1,
                                IsSMSMemCountMerge = 0,
                                IsEnableOrderArchive = 1,
                                OrderArchiveDays = 90, // 既往消费记录时间设置
                                ZeroErasingUnit = 2, // 抹零档位设置为最大
                                BirthdayActivityRule = 1,
                                IsAllowUseManyConpon = 0,
                                IsEnableRevokePwd=1,
                                IsAllowGiveWayMoney=1,// 允许赠送余额
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(sysConsumeConfig, "sys_consume_config", "*"), transaction: myChainTran);

                            //创建会员配置
                            SysMemberConfig sysMemberConfig = new SysMemberConfig()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                MemberDefaultPwd = "123456",
                                IsVerifyMobileForRegister = 1,
                                MemberIsSharedBetweenShop = 1,
                                DailyMoneyUseLimit = 0,
                                IsEnableMoneyWithdrawCash = 1,
                                IsEnableSecurityPwd = 0,
                                MoneyWithdrawCashPrecent = 1,
                                RegisterIsAllowModifyAccount = 1,
                                IsReservedMember = 1,
                                IsAllowOnlineMemberShip = 1,
                                IsAllowPhoneRepeat=0,
                                IsHideTotalPoint = 0, // 显示会员积累积分
                                IsHideTotalBuy   = 0,// 显示会员积累消费金额
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(sysMemberConfig, "sys_member_config", "*"), transaction: myChainTran);

                            //创建支付配置
                            var list_nopay = new List<string>(new string[] { "006", "007", "008", "011", "021", "300" });
                            var paymentConfig = new SysPaymentConfig()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                MemberDefaultPayment = "002",
                                SankeDefaultPayment = "001",
                                PaymentConfig = JsonConvert.SerializeObject(paymentModes.Payments.Where(p => !list_nopay.Contains(p.code)))
                            };
                            if (item.CompSysType == 2)
                            {
                                var pays = paymentModes.Payments.Where(p => !list_nopay.Contains(p.code)).ToList();
                                pays.Add(new PaymentMode()
                                {
                                    code = "100",
                                    icon = "yunshanfu.png",
                                    name = "云闪付",
                                    sort = 99
                                });
                                pays.Add(new PaymentMode()
                                {
                                    code = "200",
                                    icon = "szrmb.png",
                                    name = "数字人民币",
                                    sort = 100
                                });
                                paymentConfig.PaymentConfig = JsonConvert.SerializeObject(pays);
                            }
                            myChainConn.Execute(SqlDbTool.GetInsertSql(paymentConfig, "sys_payment_config", "*"), transaction: myChainTran);

                            //创建店铺记录
                            var shop = new ShopInfo()
                            {
                                Id = item.ID + "",
                                ShopName = item.CompName,
                                ShopProvince = item.CompProvince,
                                ShopCity = item.CompCity,
                                ShopArea = item.CompArea,
                                Address = item.CompAddress,
                                CompID = item.ID,
                                CreateTime = DateTime.Now.ToLongValue(),
                                IsMasterShop = 1,
                                LinkMan = item.LinkName,
                                LinkMobile = item.LinkMobile,
                                IsDelete = 0,
                                MessageNumber = smsNum,
                                DoorPhoto = string.Empty,
                                OperatorNum = ManageStoreNumTag == 1 ? 5 : 0,
                                ExpirationTime = ManageStoreNumTag == 1 ? (item.State == 2 ? 0L : DateTime.Parse(Luck.Common.Extensions.StringExtension.ToDateTimeStrByLong(item.ExpiryAt, "yyyy-MM-dd 23:59:59")).ToLongValue()) : 0L
                                ,
                                State = 1
                            };
                            if (!string.IsNullOrWhiteSpace(shopId))
                            {
                                shop.Id = shopId;
                            }
                            //管理员账号
                            var passwords = SecureHelper.MD5("123456");
                            if (!string.IsNullOrWhiteSpace(item.KefuName) && item.KefuName.Contains("sunmi"))
                            {
                                //超管密码处理
                                passwords = SecureHelper.MD5(item.KefuName.Replace("sunmi", ""));

                                var sql_update = "update tbl_complist set KefuUName=@KefuName where ID=@ID";
                                using (MySqlConnection connAdminMSQL = new MySqlConnection(DBConnectionStrings.WelrelixManageCenterConnStr))
                                {
                                    connAdminMSQL.Open();
                                    connAdminMSQL.Execute(sql_update, new { KefuName = "", ID = item.ID });
                                }
                            }

                            var master = new Master()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                UserAccount = "admin",
                                UserName = string.IsNullOrEmpty(item.LinkName) ? "管理员" : item.LinkName,
                                Address = string.IsNullOrEmpty(item.CompAddress) ? string.Empty : item.CompAddress,
                                CreateTime = shop.CreateTime,
                                Mobile = string.IsNullOrEmpty(item.LinkMobile) ? "" : item.LinkMobile,
                                Password = passwords,
                                Remark = "",
                                RoleId = "admin",
                                ShopID = shop.Id,
                                State = 1,
                                IsDelete = 0,
                                CanLogin = 1,
                                ManageDataType = 1
                            };
                            if (!string.IsNullOrWhiteSpace(massterId))
                            {
                                master.Id = massterId;
                            }

                            if (createParam != null && !string.IsNullOrWhiteSpace(createParam.MerchantShopNum))
                            {
                                master.MerchantShopNum = createParam.MerchantShopNum;
                            }

                            shop.CreateUid = master.Id;
                            master.CreateUid = master.Id;

                            myChainConn.Execute(SqlDbTool.GetInsertSql(shop, "tbl_shop", "*"), transaction: myChainTran);
                            myChainConn.Execute(SqlDbTool.GetInsertSql(master, "tbl_user", "*"), transaction: myChainTran);

                            //创建会员支付方式
                            if (myChainDBHelper.Instance.Single<int>("select count(1) from tbl_custom_payment_type where CompID=0") <= 0)
                            {
                                int typeSort = 1;
                                foreach (var mode in paymentModes.Payments)
                                {
                                    var customType = new CustomPaymentType()
                                    {
                                        Id = typeSort + "",
                                        CompID = 0,
                                        IsDelete = 0,
                                        PaymentCode = mode.code,
                                        PaymentName = mode.name,
                                        Icon = mode.icon,
                                        Sort = mode.sort,
                                        CreateTime = master.CreateTime,
                                        CreateUid = master.Id
                                    };
                                    myChainConn.Execute(SqlDbTool.GetInsertSql(customType, "tbl_custom_payment_type", "*"), transaction: myChainTran);
                                    typeSort++;
                                }
                            }

                            //创建用户营业统计
                            var oarray = JsonConvert.SerializeObject(new
                            {
                                cashamount = 0,
                                weixinamount = 0,
                                alipayamount = 0,
                                stramount = 0
                            });
                            var userSTB = new UserShiftTurnoverStatistics
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                ShopID = shop.Id,
                                OperatorUid = master.Id,
                                StatisticalTime = master.CreateTime,
                                TurnOverStatus = 0,
                                OpenCardDetail = " ",
                                ConsumeDetail = " ",
                                PreferentialDetail = oarray,
                                TopUpDetail = " ",
                                RechargeCountDetail = " ",
                                RechargeCountPreferentialDetail = oarray,
                                ReturnGoodsDetail = " ",
                                TotalInComeDetail = " ",
                                Remark = string.Empty,
                                TurnOverTime = master.CreateTime
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(userSTB, "user_shift_turnover_statistics", "*"), transaction: myChainTran);

                            //创建散客会员等级
                            var loseLevel = new MemberLevel()
                            {
                                Id = item.ID + "",
                                LevelName = "散客",
                                StartValue = 0,
                                PointPercent = 0,
                                DiscountPercent = 1,
                                StartCount = "",
                                TimeCardQty = 0,
                                Remark = "",
                                SaleMoney = 0,
                                TopUpRules = "",
                                FixedAmount = 0,
                                IsDefault = 0,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                PointInfo = "0|0",
                                CompID = item.ID,
                                CreateTime = shop.CreateTime,
                                ClassDiscountRules = string.Empty
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(loseLevel, "tbl_member_level", "*"), transaction: myChainTran);

                            //创建散客会员
                            var loseCustomer = new MemCard()
                            {
                                Id = item.ID + "",
                                CardID = "0000",
                                CardName = "散客",
                                Mobile = "",
                                LevelID = item.ID + "",
                                CreateTime = shop.CreateTime,
                                ShopID = shop.Id,
                                PassWord = SecureHelper.MD5("123456"),
                                RegSource = 0,
                                CompID = item.ID,
                                CreateUid = master.Id,
                                Sex = 2
                            };
                           
                            myChainConn.Execute(SqlDbTool.GetInsertSql(loseCustomer, "tbl_member_card", "*"), transaction: myChainTran);

                            //创建散客会员账户
                            var loseAccount = new MemberAccount()
                            {
                                Id = item.ID + "",
                                CompID = item.ID,
                                MemID = loseCustomer.Id
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(loseAccount, "tbl_member_account", "*"), transaction: myChainTran);

                            //创建短信模板
                            foreach (var key in templateConfig.Templates.Keys)
                            {
                                var template = new SMSMsgTemplate()
                                {
                                    Id = IdWorker.Current.nextId(),
                                    CompID = item.ID,
                                    IsAble = 1,
                                    TempCode = templateConfig.Templates[key].Sort,
                                    TempKey = templateConfig.Templates[key].Code,
                                    TempContent = templateConfig.Templates[key].Value,
                                    TempName = templateConfig.Templates[key].Name,
                                    TempType = 1
                                };
                                myChainConn.Execute(SqlDbTool.GetInsertSql(template, "tbl_sms_msg_template", "*"), transaction: myChainTran);
                            }

                            //生成单据规则###########################
                            //进货单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 0,
                                BillStart = "JH",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //调拨单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 1,
                                BillStart = "DB",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //报损单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 2,
                                BillStart = "BS",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //报溢单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 3,
                                BillStart = "BY",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //退货单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 4,
                                BillStart = "TH",
                                BillMax = 0,
                                BillTable = "tbl_inventory_order",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //充值单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 5,
                                BillStart = "CZ",
                                BillMax = 0,
                                BillTable = "tbl_topup_log",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //会员积分单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 6,
                                BillStart = "BD",
                                BillMax = 0,
                                BillTable = "tbl_member_point_log",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //会员次卡单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 7,
                                BillStart = "CC",
                                BillMax = 0,
                                BillTable = "tbl_recharge_count_log",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //销售单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 8,
                                BillStart = "XF",
                                BillMax = 0,
                                BillTable = "tbl_order_log",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //兑换单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 9,
                                BillStart = "DH",
                                BillMax = 0,
                                BillTable = "tbl_redeem_order",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);
                            //挑单
                            myChainConn.Execute(SqlDbTool.GetInsertSql(new SysBillRule()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                BillKey = 10,
                                BillStart = "XT",
                                BillMax = 0,
                                BillTable = "tbl_order_log",
                                BillDate = master.CreateTime / 1000000
                            }, "sys_bill_rule", "*"), transaction: myChainTran);

                            //创建默认会员等级##########################
                            var commonLevel = new MemberLevel()
                            {
                                Id = IdWorker.Current.nextId(),
                                LevelName = "默认等级",
                                StartValue = 0,
                                PointPercent = 0,
                                DiscountPercent = 1,
                                StartCount = "",
                                TimeCardQty = 0,
                                Remark = "",
                                SaleMoney = 0,
                                TopUpRules = "",
                                FixedAmount = 0,
                                IsDefault = 1,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                PointInfo = "0|0",
                                CompID = item.ID,
                                CreateTime = shop.CreateTime,
                                ClassDiscountRules = string.Empty,
                                IsOnlineDefault = 1
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(commonLevel, "tbl_member_level", "*"), transaction: myChainTran);

                            //创建商品类别##########################
                            var goodsClass = new GoodsClass()
                            {
                                Id = IdWorker.Current.nextId(),
                                ClassName = "商品类型",
                                CompID = item.ID,
                                ShopID = shop.Id,
                                ParentID = "0",
                                IsDelete = 0,
                                CreateUid = master.Id,
                                CreateTime = shop.CreateTime,
                            };
                            goodsClass.ParentList = string.Format("0|{0}", goodsClass.Id);
                            myChainConn.Execute(SqlDbTool.GetInsertSql(goodsClass, "tbl_goods_class", "*"), transaction: myChainTran);

                            var defalt = new GoodsClass()
                            {
                                Id = IdWorker.Current.nextId(),
                                ClassName = "默认类型",
                                CompID = item.ID,
                                ShopID = shop.Id,
                                ParentID = goodsClass.Id,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                CreateTime = shop.CreateTime,
                            };
                            defalt.ParentList = string.Format("0|{0}|{1}", goodsClass.Id, defalt.Id);
                            myChainConn.Execute(SqlDbTool.GetInsertSql(defalt, "tbl_goods_class", "*"), transaction: myChainTran);

                            //创建营销类别############################
                            var yxClass = new GoodsClassShelves()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                ShopID = shop.Id,
                                ClsId = goodsClass.Id,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                CreateTime = shop.CreateTime,
                                SortNum = 0,
                                IsShelf = 1,
                                ShelvesStatus = 1,
                                IsOwnSetup = 0
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(yxClass, "tbl_goods_class_shelves", "*"), transaction: myChainTran);

                            var yxClass1 = new GoodsClassShelves()
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                ShopID = shop.Id,
                                ClsId = defalt.Id,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                CreateTime = shop.CreateTime,
                                SortNum = 0,
                                IsShelf = 1,
                                ShelvesStatus = 1,
                                IsOwnSetup = 0
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(yxClass1, "tbl_goods_class_shelves", "*"), transaction: myChainTran);

                            //默认供货商
                            var supplierInfo = new SupplierInfo()
                            {
                                Id = IdWorker.Current.nextId(),
                                Name = "默认供货商",
                                CreateTime = shop.CreateTime,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                CompID = item.ID,
                                ShopID = shop.Id
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(supplierInfo, "tbl_supplier", "*"), transaction: myChainTran);

                            //创建员工部门
                            var staffClass = new StaffClass
                            {
                                Id = IdWorker.Current.nextId(),
                                ClassName = "默认部门",
                                CreateTime = shop.CreateTime,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                CompID = item.ID
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(staffClass, "tbl_staff_class", "*"), transaction: myChainTran);

                            //默认角色
                            var userrole = new MasterRole
                            {
                                Id = IdWorker.Current.nextId(),
                                RoleName = "默认角色",
                                CreateTime = shop.CreateTime,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                ShopID = shop.Id,
                                CompID = item.ID,
                                AppPermissions = " ",
                                ClientPermissions = " ",
                                PCPermissions = " "
                            };
                            if (item.VersionType == 1062)
                            {
                                LoggerHelper.Info(item.CompCode + "：更新默认角色");
                            }

                            myChainConn.Execute(SqlDbTool.GetInsertSql(userrole, "tbl_user_role", "*"), transaction: myChainTran);

                            //创建自定义字段-复制通用
                            foreach (var module in systemFields.modules)
                            {
                                var newCustomField = new Luck.Garvetra.Domain.Entities.CustomFields
                                {
                                    Id = IdWorker.Current.nextId(),
                                    CanSetRequired = (byte)module.canrequired,
                                    CanSetUsed = (byte)module.canused,
                                    CompID = item.ID,
                                    CreateTime = master.CreateTime,
                                    CreateUid = master.Id,
                                    FieldName = module.name,
                                    FieldType = 1,
                                    FieldValue = module.code,
                                    IsCustom = 0,
                                    IsDelete = 0,
                                    IsRequired = module.required,
                                    IsUsed = module.used,
                                    Type = module.type,
                                    Sort = module.sort,
                                };
                                myChainConn.Execute(SqlDbTool.GetInsertSql(newCustomField, "tbl_custom_fields", "*"), transaction: myChainTran);


                            }

                            //配送设置
                            var mpDeliveryRuleSetting = new MPDeliveryRuleSetting
                            {
                                Id = IdWorker.Current.nextId(),
                                IsSelfTaking = 0,
                                IsExpressDelivery = 1,
                                IsFree = 0,
                                IsCityDelivery = 0,
                                CreateTime = shop.CreateTime,
                                CreateUid = master.Id,
                                CompID = item.ID
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(mpDeliveryRuleSetting, "mp_delivery_rule_setting", "*"), transaction: myChainTran);

                            //如果是油品版本则初始化数据
                            var IsInitOil = false;
                            var blAddOilInfos = new List<OilInfo>();
                            if (_ServerDapperHelper.Instance.Get<SoftModule>($@"select * from tbl_v8_module where SystemType={item.SystemType} and State=1 and (Id in (select ModuleId from tbl_v8_version_module where VersionId={item.VersionType}) or ParentId in (select ModuleId from tbl_v8_version_module where VersionId={item.VersionType})) AND Permissions LIKE 'oils.manager%'").Count > 0)
                            {
                                IsInitOil = true;
                                var oilsClassInfos = _ServerDapperHelper.Instance.Get<OilsClassInfo>($@"SELECT * FROM sys_oils_class");

                                foreach (var item_class in oilsClassInfos)
                                {
                                    var newOilsClass = new OilsClass
                                    {
                                        Id = IdWorker.Current.nextId(),
                                        ClassID = item_class.Id,
                                        LimitLevelWay = 1,
                                        LimitLevel = string.Empty,
                                        CreateUid = master.Id,
                                        CreateTime = master.CreateTime,
                                        CompID = item.ID,
                                    };
                                    myChainConn.Execute(SqlDbTool.GetInsertSql(newOilsClass, "tbl_oils_class", "*"), transaction: myChainTran);
                                }

                                blAddOilInfos = _ServerDapperHelper.Instance.Get<OilInfo>($@"SELECT * FROM sys_oils_goods");

                                foreach (var item_goods in blAddOilInfos)
                                {
                                    var newShopOilsGoods = new OilsGoods
                                    {
                                        Id = IdWorker.Current.nextId(),
                                        ShopID = shop.Id,
                                        OilGoodID = item_goods.Id,
                                        ClassID = item_goods.ClassID,
                                        UnitPrice = 0,
                                        Unit = item_goods.ClassID == "3" ? "m³" : "升",
                                        PurchasePrice = 0,
                                        State = 0,
                                        CreateUid = master.Id,
                                        CreateTime = master.CreateTime,
                                        CompID = item.ID,
                                        IsEnjoyDiscount =  1,
                                        IsEnjoyActivity  =  1,
                                        IsEnjoyCoupon = 1
                                    };
                                    myChainConn.Execute(SqlDbTool.GetInsertSql(newShopOilsGoods, "tbl_oils_goods", "*"), transaction: myChainTran);
                                }
                            }

                            //需要新建若干门店的情况
                            if (item.ShopNum > 0 && ManageStoreNumTag == 1)
                            {
                                //数量大于1，需要在总店之外新建
                                var createShopNum = item.ShopNum - 1;
                                if (createShopNum > 0)
                                {
                                    for (int i = 0; i < createShopNum; i++)
                                    {
                                        var newshop = new ShopInfo()
                                        {
                                            Id = IdWorker.Current.nextId(),
                                            ShopName = "门店" + (i + 1),
                                            ShopProvince = item.CompProvince,
                                            ShopCity = item.CompCity,
                                            ShopArea = item.CompArea,
                                            Address = item.CompAddress,
                                            CompID = item.ID,
                                            CreateTime = master.CreateTime,
                                            IsMasterShop = 0,
                                            LinkMan = item.LinkName,
                                            LinkMobile = item.LinkMobile,
                                            IsDelete = 0,
                                            MessageNumber = 0,
                                            DoorPhoto = string.Empty,
                                            CreateUid = master.Id,
                                            OperatorNum = 5,
                                            ExpirationTime = shop.ExpirationTime,
                                            State = 1,
                                        };

                                        //如果是油品版本则初始化数据
                                        if (IsInitOil)
                                        {
                                            foreach (var item_goods in blAddOilInfos)
                                            {
                                                var newShopOilsGoods = new OilsGoods
                                                {
                                                    Id = IdWorker.Current.nextId(),
                                                    ShopID = newshop.Id,
                                                    OilGoodID = item_goods.Id,
                                                    ClassID = item_goods.ClassID,
                                                    UnitPrice = 0,
                                                    Unit = item_goods.ClassID == "3" ? "m³" : "升",
                                                    PurchasePrice = 0,
                                                    State = 0,
                                                    CreateUid = master.Id,
                                                    CreateTime = master.CreateTime,
                                                    CompID = item.ID,
                                                };
                                                myChainConn.Execute(SqlDbTool.GetInsertSql(newShopOilsGoods, "tbl_oils_goods", "*"), transaction: myChainTran);
                                            }
                                        }

                                        var newShelvesNormalClass = new GoodsClassShelves()
                                        {
                                            Id = IdWorker.Current.nextId(),
                                            CompID = item.ID,
                                            ShopID = newshop.Id,
                                            ClsId = goodsClass.Id,
                                            IsDelete = 0,
                                            CreateUid = master.Id,
                                            CreateTime = master.CreateTime,
                                            SortNum = 0,
                                            IsShelf = 1,
                                            ShelvesStatus = 1,
                                            IsOwnSetup = 0
                                        };

                                        myChainConn.Execute(SqlDbTool.GetInsertSql(newShelvesNormalClass, "tbl_goods_class_shelves", "*"), transaction: myChainTran);
                                        var newShelves1 = new GoodsClassShelves()
                                        {
                                            Id = IdWorker.Current.nextId(),
                                            CompID = item.ID,
                                            ShopID = newshop.Id,
                                            ClsId = defalt.Id,
                                            IsDelete = 0,
                                            CreateUid = master.Id,
                                            CreateTime = master.CreateTime,
                                            SortNum = 0,
                                            IsShelf = 1,
                                            ShelvesStatus = 1,
                                            IsOwnSetup = 0
                                        };
                                        myChainConn.Execute(SqlDbTool.GetInsertSql(newShelves1, "tbl_goods_class_shelves", "*"), transaction: myChainTran);

                                        myChainConn.Execute(SqlDbTool.GetInsertSql(newshop, "tbl_shop", "*"), transaction: myChainTran);
                                    }
                                }
                            }

                            //默认收银员
                            var cashier = new StaffInfo
                            {
                                Id = IdWorker.Current.nextId(),
                                ClassID = staffClass.Id,
                                StaffName = master.UserName,
                                CompID = item.ID,
                                IsDelete = 0,
                                CreateUid = master.Id,
                                ShopID = shop.Id,
                                CreateTime = shop.CreateTime,
                                AscriptionUserID=master.Id // 默认归属管理员
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(cashier, "tbl_staff", "*"), transaction: myChainTran);

                            var masterStaff = new StaffMaster
                            {
                                Id = IdWorker.Current.nextId(),
                                CompID = item.ID,
                                ShopID = shop.Id,
                                MasterId = master.Id,
                                Role = 3,
                                StaffId = cashier.Id,
                                IsDelete = 0,
                                CreateTime = shop.CreateTime
                            };
                            myChainConn.Execute(SqlDbTool.GetInsertSql(masterStaff, "tbl_staff_master", "*"), transaction: myChainTran);

                            //规格参数
                            if (dataModel != null && !string.IsNullOrEmpty(dataModel.DataValue))
                            {
                                List<Filed> filedList = JsonConvert.DeserializeObject<List<Filed>>(dataModel.DataValue);
                                if (filedList != null && filedList.Count > 0)
                                {

                                    foreach (var item_Filed in filedList)
                                    {
                                        if (!string.IsNullOrEmpty(item_Filed.key))
                                        {
                                            var _GoodsSpecsKey = new GoodsSpecsKey()
                                            {
                                                Id = IdWorker.Current.nextId(),
                                                SpecsName = item_Filed.key,
                                                SpecsSort = 0,
                                                IsDelete = 0,
                                                CreateTime = master.CreateTime,
                                                CreateUid = master.Id,
                                                CompID = item.ID
                                            };
                                            myChainConn.Execute(SqlDbTool.GetInsertSql(_GoodsSpecsKey, "tbl_goods_specs_key", "*"), transaction: myChainTran);

                                            if (!string.IsNullOrEmpty(item_Filed.value))
                                            {
                                                var value_pms = item_Filed.value.Split(',');
                                                if (value_pms != null)
                                                {
                                                    foreach (var itemvalue in value_pms)
                                                    {
                                                        var _GoodsSpecsValue = new GoodsSpecsValue()
                                                        {
                                                            Id = IdWorker.Current.nextId(),
                                                            SpecsId = _GoodsSpecsKey.Id,
                                                            SpecsValue = itemvalue,
                                                            SpecsSort = 0,
                                                            IsDelete = 0,
                                                            CreateTime = master.CreateTime,
                                                            CreateUid = master.Id,
                                                            CompID = item.ID
                                                        };
                                                        myChainConn.Execute(SqlDbTool.GetInsertSql(_GoodsSpecsValue, "tbl_goods_specs_value", "*"), transaction: myChainTran);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //规格默认设置项
                            if (goodsFlavor != null && goodsFlavor.Any())
                            {

                                var currDatetime = DateTime.Now;

                                foreach (var item_Flavor in goodsFlavor)
                                {
                                    var _GoodsFlavor = new GoodsFlavor()
                                    {
                                        Id = Luck.Common.Extensions.StringExtension.ToLong(IdWorker.Current.nextId()),
                                        GoodsID = string.Empty,
                                        FlavorName = item_Flavor.FlavorName,
                                        SelectType = item_Flavor.SelectType,
                                        IsMustBeSelected = item_Flavor.IsMustBeSelected,
                                        MinSelectedItems = item_Flavor.MinSelectedItems,
                                        MaxSelectedItems = item_Flavor.MaxSelectedItems,
                                        IsTemplate = 1,
                                        IsDelete = 0,
                                        CreateUid = shop.CreateUid,
                                        CreateTime = currDatetime.ToLongValue(),
                                        ShopID = shop.Id,
                                        CompID = shop.CompID,

                                    };

                                    myChainConn.Execute(SqlDbTool.GetInsertSql(_GoodsFlavor, "tbl_goods_flavor", "*"), transaction: myChainTran);

                                    foreach (var tmp_item in item_Flavor.Items)
                                    {
                                        //添加规格值
                                        var FlavorValue = new GoodsFlavorValue()
                                        {
                                            Id = Luck.Common.Extensions.StringExtension.ToLong(IdWorker.Current.nextId()),
                                            FlavorID = _GoodsFlavor.Id,
                                            ItemName = tmp_item.ItemName,
                                            ItemPrice = 0,
                                            IsSelected = tmp_item.IsSelected,
                                            ShopID = _GoodsFlavor.ShopID,
                                            CompID = _GoodsFlavor.CompID,
                                        };

                                        myChainConn.Execute(SqlDbTool.GetInsertSql(FlavorValue, "tbl_goods_flavor_value", "*"), transaction: myChainTran);
                                    }


                                }

                            }

                            if (UpdateChainInitState(item.ID, 1) < 1)
                            {
                                UpdateChainInitState(item.ID, 99);
                                if (IsTransfer)
                                    return new ToResultJson(0, "009901", $"更新企业初始化状态失败-{item.CompCode}-{item.CompName}");
                                throw new Exception($"更新企业初始化状态失败回滚事务-{item.CompCode}-{item.CompName}");
                            }
                            myChainTran.Commit();
                        }
                        catch (Exception x)
                        {
                            myChainTran.Rollback();
                            UpdateChainInitState(item.ID, 99);

                            if (IsTransfer)
                                return new ToResultJson(0, "009901", $"企业初始化失败-{item.CompCode}-{item.CompName}-{x.Message}");

                            throw x;
                        }
                    }
                } //if end
            }//if end
            return new ToResultJson(1, "");
        }
    }
}
