/*
 * Reads and writes one company's settings, which are held in four stores: consume settings, member
 * settings, a payment row and per-shop give-account rules. The payment row's PaymentConfig is a
 * JSON list of enabled payment entries, and the row also holds two default payment codes.
 * GetCacheByCompID merges the first three stores through GetByCompID into one SysArgumentsDto,
 * caches it under the lowercased company code, and then overlays the current shop's give-account
 * rule. Most write methods stage an Update, commit the shared unit of work, log the change with
 * the commit result, and on success call RemoveCacheList so the next read rebuilds the entry.
 * Payment entries are stored as raw codes; SetShowPayMent folds them into the 005 and 009 group
 * tiles only in the list it hands back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Every method works on the company in _WorkContext.CompID, except InitRevokePwd and
    /// GetRevokePwd, which take the company id as an argument; results use status 1 with "000000"
    /// for success.
    /// </summary>
    public class SysArgumentService : ServiceBase
    {
        /// <summary>
        /// All four repositories are built on the same _UnitOfWork contexts, so an Update staged
        /// through any of them is written by the next _UnitOfWork.Commit, whichever method makes
        /// that call.
        /// </summary>
        private readonly ISysConsumeConfigRepository _SysConsumeConfigRepository;
        private readonly ISysMemberConfigRepository _SysMemberConfigRepository;
        private readonly ISysPaymentConfigRepository _SysPaymentConfigRepository;
        private readonly ISysGiveAccountConfigRepository _SysGiveAccountConfigRepository;
        /// <summary>
        /// Used only by GetGiveAccountShopSetting for a raw SQL join; it opens its own connection
        /// with the read connection string, outside the unit of work, so it does not see changes
        /// that are staged but not yet committed.
        /// </summary>
        private readonly GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// Each repository gets both the write context and the read context from the base class
        /// unit of work, and the helper is fixed to MySQL.
        /// </summary>
        public SysArgumentService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _SysConsumeConfigRepository = new SysConsumeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysMemberConfigRepository = new SysMemberConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysPaymentConfigRepository = new SysPaymentConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysGiveAccountConfigRepository = new SysGiveAccountConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MYSQL, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 保存新的json到设置的支付方式列表
        /// </summary>
        /// <param name="paymentConfigList"></param>
        /// <returns></returns>
        private ToResultJson SetJson2PaymentConfig(List<PaymentConfigDto> paymentConfigList)
        {
            // The whole list is serialized and replaces the stored JSON, so the caller must pass
            // every entry it wants kept, in display order; passing only the changed entry would
            // drop all the others.
            var newJson = JsonConvert.SerializeObject(paymentConfigList);

            // The company's payment row has to exist already; this method only updates it and has
            // no path that creates one.
            var payment = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            payment.PaymentConfig = newJson;
            _SysPaymentConfigRepository.Update(payment);

            // The commit result becomes 1 or 0, so the same value serves as the status and as the
            // byte outcome passed to CreateLog.
            int iResult = _UnitOfWork.Commit() ? 1 : 0;

            // The log is written whether or not the commit succeeded, with no old value and the
            // new list as the new value.
            CreateLog(null, paymentConfigList, ActionsType.Modify, I18n.T("全局参数设置"), "设置开启支付方式", (byte)iResult);

            if (iResult == 1)
            {
                RemoveCacheList();
                // The result's data is the caller's own list instance. When SetShowPayMent later
                // rewrites codes and removes entries in that list, the returned data shows the
                // grouped display form.
                return new ToResultJson(1, "000000")
                {
                    data = paymentConfigList
                };
            }

            // On a failed commit the cache is left in place, and the caller's list is not attached
            // to the failure result.
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 设置在前台是否显示
        /// </summary>
        /// <param name="code"></param>
        /// <param name="onOff"></param>
        /// <returns></returns>
        public ToResultJson SetShowPayMent(string code, bool onOff)
        {
            // Every check starts from the full payment type list, so a code unknown to that list
            // is refused even if it appears in the stored config.
            var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            var allpays = customPaymentTypeService.AllPaymentList(false);
            var cPayments = new List<PaymentTypeDto>();
            // "005" is a group code standing for 010, 020, 200 and 300, and "009" stands for 006,
            // 007 and 008. Switching either group on or off adds or removes every member of the
            // group together.
            if (code == "005")
            {
                cPayments = allpays.Where(x => x.PaymentCode == "010" || x.PaymentCode == "020" || x.PaymentCode == "200" || x.PaymentCode == "300").ToList();
            }
            else if (code == "009")
            {
                cPayments = allpays.Where(x => x.PaymentCode == "006" || x.PaymentCode == "007" || x.PaymentCode == "008").ToList();
            }
            else
            {
                cPayments = allpays.Where(x => x.PaymentCode == code).ToList();
            }

            // ToList never yields null, so in practice this catches an unknown code, or a group
            // code whose members are all absent from the payment type list; either way nothing is
            // saved.
            if (cPayments == null || !cPayments.Any())
            {
                return new ToResultJson(0, "110201");
            }

            // The stored entries come from the cached settings rather than a fresh read of the
            // payment row.
            var setting = GetCacheByCompID();
            List<PaymentConfigDto> paymentConfigList = new List<PaymentConfigDto>();
            // Stored entries whose code is no longer in the payment list are dropped, and icons
            // are refreshed from the current list, so the next save also prunes stale codes.
            if (setting.PaymentConfig != null && setting.PaymentConfig.Count > 0)
            {
                foreach (var item in setting.PaymentConfig)
                {
                    if (allpays.Any(x => x.PaymentCode == item.code))
                    {
                        // The icon is copied from the first payment type with that code onto the
                        // stored entry object, and the stored name is kept as it is.
                        item.icon = allpays.Where(x => x.PaymentCode == item.code).FirstOrDefault().Icon;
                        // Kept entries stay in their stored order, which is the order the list is
                        // saved and shown in.
                        paymentConfigList.Add(item);
                    }
                }
            }


            // removes is computed here from the pruned list, before the on/off branch, but only
            // the off path uses it. For example, switching off 009 with 001, 006 and 007 stored
            // gives removes = [006, 007].
            var removes = new List<PaymentConfigDto>();
            if (code == "005")
            {
                removes = paymentConfigList.Where(x => x.code == "010" || x.code == "020" || x.code == "200" || x.code == "300").ToList();
            }
            else if (code == "009")
            {
                removes = paymentConfigList.Where(x => x.code == "006" || x.code == "007" || x.code == "008").ToList();
            }
            else
            {
                removes = paymentConfigList.Where(x => x.code == code).ToList();
            }
            if (onOff)
            {

                // Both flags describe groups that are already stored, not the one being switched
                // on. Turning on 005 when no member of it is stored therefore leaves IsSanke false
                // and falls to the last branch.
                bool IsYunfu = paymentConfigList.Any(p => p.code == "006" || p.code == "007" || p.code == "008");
                bool IsSanke = paymentConfigList.Any(p => p.code == "020" || p.code == "010" || p.code == "200" || p.code == "300");
                // Each group counts as one tile on the till, but every code is stored. The caps
                // below count stored entries, so they grow with the group size. For example, with
                // both groups on and all four scan codes, the cap is 13.
                int max = 10;
                // Example: with 001, 002, 006, 007, 008, 010, 020 and 200 stored, both flags are
                // true and there are three scan codes, so max is 12. With 8 entries the add goes
                // ahead; 12 or more would be refused.
                if (IsSanke && IsYunfu)
                {
                    //两个都开放 显示油品账户 (存在扫码类型显示，普通免现金支付也显示)
                    //这里是加上油品账户，扫码类型和普通免现金，如果后台扫码类型加了一种，这里就加1
                    if (paymentConfigList.Count(p => p.code == "020" || p.code == "010" || p.code == "200" || p.code == "300") == 4)
                    {
                        max = 13;
                    }
                    else
                    {
                        max = 12;
                    }

                    // Each cap is checked against the list as it stands before the new entries are
                    // appended, and a refusal returns without saving anything.
                    if (paymentConfigList.Count >= max)
                    {
                        return new ToResultJson(0, "110204");
                    }
                }
                else if (IsSanke)
                {
                    //后台开启了云付,显示为显示油品账户
                    if (paymentConfigList.Count(p => p.code == "020" || p.code == "010" || p.code == "200" || p.code == "300") == 4)
                    {
                        // When only the scan group is stored, all four scan codes raise the cap to
                        // 11, and fewer leave it at 10.
                        max = 11;
                    }
                    else
                    {
                        max = 10;
                    }

                    if (paymentConfigList.Count >= max)
                    {
                        return new ToResultJson(0, "110204");
                    }
                }
                else if (IsYunfu)
                {
                    // When only the oil-account group is stored, the cap is a flat 12, whatever
                    // the number of its members.
                    if (paymentConfigList.Count >= 12)
                    {
                        return new ToResultJson(0, "110204");
                    }
                }
                else
                {
                    //开放扫码类型才能开放扫码类型
                    if (code == "005")
                    {
                        // When neither group is stored, the cap depends on what is being switched
                        // on: 11 before adding the scan group, 12 before the oil-account group,
                        // and 10 for a single code. For example, 10 stored entries and code 001 is
                        // refused.
                        if (paymentConfigList.Count >= 11)
                        {
                            return new ToResultJson(0, "110204");
                        }
                    }
                    else if (code == "009")
                    {
                        if (paymentConfigList.Count >= 12)
                        {
                            return new ToResultJson(0, "110204");
                        }
                    }
                    else
                    {
                        if (paymentConfigList.Count >= 10)
                        {
                            return new ToResultJson(0, "110204");
                        }
                    }
                }

                // Switching on a code that is already stored is refused rather than adding a
                // second copy. For the 009 group, any one of 006, 007 or 008 being stored counts
                // as already on.
                var hasCurr = paymentConfigList.Any(x => x.code == code);
                if (code == "005")
                {
                    // The "005" duplicate check leaves out 300, so a list holding only 300 from
                    // that group lets the group be added again.
                    hasCurr = paymentConfigList.Any(x => x.code == "010" || x.code == "020" || x.code == "200");
                }
                else if (code == "009")
                {
                    hasCurr = paymentConfigList.Any(x => x.code == "006" || x.code == "007" || x.code == "008");
                }
                if (hasCurr)
                {
                    // The duplicate refusal returns before any entry is appended, so nothing is
                    // saved.
                    return new ToResultJson(0, "110205");
                }
                // New entries are appended in payment type list order, after every existing entry,
                // so a newly enabled payment shows last.
                foreach (var item in cPayments)
                {
                    var showPayMent = new PaymentConfigDto()
                    {
                        icon = item.Icon,
                        code = item.PaymentCode,
                        name = item.PaymentName
                    };
                    paymentConfigList.Add(showPayMent);
                }

                // The list is saved in raw codes first. It is only grouped into 005/009 for
                // display after a successful save, so the stored JSON never holds the group codes.
                var json = SetJson2PaymentConfig(paymentConfigList);
                // The display mapping runs only after a successful save; on failure the list keeps
                // its raw codes.
                if (json.status == 1)
                {
                    //转换显示的值
                    foreach (var item in paymentConfigList)
                    {
                        // Entries are changed in place, so each stored code's entry object is
                        // renamed to the group code, name and icon. The stored JSON was serialized
                        // before this point and keeps the raw codes.
                        if (item.code == "010" || item.code == "020" || item.code == "200" || item.code == "300")
                        {
                            item.code = "005";
                            item.name = "扫码";
                            item.icon = "saoma.png";
                        }
                        if (item.code == "006" || item.code == "007" || item.code == "008")
                        {
                            item.code = "009";
                            item.name = "油品账户";
                            item.icon = "oilaccount.png";
                        }
                    }
                    // After the group is mapped, up to four entries share code 005. On enabling,
                    // two are removed, so a full group still shows duplicates. The disable path
                    // below removes only one.
                    if (paymentConfigList.Count(p => p.code == "005") > 1)
                    {
                        paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "005"));
                        paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "005"));
                    }
                    if (paymentConfigList.Any(p => p.code == "009"))
                    {
                        // Example: 006, 007 and 008 map to three 009 entries, and removing two of
                        // them leaves a single oil-account tile.
                        paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "009"));
                        paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "009"));
                        // The oil-account tile is removed completely when the oils.oilsaccount
                        // module is missing. A null SoftModuleJson throws here.
                        if (!_WorkContext.SoftModuleJson.Contains("oils.oilsaccount"))
                        {
                            paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "009"));
                        }
                    }
                }
                // The caller receives SetJson2PaymentConfig's result, whose data is the list as
                // modified above.
                return json;
            }
            else
            {
                // A payment that is still the walk-in or member top-up default cannot be turned
                // off; the default must be changed first. For 009, only the member default is
                // checked, because SetSankeDefaultPayment already refuses oil-account codes.
                if (code == "005")
                {
                    // For 005, a Sanke default on any scan code blocks the switch-off, and it is
                    // checked before the member default, so the Sanke refusal is returned when
                    // both match.
                    if (setting.SankeDefaultPayment == "010" || setting.SankeDefaultPayment == "020" || setting.SankeDefaultPayment == "200" || setting.SankeDefaultPayment == "300")
                    {
                        return new ToResultJson(0, "110207");
                    }
                    else if (setting.MemberDefaultPayment == "010" || setting.MemberDefaultPayment == "020" || setting.MemberDefaultPayment == "200" || setting.MemberDefaultPayment == "300")
                    {
                        return new ToResultJson(0, "110208");
                    }
                }
                else if (code == "009")
                {
                    if (setting.MemberDefaultPayment == "006" || setting.MemberDefaultPayment == "007" || setting.MemberDefaultPayment == "008")
                    {
                        return new ToResultJson(0, "110208");
                    }
                }
                else
                {
                    // For a single code, a match on either default blocks the change, and nothing
                    // is removed or saved.
                    if (setting.SankeDefaultPayment == code)
                    {
                        return new ToResultJson(0, "110207");
                    }
                    else if (setting.MemberDefaultPayment == code)
                    {
                        return new ToResultJson(0, "110208");
                    }
                }


                // An empty removes means the code, or every member of the group, is not stored, so
                // there is nothing to switch off; a failure result is returned without a save.
                if (removes != null && removes.Any())
                {
                    foreach (var remItem in removes)
                    {
                        // removes was taken from this same list, so Remove matches by reference
                        // and only fails if an entry was already taken out.
                        if (!paymentConfigList.Remove(remItem))
                        {
                            return new ToResultJson(0, "110202");
                        }
                    }

                    // The list saved here is the pruned stored list minus removes, in its stored
                    // order.
                    var json = SetJson2PaymentConfig(paymentConfigList);
                    if (json.status == 1)
                    {
                        //转换显示的值
                        foreach (var item in paymentConfigList)
                        {
                            // This is the same display mapping as on the enable path, applied in
                            // place to the saved list after a successful save.
                            if (item.code == "010" || item.code == "020" || item.code == "200" || item.code == "300")
                            {
                                item.code = "005";
                                item.name = "扫码";
                                item.icon = "saoma.png";
                            }
                            if (item.code == "006" || item.code == "007" || item.code == "008")
                            {
                                item.code = "009";
                                item.name = "油品账户";
                                item.icon = "oilaccount.png";
                            }
                        }
                        if (paymentConfigList.Count(p => p.code == "005") > 1)
                        {
                            paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "005"));
                        }
                        // Example: switching off 001 while 006, 007 and 008 are still stored
                        // leaves one 009 tile in the returned list.
                        if (paymentConfigList.Any(p => p.code == "009"))
                        {
                            paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "009"));
                            paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "009"));
                            if (!_WorkContext.SoftModuleJson.Contains("oils.oilsaccount"))
                            {
                                paymentConfigList.Remove(paymentConfigList.FirstOrDefault(p => p.code == "009"));
                            }
                        }
                    }
                    // On a failed save the list keeps its raw codes and the cache is untouched.
                    return json;
                }
                else
                    return new ToResultJson(0, "110203");
            }
        }

        /// <summary>
        /// 企业关闭花呗分期支付方式
        /// </summary>
        public ToResultJson CompCloseFenQiPayMent()
        {
            // Every case where 021 is not stored returns success with no write, so calling this
            // again after a successful close changes nothing.
            var payment = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID); //获取指定公司的支付方式设置 value.CompID
            // An empty config means nothing is enabled, so closing counts as a success with no
            // write.
            if (string.IsNullOrWhiteSpace(payment.PaymentConfig))
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                // A stored JSON text of "null" gives a null list, which the else branch below
                // treats as nothing to close.
                var payMent = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(payment.PaymentConfig);
                if (payMent != null && payMent.Any())
                {
                    // payment2 is a reflected deep copy taken before any change, so the log can
                    // show the old defaults and old config beside the new ones.
                    var payment2 = payment.DeepCopyByReflect();
                    if (!payMent.Any(p => p.code == "021"))
                    {
                        //开通的支付方式中，没有花呗分期
                        return new ToResultJson(1, "000000");
                    }
                    else
                    {
                        // A walk-in default of 021 falls back to cash (001), else to the first
                        // remaining code other than 002/003, else to an empty string. 002 and 003
                        // are skipped because SetSankeDefaultPayment refuses them as defaults.
                        if (payment.SankeDefaultPayment == "021")
                        {
                            //默认支付方式为花呗分期时处理
                            var tempPaymentConfig = payMent.Where(p => p.code != "021" && p.code != "002" && p.code != "003");
                            // Example: with 021, 002 and 010 stored and Sanke default 021,
                            // filtering leaves [010]; there is no 001, so the Sanke default
                            // becomes 010.
                            if (tempPaymentConfig.Any())
                            {
                                if (tempPaymentConfig.Any(p => p.code == "001"))
                                {
                                    //优先选择现金
                                    payment.SankeDefaultPayment = "001";
                                }
                                else
                                {
                                    //如果没有，取第一条
                                    payment.SankeDefaultPayment = tempPaymentConfig.FirstOrDefault().code;
                                }
                            }
                            else
                            {
                                //清空
                                payment.SankeDefaultPayment = "";
                            }
                        }
                        // The member top-up fallback skips only 021, so 002 or 003 may become the
                        // member default.
                        if (payment.MemberDefaultPayment == "021")
                        {
                            //会员充值默认支付方式为花呗分期时处理
                            var tempPaymentConfig = payMent.Where(p => p.code != "021");
                            // Example: with 021 and 003 stored and member default 021, filtering
                            // leaves [003], so the member default becomes 003.
                            if (tempPaymentConfig.Any())
                            {
                                if (tempPaymentConfig.Any(p => p.code == "001"))
                                {
                                    //优先选择现金
                                    payment.MemberDefaultPayment = "001";
                                }
                                else
                                {
                                    //如果没有，取第一条
                                    payment.MemberDefaultPayment = tempPaymentConfig.FirstOrDefault().code;
                                }
                            }
                            else
                            {
                                //清空
                                payment.MemberDefaultPayment = "";
                            }
                        }
                        // Find gives the first 021 entry and Remove takes out that object; the
                        // remaining entries keep their order.
                        var sankepayment = payMent.Find(p => p.code == "021");//关闭花呗分期的支付方式
                        payMent.Remove(sankepayment);
                        if (payMent.Any())
                        {
                            payment.PaymentConfig = JsonConvert.SerializeObject(payMent);
                        }
                        else
                        {
                            // An empty list is stored as an empty string rather than "[]",
                            // matching the empty check at the top.
                            payment.PaymentConfig = "";
                        }
                        // The changed defaults and the pruned config sit on the same entity, so
                        // one Update and one commit save them together.
                        _SysPaymentConfigRepository.Update(payment);
                        int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

                        CreateLog(payment2, payment, ActionsType.Modify, I18n.T("全局参数设置"), "企业关闭花呗分期支付方式", (byte)iResult);

                        if (iResult == 1)
                        {
                            // The cache is cleared only on success; a failed commit leaves the
                            // cached settings as they were.
                            RemoveCacheList();
                            return new ToResultJson(1, "000000");
                        }
                        return new ToResultJson(0, "009902");
                    }

                }
                else
                {
                    // A null or empty deserialized list is treated like an empty config: success
                    // with no write.
                    return new ToResultJson(1, "000000");
                }
            }
        }

        /// <summary>
        /// 企业关闭油品账户支付方式
        /// </summary>
        public ToResultJson CloseOilAccountPayMent()
        {
            // Follows the same flow as CompCloseFenQiPayMent, but closes the whole oil-account
            // group of 006, 007 and 008 at once.
            var payment = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID); //获取指定公司的支付方式设置 value.CompID
            if (string.IsNullOrWhiteSpace(payment.PaymentConfig))
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                var payMent = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(payment.PaymentConfig);
                if (payMent != null && payMent.Any())
                {
                    var payment2 = payment.DeepCopyByReflect();
                    // Any one of the three codes being stored is enough to go on with the close.
                    if (!payMent.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
                    {
                        //开通的支付方式中，没有油品账户
                        return new ToResultJson(1, "000000");
                    }
                    else
                    {

                        //会员充值默认支付方式为油品账户时处理
                        if (payment.MemberDefaultPayment == "006" || payment.MemberDefaultPayment == "007" || payment.MemberDefaultPayment == "008")
                        {
                            // Example: with 003, 006 and 007 stored and member default 007,
                            // filtering leaves [003], so the member default becomes 003; the Sanke
                            // default is not examined here.
                            var tempPaymentConfig = payMent.Where(p => p.code != "006" && p.code != "007" && p.code != "008");
                            if (tempPaymentConfig.Any())
                            {
                                if (tempPaymentConfig.Any(p => p.code == "001"))
                                {
                                    //优先选择现金
                                    payment.MemberDefaultPayment = "001";
                                }
                                else
                                {
                                    //如果没有，取第一条
                                    payment.MemberDefaultPayment = tempPaymentConfig.FirstOrDefault().code;
                                }
                            }
                            else
                            {
                                //清空
                                payment.MemberDefaultPayment = "";
                            }
                        }
                        // RemoveAll takes out every oil-account entry in one step, including
                        // repeated ones.
                        payMent.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
                        if (payMent.Any())
                        {
                            payment.PaymentConfig = JsonConvert.SerializeObject(payMent);
                        }
                        else
                        {
                            // An empty list is stored as an empty string, the same form that the
                            // empty check at the top accepts.
                            payment.PaymentConfig = "";
                        }
                        _SysPaymentConfigRepository.Update(payment);
                        int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

                        // The log pairs the pre-change copy with the updated entity and records
                        // the commit outcome.
                        CreateLog(payment2, payment, ActionsType.Modify, I18n.T("全局参数设置"), "关闭油品账户支付方式", (byte)iResult);

                        if (iResult == 1)
                        {
                            RemoveCacheList();
                            return new ToResultJson(1, "000000");
                        }
                        return new ToResultJson(0, "009902");
                    }

                }
                else
                {
                    return new ToResultJson(1, "000000");
                }
            }
        }

        /// <summary>
        /// 前台三客点击默认支付方式
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public ToResultJson SetSankeDefaultPayment(string code)
        {
            var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            // The code must exist in the full payment type list; it is not checked against the
            // codes enabled in the company's config.
            var cPayment = customPaymentTypeService.AllPaymentList(false).Where(x => x.PaymentCode == code).FirstOrDefault();
            if (cPayment == null)
            {
                return new ToResultJson(0, "110201");
            }

            // These codes cannot be the walk-in default. The check does not require the code to be
            // enabled on the till.
            if (cPayment.PaymentCode == "002" || cPayment.PaymentCode == "003" || cPayment.PaymentCode == "006" || cPayment.PaymentCode == "007" || cPayment.PaymentCode == "008")
            {
                // The refusal returns before the payment row is read, so nothing is staged.
                return new ToResultJson(0, "110206"); //不能将储值卡或记账设置成默认支付方式
            }

            var payment = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID); //获取指定公司的支付方式设置 value.CompID
            // Only the Sanke default changes, and this method writes no log entry.
            payment.SankeDefaultPayment = code;
            _SysPaymentConfigRepository.Update(payment);

            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序
            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 会员充值选中默认支付方式
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public ToResultJson MemberDefaultPayment(string code)
        {
            var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            // Unlike SetSankeDefaultPayment, no code is excluded here, so any known code,
            // including 002, 003 and 006 to 008, can be the member default.
            var cPayment = customPaymentTypeService.AllPaymentList(false).Where(x => x.PaymentCode == code).FirstOrDefault();
            if (cPayment == null)
            {
                return new ToResultJson(0, "110201");
            }

            var payment = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID); //获取指定公司的支付方式设置 value.CompID
            payment.MemberDefaultPayment = code;
            // No log is written here either; the result depends only on the commit.
            _SysPaymentConfigRepository.Update(payment);

            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序
            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 重置为最原始的支付方式
        /// </summary>
        /// <returns></returns>
        public bool ResetPaymentConfig(string code = "")
        {
            var customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
            var allPaymentList = customPaymentTypeService.AllPaymentList(false);

            // The entries edited below are the objects from the cached settings, and that same
            // list is then serialized and saved as the new config.
            var setting = GetCacheByCompID();
            // With no code, every stored entry gets its name and icon back from the payment list.
            // A stored code missing from that list is left as it is.
            if (string.IsNullOrWhiteSpace(code))
            {
                // Example: stored entries 001 and 010 that are both found in the list get their
                // current icon and name, while an entry whose code the list lacks keeps its stored
                // name and icon.
                foreach (var item in setting.PaymentConfig)
                {
                    var ptype = allPaymentList.Where(x => x.PaymentCode == item.code).FirstOrDefault();
                    if (ptype == null)
                    {
                        continue;
                    }
                    item.icon = ptype.Icon;
                    item.name = ptype.PaymentName;
                }
            }
            else
            {
                // Resetting a single code restores only its icon, not its name.
                var paymentConfig = setting.PaymentConfig.Where(x => x.code == code).FirstOrDefault();
                if (paymentConfig != null)
                {
                    var ptype = allPaymentList.Where(x => x.PaymentCode == paymentConfig.code).FirstOrDefault();
                    // ptype was found by the same code, so this assignment leaves the code
                    // unchanged, and only the icon actually changes.
                    paymentConfig.code = ptype.PaymentCode;
                    paymentConfig.icon = ptype.Icon;
                }

            }
            // The saved JSON is the cached list in its current order; no entry is added or removed
            // by this method.
            var json = JsonConvert.SerializeObject(setting.PaymentConfig);


            var payment = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID); //获取指定公司的支付方式设置 value.CompID
            payment.PaymentConfig = json;
            _SysPaymentConfigRepository.Update(payment);

            // Returns a plain bool, and no ToResultJson or log entry is produced.
            bool bResult = _UnitOfWork.Commit() ? true : false;
            if (bResult)
            {
                RemoveCacheList();
            }

            return bResult;

        }

        /// <summary>
        /// 支付顺序
        /// </summary>
        /// <returns></returns>
        public List<PaymentConfigDto> PayOnList()
        {
            // Entries come back in stored order with raw codes; the 005 and 009 grouping that
            // SetShowPayMent applies is not done here.
            return GetCacheByCompID().PaymentConfig;
        }

        /// <summary>
        /// 保存系统参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveSysArguments(SysArgumentsDto model)
        {
            // Both the consume row and the member row must exist. If either is absent, nothing is
            // staged and a status 0 result with a message is returned.
            var sysConsume = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            var sysMember = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (sysConsume == null || sysMember == null)
            {
                return new ToResultJson(0, "000000", "系统参数未初始化");
            }
            // Fields are copied one by one, so settings not named here, such as RevokePwd,
            // OilsNumComputeWay, RemindTimePoint, RegisterType and IsSystemSMS, keep their stored
            // values and change only through their own methods.
            sysConsume.MoneyPrecision = model.MoneyPrecision;
            sysConsume.PointPrecision = model.PointPrecision;
            sysConsume.IsAllowModifyGoodsPrice = model.IsAllowModifyGoodsPrice;
            sysConsume.IsAllowModifyOrderTotal = model.IsAllowModifyOrderTotal;
            sysConsume.ZeroErasingUnit = model.ZeroErasingUnit;
            sysConsume.IsForbidInputCardID = model.IsForbidInputCardID;
            sysConsume.PointOffsetCashPrecent = model.PointOffsetCashPrecent;
            sysConsume.GoodsIsSharedBetweenShop = model.GoodsIsSharedBetweenShop;
            sysConsume.IsEnableRevokePwd = model.IsEnableRevokePwd;
            sysConsume.IsEnableECRules = model.IsEnableECRules;
            sysConsume.EWSCodeType = model.EWSCodeType;
            sysConsume.EWSCodeFormat = model.EWSCodeFormat;
            sysConsume.IsAllowModifyCommission = model.IsAllowModifyCommission;
            sysConsume.ManyStaffCommissionWay = model.ManyStaffCommissionWay;
            sysConsume.IsAllowGiveWayMoney = model.IsAllowGiveWayMoney;
            sysConsume.IsOpenGiveAccount = model.IsOpenGiveAccount;
            sysConsume.FirstUseAccount = model.FirstUseAccount;
            sysConsume.GiveAccountUseRatio = model.GiveAccountUseRatio;
            sysConsume.GiveAccountUseMoney = model.GiveAccountUseMoney;
            sysConsume.DisableSankeConsume = model.DisableSankeConsume;
            sysConsume.IsAdminWork = model.IsAdminWork;
            sysConsume.IsAallowNegativeInventory = model.IsAallowNegativeInventory;
            sysConsume.IsConsumeInputWaterBillCode = model.IsConsumeInputWaterBillCode; //打水单必填
            sysConsume.IsAllowUseManyConpon = model.IsAllowUseManyConpon;
            sysConsume.IsAllowUseManyOilConpon = model.IsAllowUseManyOilConpon;
            sysConsume.BirthdayActivityRule = model.BirthdayActivityRule;
            sysConsume.IsTopUpMandatoryStaff = model.IsTopUpMandatoryStaff;//会员储值收银员是否必填
            sysConsume.IsSellingCardMandatoryStaff = model.IsSellingCardMandatoryStaff; //会员售卡收银员是否必填
            sysConsume.IsRechargeCountMandatoryStaff = model.IsRechargeCountMandatoryStaff; //会员充次收银员是否必填
            sysConsume.IsConsumeMandatoryStaff = model.IsConsumeMandatoryStaff;
            // Count sharing depends on goods sharing, and gift-count sharing depends on count
            // sharing, so turning off a parent setting clears the settings under it.
            if (sysConsume.GoodsIsSharedBetweenShop == 1)
            {
                // Example: GoodsIsSharedBetweenShop 1 with model IsCountShare 0 and
                // IsCountGiftShare 1 stores 0 for both. With GoodsIsSharedBetweenShop 0, both are
                // stored as 0 whatever the model says.
                sysConsume.IsCountShare = model.IsCountShare;
                sysConsume.IsCountGiftShare = 0;
                if (sysConsume.IsCountShare == 1)
                {
                    sysConsume.IsCountGiftShare = model.IsCountGiftShare; //计次赠送共享
                }
            }
            else
            {
                sysConsume.IsCountGiftShare = 0;
                sysConsume.IsCountShare = 0;
            }
            sysConsume.BeginTime = model.BeginTime;
            sysConsume.EndTime = model.EndTime;
            // Update only stages the change; nothing is written until the single commit below,
            // which saves the consume and member rows together.
            _SysConsumeConfigRepository.Update(sysConsume);

            // Member fields are copied the same way, and MemberDefaultPwd is stored exactly as
            // sent, with no encryption in this method.
            sysMember.IsEnableSecurityPwd = model.IsEnableSecurityPwd;
            sysMember.MemberDefaultPwd = model.MemberDefaultPwd;
            sysMember.IsVerifyMobileForRegister = model.IsVerifyMobileForRegister;
            sysMember.IsAllowPhoneRepeat = model.IsAllowPhoneRepeat;
            sysMember.CloseBetweenShop = model.CloseBetweenShop;
            sysMember.MemberIsSharedBetweenShop = model.MemberIsSharedBetweenShop;
            sysMember.MemberIsModifyBetweenShop = model.MemberIsModifyBetweenShop;
            sysMember.IsEnableMoneyWithdrawCash = model.IsEnableMoneyWithdrawCash;
            sysMember.MoneyWithdrawCashPrecent = model.MoneyWithdrawCashPrecent;
            sysMember.DailyMoneyUseLimit = model.DailyMoneyUseLimit;
            sysMember.RegisterIsAllowModifyAccount = model.RegisterIsAllowModifyAccount;
            sysMember.IsReservedMember = model.IsReservedMember;
            sysMember.IsAllowOnlineMemberShip = model.IsAllowOnlineMemberShip;
            sysMember.SelfMemLevelUpRule = model.SelfMemLevelUpRule;
            sysMember.IsHideTotalPoint = model.IsHideTotalPoint;
            sysMember.IsHideTotalBuy = model.IsHideTotalBuy;
            _SysMemberConfigRepository.Update(sysMember);
            // The old values are read from cache before the commit so the log holds the state
            // before the change. Reading after the commit would log the new values as the old
            // ones.
            var sysA = GetCacheByCompID();
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

            // The log pairs the cached settings from before the commit with the submitted model,
            // not with the saved entities.
            CreateLog(sysA, model, ActionsType.Modify, I18n.T("全局参数设置"), "全局参数设置", (byte)iResult);

            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 保存系统参数APP后台
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveAPPSysArguments(SysArgumentsDto model)
        {
            // Only six consume fields and three member fields are written; every other setting
            // keeps its stored value.
            var sysConsume = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            var sysMember = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (sysConsume == null || sysMember == null)
            {
                return new ToResultJson(0, "000000", "系统参数未初始化");
            }

            sysConsume.MoneyPrecision = model.MoneyPrecision;
            sysConsume.PointPrecision = model.PointPrecision;
            sysConsume.IsAllowModifyGoodsPrice = model.IsAllowModifyGoodsPrice;
            sysConsume.IsAllowModifyOrderTotal = model.IsAllowModifyOrderTotal;
            sysConsume.PointOffsetCashPrecent = model.PointOffsetCashPrecent;
            sysConsume.GoodsIsSharedBetweenShop = model.GoodsIsSharedBetweenShop;
            _SysConsumeConfigRepository.Update(sysConsume);

            sysMember.IsEnableSecurityPwd = model.IsEnableSecurityPwd;
            sysMember.MemberIsSharedBetweenShop = model.MemberIsSharedBetweenShop;
            sysMember.MoneyWithdrawCashPrecent = model.MoneyWithdrawCashPrecent;
            _SysMemberConfigRepository.Update(sysMember);

            // As in SaveSysArguments, the cached settings are read before the commit, so the log
            // shows the values from before this save.
            var sysA = GetCacheByCompID();
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

            CreateLog(sysA, model, ActionsType.Modify, I18n.T("全局参数设置"), "全局参数设置", (byte)iResult);

            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 设置超级密码
        /// </summary>
        /// <param name="old"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public ToResultJson SetRevokePwd(string old, string pwd)
        {
            var sysConsume = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            // The old password is checked by comparing encrypted forms, so Encrypt must give the
            // same output each time for the same input.
            if (sysConsume.RevokePwd == SecureHelper.Encrypt(old))
            {
                // The copy is taken after the old password has matched and before the new one is
                // set, so the log holds the old encrypted value.
                var sysC = sysConsume.DeepCopyByReflect();
                sysConsume.RevokePwd = SecureHelper.Encrypt(pwd);
                _SysConsumeConfigRepository.Update(sysConsume);
                int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

                CreateLog(sysC, sysConsume, ActionsType.Modify, I18n.T("全局参数设置"), "超级密码", (byte)iResult);
                if (iResult == 1)
                {
                    RemoveCacheList();
                    return new ToResultJson(1, "000000");
                }
                return new ToResultJson(0, "009902");
            }
            // A wrong old password returns a failure result with nothing staged or logged.
            return new ToResultJson(0, "110101");
        }

        /// <summary>
        /// 初始化超级密码
        /// </summary>
        /// <param name="compID"></param>
        /// <returns></returns>
        public ToResultJson InitRevokePwd(int compID)
        {
            var sysConsume = _SysConsumeConfigRepository.Find(p => p.CompID == compID);
            // This resets to a fixed default password for the given company, not the current one.
            // Only the current company's cache key is cleared.
            sysConsume.RevokePwd = SecureHelper.Encrypt("123456");
            _SysConsumeConfigRepository.Update(sysConsume);
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

            // The log has no old value, only the entity carrying the new encrypted password.
            CreateLog(null, sysConsume, ActionsType.Modify, I18n.T("全局参数设置"), "初始化超级密码", (byte)iResult);
            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 查询超级密码
        /// </summary>
        /// <param name="compID"></param>
        /// <returns></returns>
        public ToResultJson GetRevokePwd(int compID)
        {
            var sysConsume = _SysConsumeConfigRepository.Find(p => p.CompID == compID);
            // The read is logged as a change and marked successful before the null check runs.
            CreateLog(null, sysConsume, ActionsType.Modify, I18n.T("全局参数设置"), "查询撤单密码", (byte)1);
            // The success result carries the decrypted password as its message text.
            if (sysConsume != null)
            {
                // The cache key is cleared even though nothing was written, so the next settings
                // read reloads from the database.
                RemoveCacheList();
                return new ToResultJson(1, "000000", SecureHelper.Decrypt(sysConsume.RevokePwd));
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 设置提醒时间点
        /// </summary>
        /// <returns></returns>
        public ToResultJson SetRemindTimePoint(int RemindTimePoint)
        {
            // RemindTimePoint is stored as given, with no range check.
            var sysMember = _SysMemberConfigRepository.Single(p => p.CompID == _WorkContext.CompID);
            sysMember.RemindTimePoint = RemindTimePoint;
            _SysMemberConfigRepository.Update(sysMember);
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

            CreateLog(null, sysMember, ActionsType.Modify, I18n.T("全局参数设置"), "提醒时间点", (byte)iResult);
            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// Follows the same pattern as SetRemindTimePoint: set one member field, commit, log, and
        /// clear the cache on success; the int is stored without checks.
        /// </summary>
        public ToResultJson SetRegisterType(int RegisterType)
        {
            var sysMember = _SysMemberConfigRepository.Single(p => p.CompID == _WorkContext.CompID);
            sysMember.RegisterType = RegisterType;
            _SysMemberConfigRepository.Update(sysMember);
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

            CreateLog(null, sysMember, ActionsType.Modify, I18n.T("全局参数设置"), "微信注册方式", (byte)iResult);
            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更改油品数量计算规则
        /// </summary>
        /// <param name="OilsNumComputeWay"></param>
        /// <returns></returns>
        public ToResultJson UpdateOilsNumComputeWay(int OilsNumComputeWay)
        {
            // The copy is taken before OilsNumComputeWay changes, so the log shows the old rule
            // beside the new one.
            var argsObj = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            var sysA = argsObj.DeepCopyByReflect();
            argsObj.OilsNumComputeWay = OilsNumComputeWay;
            _SysConsumeConfigRepository.Update(argsObj);
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序

            CreateLog(sysA, argsObj, ActionsType.Modify, I18n.T("全局参数设置"), "油品数量计算规则设置方式", (byte)iResult);
            if (iResult == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取门店赠送账户设置
        /// </summary>
        /// <returns></returns>
        public List<GiveAccountShopSettingDto> GetGiveAccountShopSetting()
        {
            // compID is an int, so formatting it into the SQL cannot inject text.
            string queryGiveAccountConfigSql = string.Format(@"SELECT a.Id,a.FirstUseAccount,a.GiveAccountUseRatio,a.GiveAccountUseMoney,a.ShopID,s.ShopName FROM sys_giveaccount_config a LEFT JOIN tbl_shop s ON s.Id=a.ShopID and s.CompID=a.CompID WHERE a.CompID={0}", _WorkContext.CompID);
            // The LEFT JOIN keeps a rule even when no shop row matches, leaving ShopName null. A
            // null or empty result becomes an empty list below, so callers can enumerate it
            // without a null check.
            var result = _GarvetraDapperHelper.Instance.Get<GiveAccountShopSettingDto>(queryGiveAccountConfigSql);
            if (result == null || !result.Any())
            {
                result = new List<GiveAccountShopSettingDto>();
            }
            return result;
        }

        /// <summary>
        /// 保存门店赠送账户消费规则设置
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveGiveAccountShopSetting(GiveAccountShopSettingDto dto)
        {
            // toResult only carries the commit status out of the branches; a fresh result is built
            // for the return.
            ToResultJson toResult = new ToResultJson();
            var giveConfig = new SysGiveAccountConfig();
            // An empty Id means a new rule, and each store may have only one rule. When editing,
            // the store check excludes the rule's own Id so the store can be kept. The per-store
            // cache is not cleared because GetCacheByCompID reads these rules directly.
            if (string.IsNullOrWhiteSpace(dto.Id))
            {
                //新增
                if (_SysGiveAccountConfigRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ShopID == dto.ShopID))
                {
                    return new ToResultJson(0, "009904", "该门店已设置过赠送账户消费规则");
                }
                // The Id comes from IdWorker and CreateTime is the current time as a long; no
                // Modify fields are set on create.
                giveConfig = new SysGiveAccountConfig()
                {
                    Id = IdWorker.Current.nextId(false),
                    FirstUseAccount = dto.FirstUseAccount,
                    GiveAccountUseRatio = dto.GiveAccountUseRatio,
                    GiveAccountUseMoney = dto.GiveAccountUseMoney,
                    ShopID = dto.ShopID,
                    CreateUid = _WorkContext.UID,
                    CreateTime = DateTime.Now.ToLongValue(),
                    CompID = _WorkContext.CompID
                };
                _SysGiveAccountConfigRepository.Create(giveConfig);
                toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                CreateLog(null, giveConfig, ActionsType.Add, I18n.T("新增赠送账户门店设置"), "", (byte)toResult.status);
            }
            else
            {
                //编辑
                giveConfig = (_SysGiveAccountConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == dto.Id));
                // The lookup includes CompID, so an Id belonging to another company is reported as
                // not found.
                if (giveConfig == null || string.IsNullOrWhiteSpace(giveConfig.Id))
                {
                    return new ToResultJson(0, "009905", "门店赠送账户消费设置信息不存在");
                }
                if (_SysGiveAccountConfigRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ShopID == dto.ShopID && p.Id != giveConfig.Id))
                {
                    return new ToResultJson(0, "009904", "该门店已设置过赠送账户消费规则");
                }
                var tempModel = giveConfig.DeepCopyByReflect();
                // ShopID is not copied on edit, so the rule stays with its first store; dto.ShopID
                // only feeds the duplicate check above.
                giveConfig.FirstUseAccount = dto.FirstUseAccount;
                giveConfig.GiveAccountUseRatio = dto.GiveAccountUseRatio;
                giveConfig.GiveAccountUseMoney = dto.GiveAccountUseMoney;
                giveConfig.ModifyUid = _WorkContext.UID;
                giveConfig.ModifyTime = DateTime.Now.ToLongValue();
                _SysGiveAccountConfigRepository.Update(giveConfig);
                toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                // The log pairs the pre-edit copy with the edited entity.
                CreateLog(tempModel, giveConfig, ActionsType.Modify, I18n.T("修改赠送账户门店设置"), "", (byte)toResult.status);
            }
            if (toResult.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除门店赠送账户消费规则设置
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DeleteGiveAccountShopSetting(string Id)
        {
            // The lookup is scoped to the current company, so an Id from another company is
            // reported as not found and nothing is deleted.
            var giveConfig = _SysGiveAccountConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            if (giveConfig == null || string.IsNullOrWhiteSpace(giveConfig.Id))
            {
                return new ToResultJson(0, "009905", "门店赠送账户消费设置信息不存在");
            }
            // Delete is only staged here and is written by the commit below; no settings cache key
            // is cleared on delete.
            _SysGiveAccountConfigRepository.Delete(giveConfig);

            ToResultJson toResult = new ToResultJson();
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log holds the deleted entity as the old value and has no new value.
            CreateLog(giveConfig, null, ActionsType.Delete, I18n.T("删除赠送账户门店设置"), "", (byte)toResult.status);
            if (toResult.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取积分商城参数设置
        /// </summary>
        /// <returns></returns>
        public MallArgsDto GetMallArgs()
        {
            // Only three fields are copied from the cached settings, and the per-shop give-account
            // overlay in GetCacheByCompID does not touch them.
            var result = new MallArgsDto();
            SysArgumentsDto setting = GetCacheByCompID();
            result.MoneyPrecision = setting.MoneyPrecision;
            result.PointPrecision = setting.PointPrecision;
            result.IsEnableSecurityPwd = setting.IsEnableSecurityPwd;
            return result;
        }

        /// <summary>
        /// 获取支付方式
        /// </summary>
        /// <returns></returns>
        public string GetPayConfig()
        {
            // Serializes the cached payment list in stored order, with raw codes rather than the
            // 005 and 009 group tiles.
            return GetCacheByCompID().PaymentConfig.ToJson();
        }

        /// <summary>
        /// 获取当前企业的系统参数设置[删除该方法中的ToList()，不允许查询]
        /// </summary>
        /// <returns></returns>
        public SysArgumentsDto GetCacheByCompID(bool isSetting = false)
        {
            //先验证无赋值的，进行移除掉
            var allCache = LuckCache.CacheInstance.Get<string>($"{_WorkContext.CompCode.ToLower()}:SysArguments");
            // A cached entry without "IsAllowOnlineMemberShip" in its raw text is treated as built
            // from an older settings shape and is evicted, so the next Get rebuilds it from the
            // database.
            if (!string.IsNullOrWhiteSpace(allCache) && allCache.IndexOf("IsAllowOnlineMemberShip") == -1)
            {
                RemoveCacheList();
            }

            // The cache getter builds the entry from GetByCompID on a miss, so a failed load
            // caches an empty settings object rather than throwing.
            var value = LuckCache.CacheInstance.Get<SysArgumentsDto>($"{_WorkContext.CompCode.ToLower()}:SysArguments",
                   () =>
                   {
                       return GetByCompID();
                   }); // key不能为空
            // MoneyPrecision values 1 and 3 are rewritten in the database as 2 and 7 the first
            // time they are read. The returned value is patched the same way so this caller sees
            // the new value before the cache is rebuilt.
            if (value.MoneyPrecision == 1 || value.MoneyPrecision == 3) //2:2位   7:1位
            {
                // The row is reloaded from the database so that the rewrite is applied to the
                // stored value, and the Update below stages it for the commit.
                var moneyInfo = _SysConsumeConfigRepository.Single(p => p.CompID == _WorkContext.CompID, false);
                if (moneyInfo.MoneyPrecision == 1)
                {
                    moneyInfo.MoneyPrecision = 2;
                    value.MoneyPrecision = 2;
                }
                if (moneyInfo.MoneyPrecision == 3)
                {
                    moneyInfo.MoneyPrecision = 7;
                    value.MoneyPrecision = 7;
                }
                _SysConsumeConfigRepository.Update(moneyInfo);
                // This read path commits on the shared unit of work, so any change still pending
                // on it is saved here too.
                _UnitOfWork.Commit();
                // Clearing the key after the commit makes the next read rebuild the entry with the
                // new precision, while this call still returns the value patched above.
                RemoveCacheList();
            }
            // A null PaymentConfig usually means the cached entry came from a failed load, so it
            // is evicted and reloaded once. If the reload also fails, the value is returned with
            // PaymentConfig still null.
            if (value.PaymentConfig == null)
            {
                RemoveCacheList();
                value = LuckCache.CacheInstance.Get<SysArgumentsDto>($"{_WorkContext.CompCode.ToLower()}:SysArguments",
                         () =>
                         {
                             return GetByCompID();
                         }); // key不能为空
            }

            // Negative inventory is forced off only when a module list exists and lacks the module
            // key. An empty or null module list leaves the stored value alone.
            if (!string.IsNullOrWhiteSpace(_WorkContext.SoftModuleJson) && !_WorkContext.SoftModuleJson.Contains("isaallow.negative.inventory"))
            {
                // No database row changes here, so the stored setting keeps its value.
                value.IsAallowNegativeInventory = 0;
            }

            //前台取值需要取对应门店配置
            if (!isSetting)
            {
                // Callers passing true get the company-wide give-account values. Otherwise the
                // current shop's rule, when one exists, replaces FirstUseAccount,
                // GiveAccountUseRatio and GiveAccountUseMoney; for example, a shop with its own
                // rule sees that rule's ratio instead of the company ratio.
                var setting = _SysGiveAccountConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);
                if (setting != null && !string.IsNullOrWhiteSpace(setting.Id))
                {
                    value.FirstUseAccount = setting.FirstUseAccount;
                    value.GiveAccountUseRatio = setting.GiveAccountUseRatio;
                    value.GiveAccountUseMoney = setting.GiveAccountUseMoney;
                }
            }

            return value;
        }

        /// <summary>
        /// 如果支付方式无云付相关,则添加并设置为默认显示
        /// </summary>
        /// <returns></returns>
        public List<PaymentConfigDto> AddPaymentConfig()
        {
            var paymentConfig = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID); //获取指定公司的支付方式设置 value.CompID
            var list = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(paymentConfig.PaymentConfig);
            // The 200 and 300 entries are added only for companies that already have 010 or 020
            // enabled. Each addition is committed on its own. A null or empty stored config throws
            // here.
            if (list.Any(p => p.code == "010" || p.code == "020"))
            {
                if (!list.Any(p => p.code == "200"))
                {
                    // The new entry is appended after all others, so it comes last in the payment
                    // order.
                    list.Add(new PaymentConfigDto
                    {
                        code = "200",
                        name = "数字人民币",
                        icon = "szrmb.png"
                    });
                    paymentConfig.PaymentConfig = JsonConvert.SerializeObject(list);
                    _SysPaymentConfigRepository.Update(paymentConfig);
                    if (_UnitOfWork.Commit())
                    {
                        RemoveCacheList();
                    }
                }
            }

            // The second check runs on the list as just updated, so a single call can add both 200
            // and 300.
            if (list.Any(p => p.code == "010" || p.code == "020"))
            {
                if (!list.Any(p => p.code == "300"))
                {
                    list.Add(new PaymentConfigDto
                    {
                        code = "300",
                        name = "一卡通",
                        icon = "ykt.png"
                    });
                    paymentConfig.PaymentConfig = JsonConvert.SerializeObject(list);
                    _SysPaymentConfigRepository.Update(paymentConfig);
                    // Because each addition commits separately, 200 can already be saved when the
                    // later commit for 300 fails.
                    if (_UnitOfWork.Commit())
                    {
                        RemoveCacheList();
                    }
                }
            }
            // The returned list is in stored form with raw codes and includes any entries added
            // above, whether or not their commit succeeded.
            return list;
        }

        /// <summary>
        /// 公司系统参数 查询DB【不允许查询ToList() 非常仓促实时】
        /// </summary>
        /// <returns></returns>
        private SysArgumentsDto GetByCompID()
        {
            // Any exception inside is logged and not rethrown, and the partly filled result is
            // returned. For example, a failure while reading the payment config leaves
            // PaymentConfig null but keeps the consume and member values already injected.
            var result = new SysArgumentsDto();
            try
            {
                var argsObj = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                var memberObj = _SysMemberConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                var paymentObj = _SysPaymentConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                // Consume settings are injected first, then member settings, so a property with
                // the same name on both takes the member value.
                result.InjectFrom(argsObj);
                result.InjectFrom(memberObj);
                // An empty stored string deserializes to a null list, which GetCacheByCompID then
                // treats as a failed load.
                result.PaymentConfig = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(paymentObj.PaymentConfig);
                result.SankeDefaultPayment = paymentObj.SankeDefaultPayment;
                result.MemberDefaultPayment = paymentObj.MemberDefaultPayment;
                // An empty member registration default becomes "0".
                result.MemberRegDefaultPayment = !string.IsNullOrEmpty(paymentObj.MemberRegDefaultPayment) ? paymentObj.MemberRegDefaultPayment : "0";
            }
            catch (Exception ex)
            {
                // The error is logged with the company id in front of the message.
                LoggerHelper.Error($"{_WorkContext.CompID}" + "GetSysArgumentsByCompID:" + ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// Every cache read and eviction in this class uses the same key, the lowercased company
        /// code followed by ":SysArguments", so only the current company's entry is cleared.
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:SysArguments");
        }

        /// <summary>
        /// type selects the field, and value is cast to byte, so only values from 0 to 255 are
        /// stored as given.
        /// </summary>
        public ToResultJson UpdateSys(int type, int value)
        {
            var argsObj = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            // Only types 1 and 3 are handled. Any other type still commits and reports success
            // with nothing changed.
            switch (type)
            {
                case 1:
                    {
                        argsObj.IsSystemSMS = (byte)value;
                    }
                    break;
                case 3:
                    {
                        argsObj.IsSMSMemCountMerge = (byte)value;
                    }
                    break;
                default:
                    break;

            }

            _SysConsumeConfigRepository.Update(argsObj);
            // The commit runs whether or not a field was changed, so its result alone decides the
            // status.
            int iResult = _UnitOfWork.Commit() ? 1 : 0; //C#中三元运算符可以嵌套，但一定要处理好顺序
            if (iResult == 1)
            {
                RemoveCacheList();
                // The log records the change as a Delete with no new value, as the shown code
                // does.
                CreateLog(argsObj, null, ActionsType.Delete, I18n.T("更新系统参数"), null, (byte)1);
                return new ToResultJson(1, "000000");
            }
            // On failure the log carries the result flag, and the returned status is 0 with a
            // message.
            CreateLog(argsObj, null, ActionsType.Delete, I18n.T("更新系统参数"), "", (byte)iResult);
            return new ToResultJson(0, "000000", "数据处理失败");
        }
    }
}
