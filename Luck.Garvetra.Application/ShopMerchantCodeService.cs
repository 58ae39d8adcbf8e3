/*
 * Chooses the payment merchant credentials a chain store uses for an order. It also records how
 * often each shunted merchant code has been used, so that selection can rotate, and afterwards
 * stamps fee and order details onto online payment transaction records.
 * FindShopPayMerchantCodeInfo tries sources in a fixed priority and returns a
 * ShopMerchantCodePayOutDto. That DTO's MerchantCodeSource and MerShuntNumID are fed to
 * RecordMerchantCodeShuntNumNew after the payment attempt. LuckPayMentQuickPayEditNew and
 * GetRefundMerchatInfo start from the flow number or OutTradeNo of a payment, looking in the
 * payment database first and then in local tables. Most queries are scoped by the company in the
 * shared work context, and string values from callers or records pass through SqlEscape before
 * being placed in SQL text.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Derives from ServiceBase, which receives the _WorkContext that every method reads CompID,
    /// ShopID, UID and CompCode from.
    /// </summary>
    public class ShopMerchantCodeService : ServiceBase
    {
        /// <summary>
        /// Read and write helpers for the Garvetra database, built from the work context's read
        /// connection string and main connection string respectively.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper;
        /// <summary>
        /// Read and write helpers for the manage-center database, which holds store-merchant
        /// relations, shunt settings, shunt counters and merchant-manage rows.
        /// </summary>
        protected readonly ServerDapperHelper _ServerDapperHelper;
        protected readonly ServerDapperHelper _ServerWriteDapperHelper;
        /// <summary>
        /// Read helper for the payment database; the quick-pay log reads and updates instead create
        /// a MySqlDapperRepository on the same connection string.
        /// </summary>
        protected readonly ServerDapperHelper _LuckPaymentDapperHelper;

        public ShopMerchantCodeService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
            _LuckPaymentDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.LuckPaymentDbContextStr);
        }

        /// <summary>
        /// Doubles backslashes and single quotes so a value can sit inside a single-quoted MySQL
        /// literal; for example O'Neil\x becomes O''Neil\\x. Convert.ToString turns a null object
        /// into an empty string.
        /// </summary>
        private static string SqlEscape(object value)
        {
            return Convert.ToString(value)?.Replace("\\", "\\\\").Replace("'", "''");
        }

        //获取门店对应的多支付商户号
        public List<ShopMerchantCodeNew> GetShopMerchantList(string Id)
        {
            // Returns every undeleted store-to-merchant relation for the given store within the
            // current company; a null result from the helper is passed back as null rather than as
            // an empty list.
            var shopMerList = _ServerDapperHelper.Instance.Get<ShopMerchantCodeNew>($"SELECT * FROM tbl_merchant_shop_relation where CompID={_WorkContext.CompID} and ShopID='{SqlEscape(Id)}' and IsDelete = 0 ");
            if (shopMerList != null)
            {
                return shopMerList;
            }

            return null;
        }

        /// <summary>
        /// Only channel type "01" carries FenQi settings packed into the merchant code as
        /// code$flag[$num]. "M100$1$6" leaves PayMerchantCode "M100", IsEnablePayFenQi 1 and
        /// FenQiNum "6". "M100$0" changes only the first two fields and keeps the existing
        /// FenQiNum. A code with no '$' is left untouched, and a flag part that is not an integer
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private static void SplitFenQiInfo(ShopMerchantCodePayOutDto info)
        {
            if (info.PayChannelType != "01")
            {
                return;
            }
            var parts = info.PayMerchantCode.Split('$');
            if (parts.Length > 1)
            {
                info.PayMerchantCode = parts[0];
                info.IsEnablePayFenQi = Convert.ToInt32(parts[1]);
                info.FenQiNum = parts.Length > 2 ? parts[2] : info.FenQiNum;
            }
        }

        /// <summary>
        /// Marks the result as a successful new-style match and fills it from a MerchantCodeStr
        /// already split on '|' into merchant code, terminal ID and channel type, in that order.
        /// Callers check for exactly three parts first, because indices 0 to 2 are read unguarded.
        /// The FenQi split runs last because it depends on PayChannelType, which is only set here.
        /// </summary>
        private static void SetMerchantCode(ShopMerchantCodePayOutDto info, int source, string relationId, string shuntDetailId, string merchantManageId, string shuntNumId, string[] codes, string signKey)
        {
            info.IsNewMerchant = 1;
            info.status = 1;
            info.MerchantCodeSource = source;
            info.MerchantShopRelationID = relationId;
            info.MerchantShopShuntDetailID = shuntDetailId;
            info.ShopMerchantCodeID = merchantManageId;
            info.MerShuntNumID = shuntNumId;
            info.PayMerchantCode = codes[0];
            info.PayTerminalID = codes[1];
            info.PayChannelType = codes[2];
            info.PaySignKey = signKey;
            SplitFenQiInfo(info);
        }

        /// <summary>
        /// Looks up an undeleted merchant-manage row by Id alone; unlike most queries here it is
        /// not restricted by company.
        /// </summary>
        private MerchantCodeDto GetMerchantManage(string merchantManageId)
        {
            return _ServerDapperHelper.Instance.Single<MerchantCodeDto>($"SELECT * FROM tbl_merchant_manage where IsDelete = 0 and Id='{SqlEscape(merchantManageId)}'");
        }

        /// <summary>
        /// Tries sources in priority order, each guarded by status so the first that sets it to 1
        /// wins: the current user's preferred channel (source 3), the store's shunt rotation
        /// (source 2), the store's default relation (source 1), store-level keys (source 1,
        /// IsNewMerchant 0), then company-level data (source 0). Some misconfigurations return an
        /// error DTO at once instead of falling through. A status-1 result is still rejected if its
        /// sign key, terminal ID or merchant code is blank.
        /// </summary>
        public ShopMerchantCodePayOutDto FindShopPayMerchantCodeInfo(string shopId, int orderType, bool IsFenQiPay = false)
        {
            // An empty shopId falls back to the context store, so callers may pass null for the
            // current store.
            if (string.IsNullOrEmpty(shopId))
            {
                shopId = _WorkContext.ShopID;
            }
            int isMatched = 0;
            int shuntType = 0;
            // Order types 11 and 12 use shunt type 1 and every other order type uses 0. This picks
            // RechargePayChannel versus ConsumePayChannel on the user, and the matching shunt and
            // shunt_num rows.
            if (orderType == 11 || orderType == 12)
            {
                shuntType = 1;
            }
            // Status 0 means nothing has been chosen yet; each later tier checks it before
            // running, and SetMerchantCode switches it to 1.
            var result = new ShopMerchantCodePayOutDto { ShuntType = shuntType, status = 0, msg = "未配置支付商户信息" };

            // The shunt tiers only run when the company has an active shunt service log. A log
            // qualifies if it belongs to the context store (not necessarily shopId) with
            // IsPermanent 2 or 3, or has IsPermanent 0 or 1 for any store. It is active when
            // IsPermanent is 1 or 2, or when PassDate is positive and 23:59:59 on that day is
            // still in the future. So kinds 0 and 3 depend on PassDate: one dated today stays
            // active until the end of today.
            bool hasShuntService = false;
            var serviceLogs = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
            if (serviceLogs != null && serviceLogs.Any(p => p.ServiceName == "支付分流"))
            {
                var shuntLog = serviceLogs.FirstOrDefault(p => p.ServiceName == "支付分流"
                    && (p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3) || p.IsPermanent == 0 || p.IsPermanent == 1));
                if (shuntLog != null
                    && (shuntLog.IsPermanent == 1 || shuntLog.IsPermanent == 2
                        || shuntLog.PassDate > 0 && DateTime.Parse(StringExtension.ToDateTimeStrByLong(shuntLog.PassDate, "yyyy-MM-dd 23:59:59")) > DateTime.Now))
                {
                    hasShuntService = true;
                }
            }

            // Without company payment info no result is produced, since the store-level and
            // company-level fallbacks read channel, code and FenQi values from it.
            var compPayment = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            if (compPayment == null)
            {
                return new ShopMerchantCodePayOutDto { status = 0, msg = "企业支付信息不存在" };
            }

            // The store must exist in the current company; its PaySignKey, PayTerminalID and
            // PayMerchantCode feed the store-level fallback.
            var shop = _GarvetraDapperHelper.Instance.Single<ShopInfo>($"select * from tbl_shop where Id='{SqlEscape(shopId)}' and CompID={_WorkContext.CompID}");
            if (shop == null)
            {
                return new ShopMerchantCodePayOutDto { status = 0, msg = "门店信息不存在" };
            }

            // The user comes from the context UID, independent of shopId; a missing user only
            // skips the preferred-channel tier.
            var master = _GarvetraDapperHelper.Instance.Single<Master>($" select * from tbl_user where CompID={_WorkContext.CompID} and Id='{SqlEscape(_WorkContext.UID)}' ");
            // All relation-based tiers need at least one undeleted relation for this store; with
            // none, resolution goes straight to the store and company fallbacks.
            var relations = _ServerDapperHelper.Instance.Get<ShopMerchantCodeNew>($"SELECT * FROM tbl_merchant_shop_relation where CompID={_WorkContext.CompID} and ShopID='{SqlEscape(shop.Id)}' and IsDelete = 0 ");
            if (relations != null && relations.Any())
            {
                if (hasShuntService)
                {
                    if (master != null)
                    {
                        ShopMerchantCodeNew channel = null;
                        // The user's stored channel value is matched against relation Ids of this
                        // store only, so a channel set up for another store matches nothing.
                        string payChannel = shuntType == 1 ? master.RechargePayChannel : master.ConsumePayChannel;
                        if (!string.IsNullOrWhiteSpace(payChannel))
                        {
                            channel = relations.FirstOrDefault(p => p.Id == payChannel);
                        }
                        if (channel != null)
                        {
                            var merchant = GetMerchantManage(channel.MerchantManageID);
                            if (merchant != null)
                            {
                                // MerchantCodeStr must have exactly three '|' parts; otherwise
                                // this tier is skipped quietly and the shunt tier is tried.
                                var codes = merchant.MerchantCodeStr.Split('|');
                                if (codes.Length == 3)
                                {
                                    SetMerchantCode(result, 3, "", "", merchant.Id, "", codes, merchant.SignKey);
                                    isMatched = 1;
                                }
                            }
                        }
                    }

                    if (result.status == 0)
                    {
                        // There is one shunt configuration per store, company and shunt type; its
                        // ShuntRule is how many uses a detail gets before rotation moves on.
                        var shunt = _ServerDapperHelper.Instance.Single<ShopMerchantCodeShuntNew>($"select * from tbl_merchant_shop_shunt where ShopID='{SqlEscape(shopId)}' and CompID={_WorkContext.CompID} and ShuntType={shuntType} ");
                        if (shunt != null)
                        {
                            // Joins each shunt detail to its relation and merchant-manage row so
                            // credentials come back in one query. Details whose relation or
                            // merchant row is deleted are excluded by the IsDelete filters. The
                            // order of the returned list is the rotation order used below.
                            string detailSql = " SELECT sd.Id,sd.ShopID,sd.MerchantShopShuntID,sd.MerchantShopRelationID,re.MerchantManageID,ge.ChannelType,ge.MerchantCode,ge.MerchantCodeStr,ge.TerminalID,ge.SignKey,ge.WeChatFee,ge.AlipayFee,ge.DebitCardFee,ge.DebitCardFeeLimit,ge.CreditCardFee"
                                + " FROM tbl_merchant_shop_shunt_details sd LEFT JOIN tbl_merchant_shop_relation re ON re.Id = sd.MerchantShopRelationID LEFT JOIN tbl_merchant_manage ge ON ge.Id = re.MerchantManageID"
                                + $" WHERE sd.ShopID = '{SqlEscape(shopId)}' AND sd.CompID={_WorkContext.CompID} AND sd.MerchantShopShuntID = '{SqlEscape(shunt.Id)}' AND re.IsDelete = 0 AND ge.IsDelete = 0  ";
                            var details = _ServerDapperHelper.Instance.Get<ShopMerchantCodeShuntDetailsPayNewDto>(detailSql);
                            if (details != null && details.Any())
                            {
                                // For FenQi payments only channel "01" details are eligible; if
                                // there are none the call fails rather than falling back to the
                                // default relation.
                                if (IsFenQiPay)
                                {
                                    if (!details.Any(p => p.ChannelType == "01"))
                                    {
                                        return new ShopMerchantCodePayOutDto { status = 0, msg = "当前门店不支持花呗分期支付" };
                                    }
                                    details = details.Where(p => p.ChannelType == "01").ToList();
                                }

                                string shuntNumId = "";
                                ShopMerchantCodeShuntDetailsPayNewDto detail;
                                // Rotation reads the newest shunt_num row, whose MerchantManageID
                                // holds the detail Id used last. With details [A,B,C], ShuntRule 3
                                // and a row pointing at B: UseNum 2 keeps B and returns the row Id
                                // so its count is incremented. UseNum 3 moves to C with no row Id,
                                // so a new row is inserted, and a last detail of C wraps to A. One
                                // detail, no row, or a last detail no longer listed all pick the
                                // first.
                                if (details.Count == 1)
                                {
                                    detail = details[0];
                                }
                                else
                                {
                                    var shuntNum = _ServerDapperHelper.Instance.Single<ShopMerchantCodeShuntNumNew>($"select * from tbl_merchant_shop_shunt_num where ShopID='{SqlEscape(shopId)}' and CompID={_WorkContext.CompID} and ShuntType={shuntType} order by CreateTime desc LIMIT 1 ");
                                    if (shuntNum == null)
                                    {
                                        detail = details[0];
                                    }
                                    else
                                    {
                                        var lastDetail = details.FirstOrDefault(p => p.Id == shuntNum.MerchantManageID);
                                        if (lastDetail == null)
                                        {
                                            detail = details[0];
                                        }
                                        else if (shunt.ShuntRule > shuntNum.UseNum)
                                        {
                                            shuntNumId = shuntNum.Id;
                                            detail = lastDetail;
                                        }
                                        else
                                        {
                                            int index = details.IndexOf(lastDetail);
                                            detail = details.Count == index + 1 ? details[0] : details[index + 1];
                                        }
                                    }
                                }

                                // A detail with an empty MerchantCodeStr leaves status 0 so the
                                // default relation is tried, while a non-empty one with the wrong
                                // part count fails the whole call.
                                if (detail != null && !string.IsNullOrEmpty(detail.MerchantCodeStr))
                                {
                                    var codes = detail.MerchantCodeStr.Split('|');
                                    if (codes.Length != 3)
                                    {
                                        return new ShopMerchantCodePayOutDto { status = 0, msg = "分流商户号设置错误" };
                                    }
                                    SetMerchantCode(result, 2, detail.MerchantShopRelationID, detail.Id, detail.MerchantManageID, shuntNumId, codes, detail.SignKey);
                                    isMatched = 1;
                                }
                            }
                        }
                    }
                }

                // The default-relation tier runs when the shunt tiers did not apply or did not
                // match.
                if (result.status == 0)
                {
                    var defaultRelation = relations.FirstOrDefault(p => p.IsDefault == 1);
                    if (defaultRelation != null && !string.IsNullOrWhiteSpace(defaultRelation.MerchantManageID))
                    {
                        var merchant = GetMerchantManage(defaultRelation.MerchantManageID);
                        if (merchant != null)
                        {
                            var codes = merchant.MerchantCodeStr.Split('|');
                            // Unlike the preferred-channel tier, a malformed default code fails
                            // the call instead of falling back.
                            if (codes.Length != 3)
                            {
                                return new ShopMerchantCodePayOutDto { status = 0, msg = "门店默认商户号设置错误" };
                            }
                            SetMerchantCode(result, 1, "", "", merchant.Id, "", codes, merchant.SignKey);
                            isMatched = 1;
                        }
                    }
                }
            }

            // No relation tier matched, so store-level and then company-level credentials are
            // tried, each step guarded by status.
            if (isMatched == 0)
            {
                if (result.status == 0)
                {
                    // A store with its own key and terminal uses the company's merchant code,
                    // channel and FenQi settings alongside the store's key and terminal.
                    if (!string.IsNullOrEmpty(shop.PaySignKey) && !string.IsNullOrEmpty(shop.PayTerminalID))
                    {
                        result.IsNewMerchant = 0;
                        result.status = 1;
                        result.MerchantCodeSource = 1;
                        result.PayChannelType = compPayment.PayChannelType;
                        result.PayMerchantCode = compPayment.MerchantCode;
                        result.PaySignKey = shop.PaySignKey;
                        result.PayTerminalID = shop.PayTerminalID;
                        result.IsEnablePayFenQi = compPayment.IsEnablePayFenQi;
                        result.FenQiNum = compPayment.FenQiNum;
                    }
                    // When the store also has its own merchant code, this block overwrites the
                    // previous one with it. The company FenQi values set just above remain unless
                    // the channel is "01" and the store code carries '$' parts.
                    if (!string.IsNullOrEmpty(shop.PaySignKey) && !string.IsNullOrEmpty(shop.PayTerminalID) && !string.IsNullOrEmpty(shop.PayMerchantCode))
                    {
                        result.IsNewMerchant = 0;
                        result.status = 1;
                        result.MerchantCodeSource = 1;
                        result.PayChannelType = compPayment.PayChannelType;
                        result.PaySignKey = shop.PaySignKey;
                        result.PayTerminalID = shop.PayTerminalID;
                        result.PayMerchantCode = shop.PayMerchantCode;
                        SplitFenQiInfo(result);
                    }
                }
                // A company-level merchant-manage link gives a new-style result with source 0,
                // taking its credentials from the company payment record.
                if (result.status == 0 && !string.IsNullOrEmpty(compPayment.MerchantManageID))
                {
                    result.IsNewMerchant = 1;
                    result.status = 1;
                    result.MerchantCodeSource = 0;
                    result.MerchantShopRelationID = "";
                    result.MerchantShopShuntDetailID = "";
                    result.ShopMerchantCodeID = compPayment.MerchantManageID;
                    result.PayChannelType = compPayment.PayChannelType;
                    result.PaySignKey = compPayment.SignKey;
                    result.PayTerminalID = compPayment.TerminalID;
                    result.PayMerchantCode = compPayment.MerchantCode;
                    result.IsEnablePayFenQi = compPayment.IsEnablePayFenQi;
                    result.FenQiNum = compPayment.FenQiNum;
                }
                // As a last resort the company's plain payment fields become old-style
                // credentials, so status is always 1 after this block.
                if (result.status == 0)
                {
                    result.IsNewMerchant = 0;
                    result.status = 1;
                    result.MerchantCodeSource = 0;
                    result.PayChannelType = compPayment.PayChannelType;
                    result.PaySignKey = compPayment.SignKey;
                    result.PayTerminalID = compPayment.TerminalID;
                    result.PayMerchantCode = compPayment.MerchantCode;
                    result.IsEnablePayFenQi = compPayment.IsEnablePayFenQi;
                    result.FenQiNum = compPayment.FenQiNum;
                }
            }

            // Whichever tier matched, all three credentials must be non-blank; the failure DTO
            // returned here is new, so the source and shunt fields of the match are dropped.
            if (result.status == 1)
            {
                if (string.IsNullOrWhiteSpace(result.PaySignKey))
                {
                    return new ShopMerchantCodePayOutDto { status = 0, msg = "缺少支付终端密钥" };
                }
                if (string.IsNullOrWhiteSpace(result.PayTerminalID))
                {
                    return new ShopMerchantCodePayOutDto { status = 0, msg = "缺少支付终端号" };
                }
                if (string.IsNullOrWhiteSpace(result.PayMerchantCode))
                {
                    return new ShopMerchantCodePayOutDto { status = 0, msg = "缺少支付商户号" };
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the counters that FindShopPayMerchantCodeInfo rotates on, and only for shunt
        /// matches (source 2, IsNewMerchant 1). A successful payment adds 1 use; a failed one adds
        /// ShuntRule uses, so UseNum reaches ShuntRule and the next lookup moves to the next
        /// detail. For example, with ShuntRule 3 a failure on a fresh row stores UseNum 3. Errors
        /// are logged with part of the DTO and not rethrown.
        /// </summary>
        public void RecordMerchantCodeShuntNumNew(ShopMerchantCodePayOutDto merinfo, int orderType, bool IsSuccess = true)
        {
            try
            {
                if (merinfo.MerchantCodeSource == 2 && merinfo.IsNewMerchant == 1)
                {
                    int useNum = 1;
                    if (!IsSuccess)
                    {
                        // The shunt row is read for the context store, and with no row a failed
                        // payment still counts as a single use.
                        int shuntType = 0;
                        if (orderType == 11 || orderType == 12)
                        {
                            shuntType = 1;
                        }
                        var shunt = _ServerDapperHelper.Instance.Single<ShopMerchantCodeShuntNew>($"select * from tbl_merchant_shop_shunt where ShopID='{SqlEscape(_WorkContext.ShopID)}' and CompID={_WorkContext.CompID} and ShuntType={shuntType} ");
                        if (shunt != null)
                        {
                            useNum = shunt.ShuntRule;
                        }
                    }

                    // An empty MerShuntNumID means the lookup rotated or had no history, so a new
                    // row starts the count for the chosen detail; otherwise the existing row is
                    // incremented in place.
                    if (string.IsNullOrWhiteSpace(merinfo.MerShuntNumID))
                    {
                        // MerchantManageID stores the shunt detail Id, which the lookup compares
                        // against detail Ids. The merchant code is stored without any '$' suffix,
                        // and CreateTime is what makes this row the newest one read back.
                        var shuntNum = new ShopMerchantCodeShuntNumNew
                        {
                            Id = IdWorker.Current.nextId(false, 0L),
                            ShopID = _WorkContext.ShopID,
                            MerchantManageID = merinfo.MerchantShopShuntDetailID,
                            ChannelType = merinfo.PayChannelType,
                            MerchantCode = merinfo.PayMerchantCode.Split('$')[0],
                            TerminalID = merinfo.PayTerminalID,
                            SignKey = merinfo.PaySignKey,
                            UseNum = useNum,
                            ShuntType = merinfo.ShuntType,
                            CreateTime = DateTimeExtension.ToLongValue(DateTime.Now),
                            CompID = _WorkContext.CompID
                        };
                        // An Add result of 0 is treated as a failed insert and logged with the
                        // row's fields other than SignKey.
                        if (_ServerWriteDapperHelper.Instance.Add(shuntNum, "tbl_merchant_shop_shunt_num", "*") == 0)
                        {
                            var logInfo = new
                            {
                                shuntNum.Id,
                                shuntNum.ShopID,
                                shuntNum.MerchantManageID,
                                shuntNum.ChannelType,
                                shuntNum.MerchantCode,
                                shuntNum.TerminalID,
                                shuntNum.UseNum,
                                shuntNum.ShuntType,
                                shuntNum.CreateTime,
                                shuntNum.CompID
                            };
                            LoggerHelper.Redis($"新增连锁门店多商户号分流使用次数失败:{JsonConvert.SerializeObject(logInfo)} ");
                        }
                    }
                    else
                    {
                        // UseNum is added to rather than replaced, and CreateTime is refreshed so
                        // this row stays the newest for the store and shunt type.
                        string sql = " update tbl_merchant_shop_shunt_num set UseNum=UseNum+@UseNum,CreateTime=@CreateTime,ChannelType=@ChannelType,MerchantCode=@MerchantCode,TerminalID=@TerminalID,SignKey=@SignKey,MerchantManageID=@MerchantManageID where Id=@Id ";
                        var param = new
                        {
                            Id = merinfo.MerShuntNumID,
                            CreateTime = DateTimeExtension.ToLongValue(DateTime.Now),
                            ChannelType = merinfo.PayChannelType,
                            MerchantCode = merinfo.PayMerchantCode,
                            TerminalID = merinfo.PayTerminalID,
                            SignKey = merinfo.PaySignKey,
                            UseNum = useNum,
                            MerchantManageID = merinfo.MerchantShopShuntDetailID
                        };
                        if (_ServerWriteDapperHelper.Instance.Update(sql, param) == 0)
                        {
                            LoggerHelper.Redis($"修改连锁门店多商户号分流使用次数失败:{sql} ");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // merinfo may be null if the exception came from dereferencing it, in which case
                // the log payload is null.
                var logInfo = merinfo == null ? null : new
                {
                    merinfo.MerchantCodeSource,
                    merinfo.IsNewMerchant,
                    merinfo.ShuntType,
                    merinfo.MerShuntNumID,
                    merinfo.MerchantShopShuntDetailID,
                    merinfo.PayChannelType,
                    merinfo.PayMerchantCode,
                    merinfo.PayTerminalID
                };
                LoggerHelper.Error($"记录连锁门店多商户号分流使用次数异常:{ex.Message}--{JsonConvert.SerializeObject(logInfo)} ", ex);
            }
        }

        /// <summary>
        /// Finds the pending payment row for the order and the matching quick-pay log in the
        /// payment database. It then works out fee and pay mode and writes order, store and fee
        /// details to the log, and the fee to the payment row. Any missing link returns early;
        /// exceptions are logged and not rethrown.
        /// </summary>
        public void LuckPayMentQuickPayEditNew(string orderId, string orderCode, int orderType, int source)
        {
            try
            {
                LoggerHelper.Info("线上支付交易记录修改" + orderId);
                // Only an unsettled payment (OrderStatus 0) with one of the listed codes and a
                // non-empty PayContent qualifies; PayContent is the flow number used to find the
                // external records.
                var payment = _GarvetraDapperWriteHelper.Instance.Single<OrderPayment>($" select * from tbl_order_payment where CompID={_WorkContext.CompID} and OrderID='{SqlEscape(orderId)}' and OrderStatus=0 and PaymentCode in('010','020','004','200') and PayContent!='' and PayContent is not null  ");
                if (payment == null || string.IsNullOrWhiteSpace(payment.PayContent))
                {
                    return;
                }
                LoggerHelper.Info("线上支付交易记录修改payinfo" + JsonConvert.SerializeObject(payment));

                // Escaped once here and reused in every later query built from the flow number.
                string payContent = SqlEscape(payment.PayContent);
                Luck.Server.Domain.Entities.QuickPayLog quickPayLog = null;
                BankCardPayLog bankCardLog = null;
                // Payment code "004" goes through the bank card log first. Its channel types "06"
                // and "08" find the quick-pay log by OrderNum, while other channels and other
                // payment codes find it by FlowNo, always with OperateType 0.
                if (payment.PaymentCode == "004")
                {
                    bankCardLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<BankCardPayLog>($"select * from tbl_bankcardpay_log where PayFlowNo='{payContent}'");
                    if (bankCardLog != null)
                    {
                        if (bankCardLog.ChannelType == "06" || bankCardLog.ChannelType == "08")
                        {
                            quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>($"select * from tbl_quickpaylog where OrderNum='{payContent}' and OperateType=0 ");
                        }
                        else
                        {
                            quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>($"select * from tbl_quickpaylog where FlowNo='{payContent}' and OperateType=0 ");
                        }
                    }
                }
                else
                {
                    quickPayLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>($"select * from tbl_quickpaylog where FlowNo='{payContent}' and OperateType=0 ");
                }

                if (quickPayLog == null)
                {
                    LoggerHelper.Redis($"线上消费支付交易记录不存在：PayContent-{payment.PayContent}");
                    return;
                }

                // Defaults are no fee and pay mode 1; hasFee records whether a merchant row was
                // found to take rates from.
                decimal payFee = 0m;
                decimal feeRate = 0m;
                int payMode = 1;
                int hasFee = 0;
                if (payment.PaymentCode == "004")
                {
                    // Card payments start at mode 3 and become mode 4 when BankCardType is 1,
                    // whether or not the device lookup succeeded.
                    payMode = 3;
                    if (bankCardLog != null)
                    {
                        // The rates come from the merchant-manage row linked to the POS device
                        // that took the card, found by its serial number within the company.
                        var device = _ServerDapperHelper.Instance.Single<CompPosDeviceNew>($"SELECT * FROM tbl_merchant_posdevice where DeviceSN = '{SqlEscape(bankCardLog.SN)}' and CompID={_WorkContext.CompID} and IsDelete=0;");
                        if (device != null)
                        {
                            var merchant = GetMerchantManage(device.MerchantManageID);
                            if (merchant != null)
                            {
                                // Rates are per thousand: an amount of 500 at rate 6 gives 3.0
                                // before CommonUtil.Precision is applied with 0 as its second
                                // argument. Debit fees are capped only when DebitCardFeeLimit is
                                // positive, so a computed 30 with a limit of 20 becomes 20.
                                if (bankCardLog.BankCardType == 1)
                                {
                                    feeRate = merchant.CreditCardFee;
                                    payFee = CommonUtil.Precision(payment.PayAmount * (feeRate / 1000m), 0);
                                }
                                else
                                {
                                    feeRate = merchant.DebitCardFee;
                                    payFee = CommonUtil.Precision(payment.PayAmount * (feeRate / 1000m), 0);
                                    if (merchant.DebitCardFeeLimit > 0m && payFee > merchant.DebitCardFeeLimit)
                                    {
                                        payFee = merchant.DebitCardFeeLimit;
                                    }
                                }
                                hasFee = 1;
                            }
                        }
                        if (bankCardLog.BankCardType == 1)
                        {
                            payMode = 4;
                        }
                    }
                }
                else
                {
                    string merchantManageId = string.Empty;
                    // Sources 4 and 5 use pay mode 2; other online sources keep mode 1.
                    if (source == 4 || source == 5)
                    {
                        payMode = 2;
                    }
                    // The merchant used for the online order is recorded on the order-temp row
                    // keyed by OutTradeNo; the table named in configuration on the payment
                    // database is checked first, then the local tbl_order_temp.
                    string todoOrderTable = Configs.AppSettingsValue("OnlinePayTodoOrder", "");
                    var orderTemp = _LuckPaymentDapperHelper.Instance.Single<OrderTemp>($" select * from {todoOrderTable} where CompID={_WorkContext.CompID} and OutTradeNo='{payContent}' ");
                    if (orderTemp != null && !string.IsNullOrWhiteSpace(orderTemp.Id))
                    {
                        merchantManageId = orderTemp.ShopMerchantCodeID;
                    }
                    else
                    {
                        var localOrderTemp = _GarvetraDapperWriteHelper.Instance.Single<OrderTemp>($" select * from tbl_order_temp where CompID={_WorkContext.CompID} and OutTradeNo='{payContent}' ");
                        if (localOrderTemp != null && !string.IsNullOrWhiteSpace(localOrderTemp.Id))
                        {
                            merchantManageId = localOrderTemp.ShopMerchantCodeID;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(merchantManageId))
                    {
                        var merchant = GetMerchantManage(merchantManageId);
                        if (merchant != null)
                        {
                            // The rate column is chosen by payment code; a code with no case keeps
                            // both values at 0 while hasFee still becomes 1.
                            switch (payment.PaymentCode)
                            {
                                case "010":
                                    feeRate = merchant.WeChatFee;
                                    payFee = CommonUtil.Precision(payment.PayAmount * (feeRate / 1000m), 0);
                                    break;
                                case "020":
                                    feeRate = merchant.AlipayFee;
                                    payFee = CommonUtil.Precision(payment.PayAmount * (feeRate / 1000m), 0);
                                    break;
                                case "004":
                                    feeRate = merchant.DebitCardFee;
                                    payFee = CommonUtil.Precision(payment.PayAmount * (feeRate / 1000m), 0);
                                    if (merchant.DebitCardFeeLimit > 0m && payFee > merchant.DebitCardFeeLimit)
                                    {
                                        payFee = merchant.DebitCardFeeLimit;
                                    }
                                    break;
                                case "0041":
                                    feeRate = merchant.CreditCardFee;
                                    break;
                            }
                            hasFee = 1;
                        }
                        if (hasFee == 0)
                        {
                            feeRate = 0m;
                            payFee = 0m;
                        }
                    }
                }

                // A missing store leaves ShopName empty rather than stopping the update.
                var shop = _GarvetraDapperWriteHelper.Instance.Single<ShopInfo>($" select * from tbl_shop where Id='{SqlEscape(payment.ShopID)}' and CompID={_WorkContext.CompID} ");
                string shopName = shop != null ? shop.ShopName : "";
                // The quick-pay log row is updated by the Id found above; MasterID is set to the
                // user who created the payment.
                string sql = " update tbl_quickpaylog set CompID=@CompID,ShopID=@ShopID,MasterID=@MasterID,OrderID=@OrderID,OrderCode=@OrderCode,OrderType=@OrderType,PayFee=@PayFee,FeeRate=@FeeRate,PayMode=@PayMode,ShopName=@ShopName,CompCode=@CompCode where Id=@Id ";
                var param = new
                {
                    Id = quickPayLog.Id,
                    CompID = _WorkContext.CompID,
                    ShopID = payment.ShopID,
                    MasterID = payment.CreateUid,
                    OrderID = orderId,
                    OrderCode = orderCode,
                    OrderType = orderType,
                    PayFee = payFee,
                    FeeRate = feeRate,
                    PayMode = payMode,
                    ShopName = shopName,
                    CompCode = _WorkContext.CompCode
                };
                LoggerHelper.Info("线上支付交易记录修改交易记录sql--" + sql);
                // A result of 0 or less is logged but does not stop the fee update on the payment
                // row.
                if (new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Update(sql, param) <= 0)
                {
                    LoggerHelper.Redis($"线上消费支付交易记录修改失败：Sql-{sql}");
                }

                // Wrapped on its own so a failure on the local payment row is logged separately,
                // after the payment-database update has already been attempted.
                try
                {
                    int count = _GarvetraDapperWriteHelper.Instance.Update("update tbl_order_payment set PayFee=@PayFee,FeeRate=@FeeRate where Id=@Id and CompID=@CompID",
                        new { PayFee = payFee, FeeRate = feeRate, Id = payment.Id, CompID = _WorkContext.CompID });
                    if (count <= 0)
                    {
                        LoggerHelper.Redis($"线上消费支付交易记录修改失败：Sql-{count}");
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"线上消费支付记录订单支付手续费信息失败：{ex.Message}", ex);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"线上消费支付交易记录修改异常：OrderID-{orderId}", ex);
            }
        }

        /// <summary>
        /// Returns the credentials recorded for the payment identified by outTradeNo. The active
        /// and log order tables on the payment database are searched together with UNION, with
        /// aliases mapping columns onto CompPaymentDto. If neither has the trade, the local
        /// tbl_order_temp is used, where the key column is named `Key`. A found record gets
        /// IsEnableQuickPayment 1, and null means the trade was found nowhere.
        /// </summary>
        public CompPaymentDto GetRefundMerchatInfo(string outTradeNo)
        {
            string todoOrderTable = Configs.AppSettingsValue("OnlinePayTodoOrder", "");
            string todoOrderLogTable = Configs.AppSettingsValue("OnlinePayTodoOrderLog", "");
            string compCode = SqlEscape(_WorkContext.CompCode);
            string tradeNo = SqlEscape(outTradeNo);
            var payment = _LuckPaymentDapperHelper.Instance.Single<CompPaymentDto>(
                $"SELECT MerchantNo as MerchantCode,TerminalId as TerminalID,SignKey,ChannelType as PayChannelType FROM {todoOrderTable} where  CompCode='{compCode}' and OutTradeNo='{tradeNo}'"
                + $" UNION SELECT MerchantNo as MerchantCode,TerminalId as TerminalID,SignKey,ChannelType as PayChannelType FROM {todoOrderLogTable} where  CompCode='{compCode}' and OutTradeNo='{tradeNo}'");
            if (payment == null)
            {
                payment = _GarvetraDapperWriteHelper.Instance.Single<CompPaymentDto>($"SELECT MerchantNo as MerchantCode,Terminalid as TerminalID,`Key` as SignKey,ChannelType as PayChannelType FROM tbl_order_temp where  CompID={_WorkContext.CompID} and OutTradeNo='{tradeNo}'");
            }
            if (payment != null)
            {
                payment.IsEnableQuickPayment = 1;
            }
            return payment;
        }
    }
}
