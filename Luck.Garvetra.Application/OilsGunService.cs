/*
 * Keeps a company's fuel-gun records: each record has a number, the fuel good it dispenses, a
 * state and a shop. All reads go through one cached list per company, and the cache loads the
 * company's rows from the repository when it is missing. Writes change an entity, stage it in the
 * repository and commit the unit of work. They then write an operation log and, only after a
 * successful commit, drop the cache so that the next read reloads it. Listing methods join guns in
 * memory with shop data, per-shop fuel goods (price, class, state, level limits) and fuel names
 * from other services.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///油枪服务类
    /// </summary>
    public class OilsGunService : ServiceBase
    {
        /// <summary>
        /// Built over the unit of work's write and read contexts, so changes staged here are
        /// persisted only by _UnitOfWork.Commit in the same service.
        /// </summary>
        private readonly IOilsGunRepository _OilsGunRepository;

        public OilsGunService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _OilsGunRepository = new OilsGunRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 页面业务

        /// <summary>
        /// 获取油枪列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">每页行数</param>
        /// <param name="total">总数</param>
        /// <returns></returns>
        public List<OilsGunListDto> GetByPaged(int page, int rows, string shopId, out int total)
        {
            // Works on the cached, non-deleted guns as an in-memory sequence. The shop filter
            // below is a substring match on the shop id, not an equality test.
            var OilsGunInfo = GetAll().AsEnumerable();
            if (!string.IsNullOrEmpty(shopId))
            {
                OilsGunInfo = OilsGunInfo.Where(p => p.ShopID.Contains(shopId));
            }
            // The count is taken before the join with shop info below.
            total = OilsGunInfo.Count();
            var oilGoodList = new OilsService().GetOilGoodAll();//油品名称
            var shopOilGoodList = new OilsGoodsService(_WorkContext).GetAll();
            if (!string.IsNullOrEmpty(shopId))
            {
                shopOilGoodList = shopOilGoodList.Where(p => p.ShopID.Contains(shopId)).ToList();
            }
            // Only shops returned by ShopInfoService take part in the inner join, so a gun whose
            // shop is not in that list is left out of the page.
            List<ShopInfo> shopInfos = new ShopInfoService(_WorkContext).GetAll();//开启的门店列表
            // Materialised before ordering, so guns of a master shop come first and paging happens
            // in memory. For example, page 3 with 10 rows skips 20 items and takes items 21 to 30.
            return OilsGunInfo.Join(shopInfos, o => o.ShopID, s => s.Id, (o, s) => new { o.Id,o.OilGoodID, o.OilsGunNumber, o.State, o.ShopID, s.ShopName ,s.IsMasterShop}).ToList().OrderByDescending(p => p.IsMasterShop).Skip((page - 1) * rows).Take(rows).Select(p => new OilsGunListDto
            {
                Id = p.Id,
                OilsGunNumber = p.OilsGunNumber,
                OilGoodID = p.OilGoodID,
                OilGoodName = oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == p.OilGoodID).FirstOrDefault().OilsName : "",
                State = p.State,
                OilGoodState = shopOilGoodList.Where(o => o.OilGoodID == p.OilGoodID).FirstOrDefault() != null ? shopOilGoodList.Where(o => o.OilGoodID == p.OilGoodID).FirstOrDefault().State : 0,//油品状态以加油机为主，以油品启用禁用为辅(综合这两个状态),若加油机禁用则油品暂停
                ShopName = p.ShopName

            }).ToList();
        }

        /// <summary>
        /// 添加加油机
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(OilsGunDto inputDto)
        {
            ToResultJson toResult = new ToResultJson();
            // A gun number must be unique within the current shop among non-deleted guns. A
            // duplicate returns status 0 without touching the repository.
            if (GetAll().Where(p => p.OilsGunNumber == inputDto.OilsGunNumber && p.ShopID == _WorkContext.ShopID).Any())
            {
                return new ToResultJson(0, "290101");
            }
            var OilsGunInfo = new OilsGun();
            // ValueInjecter copies the DTO's properties that have matching names and types. The id
            // and shop are then overwritten, so a caller cannot choose either.
            OilsGunInfo.InjectFrom(inputDto);
            OilsGunInfo.Id = IdWorker.Current.nextId();
            OilsGunInfo.ShopID = _WorkContext.ShopID;
            OilsGunInfo.Create(_WorkContext.User);
            _OilsGunRepository.Create(OilsGunInfo);
            // Commit returns true on success, and that result is mapped to status 1 or 0.
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            //写入日志
            CreateLog(null, OilsGunInfo, ActionsType.Add, I18n.T("油枪管理"), string.Format("新增油枪【{0}】", OilsGunInfo.OilsGunNumber), Convert.ToByte(toResult.status));
            if (toResult.status == 1)
            {
                // The cache is cleared only on success, so a failed commit leaves the cached list
                // as it was.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更新油机
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(OilsGunDto inputDto)
        {
            var toResult = new ToResultJson();
            // Lookup goes through the cache and ignores deleted guns, so a deleted id reports not
            // found.
            var OilsGunInfo = GetByID(inputDto.Id);
            if (OilsGunInfo == null)
            {
                return new ToResultJson(0, "290102");
            }
            // The uniqueness check uses the gun's stored shop and excludes the gun itself, so
            // saving an unchanged number does not count as a duplicate.
            if (GetAll().Where(p => p.OilsGunNumber == inputDto.OilsGunNumber && p.ShopID == OilsGunInfo.ShopID && p.Id != inputDto.Id).Any())
            {
                return new ToResultJson(0, "290101");
            }
            // The copy is taken before the injection so the log receives both the before and after
            // images.
            var oldOilsGunInfo = OilsGunInfo.DeepCopyByReflect();
            OilsGunInfo.InjectFrom(inputDto);
            OilsGunInfo.Modify(_WorkContext.User);
            _OilsGunRepository.Update(OilsGunInfo);
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            //写入日志
            CreateLog(oldOilsGunInfo, OilsGunInfo, ActionsType.Update, I18n.T("油枪管理"), string.Format("修改油枪【{0}】", OilsGunInfo.OilsGunNumber), Convert.ToByte(toResult.status));
            if (toResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateOilsGunState(OilsGunStateDto inputDto)
        {
            var toResult = new ToResultJson();
            // Same flow as Update, but without a number-uniqueness check. Only the properties
            // present on the state DTO are injected.
            var OilsGunInfo = GetByID(inputDto.Id);
            if (OilsGunInfo == null)
            {
                return new ToResultJson(0, "290102");
            }
            var oldOilsGunInfo = OilsGunInfo.DeepCopyByReflect();
            OilsGunInfo.InjectFrom(inputDto);
            OilsGunInfo.Modify(_WorkContext.User);
            _OilsGunRepository.Update(OilsGunInfo);
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            //写入日志
            CreateLog(oldOilsGunInfo, OilsGunInfo, ActionsType.Update, I18n.T("油枪管理"), string.Format("修改油枪【{0}】", OilsGunInfo.OilsGunNumber), Convert.ToByte(toResult.status));
            if (toResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除加油机
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var toResult = new ToResultJson();
            var OilsGunInfo = GetByID(id);
            if (OilsGunInfo == null)
            {
                return new ToResultJson(0, "290102");
            }
            // The gun is marked removed and stored with Update; no repository delete is called.
            OilsGunInfo.Remove(_WorkContext.User);
            _OilsGunRepository.Update(OilsGunInfo);
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            //写入日志
            CreateLog(null, OilsGunInfo, ActionsType.Remove, I18n.T("油枪管理"), "", Convert.ToByte(toResult.status));
            if (toResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取油枪列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<OilsGunOrderList> GetOilsGunOrderList(int page,int rows, string classId, out int total)
        {
            total = 0;
            // Only enabled guns (State 1) of the current shop are used, matched by substring on
            // the shop id.
            var OilsGunInfo =GetAll().Where(p => p.ShopID.Contains(_WorkContext.ShopID) && p.State == 1).AsEnumerable();//取启用
            //获取门店可用的油品
            var oilClassList = new OilsClassService(_WorkContext).GetAll();
            var shopOilGoodList = new OilsGoodsService(_WorkContext).GetAll().Where(p => p.ShopID == _WorkContext.ShopID).ToList();
            var oilGoodList = new OilsService().GetOilGoodAll();
            // With a class id, the shop goods are narrowed to that class (substring match on
            // ClassID) and guns are limited to those goods. The goods list that is narrowed here
            // is also used for the lookups in the loop.
            if (!string.IsNullOrEmpty(classId))
            {
                shopOilGoodList = shopOilGoodList.Where(p => p.ClassID.Contains(classId)).ToList();
                var oilIds = shopOilGoodList.Select(p => p.OilGoodID).ToArray();
                OilsGunInfo = OilsGunInfo.Where(p => oilIds.Contains(p.OilGoodID));
            }
            // The total counts guns before the loop below drops those without a shop good, so a
            // page can hold fewer rows than the total suggests.
            total = OilsGunInfo.Count();
            // Newest guns first, paged in memory: page 1 with 5 rows takes the first five after
            // sorting by creation time.
            var list = OilsGunInfo.ToList().OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows);
            List<OilsGunOrderList> OilsGunList = new List<OilsGunOrderList>();

            foreach (var item in list)
            {

                // A gun whose fuel has no row for the shop is skipped, since it has no price to
                // list.
                var OilsGoodInfo = shopOilGoodList.Where(o => o.OilGoodID == item.OilGoodID).FirstOrDefault();
                if (OilsGoodInfo == null)
                {
                    continue;
                }
                var OilsGun = new OilsGunOrderList();
                OilsGun.Id = item.Id;
                OilsGun.OilsGunNumber = item.OilsGunNumber;
                OilsGun.OilGoodID = item.OilGoodID;
                OilsGun.OilGoodName = oilGoodList.Where(o => o.Id == item.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == item.OilGoodID).FirstOrDefault().OilsName : "";
                OilsGun.OilGoodClassID = OilsGoodInfo.ClassID;
                OilsGun.UnitPrice = OilsGoodInfo.UnitPrice;
                // A flag of 1 replaces the regular unit price with the special price.
                if (OilsGoodInfo.IsTimeLimitPriceChange == 1)
                {
                    OilsGun.UnitPrice = OilsGoodInfo.OilsSpecial;
                }
                OilsGun.Unit = OilsGoodInfo.Unit;
                // The level id is read from the full class list, not only classes filtered by a
                // member level.
                OilsGun.LevelID = GetOilClassLevel(shopOilGoodList, oilClassList, item.OilGoodID);
                OilsGunList.Add(OilsGun);
            }
            return OilsGunList;
        }

        /// <summary>
        /// 获取油品限制的等级
        /// </summary>
        /// <param name="shopOilGoodList"></param>
        /// <param name="oilClassList"></param>
        /// <param name="oilId"></param>
        /// <returns></returns>
        public string GetOilClassLevel(List<OilsGoods> shopOilGoodList, List<OilsClass> oilClassList, string oilId)
        {
            // Returns an empty string when the fuel good is not stocked by the given list, when
            // its class is not found, or when the class has no limit level.
            string levelId = string.Empty;
            //根据油机查油品表
            var oilInfo = shopOilGoodList.FirstOrDefault(p => p.OilGoodID == oilId);
            if (oilInfo != null)
            {
                var oilClass = oilInfo.ClassID;
                //根据油品查品类
                var oilClassInfo = oilClassList.FirstOrDefault(p => p.ClassID == oilClass);
                if (oilClassInfo != null)
                {
                    //品类表获取等级
                    levelId = !string.IsNullOrEmpty(oilClassInfo.LimitLevel) ? oilClassInfo.LimitLevel : "";
                }
            }
            return levelId;
        }

        /// <summary>
        /// 获取会员能购买到的油
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns></returns>
        public List<OilsGunOrderList> GetMemOilsGunOrderList(string levelId)
        {
            var OilsGunInfo = GetAll().Where(p => p.ShopID.Contains(_WorkContext.ShopID) && p.State == 1).AsEnumerable();
            //获取门店会员等级
            var oilClassList = new List<OilsClass>();
            // With a level, a class qualifies when its limit way is 1 and it has no limit level,
            // or when its limit way is 2 and its limit level contains the level id as a substring.
            // Without a level, every class qualifies.
            if (!string.IsNullOrEmpty(levelId))
            {
                oilClassList = new OilsClassService(_WorkContext).GetAll().Where(p => (p.LimitLevelWay == 1 && string.IsNullOrEmpty(p.LimitLevel)) || (p.LimitLevelWay == 2 && p.LimitLevel != null && p.LimitLevel.Contains(levelId))).ToList();
            }
            else
            {
                //散客
                oilClassList = new OilsClassService(_WorkContext).GetAll();
            }
            string[] oilClassIds = oilClassList.Select(p => p.ClassID).ToArray();
            // Only the current shop's goods with a unit price above zero are offered.
            var shopOilGoodList = new OilsGoodsService(_WorkContext).GetAll().Where(p => p.ShopID == _WorkContext.ShopID && p.UnitPrice > 0).ToList();
            var oilGoodList = new OilsService().GetOilGoodAll();
            shopOilGoodList = shopOilGoodList.Where(p => oilClassIds.Contains(p.ClassID)).ToList();
            var oilIds = shopOilGoodList.Select(p => p.OilGoodID).ToArray();
            // Guns are kept only if their fuel good survived the class and price filters.
            var list = OilsGunInfo.Where(p => oilIds.Contains(p.OilGoodID)).ToList().OrderByDescending(p => p.CreateTime);
            List<OilsGunOrderList> OilsGunList = new List<OilsGunOrderList>();

            foreach (var item in list)
            {

                // Every gun here passed the oilIds filter, so a matching shop good exists and is
                // not re-checked before use.
                var OilsGoodInfo = shopOilGoodList.Where(o => o.OilGoodID == item.OilGoodID).FirstOrDefault();
                var OilsGun = new OilsGunOrderList();
                OilsGun.Id = item.Id;
                OilsGun.OilsGunNumber = item.OilsGunNumber;
                OilsGun.OilGoodID = item.OilGoodID;
                OilsGun.OilGoodName = oilGoodList.Where(o => o.Id == item.OilGoodID).FirstOrDefault() != null ? oilGoodList.Where(o => o.Id == item.OilGoodID).FirstOrDefault().OilsName : "";
                OilsGun.OilGoodClassID = OilsGoodInfo.ClassID;
                OilsGun.UnitPrice = OilsGoodInfo.UnitPrice;
                if (OilsGoodInfo.IsTimeLimitPriceChange == 1)
                {
                    OilsGun.UnitPrice = OilsGoodInfo.OilsSpecial;
                }
                OilsGun.Unit = OilsGoodInfo.Unit;
                // Unlike the paged order list, no level id is set on these rows.
                OilsGunList.Add(OilsGun);
            }
            return OilsGunList;
        }

        /// <summary>
        /// 获取加油机以及油品信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OilsGunGoodDto GetOilsGunGoodInfo(string id)
        {
            // When the id is not found among non-deleted guns, an empty DTO is returned instead of
            // null.
            var OilsGunGoodDto = new OilsGunGoodDto();
            var oilsInfo = GetAll().FirstOrDefault(p => p.Id == id);
            if (oilsInfo!=null)
            {
                // The goods are matched to the gun's shop by substring on the shop id.
                var shopOilGoodList = new OilsGoodsService(_WorkContext).GetAll().Where(p => p.ShopID .Contains(oilsInfo.ShopID)).ToList();
                OilsGunGoodDto = new OilsGunGoodDto
                {
                    Id = oilsInfo.Id,
                    OilsGunNumber = oilsInfo.OilsGunNumber,
                    OilGoodID = oilsInfo.OilGoodID,
                    State = oilsInfo.State,
                    OilGoodState = shopOilGoodList.Where(p => p.OilGoodID == oilsInfo.OilGoodID).FirstOrDefault() != null ? shopOilGoodList.Where(p => p.OilGoodID == oilsInfo.OilGoodID).FirstOrDefault().State : 0,//油品状态以加油机为主，以油品启用禁用为辅(综合这两个状态),若加油机禁用则油品暂停
                };
            }
            return OilsGunGoodDto;
        }

        /// <summary>
        /// 获取油枪下拉列表
        /// </summary>
        /// <param name="oilGoodId">油品Id</param>
        /// <returns></returns>
        public List<OilGunReportSelectDto> GetOilGunReportSelectList(string oilGoodId,string shopId,string classId)
        {
            // Deleted guns are included here so that report filters can still select them; they
            // are labelled further down.
            var dataList = GetAll(true);
            // A fuel good id takes precedence, and when it is given the class id is ignored.
            if (!string.IsNullOrWhiteSpace(oilGoodId))
            {
                dataList = dataList.Where(p => p.OilGoodID == oilGoodId).ToList();
            }
            else if(!string.IsNullOrWhiteSpace(classId))//先油品品类后门店，但是实际存的油品是跟门店相关的
            {
                // Class filtering goes through the shop goods: goods of the class in the requested
                // shop, or in the current shop when none is given.
                var oilGoodsDatas = new OilsGoodsService(_WorkContext).GetAll().AsEnumerable().Where(p => p.ClassID == classId);
                if(!string.IsNullOrWhiteSpace(shopId))
                {
                    oilGoodsDatas = oilGoodsDatas.Where(p => p.ShopID == shopId);
                }
                else
                {
                    oilGoodsDatas = oilGoodsDatas.Where(p => p.ShopID == _WorkContext.ShopID);
                }
                // When no good matches the class, the gun list is left unfiltered by goods and
                // only the shop filter below applies.
                if(oilGoodsDatas!=null && oilGoodsDatas.Any())//当没有符合条件的油品时，就不需要进行油机的过滤了，直接根据门店过滤即可
                {
                    var oilgoodids = oilGoodsDatas.Select(p => p.OilGoodID).ToList();
                    dataList = dataList.Where(p => oilgoodids.Contains(p.OilGoodID)).ToList();
                }
                
            }
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                dataList = dataList.Where(p => p.ShopID == shopId).ToList();
            }
            else
            {
                // With no shop given, a user whose current shop equals MShopID sees guns of every
                // shop in the company. Any other user sees only the current shop's guns.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    dataList = dataList.Where(p => p.ShopID == _WorkContext.ShopID).ToList();
                }
            }
           
            var retResult = new List<OilGunReportSelectDto>();
            foreach (var item in dataList)
            {
                OilGunReportSelectDto currentItem = new OilGunReportSelectDto();
                currentItem.Id = item.Id;
                currentItem.OilsGunNumber = item.OilsGunNumber;
                // A deleted gun keeps its number but gets a suffix, so the report list can tell
                // deleted guns apart.
                if (item.IsDelete == 1)
                {
                    currentItem.OilsGunNumber += "(已删除)";
                }
                retResult.Add(currentItem);
            }
            return retResult;
        }

        /// <summary>
        /// 获取油枪下拉列表
        /// </summary>
        /// <returns></returns>
        public List<OilGunReportSelectDto> BindOilGunSelectList(string shopId)
        {
            // Unlike the report list, deleted guns are excluded here. The shop rule is the same as
            // in GetOilGunReportSelectList.
            var dataList = GetAll();
            
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                dataList = dataList.Where(p => p.ShopID == shopId).ToList();
            }
            else
            {
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    dataList = dataList.Where(p => p.ShopID == _WorkContext.ShopID).ToList();
                }
            }

            var retResult = new List<OilGunReportSelectDto>();
            foreach (var item in dataList)
            {
                OilGunReportSelectDto currentItem = new OilGunReportSelectDto();
                currentItem.Id = item.Id;
                currentItem.OilsGunNumber = item.OilsGunNumber;
                retResult.Add(currentItem);
            }
            return retResult;

        }

        #endregion


        /// <summary>
        /// 通过ID获取油枪信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OilsGun GetByID(string id)
        {
            // Reads from the cached list, so a deleted gun is not found.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取所有油枪列表
        /// </summary>
        /// <returns></returns>
        public List<OilsGun> GetAll(bool includeDelete = false)
        {       
            // With includeDelete, the cached list is returned as the cache provides it. Otherwise
            // a new list holding only guns with IsDelete 0 is built.
            if (includeDelete)
            {
                return GetCacheList();
            }            
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        public void RemoveCacheList()
        {
            // The key must stay identical to the one in GetCacheList, or a write would leave stale
            // data cached.
            LuckCache.CacheInstance.Remove(string.Format("{0}:OilsGun:All", _WorkContext.CompCode.ToLower()));
        }

        private List<OilsGun> GetCacheList()
        {
            // The key is the lower-cased company code plus a fixed suffix. When it is missing,
            // GetList loads the rows and supplies the value for that key.
            return LuckCache.CacheInstance.Get<List<OilsGun>>(string.Format("{0}:OilsGun:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }

        private List<OilsGun> GetList()
        {
            // Loads every gun row of the current company, including deleted ones. Filtering by
            // deletion happens in GetAll.
            return _OilsGunRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
    }
}
