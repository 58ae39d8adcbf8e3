/*
 * Manages each company's member levels. It creates, edits and deletes levels, moves the default
 * and online-default flags, builds level lists for several screens, changes a member card's level,
 * and runs the paid self-service upgrade or renewal through WeChat. Reads go through GetAll, which
 * filters a per-company cached list that GetCacheList loads. Each write stages repository changes,
 * calls _UnitOfWork.Commit, logs through CreateLog and, on success, calls RemoveCacheList so the
 * next read reloads. A paid upgrade takes two calls: WxMemLevelUpPayByPublic saves a temporary
 * order and requests a JS payment, then SaveWxMemLevelUp applies the level or expiry and records
 * the selling order and its payment.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Common.Log4Net;
    using Luck.Common.Pay;
    using Luck.Common.Utility;
    using Luck.Server.Application;
    using Luck.Server.Domain.Entities;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Data.Enums;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.DTO;
    using Newtonsoft.Json;
    using Omu.ValueInjecter;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Works on MemberLevel entities of _WorkContext.CompID. The repositories it uses, such as
    /// _MemberLevelRepository and _MemCardRepository, and the shared _UnitOfWork are not declared
    /// here, so they come from BusinessService. Changes staged within one method are therefore
    /// committed together by a single Commit call.
    /// </summary>
    public class MemberLevelService : BusinessService
    {
        /// <summary>
        /// Upgrade-rule service built on the same work context. Delete clears its cache after
        /// removing a level, and GetCanChooseUpgradeLevel asks it which levels are already upgrade
        /// targets of a given level.
        /// </summary>
        private readonly MemberLevelUpgradeUpgradeService _MemberLevelUpgradeUpgradeService;
        public MemberLevelService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _MemberLevelUpgradeUpgradeService = new MemberLevelUpgradeUpgradeService(_WorkContext);
        }

        /// <summary>
        /// 系统后台维护--创建会员等级
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isFromAPI"></param>
        /// <returns></returns>
        public ToResultJson Create(MemberLevelInputDto model, bool isFromAPI = false)
        {
            // The name check runs against live levels in the cache. For a new level model.Id is
            // normally empty, so any live level with the same name blocks creation.
            if (CheckIsExsit(model.Id, model.LevelName))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V000000, "等级名称已存在");
            }

            // Upper bound on validity days: 36500 passes and 36501 is rejected. Zero is allowed;
            // SaveWxMemLevelUp treats TimeCardQty 0 as "no expiry" and writes PassDate 0.
            if (model.TimeCardQty > 36500)
            {
                //210108>有效期最长不能超过36500天
                return new ToResultJson(0, ErrorsCode.API.V210108, "有效期最长不能超过36500天");
            }

            // A zero discount percentage is refused with a message before anything is built or
            // staged.
            if (model.DiscountPercent == 0)
            {
                return new ToResultJson(0, ErrorsCode.Msg.V000000, "折扣比率不可设置0折");
            }

            MemberLevel memberLevel = new MemberLevel();
            // ValueInjecter copies each property whose name and type match from the input DTO onto
            // the new entity. Fields the DTO lacks keep the entity's defaults.
            memberLevel.InjectFrom(model);

            if (memberLevel.DiscountPercent == 0)
            {
                memberLevel.DiscountPercent = 1;
            }

            // The Id is always generated here, so an Id on the input is replaced.
            memberLevel.Id = IdWorker.Current.nextId();

            OilsDiscount oilsDiscount;
            // On the back-office path the flags are assigned automatically only when no level
            // holds them yet. On the API path the caller's flags are kept and the previous holders
            // are cleared.
            if (!isFromAPI)
            {
                // The first level created this way becomes the registration default, which
                // GetRegDefaultLevel and GetMemRegDefaultLevel look up by IsDefault 1.
                if (!GetAll(false).Any(p => p.IsDefault == 1))
                {
                    //如果没有默认等级则把该等级设置为默认等级
                    memberLevel.IsDefault = 1;
                }
                // The online default is auto-assigned only to a free level (SaleMoney 0). If the
                // first level has a price, the company has no online default until one is set.
                if (!GetAll(false).Any(p => p.IsOnlineDefault == 1) && memberLevel.SaleMoney == 0)
                {
                    //如果没有线上默认等级则把该等级设置为默认线上等级
                    memberLevel.IsOnlineDefault = 1;
                }
            }
            else
            {
                // Collects the previous flag holders so that each one is updated once, even when a
                // single level held both flags.
                List<MemberLevel> memberLevelList = new List<MemberLevel>();
                if (memberLevel.IsDefault == 1)
                {
                    //如果有默认等级则把该等级原来的默认等级清除
                    var defaultmm = GetAll(false).SingleOrDefault(p => p.IsDefault == 1);
                    if (defaultmm != null)
                    {
                        defaultmm.IsDefault = 0;
                        defaultmm.Modify(_WorkContext.User);
                        memberLevelList.Add(defaultmm);
                    }
                }
                if (memberLevel.IsOnlineDefault == 1)
                {
                    //如果有线上默认等级则把该等级原来的线上默认等级清除
                    if (memberLevel.SaleMoney > 0)
                    {
                        //210109>售卡金额必须为0才能设置为线上默认等级 
                        return new ToResultJson(0, ErrorsCode.API.V210109);
                    }

                    // If the old default level also held the online flag, it is already the only
                    // entry in the list (index 0). The flag is cleared on that same object instead
                    // of adding it a second time.
                    if (memberLevelList.FindAll(p => p.IsOnlineDefault == 1).Count > 0)
                    {
                        memberLevelList[0].IsOnlineDefault = 0;
                    }
                    else
                    {
                        // Otherwise the first live online-default level, if there is one, loses
                        // the flag and is queued for update.
                        var onlneDefaultmm = GetAll(false).FirstOrDefault(p => p.IsOnlineDefault == 1);
                        if (onlneDefaultmm != null)
                        {
                            onlneDefaultmm.IsOnlineDefault = 0;
                            onlneDefaultmm.Modify(_WorkContext.User);
                            memberLevelList.Add(onlneDefaultmm);
                        }
                    }
                }

                foreach (var item in memberLevelList)
                {
                    _MemberLevelRepository.Update(item);
                }
            }
            //开启门店
            memberLevel.Shops = new ShopInfoService(_WorkContext).GetShopList().Select(p => p.Id).Join(",");

            // Create stamps the creation audit fields from the current user before the entity is
            // staged.
            memberLevel.Create(_WorkContext.User);
            _MemberLevelRepository.Create(memberLevel);

            // Every new level gets a matching OilsDiscount row keyed by LevelID, with zero consume
            // money, zero points and both types set to 1. Delete removes this row again.
            oilsDiscount = new OilsDiscount();
            oilsDiscount.Id = IdWorker.Current.nextId();
            oilsDiscount.LevelID = memberLevel.Id;
            oilsDiscount.ConsumMoney = 0;
            oilsDiscount.ConsumType = 1;
            oilsDiscount.Point = 0;
            oilsDiscount.PointType = 1;
            oilsDiscount.Create(_WorkContext.User);
            _OilsDiscountRepository.Create(oilsDiscount);
            //刷新缓存
            new OilsDiscountService(_WorkContext).RemoveCacheList();

            // The commit result becomes 1 or 0 and is used both as the log status byte and to
            // choose the response.
            var flag = _UnitOfWork.Commit() ? 1 : 0;
            // The log entry is written for both outcomes, and the flag records which one happened.
            this.CreateLog(null, model, ActionsType.Create, I18n.T("会员等级"), "新增会员等级", (byte)flag);

            if (flag == 1)
            {
                // The level cache is dropped only after a successful commit, so the next GetAll
                // reloads the stored list including the new level.
                RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009902);
            }
        }

        /// <summary>
        /// 系统后台维护--修改会员等级
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isFromAPI"></param>
        /// <returns></returns>
        public ToResultJson Update(MemberLevelInputDto model, bool isFromAPI = false)
        {
            // The lookup runs against the cache of live levels, so a deleted or unknown Id returns
            // V009903.
            var level = GetAll(false).Where(p => p.Id == model.Id).FirstOrDefault();
            if (level == null)
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009903);
            }

            // Passing model.Id excludes the level itself, so keeping its own name is allowed but
            // taking another level's name is not.
            if (CheckIsExsit(model.Id, model.LevelName))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V000000, "等级名称已存在");
            }

            if (model.TimeCardQty > 36500)
            {
                //210108>有效期最长不能超过36500天
                return new ToResultJson(0, ErrorsCode.API.V210108, "有效期最长不能超过36500天");
            }

            if (model.DiscountPercent == 0)
            {
                return new ToResultJson(0, ErrorsCode.Msg.V000000, "折扣比率不可设置0折");
            }

            // Snapshot taken before any field changes so that CreateLog can record the before and
            // after state.
            var oldLevel = level.DeepCopyByReflect();

            // Fields are copied one by one. IsDefault, IsOnlineDefault, Shops and
            // IsEnjoyMemberPrice are not taken from the input here: the flags change only on the
            // API path below, shops through SetOpenShops and special prices through
            // SetMemLevelByIsEnjoyMemberPrice.
            level.LevelName = model.LevelName;
            level.SaleMoney = model.SaleMoney;
            level.StartValue = model.StartValue;
            level.DiscountPercent = model.DiscountPercent;
            level.PointPercent = model.PointPercent;
            level.PointInfo = model.PointInfo;
            level.StartCount = model.StartCount;
            level.TimeCardQty = model.TimeCardQty;
            level.TopUpRules = model.TopUpRules;
            level.FixedAmount = model.FixedAmount;
            // LevelIdentifying can be edited only from the back office; API calls keep the stored
            // value.
            if (!isFromAPI)
            {
                level.LevelIdentifying = model.LevelIdentifying;
            }

            // Remark is written only when the login source is FranchiseeWeb; other sources keep
            // the stored remark.
            if (_WorkContext.Source == LoginSource.FranchiseeWeb)
            {
                //只能总部才可以修改备注
                level.Remark = model.Remark;
            }

            level.ClassDiscountRules = model.ClassDiscountRules;
            level.Modify(_WorkContext.User);

            // The API path can move the default and online-default flags onto this level and clear
            // them from the previous holders. The back-office path leaves flags to SetToDefault
            // and SetOnlineDefault.
            if (isFromAPI)
            {
                // Placeholders. If IsDefault is not requested, defaultLevel stays an empty object
                // with no Id, which the check before the final Update recognises and skips.
                MemberLevel defaultLevel = new MemberLevel();
                MemberLevel onlineDefaultLevel = new MemberLevel();

                if (model.IsDefault == 1)
                {
                    //如果有默认等级则把该等级原来的默认等级清除
                    defaultLevel = GetAll(false).SingleOrDefault(p => p.IsDefault == 1 && p.Id != level.Id);
                    if (defaultLevel != null)
                    {
                        defaultLevel.IsDefault = 0;
                        defaultLevel.Modify(_WorkContext.User);
                    }
                    level.IsDefault = model.IsDefault;
                }

                if (model.IsOnlineDefault == 1)
                {
                    if (model.SaleMoney > 0)
                    {
                        //210109>售卡金额必须为0才能设置为线上默认等级 
                        return new ToResultJson(0, ErrorsCode.API.V210109);
                    }

                    //如果有线上默认等级则把该等级原来的线上默认等级清除
                    onlineDefaultLevel = GetAll(false).FirstOrDefault(p => p.IsOnlineDefault == 1 && p.Id != level.Id);
                    if (onlineDefaultLevel != null)
                    {
                        // When the previous default and the previous online default are the same
                        // level, the flag is cleared on defaultLevel. That one object is then
                        // updated once at the end instead of twice.
                        if (defaultLevel != null && onlineDefaultLevel.Id == defaultLevel.Id)
                        {
                            defaultLevel.IsOnlineDefault = 0;
                        }
                        else
                        {
                            onlineDefaultLevel.IsOnlineDefault = 0;
                            onlineDefaultLevel.Modify(_WorkContext.User);
                            _MemberLevelRepository.Update(onlineDefaultLevel);
                        }
                    }
                    // The flag is set on this level only after any other holder has been cleared.
                    level.IsOnlineDefault = model.IsOnlineDefault;
                }

                // Skips both a null lookup result and the empty placeholder created above, so only
                // a real previous default is written.
                if (defaultLevel != null && !string.IsNullOrEmpty(defaultLevel.Id))
                {
                    _MemberLevelRepository.Update(defaultLevel);
                }
            }

            // The edited level is updated on both paths, after any flag holders.
            _MemberLevelRepository.Update(level);

            var flag = _UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(oldLevel, level, ActionsType.Update, I18n.T("会员等级"), "修改会员等级", (byte)flag);
            if (flag == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009901);
            }
        }

        /// <summary>
        /// 系统后台维护--删除会员等级
        /// </summary>
        /// <param name="id"></param>
        public ToResultJson Delete(string id)
        {
            // The lookup uses the cache of live levels; an unknown or already deleted Id returns
            // V009903.
            var model = GetAll(false).Where(p => p.Id == id).FirstOrDefault();
            if (model == null)
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009903);
            }

            // Neither the default nor the online default can be deleted. The flag must first move
            // to another level, through SetToDefault or SetOnlineDefault.
            if (model.IsDefault == 1)
            {
                //210106>默认等级不可删除
                return new ToResultJson(0, ErrorsCode.API.V210106);
            }

            if (model.IsOnlineDefault == 1)
            {
                //210106>默认等级不可删除
                return new ToResultJson(0, ErrorsCode.API.V210106);
            }

            // Checked against the card repository, not a cache. Any non-deleted card of this
            // company still on the level blocks deletion with V210107.
            if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.LevelID == model.Id))
            {
                //210107>会员在此等级不能删除
                return new ToResultJson(0, ErrorsCode.API.V210107);
            }

            // The level is passed to Remove with the current user and then saved with Update; it
            // is not deleted from the repository, unlike the OilsDiscount row below.
            model.Remove(_WorkContext.User);
            _MemberLevelRepository.Update(model);

            // The discount row that Create added for this level is looked up by LevelID and
            // company and deleted outright.
            var dicountInfo = _OilsDiscountRepository.Single(m => m.LevelID == model.Id && m.CompID == _WorkContext.CompID);
            if (dicountInfo != null)
            {
                _OilsDiscountRepository.Delete(dicountInfo);
                //刷新缓存
                new OilsDiscountService(_WorkContext).RemoveCacheList();
            }

            var flag = _UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(null, model, ActionsType.Delete, I18n.T("会员等级"), "删除会员等级", (byte)flag);
            if (flag == 1)
            {
                RemoveCacheList();
                // Upgrade rules may reference this level, so the upgrade service's cache is
                // cleared together with the level cache.
                _MemberLevelUpgradeUpgradeService.RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009901);
            }
        }

        /// <summary>
        /// 系统后台维护--修改会员等级是否享受会员特价
        /// </summary>
        /// <param name="id"></param>
        /// <param name="IsEnjoyMemberPrice"></param>
        /// <returns></returns>
        public ToResultJson SetMemLevelByIsEnjoyMemberPrice(string id, int IsEnjoyMemberPrice)
        {
            var model = GetAll(false).Where(p => p.Id == id).FirstOrDefault();
            // Both a missing entry and an entry without an Id are reported as "level not found"
            // with V009905.
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "等级信息不存在");
            }
            // Deep copy kept as the "before" side of the log.
            var beforeModel = model.DeepCopyByReflect();
            // The value is stored exactly as passed; no range is enforced here.
            model.IsEnjoyMemberPrice = IsEnjoyMemberPrice;
            model.Modify(_WorkContext.User);
            _MemberLevelRepository.Update(model);

            var flag = _UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(beforeModel, model, ActionsType.Update, I18n.T("会员等级"), "设置是否享受会员特价", (byte)flag);
            if (flag == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009902);
            }
        }

        /// <summary>
        /// 系统后台维护--设置会员等级默认等级
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson SetToDefault(string id)
        {
            // Clears whichever live level has IsDefault 1; SingleOrDefault throws if several carry
            // it. When id is already the default, the same cached object is cleared and then set
            // again below.
            var defaultLevel = GetAll(false).SingleOrDefault(p => p.IsDefault == 1);
            if (defaultLevel != null)
            {
                defaultLevel.IsDefault = 0;
                defaultLevel.Modify(_WorkContext.User);
                _MemberLevelRepository.Update(defaultLevel);
            }
            var model = GetAll(false).Where(p => p.Id == id).FirstOrDefault();
            model.IsDefault = 1;
            //默认开通所有门店
            model.Shops = new ShopInfoService(_WorkContext).GetShopList().Select(p => p.Id).Join(",");
            model.Modify(_WorkContext.User);
            _MemberLevelRepository.Update(model);

            var flag = _UnitOfWork.Commit() ? 1 : 0;
            // The log pairs the previous default with the new one, not the before and after of a
            // single level.
            this.CreateLog(defaultLevel, model, ActionsType.Update, I18n.T("会员等级"), "设置默认等级", (byte)flag);
            if (flag == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009902);
            }
        }

        /// <summary>
        /// 系统后台维护--设置会员等级线上默认等级
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ToResultJson SetOnlineDefault(string id, int type)
        {
            // The list is read once, so the check below sees the same levels the model came from.
            var allLevels = GetAll(false);
            var model = allLevels.Where(p => p.Id == id).FirstOrDefault();
            // type 1 sets the flag without clearing it on other levels, so several levels can hold
            // it at once and SelOnlineLevelList returns all of them. Any other type clears it, but
            // only while another level keeps it.
            if (type == 1)
            {
                //将此级别设为线上默认级别
                model.IsOnlineDefault = 1;
            }
            else
            {
                if (model.IsOnlineDefault == 0)
                {
                    //未设置为线上默认等级则无需处理
                    return new ToResultJson(0, ErrorsCode.Msg.V000000);
                }
                else
                {
                    // Example: levels A and B are both online defaults. Clearing A succeeds
                    // because B remains; clearing B afterwards is refused with V210110.
                    if (allLevels.Where(p => p.IsOnlineDefault == 1 && p.Id != id).Count() > 0)
                    {
                        //其它级别已经设置为线上默认级别则取消此级别的线上默认级别
                        model.IsOnlineDefault = 0;
                    }
                    else
                    {
                        //210110>至少留有一个线上默认级别
                        return new ToResultJson(0, ErrorsCode.API.V210110);
                    }
                }
            }

            model.Modify(_WorkContext.User);
            _MemberLevelRepository.Update(model);

            var flag = _UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(null, model, ActionsType.Update, I18n.T("会员等级"), "设置线上默认等级", (byte)flag);
            if (flag == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009902);
            }
        }

        /// <summary>
        /// 设置会员等级开启门店
        /// </summary>
        /// <param name="id"></param>
        /// <param name="shops"></param>
        /// <returns></returns>
        public ToResultJson SetOpenShops(string id, string shops)
        {
            var model = GetAll(false).Where(p => p.Id == id).FirstOrDefault();
            // When no live level matches, nothing is staged, but Commit and the log still run.
            if (model != null)
            {
                // shops is stored as given. MemBaseLevelList tests it against the current ShopID
                // with a substring check, so it is expected in the comma-joined form that Create
                // writes.
                model.Shops = shops;
                model.Modify(_WorkContext.User);
                _MemberLevelRepository.Update(model);
            }

            var flag = _UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(null, model, ActionsType.Update, I18n.T("会员等级"), "设置线下门店开启", (byte)flag);
            if (flag == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, ErrorsCode.Msg.V000000);
            }
            else
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009902);
            }
        }

        /// <summary>
        /// 售卡等级列表
        /// </summary>
        /// <returns></returns>            
        public List<LevelOptionItem> BaseLevelList()
        {
            // The excluded level is the one whose Id equals the Id of the live card with CardID
            // "0000". The false second argument to Single is passed the same way in
            // MemBaseLevelList.
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
            var resultList = GetAll(false).Where(m => m.Id != sanke.Id).Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelIdentifying = p.LevelIdentifying,
                    LevelName = p.LevelName,
                    IsDefault = p.IsDefault,
                    SaleMoney = p.SaleMoney,
                    StartValue = p.StartValue
                }).ToList();
            return resultList;
        }

        /// <summary>
        /// 会员升级的售卡等级列表
        /// </summary>
        /// <returns></returns>            
        public List<LevelOptionItem> MemBaseLevelList()
        {
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
            // A level is offered in the current shop when it is the default, has no shop list
            // (null or empty), or its Shops string contains the ShopID. Contains is a substring
            // test on the joined string, not a per-element match. Newest levels come first.
            var resultList = GetAll(false).Where(m => m.Id != sanke.Id && (m.IsDefault == 1 || m.Shops == "" || m.Shops == null || m.Shops.Contains(_WorkContext.ShopID))).OrderByDescending(o => o.CreateTime).Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelIdentifying = p.LevelIdentifying,
                    LevelName = p.LevelName,
                    IsDefault = p.IsDefault,
                    SaleMoney = p.SaleMoney,
                    StartValue = p.StartValue
                }).ToList();
            return resultList;
        }

        /// <summary>
        /// 创建/修改会员时候选择会员等级
        /// </summary>
        /// <returns></returns>
        public List<LevelOptionItem> SelLevelList()
        {
            // Every live level, including the one the sale lists exclude by the "0000" card
            // lookup; LevelIdentifying is not filled.
            var resultList = GetAll(false).Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelName = p.LevelName,
                    IsDefault = p.IsDefault,
                    SaleMoney = p.SaleMoney,
                    StartValue = p.StartValue
                }).ToList();
            return resultList;
        }

        /// <summary>
        /// 管理端-会员等级机构调整-创建/修改会员时候选择会员等级（不包含散客）
        /// </summary>
        public List<LevelOptionItem> LevelList()
        {
            // Excludes by name only: a live level named exactly "散客" is dropped, without the card
            // lookup that the other lists use.
            var resultList = GetAll(false).Where(m => m.LevelName.Equals("散客") == false)
                .Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelName = p.LevelName,
                    IsDefault = p.IsDefault,
                    SaleMoney = p.SaleMoney,
                    StartValue = p.StartValue
                }).ToList();
            return resultList;
        }

        /// <summary>
        /// 线上商城获取会员等级列表
        /// </summary>
        /// <returns></returns>
        public List<LevelOptionItem> SelOnlineLevelList()
        {
            // Only levels carrying the online-default flag; more than one can appear, because
            // SetOnlineDefault type 1 does not clear other holders.
            var resultList = GetAll(false).Where(p => p.IsOnlineDefault == 1).Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelName = p.LevelName,
                    IsDefault = p.IsDefault,
                    SaleMoney = p.SaleMoney,
                    StartValue = p.StartValue
                }).ToList();
            return resultList;
        }

        /// <summary>
        /// 会员等级数据（根据等级ID影）
        /// </summary>
        /// <returns></returns>
        public List<LevelOptionItem> LevelListByIds(string ids)
        {
            // ids is comma-separated and Split keeps empty entries, which match no level. For
            // example, "a,,b" returns the live levels a and b unless one is named "散客".
            string[] idsList = ids.Split(',');
            return GetAll(false).Where(p => idsList.Contains(p.Id) && p.LevelName.Equals("散客") == false).Select(m => new LevelOptionItem { Id = m.Id, LevelName = m.LevelName }).ToList();
        }

        /// <summary>
        /// 系统后台维护--会员等级可选等级
        /// </summary>
        /// <returns></returns>
        public List<LevelOptionItem> GetCanChooseUpgradeLevel(string id)
        {
            // Ids already used as upgrade targets of this level are removed from the choices. A
            // null or empty answer leaves every level except the excluded one selectable.
            List<string> upgradeIds = _MemberLevelUpgradeUpgradeService.GetAllUpgradeIDByLevel(id);
            List<LevelOptionItem> result = new List<LevelOptionItem>();
            if (upgradeIds != null && upgradeIds.Count > 0)
            {
                result = GetAllWithOutTourist().Where(p => !upgradeIds.Contains(p.Id)).Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelName = p.LevelName
                }).ToList();
            }
            else
            {
                result = GetAllWithOutTourist().Select(p =>
                new LevelOptionItem
                {
                    Id = p.Id,
                    LevelName = p.LevelName
                }).ToList();
            }
            return result;
        }

        /// <summary>
        /// 会员等级列表(分页)(api)
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MemberLevelApiDto> ApiPageList(int page, int rows, out int total)
        {
            // Unlike BaseLevelList, Single is called here without the false second argument.
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // Levels are sorted newest first before paging, so page numbers follow CreateTime
            // descending.
            var rmList = GetAll(false).Where(m => m.Id != sanke.Id).OrderByDescending(o => o.CreateTime).Select(p => new MemberLevelApiDto
            {
                Id = p.Id,
                LevelName = p.LevelName,
                StartValue = p.StartValue,
                PointPercent = p.PointPercent,
                PointInfo = p.PointInfo,
                DiscountPercent = p.DiscountPercent,
                StartCount = string.IsNullOrWhiteSpace(p.StartCount) ? null : JsonConvert.DeserializeObject<List<StartCountModel>>(p.StartCount),
                TimeCardQty = p.TimeCardQty,
                SaleMoney = p.SaleMoney,
                ClassDiscountRules = string.IsNullOrWhiteSpace(p.ClassDiscountRules) ? null : JsonConvert.DeserializeObject<List<ClassDiscountRulesModel>>(p.ClassDiscountRules),
                FixedAmount = p.FixedAmount,
                IsDefault = p.IsDefault,
                IsOnlineDefault = p.IsOnlineDefault,
                Shops = p.Shops == null ? new ShopInfoService(_WorkContext).GetShopList().Select(f => f.Id).Join(",") : p.Shops
            }).ToList();

            // Paging happens in memory after the full list is built. total is the count before
            // paging; page 2 with rows 10 skips 10 and takes the next 10.
            total = rmList.Count;
            return rmList.Skip((page - 1) * rows).Take(rows).ToList();
        }

        /// <summary>
        /// 会员等级列表(分页)
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MemberLevelDto> PageList(int page, int rows, out int total)
        {
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // Same filter as ApiPageList, but JSON fields stay raw strings and Remark,
            // IsEnjoyMemberPrice and LevelIdentifying are added. No CreateTime sort is applied, so
            // order follows the cached list.
            var rmList = GetAll(false).Where(m => m.Id != sanke.Id).Select(p => new MemberLevelDto
            {
                Id = p.Id,
                LevelName = p.LevelName,
                StartValue = p.StartValue,
                PointPercent = p.PointPercent,
                PointInfo = p.PointInfo,
                DiscountPercent = p.DiscountPercent,
                StartCount = p.StartCount,
                TimeCardQty = p.TimeCardQty,
                Remark = p.Remark,
                SaleMoney = p.SaleMoney,
                ClassDiscountRules = p.ClassDiscountRules,
                FixedAmount = p.FixedAmount,
                IsDefault = p.IsDefault,
                IsOnlineDefault = p.IsOnlineDefault,
                IsEnjoyMemberPrice = p.IsEnjoyMemberPrice,
                Shops = p.Shops == null ? new ShopInfoService(_WorkContext).GetShopList().Select(f => f.Id).Join(",") : p.Shops,
                LevelIdentifying = p.LevelIdentifying,
            }).ToList();


            total = rmList.Count;
            return rmList.Skip((page - 1) * rows).Take(rows).ToList();
        }

        /// <summary>
        /// 获取会员等级详情（包括等级详情和提升条件）
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public MemberLevelFullDto FindLevelInfoByID(string Id)
        {
            // Read directly from the repository, bypassing the cache, with deleted levels skipped.
            var data = GetLevelByID(Id);

            if (data == null)
            {
                // A missing level yields an empty DTO rather than null, so callers should test Id.
                return new MemberLevelFullDto();
            }

            MemberLevelFullDto memberLevelFullDto = new MemberLevelFullDto
            {
                Id = data.Id,
                LevelID = data.Id,
                LevelName = data.LevelName,
                StartValue = data.StartValue,
                PointPercent = data.PointPercent,
                PointInfo = data.PointInfo,
                DiscountPercent = data.DiscountPercent,
                StartCount = data.StartCount,
                TimeCardQty = data.TimeCardQty,
                Remark = data.Remark,
                SaleMoney = data.SaleMoney,
                ClassDiscountRules = data.ClassDiscountRules,
                FixedAmount = data.FixedAmount,
                IsDefault = data.IsDefault,

                UpLevelID = string.Empty,
                UpLevelName = string.Empty,
                IsConditionAnd = 1,
                IsOnlineDefault = data.IsOnlineDefault,
                Shops = data.Shops,
                LevelIdentifying = data.LevelIdentifying
            };

            var upgradeService = new MemberLevelUpgradeUpgradeService(_WorkContext);
            // Takes the first upgrade rule whose LevelID is this level, so only one rule per level
            // is read.
            var upgradeItem = upgradeService.GetAll().Find(p => p.LevelID == data.Id);
            if (upgradeItem != null && !string.IsNullOrWhiteSpace(upgradeItem.Id))
            {
                var levelList = BaseLevelList();
                // The rule is shown only while its target is still in BaseLevelList. A deleted
                // target, or the excluded "0000" level, leaves the upgrade fields at their
                // defaults.
                if (levelList.Any(p => p.Id == upgradeItem.UpLevelID))
                {
                    memberLevelFullDto.UpLevelID = upgradeItem.UpLevelID;
                    memberLevelFullDto.IsPoint = upgradeItem.IsPoint;
                    memberLevelFullDto.IsTotalPay = upgradeItem.IsTotalPay;
                    memberLevelFullDto.IsTotalBuy = upgradeItem.IsTotalBuy;
                    memberLevelFullDto.IsTotalPoint = upgradeItem.IsTotalPoint;
                    memberLevelFullDto.PointValue = upgradeItem.PointValue;
                    memberLevelFullDto.TotalPayValue = upgradeItem.TotalPayValue;
                    memberLevelFullDto.TotalBuyValue = upgradeItem.TotalBuyValue;
                    memberLevelFullDto.TotalPointValue = upgradeItem.TotalPointValue;
                    memberLevelFullDto.IsAutoDown = upgradeItem.IsAutoDown;
                    memberLevelFullDto.IsConditionAnd = upgradeItem.IsConditionAnd;

                    // FirstOrDefault cannot be null here because the Any check above found the
                    // same Id in the same list.
                    memberLevelFullDto.UpLevelName = levelList.FirstOrDefault(x => x.Id == upgradeItem.UpLevelID).LevelName;
                }
            }

            return memberLevelFullDto;
        }

        /// <summary>
        /// 修改会员等级信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateMemberLevel(MemberLevelUpdateInputDto model)
        {
            // Starts as success; status, code, data and msg are all overwritten after the commit.
            ToResultJson result = new ToResultJson(1, ErrorsCode.Msg.V000000);

            var memberModel = new MemCardService(_WorkContext).GetByID(model.MemID);
            // GetByID returns an empty DTO for an unknown LevelID instead of null, so the
            // TimeCardQty returned below then carries its default value.
            var newMemberLevel = new MemberLevelService(_WorkContext).GetByID(model.LevelID);
            if (memberModel == null)
            {
                return new ToResultJson(0, ErrorsCode.API.V210010, I18n.T("会员信息不存在"));
            }

            var beforeLevelId = memberModel.LevelID;
            // Reassigning the same level is rejected with V210102 before anything is staged.
            if (beforeLevelId.Equals(model.LevelID))
            {
                //210102>新调整的会员等级与原等级一样
                return new ToResultJson(0, ErrorsCode.API.V210102, I18n.T("新调整的会员等级与原等级一样"));
            }

            // Only LevelID changes. PassDate keeps its stored value and is returned in data
            // together with the new level's TimeCardQty.
            memberModel.LevelID = model.LevelID;

            _MemCardRepository.Update(memberModel);

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            result.code = result.status == 1 ? ErrorsCode.Msg.V000000 : ErrorsCode.Msg.V009902;
            result.data = new
            {
                TimeCardQty = newMemberLevel.TimeCardQty,
                PassDate = memberModel.PassDate
            };
            // The message is the translated action name followed by the translated success or
            // failure word; it is also used as the log remark.
            result.msg = $"{I18n.T("调整会员等级")}{(result.status == 1 ? I18n.T("成功") : I18n.T("失败"))}";

            //记录操作日志
            this.CreateLog(beforeLevelId, model, ActionsType.Update, I18n.T("调整会员等级"), result.msg, (byte)result.status);

            #region 推送微信等级变动消息/短信通知会员
            // The card-package update, template lookup and SMS are wrapped so that any exception
            // is only logged and never changes the returned result, which is already set.
            try
            {
                var newLevel = this.GetByID(memberModel.LevelID);
                new WxCardPackageService(_WorkContext).UpdateWeChatInfoLevel(memberModel, newLevel);
                //短信通知
                var sMSMsgTemplateOutputDto = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("HYSJJTZ");
                var sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();
                // An SMS goes out only when the template is enabled, the stored mobile passes
                // IsMobile, and system SMS is switched on in the company arguments.
                if (sMSMsgTemplateOutputDto.IsAble == 1 && memberModel.Mobile.IsMobile() && sysArgumentsDto.IsSystemSMS == 1)
                {
                    IDictionary<string, string> keyValues = new Dictionary<string, string>();
                    // The dictionary keys are placeholders of the message template; the same
                    // template code is passed to GetTemplateMsg and to SendSysSMS.
                    keyValues.Add("姓名", memberModel.CardName);
                    keyValues.Add("性别", (memberModel.Sex == 0 ? "女士" : "先生"));
                    keyValues.Add("卡号", memberModel.CardID);
                    // Last three characters of the card number: "00012345" gives "345", and
                    // numbers of three characters or fewer are used whole.
                    keyValues.Add("卡片尾号", memberModel.CardID.Length > 3 ? memberModel.CardID.Substring(memberModel.CardID.Length - 3) : memberModel.CardID);
                    // beforeLevelId was captured before LevelID was overwritten, so this is the
                    // old level's name; the new one comes from the updated card.
                    keyValues.Add($"{I18n.T("旧等级")}", new MemberLevelService(_WorkContext).GetByID(beforeLevelId).LevelName);
                    keyValues.Add($"{I18n.T("新等级")}", new MemberLevelService(_WorkContext).GetByID(memberModel.LevelID).LevelName);
                    keyValues.Add("当前时间", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    var shopInfo = new ShopInfoService(_WorkContext).GetByID(memberModel.ShopID);
                    keyValues.Add($"{I18n.T("店面")}", shopInfo.ShopName);
                    new SmsSendHelper(_WorkContext).SendSysSMS("HYSJJTZ", keyValues, memberModel.Mobile);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(ex.Message, ex);
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 修改会员特殊折扣规则
        /// </summary>
        /// <returns></returns>
        public ToResultJson UpdateClassDiscountRules(UpdateClassDiscountRulesInputDto model)
        {
            // Found through the cache of all levels, which includes deleted ones; a missing level
            // returns V009903.
            var info = GetModelByID(model.LevelID);
            if (info == null || string.IsNullOrEmpty(info.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009903);
            }

            // The old rules are kept only for the log, which records the old and new rule text
            // rather than whole entities.
            var oldRules = info.ClassDiscountRules;
            info.ClassDiscountRules = model.ClassDiscountRules;
            info.Modify(_WorkContext.User);
            _MemberLevelRepository.Update(info);
            var result = new ToResultJson(1, ErrorsCode.Msg.V000000);

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            result.code = result.status == 1 ? ErrorsCode.Msg.V000000 : ErrorsCode.Msg.V009902;
            if (result.status == 1)
            {
                RemoveCacheList();
                result.code = ErrorsCode.Msg.V000000;
            }
            result.msg = $"{I18n.T("调整会员等级特殊折扣")}{(result.status == 1 ? I18n.T("成功") : I18n.T("失败"))}";

            //记录操作日志
            this.CreateLog(oldRules, model.ClassDiscountRules, ActionsType.Update, string.Format(I18n.T("调整会员等级:{0}特殊折扣"), info.LevelName), result.msg, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 会员公众号获取当前会员等级权益列表
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public ToResultJson GetMemberLevelPrivilegeList(string openId)
        {
            WxMemberService wxMemberService = new WxMemberService(_WorkContext);

            //获取当前会员基础信息
            var memInfo = wxMemberService.GetWxMemberInfo(openId, false);

            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "未查询到会员信息");
            }

            // Queries the repository, not the cache. The same list supplies both the member's own
            // level and the other levels on offer.
            var levelList = _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);

            var levelInfo = levelList.FirstOrDefault(p => p.Id == memInfo.LevelID);
            if (levelInfo == null || string.IsNullOrWhiteSpace(levelInfo.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "未查询到会员等级信息");
            }

            var outDto = new SaleMemberLevelPrivilegeDto
            {
                Id = levelInfo.Id,
                LevelName = levelInfo.LevelName,
                PointPercent = levelInfo.PointPercent,
                PointInfo = levelInfo.PointInfo,
                DiscountPercent = levelInfo.DiscountPercent,
                TimeCardQty = levelInfo.TimeCardQty,
                Remark = levelInfo.Remark,
                SaleMoney = levelInfo.SaleMoney
            };

            outDto.LevelList = new List<MemberLevelPrivilegeInfoOutDto>();

            //跳出当前会员等级和不允许售卡的等级
            var canLevels = levelList.Where(p => p.SaleMoney > 0 && p.Id != outDto.Id).ToList();

            if (canLevels != null && canLevels.Any())
            {
                foreach (var item in canLevels)
                {
                    var dto = new MemberLevelPrivilegeInfoOutDto
                    {
                        Id = item.Id,
                        LevelName = item.LevelName,
                        PointPercent = item.PointPercent,
                        PointInfo = item.PointInfo,
                        DiscountPercent = item.DiscountPercent,
                        TimeCardQty = item.TimeCardQty,
                        Remark = item.Remark,
                        SaleMoney = item.SaleMoney
                    };

                    outDto.LevelList.Add(dto);
                }
            }

            // The response bundles the level details with the member record returned by
            // GetWxMemberInfo.
            var val = new
            {
                info = outDto,
                memberInfo = memInfo
            };

            return new ToResultJson(1, ErrorsCode.Msg.V000000, "", val);
        }

        /// <summary>
        /// 会员等级权益
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns></returns>
        public ToResultJson FindMemberLevelPrivilegeInfo(string levelId)
        {
            // Single level by Id, scoped to the company and skipping deleted ones; the result is
            // tested for null and for a blank Id.
            var levelList = _MemberLevelRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == levelId);

            if (levelList == null || string.IsNullOrWhiteSpace(levelList.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "未查询到等级信息");
            }

            var outDto = new SaleMemberLevelPrivilegeDto
            {
                Id = levelList.Id,
                LevelName = levelList.LevelName,
                PointPercent = levelList.PointPercent,
                PointInfo = levelList.PointInfo,
                DiscountPercent = levelList.DiscountPercent,
                TimeCardQty = levelList.TimeCardQty,
                Remark = levelList.Remark,
                SaleMoney = levelList.SaleMoney
            };

            return new ToResultJson(1, ErrorsCode.Msg.V000000, "", outDto);
        }

        /// <summary>
        /// 微信公众号会员自助升级等级--微信公众号会员缴费升级支付方式
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson WxMemLevelUpPayByPublic(WxMemLevelUpPayDto dto)
        {
            // The default response is failure with an empty code; status becomes 1 only after
            // JsPay succeeds.
            ToResultJson toResult = new ToResultJson(0, "");
            // The request DTO is serialised once and stored both with the temp order and as Detail
            // of the pre-payment log.
            var strdto = JsonConvert.SerializeObject(dto);
            // One 32-character hex GUID (format "N") identifies this attempt everywhere: the temp
            // order's TerminalTrace, the request's attach and terminal_trace, BillCode in the
            // notify URL, and BillCode of the pre-payment log.
            string outTradeNo = Guid.NewGuid().ToString("N");

            var compPaymentSet = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

            // The code "010" that must be enabled here is also the pay_type sent in the request
            // below.
            var paymentOnList = new SysArgumentService(_WorkContext).PayOnList().Select(p => p.code).ToList();
            //是否启用微信
            if (!paymentOnList.Contains("010"))
            {
                toResult.msg = "支付设置未开启微信支付";
                return toResult;
            }
            //创建临时订单信息
            OrderTemp orderTemp = new OrderTemp();
            orderTemp.TerminalTrace = outTradeNo;
            orderTemp.ShopID = _WorkContext.MShopID;
            orderTemp.MasterID = _WorkContext.UID;

            var shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);
            // Merchant settings are resolved per shop and order type; status 1 means a merchant is
            // configured.
            var shopMerchantCodePayOutDto = shopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, dto.OrderType);
            // Only these fields are copied for logging. PaySignKey is left out, so the sign key
            // itself is not written to the log.
            var merInfoForLog = new
            {
                shopMerchantCodePayOutDto.status,
                shopMerchantCodePayOutDto.msg,
                shopMerchantCodePayOutDto.PayMerchantCode,
                shopMerchantCodePayOutDto.PayTerminalID,
                shopMerchantCodePayOutDto.PayChannelType,
                shopMerchantCodePayOutDto.ShopMerchantCodeID
            };
            LoggerHelper.Info($"创建临时订单商户号信息:CompCode-{orderTemp.CompCode};ShopID-{orderTemp.ShopID};MasterID-{orderTemp.MasterID};OrderType-{orderTemp.OrderType};MerInfo-{JsonConvert.SerializeObject(merInfoForLog)}");
            if (shopMerchantCodePayOutDto.status != 1)
            {
                //009901>该商户未设置支付商户号，请联系总部设置
                return new ToResultJson(0, ErrorsCode.API.V009901, shopMerchantCodePayOutDto.msg);
            }
            orderTemp.Key = shopMerchantCodePayOutDto.PaySignKey;
            orderTemp.Terminalid = shopMerchantCodePayOutDto.PayTerminalID;
            orderTemp.MerchantNo = shopMerchantCodePayOutDto.PayMerchantCode;
            orderTemp.ChannelType = shopMerchantCodePayOutDto.PayChannelType;
            orderTemp.ShopMerchantCodeID = shopMerchantCodePayOutDto.ShopMerchantCodeID;
            var meminfo = new WxMemberService(_WorkContext).GetWxMember(dto.OpenID);
            if (meminfo == null)
            {
                toResult.msg = "会员信息不存在";
                return toResult;
            }

            LuckJsPay jsparam = new LuckJsPay();
            jsparam.app_id = _WorkContext.AuthorizerAppID;
            jsparam.open_id = dto.OpenID;
            // Amount in cents: PayMoney 12.34 becomes 1234.00, which formats with "F0" as "1234"
            // and is parsed through long so the string has no decimal part.
            jsparam.total_fee = long.Parse((dto.PayMoney * 100).ToString("F0")).ToString(); //支付金额 金额为分
            jsparam.order_body = "会员自助升级等级，会员卡号：" + meminfo.CardID;
            jsparam.attach = outTradeNo;
            jsparam.pay_type = "010";
            jsparam.channel_type = orderTemp.ChannelType;
            jsparam.merchant_no = orderTemp.MerchantNo;
            jsparam.terminal_id = orderTemp.Terminalid;
            jsparam.terminal_trace = outTradeNo;
            jsparam.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsparam.key = orderTemp.Key;
            // The callback URL carries the company code and the same trade number as BillCode,
            // tying the notification to the temp order saved below.
            jsparam.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + outTradeNo;  //通知url
            jsparam.ShopID = _WorkContext.ShopID;
            jsparam.ShopName = _WorkContext.ShopName;
            jsparam.CompID = _WorkContext.CompID;
            jsparam.CompCode = _WorkContext.CompCode;

            // The temp order is saved before the payment request. If saving fails, its result is
            // returned without contacting the channel; if the request fails, the order is deleted
            // again in the else branch.
            var rt = new BusinessService(_WorkContext).SaveOrderTemp(orderTemp, dto.OrderType, strdto, 2);
            if (rt.status != 1)
            {
                return rt;
            }

            // orgNo stays empty unless the work context has an AgentAccount with an OrgNo
            // configured for this channel type.
            jsparam.orgNo = string.Empty;

            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var agentOrgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsparam.channel_type);
                if (agentOrgNoInfo != null && !string.IsNullOrWhiteSpace(agentOrgNoInfo.OrgNo))
                {
                    jsparam.orgNo = agentOrgNoInfo.OrgNo;
                }
            }

            bool shunt = true;
            var payresult = LuckPayUtility.JsPay(jsparam);
            // In this flow "01" is JsPay's success code. Any other code counts as failure, and
            // return_msg becomes the response message.
            if (payresult.return_code == "01")
            {
                MySqlDapperRepository _mysqlRepository = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr);
                // Reads the payment log in the separate payment database by the channel's trade
                // number. Ammount is in cents, so "1234" compares as 12.34 against
                // orderTemp.Money. A mismatch returns V300916 before the pre-payment log and the
                // shunt count are written.
                QuickPayLog model = _mysqlRepository.Single<QuickPayLog>("select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = payresult.out_trade_no });
                if (model != null && (decimal.Parse(model.Ammount) / 100) != orderTemp.Money)
                {
                    LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{payresult.out_trade_no};");
                    return new ToResultJson(0, ErrorsCode.API.V300916);
                }

                shunt = true;

                toResult.status = 1;
                toResult.data = payresult;

                // The pre-payment record links the channel's trade number, this attempt's trade
                // number, the member and the serialised request under BillTypeEnum.BuyCard_Online.
                PrePaymentLog log = new PrePaymentLog();
                log.CompID = _WorkContext.CompID;
                log.OutTradeNo = payresult.out_trade_no;
                log.BillCode = outTradeNo;
                log.MemID = meminfo.Id;
                log.OpenID = dto.OpenID;
                log.PayMoney = dto.PayMoney.ToString();
                log.Detail = strdto;
                log.BillType = (int)BillTypeEnum.BuyCard_Online;
                new CompService().SetPrePaymentLog(log);

                // The temp order is updated with the channel's trade number and the pay type it
                // reported.
                orderTemp.OutTradeNo = log.OutTradeNo;
                orderTemp.PayType = payresult.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(orderTemp);
            }
            else
            {
                shunt = false;

                toResult.status = 0;
                toResult.msg = payresult.return_msg;
                //支付失败，同步删除临时订单表
                try
                {
                    // A failed deletion is only logged, so the response still carries the payment
                    // error rather than the cleanup error.
                    var rt1 = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTemp.Id, 0);
                    if (rt1.status != 1)
                    {
                        LoggerHelper.Redis($"WxMemLevelUpPayByPublic--发起支付失败，删除临时订单失败:{rt1.msg}");
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"WxMemLevelUpPayByPublic--发起支付失败，删除临时订单异常:{ex.Message}", ex);
                }
            }

            //支付处理
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchantCodePayOutDto, dto.OrderType, shunt);

            return toResult;
        }

        /// <summary>
        /// 微信公众号会员自助升级等级--微信公众号会员缴费升级支付方式 扣款成功后更新会员信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveWxMemLevelUp(WxMemLevelUpPayDto model)
        {
            // Each lookup here is by Id within the company and does not filter IsDelete. A missing
            // member, level or account returns V009905 with its own message.
            var memInfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.MemID);

            if (memInfo == null || string.IsNullOrWhiteSpace(memInfo.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "会员信息不存在");
            }

            var levelInfo = _MemberLevelRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.LevelID);
            if (levelInfo == null || string.IsNullOrWhiteSpace(levelInfo.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "等级信息不存在");
            }

            var memberAccount = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memInfo.Id);
            if (memberAccount == null || string.IsNullOrWhiteSpace(memberAccount.Id))
            {
                return new ToResultJson(0, ErrorsCode.Msg.V009905, "会员账户信息不存在");
            }

            var sysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID();

            // Snapshot taken before any change; it supplies the delay log's old PassDate and the
            // "before" side of CreateLog.
            MemCard oldMemInfo = memInfo.DeepCopyByReflect();
            DateTime creatTime = DateTime.Now;
            // CreateTime from the request is a long date-time value, and 0 means the current time
            // is used. creatTime is the base for the expiry calculations and the order time.
            if (model.CreateTime > 0)
            {
                creatTime = Convert.ToDateTime(model.CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss"));
            }

            // Stays empty for a level upgrade. For a renewal it takes the delay-log Id and is
            // stored as IndustryObjectID on the selling order.
            string delayId = string.Empty;
            #region 修改会员信息
            //修改会员资料
            if (model.OrderType == (int)OrderTypeEnum.MemLevelUpPaymentOnline)
            {
                // Upgrade: the card moves to the bought level, and its expiry follows the
                // company's SelfMemLevelUpRule.
                memInfo.LevelID = levelInfo.Id;
                //新会员等级的有效期规则【传参数SelfMemLevelUpRule】
                //1.按当前注册日期算起
                //2.在原有时间基础上累计
                //3.在原有时间基础上累计，若已过期，则按当前注册日期算起
                if (sysArgument.SelfMemLevelUpRule == (int)MemLevelUpdateRuleEnum.BetweenNowDate)
                {
                    // Example: TimeCardQty 30 gives an expiry 29 days after now, so today counts
                    // as day one. TimeCardQty 0 leaves PassDate at 0. This rule uses DateTime.Now,
                    // not creatTime.
                    memInfo.PassDate = 0;
                    if (levelInfo.TimeCardQty > 0)
                    {
                        // 如果有效期天数>0时，有效期=注册日期 + 有效期天数-1   如果0就是不设置
                        memInfo.PassDate = DateTime.Now.AddDays(levelInfo.TimeCardQty - 1).ToShortValue();
                    }
                }
                else if (sysArgument.SelfMemLevelUpRule == (int)MemLevelUpdateRuleEnum.NewDayTime)
                {
                    if (levelInfo.TimeCardQty > 0)
                    {
                        // Under this rule a card with PassDate 0 keeps 0 even when the level has
                        // validity days.
                        if (memInfo.PassDate > 0)
                        {
                            string passDate = "";
                            // PassDate comes in two shapes. A value of more than eight digits is
                            // read as a full date-time value at midnight; a shorter one gets six
                            // zeros appended so ToDateTimeStrByLong reads it in the same long
                            // form.
                            if (memInfo.PassDate.ToString().Length > 8)
                            {
                                passDate = memInfo.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                                if (Convert.ToDateTime(passDate).ToShortValue() < creatTime.ToShortValue())
                                {
                                    // An expiry already in the past is replaced by the day before
                                    // creatTime. Adding TimeCardQty days then gives the same end
                                    // as a fresh start: 30 days ends 29 days after creatTime.
                                    passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                                }
                            }
                            else
                            {
                                passDate = long.Parse(memInfo.PassDate.ToString() + "000000").ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                                if (memInfo.PassDate < creatTime.ToShortValue())
                                {
                                    passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                                }
                            }
                            // 如果有效期天数>0时，有效期=会员有效期+ + 有效期天数
                            memInfo.PassDate = Convert.ToDateTime(passDate).AddDays(levelInfo.TimeCardQty).ToShortValue();
                        }
                    }
                    else
                    {
                        // A level without validity days clears any expiry.
                        memInfo.PassDate = 0;
                    }
                }
                else if (sysArgument.SelfMemLevelUpRule == (int)MemLevelUpdateRuleEnum.BetweenNowDate_New_OverdueNow)
                {
                    // Same calculation as the rule above, but it also runs for PassDate 0: "0" has
                    // fewer than nine digits and 0 is below any date value, so the expiry restarts
                    // from the day before creatTime.
                    if (levelInfo.TimeCardQty > 0)
                    {
                        string passDate = "";
                        if (memInfo.PassDate.ToString().Length > 8)
                        {
                            passDate = memInfo.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                            if (Convert.ToDateTime(passDate).ToShortValue() < creatTime.ToShortValue())
                            {
                                passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                            }
                        }
                        else
                        {
                            passDate = long.Parse(memInfo.PassDate.ToString() + "000000").ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                            if (memInfo.PassDate < creatTime.ToShortValue())
                            {
                                passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                            }
                        }

                        // 如果有效期天数>0时，有效期=会员有效期+ + 有效期天数
                        memInfo.PassDate = Convert.ToDateTime(passDate).AddDays(levelInfo.TimeCardQty).ToShortValue();
                    }
                    else
                    {
                        memInfo.PassDate = 0;
                    }
                }


            }
            else if (model.OrderType == (int)OrderTypeEnum.MemContinuationOnline)
            {
                //会员有效期延期
                if (levelInfo.TimeCardQty > 0)
                {
                    string passDate = "";
                    // Renewing a card with no expiry starts from the day before creatTime, so 30
                    // days ends 29 days after creatTime.
                    if (memInfo.PassDate == 0)
                    {
                        passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                    }
                    else if (memInfo.PassDate.ToString().Length > 8)
                    {
                        passDate = memInfo.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                        if (Convert.ToDateTime(passDate).ToShortValue() < creatTime.ToShortValue())
                        {
                            passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                        }
                    }
                    else
                    {
                        passDate = long.Parse(memInfo.PassDate.ToString() + "000000").ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
                        if (memInfo.PassDate < creatTime.ToShortValue())
                        {
                            passDate = creatTime.AddDays(-1).ToLongValue().ToDateTimeStrByLong("yyyy-MM-dd 00:00:00");
                        }
                    }
                    // Expiry plus the level's TimeCardQty days, stored in the short form; the two
                    // branches above have already moved a past date up to the day before
                    // creatTime.
                    memInfo.PassDate = Convert.ToDateTime(passDate).AddDays(levelInfo.TimeCardQty).ToShortValue();
                }
                else
                {
                    // A level without validity days clears the expiry on renewal as well.
                    memInfo.PassDate = 0;
                }

                //记录会员延期日志
                MemberDelayLog memberDelayLog = new MemberDelayLog();
                memberDelayLog.Id = IdWorker.Current.nextId();
                memberDelayLog.MemID = memInfo.Id;
                // The old and new expiry are logged as PassDate and DelayTime, and DelayNum is the
                // level's day count.
                memberDelayLog.PassDate = oldMemInfo.PassDate;
                memberDelayLog.DelayTime = memInfo.PassDate;
                memberDelayLog.CreateTime = creatTime.ToLongValue();
                memberDelayLog.Remark = "会员公众号自助续费延期";
                memberDelayLog.MoneyType = 2;
                memberDelayLog.Money = model.PayMoney;
                memberDelayLog.CompID = _WorkContext.CompID;
                memberDelayLog.ShopID = _WorkContext.ShopID;
                memberDelayLog.CreateUid = _WorkContext.User.UID;
                memberDelayLog.DelayNum = levelInfo.TimeCardQty;
                memberDelayLog.DelayType = 1;
                _MemberDelayLogRepository.Create(memberDelayLog);

                delayId = memberDelayLog.Id;
            }
            #endregion


            // Staged for every order type; for an OrderType other than the two handled above,
            // memInfo is unchanged but still updated.
            _MemCardRepository.Update(memInfo);

            //生成售卡订单单据  

            SellingCardOrder sellingCardOrder = new SellingCardOrder();
            sellingCardOrder.Id = IdWorker.Current.nextId();
            // BillCode and OrderType are taken from the same enum member for each order type; for
            // any other OrderType both stay unset.
            if (model.OrderType == (int)OrderTypeEnum.MemLevelUpPaymentOnline)
            {
                sellingCardOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(sellingCardOrder.Id, BillTypeEnum.MemLevelUpPaymentOnline);
                sellingCardOrder.OrderType = (int)OrderTypeEnum.MemLevelUpPaymentOnline;
            }
            else if (model.OrderType == (int)OrderTypeEnum.MemContinuationOnline)
            {
                sellingCardOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(sellingCardOrder.Id, BillTypeEnum.MemContinuationOnline);
                sellingCardOrder.OrderType = (int)OrderTypeEnum.MemContinuationOnline;
            }
            sellingCardOrder.MemID = memInfo.Id;
            sellingCardOrder.CardMoney = model.PayMoney;
            sellingCardOrder.Source = 2;
            sellingCardOrder.ShopID = _WorkContext.ShopID;
            sellingCardOrder.CompID = _WorkContext.CompID;
            sellingCardOrder.CreateUid = _WorkContext.UID;
            sellingCardOrder.CreateTime = creatTime.ToLongValue();
            // The balance and points at order time are copied from the account, which this method
            // does not change.
            sellingCardOrder.CurrentMoney = memberAccount.Money;
            sellingCardOrder.CurrentPoint = memberAccount.Point;
            sellingCardOrder.IndustryObjectID = delayId;
            _SellingCardOrderRepository.Create(sellingCardOrder);

            var orderPayment = new OrderPayment();
            orderPayment.Id = IdWorker.Current.nextId();
            orderPayment.OrderType = sellingCardOrder.OrderType;
            // The payment row starts Unpaid. PayContent holds the channel trade number used to
            // look up the payment log below.
            orderPayment.OrderStatus = (int)OrderPaymentStatusEnum.Unpaid;
            orderPayment.OrderID = sellingCardOrder.Id;
            orderPayment.ShopID = sellingCardOrder.ShopID;
            orderPayment.PaymentCode = model.PaymentCode;
            orderPayment.PayAmount = model.PayMoney;
            orderPayment.PayContent = model.OutTradeNo;
            orderPayment.MemID = memInfo.Id;
            orderPayment.Create(_WorkContext.User);
            orderPayment.CreateTime = sellingCardOrder.CreateTime;

            // For payment codes "010", "020" and "200" the amount is checked against the payment
            // log in cents. A mismatch returns V300916 before Commit is called.
            if (new string[] { "010", "020", "200" }.Contains(orderPayment.PaymentCode))
            {
                MySqlDapperRepository _mysqlRepository = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr);
                QuickPayLog quickPayLog = _mysqlRepository.Single<QuickPayLog>("select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = orderPayment.PayContent });
                if (quickPayLog != null && (decimal.Parse(quickPayLog.Ammount) / 100) != orderPayment.PayAmount)
                {
                    return new ToResultJson(0, ErrorsCode.API.V300916);
                }
            }

            _OrderPaymentRepository.Create(orderPayment);

            ToResultJson result = new ToResultJson();
            // One commit covers the card update, the delay log, the selling order and the payment
            // row.
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            if (result.status == 1)
            {
                // Only after a successful commit is the channel record updated with the new
                // order's Id and BillCode; BillCode is returned in extend.
                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(sellingCardOrder.Id, sellingCardOrder.BillCode, sellingCardOrder.OrderType, sellingCardOrder.Source);
                result.extend = sellingCardOrder.BillCode;
                result.code = ErrorsCode.Msg.V000000;
                result.msg = I18n.T("操作成功");
            }
            else
            {
                result.code = ErrorsCode.Msg.V009902;
                result.msg = I18n.T("操作失败");
            }

            this.CreateLog(oldMemInfo, memInfo, ActionsType.Update, I18n.T("会员等级自助购买/续期"), $"会员等级自助购买/续期{result.msg}", (byte)result.status);

            return result;
        }

        /// <summary>
        /// 根据Id返回dto
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MemberLevelDto GetByID(string id)
        {
            // Reads the repository directly and skips deleted levels. When nothing is found it
            // returns an empty DTO, not null.
            var model = _MemberLevelRepository.Single(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID && p.Id == id);
            MemberLevelDto rm = new MemberLevelDto();
            if (model != null)
            {
                rm.InjectFrom(model);
            }
            return rm;
        }

        /// <summary>
        /// 根据Id返回model（缓存外）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MemberLevel GetLevelByID(string id)
        {
            // Same query as GetByID but returns the entity, and null when the level is missing or
            // deleted.
            var model = _MemberLevelRepository.Single(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID && p.Id == id);

            return model;
        }

        /// <summary>
        /// 获取游客model
        /// </summary>
        /// <returns></returns>
        public MemberLevel GetTouristModel()
        {
            // Returns the level whose Id equals the Id of the live card with CardID "0000", read
            // from the repository.
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            return GetLevelByID(sanke.Id);
        }

        /// <summary>
        /// 获取除了游客外的
        /// </summary>
        /// <returns></returns>
        public List<MemberLevel> GetAllWithOutTourist()
        {
            var sanke = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            // Live levels from the cache, minus the level matched by the "0000" card Id.
            return GetAll(false).Where(m => m.Id != sanke.Id).ToList();
        }

        /// <summary>
        /// 获取会员等级集合
        /// </summary>
        /// <param name="includeDelete"></param>
        /// <returns></returns>
        public List<MemberLevel> GetAll(bool includeDelete = false)
        {
            // includeDelete true returns GetCacheList's result unfiltered; false builds a new list
            // of levels with IsDelete 0.
            if (includeDelete)
            {
                return GetCacheList();
            }
            else
            {
                return GetCacheList().Where(p => p.IsDelete == 0).ToList();
            }
        }

        /// <summary>
        /// 清空会员等级缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must match GetCacheList exactly: CompCode "ABC" gives "abc:MemberLevel:All".
            // string.Format around an interpolated string simply returns it.
            var cacheKey = string.Format($"{_WorkContext.CompCode.ToLower()}:MemberLevel:All");
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        /// <summary>
        /// 注册会员时获取默认值
        /// </summary>
        /// <returns></returns>
        public RegDefaultLevelDto GetRegDefaultLevel()
        {
            // The registration default comes from the repository, not the cache. An empty DTO is
            // returned when no level has IsDefault 1.
            var model = _MemberLevelRepository.Single(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID && p.IsDefault == 1);

            RegDefaultLevelDto rm = new RegDefaultLevelDto();
            if (model != null)
            {
                rm.InjectFrom(model);
            }
            return rm;
        }

        /// <summary>
        /// 微信公众号注册会员获取会员等级默认值
        /// </summary>
        /// <returns></returns>
        public WxMemRegDefaultLevelDto GetWxRegDefaultLevel(string Id = "")
        {
            // An empty Id picks the first online default from the cache. Otherwise the level is
            // read from the repository and can be null, which yields an empty DTO.
            var model = new MemberLevel();
            if (!string.IsNullOrWhiteSpace(Id))
            {
                model = GetLevelByID(Id);
            }
            else
            {
                model = GetAll().FirstOrDefault(p => p.IsOnlineDefault == 1);
            }

            WxMemRegDefaultLevelDto rm = new WxMemRegDefaultLevelDto();
            if (model != null)
            {
                rm.InjectFrom(model);
            }

            return rm;
        }

        /// <summary>
        /// 会员APP注册会员获取默认值
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public MemRegDefaultLevelDto GetMemRegDefaultLevel(string Id)
        {
            // The two branches read different sources. Without an Id, the default level comes from
            // the repository with deleted levels skipped; with an Id, the cache is searched,
            // deleted levels included.
            var model = new MemberLevel();
            if (string.IsNullOrWhiteSpace(Id))
            {
                model = _MemberLevelRepository.Single(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID && p.IsDefault == 1);
            }
            else
            {
                model = GetModelByID(Id);
            }

            MemRegDefaultLevelDto rm = new MemRegDefaultLevelDto();
            if (model != null)
            {
                rm.Id = model.Id;
                rm.SaleMoney = model.SaleMoney;
                rm.StartValue = model.StartValue;
            }

            return rm;
        }

        /// <summary>
        /// 公众号注册会员设置会员等级默认值
        /// </summary>
        /// <returns></returns>
        public MemberLevel MpDefaultLevel()
        {
            // First online default taken straight from the repository; null when there is none.
            var result = _MemberLevelRepository.Get(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID && p.IsOnlineDefault == 1).FirstOrDefault();

            return result;
        }

        private MemberLevel GetModelByID(string id)
        {
            // Searches the full cached list, so deleted levels are found too; returns null when
            // absent.
            return this.GetCacheList().Find(m => m.Id == id);
        }

        private List<MemberLevel> GetCacheList()
        {
            var cacheKey = string.Format($"{_WorkContext.CompCode.ToLower()}:MemberLevel:All");
            // On a cache miss the loader fetches every level of the company, deleted ones
            // included, and GetAll applies the IsDelete filter.
            return LuckCache.CacheInstance.Get(cacheKey, () => _MemberLevelRepository.Get(p => p.CompID == _WorkContext.CompID, null, false));
        }

        /// <summary>
        /// 检查会员等级是否已使用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool CheckIsUsed(string id)
        {
            return _MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.LevelID == id && p.IsDelete == 0);
        }

        /// <summary>
        /// 检查会员等级名称是否已存在
        /// </summary>
        /// <param name="id"></param>
        /// <param name="levelName"></param>
        /// <returns></returns>
        private bool CheckIsExsit(string id, string levelName)
        {
            // An empty id means a level not yet stored, so every live level's name counts.
            // Otherwise the level with that id is excluded so it can keep its own name.
            if (string.IsNullOrEmpty(id))
            {
                return GetAll().Any(p => p.LevelName == levelName && p.IsDelete == 0);
            }
            return GetAll().Any(p => p.Id != id && p.LevelName == levelName && p.IsDelete == 0);
        }

        /// <summary>
        /// 批量会员等级调整等级
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="LevelID"></param>
        /// <param name="typeterm"></param>
        /// <returns></returns>
        public ToResultJson BatchAdjustmentLevel(string Ids, string LevelID, int typeterm)
        {
            // No card or level changes here. The arguments are packed into a BatchAdjustmentLevel
            // object, serialised with ToJson into MainCloumns and queued as a DoTaskLog in the
            // Wait state. The return value is whatever DoTaskLogService.Add returns.
            var info = new BatchAdjustmentLevel()
            {
                Ids = Ids,
                LevelID = LevelID,
                typeterm = typeterm
            };

            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog
            {
                MainCloumns = info.ToJson(),
                TaskType = (int)DoTaskTypeEnum.AdjustPrice,
                TaskState = (int)DoTaskLogStateEnum.Wait,
                IsExportDetail = (int)DoTaskLogIsExportStateEnum.No,
                TaskName = "批量会员调整等级",
                ReportType = 0
            });

        }
    }
}
