/*
 * Keeps each shop's fuel-grade records: it adds missing ones from the master grade list, lists and
 * pages them with names looked up from that list, edits price and on/off state, and returns a
 * grade's price. Reads go through one cached list per company, loaded from the repository on a
 * miss. Updates are staged through the repositories and saved by a single unit-of-work commit,
 * then the cache entry is removed so the next read reloads it. Turning a grade off also turns off
 * its nozzles in the same commit and clears the nozzle service's cache.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public class OilsGoodsService : ServiceBase
    {
        private readonly IOilsGoodsRepository _OilsGoodsRepository;

        private readonly IOilsGunRepository _OilsGunRepository;

        private readonly IOilsPriceChangeLogRepository _OilsPriceChangeLogRepository;

        /// <summary>
        /// All three repositories are built on the unit of work's write and read contexts, so the
        /// single _UnitOfWork.Commit in each method below saves what was staged through any of
        /// them.
        /// </summary>
        public OilsGoodsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _OilsGoodsRepository = new OilsGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OilsGunRepository = new OilsGunRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            _OilsPriceChangeLogRepository = new OilsPriceChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 油品同步
        /// </summary>
        public void OilsGoodSynchronization()
        {
            List<OilInfo> oilGoodList = new OilsService().GetOilGoodAll();
            // Reads this shop's records straight from the repository rather than from the company
            // cache, so the comparison sees the current stored rows.
            List<OilsGoods> oilsGoodsList = _OilsGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID, null, true).ToList();
            string name = string.Empty;
            var isCommit = false;
            foreach (var o1 in oilGoodList)
            {
                // Matches on OilGoodID only and never changes existing rows. For example, with
                // master grades A, B and C and a shop that already has B, records are created for
                // A and C, and name ends up "A,C".
                if (!oilsGoodsList.Where(p => p.OilGoodID == o1.Id).Any())
                {
                    isCommit = true;
                    var model=new OilsGoods();
                    model.Id = IdWorker.Current.nextId();
                    model.ShopID = _WorkContext.ShopID;
                    model.OilGoodID = o1.Id;
                    model.ClassID = o1.ClassID;
                    // New records start at price 0 and state 0. Update refuses to switch a grade
                    // on while its price is 0, so a price must be set first.
                    model.UnitPrice = 0;
                    // Class "3" gets cubic metres and every other class gets litres.
                    model.Unit =o1.ClassID == "3" ? "m³" : "升";
                    model.PurchasePrice = 0;
                    model.State = 0;
                    model.Create(_WorkContext.User);
                    _OilsGoodsRepository.Create(model);
                    if (string.IsNullOrEmpty(name))
                    {
                        name += o1.OilsName;
                    }
                    else 
                    {
                        name += "," + o1.OilsName;
                    }
                }
            }
            // When nothing is missing, there is no commit, no cache removal and no log entry.
            if (isCommit)
            {
                // The cache is cleared and the log written whether or not the commit succeeded;
                // the log records 1 or 0.
                int status = _UnitOfWork.Commit() ? 1 : 0;
                RemoveCacheList();
                CreateLog(null, null, ActionsType.Insert, I18n.T("油品管理"), string.Format("同步油品【{0}】", name), (byte)status);
            }
            

        }

        /// <summary>
        /// 列表数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="shopId"></param>
        /// <param name="classId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<OilsGoodsListDto> GetByPaged(int page, int rows, string shopId, string classId, out int total)
        {
            // Filters the cached company-wide list in memory.
            var items = GetAll().AsEnumerable();
            // The shop filter is a substring match, not equality.
            if (!string.IsNullOrEmpty(shopId))
                items = items.Where(p => p.ShopID.Contains(shopId));
            // "0" means all classes. Any other value, including null, filters by exact ClassID.
            if (classId != "0")
                items = items.Where(p => p.ClassID == classId);
            // The total is counted before the join below. Records whose ShopID has no entry in
            // shopList are counted but never appear on a page.
            total = items.Count();
            List<OilInfo> oilGoodList = new OilsService().GetOilGoodAll();
            List<OilsClassInfo> oilClassList = new OilsService().GetOilClassAll();
            List<ShopInfo> shopList = new ShopInfoService(_WorkContext).GetAll();
            // Inner-joins to the shop list, puts master shops first, then pages with a 1-based
            // page number: page 2 with 20 rows skips 20 and takes 20. Only IsMasterShop is sorted
            // on, so order within each group follows the join. Grade and class names come from the
            // master lists, or "" when there is no match.
            return items.Join(shopList, o => o.ShopID, s => s.Id, (o, s) => new { o.Id, o.OilGoodID, o.ClassID, o.State, o.UnitPrice, o.Unit, o.PurchasePrice, o.ShopID, s.ShopName, s.IsMasterShop }).OrderByDescending(p => p.IsMasterShop).Skip((page - 1) * rows).Take(rows).ToList().Select(p => new OilsGoodsListDto
            {
                Id = p.Id,
                OilGoodID = p.OilGoodID,
                OilGoodName = oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault().OilsName : "",
                ClassID = p.ClassID,
                OilClassName = oilClassList.Where(o => o.Id == p.ClassID).FirstOrDefault() != null ? oilClassList.Where(o => o.Id == p.ClassID).FirstOrDefault().ClassName : "",
                UnitPrice = p.UnitPrice,
                Unit = p.Unit,
                PurchasePrice = p.PurchasePrice,
                State = p.State,
                ShopName=p.ShopName,
            }).ToList();
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(OilsGoodsDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            // Switching a grade on with a zero price returns the same code as a missing record.
            if (inputDto.State == 1 && inputDto.UnitPrice == 0)
            {
                return new ToResultJson(StatusCodeTypes.Error, "290103");
            }
            var model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(StatusCodeTypes.Error, "290103");
            }
            // A record under a time-limited price change cannot be edited through this method at
            // all.
            if (model.IsTimeLimitPriceChange == 1) 
            {
                return new ToResultJson(StatusCodeTypes.Error, "290004");
            }
            // A price change adds a log row of ChangeType 3 with the old and new price. It is
            // staged before the update so one commit saves both. RulesID parses the record Id as a
            // long.
            if (model.UnitPrice != inputDto.UnitPrice) 
            {
                OilsPriceChangeLog oilsPriceChange = new OilsPriceChangeLog();
                oilsPriceChange.Id = IdWorker.Current.nextId().ToLong();
                oilsPriceChange.OilGoodID= model.OilGoodID;
                oilsPriceChange.RulesID= long.Parse(model.Id);
                oilsPriceChange.ChangeType = 3;
                oilsPriceChange.StartMoney = model.UnitPrice;
                oilsPriceChange.EndMoney = inputDto.UnitPrice;
                oilsPriceChange.Remark = _WorkContext.UserName;
                oilsPriceChange.CreateUid= _WorkContext.UID;
                oilsPriceChange.CreateTime = DateTime.Now.ToLongValue();
                oilsPriceChange.ShopID = _WorkContext.ShopID;
                oilsPriceChange.CompID = _WorkContext.CompID;
                _OilsPriceChangeLogRepository.Create(oilsPriceChange);
            }
            // The copy keeps the values from before the edit, so CreateLog can record before and
            // after.
            var entity = model.DeepCopyByReflect();
            // Copies the DTO's matching properties onto the record returned by GetByID.
            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            _OilsGoodsRepository.Update(model);
            // Disabling a grade also switches off every nozzle of the grade's shop that dispenses
            // it. Enabling it again never turns the nozzles back on.
            if (inputDto.State == 0) 
            {
                // Nozzles are selected by the edited record's own ShopID.
                var oilsGunList=_OilsGunRepository.Get(p=>p.CompID==_WorkContext.CompID&&p.ShopID==model.ShopID&&p.OilGoodID== model.OilGoodID, null, true).ToList();
                foreach (var gun in oilsGunList) 
                {
                    gun.State = 0;
                    _OilsGunRepository.Update(gun);
                }
            }
            // The log is written whatever the commit result. Caches are cleared only on success,
            // and the nozzle cache only when the grade was switched off.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(entity, model, ActionsType.Update, I18n.T("油品管理"), string.Format("修改油品【{0}】",model.Id), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                if (inputDto.State == 0) 
                {
                    new OilsGunService(_WorkContext).RemoveCacheList();
                }
                return new ToResultJson(StatusCodeTypes.Success, "000000");
            }
            else
            {
                return new ToResultJson(StatusCodeTypes.Error, "009902");
            }
        }


        /// <summary>
        /// 启停
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateOilGoodState(OilsGoodsStateDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            // Unlike Update, this method does not check for a zero price or a time-limited price
            // change.
            var model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(StatusCodeTypes.Error, "290103");
            }
            var entity = model.DeepCopyByReflect();
            model.State = inputDto.State;
            model.Modify(_WorkContext.User);
            _OilsGoodsRepository.Update(model);
            if (inputDto.State == 0)
            {
                // Nozzles are selected by the current context's ShopID, not by the record's
                // ShopID.
                var oilsGunList = _OilsGunRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.OilGoodID == model.OilGoodID, null, true).ToList();
                foreach (var gun in oilsGunList)
                {
                    gun.State = 0;
                    _OilsGunRepository.Update(gun);
                }
            }
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(entity, model, ActionsType.Update, I18n.T("油品管理"), string.Format("修改油品【{0}】", model.Id), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                if (inputDto.State == 0)
                {
                    new OilsGunService(_WorkContext).RemoveCacheList();
                }
                return new ToResultJson(StatusCodeTypes.Success, "000000");
            }
            else
            {
                return new ToResultJson(StatusCodeTypes.Error, "009902");
            }
        }

       

        /// <summary>
        /// 油品名称
        /// </summary>
        /// <returns></returns>
        public List<OilsGoodsSelectDto> GetOilsGoodsSelectList()
        {
            List<OilInfo> oilGoodList = new OilsService().GetOilGoodAll();
            // Only the current shop's grades are returned, sorted by OilGoodID as a string, so
            // "10" sorts before "9".
            return GetAll().AsEnumerable().Where(p=>p.ShopID==_WorkContext.ShopID).Select(p => new OilsGoodsSelectDto
            {
                OilGoodID = p.OilGoodID,
                OilGoodName = oilGoodList.Where(o=>o.Id==p.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault().OilsName : "",
                State=p.State,
            }).OrderBy(p=>p.OilGoodID).ToList();
        }

        /// <summary>
        /// 油品名称
        /// </summary>
        /// <returns></returns>
        public List<OilsGoodsSelect> GetOilsGoodsSelectListByShop(string shopId)
        {
            List<OilInfo> oilGoodList = new OilsService().GetOilGoodAll();
            // Works the same as the list above but for any shop, and it also returns the record's
            // own Id as OilID.
            return GetAll().AsEnumerable().Where(p => p.ShopID == shopId).Select(p => new OilsGoodsSelect
            {
                OilID=p.Id,
                OilGoodID = p.OilGoodID,
                OilGoodName = oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault().OilsName : "",
                State = p.State,
            }).OrderBy(p => p.OilGoodID).ToList();
        }

        /// <summary>
        /// 油品名称加类型
        /// </summary>
        /// <returns></returns>
        public List<OilsGoodsClassSelectDto> GetOilsGoodsClassSelectList()
        {
            List<OilInfo> oilGoodList = new OilsService().GetOilGoodAll();
            return GetAll().AsEnumerable().Where(p => p.ShopID == _WorkContext.ShopID).Select(p => new OilsGoodsClassSelectDto
            {
                OilGoodID = p.OilGoodID,
                OilGoodName = oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault().OilsName : "",
                State = p.State,
                ClassID=p.ClassID,
            }).OrderBy(p => p.OilGoodID).ToList();
        }

        /// <summary>
        /// 油品名称
        /// </summary>
        /// <returns></returns>
        public List<OilGoodsReportSelectDto> GetOilGoodsReportSelectList(string classId)
        {
            List<OilInfo> oilGoodList = new OilsService().GetOilGoodAll();
            var items = GetAll().AsEnumerable().Where(p => p.ShopID == _WorkContext.ShopID);
            // A null or blank classId means all classes, unlike GetByPaged, where "0" does.
            if (!string.IsNullOrWhiteSpace(classId))
            {
                items = items.Where(p=>p.ClassID== classId);
            }
            return items.Select(p => new OilGoodsReportSelectDto
            {
                OilGoodID = p.OilGoodID,
                OilGoodName = oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault().OilsName : "",
            }).OrderBy(p => p.OilGoodID).ToList();
        }

        /// <summary>
        /// 获取油品单价
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="oilGoodId"></param>
        /// <returns></returns>
        public ToResultJson FindOilsGoodsUnitPrice(string shopId, string oilGoodId)
        {
            decimal unitPrice = 0;
            decimal oilsSpecial = 0;
            // Find returns the first matching record or null. With no match, both values returned
            // are 0.
            var model = GetAll().Find(p => p.ShopID == shopId && p.OilGoodID == oilGoodId);
            if (model != null) 
            {
                unitPrice = model.UnitPrice;
                // oilsSpecial is filled only while a time-limited price change is active, and is 0
                // otherwise.
                if (model.IsTimeLimitPriceChange == 1)
                {
                    oilsSpecial = model.OilsSpecial;
                }
            }
            return new ToResultJson(StatusCodeTypes.Success, "000000","",new { unitPrice= unitPrice ,oilsSpecial = oilsSpecial });
        }

        public OilsGoods GetByID(string id)
        {       
            // Searches the cached list one item at a time and returns null when the id is absent.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        public List<OilsGoods> GetAll()
        {
            return GetCacheList();
        }

        public void RemoveCacheList()
        {
            // The key is the lowercased company code, e.g. "ABC" gives "abc:OilsGoods:All". There
            // is one entry for all shops of the company, so a change in any shop clears it for
            // every shop.
            LuckCache.CacheInstance.Remove(string.Format("{0}:OilsGoods:All", _WorkContext.CompCode.ToLower()));
        }

        private List<OilsGoods> GetCacheList()
        {
            // On a cache miss the loader GetList runs and its result is stored under the same key
            // that RemoveCacheList removes.
            return LuckCache.CacheInstance.Get<List<OilsGoods>>(string.Format("{0}:OilsGoods:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }

        private List<OilsGoods> GetList()
        {
            // Loads every shop's records for the company, filtered by CompID only.
            return _OilsGoodsRepository.Get(p => p.CompID == _WorkContext.CompID, null, false).ToList();
        }
    }
}
