/*
 * Keeps per-shop overrides of goods data and reads them back: offline and online shelf status,
 * per-shop prices and spec prices, and billing rules for timed goods. Each write method loads the
 * goods, per-shop rows (GoodsShopSetting), mall shelf rows, specs and time rules through
 * repositories that share one unit of work. It stages updates and creates, saves them with a
 * single Commit, and then writes an operation log. Whether a change lands on the goods record
 * itself or on a per-shop row depends on comparing the work context's ShopID with the goods'
 * owning ShopID or with MShopID. StartMinutes on time rules is multiplied by 60 on save and
 * divided by 60 on read, and the sync method copies it as stored. The two read helpers at the end
 * return this shop's rows for a goods list, or overlay one row onto price, specials and shelf
 * values the caller passes in.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Core;
    using Luck.Common.Extensions;
    using Luck.Server.Application;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain;
    using Luck.Garvetra.Domain.Entities;
    using Luck.Garvetra.Domain.Repository;
    using Luck.Garvetra.DTO;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// 门店信息服务类
    /// </summary>
    public class GoodsShopSettingService : ServiceBase
    {
        /// <summary>
        /// Every repository below is built from the same _UnitOfWork write and read contexts.
        /// Updates and creates staged through any of them are therefore saved together by one
        /// _UnitOfWork.Commit.
        /// </summary>
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IGoodsTimeRuleRepository _GoodsTimeRuleRepository;
        private readonly IGoodsShopSettingRepository _GoodsShopSettingRepository;
        private readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;
        private readonly IComboInfoRepository _ComboGoodsRepository;
        private readonly IComboDetailRepository _ComboDetailRepository;
        private readonly IOrderLogRepository _OrderLogRepository;
        private readonly IOrderDetailRepository _OrderDetailRepository;
        private readonly IReservationItemRepository _ReservationItemRepository;
        /// <summary>
        /// All ten repositories are constructed here from _UnitOfWork, which the base class
        /// provides from the work context. A repository added later should be built the same way so
        /// its changes join the shared Commit.
        /// </summary>
        public GoodsShopSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsTimeRuleRepository = new GoodsTimeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsShopSettingRepository = new GoodsShopSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ComboGoodsRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ComboDetailRepository = new ComboDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ReservationItemRepository = new ReservationItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 商品上下架操作
        /// <summary>
        /// 商品线下收银上下架
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SetOfflineShelfStatus(List<GoodsShelvesInputDto> dto)
        {

            // The request is expected to hold at least one item, since dto[0] is read below.
            string[] goodsIds = dto.Select(p => p.GoodsID).ToArray();

            // Loads the requested goods of the current company, leaving out gifts (IsGift 0). Only
            // these loaded records are acted on later.
            var goodsList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID
                                                && goodsIds.Contains(p.Id)
                                                && p.IsGift == 0, null, true);
            // The call fails only when none of the IDs match. If some match, the others are
            // ignored and the call goes on.
            if (goodsList == null || !goodsList.Any())
            {
                // Nothing is staged or logged on this path.
                return new ToResultJson(0, "009905", "商品信息不存在");
            }

            // goodsIds is narrowed to the goods that actually exist and are not gifts. Unknown IDs
            // in the request are dropped from every later query.
            goodsIds = goodsList.Select(p => p.Id).ToArray();

            //优化 sql in 传参过多 导致数据库效率底下；数据重复
            List<GoodsShopSetting> goodsShopSettingList = null;
            // The per-shop, mall and spec lists stay null until the shelf-down checks below have
            // passed, so a blocked request runs none of those queries.
            List<MPMallShelvesGoods> goodsMallList = null;
            List<GoodsSpecs> goodsSpecList = null;

            // The combo and reservation checks run only when taking goods off the shelf (status
            // 0). Putting goods on the shelf is never blocked.
            if (dto[0].ShelvesStatus == 0)
            {
                // shopCanShelf is set when the shop-setting module key appears in SoftModuleJson.
                // It narrows both the combo check and the order check to the current shop.
                bool shopCanShelf = false;
                var moduleJsons = _WorkContext.SoftModuleJson;

                if (moduleJsons.Contains("goods.manager.goodsshopsetting"))
                {
                    shopCanShelf = true;
                }

                // Ids is reused for two different lists: first combo IDs, then order IDs.
                List<string> Ids = new List<string>();
                if (shopCanShelf)
                {
                    // With the module on, only non-deleted combos of the current shop count.
                    // Without it, every non-deleted combo of the company counts.
                    Ids = _ComboGoodsRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.ShopID == _WorkContext.ShopID).Select(p => p.Id).ToList();
                }
                else
                {
                    Ids = _ComboGoodsRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0).Select(p => p.Id).ToList();
                }

                // If no active combo exists, the combo detail query is skipped entirely.
                if (Ids != null && Ids.Any())
                {
                    // Goods that belong to an active combo cannot be taken off the shelf. The call
                    // returns before anything is saved.
                    bool comboExit = _ComboDetailRepository.Contains(x => goodsIds.Contains(x.GoodsID) && Ids.Contains(x.ComboID) && x.CompID == _WorkContext.CompID);
                    if (comboExit)
                    {
                        // Returns code 220106 with nothing staged and no log, since CreateLog runs
                        // only after Commit at the end.
                        return new ToResultJson(0, "220106");
                    }
                }

                //门店商品预约下架校验
                Ids = new List<string>();
                // The same shop scoping as the combo check applies to orders.
                if (shopCanShelf)
                {
                    // This collects IDs of orders that are not resting (IsResting other than 1)
                    // and not in Completed status.
                    Ids = _OrderLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsResting != 1 && p.Status != (byte)EnumOrderStatus.Completed && p.ShopID == _WorkContext.ShopID).Select(p => p.Id).ToList();
                }
                else
                {
                    Ids = _OrderLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsResting != 1 && p.Status != (byte)EnumOrderStatus.Completed).Select(p => p.Id).ToList();
                }

                // With no such orders, the goods check against order details is skipped.
                if (Ids != null && Ids.Any())
                {
                    // Goods with lines in any unfinished, non-resting order cannot be taken off
                    // the shelf.
                    bool reserve = _OrderDetailRepository.Contains(p => p.CompID == _WorkContext.CompID && Ids.Contains(p.OrderID) && goodsIds.Contains(p.GoodsID));
                    if (reserve)
                    {
                        // Returns code 220209, again before anything is staged or logged.
                        return new ToResultJson(0, "220209");
                    }
                }
            }

            // Per-shop rows are loaded only for the current shop, so every later lookup in this
            // list finds this shop's rows.
            goodsShopSettingList = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID
                                        && goodsIds.Contains(p.GoodsID)
                                        && p.ShopID == _WorkContext.ShopID, null, true);

            // Mall rows have no shop filter, because online shelf status is held per goods for the
            // company.
            goodsMallList = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID), null, true);

            // goodsIds is reused here for multi-spec goods only, so the spec query loads nothing
            // for single-spec goods.
            goodsIds = goodsList.Where(p => p.SpecsType == 1).Select(p => p.Id).ToArray();

            // When no requested goods is multi-spec, goodsIds is empty and this query matches
            // nothing.
            goodsSpecList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID
                                              && goodsIds.Contains(p.GoodsId)
                                              && p.IsDelete == 0, null, true);

            // One timestamp is shared by every record changed in this call.
            var Utime = DateTime.Now;

            // One ReservationItemService is built with the same work context and reused for every
            // reservation goods in the loop.
            ReservationItemService rs = new ReservationItemService(this._WorkContext);

            // Each request item is matched to a loaded goods by GoodsID. Items whose goods did not
            // load, such as unknown IDs or gifts, are skipped.
            foreach (var item in dto)
            {
                var goodsinfo = goodsList.FirstOrDefault(p => p.Id == item.GoodsID);
                // The goods record's own IsShelf changes when the shop-setting module is off or
                // the current shop owns the goods. Any other shop writes only to its per-shop
                // rows, so the owner's status is left as it was.
                if (goodsinfo != null)
                {
                    // 总部管理账户 且非inventory计数模式登录时 可修改商品状态  
                    if (!_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") || _WorkContext.ShopID == goodsinfo.ShopID)
                    {
                        //修改商品信息表，为了兼容以前的版本，以后取商品信息表的上下架状态在操作记录表中取，不再修改商品信息表
                        goodsinfo.IsShelf = item.ShelvesStatus;
                        // ModifyUid and ModifyTime record who changed the goods and when, using
                        // the shared timestamp.
                        goodsinfo.ModifyUid = _WorkContext.UID;
                        goodsinfo.ModifyTime = Utime.ToLongValue();
                        // Update only stages the change, and the Commit at the end saves it.
                        _GoodsInfoRepository.Update(goodsinfo);
                    }
                    //其他门店
                    else
                    {
                        // Existing per-shop rows are updated in place. For multi-spec goods there
                        // is one row per spec, so every row for this goods is updated.
                        if (goodsShopSettingList != null && goodsShopSettingList.Any(p => p.GoodsID == goodsinfo.Id))
                        {
                            // Only IsOfflineShelf and the modify fields change. Prices and the
                            // online flag on these rows keep their values.
                            foreach (var mem in goodsShopSettingList.Where(p => p.GoodsID == goodsinfo.Id))
                            {
                                mem.IsOfflineShelf = item.ShelvesStatus;
                                mem.ModifyUid = _WorkContext.UID;
                                mem.ModifyTime = Utime.ToLongValue();
                                _GoodsShopSettingRepository.Update(mem);
                            }
                        }
                        else
                        {
                            //多规格商品
                            if (goodsinfo.SpecsType == 1)
                            {
                                if (goodsSpecList != null && goodsSpecList.Any())
                                {
                                    // This creates one per-shop row for each non-deleted spec,
                                    // seeded from the spec's own price. If goodsSpecList is empty,
                                    // no row is created.
                                    foreach (var mem in goodsSpecList.Where(p => p.GoodsId == goodsinfo.Id))
                                    {
                                        GoodsShopSetting goodsShopSetting = new GoodsShopSetting();
                                        // Per-shop row IDs come from IdWorker.Current.nextId(),
                                        // converted with ToLong.
                                        goodsShopSetting.Id = IdWorker.Current.nextId().ToLong();
                                        goodsShopSetting.GoodsID = goodsinfo.Id;
                                        // SpecsID ties the row to its spec. The price reader and
                                        // the save method both find spec rows by this value.
                                        goodsShopSetting.SpecsID = mem.Id;
                                        goodsShopSetting.Price = mem.Price;
                                        goodsShopSetting.Specials = mem.Specials;
                                        goodsShopSetting.IsEnableSpecs = mem.IsEnable;
                                        goodsShopSetting.IsOfflineShelf = item.ShelvesStatus;
                                        // The online shelf flag is inherited from the mall record
                                        // when one exists, otherwise it defaults to 0. This keeps
                                        // the new row in line with the mall's current state.
                                        goodsShopSetting.IsOnLineShelf = 0;
                                        if (goodsMallList != null && goodsMallList.Any())
                                        {
                                            // The mall row is per goods, so every spec row of one
                                            // goods gets the same online flag.
                                            var mallInfo = goodsMallList.FirstOrDefault(p => p.GoodsID == goodsinfo.Id);
                                            if (mallInfo != null)
                                            {
                                                goodsShopSetting.IsOnLineShelf = mallInfo.ShelvesStatus;
                                            }
                                        }
                                        // GoodsShopID holds the owning shop and ShopID holds the
                                        // shop the row belongs to. These differ here, because the
                                        // owning shop takes the other branch.
                                        goodsShopSetting.GoodsShopID = goodsinfo.ShopID;
                                        goodsShopSetting.CreateUid = _WorkContext.UID;
                                        goodsShopSetting.CreateTime = Utime.ToLongValue();
                                        goodsShopSetting.ShopID = _WorkContext.ShopID;
                                        goodsShopSetting.CompID = _WorkContext.CompID;

                                        _GoodsShopSettingRepository.Create(goodsShopSetting);
                                    }
                                }
                            }
                            //单规格商品
                            else
                            {
                                // A single-spec goods gets one row with no SpecsID, seeded from
                                // the goods' own Price and Specials.
                                GoodsShopSetting goodsShopSetting = new GoodsShopSetting();
                                goodsShopSetting.Id = IdWorker.Current.nextId().ToLong();
                                goodsShopSetting.GoodsID = goodsinfo.Id;
                                goodsShopSetting.Price = goodsinfo.Price;
                                goodsShopSetting.Specials = goodsinfo.Specials;
                                goodsShopSetting.IsOfflineShelf = item.ShelvesStatus;
                                // The online flag starts at 0 and is replaced by the mall row's
                                // ShelvesStatus when a mall row for this goods exists, as in the
                                // multi-spec branch.
                                goodsShopSetting.IsOnLineShelf = 0;
                                if (goodsMallList != null && goodsMallList.Any())
                                {
                                    var mallInfo = goodsMallList.FirstOrDefault(p => p.GoodsID == goodsinfo.Id);
                                    if (mallInfo != null)
                                    {
                                        goodsShopSetting.IsOnLineShelf = mallInfo.ShelvesStatus;
                                    }
                                }
                                // Owner shop, creator and shop fields are filled the same way as
                                // for spec rows.
                                goodsShopSetting.GoodsShopID = goodsinfo.ShopID;
                                goodsShopSetting.CreateUid = _WorkContext.UID;
                                goodsShopSetting.CreateTime = Utime.ToLongValue();
                                goodsShopSetting.ShopID = _WorkContext.ShopID;
                                goodsShopSetting.CompID = _WorkContext.CompID;

                                _GoodsShopSettingRepository.Create(goodsShopSetting);
                            }
                        }
                    }

                    // Taking reservation goods off the shelf disables all of their reservation
                    // items. The cache is cleared afterwards so readers do not see stale states.
                    if (goodsinfo.GoodsType == (byte)EnumGoodsType.Reservation && item.ShelvesStatus == 0)
                    {
                        //操作下架时，将约号范围内所有状态为可预约、禁用的约号明细的状态改为已失效，待结账、置顶保留
                        var list = rs.GetAll(false).Where(m => m.GoodsID == goodsinfo.Id)?.ToList();
                        // GetAll(false) is filtered in memory by GoodsID. A null or empty result
                        // skips both the updates and the cache clear.
                        if (list != null && list.Count > 0)
                        {
                            foreach (var m in list)
                            {
                                // Every item returned for the goods is set to the Disable state.
                                m.State = (byte)EnumReservationState.Disable;
                                m.ModifyUid = _WorkContext.UID;
                                m.ModifyTime = Utime.ToLongValue();
                                // The update goes through this service's own
                                // _ReservationItemRepository, so it is staged in the shared unit
                                // of work and saved by the Commit below.
                                _ReservationItemRepository.Update(m);
                            }
                            // The cache is cleared before Commit, so a failed commit still leaves
                            // the cache cleared.
                            rs.RemoveCacheList();
                        }
                    }
                }
            }

            // All updates and creates above are saved in one Commit. If it fails, nothing from
            // this call is saved, except the cache clear.
            ToResultJson toResult = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

            // The log records toResult.status, which is 1 on success and 0 on failure. The early
            // returns above write no log.
            this.CreateLog(null, null, ActionsType.Edit, I18n.T("商品管理", "zh_CN"), "线下收银商品上下架", (byte)toResult.status);

            // The result carries only a status and a code, with no data.
            return toResult;
        }

        /// <summary>
        /// 设置商品上下架状态
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SetOnLineShelfStatus(List<GoodsShelvesInputDto> dto)
        {

            // The loading steps repeat the offline method, but there are no combo or order checks
            // and no shop-based branching. Every change here goes to the mall row.
            string[] goodsIds = dto.Select(p => p.GoodsID).ToArray();

            var goodsList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID
                                                && goodsIds.Contains(p.Id)
                                                && p.IsGift == 0, null, true);
            // As in the offline method, the call fails only when none of the requested goods load.
            if (goodsList == null || !goodsList.Any())
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }

            // goodsIds is narrowed to the loaded non-gift goods before the follow-up queries.
            goodsIds = goodsList.Select(p => p.Id).ToArray();

            //优化 sql in 传参过多 导致数据库效率底下；数据重复
            var goodsShopSettingList = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                && goodsIds.Contains(p.GoodsID)
                                                                && p.ShopID == _WorkContext.ShopID, null, true);

            // Mall rows are loaded for the company without a shop filter, because each goods has
            // at most one row in use here.
            var goodsMallList = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID), null, true);

            goodsIds = goodsList.Where(p => p.SpecsType == 1).Select(p => p.Id).ToArray();

            var goodsSpecList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID
                                                      && goodsIds.Contains(p.GoodsId)
                                                      && p.IsDelete == 0, null, true);

            // All mall rows created or updated in this call share this timestamp.
            var Utime = DateTime.Now;

            // Items whose goods were not loaded are skipped.
            foreach (var item in dto)
            {
                var goodsinfo = goodsList.FirstOrDefault(p => p.Id == item.GoodsID);
                if (goodsinfo != null)
                {
                    // Online shelf status is kept per goods in the mall table, not per shop. The
                    // first change creates the record with freight template 1 and a fixed freight
                    // of 0.
                    var mallInfo = goodsMallList.FirstOrDefault(p => p.GoodsID == goodsinfo.Id);
                    if (mallInfo == null)
                    {
                        var addInfo = new MPMallShelvesGoods();
                        addInfo.Id = IdWorker.Current.nextId();
                        addInfo.ShelvesStatus = item.ShelvesStatus;
                        addInfo.FreightTemplate = 1;
                        addInfo.FixedFreight = 0;
                        addInfo.GoodsID = goodsinfo.Id;
                        addInfo.CreateTime = Utime.ToLongValue();
                        addInfo.CreateUid = _WorkContext.UID;
                        addInfo.CompID = _WorkContext.CompID;

                        this._MPMallShelvesGoodsRepository.Create(addInfo);
                    }
                    else
                    {
                        // Updating the mall row changes online status for the goods in every shop,
                        // since the row carries no ShopID.
                        mallInfo.ShelvesStatus = item.ShelvesStatus;
                        mallInfo.ModifyUid = _WorkContext.UID;
                        mallInfo.ModifyTime = Utime.ToLongValue();
                        this._MPMallShelvesGoodsRepository.Update(mallInfo);
                    }
                }
            }

            // All staged mall changes are saved together. The result codes match those of the
            // offline method.
            ToResultJson toResult = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");

            // A log entry is written whatever the Commit outcome.
            this.CreateLog(null, null, ActionsType.Edit, I18n.T("商品管理", "zh_CN"), "线上商城商品上下架", (byte)toResult.status);

            return toResult;
        }
        #endregion

        /// <summary>
        /// 获取门店商品价格信息
        /// </summary>
        /// <param name="goodsId"></param>
        /// <returns></returns>
        public ToResultJson FindGoodsShopSettingInfo(string goodsId, string shopId)
        {

            // A branch account can only read its own shop. Only when ShopID equals MShopID can the
            // caller choose another shopId.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                // Head-office callers keep the shopId they passed in.
                shopId = _WorkContext.ShopID;
            }

            // A null goods and one with a blank Id are both treated as not found.
            var goodsinfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId, true);

            if (goodsinfo == null || string.IsNullOrWhiteSpace(goodsinfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }

            //优化 sql in 传参过多 导致数据库效率底下；数据重复
            var goodsShopSettingList = this._GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                && p.GoodsID == goodsinfo.Id
                                                                && p.ShopID == shopId, null, true);
            // priceDto carries the goods-level selling price type and range, plus a list of price
            // entries. GoodsFlag tells the caller which shape it holds: 1 for multi-spec, 2 for
            // timed, 0 for plain. These are the same values SaveGoodsShopSettingInfo branches on.
            GoodsShopPriceSettingDto priceDto = new GoodsShopPriceSettingDto();
            priceDto.SellingPriceType = goodsinfo.SellingPriceType;
            priceDto.MaxSellingPrice = goodsinfo.MaxSellingPrice;
            priceDto.LowSellingPrice = goodsinfo.LowSellingPrice;
            priceDto.GoodsShopPrice = new List<GoodsShopPriceSettingInfoDto>();

            //多规格商品
            if (goodsinfo.SpecsType == 1)
            {
                // Multi-spec is checked before the timed type, so a goods with SpecsType 1 takes
                // this branch whatever its GoodsType.
                var goodsSpecList = this._GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID
                                                      && p.GoodsId == goodsinfo.Id
                                                      && p.IsDelete == 0, null, true);

                // A multi-spec goods with no non-deleted spec fails instead of returning an empty
                // list.
                if (goodsSpecList == null || !goodsSpecList.Any())
                {
                    return new ToResultJson(0, "009905", "商品规格信息不存在");
                }

                // GoodsSpecsService is used only to turn each spec's SpecsDetail into a display
                // name.
                GoodsSpecsService goodsSpecsService = new GoodsSpecsService(this._WorkContext);

                // One entry is added per spec. GoodsFlag, ShopID and GoodsID on priceDto get the
                // same values on every pass.
                foreach (var item in goodsSpecList)
                {
                    priceDto.GoodsFlag = 1;
                    priceDto.ShopID = shopId;
                    priceDto.GoodsID = item.GoodsId;
                    GoodsShopPriceSettingInfoDto settingDto = new GoodsShopPriceSettingInfoDto();
                    settingDto.GoodsID = item.GoodsId;
                    settingDto.SpecsID = item.Id;
                    settingDto.IsEnableSpecs = item.IsEnable;
                    settingDto.Price = item.Price;
                    settingDto.Specials = item.Specials;
                    settingDto.SpecsName = goodsSpecsService.GetSpecsDetailStr(item.SpecsDetail);
                    // BillingRules is set to an empty object in every branch, so callers never get
                    // it as null.
                    settingDto.BillingRules = new TimeGoodsBillingRulesDto();
                    if (goodsShopSettingList != null && goodsShopSettingList.Any())
                    {
                        // Per-shop values override the spec defaults only when a row for this spec
                        // exists. Otherwise the spec's own price and enabled flag are shown.
                        var priceInfo = goodsShopSettingList.FirstOrDefault(p => p.SpecsID == item.Id);
                        // A row with Id 0 counts as missing, and the spec defaults set above are
                        // kept.
                        if (priceInfo != null && priceInfo.Id > 0)
                        {
                            settingDto.IsEnableSpecs = priceInfo.IsEnableSpecs;
                            settingDto.Price = priceInfo.Price;
                            settingDto.Specials = priceInfo.Specials;
                        }
                    }

                    priceDto.GoodsShopPrice.Add(settingDto);

                }
            }
            else if (goodsinfo.GoodsType == 3)
            {

                // Time rules for every shop of this goods are loaded, and one is picked below.
                var goodsTimeList = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsinfo.Id, null, true);

                // If no shop has a rule for this goods, the call fails.
                if (goodsTimeList == null || !goodsTimeList.Any())
                {
                    return new ToResultJson(0, "009905", "计时商品计费规则不存在");
                }
                // A timed goods always yields exactly one entry.
                priceDto.GoodsFlag = 2;
                priceDto.ShopID = shopId;
                priceDto.GoodsID = goodsinfo.Id;
                GoodsShopPriceSettingInfoDto settingDto = new GoodsShopPriceSettingInfoDto();
                settingDto.GoodsID = goodsinfo.Id;
                settingDto.BillingRules = new TimeGoodsBillingRulesDto();
                // The requested shop's rule is used first, falling back to the owning shop's rule.
                // If neither exists, the billing rules stay empty.
                var billingRules = goodsTimeList.FirstOrDefault(p => p.ShopID == shopId);
                // Example: shopId S2 has no rule and the owner S1 has one, so S1's rule is shown
                // for S2.
                if (billingRules == null)
                {
                    billingRules = goodsTimeList.FirstOrDefault(p => p.ShopID == goodsinfo.ShopID);
                }
                if (billingRules != null)
                {
                    // Stored StartMinutes is divided by 60 to undo the multiplication done on
                    // save. For example, a stored 120 comes back as 2. Integer division drops any
                    // remainder.
                    settingDto.BillingRules.StartMinutes = billingRules.StartMinutes / 60;
                    // Every other rule field is returned as stored, with no conversion.
                    settingDto.BillingRules.StartPrice = billingRules.StartPrice;
                    settingDto.BillingRules.StartMinMinutes = billingRules.StartMinMinutes;
                    settingDto.BillingRules.ExceedMinutes = billingRules.ExceedMinutes;
                    settingDto.BillingRules.ExceedPrice = billingRules.ExceedPrice;
                    settingDto.BillingRules.ExceedMinMinutes = billingRules.ExceedMinMinutes;
                    settingDto.BillingRules.Price = billingRules.Price;
                    // SpecialTimeSlot starts as an empty list, so it is non-null even when the
                    // stored text is blank.
                    settingDto.BillingRules.SpecialTimeSlot = new List<SpecialTimeSlotDto>();
                    if (!string.IsNullOrWhiteSpace(billingRules.SpecialTimeSlot))
                    {
                        // SpecialTimeSlot is stored as a JSON array of SpecialTimeSlotDto, and an
                        // empty string stands for no slots.
                        settingDto.BillingRules.SpecialTimeSlot = JsonConvert.DeserializeObject<List<SpecialTimeSlotDto>>(billingRules.SpecialTimeSlot);
                    }

                }

                // The entry is added even when no rule was found, in which case it carries empty
                // billing rules.
                priceDto.GoodsShopPrice.Add(settingDto);
            }
            else
            {
                // This covers plain goods, that is, neither multi-spec nor timed.
                priceDto.GoodsFlag = 0;
                priceDto.ShopID = shopId;
                priceDto.GoodsID = goodsinfo.Id;
                GoodsShopPriceSettingInfoDto settingDto = new GoodsShopPriceSettingInfoDto();
                settingDto.GoodsID = goodsinfo.Id;
                // Price and Specials default to the goods record and are overridden by this shop's
                // row below when one exists.
                settingDto.Price = goodsinfo.Price;
                settingDto.Specials = goodsinfo.Specials;
                settingDto.BillingRules = new TimeGoodsBillingRulesDto();
                if (goodsShopSettingList != null && goodsShopSettingList.Any())
                {
                    // A plain goods keeps at most one row per shop in use here, so the first row
                    // matching the goods is taken.
                    var priceInfo = goodsShopSettingList.FirstOrDefault(p => p.GoodsID == goodsinfo.Id);
                    if (priceInfo != null && priceInfo.Id > 0)
                    {
                        settingDto.Price = priceInfo.Price;
                        settingDto.Specials = priceInfo.Specials;
                    }
                }

                priceDto.GoodsShopPrice.Add(settingDto);
            }

            // The assembled priceDto is returned as the result data with an empty message.
            return new ToResultJson(1, "000000", "", priceDto);
        }


        /// <summary>
        /// 保存商品门店价格信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveGoodsShopSettingInfo(GoodsShopPriceSettingDto dto)
        {

            // A branch account always saves to its own shop, whatever ShopID the request carries.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                dto.ShopID = _WorkContext.ShopID;
            }

            // The goods is looked up by dto.GoodsID. The entries' own GoodsID values are used only
            // when new rows are created.
            var goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.GoodsID, true);

            if (goodsinfo == null || string.IsNullOrWhiteSpace(goodsinfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }

            //优化 sql in 传参过多 导致数据库效率底下；数据重复
            var goodsShopSettingList = this._GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                && p.GoodsID == goodsinfo.Id
                                                                && p.ShopID == dto.ShopID, null, true);

            // The mall row is read once and supplies IsOnLineShelf for any per-shop row created
            // below.
            var goodsMallInfo = this._MPMallShelvesGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsinfo.Id, true);

            // All rows created or updated in this call share one timestamp.
            var Utime = DateTime.Now;
            //查询商品价格是否一致
            if (dto.GoodsFlag == 0)
            {
                // Single-spec saves take only the first price entry, and any later entries are
                // ignored.
                var shopPrice = dto.GoodsShopPrice.FirstOrDefault();

                // If this shop already has rows for the goods, they are updated. Otherwise the
                // target depends on whether dto.ShopID is the owning shop.
                if (goodsShopSettingList != null && goodsShopSettingList.Any())
                {
                    // Only the first existing per-shop row for this goods and shop is updated.
                    var orignalInfo = goodsShopSettingList.FirstOrDefault();

                    // Only Price, Specials and the modify fields change. Shelf flags on the row
                    // are kept.
                    orignalInfo.Price = shopPrice.Price;

                    orignalInfo.Specials = shopPrice.Specials;

                    orignalInfo.ModifyTime = Utime.ToLongValue();
                    orignalInfo.ModifyUid = _WorkContext.UID;

                    // Staged only, and saved by the Commit at the end.
                    _GoodsShopSettingRepository.Update(orignalInfo);
                }
                else
                {
                    //总部修改
                    if (dto.ShopID == goodsinfo.ShopID)
                    {
                        // When the owning shop has no per-shop row, the price goes straight onto
                        // the goods record. That record is the default every shop without a row
                        // reads back.
                        goodsinfo.Price = shopPrice.Price;
                        goodsinfo.Specials = shopPrice.Specials;
                        goodsinfo.ModifyTime = Utime.ToLongValue();
                        goodsinfo.ModifyUid = _WorkContext.UID;
                        _GoodsInfoRepository.Update(goodsinfo);
                    }
                    //其他门店
                    else
                    {
                        // Another shop without a row gets a new row carrying the submitted price.
                        GoodsShopSetting goodsShopSetting = new GoodsShopSetting();
                        goodsShopSetting.Id = IdWorker.Current.nextId().ToLong();
                        // GoodsID comes from the price entry, not from the goods record.
                        goodsShopSetting.GoodsID = shopPrice.GoodsID;
                        goodsShopSetting.Price = shopPrice.Price;
                        goodsShopSetting.Specials = shopPrice.Specials;
                        // The new row's offline shelf status is copied from the goods record, so
                        // the shop starts with the owner's current status.
                        goodsShopSetting.IsOfflineShelf = goodsinfo.IsShelf;
                        goodsShopSetting.IsOnLineShelf = 0;
                        if (goodsMallInfo != null)
                        {
                            goodsShopSetting.IsOnLineShelf = goodsMallInfo.ShelvesStatus;
                        }
                        goodsShopSetting.GoodsShopID = goodsinfo.ShopID;
                        goodsShopSetting.CreateUid = _WorkContext.UID;
                        goodsShopSetting.CreateTime = Utime.ToLongValue();
                        // For a head-office caller, dto.ShopID may be whichever shop it chose.
                        goodsShopSetting.ShopID = dto.ShopID;
                        goodsShopSetting.CompID = _WorkContext.CompID;

                        _GoodsShopSettingRepository.Create(goodsShopSetting);
                    }
                }
            }
            else if (dto.GoodsFlag == 1)
            {

                // Specs are loaded to confirm the goods has live specs and, in the owner branch,
                // to hold the updated prices.
                var goodsSpecList = this._GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID
                                                      && p.GoodsId == goodsinfo.Id
                                                      && p.IsDelete == 0, null, true);

                // Fails before anything is staged, the same as an unknown goods.
                if (goodsSpecList == null || !goodsSpecList.Any())
                {
                    return new ToResultJson(0, "009905", "商品规格信息不存在");
                }

                // Each submitted entry is handled on its own against the rows or specs loaded
                // above.
                foreach (var item in dto.GoodsShopPrice)
                {
                    // When per-shop rows exist, only specs that already have a row are updated.
                    // Specs without a row are skipped, not created.
                    if (goodsShopSettingList != null && goodsShopSettingList.Any())
                    {
                        // An existing row is matched on both GoodsID and SpecsID from the entry.
                        var orignalInfo = goodsShopSettingList.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.SpecsID == item.SpecsID);

                        // An entry with no matching row, or a row with Id 0, changes nothing.
                        if (orignalInfo != null && orignalInfo.Id > 0)
                        {
                            orignalInfo.IsEnableSpecs = item.IsEnableSpecs;

                            orignalInfo.Price = item.Price;

                            orignalInfo.Specials = item.Specials;

                            orignalInfo.ModifyTime = Utime.ToLongValue();
                            orignalInfo.ModifyUid = _WorkContext.UID;

                            _GoodsShopSettingRepository.Update(orignalInfo);
                        }
                    }
                    else
                    {
                        //总部修改
                        if (dto.ShopID == goodsinfo.ShopID)
                        {
                            // The owner's spec record holds the default spec price. Entries whose
                            // SpecsID is not among the non-deleted specs are skipped.
                            var specInfo = goodsSpecList.FirstOrDefault(p => p.Id == item.SpecsID);
                            if (specInfo != null)
                            {
                                specInfo.Price = item.Price;
                                specInfo.Specials = item.Specials;
                                specInfo.IsEnable = item.IsEnableSpecs;
                                // The spec's IsEnable takes the submitted IsEnableSpecs along with
                                // the prices.
                                _GoodsSpecsRepository.Update(specInfo);
                            }
                        }
                        //其他门店
                        else
                        {
                            // Every entry becomes a new row for dto.ShopID, carrying the entry's
                            // SpecsID.
                            GoodsShopSetting goodsShopSetting = new GoodsShopSetting();
                            goodsShopSetting.Id = IdWorker.Current.nextId().ToLong();
                            goodsShopSetting.GoodsID = item.GoodsID;
                            goodsShopSetting.SpecsID = item.SpecsID;
                            goodsShopSetting.Price = item.Price;
                            goodsShopSetting.Specials = item.Specials;
                            goodsShopSetting.IsEnableSpecs = item.IsEnableSpecs;
                            // Shelf flags are seeded from the goods record and the mall row, as in
                            // the single-spec branch.
                            goodsShopSetting.IsOfflineShelf = goodsinfo.IsShelf;
                            goodsShopSetting.IsOnLineShelf = 0;
                            if (goodsMallInfo != null)
                            {
                                goodsShopSetting.IsOnLineShelf = goodsMallInfo.ShelvesStatus;
                            }
                            goodsShopSetting.GoodsShopID = goodsinfo.ShopID;
                            goodsShopSetting.CreateUid = _WorkContext.UID;
                            goodsShopSetting.CreateTime = Utime.ToLongValue();
                            goodsShopSetting.ShopID = dto.ShopID;
                            goodsShopSetting.CompID = _WorkContext.CompID;

                            // Each created row is staged on its own, and all are saved together by
                            // the final Commit.
                            _GoodsShopSettingRepository.Create(goodsShopSetting);
                        }
                    }
                }
            }
            else if (dto.GoodsFlag == 2)
            {
                // Timed goods use only the first price entry of the request.
                var shopPrice = dto.GoodsShopPrice.FirstOrDefault();

                // If the entry has no billing rules, the call returns before any change is staged.
                if (shopPrice.BillingRules == null)
                {
                    return new ToResultJson(0, "009901", "计时商品规则异常");
                }

                // There is one time rule per goods and shop. It is updated when found, otherwise
                // created for dto.ShopID.
                var goodsTimeRule = _GoodsTimeRuleRepository.Find(p => p.CompID == _WorkContext.CompID && p.GoodsID == dto.GoodsID && p.ShopID == dto.ShopID);
                // The rule is looked up for this company, goods and target shop. A found rule with
                // Id 0 is treated as missing.
                if (goodsTimeRule != null && goodsTimeRule.Id > 0)
                {
                    // The form sends StartMinutes in units 60 times larger than the stored value,
                    // so the rule stores it multiplied by 60. For example, an input of 2 is stored
                    // as 120. The read path divides by 60, and these two steps must stay paired.
                    goodsTimeRule.StartMinutes = shopPrice.BillingRules.StartMinutes * 60;
                    // Every field other than StartMinutes and SpecialTimeSlot is copied from the
                    // request unchanged.
                    goodsTimeRule.StartPrice = shopPrice.BillingRules.StartPrice;
                    goodsTimeRule.StartMinMinutes = shopPrice.BillingRules.StartMinMinutes;
                    goodsTimeRule.ExceedMinutes = shopPrice.BillingRules.ExceedMinutes;
                    goodsTimeRule.ExceedPrice = shopPrice.BillingRules.ExceedPrice;
                    goodsTimeRule.ExceedMinMinutes = shopPrice.BillingRules.ExceedMinMinutes;
                    goodsTimeRule.Price = shopPrice.BillingRules.Price;
                    // The slot JSON is cleared first, so an empty or null list removes earlier
                    // special slots.
                    goodsTimeRule.SpecialTimeSlot = "";
                    if (shopPrice.BillingRules.SpecialTimeSlot != null && shopPrice.BillingRules.SpecialTimeSlot.Any())
                    {
                        // The slot list is stored as JSON text, which FindGoodsShopSettingInfo
                        // parses back into the same list type.
                        goodsTimeRule.SpecialTimeSlot = JsonConvert.SerializeObject(shopPrice.BillingRules.SpecialTimeSlot);
                    }

                    // The modify fields use the shared timestamp and the current UID.
                    goodsTimeRule.ModifyTime = Utime.ToLongValue();
                    goodsTimeRule.ModifyUid = _WorkContext.UID;

                    _GoodsTimeRuleRepository.Update(goodsTimeRule);
                }
                else
                {

                    // A new rule is created only when no rule exists for this goods and shop.
                    goodsTimeRule = new GoodsTimeRule();
                    goodsTimeRule.Id = IdWorker.Current.nextId().ToLong();
                    // GoodsID comes from the entry, while ShopID below comes from dto.ShopID.
                    goodsTimeRule.GoodsID = shopPrice.GoodsID;
                    // This applies the same 60-fold conversion as the update branch, so new and
                    // existing rules are stored in one unit.
                    goodsTimeRule.StartMinutes = shopPrice.BillingRules.StartMinutes * 60;
                    goodsTimeRule.StartPrice = shopPrice.BillingRules.StartPrice;
                    goodsTimeRule.StartMinMinutes = shopPrice.BillingRules.StartMinMinutes;
                    goodsTimeRule.ExceedMinutes = shopPrice.BillingRules.ExceedMinutes;
                    goodsTimeRule.ExceedPrice = shopPrice.BillingRules.ExceedPrice;
                    goodsTimeRule.ExceedMinMinutes = shopPrice.BillingRules.ExceedMinMinutes;
                    goodsTimeRule.Price = shopPrice.BillingRules.Price;
                    goodsTimeRule.SpecialTimeSlot = "";
                    if (shopPrice.BillingRules.SpecialTimeSlot != null && shopPrice.BillingRules.SpecialTimeSlot.Any())
                    {
                        goodsTimeRule.SpecialTimeSlot = JsonConvert.SerializeObject(shopPrice.BillingRules.SpecialTimeSlot);
                    }

                    goodsTimeRule.CreateUid = _WorkContext.UID;
                    goodsTimeRule.CreateTime = Utime.ToLongValue();
                    // The rule belongs to the target shop. FindGoodsShopSettingInfo falls back to
                    // the owner's rule only when this shop has none.
                    goodsTimeRule.ShopID = dto.ShopID;
                    goodsTimeRule.CompID = _WorkContext.CompID;

                    // Staged only, and saved by the Commit at the end.
                    _GoodsTimeRuleRepository.Create(goodsTimeRule);
                }

                // A per-shop row is kept for timed goods as well, with Price taken from the rule's
                // Price and Specials set to 0.
                var settingInfo = goodsShopSettingList.FirstOrDefault();
                // The first row of this shop is used. A missing row, or one with Id 0, leads to a
                // new row.
                if (settingInfo == null || settingInfo.Id == 0)
                {
                    settingInfo = new GoodsShopSetting();
                    settingInfo.Id = IdWorker.Current.nextId().ToLong();
                    settingInfo.GoodsID = shopPrice.GoodsID;
                    // goodsTimeRule has just been updated or created above, so the per-shop Price
                    // follows the rule's saved Price.
                    settingInfo.Price = goodsTimeRule.Price;  //时长商品取首时长的费用
                    settingInfo.Specials = 0;
                    // As with other new rows, shelf flags are seeded from the goods record and the
                    // mall row.
                    settingInfo.IsOfflineShelf = goodsinfo.IsShelf;
                    settingInfo.IsOnLineShelf = 0;
                    if (goodsMallInfo != null)
                    {
                        settingInfo.IsOnLineShelf = goodsMallInfo.ShelvesStatus;
                    }
                    settingInfo.GoodsShopID = goodsinfo.ShopID;
                    settingInfo.CreateUid = _WorkContext.UID;
                    settingInfo.CreateTime = Utime.ToLongValue();
                    // The row belongs to dto.ShopID, and GoodsShopID above keeps the owner.
                    settingInfo.ShopID = dto.ShopID;
                    settingInfo.CompID = _WorkContext.CompID;

                    _GoodsShopSettingRepository.Create(settingInfo);
                }
                else
                {
                    // On an existing row only Price and the modify fields change. Specials and
                    // shelf flags are left as they are.
                    settingInfo.Price = goodsTimeRule.Price;
                    settingInfo.ModifyTime = Utime.ToLongValue();
                    settingInfo.ModifyUid = _WorkContext.UID;

                    _GoodsShopSettingRepository.Update(settingInfo);
                }
            }
            else
            {
                // Any GoodsFlag other than 0, 1 or 2 returns before Commit, so nothing is saved.
                return new ToResultJson(0, "009901", "商品类型异常");
            }

            // Nothing from this call is saved until this Commit. The early returns above leave the
            // pending changes uncommitted.
            var result = _UnitOfWork.Commit() ? 1 : 0;

            // The log uses the 1 or 0 Commit result as its status.
            this.CreateLog(null, null, ActionsType.Edit, I18n.T("商品门店价格设置", "zh_CN"), "商品门店价格设置", (byte)result);

            // The result message depends only on the Commit outcome.
            if (result == 1)
            {
                return new ToResultJson(1, "000000", "保存成功");
            }
            return new ToResultJson(0, "009901", "数据库存储失败");

        }

        /// <summary>
        /// 同步商品多门店售价
        /// </summary>
        /// <param name="goodsId">商品ID</param>
        /// <returns></returns>
        public ToResultJson SynchroGoodsShopSellingPrice(string goodsId)
        {

            // Syncing is allowed for head-office accounts only, where ShopID equals MShopID.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                // Branch accounts are stopped before anything is read.
                return new ToResultJson(0, "009901", "当前功能仅限总部操作");
            }

            // Every record changed in this call shares this timestamp.
            var Utime = DateTime.Now;

            // Only the goods record is required. The branches below each check their own data.
            var goodsinfo = this._GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId, true);

            if (goodsinfo == null || string.IsNullOrWhiteSpace(goodsinfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }

            //优化 sql in 传参过多 导致数据库效率底下；数据重复
            var goodsShopSettingList = this._GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                && p.GoodsID == goodsinfo.Id, null, true);

            // Per-shop rows for every shop are loaded above with no shop filter, and multi-spec
            // goods are checked first.
            if (goodsinfo.SpecsType == 1)
            {
                // Only non-deleted specs take part in the sync.
                var goodsSpecList = this._GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID
                                                      && p.GoodsId == goodsinfo.Id
                                                      && p.IsDelete == 0, null, true);

                // Fails before anything is staged if the goods has no live specs.
                if (goodsSpecList == null || !goodsSpecList.Any())
                {
                    return new ToResultJson(0, "009905", "商品多规格信息不存在");
                }

                //判断是否存在本门店信息，存在则同步到所有门店
                if (goodsShopSettingList != null && goodsShopSettingList.Any())
                {
                    // Head office's own per-shop values are first copied onto the spec records.
                    // The updated specs are then pushed to every other shop's rows below.
                    if (goodsShopSettingList.Any(p => p.ShopID == _WorkContext.ShopID))
                    {
                        // myList holds head office's own rows. They are used to update the spec
                        // records, which are the defaults.
                        var myList = goodsShopSettingList.Where(p => p.ShopID == _WorkContext.ShopID).ToList();

                        // Only Price and Specials are copied onto each spec.
                        foreach (var item in goodsSpecList)
                        {
                            // A spec with no head-office row keeps its current price.
                            var orignalInfo = myList.FirstOrDefault(p => p.SpecsID == item.Id);
                            // A spec with no head-office row keeps its current price.
                            if (orignalInfo != null)
                            {
                                item.Price = orignalInfo.Price;

                                item.Specials = orignalInfo.Specials;

                                // Staged only, and saved by the Commit at the end.
                                _GoodsSpecsRepository.Update(item);
                            }

                        }
                    }

                    // Only existing rows of other shops are updated, and shops without a row get
                    // none.
                    if (goodsShopSettingList.Any(p => p.ShopID != _WorkContext.ShopID))
                    {
                        // otherList holds rows of every shop other than head office.
                        var otherList = goodsShopSettingList.Where(p => p.ShopID != _WorkContext.ShopID).ToList();

                        foreach (var item in otherList)
                        {
                            // Each other-shop row is matched to its spec by SpecsID. For example,
                            // head office row A has price 12, spec A has 10 and shop B's row A has
                            // 9, so spec A becomes 12 above and shop B's row A becomes 12 here.
                            var orignalInfo = goodsSpecList.FirstOrDefault(p => p.Id == item.SpecsID);
                            if (orignalInfo != null)
                            {
                                // The specs were updated in memory above, so these reads see the
                                // new prices before Commit.
                                item.Price = orignalInfo.Price;

                                item.Specials = orignalInfo.Specials;

                                item.ModifyTime = Utime.ToLongValue();
                                item.ModifyUid = _WorkContext.UID;

                                // Only Price, Specials and the modify fields change. IsEnableSpecs
                                // on other rows is left as it is.
                                _GoodsShopSettingRepository.Update(item);
                            }

                        }
                    }
                }
            }
            else if (goodsinfo.GoodsType == (byte)EnumGoodsType.Time)
            {
                // Rules for every shop of this goods are loaded.
                var goodsTimeList = this._GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID
                                          && p.GoodsID == goodsinfo.Id, null, true);
                // The owning shop's rule must exist. Head office's own rule, if present, is the
                // source instead of it.
                if (goodsTimeList == null || !goodsTimeList.Any(p => p.ShopID == goodsinfo.ShopID))
                {
                    // Fails when the owning shop has no rule, even if head office has one.
                    return new ToResultJson(0, "009905", "计时商品计费规则信息不存在");
                }

                // The owner's rule is the default source.
                var masterGoods = goodsTimeList.FirstOrDefault(p => p.ShopID == goodsinfo.ShopID);
                // For example, with the goods owned by S1 and head office H also holding a rule,
                // H's rule becomes the source and S1's rule is overwritten below.
                if (goodsTimeList.Any(p => p.ShopID == _WorkContext.ShopID))
                {
                    masterGoods = goodsTimeList.FirstOrDefault(p => p.ShopID == _WorkContext.ShopID);
                }

                // Every other shop's rule, including the owning shop's if that is not head office,
                // is overwritten with the source rule.
                foreach (var item in goodsTimeList.Where(p => p.ShopID != _WorkContext.ShopID).ToList())
                {
                    // StartMinutes is copied as stored, already multiplied by 60, so no conversion
                    // applies here.
                    item.StartMinutes = masterGoods.StartMinutes;
                    // All remaining rule fields are copied one for one from the source rule.
                    item.StartPrice = masterGoods.StartPrice;
                    item.StartMinMinutes = masterGoods.StartMinMinutes;
                    item.ExceedMinutes = masterGoods.ExceedMinutes;
                    item.ExceedPrice = masterGoods.ExceedPrice;
                    item.ExceedMinMinutes = masterGoods.ExceedMinMinutes;
                    item.Price = masterGoods.Price;
                    // The stored slot JSON text is copied as it is.
                    item.SpecialTimeSlot = masterGoods.SpecialTimeSlot;
                    item.ModifyTime = Utime.ToLongValue();
                    item.ModifyUid = _WorkContext.UID;
                    // Staged only, and saved by the Commit at the end.
                    _GoodsTimeRuleRepository.Update(item);
                }
            }
            else
            {
                // This covers plain goods. With no per-shop rows at all, nothing is staged here
                // and the Commit saves nothing.
                if (goodsShopSettingList != null)
                {
                    // Head office's per-shop price, if present, first replaces the goods price, so
                    // the value pushed below is the updated one.
                    if (goodsShopSettingList.Any(p => p.ShopID == _WorkContext.ShopID))
                    {
                        // The first head-office row is the source.
                        var priceInfo = goodsShopSettingList.FirstOrDefault(p => p.ShopID == _WorkContext.ShopID);

                        // The goods record is the default for shops without a row, so it receives
                        // head office's price first.
                        goodsinfo.Price = priceInfo.Price;
                        goodsinfo.Specials = priceInfo.Specials;
                        goodsinfo.ModifyTime = Utime.ToLongValue();
                        goodsinfo.ModifyUid = _WorkContext.UID;
                        _GoodsInfoRepository.Update(goodsinfo);
                    }

                    // Shops with no row get none, as in the multi-spec branch.
                    if (goodsShopSettingList.Any(p => p.ShopID != _WorkContext.ShopID))
                    {
                        foreach (var item in goodsShopSettingList.Where(p => p.ShopID != _WorkContext.ShopID).ToList())
                        {
                            // Each other shop's row gets the goods price after the head-office
                            // step above has been applied.
                            item.Price = goodsinfo.Price;
                            // Specials follows the goods record together with Price.
                            item.Specials = goodsinfo.Specials;

                            item.ModifyTime = Utime.ToLongValue();
                            item.ModifyUid = _WorkContext.UID;

                            // Staged only, and saved by the Commit at the end.
                            _GoodsShopSettingRepository.Update(item);
                        }
                    }
                }
            }

            // All staged spec, rule, goods and per-shop changes are saved together.
            var result = _UnitOfWork.Commit() ? 1 : 0;

            // The log text reflects the Commit outcome.
            var descLog = $"同步商品多门店售价{(result > 0 ? "成功" : "失败")}";

            // The log is written for both outcomes.
            this.CreateLog(null, null, ActionsType.Edit, I18n.T("商品管理", "zh_CN"), descLog, (byte)result);

            // The result codes match those of the shelf methods.
            if (result > 0)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }

        }

        /// <summary>
        /// 从商品门店设置获取商品信息，主要用于点单时获取商品总价格
        /// </summary>
        /// <param name="GoodsIds"></param>
        /// <returns></returns>
        public List<GoodsShopSetting> GetGoodsShopSettingListByShopID(List<string> GoodsIds)
        {
            // Only rows of the current shop are returned, and an empty list comes back instead of
            // null.
            var result = this._GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID
                                                                && GoodsIds.Contains(p.GoodsID)
                                                                && p.ShopID == _WorkContext.ShopID, null, true);

            // An empty GoodsIds list matches nothing and so returns an empty list.
            if (result == null || !result.Any())
            {
                return new List<GoodsShopSetting>();
            }
            else
            {
                // Callers get the repository's list as it is.
                return result;
            }
        }

        /// <summary>
        /// 从商品门店设置中获取商品信息，主要用于前台组件获取商品信息及商品上下架判断
        /// </summary>
        /// <param name="goodsId"></param>
        /// <param name="specsId"></param>
        /// <param name="type">1-直接取门店设定的价格，0-直接取商品规格信息的价格</param>
        /// <param name="price"></param>
        /// <param name="specials"></param>
        /// <param name="IsShelf"></param>
        /// <param name="IsOnLine">是否线上门店</param>
        public void GetGoodsShopSettingInfoByShopID(string goodsId, string specsId, int type, ref decimal price, ref decimal specials, ref int IsShelf, int IsOnLine = 0)
        {

            // This instance is replaced by the result of one of the two Single calls below.
            GoodsShopSetting shopSetting = new GoodsShopSetting();
            // With no specsId, the first row for the goods in this shop is used. With a specsId,
            // the row for that spec is used.
            if (string.IsNullOrWhiteSpace(specsId))
            {
                // This serves goods without specs, where one row per shop is expected for the
                // goods and shop.
                shopSetting = this._GoodsShopSettingRepository.Single(p => p.CompID == _WorkContext.CompID
                                                                  && p.GoodsID == goodsId
                                                                  && p.ShopID == _WorkContext.ShopID, true);
            }
            else
            {
                // A spec's row is matched by goods, spec and the current shop.
                shopSetting = this._GoodsShopSettingRepository.Single(p => p.CompID == _WorkContext.CompID
                                                                && p.GoodsID == goodsId
                                                                && p.SpecsID == specsId
                                                                && p.ShopID == _WorkContext.ShopID, true);
            }

            // If no per-shop row exists, price, specials and IsShelf keep the values the caller
            // passed in.
            if (shopSetting != null)
            {
                // The shop price overrides only when the shop-setting module is enabled and type
                // is 1.
                if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && type == 1)
                {
                    // For example, a caller passing price 20 with a row price of 18 gets 18 when
                    // the module is on and type is 1. With type 0 the price stays 20.
                    price = shopSetting.Price;
                    specials = shopSetting.Specials;
                }

                // The shelf flag is taken from the row whatever the module state and type.
                IsShelf = shopSetting.IsOfflineShelf;
                // IsOnLine 1 reads the online shelf flag instead of the offline one.
                if (IsOnLine == 1)
                {
                    // This reads the row's copy of the online flag, which is seeded from the mall
                    // row when the row is created.
                    IsShelf = shopSetting.IsOnLineShelf;
                }
            }
        }

    }
}
