/*
 * Manages reservation items and builds the time tables and technician lists used to book them. An
 * item ties either a goods record (BillMode 0) or a room (any other BillMode) to booking rules.
 * Writes go through the unit of work, or through a Dapper write helper for state changes. Each
 * write is followed by an audit log and, on success, removal of the per-company cached item list
 * that most reads use. Availability is built in three steps. First, the shop's ReservationTime for
 * a weekday is cut into fixed-length slots. Second, technician shifts, stored as comma-separated
 * half-hour indexes, are merged into ranges and checked against those slots. Third, existing
 * orders that overlap a slot reduce its Available count. Times are compared as HHmm integers and
 * dates as yyyyMMdd longs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Server.Domain;
using Luck.Server.Application;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Common.Redis;
using System.Web;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;
using Luck.Garvetra.DTO.Reservation;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Each instance is bound to one ChainWorkContext. CompID, ShopID, CompCode, User and
    /// SoftModuleJson all come from it, and every helper service created inside a method is given
    /// the same context.
    /// </summary>
    public class ReservationItemService : ServiceBase
    {
        private readonly IReservationItemRepository _ReservationItemRepository;
        private readonly IGoodsClassRepository _GoodsClassRepository;
        /// <summary>
        /// Dapper helper opened on the read connection string. It is not called in the methods
        /// shown here; raw SQL reads build their own MySqlDapperRepository instead.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private readonly IGoodsTimeRuleRepository _GoodsTimeRuleRepository;
        /// <summary>
        /// Goods repository, queried in bulk by id for a page of items so that each row does not
        /// need a separate goods lookup.
        /// </summary>
        private readonly IGoodsInfoRepository _GoodsRepository;
        private readonly IRoomRegionRepository _RoomRegionRepository;
        private readonly IRoomInfoRepository _RoomInfoRepository;
        /// <summary>
        /// Per-shop price overrides. They are read only for goods outside GoodsType 3, when the
        /// shop-pricing module is on, SellingPriceType is 1 and the goods belong to another shop.
        /// </summary>
        private readonly IGoodsShopSettingRepository _GoodsShopSettingRepository;
        /// <summary>
        /// Dapper helper on the write connection string. It is used only by the state update, which
        /// writes three columns directly instead of going through the unit of work.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;

        public ReservationItemService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Every repository receives both the unit-of-work write context and its read context,
            // so the changes tracked here are saved together by a single _UnitOfWork.Commit.
            _ReservationItemRepository = new ReservationItemRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            // MySQL helper bound to ReadConnectString.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, base._WorkContext.ReadConnectString);
            // MySQL helper bound to ConnectString, the writable database.
            this._GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, base._WorkContext.ConnectString);
            this._GoodsTimeRuleRepository = new GoodsTimeRuleRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsRepository = new GoodsInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._RoomRegionRepository = new RoomRegionRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsShopSettingRepository = new GoodsShopSettingRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._RoomInfoRepository = new RoomInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(ReservationItemDto inputDto)
        {
            // Uniqueness check among undeleted items of the current shop. BillMode 0 allows one
            // item per GoodsID (code 250201); any other mode allows one per RoomId (code 250212).
            // The check reads the cached company list, which is rebuilt after each successful
            // write.
            if (inputDto.BillMode == 0) {
                if (this.GetAll(false).Find(m => m.ShopID == this._WorkContext.ShopID && m.GoodsID == inputDto.GoodsID && m.IsDelete == 0) != null) {
                    return new ToResultJson(0, "250201");
                }
            } else {
                if (this.GetAll(false).Find(m => m.ShopID == this._WorkContext.ShopID && m.RoomID == inputDto.RoomId && m.IsDelete == 0) != null) {
                    return new ToResultJson(0, "250212");
                }
            }


            // Room mode also needs a region, a room id and a room name. The duration and interval
            // checks test each value's ToString form and return 250207, 250208 and 250211, in the
            // order written.
            if (inputDto.BillMode == 1)
            {
                if (string.IsNullOrWhiteSpace(inputDto.MinAppointmentDuration.ToString()))
                {
                    return new ToResultJson(0, "250207");
                }

                if (string.IsNullOrWhiteSpace(inputDto.MaxAppointmentDuration.ToString()))
                {
                    return new ToResultJson(0, "250208");
                }
                if (string.IsNullOrWhiteSpace(inputDto.RoomRegionId))
                {
                    return new ToResultJson(0, "250209");
                }
                if (string.IsNullOrWhiteSpace(inputDto.RoomId) || string.IsNullOrWhiteSpace(inputDto.RoomName))
                {
                    return new ToResultJson(0, "250210");
                }
                if (string.IsNullOrWhiteSpace(inputDto.TimeInterval.ToString()))
                {
                    return new ToResultJson(0, "250211");
                }
              
            }

            ToResultJson _ToResultJson = new ToResultJson();
            ReservationItem model = new ReservationItem();
            // InjectFrom copies properties whose names and types match. RoomID and TimeInterval
            // are then set by hand: the DTO field is spelled RoomId, and the entity's TimeInterval
            // takes a decimal produced by Convert.ToDecimal.
            model.InjectFrom(inputDto);
            model.RoomID = inputDto.RoomId;
            model.TimeInterval = Convert.ToDecimal(inputDto.TimeInterval);
            // New ids come from IdWorker. State starts at 0, the value the list methods and the
            // SQL listing (t.state=0) treat as active.
            model.Id = IdWorker.Current.nextId(false);
            model.State = 0;
            // Create fills the creator fields from the current user, and SetTenantId fills the
            // tenant fields before the entity is queued for insert.
            model.Create(this._WorkContext.User);
            model.SetTenantId(this._WorkContext.User);
            model.DepositType = inputDto.DepositType;
            model.DepositAmount = inputDto.DepositAmount;
            this._ReservationItemRepository.Create(model);
            // Commit returns true on success, and that becomes status 1 or 0. The log entry is
            // written before the status is checked, so failed attempts are logged with status 0 as
            // well.
            _ToResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(null, model, ActionsType.新增, I18n.T("预约管理", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                // The cached list is dropped only after a successful commit; the next GetAll
                // reloads it through GetList.
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                // A failed commit returns 009902 and leaves the cache untouched.
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(ReservationItemDto inputDto)
        {
            // Same uniqueness rule as Create, but the item being edited is excluded by Id, so it
            // may keep its own goods or room. The room-mode field checks from Create are not
            // repeated here.
            if (inputDto.BillMode == 0)
            {
                if (this.GetAll(false).Find(m => m.ShopID == this._WorkContext.ShopID && m.GoodsID == inputDto.GoodsID && m.IsDelete == 0 && m.Id != inputDto.Id) != null) {
                    return new ToResultJson(0, "250201");
                }
            }
            else
            {
                if (this.GetAll(false).Find(m => m.ShopID == this._WorkContext.ShopID && m.RoomID == inputDto.RoomId && m.IsDelete == 0 && m.Id != inputDto.Id) != null)
                {
                    return new ToResultJson(0, "250212");
                }
            }

            ToResultJson _ToResultJson = new ToResultJson();
            // GetByID reads the repository, not the cache, and is limited to the current company.
            // An id that is unknown or belongs to another company returns 250001.
            ReservationItem model = this.GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            // The deep copy is taken before InjectFrom changes the tracked entity, so CreateLog
            // receives both the old and the new values.
            ReservationItem beforeChange = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            model.RoomID = inputDto.RoomId;
            model.TimeInterval = Convert.ToDecimal(inputDto.TimeInterval);
            // Modify stamps the modifier fields. Deposit fields are assigned again afterwards, in
            // the same way as in Create.
            model.Modify(this._WorkContext.User);
            model.DepositType = inputDto.DepositType;
            model.DepositAmount = inputDto.DepositAmount;
            this._ReservationItemRepository.Update(model);
            _ToResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(beforeChange, model, ActionsType.修改, I18n.T("预约管理", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(ReservationItemStateDto inputDto)
        {
            // Changes only the State of an item. The new value comes from ReservationItemStateDto
            // through InjectFrom, so any other same-named property in that DTO would be copied
            // too.
            ToResultJson _ToResultJson = new ToResultJson();
            var model = this.GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            //旧数据用于日志
            ReservationItem beforeChange;
            // Only a change to State 0 is gated. The linked goods must exist (250203), must not be
            // deleted (IsDelete 1 gives 250204) and must be on shelf (IsShelf 0 gives 250205). Any
            // other state is written without looking at the goods.
            if (inputDto.State == 0)
            {
                GoodsInfoService goodsInfoService = new GoodsInfoService(_WorkContext);
                // The goods are read through GoodsInfoService with the same context; the false
                // argument is passed as in the other GoodsInfoService.GetByID calls in this class.
                GoodsInfo goodsInfo = goodsInfoService.GetByID(model.GoodsID, false);
                if (goodsInfo == null)
                {
                    return new ToResultJson(0, "250203");
                }
                if (goodsInfo.IsDelete == 1)
                {
                    return new ToResultJson(0, "250204");
                }

                if (goodsInfo.IsShelf == 0)
                {
                    return new ToResultJson(0, "250205");
                }
            }

            //用于日志
            beforeChange = model.DeepCopyByReflect();
            //将预约表的值赋值给预约项目的实体 
            model.InjectFrom(inputDto);
            //修改辅助属性
            model.Modify(this._WorkContext.User);
            // Only State, ModifyUid and ModifyTime are written, matched by Id, through the write
            // helper outside the unit of work. Its return value is used directly as the status, so
            // only a return of exactly 1 counts as success and clears the cache.
            _ToResultJson.status = this._GarvetraDapperWriteHelper.Instance.Update<ReservationItem>(model, "tbl_reservation_item", "Id='" + model.Id + "'", "State,ModifyUid,ModifyTime".Split(','));
            // The log gets the copy taken before InjectFrom, with the helper's return value cast
            // to byte as its status.
            this.CreateLog(beforeChange, model, ActionsType.修改, I18n.T("预约管理", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }


        /// <summary>
        /// 修改模式为起的门店预约配置
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateModel(ReservationItemDto inputDto)
        {
            // Copies the whole DTO onto the stored item without the uniqueness checks of Update.
            // RoomID and TimeInterval are not mapped by hand here, so only properties whose names
            // and types match change.
            ToResultJson _ToResultJson = new ToResultJson();
            var model = this.GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            //旧数据用于日志
            ReservationItem beforeChange;
            //用于日志
            beforeChange = model.DeepCopyByReflect();
            //将预约表的值赋值给预约项目的实体 
            model.InjectFrom(inputDto);
            //修改辅助属性
            model.Modify(this._WorkContext.User);
            // Saved through the unit of work, in the same way as Update, and logged with the
            // before and after copies.
            this._ReservationItemRepository.Update(model);
            _ToResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            this.CreateLog(beforeChange, model, ActionsType.修改, I18n.T("预约管理", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }



        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson _ToResultJson = new ToResultJson();
            // The item must exist in the current company, otherwise 250001 is returned before any
            // order lookup.
            var model = this.GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "250001");
            }
            // Deletion is refused with 250202 while the item has orders, matched by ProjectID,
            // whose ResDate is today or later and whose Status is 1 or 4. Orders in any other
            // status, or on earlier dates, do not block it.
            ReservationOrderService _ReservationOrderService = new ReservationOrderService(_WorkContext);
            var dateNow = DateTime.Now.ToShortValue();
            var orderList = _ReservationOrderService.GetAll(false).Where(m => m.ProjectID == id && m.ResDate >= dateNow
            && (m.Status == 1 || m.Status == 4)).ToList();
            if (orderList != null && orderList.Count > 0)
            {
                return new ToResultJson(0, "250202");
            }
            // Remove updates the entity for the current user, and the change is saved with Update
            // rather than a delete. GetAll(false) then hides the row through IsDelete.
            model.Remove(this._WorkContext.User);
            this._ReservationItemRepository.Update(model);
            _ToResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            // Deletion logs no before-state, only the entity after Remove.
            this.CreateLog(null, model, ActionsType.删除, I18n.T("预约管理", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 基础列表
        /// </summary>
        /// <returns></returns>
        public List<ReservationItemBaseList> BaseList()
        {
            // Active (State 0) items of the context shop, taken from the cached list, reduced to
            // id and goods name.
            return this.GetAll(false).Where(m => m.State == 0 && m.ShopID == this._WorkContext.ShopID).Select(p => new ReservationItemBaseList
            {
                Id = p.Id,
                GoodsName = p.GoodsName,
            }).ToList();

        }

        /// <summary>
        /// 基础列表
        /// </summary>
        /// <returns></returns>
        public List<ReservationItemBaseList> BaseList(string shopId)
        {
            // Same projection as BaseList(), but for the given shop id instead of the context
            // shop.
            return this.GetAll(false).Where(m => m.State == 0 && m.State == 0 && m.ShopID == shopId).Select(p => new ReservationItemBaseList
            {
                Id = p.Id,
                GoodsName = p.GoodsName,
            }).ToList();

        }

        /// <summary>
        /// 分页数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReservationItemOutputDto> GetByPaged(int page, int rows, out int total)
        {
            // Pages the cached list in memory. The total is counted before Skip/Take, and page 1
            // is the first page: with rows 10, page 3 returns items 21 to 30.
            var q = this.GetAll(false).Where(p => p.ShopID == this._WorkContext.ShopID);
            total = q.Count();
            return q.Skip((page - 1) * rows).Take(rows).ToList().Select(m => {
                var dto = new ReservationItemOutputDto();
                dto.Id = m.Id;
                dto.ShopID = m.ShopID;
                dto.ClassID = m.ClassID;
                // The class name is looked up in the goods-class repository within the current
                // company, twice per row. A missing class gives an empty string.
                dto.ClassName = _GoodsClassRepository.GetAll().FirstOrDefault(c => c.CompID == this._WorkContext.CompID && c.Id == m.ClassID) == null ? "" : _GoodsClassRepository.GetAll().FirstOrDefault(c => c.CompID == this._WorkContext.CompID && c.Id == m.ClassID).ClassName;
                dto.GoodsID = m.GoodsID;
                dto.GoodsName = m.GoodsName;
                dto.GoodsImg = m.GoodsImg;
                dto.UsedShopID = m.UsedShopID;
                dto.ServiceMode = m.ServiceMode;
                dto.ServiceTimes = m.ServiceTimes;
                dto.Price = m.Price;
                dto.AvailableTimes = m.AvailableTimes;
                dto.Content = m.Content;
                dto.State = m.State;
                return dto;
            }).ToList();
        }


        /// <summary>
        /// 分页数据带价格
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReservationItemOutputDto> GetByPagedByShopId(int page, int rows, out int total, string shopId, MemCardEditDto memcard, WeChatMemCardLevelDto memLevel, string ClassId = null)
        {
            // Builds the priced list of bookable items for a shop: filter by shop, state and
            // class, drop items whose goods cannot be sold, page, then apply member discounts.
            List<ReservationItemOutputDto> items = new List<ReservationItemOutputDto>();
            List<ReservationItem> ReservationItemTowList = this.GetAll(false);
            //筛选
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                // Only State 0 items are kept. A blank shopId falls back to the context shop.
                ReservationItemTowList = ReservationItemTowList.Where(p => p.ShopID == shopId&&p.State==0).ToList();
            }
            else {
                //没有门店Id是取微商城的
                ReservationItemTowList = ReservationItemTowList.Where(p => p.ShopID == this._WorkContext.ShopID&&p.State==0).ToList();
            }
            // A ClassId, when given, must match the item's ClassID exactly; child classes are not
            // included here.
            if (!string.IsNullOrWhiteSpace(ClassId))
            {
                ReservationItemTowList = ReservationItemTowList.Where(p => p.ClassID == ClassId).ToList();
            }

            GoodsInfoService _goodsInfoService = new GoodsInfoService(_WorkContext);

            // Goods ids of the remaining items, used to load their goods in one filtered query.
            List<string> goodIdList = ReservationItemTowList.Select(p => p.GoodsID).ToList();

            //剩余的服务项目
            var goodsList = _goodsInfoService.GetAll(false).Where(s => goodIdList.Contains(s.Id) && s.IsDelete == 0&&s.IsShelf==1).ToList();
   
            // When none of the goods are both undeleted and on shelf (IsShelf 1), total is 0 and
            // the empty list is returned before any paging.
            if (goodsList.Count <= 0)
            {
                total = 0;
                return items;
            }
            // Items are kept only when their goods passed that filter. Total counts them before
            // paging, so it reflects all pages.
            goodIdList = goodsList.Select(s => s.Id).ToList();
            ReservationItemTowList = ReservationItemTowList.Where(s => goodIdList.Contains(s.GoodsID)).ToList();
            total = ReservationItemTowList.Count();
            //剩余的服务套餐
            ReservationItemTowList = ReservationItemTowList.Skip((page - 1) * rows).Take(rows).ToList();
            // WxMemberService computes the member price for each row further down.
            WxMemberService _wxMemberService = new WxMemberService(_WorkContext);
            var ImageDomain = Luck.Garvetra.Core.Configs.AppSettingsValue("ImageDomain", "");

            if (ReservationItemTowList != null)
            {
                foreach (var item in ReservationItemTowList)
                {

                    var dto = new ReservationItemOutputDto();
                    dto.Id = item.Id;
                    dto.ClassID = item.ClassID;
                    // The class name is filled only when a class with that id exists in the
                    // current company; otherwise ClassName stays unset.
                    GoodsClass goodsClass = _GoodsClassRepository.GetAll().FirstOrDefault(c => c.CompID == this._WorkContext.CompID && c.Id == item.ClassID);
                    if (goodsClass != null)
                    {
                        dto.ClassName = goodsClass.ClassName;
                    }
                    dto.GoodsID = item.GoodsID;
                    dto.GoodsName = item.GoodsName;
                    dto.GoodsImg = item.GoodsImg;
                    dto.UsedShopID = item.UsedShopID;
                    dto.ServiceMode = item.ServiceMode;
                    dto.ServiceTimes = item.ServiceTimes;
                    dto.AvailableTimes = item.AvailableTimes;
                    dto.Content = item.Content;
                    dto.State = item.State;

                    //计算会员折扣价格
                    dto.Price = item.Price;

                    dto.OldPrice = 0;
                    // Discounts apply only when a member card with a non-empty Id is given. Rules
                    // come from memLevel.ClassDiscountRules unless it is blank or the literal text
                    // "null"; in that case an empty rule list is passed on.
                    if (memcard != null && !string.IsNullOrEmpty(memcard.Id))
                    {
                        var ClassDiscountRulesModeList = new List<ClassDiscountRulesModel>();
                        //模型转化为jsonString
                        if (memLevel != null && !string.IsNullOrWhiteSpace(memLevel.ClassDiscountRules) && memLevel.ClassDiscountRules != "null")
                        {
                            ClassDiscountRulesModeList = memLevel.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                        }
                        // The discounted price is computed from the goods' own Price, class,
                        // IsDiscount, Specials and MinDiscount, not from the item's Price.
                        // OldPrice keeps the item's Price only when the two differ, and stays 0
                        // otherwise.
                        var goodsInfo = _goodsInfoService.GetByID(item.GoodsID, false);
                        if (goodsInfo != null)
                        {
                            dto.Price = _wxMemberService.GetMemDiscountPrice(ClassDiscountRulesModeList, memLevel, goodsInfo.GoodsClass, goodsInfo.Price, goodsInfo.IsDiscount, goodsInfo.Specials, goodsInfo.MinDiscount);
                            if (dto.Price != item.Price)
                            {
                                dto.OldPrice = item.Price;
                            }
                        }
                    }

                    items.Add(dto);
                }
            }
            return items;
        }


        /// <summary>
        /// 根据多个ID返回列表
        /// </summary>
        /// <param name="ids">预约项目表Id集合</param>
        /// <returns></returns>
        public List<ReservationItemListDto> GetListByIDs(string ids)
        {
            //通过逗号拆分ID
            string[] idsList = ids.Split(',');

            // Ids are split on commas without trimming, so "a, b" looks up " b". Ids missing from
            // the cached undeleted list are left out, and the order follows the cache, not the
            // input.
            return this.GetAll(false).Where(m => idsList.Contains(m.Id)).ToList().Select(m => new ReservationItemListDto()
            {
                Id = m.Id,
                GoodsName = m.GoodsName,
                GoodsImg = m.GoodsImg,
            }).ToList();

        }

        /// <summary>
        /// 根据ID返回对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ReservationItem GetByID(string id)
        {
            // Returns the repository's single match for the id within the current company. Create,
            // Update and Delete treat a null result as 250001.
            return this._ReservationItemRepository.Single(p => p.Id == id && p.CompID == this._WorkContext.CompID);
        }

        /// <summary>
        /// 根据ID返回对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ReservationItemOutputDto GetDtoById(string id, MemCardEditDto memcard, WeChatMemCardLevelDto memLevel)
        {
            WxMemberService _wxMemberService = new WxMemberService(_WorkContext);
            GoodsInfoService _goodsInfoService = new GoodsInfoService(_WorkContext);
            // The item is taken from the cached undeleted list of the company, without a shop
            // filter.
            var item = this.GetAll(false).FirstOrDefault(p => p.Id == id);
            var dto = new ReservationItemOutputDto();
            dto.Id = item.Id;
            dto.ClassID = item.ClassID;
            // The class name is filled only when the class exists in the current company.
            var goodsClass = _GoodsClassRepository.GetAll().FirstOrDefault(c => c.CompID == this._WorkContext.CompID && c.Id == item.ClassID);
            if (goodsClass != null)
            {
                dto.ClassName = goodsClass.ClassName;
            }
            dto.GoodsID = item.GoodsID;
            dto.GoodsName = item.GoodsName;
            dto.GoodsImg = item.GoodsImg;
            dto.UsedShopID = item.UsedShopID;
            dto.ServiceMode = item.ServiceMode;
            dto.ServiceTimes = item.ServiceTimes;
            dto.AvailableTimes = item.AvailableTimes;
            dto.Content = item.Content;
            dto.State = item.State;

            //计算会员折扣价格
            var goods = _goodsInfoService.GetByID(item.GoodsID, false);
            // Price starts as the goods' current Price rather than the item's stored Price, and
            // stays unset when the goods are missing.
            if (goods != null)
            {
                dto.Price = goods.Price;
            }

            dto.OldPrice = 0;
            // The member discount follows the same rules as in GetByPagedByShopId. OldPrice
            // compares the discounted price with the item's stored Price, not with the goods price
            // set just above.
            if (memcard != null && !string.IsNullOrEmpty(memcard.Id))
            {
                var ClassDiscountRulesModeList = new List<ClassDiscountRulesModel>();
                //模型转化为jsonString
                if (memLevel != null && !string.IsNullOrWhiteSpace(memLevel.ClassDiscountRules) && memLevel.ClassDiscountRules != "null")
                {
                    ClassDiscountRulesModeList = memLevel.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                }
                var goodsInfo = _goodsInfoService.GetByID(item.GoodsID, false);
                if (goodsInfo != null)
                {
                    dto.Price = _wxMemberService.GetMemDiscountPrice(ClassDiscountRulesModeList, memLevel, goodsInfo.GoodsClass, goodsInfo.Price, goodsInfo.IsDiscount, goodsInfo.Specials, goodsInfo.MinDiscount);
                    if (dto.Price != item.Price)
                    {
                        dto.OldPrice = item.Price;
                    }
                }
            }
            return dto;
        }

        /// <summary>
        /// 根据ID返回对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ReservationItemListDto GetListDtoByID(string id)
        {
            // Minimal id, name and image projection taken from the cached undeleted list.
            var item = this.GetAll(false).FirstOrDefault(p => p.Id == id);
            var dto = new ReservationItemListDto();
            dto.Id = item.Id;
            dto.GoodsName = item.GoodsName;
            dto.GoodsImg = item.GoodsImg;
            return dto;
        }

        /// <summary>
        /// 获取所有列表
        /// </summary>
        /// <returns></returns>
        public List<ReservationItem> GetAll(bool includeDelete = false)
        {
            // includeDelete true returns the cached list as loaded, with deleted rows included.
            // False returns a new list holding only rows with IsDelete 0.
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
        /// 清除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key is the lower-cased company code followed by ":ReservationItem:All", the same
            // key GetCacheList reads; company code ABC gives abc:ReservationItem:All. Every write
            // method here calls this after a successful save.
            LuckCache.CacheInstance.Remove(string.Format("{0}:ReservationItem:All", this._WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 获取所有列表缓存
        /// </summary>
        /// <returns></returns>
        private List<ReservationItem> GetCacheList()
        {
            // On a cache miss the delegate runs GetList and the result is kept under the same key.
            // The list spans every shop of the company, so shop filters are applied by the
            // callers.
            return LuckCache.CacheInstance.Get<List<ReservationItem>>(string.Format("{0}:ReservationItem:All", this._WorkContext.CompCode.ToLower()),
                delegate ()
                {
                    return this.GetList();
                }
            );
        }

        /// <summary>
        /// 获取所有列表
        /// </summary>
        private List<ReservationItem> GetList()
        {
            // Loads every item of the current company, deleted ones included; GetAll filters
            // IsDelete afterwards.
            return this._ReservationItemRepository.Get(p => p.CompID == this._WorkContext.CompID, null);
        }



        /// <summary>
        /// 分页数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReservationItemPageOutputDto> GetReservationItemPage(int page, int rows, string strBillMode, out int total, out string errorInfo)
        {
            // Admin page of the context shop's items for one BillMode, with the price resolved the
            // same way the booking screens resolve it. This method reads the repository rather
            // than the cache.
            List<ReservationItemPageOutputDto> items = new List<ReservationItemPageOutputDto>();

            //全部数据
            List<ReservationItem> PageList = _ReservationItemRepository.GetAll(true).Where(p => p.ShopID == this._WorkContext.ShopID&&p.IsDelete==0).ToList();
            //按计费类型筛选
            PageList = PageList.Where(p => p.BillMode == int.Parse(strBillMode)).ToList();
            //总数
            total = PageList.Count();
            // strBillMode is parsed with int.Parse just above, so it must be numeric. With no
            // matching rows, total is 0, errorInfo is empty and an empty list is returned.
            if (total <= 0)
            {
                errorInfo = string.Empty;
                return items;
            }
            //分页之后的值
            PageList = PageList.Skip((page - 1) * rows).Take(rows).ToList();
            //商品Id集合
            List<string> goodsIdList = PageList.Select(s => s.GoodsID).ToList();
            // Goods, classes, time rules, rooms and regions are each fetched once for the current
            // page with isUsedRW, then matched per row in memory.
            List<string> goodsClassIdList = new List<string>();
            //服务项目数据
            List<GoodsInfo> GoodsList = _GoodsRepository.Get(s => goodsIdList.Contains(s.Id), isUsedRW: true);
            // Class ids come from the goods' GoodsClass field, and the per-row lookup later
            // matches on the item's ClassID.
            goodsClassIdList = GoodsList.Count > 0 ? GoodsList.Select(s => s.GoodsClass).ToList() : null;
            //商品类型数据
            List<GoodsClass> goodsClassList = goodsClassIdList != null && goodsClassIdList.Count > 0 ? _GoodsClassRepository.Get(s => goodsClassIdList.Contains(s.Id), isUsedRW: true) : null;
            // From here on goodsIdList holds only goods of GoodsType 3, the only ones whose
            // GoodsTimeRule rows are loaded.
            goodsIdList = GoodsList.Count > 0 ? GoodsList.Where(s => s.GoodsType == 3).Select(r => r.Id).ToList() : null;
            //计时规则数据
            List<GoodsTimeRule> GoodsTimeRuleList = _GoodsTimeRuleRepository.Get(s => goodsIdList.Contains(s.GoodsID) && s.CompID == this._WorkContext.CompID, isUsedRW: true);
            //预约项目的区域
            List<RoomRegion> roomRegionList = new List<RoomRegion>();
            //房间集合
            List<RoomInfo> roomList = new List<RoomInfo>();
            //获取房间Id集合
            List<string> roomIdList = PageList.Select(s => s.RoomID).ToList();
            // Rooms are loaded by the items' RoomID, and regions by those rooms' RegionID. Region
            // names become the room-mode ClassName.
            if (roomIdList != null && roomIdList.Count > 0)
            {
                //房间
                roomList = _RoomInfoRepository.Get(s => roomIdList.Contains(s.Id), isUsedRW: true).ToList();
                if (roomList != null && roomList.Count > 0)
                {
                    //获取房间类型Id集合
                    List<string> roomRegionIdList = roomList.Select(s => s.RegionID).ToList();
                    if (roomRegionIdList != null && roomRegionIdList.Count > 0)
                    {
                        //房间类型
                        roomRegionList = _RoomRegionRepository.Get(s => roomRegionIdList.Contains(s.Id), isUsedRW: true).ToList();
                    }
                }
            }
            foreach (var item in PageList)
            {
                var dto = new ReservationItemPageOutputDto();
                //服务项目商品数据
                GoodsInfo goodsInfo = GoodsList.Count > 0 ? GoodsList.FirstOrDefault(s => s.Id == item.GoodsID) : null;
                //服务项目商品类型数据
                GoodsClass goodsClass = goodsClassList != null && goodsClassList.Count > 0 ? goodsClassList.FirstOrDefault(s => s.Id == item.ClassID) : null;
                //服务项目计时规则数据
                GoodsTimeRule goodsTimeRule = null;
                // In room mode, ClassName is the region name of the item's room, found through the
                // room's RegionID, or an empty string when the region is missing. Goods mode sets
                // it from the goods class further down.
                if (item.BillMode == 1)
                {
                    var roomInfo = roomList.Count > 0 ? roomList.FirstOrDefault(s => s.Id == item.RoomID) : null;
                    if (roomInfo != null)
                    {
                        var reoomRegion = roomRegionList.Count > 0 ? roomRegionList.FirstOrDefault(s => s.Id == roomInfo.RegionID) : null;
                        dto.ClassName = reoomRegion != null ? reoomRegion.RegionName : "";
                    }
                }

                // Price starts as the item's stored Price and is replaced by the goods' current
                // Price when the goods row was found.
                dto.Price = item.Price;
                if (goodsInfo != null)
                {
                    dto.Price = goodsInfo.Price;
                    dto.MeasureUnit = goodsInfo.MeasureUnit;
                    if (goodsInfo.GoodsType == 3)
                    {
                        // With per-shop pricing, the rule for the current shop is looked up first,
                        // and the rule for the item's own shop is used when none is found.
                        if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1)
                        {
                            goodsTimeRule = GoodsTimeRuleList.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.ShopID == this._WorkContext.ShopID);
                        }
                        if (goodsTimeRule == null && GoodsTimeRuleList != null && GoodsTimeRuleList.Count > 0)
                        {
                            goodsTimeRule = GoodsTimeRuleList.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.ShopID == item.ShopID);
                        }
                        // A rule's Price is scaled by TimeInterval / 60, so an interval of 90 with
                        // a rule Price of 40 gives 1.5 × 40 = 60. A deposit, when that module is
                        // on, replaces this result. Without a rule the goods price stays.
                        if (goodsTimeRule != null)
                        {
                            //计算价格
                            decimal times = item.TimeInterval / 60;
                            dto.Price = goodsTimeRule.Price * times;
                            // dto.DepositType and dto.DepositAmount are still unset at this point,
                            // so the item's values are read here.
                            if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                            {
                                dto.Price = item.DepositAmount;
                            }
                        }
                    }
                    else
                    {
                        // For other goods types, a GoodsShopSetting price for the current shop
                        // replaces the goods price when shop pricing is on, SellingPriceType is 1
                        // and the goods belong to another shop. A deposit amount, with its module
                        // on, then overrides either price.
                        if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1 && goodsInfo.ShopID != this._WorkContext.ShopID)
                        {
                            GoodsShopSetting goodsShopSetting = _GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == this._WorkContext.ShopID);
                            if (goodsShopSetting != null)
                            {
                                dto.Price = goodsShopSetting.Price;
                            }
                        }
                        //预付定金类型
                        if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                        {
                            dto.Price = item.DepositAmount;
                        }
                    }
                }
                dto.Id = item.Id;
                dto.ShopID = item.ShopID;

                dto.ClassID = item.ClassID;
                // Goods-mode rows take ClassName from the goods class; a missing class gives an
                // empty string.
                if (item.BillMode == 0)
                    dto.ClassName = goodsClass != null ? goodsClass.ClassName : "";
                dto.GoodsID = item.GoodsID;
                dto.GoodsName = item.GoodsName;
                dto.GoodsImg = item.GoodsImg;
                dto.UsedShopID = item.UsedShopID;
                dto.ServiceMode = item.ServiceMode;
                dto.ServiceTimes = item.ServiceTimes;
                dto.AvailableTimes = item.AvailableTimes;
                dto.Content = item.Content;
                dto.State = item.State;
                dto.Sort = item.Sort;
                dto.TimeInterval = item.TimeInterval;
                dto.MinAppointmentDuration = item.MinAppointmentDuration;
                dto.MaxAppointmentDuration = item.MaxAppointmentDuration;
                dto.RoomRegionId = item.RoomRegionID;
                dto.RoomId = item.RoomID;
                dto.RoomName = item.RoomName;
                dto.BillMode = item.BillMode;
                dto.DepositType = item.DepositType;
                dto.DepositAmount = item.DepositAmount;
                items.Add(dto);
            }
            // errorInfo is always empty on return; it is set on both paths so the out parameter is
            // assigned.
            errorInfo = string.Empty;
            return items;

        }

        /// <summary>
        /// 获取预约时间表分类的操作时间列表
        /// </summary>
        /// <param name="weekday"></param>
        /// <param name="tecId"></param>
        /// <param name="itemId"></param>
        /// <param name="recdate"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public WeChatTimeSlotAndAvailableInfo GetReservationItemIntervalTime(string weekday, string tecId, string itemId, long recdate, string shopId)
        {
            // Builds one day's time table for an optional item and an optional technician,
            // together with the item's display and price fields.
            WeChatTimeSlotAndAvailableInfo WeChatTimeSlotAndAvailableInfo = new WeChatTimeSlotAndAvailableInfo();
            List<WeChatTimeSlotAndAvailable> WeChatTimeSlotAndAvailable = new List<WeChatTimeSlotAndAvailable>();
            ReservationItemService _ReservationItemService = new ReservationItemService(_WorkContext);
            ShopInfoService _ShopInfoService = new ShopInfoService(_WorkContext);
            // The contact phone comes from the context shop, while settings, technicians and
            // orders use the shopId argument.
            ShopInfo shopInfo = _ShopInfoService.GetByID(_WorkContext.ShopID);
            WeChatTimeSlotAndAvailableInfo.LinkMobile = shopInfo.LinkMobile;
            ReservationSettingsService _ReservationSettingsService = new ReservationSettingsService(_WorkContext);
            ReservationSettings ReservationSettingsModel = _ReservationSettingsService.FindInfoByShopID(shopId);

            // The earliest bookable moment is now plus WithLeastAdvanceHour, encoded as HHmm: 9:05
            // gives 905 and 14:30 gives 1430. Slots that start before it are closed when recdate
            // is on or before that moment's date.
            DateTime dateTime = DateTime.Now.AddHours(ReservationSettingsModel.WithLeastAdvanceHour);
            int starTime = int.Parse(dateTime.Hour.ToString() + (dateTime.Minute < 10 ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString()));
            // On a closed date, TimeSlotList is returned empty, and the item and technician fields
            // are not filled.
            if (!CheckIsReservation(ReservationSettingsModel.NoReservationTime, recdate))
            {
                WeChatTimeSlotAndAvailableInfo.TimeSlotList = WeChatTimeSlotAndAvailable;
                return WeChatTimeSlotAndAvailableInfo;
            }
            //默认值
            ReservationItem ReservationItemModel = null;
            //预约项目的相关参数
            if (!string.IsNullOrEmpty(itemId))
            {
                // The item is read from the repository (not the cache), limited to the current
                // company and to undeleted rows. An unknown id leaves ReservationItemModel null,
                // and the table is then built with 30-minute slots.
                var item = _ReservationItemRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.IsDelete == 0 && s.Id == itemId).FirstOrDefault();
                if (item != null)
                {
                    ReservationItemModel = item;
                    WeChatTimeSlotAndAvailableInfo.ItemId = item.Id;
                    // Goods mode shows the goods name and ServiceTimes. Room mode shows the room
                    // name and TimeInterval, converted with Convert.ToInt32, which rounds.
                    WeChatTimeSlotAndAvailableInfo.ReservationName = item.BillMode == 0 ? item.GoodsName : item.RoomName;
                    WeChatTimeSlotAndAvailableInfo.ServiceTimes = item.BillMode == 0 ? item.ServiceTimes : Convert.ToInt32(item.TimeInterval);
                    WeChatTimeSlotAndAvailableInfo.MinAppointmentDuration = item.MinAppointmentDuration;
                    WeChatTimeSlotAndAvailableInfo.MaxAppointmentDuration = item.MaxAppointmentDuration;
                    GoodsInfoService _goodsInfoService = new GoodsInfoService(_WorkContext);
                    GoodsInfo goodsInfo = _goodsInfoService.GetByID(item.GoodsID, false);
                    // The price starts from the goods' current Price. For GoodsType 3 it becomes
                    // the rule Price × TimeInterval / 60 when a rule is found.
                    WeChatTimeSlotAndAvailableInfo.Price = goodsInfo.Price;
                    if (goodsInfo.GoodsType == 3)
                    {
                        GoodsTimeRule goodsTimeRule = null;
                        if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1)
                        {
                            // The rule for the current shop is tried first when shop pricing is on
                            // and SellingPriceType is 1. Otherwise, or when none is found, the
                            // rule for the goods' own ShopID is used.
                            goodsTimeRule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == this._WorkContext.ShopID);
                        }
                        if (goodsTimeRule == null)
                        {
                            goodsTimeRule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == goodsInfo.ShopID);
                        }
                       
                        if (goodsTimeRule != null)
                        {
                            //计算价格
                            decimal times = item.TimeInterval / 60;
                            WeChatTimeSlotAndAvailableInfo.Price = goodsTimeRule.Price * times;
                        }
                    }
                    // The deposit override here applies to every goods type, after the time-rule
                    // price, whenever DepositType is 1 and the advance-payment module is on.
                    if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                    {
                        WeChatTimeSlotAndAvailableInfo.Price = item.DepositAmount;
                    }
                    WeChatTimeSlotAndAvailableInfo.DepositType = item.DepositType;
                    WeChatTimeSlotAndAvailableInfo.DepositAmount = item.DepositAmount;
                    WeChatTimeSlotAndAvailableInfo.MeasureUnit = goodsInfo.MeasureUnit;
                }
            }

            //预约设置的时间表
            //默认的时间段
            List<ReservationSettingTimeDto> ReservationSettingTimeList = GetReservationSettingTimeList(ReservationItemModel, ReservationSettingsModel, weekday);

            //获取分组下面的技师操作时间
            List<ReservationTechTimeDto> ReservationStaffSchedulingTimeList = GetReservationStaffSchedulingTimeList(tecId, weekday, shopId, ReservationItemModel != null ? ReservationItemModel.Id : "", recdate,ReservationSettingsModel);


            // StaffTimeSlot stays empty; the table is built in WeChatTimeSlotAndAvailable.
            List<ReservationSettingTimeDto> StaffTimeSlot = new List<ReservationSettingTimeDto>();
            //默认当天已经下单的技师
            //默认已经预约的技师
            ReservationOrderService _ReservationOrderService = new ReservationOrderService(_WorkContext);
            // Orders of this date and shop that are tied to a project (IsNoProject 0) and whose
            // Status is not 2, 5 or 6 count against slot capacity.
            List<ReservationOrder> orderTechInfoList = _ReservationOrderService.GetAll().Where(m => m.ResDate == recdate && m.Status != 5 && m.Status != 6 && m.Status != 2 && m.ShopID == shopId && m.IsNoProject == 0).ToList();
            // A tecId narrows the orders to that technician and, when the technician exists, fills
            // the technician's display fields in the result.
            if (!string.IsNullOrWhiteSpace(tecId))
            {
                orderTechInfoList = orderTechInfoList.Where(s => s.TecID == tecId).ToList();
                ReservationTechnicianService _ReservationTechnicianService = new ReservationTechnicianService(_WorkContext);
                ReservationTechnician technician = _ReservationTechnicianService.GetByID(tecId);
                if (technician != null)
                {
                    WeChatTimeSlotAndAvailableInfo.tecId = technician.Id;
                    WeChatTimeSlotAndAvailableInfo.StaffID = technician.StaffID;
                    WeChatTimeSlotAndAvailableInfo.Avatar = technician.Avatar;
                    WeChatTimeSlotAndAvailableInfo.NickName = technician.NickName;
                    WeChatTimeSlotAndAvailableInfo.TechnicianTitle = technician.TechnicianTitle;
                    WeChatTimeSlotAndAvailableInfo.Content = technician.Content;
                }
            }
            // One output slot per settings slot, in the same order. Each slot is either closed as
            // past, given a capacity, or left at 1.
            foreach (var timeSlot in ReservationSettingTimeList)
            {
                WeChatTimeSlotAndAvailable WeChatTimeSlot = new WeChatTimeSlotAndAvailable();
                // The label is zero-padded HH:mm-HH:mm: 9, 0, 9, 45 gives 09:00-09:45.
                // GetReservationOrderTimeList later parses this label back into HHmm numbers.
                WeChatTimeSlot.TimeSlot = (timeSlot.StarHourTime < 10 ? "0" + timeSlot.StarHourTime.ToString() : timeSlot.StarHourTime.ToString()) + ":"
                                                + (timeSlot.StarMinuteTime < 10 ? "0" + timeSlot.StarMinuteTime.ToString() : timeSlot.StarMinuteTime.ToString()) + "-"
                                                + (timeSlot.EndHourTime < 10 ? "0" + timeSlot.EndHourTime.ToString() : timeSlot.EndHourTime.ToString()) + ":" + (timeSlot.EndMinuteTime < 10 ? "0" + timeSlot.EndMinuteTime.ToString() : timeSlot.EndMinuteTime.ToString());
                WeChatTimeSlot.Available = 1;
                // Slot start and end as HHmm integers, with minutes padded to two digits and hours
                // not padded, so 9:00 is 900 and 10:30 is 1030.
                int startSecondTime = int.Parse(timeSlot.StarHourTime.ToString() + (timeSlot.StarMinuteTime < 10 ? "0" + timeSlot.StarMinuteTime.ToString() : timeSlot.StarMinuteTime.ToString()));
                int endSecondTime = int.Parse(timeSlot.EndHourTime.ToString() + (timeSlot.EndMinuteTime < 10 ? "0" + timeSlot.EndMinuteTime.ToString() : timeSlot.EndMinuteTime.ToString()));
                // Past slots are added as closed, with Available 0, and skip the capacity and
                // order steps.
                if (startSecondTime < starTime && recdate <= long.Parse(dateTime.ToString("yyyyMMdd")))
                {
                    WeChatTimeSlot.IsAvailable = 0;
                    WeChatTimeSlot.Available = 0;
                    WeChatTimeSlotAndAvailable.Add(WeChatTimeSlot);
                    continue;
                }
                // Goods mode uses the shop's IsStaffAppointment to choose between counting
                // technicians (0) and a fixed per-slot capacity (1).
                if (ReservationItemModel!=null&&ReservationItemModel.BillMode == 0)
                {
                    //团队排班
                    if (ReservationSettingsModel.IsStaffAppointment == 0)
                    {
                        // This write goes to the settings slot object, not to the output slot.
                        timeSlot.IsAvailable = 0;
                        int techcount = 0;
                        List<string> tecIds = new List<string>();
                        //获取满足要求的技师
                        foreach (ReservationTechTimeDto ReservationTechTime in ReservationStaffSchedulingTimeList)
                        {
                            //匹配技师时，技师的开始操作时间小于等于选择时间的开始值，并且技师的结束操作时间大于等于选择时间的结束时间，这是其一
                            int techStartSecondTime = int.Parse(ReservationTechTime.StarHourTime.ToString() + (ReservationTechTime.StarMinuteTime < 10 ? "0" + ReservationTechTime.StarMinuteTime.ToString() : ReservationTechTime.StarMinuteTime.ToString()));
                            int techEndSecondTime = int.Parse(ReservationTechTime.EndHourTime.ToString() + (ReservationTechTime.EndMinuteTime < 10 ? "0" + ReservationTechTime.EndMinuteTime.ToString() : ReservationTechTime.EndMinuteTime.ToString()));
                            //技师的开始操作时间大于等于选择时间的开始值，并且技师的结束操作时间小于等于选择时间的结束时间，这是其二
                            if ((techStartSecondTime <= startSecondTime && techEndSecondTime >= endSecondTime) || (techStartSecondTime >= startSecondTime && techEndSecondTime <= endSecondTime))
                            {
                                // Each technician range that matches adds one to Available and
                                // adds its tecId to tecIdlist. GetReservationOrderTimeList later
                                // uses that list to count only those technicians' orders for this
                                // slot.
                                techcount = techcount + 1;
                                tecIds.Add(ReservationTechTime.tecId);
                            }
                        }
                        WeChatTimeSlot.Available = techcount;
                        WeChatTimeSlot.tecIdlist = tecIds;
                    }
                    //用户排班
                    else if (ReservationSettingsModel.IsStaffAppointment == 1)
                    {
                        // User scheduling uses the item's AvailableTimes as capacity, with 0
                        // turned into -1, which later steps read as unlimited.
                        WeChatTimeSlot.Available = ReservationItemModel.AvailableTimes == 0 ? -1 : ReservationItemModel.AvailableTimes;
                    }
                }
                else
                {
                    // Room mode, and the case with no item, give each open slot a capacity of 1.
                    WeChatTimeSlot.Available = 1;
                }

              
                //结果判断并赋值
                WeChatTimeSlot.IsAvailable = WeChatTimeSlot.Available > 0 || WeChatTimeSlot.Available == -1 ? 1 : 0;
                // A slot is open when Available is positive or -1. A closed slot has Available
                // forced to 0, so a team slot with no matching technician ends as 0 and closed.
                WeChatTimeSlot.Available = WeChatTimeSlot.IsAvailable == 1 ? WeChatTimeSlot.Available : 0;
                WeChatTimeSlotAndAvailable.Add(WeChatTimeSlot);
            }

            //获取订单时间表
            int Type = 0;
            // Room mode counts only orders of this item. Goods mode keeps all of the date's orders
            // and relies on each slot's tecIdlist to narrow them.
            int AvailableTimes = 0;
            if (ReservationItemModel != null)
            {
                if (ReservationItemModel.BillMode == 1)
                {
                    orderTechInfoList = orderTechInfoList.Where(m => m.ProjectID == ReservationItemModel.Id).ToList();
                }
                Type = ReservationItemModel.BillMode;
                AvailableTimes = ReservationItemModel.AvailableTimes;
            }
            
        
            // Overlapping orders reduce each open slot; AvailableTimes 0 is passed through so
            // user-scheduled goods slots can stay unlimited.
            WeChatTimeSlotAndAvailable = GetReservationOrderTimeList(orderTechInfoList, WeChatTimeSlotAndAvailable, Type, ReservationSettingsModel.IsStaffAppointment, AvailableTimes);


            //这一层判断的可有可无，根据最终返回的值做考量
            if (WeChatTimeSlotAndAvailable.Where(s => s.IsAvailable == 1).ToList().Count <= 0)
            {
                // When no slot is open at all, an empty list is returned instead of a list of
                // closed slots.
                WeChatTimeSlotAndAvailable = new List<WeChatTimeSlotAndAvailable>();
            }
            WeChatTimeSlotAndAvailableInfo.TimeSlotList = WeChatTimeSlotAndAvailable;
            return WeChatTimeSlotAndAvailableInfo;
        }

        /// <summary>
        /// 获取预约时间表分类的技师操作时间列表
        /// </summary>
        /// <param name="tecId"></param>
        /// <param name="weekday"></param>
        /// <param name="shopId"></param>
        /// <param name="itemId"></param>
        /// <param name="recdate"></param>
        /// <returns></returns>
        public List<ReservationTechTimeDto> GetReservationStaffSchedulingTimeList(string tecId, string weekday, string shopId, string itemId, long recdate, ReservationSettings setting)
        {
            // Returns one entry per merged working range of each technician on the shop's weekday
            // shift, each tagged with its tecId.
            List<ReservationTechTimeDto> ReservationTechTimeLsit = new List<ReservationTechTimeDto>();
            ReservationSchedulingShiftService _ReservationSchedulingShiftService = new ReservationSchedulingShiftService(_WorkContext);
            // The query below joins each scheduling group of the shop to the shift in the column
            // that GetWeek returns for the weekday, then to the group's staff. It keeps
            // technicians that are enabled (TechnicianState 1) and not deleted, and, when itemId
            // is given, whose Projects text contains the item id (MySQL locate). Quoted text
            // values pass through EscapeSql.
            ReservationSettingsService _ReservationSettingsService = new ReservationSettingsService(_WorkContext);
            //获取门店下面的分组下面的技师操作时间
            string StaffTimeSql = string.Format(@"select tbl.Id,tbl.ShopID,tbl.ShiftName,tbl.IsDelete,t.Id as tecId,tbl.TimeSlot  from (
                                             select s.*,d.StaffID from tbl_reservation_scheduling_group g
                                             left join tbl_reservation_scheduling_shift s
                                             ON g.{0}=s.Id
                                             LEFT JOIN tbl_reservation_staff_scheduling d ON d.GroupID=g.Id
                                             WHERE  g.ShopID='{1}' AND g.CompID={2}
                                             ) as tbl
                                             INNER join tbl_staff f on f.id =tbl.StaffID
                                             inner join tbl_reservation_technician t  on f.id =t.StaffID and t.IsDelete=0 {3} 
                                             where t.TechnicianState=1 ", _ReservationSchedulingShiftService.GetWeek(weekday), EscapeSql(shopId), _WorkContext.CompID, string.IsNullOrWhiteSpace(itemId) ? "" : " and locate('" + EscapeSql(itemId) + "',t.Projects) ");
            // A tecId narrows the result to one technician; without it, every qualifying
            // technician of the shop is returned.
            if (!string.IsNullOrWhiteSpace(tecId))
            {
                StaffTimeSql += " and t.Id='" + EscapeSql(tecId) + "'";
            }
            // Raw SQL runs on the read connection, so a shift saved moments earlier may only be
            // visible once the read side has it.
            List<ReservationSchedulingShiftDto> StaffTimeList = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<ReservationSchedulingShiftDto>(StaffTimeSql);

            ReservationOrderService _ReservationOrderService = new ReservationOrderService(_WorkContext);
            foreach (ReservationSchedulingShiftDto StaffTime in StaffTimeList)
            {
                ReservationSchedulingShiftHaveTimeDto ReservationSchedulingShift = new ReservationSchedulingShiftHaveTimeDto();
                ReservationSchedulingShift.Id = StaffTime.Id;
                ReservationSchedulingShift.ShopID = StaffTime.ShopID;
                ReservationSchedulingShift.ShiftName = StaffTime.ShiftName;
                ReservationSchedulingShift.IsDelete = StaffTime.IsDelete;
                ReservationSchedulingShift.aviList = new List<TimeSlotAndAvailable>();

                //用来合并时间---技师的操作时间【转换为时间范围】
                List<TimeSlotListDto> dtolist = new List<TimeSlotListDto>();
                // TimeSlot holds comma-separated half-hour indexes, expected in ascending order,
                // and runs of consecutive numbers are merged into start/end pairs. For 16,17,18,20
                // the pairs are 16–18 and 20–20.
                if (!string.IsNullOrWhiteSpace(StaffTime.TimeSlot))
                {
                    string[] x = StaffTime.TimeSlot.Split(',');
                    if (x.Length > 0)
                    {
                        TimeSlotListDto dto = new TimeSlotListDto();
                        for (int i = 0; i < x.Length; i++)
                        {
                            if (i == 0) //第一个数
                            {
                                dto.StarTimeSlot = x[i];
                                // A lone first value, or a first value not followed by its
                                // successor, closes a one-slot run at once.
                                if (x.Length == 1 || int.Parse(x[i]) + 1 != int.Parse(x[i + 1]))
                                {
                                    dto.EndTimeSlot = x[i];
                                    dtolist.Add(dto);
                                    dto = new TimeSlotListDto();
                                }
                            }
                            else if (i == x.Length - 1) //最后一个数
                            {
                                // The last value starts a new run when it does not follow its
                                // predecessor, and it always closes the run in progress.
                                if (int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))
                                {
                                    dto.StarTimeSlot = x[i];
                                }
                                dto.EndTimeSlot = x[i];
                                dtolist.Add(dto);
                            }
                            else//中间
                            {
                                if (int.Parse(x[i]) + 1 != int.Parse(x[i + 1]) && int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))//只有一个数
                                {
                                    dto = new TimeSlotListDto();
                                    dto.StarTimeSlot = x[i];
                                    dto.EndTimeSlot = x[i];
                                    dtolist.Add(dto);
                                    dto = new TimeSlotListDto();
                                }
                                else if (int.Parse(x[i]) + 1 != int.Parse(x[i + 1]))//后一个数不是下一个数
                                {
                                    dto.EndTimeSlot = x[i];
                                    dtolist.Add(dto);
                                    dto = new TimeSlotListDto();

                                }
                                else if (int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))//前一个数不是当前数-1
                                {
                                    dto = new TimeSlotListDto();
                                    dto.StarTimeSlot = x[i];
                                }
                            }
                        }
                    }
                }
                // Each run becomes a time range from the start of its first slot to the end of its
                // last. Run 16–18 gives 08:00-08:30 and 09:00-09:30, so the range is 08:00 to
                // 09:30.
                foreach (TimeSlotListDto dtoName in dtolist)
                {
                    ReservationTechTimeDto timeSlot = new ReservationTechTimeDto();
                    //转换为时间范围格式
                    string StarTimeSlot = GetConversionTime(dtoName.StarTimeSlot);
                    string EndTimeSlot = GetConversionTime(dtoName.EndTimeSlot);
                    if (!string.IsNullOrWhiteSpace(StarTimeSlot) && !string.IsNullOrWhiteSpace(EndTimeSlot))
                    {
                        string[] StarTime = StarTimeSlot.Split('-');
                        string[] EndTime = EndTimeSlot.Split('-');
                        if (StarTime.Length >= 2 && EndTime.Length >= 2)
                        {

                            string[] TimeStar = StarTime[0].Split(':');
                            string[] TimeEnd = EndTime[1].Split(':');

                            if (TimeStar.Length >= 2 && TimeEnd.Length >= 2)
                            {
                                // Parts are parsed as integers, so 08 becomes 8. An end hour of 0
                                // after a later start is read as 24, so a range ending at midnight
                                // still ends after it starts.
                                timeSlot.StarHourTime = TimeStar[0] == "00" ? 0 : int.Parse(TimeStar[0]);
                                timeSlot.StarMinuteTime = TimeStar[1] == "00" ? 0 : int.Parse(TimeStar[1]);
                                timeSlot.EndHourTime = TimeEnd[0] == "00" ? 0 : int.Parse(TimeEnd[0]);
                                timeSlot.EndMinuteTime = TimeEnd[1] == "00" ? 0 : int.Parse(TimeEnd[1]);
                                timeSlot.IsAvailable = 1;
                                timeSlot.Available = 1;
                                if (timeSlot.EndHourTime == 0 && timeSlot.StarHourTime > timeSlot.EndHourTime)
                                {
                                    timeSlot.EndHourTime = 24;
                                }
                                // The tecId is attached to each range, so one technician with a
                                // split shift yields several entries.
                                timeSlot.tecId = StaffTime.tecId;
                                ReservationTechTimeLsit.Add(timeSlot);
                            }

                        }
                    }
                }
            }
            return ReservationTechTimeLsit;
        }

        /// <summary>
        /// 获取预约时间表分类的预约时间列表
        /// </summary>
        /// <param name="ReservationItemModel"></param>
        /// <param name="ReservationSettingsModel"></param>
        /// <returns></returns>
        public List<ReservationSettingTimeDto> GetReservationSettingTimeList(ReservationItem ReservationItemModel, ReservationSettings ReservationSettingsModel, string weekday)
        {
            // Slot length defaults to 30 when no item is given. An item uses ServiceTimes in goods
            // mode and TimeInterval in room mode. A length of 0 or less gives an empty list.
            List<ReservationSettingTimeDto> ReservationSettingTimeList = new List<ReservationSettingTimeDto>();
            int ServiceTimes = 30;
            if (ReservationItemModel != null)
            {
              
                ServiceTimes = ReservationItemModel.BillMode ==0? ReservationItemModel.ServiceTimes : Convert.ToInt32(ReservationItemModel.TimeInterval);
            }
            if (ServiceTimes > 0)
            {
                // ReservationTime is JSON holding entries with Cycle, StartTime, EndTime and
                // IsEnable. The first entry with IsEnable 0 whose Cycle contains the weekday text
                // is used; if none matches, the list stays empty.
                List<ReservationTimeDto> ReservationTimeList = string.IsNullOrWhiteSpace(ReservationSettingsModel.ReservationTime) ? null : JsonConvert.DeserializeObject<List<ReservationTimeDto>>(ReservationSettingsModel.ReservationTime);
                if (ReservationTimeList != null && ReservationTimeList.Count > 0)
                {
                    ReservationTimeDto ReservationTime = ReservationTimeList.Where(s => s.IsEnable == 0 && s.Cycle.Contains(weekday)).FirstOrDefault();
                    if (ReservationTime != null)
                    {
                        // Minutes of "00", or a time with no minute part, count as 0. Other minute
                        // values are parsed.
                        string[] StarTime = ReservationTime.StartTime.Split(':');
                        int StarMinuteTime = 0;
                        if (StarTime.Length >= 2 && StarTime[1] != "00")
                        {
                            StarMinuteTime = int.Parse(StarTime[1]);
                        }
                        string[] EndTime = ReservationTime.EndTime.Split(':');
                        int EndMinuteTime = 0;
                        if (EndTime.Length >= 2 && EndTime[1] != "00")
                        {
                            EndMinuteTime = int.Parse(EndTime[1]);
                        }
                        //获取时间间隔 单位为分
                        int IntervalTime = 0;
                        // Minutes between start and end: 09:30 to 18:00 gives (18 − 9) × 60 − 30 +
                        // 0 = 510.
                        IntervalTime = (int.Parse(EndTime[0]) - (StarTime[0] == "00" ? 0 : int.Parse(StarTime[0]))) * 60 - StarMinuteTime + EndMinuteTime;
                        // Start hour and minute are parsed again here from the same split parts.
                        ReservationSettingTimeList = GetIntervalTimeList(int.Parse(StarTime[0]), int.Parse(StarTime[1]), IntervalTime, ServiceTimes, ReservationTime.IsEnable);
                    }
                }
            }
            return ReservationSettingTimeList;
        }

        /// <summary>
        /// Cuts IntervalTime minutes into IntervalTime / ServiceTimes back-to-back slots. Leftover
        /// minutes are dropped, so 170 minutes of 45-minute slots give 3 slots.
        /// </summary>
        private List<ReservationSettingTimeDto> GetIntervalTimeList(int StarHourTime, int StarMinuteTime, int IntervalTime, int ServiceTimes, int IsEnable)
        {
            List<ReservationSettingTimeDto> ReservationSettingTimelsit = new List<ReservationSettingTimeDto>();
            // With IsEnable 1 the result is a single entry with IsAvailable 0 and no times.
            if (IsEnable == 1)//不启用
            {
                ReservationSettingTimeDto ReservationSettingTime = new ReservationSettingTimeDto();
                ReservationSettingTime.IsAvailable = 0;
                ReservationSettingTimelsit.Add(ReservationSettingTime);
                return ReservationSettingTimelsit;
            }
            int length = 0;
            length = IntervalTime / ServiceTimes;
            // IntervalStaeMinuteTimeTemp adds up minutes from the original start hour. Each end is
            // computed as StarHourTime plus that running total, not from the previous slot's hour.
            int IntervalStaeMinuteTimeTemp = StarMinuteTime;//间隔时间：只含分钟
            int newStarHourTime = StarHourTime;
            int newStarMinuteTime = StarMinuteTime;
            for (int i = 0; i < length; i++)
            {
                ReservationSettingTimeDto ReservationSettingTime = new ReservationSettingTimeDto();
                ReservationSettingTime.StarHourTime = newStarHourTime;
                ReservationSettingTime.StarMinuteTime = newStarMinuteTime;
                // Worked example: start 9:00, 180 minutes, 45-minute slots. Ends are 9 + 45/60 →
                // 09:45, 9 + 90/60 → 10:30, then 11:15 and 12:00.
                if (ServiceTimes + IntervalStaeMinuteTimeTemp >= 60)
                {
                    ReservationSettingTime.EndHourTime = StarHourTime + (ServiceTimes + IntervalStaeMinuteTimeTemp) / 60;
                    ReservationSettingTime.EndMinuteTime = (ServiceTimes + IntervalStaeMinuteTimeTemp) % 60;
                }
                else
                {
                    ReservationSettingTime.EndHourTime = StarHourTime;
                    ReservationSettingTime.EndMinuteTime = ServiceTimes + IntervalStaeMinuteTimeTemp;
                }
                IntervalStaeMinuteTimeTemp = IntervalStaeMinuteTimeTemp + ServiceTimes;
                ReservationSettingTime.IsAvailable = 1;
                ReservationSettingTime.Available = 1;

                // The next slot starts where this one ended, so the slots are contiguous.
                newStarHourTime = ReservationSettingTime.EndHourTime;
                newStarMinuteTime = ReservationSettingTime.EndMinuteTime;

                ReservationSettingTimelsit.Add(ReservationSettingTime);
            }

            return ReservationSettingTimelsit;
        }


        /// <summary>
        /// 获取技师时间表
        /// </summary>
        /// <returns></returns>
        public ReservationTechnicianTimeDto GetReservationTechnicianTime(string weekday, string itemId, string starTime, string endTime, long recdate, int page, int rows, string key, out int total)
        {
            // Returns an item's price fields, the shop contact phone and a page of technicians who
            // can serve that item on the given date and time.
            ReservationTechnicianTimeDto info = new ReservationTechnicianTimeDto();
            ReservationItemService _ReservationItemService = new ReservationItemService(_WorkContext);
            ReservationItem ReservationItemModel = null;

            if (!string.IsNullOrWhiteSpace(itemId))
            {
                // The item is taken from the repository, limited to the current company and to
                // undeleted rows, and its goods supply the base price, images and unit.
                var item = _ReservationItemRepository.GetAll(true).Where(s => s.CompID == _WorkContext.CompID && s.IsDelete == 0 && s.Id == itemId).FirstOrDefault();
                GoodsInfoService _goodsInfoService = new GoodsInfoService(_WorkContext);
                GoodsInfo goodsInfo = _goodsInfoService.GetByID(item.GoodsID, false);
                info.Price = goodsInfo.Price;
                info.DepositType = item.DepositType;
                info.DepositAmount = item.DepositAmount;
                info.Images = goodsInfo.Images;
                info.MeasureUnit = goodsInfo.MeasureUnit;
                // For GoodsType 3, a found rule gives Price × TimeInterval / 60, and the deposit
                // amount replaces it only in that case. Without a rule, the goods price stays,
                // even when a deposit is set.
                if (goodsInfo.GoodsType == 3)
                {
                    GoodsTimeRule goodsTimeRule = null;
                    if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1)
                    {
                        goodsTimeRule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == this._WorkContext.ShopID);
                    }
                    if (goodsTimeRule == null)
                    {
                        goodsTimeRule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == goodsInfo.ShopID);
                    }
                  
                    if (goodsTimeRule != null)
                    {
                        //计算价格
                        decimal times = item.TimeInterval / 60;
                        info.Price = goodsTimeRule.Price * times;
                        if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                        {
                            info.Price = item.DepositAmount;
                        }
                    }
                }
                else
                {
                    // Other goods types take the current shop's GoodsShopSetting price when shop
                    // pricing is on, SellingPriceType is 1 and the goods belong to another shop,
                    // and then apply the deposit override.
                    if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && goodsInfo.SellingPriceType == 1 && goodsInfo.ShopID != this._WorkContext.ShopID)
                    {
                        GoodsShopSetting goodsShopSetting = _GoodsShopSettingRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShopID == this._WorkContext.ShopID);
                        if (goodsShopSetting != null)
                        {
                            info.Price = goodsShopSetting.Price;
                        }
                    }
                    if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                    {
                        info.Price = item.DepositAmount;
                    }
                }
                // Duration and name follow the item's mode: ServiceTimes and GoodsName in goods
                // mode, TimeInterval and RoomName otherwise.
                info.ServiceTimes = item.BillMode == 0?item.ServiceTimes:Convert.ToInt32(item.TimeInterval);
                info.ReservationName = item.BillMode == 0 ? item.GoodsName : item.RoomName;
                ReservationItemModel = item;
            }

            //根据店铺Id获取预约设置的
            ReservationSettingsService _ReservationSettingsService = new ReservationSettingsService(_WorkContext);
            // Settings and contact phone come from the context shop here, not from a shopId
            // argument.
            ReservationSettings ReservationSettingsModel = _ReservationSettingsService.FindInfoByShopID(_WorkContext.ShopID);
            ShopInfoService _ShopInfoService = new ShopInfoService(_WorkContext);
            ShopInfo shopInfo = _ShopInfoService.GetByID(_WorkContext.ShopID);
            info.LinkMobile = shopInfo.LinkMobile;
            List<RTechnicianDto> ReservationTechnicianList = new List<RTechnicianDto>();
            total = 0;
            // Without an item, no technician query runs: total stays 0 and the list is empty.
            if (ReservationItemModel != null)
            {
                ReservationTechnicianList = GetRTechnicianList(ReservationSettingsModel, recdate, page, rows, key, ReservationItemModel, starTime, endTime, weekday, out total);
            }

            info.ReservationTechnicianList = ReservationTechnicianList;
            return info;
        }

        /// <summary>
        /// 根据时间段和可用情况、已经下的订单情况得到新的时间段和可用情况
        /// </summary>
        /// <param name="ReservationOrder"></param>
        /// <param name="WeChatTimeSlotAndAvailable"></param>
        /// <param name="BillMode"></param>
        /// <param name="IsStaffAppointment"></param>
        /// <param name="AvailableTimes"></param>
        /// <param name="inputStarTime"></param>
        /// <param name="inputEndTime"></param>
        /// <returns></returns>
        public List<WeChatTimeSlotAndAvailable> GetReservationOrderTimeList(List<ReservationOrder> ReservationOrder, List<WeChatTimeSlotAndAvailable> WeChatTimeSlotAndAvailable, int BillMode, int IsStaffAppointment, int AvailableTimes, string inputStarTime = "",  string inputEndTime = "")
        {

            //默认选择时间的时间段
            if (!string.IsNullOrWhiteSpace(inputStarTime) && !string.IsNullOrWhiteSpace(inputEndTime))
            {
                // When both times are given, only the slot whose label equals start-end is kept.
                // Inputs 09:00 and 09:45 keep only 09:00-09:45, so the inputs must be zero-padded
                // like the labels.
                WeChatTimeSlotAndAvailable = WeChatTimeSlotAndAvailable.Where(s => s.TimeSlot == inputStarTime + "-" + inputEndTime).ToList();
            }
            // By default every order passed in is checked against each slot.
            List<ReservationOrder> orderlist = ReservationOrder;
            foreach (WeChatTimeSlotAndAvailable timeSlotAndAvailablItem in WeChatTimeSlotAndAvailable)
            {
                // Closed slots are left as they are and never reopened by later steps.
                if (timeSlotAndAvailablItem.IsAvailable == 0)
                {
                    continue;
                }
                // The label is turned back into HHmm integers: 09:00-09:45 gives 900 and 945.
                string[] startstr = timeSlotAndAvailablItem.TimeSlot.Split('-')[0].Split(':');
                string[] endstr = timeSlotAndAvailablItem.TimeSlot.Split('-')[1].Split(':');
                string startSr = startstr[0];
                string startSr1 = startstr[1];
                string endSr = endstr[0];
                string endSr1 = endstr[1];
                int startS = int.Parse(startSr + startSr1);
                int endS = int.Parse(endSr + endSr1);

                // Under team scheduling in goods mode, a slot with a technician list only counts
                // orders of those technicians.
                if (timeSlotAndAvailablItem.tecIdlist != null && timeSlotAndAvailablItem.tecIdlist.Count > 0&&BillMode == 0 && IsStaffAppointment == 0)
                {

                    orderlist = ReservationOrder.Where(s => timeSlotAndAvailablItem.tecIdlist.Contains(s.TecID)).ToList();
                }


               
                foreach (ReservationOrder OrderInfoItem in orderlist)
                {
                    // Orders without a TimeSlot cannot be placed and are ignored.
                    if (string.IsNullOrWhiteSpace(OrderInfoItem.TimeSlot))
                    {
                        continue;
                    }

                    string[] tempstartstr = OrderInfoItem.TimeSlot.Split('-')[0].Split(':');
                    string[] tempendstr = OrderInfoItem.TimeSlot.Split('-')[1].Split(':');
                    string tempstartSr = tempstartstr[0];
                    string tempstartSr1 = tempstartstr[1];
                    string tempendSr = tempendstr[0];
                    string tempendSr1 = tempendstr[1];

                    int tempstartS = int.Parse(tempstartSr + tempstartSr1);
                    int tempendS = int.Parse(tempendSr + tempendSr1);
                    // Overlap is half-open, so a slot and an order that only touch do not overlap:
                    // a slot of 900-945 and an order of 945-1030 give 945 < 945, which is false.
                    // In goods mode, an order without a technician under user scheduling, or with
                    // a technician under team scheduling, takes its CustomerNum; the result never
                    // drops below 0.
                    if (tempendS > startS && tempstartS < endS)
                    {
                        //判断是否需要技师
                        if (BillMode == 0 && string.IsNullOrWhiteSpace(OrderInfoItem.TecID) && IsStaffAppointment == 1)
                        {
                            //手动扣减预约人数
                            timeSlotAndAvailablItem.Available = timeSlotAndAvailablItem.Available - OrderInfoItem.CustomerNum > 0 ? timeSlotAndAvailablItem.Available - OrderInfoItem.CustomerNum : 0;

                        }
                        else if (BillMode == 0 && !string.IsNullOrWhiteSpace(OrderInfoItem.TecID) && IsStaffAppointment == 0)
                        {
                            //手动扣减预约人数
                            timeSlotAndAvailablItem.Available = timeSlotAndAvailablItem.Available - OrderInfoItem.CustomerNum > 0 ? timeSlotAndAvailablItem.Available - OrderInfoItem.CustomerNum : 0;
                        }
                        else
                        {
                            // Every other combination, room mode included, takes one unit per
                            // overlapping order whatever its CustomerNum, again stopping at 0.
                            timeSlotAndAvailablItem.Available = timeSlotAndAvailablItem.Available - 1 > 0 ? timeSlotAndAvailablItem.Available - 1 : 0;
                        }

                        // Unlimited capacity is -1, and the subtraction above turns it into 0. So
                        // for goods mode under user scheduling with AvailableTimes 0, the slot is
                        // set back to -1 and stays open: -1 − 2 = −3, clamped to 0, then reset to
                        // -1.
                        if (BillMode == 0 && AvailableTimes == 0 && IsStaffAppointment == 1 )
                        {
                            timeSlotAndAvailablItem.Available = -1;
                        }

                        //根据可用可用情况更改状态
                        timeSlotAndAvailablItem.IsAvailable = timeSlotAndAvailablItem.Available > 0 || timeSlotAndAvailablItem.Available == -1 ? 1 : 0;

                        //过滤已经选择的
                        if (!string.IsNullOrWhiteSpace(inputStarTime) && !string.IsNullOrWhiteSpace(inputEndTime))
                        {
                            // The chosen start and end are parsed to HHmm in the same way. A slot
                            // whose start and end both differ from them is marked open again.
                            string str = inputStarTime.Split(':')[0];
                            string str1 = inputStarTime.Split(':')[1];
                            string str2 = inputEndTime.Split(':')[0];
                            string str3 = inputEndTime.Split(':')[1];
                            int inputsSecondTime = int.Parse(str + str1);//选择时间的开始时间
                            int inputeSecondTime = int.Parse(str2 + str3);//选择时间的结束时间

                            if (startS != inputsSecondTime && endS != inputeSecondTime)
                            {
                                timeSlotAndAvailablItem.IsAvailable = 1;
                            }
                        }
                    }


                }

            }
            // The slots are changed in place; when the time filter was applied, the filtered list
            // is returned.
            return WeChatTimeSlotAndAvailable;
        }

        /// <summary>
        /// 获取预约项目详情
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public WeChatReservationItemDetail GetWeChatReservationItemDetail(string itemId)
        {

            // Reads the item joined to its goods for price, unit, goods type and pricing type, by
            // escaped id within the current company.
            string sql = string.Format("select t.*,g.Price,g.MeasureUnit,g.GoodsType,g.SellingPriceType from tbl_reservation_item t left join tbl_goods g on t.GoodsID = g.id where t.id='{0}' and t.CompID={1}", EscapeSql(itemId), _WorkContext.CompID);

            WeChatReservationItemDetail detail = new MySqlDapperRepository(_WorkContext.ReadConnectString).Single<WeChatReservationItemDetail>(sql);
            // The id is matched on the item table within the current company.
            if (detail == null)
            {
                // An id with no row in the current company returns null.
                return null;
            }
            // For GoodsType 3, the rule's StartPrice replaces the goods price when it is above 0
            // and StartMinMinutes is 0. Otherwise the joined goods Price stays.
            if (detail.GoodsType == 3)
            {
                GoodsTimeRule goodsTimeRule = null;
                if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && detail.SellingPriceType == 1)
                {
                    // The current shop's rule is tried first when shop pricing is on and
                    // SellingPriceType is 1; otherwise, or when none is found, the rule for the
                    // item's ShopID is used.
                    goodsTimeRule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == detail.GoodsID && p.ShopID == this._WorkContext.ShopID);
                }
                if (goodsTimeRule == null)
                {
                    goodsTimeRule = _GoodsTimeRuleRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == detail.GoodsID && p.ShopID == detail.ShopID);
                }
               
                if (goodsTimeRule != null && goodsTimeRule.StartPrice > 0 && goodsTimeRule.StartMinMinutes == 0)
                {
                    detail.Price = goodsTimeRule.StartPrice;
                }
            }
            return detail;
        }

        /// <summary>
        /// 分页数据
        /// 增加微商城小程序分类搜索功能，分类名称与项目匹配
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ReservationItemPageOutputDto> GetReservatiomItemByPagedByClassId(int page, int rows, out int total, string shopId, string ClassId, int BillMode, string key)
        {
            // Undeleted, active items of one shop and BillMode, joined within the same company to
            // goods, class and room. Price and OldPrice both start as the goods price.
            string sql = string.Format(@"select t.Id,t.ShopID,t.ClassID,c.ClassName,t.GoodsID,t.GoodsName,t.GoodsImg,t.UsedShopID,
                                         t.ServiceTimes,t.ServiceMode,g.Price,g.Price as OldPrice,t.AvailableTimes,t.Content,t.State,
										 r.RoomName,t.Sort,t.TimeInterval,t.MinAppointmentDuration,t.MaxAppointmentDuration,r.RegionID,
										 t.RoomId,t.BillMode,g.GoodsCode,g.MeasureUnit,g.GoodsType,g.SellingPriceType,t.DepositType,t.DepositAmount
                                         from tbl_reservation_item t left join tbl_goods g on t.GoodsID=g.Id and t.CompID=g.CompID 
                                         left join tbl_goods_class c on t.ClassID=c.ID and t.CompID=c.CompID 
                                         left join tbl_room r on t.RoomId=r.Id and t.CompID=r.CompID 
                                         where t.IsDelete=0 and t.state=0 and t.ShopID='{0}' and t.CompID={1} and t.BillMode={2}", EscapeSql(shopId), _WorkContext.CompID, BillMode);
            // Goods mode filters by a class or its direct children (ParentID), and the key matches
            // goods name or code by substring, or a secondary code exactly.
            if (BillMode == 0)
            {
                if (!string.IsNullOrWhiteSpace(ClassId))
                {
                    sql += " and (c.Id='" + EscapeSql(ClassId) + "' or c.ParentID='" + EscapeSql(ClassId) + "')";
                }
                if (!string.IsNullOrWhiteSpace(key))
                {
                    sql += " and (g.GoodsName like '%" + EscapeSql(key) + "%' or g.GoodsCode LIKE '%" + EscapeSql(key) + "%'";
                    // The secondary-code subquery is compared with =, so it must return at most
                    // one GoodsID for the statement to run.
                    sql += " or g.Id = (select GoodsID from tbl_goods_secondarycode where SecondaryCode = '" + EscapeSql(key) + "' and CompID = " + this._WorkContext.CompID.ToString() + "))";
                }
            }
            else
            {
                // Room mode reuses ClassId as the room's RegionID and matches the key against the
                // room name.
                if (!string.IsNullOrWhiteSpace(ClassId))
                {
                    sql += " and r.RegionID='" + EscapeSql(ClassId) + "'";
                }
                if (!string.IsNullOrWhiteSpace(key))
                    {
                        sql += " and r.RoomName LIKE '%" + EscapeSql(key) + "%'";
                    }
            }


            // Higher Sort values come first.
            sql = sql + " order by t.Sort desc";
            // The offset is (page − 1) × rows, with page 0 treated as the first page: page 3 with
            // rows 10 gives LIMIT 20,10.
            string limitStr = string.Format(" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // The ordered query is wrapped so that MySQL's SQL_CALC_FOUND_ROWS counts every
            // matching row. The second statement's FOUND_ROWS() returns that count, which GetPaged
            // reports as total.
            string sqlCount = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql + ") tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            var items = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<ReservationItemPageOutputDto>(sqlCount, out total);
            // With no rows, a new empty list is returned.
            if (items == null || !items.Any())
            {
                return new List<ReservationItemPageOutputDto>();
            }
            List<GoodsTimeRule> goodsTimeRules = null;
            // Time rules are loaded once, only for goods of GoodsType 3 on this page, so
            // goodsTimeRules is set whenever a row of that type exists.
            List<string> goodsIds = items.Where(p => p.GoodsType == 3).Select(p => p.GoodsID).ToList();
            if (goodsIds != null && goodsIds.Any())
            {
                goodsTimeRules = _GoodsTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.GoodsID), isUsedRW: true);
            }
            foreach (var item in items)
            {
                // GoodsType 3 rows use the rule Price × TimeInterval / 60 when a rule is found,
                // then the deposit override. Other rows keep the goods price unless the deposit
                // override applies.
                if (item.GoodsType == 3)
                {
                    GoodsTimeRule goodsTimeRule = null;
                    if (this._WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && item.SellingPriceType == 1)
                    {
                        goodsTimeRule = goodsTimeRules.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.ShopID == this._WorkContext.ShopID);
                    }
                    if (goodsTimeRule == null && goodsTimeRules != null && goodsTimeRules.Count > 0)
                    {
                        goodsTimeRule = goodsTimeRules.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.ShopID == item.ShopID);
                    }
                    if (goodsTimeRule != null)
                    {
                        //计算价格
                        decimal times = Convert.ToDecimal(item.TimeInterval) / 60;
                        item.Price = goodsTimeRule.Price * times;
                    }
                    if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                    {
                        item.Price = item.DepositAmount;
                    }
                }
                else if (item.DepositType == 1 && this._WorkContext.SoftModuleJson.Contains("consumption.advancepayment"))
                {
                    item.Price = item.DepositAmount;
                }
                else
                {
                    item.Price = item.Price;
                }
            }

            return items;
        }


        /// <summary>
        /// 获取预约首页信息
        /// </summary>
        /// <returns></returns>
        public WeChatReservationIndexInfo GetWeChatReservationIndexInfo(string ShopId, out string errorInfo)
        {
            // Landing data for a shop's booking page. Defaults are kept when the shop has no
            // settings.
            WeChatReservationIndexInfo weChatReservationIndexInfo = new WeChatReservationIndexInfo();
            errorInfo = string.Empty;
            ShopInfoService _shopInfoService = new ShopInfoService(_WorkContext);
            weChatReservationIndexInfo.shopInfo = _shopInfoService.GetByID(ShopId);
            weChatReservationIndexInfo.BillMode = 0;
            // BillMode is 1 when either the H5 or the app room-open-order module key is present,
            // and 0 otherwise.
            if (_WorkContext.SoftModuleJson.Contains("h5.cashier.roomopenorder") || _WorkContext.SoftModuleJson.Contains("app.cashier.roomopenorder"))
            {
                weChatReservationIndexInfo.BillMode = 1;
            }
            ReservationSettingsService _ReservationSettingsService = new ReservationSettingsService(_WorkContext);
            ReservationSettings ReservationSettingsModel = _ReservationSettingsService.FindInfoByShopID(ShopId);
            if (ReservationSettingsModel != null)
            {
                weChatReservationIndexInfo.TypesettingStyle = ReservationSettingsModel.TypesettingStyle;
                weChatReservationIndexInfo.IsStaffAppointment = ReservationSettingsModel.IsStaffAppointment;
                weChatReservationIndexInfo.ImageDomain = Luck.Garvetra.Core.Configs.AppSettingsValue("ImageDomain", "");
                // A blank StaffAppellation falls back to the fixed label in the code.
                weChatReservationIndexInfo.StaffAppellation = string.IsNullOrWhiteSpace(ReservationSettingsModel.StaffAppellation) ? "技师" : ReservationSettingsModel.StaffAppellation;
                weChatReservationIndexInfo.IsAllowNoProject = ReservationSettingsModel.IsAllowNoProject;
                weChatReservationIndexInfo.TimeInterval = ReservationSettingsModel.TimeInterval;
                weChatReservationIndexInfo.AvailableTimes = ReservationSettingsModel.AvailableTimes;
                weChatReservationIndexInfo.Banner = ReservationSettingsModel.Banner;
                weChatReservationIndexInfo.SoftModuleJson = this._WorkContext.SoftModuleJson;
            }
            return weChatReservationIndexInfo;
        }


        /// <summary>
        /// 判断当前日期是否可以预约
        /// </summary>
        /// <param name="NoReservationTime"></param>
        /// <param name="recdate"></param>
        /// <returns></returns>
        public bool CheckIsReservation(string NoReservationTime, long recdate)
        {
            // A blank setting means every date is open. Otherwise the JSON list is checked, and
            // any matching entry closes the date.
            if (string.IsNullOrWhiteSpace(NoReservationTime))
            {
                return true;
            }
            List<NoReservationTimeDto> NoReservationTimeList = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(NoReservationTime);
            foreach (NoReservationTimeDto NoReservationTimeDto in NoReservationTimeList)
            {
                if (NoReservationTimeDto.Type == 0)
                {
                    // Type 0 entries list days of the month, comma-separated without leading
                    // zeros. The day of the yyyyMMdd date is looked up in that list.
                    if (NoReservationTimeDto.NoBookingDate.Split(',').Contains((recdate % 100).ToString()))
                    {
                        return false;
                    }
                }
                else
                {
                    // For a Type 1 range, both ends are stored as dash-separated year, month and
                    // day. Their parts are joined into the same yyyyMMdd digits as recdate and
                    // compared inclusively, so month and day must be zero-padded for the digits to
                    // line up.
                    if ((long.Parse(NoReservationTimeDto.NoBookingSartTime.Split('-')[0] + NoReservationTimeDto.NoBookingSartTime.Split('-')[1] + NoReservationTimeDto.NoBookingSartTime.Split('-')[2]) <= recdate) && (recdate <= long.Parse(NoReservationTimeDto.NoBookingEndTime.Split('-')[0] + NoReservationTimeDto.NoBookingEndTime.Split('-')[1] + NoReservationTimeDto.NoBookingEndTime.Split('-')[2])))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 返回可用技师集合(在获取时间表及确认订单那确认金额，成功后确定技师，)
        /// </summary>
        /// <param name="ReservationSettingInfo"></param>
        /// <param name="recdate"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="key"></param>
        /// <param name="itemModel"></param>
        /// <param name="starTime"></param>
        /// <param name="endTime"></param>
        /// <param name="weekday"></param>
        /// <param name="total"></param>
        /// <param name="orderId"></param>
        public List<RTechnicianDto> GetRTechnicianList(ReservationSettings ReservationSettingInfo, long recdate, int page, int rows, string key, ReservationItem itemModel, string starTime, string endTime, string weekday, out int total, string orderId = "")
        {

            // Technicians who can take the item. With no date, this is only the item's linked,
            // scheduled technicians. With a date, it keeps only those with an open slot after
            // their shift and orders are checked, and sets each one's Available to the sum over
            // slots.
            List<RTechnicianDto> techniciaList = new List<RTechnicianDto>();
            //如果技师的时间不在原来的范围内，而现在匹配的预约单是存在的，那么预约就不成功（要么扣减人数，要么不匹配）
            string Sql = string.Empty;
            ReservationSchedulingShiftService _ReservationSchedulingShiftService = new ReservationSchedulingShiftService(_WorkContext);
            // The earliest bookable moment is now plus WithLeastAdvanceHour, as HHmm, used to
            // close past slots when recdate is not after that moment's date.
            DateTime dateTime = DateTime.Now.AddHours(ReservationSettingInfo.WithLeastAdvanceHour);

            int starTimeSet = int.Parse(dateTime.Hour.ToString() + (dateTime.Minute < 10 ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString()));
            // When no date is given, technicians are those linked, through Projects, to items of
            // the context shop (or only to this item), joined with staff scheduling, and no time
            // checks are made.
            if (recdate <= 0)
            {
                Sql = string.Format(@"select tbl.* from (select f.StaffID,f.NickName,f.TechnicianTitle,f.Avatar,f.Summary,f.Content,f.Id as tecId,c.ClassName,s.ClassID,s.StaffName from tbl_reservation_item t
                                      left join tbl_reservation_technician f on  locate(t.Id,f.Projects)
									  left join tbl_staff s on f.StaffID=s.Id
									  left join tbl_staff_class c on s.ClassID=c.Id
									  where t.ShopID='{0}' AND t.CompID={1} and f.TechnicianState=1 and f.IsDelete=0 {2}) as tbl
									inner join tbl_reservation_staff_scheduling as d 
									on tbl.StaffID=d.StaffID", _WorkContext.ShopID, _WorkContext.CompID,
                                                                                                                                                                                                                          itemModel != null ? " and t.Id='" + EscapeSql(itemModel.Id) + "' " : "");
                if (!string.IsNullOrWhiteSpace(key))
                {
                    // This text is added after the inner join's ON condition, so the name filter
                    // narrows that join.
                    Sql = Sql + " and tbl.NickName like '%" + EscapeSql(key) + "%'";
                }

                techniciaList = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<RTechnicianDto>(Sql);
            }
            else
            {
                // When a date is given, the query loads each enabled technician's weekday shift
                // TimeSlot for the context shop and keeps those linked to the item.
                Sql = string.Format(@"select tl.*,st.ClassName from (	select tbl.StaffID,t.NickName,t.TechnicianTitle,t.Avatar,t.Summary,t.Content,t.Id as tecId,tbl.TimeSlot,f.ClassID,f.StaffName from (
                                             select s.*,d.StaffID from tbl_reservation_scheduling_group g
                                             left join tbl_reservation_scheduling_shift s
                                             ON g.{0}=s.Id
                                             LEFT JOIN tbl_reservation_staff_scheduling d ON d.GroupID=g.Id
                                             WHERE  g.ShopID='{1}' AND g.CompID={2}
                                             ) as tbl
                                             INNER join tbl_staff f on f.id =tbl.StaffID
                                             inner join tbl_reservation_technician t  on f.id =t.StaffID and t.IsDelete=0
                                              where t.TechnicianState=1 {3}) as tl
										left join tbl_staff_class st on tl.ClassID=st.ID", _ReservationSchedulingShiftService.GetWeek(weekday), _WorkContext.ShopID, _WorkContext.CompID, itemModel != null ? "and locate('" + EscapeSql(itemModel.Id) + "',t.Projects)" : "");
                if (!string.IsNullOrWhiteSpace(key))
                {
                    // The name filter becomes a WHERE on the outer query, after the staff-class
                    // left join.
                    Sql = Sql + " where tl.NickName like '%" + EscapeSql(key) + "%'";
                }

                techniciaList = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<RTechnicianDto>(Sql);
                //查询当前门店的预约单
                ReservationOrderService _ReservationOrderService = new ReservationOrderService(_WorkContext);

                string projectid = "";
                // With projectid empty, isok is true and orders of every project on that date
                // count.
                bool isok = string.IsNullOrWhiteSpace(projectid);
                List<ReservationOrder> orderTechInfoList = _ReservationOrderService.GetAll().Where(m => m.ResDate == recdate && m.Status != 5 && m.Status != 6 && m.Status != 2 && m.ShopID == _WorkContext.ShopID && m.IsNoProject == 0 && (isok ? true : m.ProjectID == projectid)).ToList();
                List<string> orderTecIdList = new List<string>();
                orderTecIdList = techniciaList.Select(s => s.tecId).ToList();
                // Orders are narrowed to the listed technicians; when none are listed, nothing is
                // narrowed.
                if (orderTecIdList.Count > 0)
                {
                    //只保留技师的预约单，其他的排除
                    orderTechInfoList = orderTechInfoList.Where(m => orderTecIdList.Contains(m.TecID)).ToList();
                }
                // When an order is being edited, that order is left out so it does not take up its
                // own slot.
                if (!string.IsNullOrWhiteSpace(orderId))
                {
                    //只保留技师的预约单，其他的排除
                    orderTechInfoList = orderTechInfoList.Where(m => orderTecIdList.Contains(m.TecID) && m.Id != orderId).ToList(); //且修改的预约单是自己
                }

                //预约时间表
                List<ReservationSettingTimeDto> ReservationSettingTimeList = GetReservationSettingTimeList(itemModel, ReservationSettingInfo, weekday);


                //满足时间的技师集合
                List<string> tecIdList = new List<string>();

                // Each technician is checked on their own: their orders, their merged shift
                // ranges, then slot coverage and order deduction.
                foreach (var item in techniciaList)
                {
                    List<ReservationOrder> tempList = orderTechInfoList.Count > 0 ? orderTechInfoList.Where(s => s.TecID == item.tecId).ToList() : new List<ReservationOrder>();
                    //用来合并时间---技师的操作时间【转换为时间范围】
                    List<TimeSlotListDto> dtolist = new List<TimeSlotListDto>();
                    // The shift indexes are merged into runs in the same way as in
                    // GetReservationStaffSchedulingTimeList.
                    if (!string.IsNullOrWhiteSpace(item.TimeSlot))
                    {
                        string[] x = item.TimeSlot.Split(',');
                        if (x.Length > 0)
                        {
                            TimeSlotListDto dto = new TimeSlotListDto();
                            for (int i = 0; i < x.Length; i++)
                            {
                                if (i == 0) //第一个数
                                {
                                    dto.StarTimeSlot = x[i];
                                    if (x.Length == 1 || int.Parse(x[i]) + 1 != int.Parse(x[i + 1]))
                                    {
                                        dto.EndTimeSlot = x[i];
                                        dtolist.Add(dto);
                                        dto = new TimeSlotListDto();
                                    }
                                }
                                else if (i == x.Length - 1) //最后一个数
                                {
                                    if (int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))
                                    {
                                        dto.StarTimeSlot = x[i];
                                    }
                                    dto.EndTimeSlot = x[i];
                                    dtolist.Add(dto);
                                }
                                else//中间
                                {
                                    if (int.Parse(x[i]) + 1 != int.Parse(x[i + 1]) && int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))//只有一个数
                                    {
                                        dto = new TimeSlotListDto();
                                        dto.StarTimeSlot = x[i];

                                        dto.EndTimeSlot = x[i];

                                        dtolist.Add(dto);
                                        dto = new TimeSlotListDto();
                                    }
                                    else if (int.Parse(x[i]) + 1 != int.Parse(x[i + 1]))//后一个数不是下一个数
                                    {
                                        dto.EndTimeSlot = x[i];

                                        dtolist.Add(dto);
                                        dto = new TimeSlotListDto();

                                    }
                                    else if (int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))//前一个数不是当前数-1
                                    {
                                        dto = new TimeSlotListDto();
                                        dto.StarTimeSlot = x[i];
                                    }
                                }
                            }
                        }
                    }
                    bool existTechnician = false;//默认不匹配
                    List<ReservationSettingTimeDto> aviList = new List<ReservationSettingTimeDto>();
                    //班次的时间范围
                    foreach (TimeSlotListDto dtoName in dtolist)
                    {

                        // Each run becomes an hour and minute range from its first slot's start to
                        // its last slot's end, with an end hour of 0 read as 24.
                        string StarTimeSlot = GetConversionTime(dtoName.StarTimeSlot);
                        string EndTimeSlot = GetConversionTime(dtoName.EndTimeSlot);
                        string[] StarTime = StarTimeSlot.Split('-');
                        string[] EndTime = EndTimeSlot.Split('-');

                        string[] TimeStar = StarTime[0].Split(':');
                        string[] TimeEnd = EndTime[1].Split(':');


                        ReservationSettingTimeDto timeSlot = new ReservationSettingTimeDto();
                        timeSlot.StarHourTime = TimeStar[0] == "00" ? 0 : int.Parse(TimeStar[0]);
                        timeSlot.StarMinuteTime = TimeStar[1] == "00" ? 0 : int.Parse(TimeStar[1]);
                        timeSlot.EndHourTime = TimeEnd[0] == "00" ? 0 : int.Parse(TimeEnd[0]);
                        timeSlot.EndMinuteTime = TimeEnd[1] == "00" ? 0 : int.Parse(TimeEnd[1]);
                        timeSlot.IsAvailable = 1;
                        timeSlot.Available = 1;
                        if (timeSlot.EndHourTime == 0 && timeSlot.StarHourTime > timeSlot.EndHourTime)
                        {
                            timeSlot.EndHourTime = 24;
                        }
                        aviList.Add(timeSlot);
                    }

                    //以预约时间表的的效期基准，跟技师操作时间的判断
                    List<WeChatTimeSlotAndAvailable> WeChatTimeSlotAndAvailableLsit = new List<WeChatTimeSlotAndAvailable>();
                    foreach (ReservationSettingTimeDto timeslot in ReservationSettingTimeList)
                    {
                        WeChatTimeSlotAndAvailable timeSlotAndAvailable = new WeChatTimeSlotAndAvailable();
                        timeSlotAndAvailable.TimeSlot = (timeslot.StarHourTime < 10 ? "0" + timeslot.StarHourTime.ToString() : timeslot.StarHourTime.ToString()) + ":" + (timeslot.StarMinuteTime < 10 ? "0" + timeslot.StarMinuteTime.ToString() : timeslot.StarMinuteTime.ToString()) + "-" + (timeslot.EndHourTime < 10 ? "0" + timeslot.EndHourTime.ToString() : timeslot.EndHourTime.ToString()) + ":" + (timeslot.EndMinuteTime < 10 ? "0" + timeslot.EndMinuteTime.ToString() : timeslot.EndMinuteTime.ToString());
                        timeSlotAndAvailable.Available = 1;
                        int timeslotstarSecondTime = int.Parse(timeslot.StarHourTime.ToString() + (timeslot.StarMinuteTime < 10 ? "0" + timeslot.StarMinuteTime.ToString() : timeslot.StarMinuteTime.ToString()));
                        int timeslotendSecondTime = int.Parse(timeslot.EndHourTime.ToString() + (timeslot.EndMinuteTime < 10 ? "0" + timeslot.EndMinuteTime.ToString() : timeslot.EndMinuteTime.ToString()));

                        int aviCount = 0;
                        List<string> tecIds = new List<string>();

                        // Past slots close when they start before the earliest bookable time and
                        // recdate is on or before that moment's date.
                        if (timeslotstarSecondTime < starTimeSet && recdate <= long.Parse(dateTime.ToString("yyyyMMdd")))
                        {
                            timeSlotAndAvailable.IsAvailable = 0;
                            timeSlotAndAvailable.Available = 0;
                            WeChatTimeSlotAndAvailableLsit.Add(timeSlotAndAvailable);
                            continue;
                        }
                        // Only ranges that fully contain the slot count here. The team count in
                        // GetReservationItemIntervalTime also accepts ranges lying inside the
                        // slot.
                        foreach (ReservationSettingTimeDto temp in aviList)
                        {
                            int starTime1 = int.Parse(temp.StarHourTime.ToString() + (temp.StarMinuteTime < 10 ? "0" + temp.StarMinuteTime.ToString() : temp.StarMinuteTime.ToString()));
                            int endTime1 = int.Parse(temp.EndHourTime.ToString() + (temp.EndMinuteTime < 10 ? "0" + temp.EndMinuteTime.ToString() : temp.EndMinuteTime.ToString()));
                            //技师操作时间小于等于预约设置时间段窗口的开始值且结束时间大于等于窗口的结束时间
                            if (starTime1 <= timeslotstarSecondTime && endTime1 >= timeslotendSecondTime)
                            {
                                aviCount++;

                            }
                        }
                        // tecIdlist holds just this technician, so the order step counts this
                        // technician's orders only.
                        tecIds.Add(item.tecId);
                        timeSlotAndAvailable.Available = aviCount;
                        timeSlotAndAvailable.tecIdlist = tecIds;
                        timeSlotAndAvailable.IsAvailable = timeSlotAndAvailable.Available > 0 ? 1 : 0;
                        timeSlotAndAvailable.Available = timeSlotAndAvailable.IsAvailable == 1 ? timeSlotAndAvailable.Available : 0;
                        WeChatTimeSlotAndAvailableLsit.Add(timeSlotAndAvailable);

                    }
                    // itemModel is dereferenced here, so this branch expects an item. When
                    // starTime and endTime are given, only that slot is checked.
                    WeChatTimeSlotAndAvailableLsit = GetReservationOrderTimeList(tempList, WeChatTimeSlotAndAvailableLsit, itemModel.BillMode, ReservationSettingInfo.IsStaffAppointment, itemModel.AvailableTimes, starTime, endTime);

                    // A technician is kept when any slot stays open. Available becomes the sum
                    // over all slots, so two open slots of 1 give 2.
                    if (WeChatTimeSlotAndAvailableLsit.Where(s => s.IsAvailable == 1).ToList().Count > 0)
                    {
                        existTechnician = true;
                        item.Available = WeChatTimeSlotAndAvailableLsit.Sum(s => s.Available);
                    }
                    if (existTechnician)
                    {
                        tecIdList.Add(item.tecId);
                    }
                }
                //只留下满足条件的技师--最终技师集合
                techniciaList = techniciaList.Where(s => tecIdList.Contains(s.tecId)).ToList();
            }
            // Filtering happens before paging, so total counts every qualifying technician and the
            // page is cut in memory.
            total = techniciaList.Count();//总技师数量
            techniciaList = techniciaList.Skip((page - 1) * rows).Take(rows).ToList();
            return techniciaList;
        }


        /// <summary>
        /// 选择用的预约项目基础列表
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="BillMode"></param>
        /// <param name="errorInfo"></param>
        /// <returns></returns>
        public List<ReservationItemBaseList> ChooseBaseList(string shopId, string BillMode, out string errorInfo)
        {
            // Active items of the given shop, from the cached list.
            List<ReservationItem> list = this.GetAll(false).Where(m => m.State == 0 && m.State == 0 && m.ShopID == shopId).ToList();

            errorInfo = string.Empty;
            // A BillMode, when given, must parse as an integer and keeps only items of that mode.
            if (!string.IsNullOrWhiteSpace(BillMode))
            {
                list = list.Where(s => s.BillMode == int.Parse(BillMode)).ToList();
            }
            // The name shown is GoodsName when BillMode is blank or 0, and RoomName otherwise.
            return list.Select(p => new ReservationItemBaseList
            {
                Id = p.Id,
                GoodsName = string.IsNullOrWhiteSpace(BillMode) || int.Parse(BillMode) == 0 ? p.GoodsName : p.RoomName
            }).ToList();

        }

        /// <summary>
        /// 根据指定时间得到时间范围数组
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public string GetConversionTime(string x)
        {
            // Slot index x means x × 30 minutes after midnight, and the result is that half hour
            // as HH:mm-HH:mm. Index 17 gives 510 minutes, so 08:30-09:00.
            string sr = "";
            int starSr = Convert.ToInt32(x) * 30;

            TimeSpan ts = new TimeSpan(0, starSr, 0);
            if (ts.Hours < 10)
            {
                sr = "0" + ts.Hours.ToString() + ":";
            }
            else
            {
                sr = ts.Hours.ToString() + ":";
            }

            if (ts.Minutes < 10)
            {
                sr = sr + "0" + ts.Minutes.ToString();
            }
            else
            {
                sr = sr + ts.Minutes.ToString();
            }
            sr = sr + "-";
            // The end is the start plus 30 minutes. TimeSpan.Hours wraps at a full day, so for
            // index 47 the end hour reads 0.
            TimeSpan ts1 = new TimeSpan(0, starSr + 30, 0);

            if (ts1.Hours < 10)
            {
                // An end hour that wrapped below the start hour is written as 24, so index 47
                // gives 23:30-24:00.
                if (ts.Hours > ts1.Hours && ts1.Hours == 0)
                {
                    sr = sr + "24" + ":";
                }
                else
                {
                    sr = sr + "0" + ts1.Hours.ToString() + ":";
                }
            }
            else
            {
                sr = sr + ts1.Hours.ToString() + ":";
            }

            if (ts1.Minutes < 10)
            {
                sr = sr + "0" + ts1.Minutes.ToString();
            }
            else
            {
                sr = sr + ts1.Minutes.ToString();
            }

            return sr;
        }

        /// <summary>
        /// 预约时是否有同一技师的相同时段
        /// </summary>
        /// <param name="ReservationSettingInfo"></param>
        /// <param name="staffID"></param>
        /// <param name="tecId"></param>
        /// <returns></returns>
        public bool CheckIsReservation(ReservationSettings ReservationSettingInfo, string staffID, ReservationItem itemModel, string tecId)
        {

            // Returns true as soon as one day, from today through today plus WithMostAdvanceDays,
            // has an open slot for this technician. Days are tried in date order.
            bool flag = false;
            //预约时间设置策略：暂定以预约表的预约时间表为准，可以约的时间，因为prism项目没有工时表，所以跨天这个策略是不适用的
            List<ReservationTimeDto> ReservationTimeLsit = new List<ReservationTimeDto>();
            if (!string.IsNullOrWhiteSpace(ReservationSettingInfo.ReservationTime))
            {
                ReservationTimeLsit = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(ReservationSettingInfo.ReservationTime);
            }
            //预约设置的非预约时间表
            List<NoReservationTimeDto> NoReservationTimeList = new List<NoReservationTimeDto>();
            if (!string.IsNullOrWhiteSpace(ReservationSettingInfo.NoReservationTime))
            {
                NoReservationTimeList = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(ReservationSettingInfo.NoReservationTime);
            }

            //根据可提前预约天数及预约时间表得出可以预约的时间,当前时间，默认可提前预约的天数为当天
            DateTime dateTime = System.DateTime.Now;
            //获取可提前的天数，判断其中是否存在可预约的日期
            int i = ReservationSettingInfo.WithMostAdvanceDays + 1;
            // WithMostAdvanceDays 2 tries three days: today, tomorrow and the day after.
            for (int j = 0; j < i; j++)
            {

                //判断可预约时间段是否在"非预约时间"范围内，这样 每一个可预约的日期所产生的时间段都会进入时间计算的流程.得到新的循环内容
                DateTime appoinmentDate = dateTime.AddDays(j);
                // The English day name is used both for the shift column name and, through
                // GetCycle, for matching ReservationTime.
                string dayOfWeek = appoinmentDate.DayOfWeek.ToString();
                // A day is skipped when its day of the month is in a Type 0 comma-separated
                // closed-day list, or when it falls inside a Type 1 closed range, with both ends
                // included.
                if (NoReservationTimeList.Count > 0 && NoReservationTimeList.Where(s => (s.Type == 0 && s.NoBookingDate != null && s.NoBookingDate.Split(',').Contains(appoinmentDate.Day.ToString())) || (s.Type == 1 && !string.IsNullOrWhiteSpace(s.NoBookingSartTime) && Convert.ToDateTime(s.NoBookingSartTime) <= Convert.ToDateTime(appoinmentDate.ToShortDateString()) && !string.IsNullOrWhiteSpace(s.NoBookingEndTime) && Convert.ToDateTime(s.NoBookingEndTime) >= Convert.ToDateTime(appoinmentDate.ToShortDateString()))).ToList().Count > 0)
                {
                    continue;
                }
                // A day is skipped when any ReservationTime entry for its weekday is disabled, or
                // is enabled with equal start and end times.
                string weekday = GetCycle(dayOfWeek);
                if (ReservationTimeLsit.Count > 0 && ReservationTimeLsit.Where(s => s.Cycle.Contains(weekday) && (s.IsEnable == 1 || (s.IsEnable == 0 && s.StartTime == s.EndTime))).ToList().Count > 0)
                {
                    continue;
                }
                // The shift column name is the English day name followed by TSID. A staff member
                // with no shift for that day skips the day.
                string sql = string.Format(@"select h.* from tbl_reservation_staff_scheduling s
                                                 INNER join tbl_reservation_scheduling_group g on s.GroupID=g.Id
                                                 INNER join tbl_reservation_scheduling_shift h on g.{0}=h.Id
                                                 where s.StaffID='{1}';", dayOfWeek + "TSID", EscapeSql(staffID));
                ReservationSchedulingShift ReservationSchedulingShift = new MySqlDapperRepository(_WorkContext.ReadConnectString).Single<ReservationSchedulingShift>(sql);
                if (ReservationSchedulingShift == null)
                {
                    continue;
                }
                ReservationOrderService _ReservationOrderService = new ReservationOrderService(_WorkContext);
                // The date is encoded as yyyyMMdd to match ResDate. Only this technician's project
                // orders whose Status is not 2, 5 or 6 are counted.
                long resdate = long.Parse(appoinmentDate.ToString("yyyyMMdd"));
                //获取技师已经预约的预约单
                List<ReservationOrder> ReservationOrderTechInfoList = _ReservationOrderService.GetAll().Where(m => m.ResDate == resdate && m.Status != 5 && m.Status != 6 && m.Status != 2 && m.TecID == tecId && m.ShopID == _WorkContext.ShopID && m.IsNoProject == 0).ToList();

                //预约时间段
                List<ReservationSettingTimeDto> ReservationSettingTimeList = GetReservationSettingTimeList(itemModel, ReservationSettingInfo, weekday);
                //判断班次范围内所传技师的操作时间是否有空余时间，以预约设置的时间段为准
                if (CheckisEnblestaff(ReservationSchedulingShift.TimeSlot, ReservationSettingTimeList, ReservationOrderTechInfoList, itemModel, "", "", ReservationSettingInfo, resdate, tecId))
                {
                    // The first day with room ends the search at once.
                    flag = true;
                    return flag;
                }
            }
            return flag;
        }

        /// <summary>
        /// Maps English DayOfWeek names to the one-character weekday text matched against
        /// ReservationTime Cycle. Any other input gives an empty string.
        /// </summary>
        public string GetCycle(string weekday)
        {
            string week = "";
            switch (weekday)
            {
                case "Monday":
                    week = "一";
                    break;
                case "Tuesday":
                    week = "二";
                    break;
                case "Wednesday":
                    week = "三";
                    break;
                case "Thursday":
                    week = "四";
                    break;
                case "Friday":
                    week = "五";
                    break;
                case "Saturday":
                    week = "六";
                    break;
                case "Sunday":
                    week = "日";
                    break;
            }
            return week;
        }


        /// <summary>
        /// 计算该时间是否给下这个订单的人可以预约
        /// </summary>
        /// <param name="TimeSlot"></param>
        /// <param name="ReservationSettingTimeList"></param>
        /// <param name="orderTechInfoList"></param>
        /// <param name="itemModel"></param>
        /// <param name="starTime"></param>
        /// <param name="endTime"></param>
        /// <param name="ReservationSettingInfo"></param>
        /// <param name="recdate"></param>
        /// <param name="tecId"></param>
        /// <returns></returns>
        public bool CheckisEnblestaff(string TimeSlot, List<ReservationSettingTimeDto> ReservationSettingTimeList, List<ReservationOrder> orderTechInfoList, ReservationItem itemModel, string starTime, string endTime, ReservationSettings ReservationSettingInfo, long recdate, string tecId)
        {
            // Single-technician check for one day. It merges the shift TimeSlot into ranges,
            // closes past slots, counts full coverage of each settings slot, deducts orders, and
            // returns true when any slot stays open.
            bool flag = false;
            // The earliest bookable moment is now plus WithLeastAdvanceHour, turned into HHmm
            // inside the slot loop.
            DateTime dateTime = DateTime.Now.AddHours(ReservationSettingInfo.WithLeastAdvanceHour);
            List<TimeSlotListDto> dtolist = new List<TimeSlotListDto>();
            if (!string.IsNullOrWhiteSpace(TimeSlot))
            {
                // Consecutive half-hour indexes are merged into runs, as in
                // GetReservationStaffSchedulingTimeList.
                string[] x = TimeSlot.Split(',');
                if (x.Length > 0)
                {
                    TimeSlotListDto dto = new TimeSlotListDto();
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (i == 0) //第一个数
                        {
                            dto.StarTimeSlot = x[i];
                            if (x.Length == 1 || int.Parse(x[i]) + 1 != int.Parse(x[i + 1]))
                            {
                                dto.EndTimeSlot = x[i];
                                dtolist.Add(dto);
                                dto = new TimeSlotListDto();
                            }
                        }
                        else if (i == x.Length - 1) //最后一个数
                        {
                            if (int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))
                            {
                                dto.StarTimeSlot = x[i];
                            }
                            dto.EndTimeSlot = x[i];
                            dtolist.Add(dto);
                        }
                        else//中间
                        {
                            if (int.Parse(x[i]) + 1 != int.Parse(x[i + 1]) && int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))//只有一个数
                            {
                                dto = new TimeSlotListDto();
                                dto.StarTimeSlot = x[i];

                                dto.EndTimeSlot = x[i];

                                dtolist.Add(dto);
                                dto = new TimeSlotListDto();


                            }
                            else if (int.Parse(x[i]) + 1 != int.Parse(x[i + 1]))//后一个数不是下一个数
                            {
                                dto.EndTimeSlot = x[i];

                                dtolist.Add(dto);
                                dto = new TimeSlotListDto();

                            }
                            else if (int.Parse(x[i]) - 1 != int.Parse(x[i - 1]))//前一个数不是当前数-1
                            {
                                dto = new TimeSlotListDto();
                                dto.StarTimeSlot = x[i];
                            }
                        }
                    }
                }


            }
            List<ReservationSettingTimeDto> aviList = new List<ReservationSettingTimeDto>();
            //班次的时间范围
            foreach (TimeSlotListDto dtoName in dtolist)
            {

                // Each run becomes a range; an end hour of 0 after a later start becomes 24.
                string StarTimeSlot = GetConversionTime(dtoName.StarTimeSlot);
                string EndTimeSlot = GetConversionTime(dtoName.EndTimeSlot);
                string[] StarTime = StarTimeSlot.Split('-');
                string[] EndTime = EndTimeSlot.Split('-');

                string[] TimeStar = StarTime[0].Split(':');
                string[] TimeEnd = EndTime[1].Split(':');


                ReservationSettingTimeDto timeSlot = new ReservationSettingTimeDto();
                timeSlot.StarHourTime = TimeStar[0] == "00" ? 0 : int.Parse(TimeStar[0]);
                timeSlot.StarMinuteTime = TimeStar[1] == "00" ? 0 : int.Parse(TimeStar[1]);
                timeSlot.EndHourTime = TimeEnd[0] == "00" ? 0 : int.Parse(TimeEnd[0]);
                timeSlot.EndMinuteTime = TimeEnd[1] == "00" ? 0 : int.Parse(TimeEnd[1]);
                timeSlot.IsAvailable = 1;
                timeSlot.Available = 1;
                if (timeSlot.EndHourTime == 0 && timeSlot.StarHourTime > timeSlot.EndHourTime)
                {
                    timeSlot.EndHourTime = 24;
                }

                aviList.Add(timeSlot);
            }

            //以预约时间表的的效期基准，跟技师操作时间的判断
            List<WeChatTimeSlotAndAvailable> WeChatTimeSlotAndAvailableLsit = new List<WeChatTimeSlotAndAvailable>();
            foreach (ReservationSettingTimeDto timeslot in ReservationSettingTimeList)
            {
                WeChatTimeSlotAndAvailable timeSlotAndAvailable = new WeChatTimeSlotAndAvailable();

                timeSlotAndAvailable.TimeSlot = (timeslot.StarHourTime < 10 ? "0" + timeslot.StarHourTime.ToString() : timeslot.StarHourTime.ToString()) + ":" + (timeslot.StarMinuteTime < 10 ? "0" + timeslot.StarMinuteTime.ToString() : timeslot.StarMinuteTime.ToString()) + "-" + (timeslot.EndHourTime < 10 ? "0" + timeslot.EndHourTime.ToString() : timeslot.EndHourTime.ToString()) + ":" + (timeslot.EndMinuteTime < 10 ? "0" + timeslot.EndMinuteTime.ToString() : timeslot.EndMinuteTime.ToString());
                timeSlotAndAvailable.Available = 1;
                int timeslotstarSecondTime = int.Parse(timeslot.StarHourTime.ToString() + (timeslot.StarMinuteTime < 10 ? "0" + timeslot.StarMinuteTime.ToString() : timeslot.StarMinuteTime.ToString()));
                int timeslotendSecondTime = int.Parse(timeslot.EndHourTime.ToString() + (timeslot.EndMinuteTime < 10 ? "0" + timeslot.EndMinuteTime.ToString() : timeslot.EndMinuteTime.ToString()));

                int aviCount = 0;
                List<string> tecIds = new List<string>();

                int starSecondTime = int.Parse(dateTime.Hour.ToString() + (dateTime.Minute < 10 ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString()));

                // Past closure here compares recdate with today's date from DateTime.Now, while
                // the HHmm threshold still includes WithLeastAdvanceHour.
                if (timeslotstarSecondTime < starSecondTime)
                {
                    //如果是预约今日的
                    if (recdate <= long.Parse(System.DateTime.Now.ToString("yyyyMMdd")))
                    {
                        timeSlotAndAvailable.IsAvailable = 0;
                        timeSlotAndAvailable.Available = 0;
                        WeChatTimeSlotAndAvailableLsit.Add(timeSlotAndAvailable);
                        continue;
                    }
                }
                foreach (ReservationSettingTimeDto temp in aviList)
                {
                    int starTime1 = int.Parse(temp.StarHourTime.ToString() + (temp.StarMinuteTime < 10 ? "0" + temp.StarMinuteTime.ToString() : temp.StarMinuteTime.ToString()));
                    int endTime1 = int.Parse(temp.EndHourTime.ToString() + (temp.EndMinuteTime < 10 ? "0" + temp.EndMinuteTime.ToString() : temp.EndMinuteTime.ToString()));
                    //技师操作时间小于等于预约设置时间段窗口的开始值且结束时间大于等于窗口的结束时间
                    if (starTime1 <= timeslotstarSecondTime && endTime1 >= timeslotendSecondTime)
                    {
                        aviCount++;

                    }
                }
                tecIds.Add(tecId);
                timeSlotAndAvailable.Available = aviCount;
                timeSlotAndAvailable.tecIdlist = tecIds;
                timeSlotAndAvailable.IsAvailable = timeSlotAndAvailable.Available > 0 ? 1 : 0;
                timeSlotAndAvailable.Available = timeSlotAndAvailable.IsAvailable == 1 ? timeSlotAndAvailable.Available : 0;

                WeChatTimeSlotAndAvailableLsit.Add(timeSlotAndAvailable);

            }
            // itemModel supplies BillMode and AvailableTimes, so it must not be null. Empty
            // starTime and endTime mean every slot is checked.
            WeChatTimeSlotAndAvailableLsit = GetReservationOrderTimeList(orderTechInfoList, WeChatTimeSlotAndAvailableLsit, itemModel.BillMode, ReservationSettingInfo.IsStaffAppointment, itemModel.AvailableTimes, starTime, endTime);

            if (WeChatTimeSlotAndAvailableLsit.Where(s => s.IsAvailable == 1).ToList().Count > 0)
            {
                flag = true;
            }
            return flag;
        }



        /// <summary>
        /// 获取不挂项目的预约时间表
        /// </summary>
        /// <param name="weekday"></param>
        /// <param name="recdate"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public List<WeChatTimeSlotAndAvailable> GetNoProjectIntervalTime(string weekday, long recdate, string shopId)
        {
            // Time table for bookings without an item. Slots use the settings' TimeInterval, and
            // capacity comes from the settings' AvailableTimes.
            List<WeChatTimeSlotAndAvailable> WeChatTimeSlotAndAvailable = new List<WeChatTimeSlotAndAvailable>();
            ReservationSettingsService _ReservationSettingsService = new ReservationSettingsService(_WorkContext);
            ReservationSettings ReservationSettingsModel = _ReservationSettingsService.FindInfoByShopID(shopId);
            // Nothing is built unless no-project booking is allowed (IsAllowNoProject 1) and
            // TimeInterval is above 0; otherwise the list is empty.
            if (ReservationSettingsModel.IsAllowNoProject == 1 && ReservationSettingsModel.TimeInterval > 0)
            {
                // Slots are cut from the weekday's ReservationTime entry with TimeInterval as
                // their length.
                List<ReservationSettingTimeDto> ReservationSettingTimeList = GetNoProjectSettingTimeList(ReservationSettingsModel.TimeInterval, ReservationSettingsModel, weekday);

                DateTime dateTime = DateTime.Now.AddHours(ReservationSettingsModel.WithLeastAdvanceHour);
                int starTime = int.Parse(dateTime.Hour.ToString() + (dateTime.Minute < 10 ? "0" + dateTime.Minute.ToString() : dateTime.Minute.ToString()));
                // A closed date gives an empty list, even though the slots were already built.
                if (!CheckIsReservation(ReservationSettingsModel.NoReservationTime, recdate))
                {
                    return WeChatTimeSlotAndAvailable;
                }
                foreach (ReservationSettingTimeDto timeSlot in ReservationSettingTimeList)
                {
                    WeChatTimeSlotAndAvailable WeChatTimeSlot = new WeChatTimeSlotAndAvailable();
                    WeChatTimeSlot.TimeSlot = (timeSlot.StarHourTime < 10 ? "0" + timeSlot.StarHourTime.ToString() : timeSlot.StarHourTime.ToString()) + ":"
                                                    + (timeSlot.StarMinuteTime < 10 ? "0" + timeSlot.StarMinuteTime.ToString() : timeSlot.StarMinuteTime.ToString()) + "-"
                                                    + (timeSlot.EndHourTime < 10 ? "0" + timeSlot.EndHourTime.ToString() : timeSlot.EndHourTime.ToString()) + ":" + (timeSlot.EndMinuteTime < 10 ? "0" + timeSlot.EndMinuteTime.ToString() : timeSlot.EndMinuteTime.ToString());
                    WeChatTimeSlot.Available = 1;
                    int startSecondTime = int.Parse(timeSlot.StarHourTime.ToString() + (timeSlot.StarMinuteTime < 10 ? "0" + timeSlot.StarMinuteTime.ToString() : timeSlot.StarMinuteTime.ToString()));
                    int endSecondTime = int.Parse(timeSlot.EndHourTime.ToString() + (timeSlot.EndMinuteTime < 10 ? "0" + timeSlot.EndMinuteTime.ToString() : timeSlot.EndMinuteTime.ToString()));
                    // Slots starting before the earliest bookable time are closed when recdate is
                    // on or before that moment's date.
                    if (startSecondTime < starTime && recdate <= long.Parse(dateTime.ToString("yyyyMMdd")))
                    {
                        WeChatTimeSlot.IsAvailable = 0;
                        WeChatTimeSlot.Available = 0;
                        WeChatTimeSlotAndAvailable.Add(WeChatTimeSlot);
                        continue;
                    }
                    else
                    {
                        //不 限制可预约人数
                        if (ReservationSettingsModel.AvailableTimes == 0)
                        {
                            // AvailableTimes 0 means unlimited, stored as -1.
                            WeChatTimeSlot.Available = -1;
                        }
                        else
                        {
                            WeChatTimeSlot.Available = ReservationSettingsModel.AvailableTimes;
                        }

                        //结果判断并赋值
                        WeChatTimeSlot.IsAvailable = WeChatTimeSlot.Available > 0 || WeChatTimeSlot.Available == -1 ? 1 : 0;
                        // Open when Available is positive or -1; a closed slot ends with Available
                        // 0.
                        WeChatTimeSlot.Available = WeChatTimeSlot.IsAvailable == 1 ? WeChatTimeSlot.Available : 0;
                        WeChatTimeSlotAndAvailable.Add(WeChatTimeSlot);

                    }



                }
                //如果预约的人数是无限制的，那么不更改时间表的状态。直接返回
                if (ReservationSettingsModel.AvailableTimes == 0)
                {
                    // With unlimited capacity, orders are not counted and the slots are returned
                    // as built.
                    return WeChatTimeSlotAndAvailable;
                }
                //获取订单时间表
                ReservationOrderService _ReservationOrderService = new ReservationOrderService(_WorkContext);
                // Only no-project orders (IsNoProject 1) of this date and shop whose Status is not
                // 2, 5 or 6 reduce capacity.
                List<ReservationOrder> orderTechInfoList = _ReservationOrderService.GetAll().Where(m => m.ResDate == recdate && m.Status != 5 && m.Status != 6 && m.Status != 2 && m.ShopID == shopId && m.IsNoProject == 1).ToList();

                WeChatTimeSlotAndAvailable = GetNoProjectTimeList(orderTechInfoList, WeChatTimeSlotAndAvailable);
                //这一层判断的可有可无，根据最终返回的值做考量
                if (WeChatTimeSlotAndAvailable.Where(s => s.IsAvailable == 1).ToList().Count <= 0)
                {
                    // When every slot ends closed, an empty list is returned.
                    return WeChatTimeSlotAndAvailable = new List<WeChatTimeSlotAndAvailable>();
                }

            }
            return WeChatTimeSlotAndAvailable;
        }


        /// <summary>
        /// 获取不挂项目的预约时间段
        /// </summary>
        /// <param name="ServiceTimes"></param>
        /// <param name="ReservationSettingsModel"></param>
        /// <param name="weekday"></param>
        /// <returns></returns>
        public List<ReservationSettingTimeDto> GetNoProjectSettingTimeList(int ServiceTimes, ReservationSettings ReservationSettingsModel, string weekday)
        {
            // Same slot cutting as GetReservationSettingTimeList, but the slot length is passed in
            // rather than taken from an item.
            List<ReservationSettingTimeDto> ReservationSettingTimeList = new List<ReservationSettingTimeDto>();
            if (ServiceTimes > 0)
            {
                List<ReservationTimeDto> ReservationTimeList = string.IsNullOrWhiteSpace(ReservationSettingsModel.ReservationTime) ? null : JsonConvert.DeserializeObject<List<ReservationTimeDto>>(ReservationSettingsModel.ReservationTime);
                if (ReservationTimeList != null && ReservationTimeList.Count > 0)
                {
                    ReservationTimeDto ReservationTime = ReservationTimeList.Where(s => s.IsEnable == 0 && s.Cycle.Contains(weekday)).FirstOrDefault();
                    if (ReservationTime != null)
                    {
                        string[] StarTime = ReservationTime.StartTime.Split(':');
                        int StarMinuteTime = 0;
                        if (StarTime.Length >= 2 && StarTime[1] != "00")
                        {
                            StarMinuteTime = int.Parse(StarTime[1]);
                        }
                        string[] EndTime = ReservationTime.EndTime.Split(':');
                        int EndMinuteTime = 0;
                        if (EndTime.Length >= 2 && EndTime[1] != "00")
                        {
                            EndMinuteTime = int.Parse(EndTime[1]);
                        }

                        int IntervalTime = 0;
                        // Minutes between start and end of the weekday entry: 10:00 to 12:30 gives
                        // (12 − 10) × 60 − 0 + 30 = 150.
                        IntervalTime = (int.Parse(EndTime[0]) - (StarTime[0] == "00" ? 0 : int.Parse(StarTime[0]))) * 60 - StarMinuteTime + EndMinuteTime;
                        ReservationSettingTimeList = GetIntervalTimeList(int.Parse(StarTime[0]), int.Parse(StarTime[1]), IntervalTime, ServiceTimes, ReservationTime.IsEnable);
                    }
                }
            }
            return ReservationSettingTimeList;
        }


        /// <summary>
        /// 不挂项目
        /// </summary>
        /// <param name="ReservationOrder"></param>
        /// <param name="WeChatTimeSlotAndAvailable"></param>
        /// <returns></returns>
        public List<WeChatTimeSlotAndAvailable> GetNoProjectTimeList(List<ReservationOrder> ReservationOrder, List<WeChatTimeSlotAndAvailable> WeChatTimeSlotAndAvailable)
        {
            // Subtracts each overlapping order's CustomerNum from a slot, stopping at 0. Available
            // 5 with orders of 2 and 4 goes to 3, then to 0, and the slot closes.
            List<ReservationOrder> orderlist = ReservationOrder;
            foreach (WeChatTimeSlotAndAvailable timeSlotAndAvailablItem in WeChatTimeSlotAndAvailable)
            {
                if (timeSlotAndAvailablItem.IsAvailable == 0)
                {
                    continue;
                }
                string[] startstr = timeSlotAndAvailablItem.TimeSlot.Split('-')[0].Split(':');
                string[] endstr = timeSlotAndAvailablItem.TimeSlot.Split('-')[1].Split(':');
                string startSr = startstr[0];
                string startSr1 = startstr[1];
                string endSr = endstr[0];
                string endSr1 = endstr[1];
                int startS = int.Parse(startSr + startSr1);
                int endS = int.Parse(endSr + endSr1);
                foreach (ReservationOrder OrderInfoItem in orderlist)
                {
                    if (string.IsNullOrWhiteSpace(OrderInfoItem.TimeSlot))
                    {
                        continue;
                    }
                    string[] tempstartstr = OrderInfoItem.TimeSlot.Split('-')[0].Split(':');
                    string[] tempendstr = OrderInfoItem.TimeSlot.Split('-')[1].Split(':');
                    string tempstartSr = tempstartstr[0];
                    string tempstartSr1 = tempstartstr[1];
                    string tempendSr = tempendstr[0];
                    string tempendSr1 = tempendstr[1];
                    int tempstartS = int.Parse(tempstartSr + tempstartSr1);
                    int tempendS = int.Parse(tempendSr + tempendSr1);
                    // Orders that only touch the slot's start or end do not count, because the
                    // overlap test uses strict comparisons.
                    if (tempendS > startS && tempstartS < endS)
                    {
                        timeSlotAndAvailablItem.Available = timeSlotAndAvailablItem.Available - OrderInfoItem.CustomerNum > 0 ? timeSlotAndAvailablItem.Available - OrderInfoItem.CustomerNum : 0;
                        //根据可用可用情况更改状态
                        timeSlotAndAvailablItem.IsAvailable = timeSlotAndAvailablItem.Available > 0 || timeSlotAndAvailablItem.Available == -1 ? 1 : 0;
                    }
                }
            }
            return WeChatTimeSlotAndAvailable;
        }


        /// <summary>
        /// 获取不挂项目表单默认参数
        /// </summary>
        /// <returns></returns>
        public ToResultJson FindNoProjectTimeLimitInfo()
        {
            // The settings are read with an empty shop id; with no row, or a row without an Id,
            // the method returns 250502.
            ReservationSettingsService _ReservationSettingsService = new ReservationSettingsService(_WorkContext);
            ReservationSettings ReservationSettingInfo = _ReservationSettingsService.FindInfoByShopID("");
            if (ReservationSettingInfo == null || string.IsNullOrWhiteSpace(ReservationSettingInfo.Id))
            {
                return new ToResultJson(0, "250502");
            }
            ReservationTimeLimitInfoOutDto dto = new ReservationTimeLimitInfoOutDto();
            // No-project booking must be allowed, otherwise 250510 is returned.
            if (ReservationSettingInfo.IsAllowNoProject == 0)
            {
                return new ToResultJson(0, "250510");
            }
            // The form defaults describe a goods-mode booking with no project, and the slot length
            // is the settings' TimeInterval.
            dto.MinAppointmentDuration = 0;
            dto.MaxAppointmentDuration = 0;
            dto.BillMode = 0;
            dto.ServiceMode = 0;
            dto.ServiceTimes = ReservationSettingInfo.TimeInterval;
            dto.ProjectName = "";
            dto.ProjectImg = "";
            dto.TecSchedulingInfo = new ReservationTecSchedulingGroupOutDto();
            dto.SettingsInfo = new ReservationSettingsInfoOutDto();
            dto.SettingsInfo.WithMostAdvanceDays = ReservationSettingInfo.WithMostAdvanceDays;
            dto.SettingsInfo.WithLeastAdvanceHour = ReservationSettingInfo.WithLeastAdvanceHour;
            dto.SettingsInfo.IsStaffAppointment = ReservationSettingInfo.IsStaffAppointment;
            dto.SettingsInfo.ReservationTimeList = new List<ReservationTimeDto>();
            dto.SettingsInfo.NoReservationTimeList = new List<NoReservationTimeDto>();
            if (!string.IsNullOrWhiteSpace(ReservationSettingInfo.ReservationTime))
            {
                dto.SettingsInfo.ReservationTimeList = JsonConvert.DeserializeObject<List<ReservationTimeDto>>(ReservationSettingInfo.ReservationTime);
            }
            if (!string.IsNullOrWhiteSpace(ReservationSettingInfo.NoReservationTime))
            {
                dto.SettingsInfo.NoReservationTimeList = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(ReservationSettingInfo.NoReservationTime);
            }
            dto.LinkMobile = "";
            // DefaultSelectDate starts as today and is moved forward to the first bookable day, or
            // cleared when there is none.
            DateTime now = DateTime.Now;
            DateTime date = now;
            dto.DefaultSelectDate = now.ToString("yyyy-MM-dd");
            if (!string.IsNullOrWhiteSpace(dto.DefaultSelectDate))
            {
                //计算最早预约日期
                if (ReservationSettingInfo.WithLeastAdvanceHour > 0)
                {
                    //如果最早预约条件的时间值比提前预约天数的最大值要大，不给设置默认值
                    if (now.AddHours(ReservationSettingInfo.WithLeastAdvanceHour).ToShortValue() > now.AddDays(ReservationSettingInfo.WithMostAdvanceDays).ToShortValue())
                    {
                        // If the earliest bookable moment already falls after the last bookable
                        // day, no default date is offered.
                        dto.DefaultSelectDate = "";
                    }
                    else
                    {
                        // Otherwise the search starts from now plus WithLeastAdvanceHour, which
                        // can land on a later day: at 20:00 with 30 hours it lands two days ahead
                        // at 02:00.
                        date = now.AddHours(ReservationSettingInfo.WithLeastAdvanceHour);
                        dto.DefaultSelectDate = now.AddHours(ReservationSettingInfo.WithLeastAdvanceHour).ToString("yyyy-MM-dd");
                    }
                }
                List<ReservationTimeDto> ReservationTimeList = string.IsNullOrWhiteSpace(ReservationSettingInfo.ReservationTime) ? null : JsonConvert.DeserializeObject<List<ReservationTimeDto>>(ReservationSettingInfo.ReservationTime);
                // When the schedule exists but every entry is disabled, no day can be booked and
                // the default is cleared.
                if (ReservationTimeList != null && !ReservationTimeList.Any(p => p.IsEnable == 0))
                {
                    dto.DefaultSelectDate = "";
                }
                List<NoReservationTimeDto> NoReservationTimeList = new List<NoReservationTimeDto>();
                if (!string.IsNullOrWhiteSpace(ReservationSettingInfo.NoReservationTime))
                {
                    NoReservationTimeList = JsonConvert.DeserializeObject<List<NoReservationTimeDto>>(ReservationSettingInfo.NoReservationTime);
                }
                // The search never goes past 365 days, and stops earlier when WithMostAdvanceDays
                // is smaller.
                DateTime maxDate = now.AddDays(365);
                if (ReservationSettingInfo.WithMostAdvanceDays < 365)
                {
                    maxDate = now.AddDays(ReservationSettingInfo.WithMostAdvanceDays);
                }
                bool flag = true;
                // Steps forward one day at a time until a day passes both the weekday and
                // closed-day checks, or the limit is passed.
                while (flag && !string.IsNullOrWhiteSpace(dto.DefaultSelectDate))
                {
                    //如果超限预约提前日期，就不必再验证，没有啥可预约日期了呗
                    if (date.ToShortValue() > maxDate.ToShortValue())
                    {
                        dto.DefaultSelectDate = "";
                        break;
                    }
                    // iWeek is indexed by DayOfWeek, where Sunday is 0. This label must equal an
                    // entry's Cycle exactly, while the slot builders use Contains.
                    string[] iWeek = new string[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
                    string week = iWeek[Convert.ToInt32(date.DayOfWeek)];
                    if (ReservationTimeList != null && ReservationTimeList.Any() && !ReservationTimeList.Any(p => p.IsEnable == 0 && p.Cycle == week))
                    {
                        date = date.AddDays(1);
                        continue;
                    }
                    if (NoReservationTimeList != null && NoReservationTimeList.Any())
                    {
                        bool flag1 = false;
                        foreach (var p in NoReservationTimeList)
                        {
                            // For Type 1 entries, both ends are inclusive: the start at 00:00:00
                            // and the end at 23:59:59, compared through ToShortValue. A date
                            // outside the range moves on to the next entry without checking
                            // NoBookingDate.
                            if (p.Type == 1)
                            {
                                if (string.IsNullOrWhiteSpace(p.NoBookingSartTime) || string.IsNullOrWhiteSpace(p.NoBookingEndTime))
                                {
                                    continue;
                                }
                                var StarTime = Convert.ToDateTime(p.NoBookingSartTime + " 00:00:00").ToShortValue();
                                var EndTime = Convert.ToDateTime(p.NoBookingEndTime + " 23:59:59").ToShortValue();
                                if (date.ToShortValue() < StarTime || date.ToShortValue() > EndTime)
                                {
                                    continue;
                                }
                                date = date.AddDays(1);
                                flag1 = true;
                                break;
                            }
                            // NoBookingDate lists days of the month without zero padding, matched
                            // against date.Day, so the 7th matches "7".
                            if (!string.IsNullOrWhiteSpace(p.NoBookingDate))
                            {
                                string day = date.Day.ToString();
                                if (p.NoBookingDate.Split(',').ToArray().Contains(day))
                                {
                                    date = date.AddDays(1);
                                    flag1 = true;
                                    break;
                                }
                            }
                        }
                        if (flag1)
                        {
                            continue;
                        }
                    }
                    // This day passed every check, so the loop ends with date as the default.
                    flag = false;
                }
                if (!string.IsNullOrWhiteSpace(dto.DefaultSelectDate))
                {
                    // The final date is formatted yyyy-MM-dd, unless an earlier step cleared the
                    // default.
                    dto.DefaultSelectDate = date.ToString("yyyy-MM-dd");
                }
            }
            return new ToResultJson(1, "000000", "", dto);
        }

        /// <summary>
        /// 转义拼接到SQL字符串中的值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Null stays null, which string.Format and concatenation insert as empty text.
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled first, then single quotes, for text placed inside single
            // quotes in the MySQL strings above: a\'b becomes a\\''b.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
