/*
 * Manages a member's WeChat mall shopping cart: reads rows, adds goods, changes quantities,
 * deletes rows and reprices them against the member's level. Reads of one member's cart go through
 * a per-member cache, which is filled by a repository query on a miss. The priced view and the
 * on-shelf total instead run hand-built MySQL through the Dapper helper. Each write queues a
 * change on the shared unit of work and commits it, clears that member's cache entry only after a
 * successful commit, and logs before and after snapshots. GetShopingCartInfo calls UpdateCar
 * whenever a stored total no longer matches the current member price.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.DTO.WeChat;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 购物车管理
    /// </summary>
    public class WxMallShoppingCartService : ServiceBase
    {
        /// <summary>
        /// Every repository is built in the constructor over the same unit of work, so a single
        /// _UnitOfWork.Commit saves whatever any of them has queued.
        /// </summary>
        readonly IWxMallShoppingCartRepository _WxMallShoppingCartRepository;
        readonly IGoodsStockRepository _GoodsStockRepository;
        readonly IGoodsInfoRepository _GoodsInfoRepository;
        readonly IWxMallShelvesGoodsRepository _wx_mall_shelves_goodsRepository;

        /// <summary>
        /// Runs the raw SQL queries against the read connection string, so its results come from
        /// the read side.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// 购物车管理 初始化
        /// </summary>
        /// <param name="_WorkContext"></param>
        public WxMallShoppingCartService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Each repository gets both the write context and the read context. The Dapper helper
            // is fixed to MySql, which matches the backtick quoting and IFNULL used in the queries
            // below.
            _WxMallShoppingCartRepository = new WxMallShoppingCartRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_mall_shelves_goodsRepository = new WxMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 根据ID获取获取对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WxMallShoppingCartOutputDto GetByID(string id)
        {
            // Restricted to the current company, so an id belonging to another company yields null
            // instead of a row.
            var entity = _WxMallShoppingCartRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id, true);
            WxMallShoppingCartOutputDto result = null;
            if (entity != null)
            {
                result = new WxMallShoppingCartOutputDto();
                // InjectFrom copies the properties whose names and types match from the entity
                // onto the new DTO.
                result.InjectFrom(entity);
            }
            return result;
        }
        /// <summary>
        /// 购物车列表
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<WxMallShoppingCartOutputDto> GetByMemID(string memId)
        {
            // Built from the cached rows, so it includes items whatever their shelf status. Only
            // the five listed fields are filled.
            var list = (from p in GetCacheList(memId)
                        select new WxMallShoppingCartOutputDto()
                        {
                            Id = p.Id,
                            MemID = p.MemID,
                            GoodsID = p.GoodsID,
                            Number = p.Number,
                            TotalMoney = p.TotalMoney
                        }).ToList();

            return list;
        }
        /// <summary>
        /// 购物车某商品数量
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="goodsId"></param>
        /// <returns></returns>
        public int GetGoodsNumByCardID(string memId, string goodsId)
        {
            // Reads the cached cart. A goods item that is not in the cart gives 0.
            var entity = GetCacheList(memId).FirstOrDefault(p => p.GoodsID == goodsId);
            if (entity == null)
            {
                return 0;
            }
            return entity.Number;
        }

        /// <summary>
        /// 购物车某商品信息
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="goodsId"></param>
        /// <returns></returns>
        public WxMallShoppingCartOutputDto GetCarInfoByMemID(string memId, string goodsId)
        {
            // Returns null when the member has no row for this goods item. Otherwise it returns a
            // name-mapped copy of the cached row.
            var model = GetCacheList(memId).FirstOrDefault(p => p.GoodsID == goodsId);
            WxMallShoppingCartOutputDto result = null;
            if (model != null)
            {
                result = new WxMallShoppingCartOutputDto();
                result.InjectFrom(model);
            }
            return result;
        }
        /// <summary>
        /// 获取会员购物车信息
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="openId"></param>
        /// <returns></returns>
        public List<WxMallShoppingCartInfoDto> GetShopingCartInfo(string memId, string openId)
        {
            // Joins cart rows to goods, shelf status and stock. The stock join matches only when
            // the goods' shop is the company's master shop; otherwise StockNum falls back to 0
            // through IFNULL. The WHERE clause tests b.IsDelete and d.ShelvesStatus, so rows with
            // no goods record or no on-shelf record are dropped. Those two LEFT JOINs therefore
            // behave as inner joins.
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            sql.Append(@" SELECT a.Id,a.Number,a.TotalMoney,a.GoodsID,b.GoodsName,b.Price,b.Specials,b.GoodsCode,b.Images,b.IsShelf,b.NameCode,b.IsDiscount,b.MinDiscount,b.PointType,IFNULL(c.StockNum,0) StockNum ");
            sql.Append(@" FROM wx_mall_shopping_cart a LEFT JOIN tbl_goods b ON a.GoodsID = b.Id AND a.CompID = b.CompID ");
            sql.Append(@" LEFT JOIN wx_mall_shelves_goods d ON d.GoodsID = b.Id AND d.CompID = b.CompID ");
            sql.AppendFormat(@" LEFT JOIN tbl_goods_stock c ON c.GoodsID = b.Id AND c.`ShopID` = b.ShopID AND c.`CompID` = b.CompID AND  b.ShopID = (SELECT e.Id FROM tbl_shop e where e.IsMasterShop = 1 and e.CompID = {0}) ", _WorkContext.CompID);
            // memId is escaped before it is placed inside quotes. CompID is inserted without
            // quotes.
            sql.AppendFormat(@" WHERE a.CompID = {0} AND a.MemID = '{1}' AND b.IsDelete = 0 and d.ShelvesStatus=1 ", _WorkContext.CompID, EscapeSqlValue(memId));

            var resultList = _GarvetraDapperHelper.Instance.Get<WxMallShoppingCartInfoDto>(sql.ToString());

            //计算价格
            if (resultList != null && resultList.Count > 0)
            {
                WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                // Fetched once for the whole list. It may be null, in which case classList stays
                // empty and the pricing call receives a null membership.
                var membership = wxMemberService.GetWxMemberLevel(openId);

                GoodsInfoService service = new GoodsInfoService(_WorkContext);
                foreach (var item in resultList)
                {
                    List<ClassDiscountRulesModel> classList = new List<ClassDiscountRulesModel>();
                    // 价格=商品种类(优惠价=指定价格,折扣=指定折扣*原价,积分换算继续原价购买)→ 商品特殊促销→好康会员等级设置
                    if (membership != null && !string.IsNullOrWhiteSpace(membership.ClassDiscountRules) && membership.ClassDiscountRules != "null")
                    {
                        classList = membership.ClassDiscountRules.ToList<ClassDiscountRulesModel>();

                    }
                    // Loads the full goods info for each cart row. The member price calculation
                    // needs its class, base price, discount flag, special price and minimum
                    // discount.
                    var currentGoodsInfo = service.GetByID(item.GoodsID, false);
                    var currentItem = classList.Where(m => m.GoodsClassId == currentGoodsInfo.GoodsClass).FirstOrDefault();
                    decimal price = wxMemberService.GetMemDiscountPrice(classList, membership, currentGoodsInfo.GoodsClass, currentGoodsInfo.Price, currentGoodsInfo.IsDiscount, currentGoodsInfo.Specials, currentGoodsInfo.MinDiscount);
                    // Repricing example: a price of 12.5 and a Number of 3 give 37.5. A stored
                    // TotalMoney of 40 differs, so the item's Price and TotalMoney become 12.5 and
                    // 37.5 and UpdateCar writes the row back. UpdateCar repeats the stock and
                    // shelf checks and clears the cache. When the totals are equal, nothing is
                    // written.
                    if (item.TotalMoney != price * item.Number)
                    {
                        item.Price = price;
                        item.TotalMoney = price * item.Number;
                        //更新
                        UpdateCar(item.Id, item.Number, item.TotalMoney, memId);
                    }
                }
            }
            return resultList;
        }
        /// <summary>
        /// 购物车总数量
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public int GetMemCardSumNumber(string memId)
        {
            // Sums quantities from a fresh SQL query rather than the cache, so only goods
            // currently on the shelf count. An empty result gives 0.
            int num = 0;
            var list = GetMemShoppingCartList(memId);
            if (list.Any())
            {
                num = list.Sum(p => p.Number);
            }
            return num;
        }
        /// <summary>
        /// 添加到购物车
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(WxMallShoppingCartInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();

            // Only goods of the current company that are not deleted can be added.
            var model = _GoodsInfoRepository.Find(x => x.Id == inputDto.GoodsID && x.CompID == _WorkContext.CompID && x.IsDelete == 0);
            if (model == null)
            {
                result.status = 0;
                result.msg = "商品不存在";
                return result;
            }
            //查询当前购物车商品
            var cardInfo = GetCacheList(inputDto.MemID).FirstOrDefault(p => p.GoodsID == inputDto.GoodsID);
            // Stock is read for the caller's ShopID and enforced only for GoodsType 1. Other types
            // pass even with no stock row. The later StockNum reads avoid a null stockInfo because
            // the GoodsType test is evaluated first.
            var stockInfo = _GoodsStockRepository.Find(m => m.CompID == _WorkContext.CompID && m.ShopID == _WorkContext.ShopID && m.GoodsID == inputDto.GoodsID);
            if (stockInfo == null && model.GoodsType == 1)
            {
                result.status = 0;
                result.msg = "库存不足";
                return result;
            }
            if (cardInfo != null)
            {
                // The snapshot is taken before the quantity changes, so the log records the old
                // quantity and total.
                var oldEntity = cardInfo.DeepCopyByReflect();
                cardInfo.Number += inputDto.Number;
                // The check uses the combined quantity. With 2 in the cart, 3 requested and a
                // StockNum of 4, Number becomes 5 and the add is refused.
                if (model.GoodsType == 1 && stockInfo.StockNum < cardInfo.Number)
                {
                    result.status = 0;
                    result.msg = "库存不足";
                    return result;
                }
                // The caller's TotalMoney is added as given; it is not recomputed from a price
                // here.
                cardInfo.TotalMoney += inputDto.TotalMoney;
                _WxMallShoppingCartRepository.Update(cardInfo);
                // The cache entry is cleared only after a successful commit, so the next
                // GetCacheList call reloads from the database.
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    RemoveCacheList(cardInfo.MemID);
                }
                result.msg = string.Format("{0}{1}", I18n.T("修改购物车", "zh_CN"), result.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"));
                CreateLog(oldEntity, cardInfo, ActionsType.Update, I18n.T("修改购物车", "zh_CN"), result.msg, (byte)result.status);
            }
            else
            {
                // For a new row, only the requested quantity is checked against stock.
                if (model.GoodsType == 1 && stockInfo.StockNum < inputDto.Number)
                {
                    result.status = 0;
                    result.msg = "库存不足";
                    return result;
                }

                var entity = new WxMallShoppingCart();
                entity.InjectFrom(inputDto);
                // The Id comes from the IdWorker generator. CompID is set from the context after
                // injection, so it overrides any value copied from the input.
                entity.Id = IdWorker.Current.nextId();
                entity.CompID = _WorkContext.CompID;
                _WxMallShoppingCartRepository.Create(entity);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    RemoveCacheList(inputDto.MemID);
                }
                result.msg = string.Format("{0}{1}", I18n.T("添加购物车", "zh_CN"), result.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"));
                CreateLog(null, entity, ActionsType.Insert, I18n.T("添加购物车", "zh_CN"), result.msg, (byte)result.status);
            }
            return result;
        }

        /// <summary>
        /// 删除购物车
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson result = new ToResultJson();
            // The row is looked up by Id alone. The member id used for the cache key comes from
            // the row that was found.
            var old = _WxMallShoppingCartRepository.Find(p => p.Id == id);
            if (old == null)
            {
                // A missing row returns status 0 with a code, without committing or logging.
                return new ToResultJson(0, "150801");
            }
            _WxMallShoppingCartRepository.Delete(old);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                RemoveCacheList(old.MemID);
            }
            result.msg = string.Format("{0}{1}", I18n.T("删除购物车", "zh_CN"), result.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"));
            CreateLog(null, old, ActionsType.Delete, I18n.T("删除购物车", "zh_CN"), result.msg, (byte)result.status);

            return result;
        }
        /// <summary>
        /// 批量删除购物车
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ToResultJson DeleteList(List<string> ids)
        {
            ToResultJson result = new ToResultJson();
            var olds = new List<WxMallShoppingCart>();
            string memId = string.Empty;
            // Ids with no matching row are skipped. memId takes the member of the first row found,
            // and it is the only cache key cleared after the commit. If no id matches, memId stays
            // empty.
            for (int i = 0; i < ids.Count; i++)
            {
                string id = ids[i];
                var old = _WxMallShoppingCartRepository.Find(p => p.Id == id);
                if (old != null)
                {
                    if (string.IsNullOrEmpty(memId))
                    {
                        memId = old.MemID;
                    }
                    // Copies are kept for the log because the original rows are handed to Delete.
                    WxMallShoppingCart source = old.DeepCopyByReflect();
                    olds.Add(source);
                    _WxMallShoppingCartRepository.Delete(old);
                }
            }
            // All deletions are committed together. On failure, code 009902 is set and the cache
            // is left untouched.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "删除购物车失败";
            }
            else
            {
                RemoveCacheList(memId);
                result.msg = "购物车删除成功!";
            }
            // The whole list of snapshots is logged as one entry, whether the commit succeeded or
            // failed.
            CreateLog(null, olds, ActionsType.Delete, I18n.T("删除购物车", "zh_CN"), result.msg, (byte)result.status);
            return result;
        }
        /// <summary>
        /// 购物车数量修改
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Number"></param>
        /// <param name="totalMoney"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public ToResultJson UpdateCar(string Id, int Number, decimal totalMoney, string memId)
        {
            var result = new ToResultJson();
            // The row is looked up in the member's cached cart, so Id must belong to memId for the
            // change to proceed.
            var oldCar = GetCacheList(memId).FirstOrDefault(p => p.Id == Id);
            if (oldCar == null)
            {
                return new ToResultJson(0, "150801");
            }
            var model = _GoodsInfoRepository.Find(x => x.Id == oldCar.GoodsID && x.CompID == _WorkContext.CompID && x.IsDelete == 0);
            if (model == null)
            {
                result.status = 0;
                result.msg = "商品不存在";
                return result;
            }
            // Stock is compared with the new absolute quantity, not an increment. Setting Number
            // to 6 with a StockNum of 5 is refused for GoodsType 1.
            var stockInfo = _GoodsStockRepository.Find(m => m.CompID == _WorkContext.CompID && m.ShopID == _WorkContext.ShopID && m.GoodsID == oldCar.GoodsID);
            if (stockInfo == null && model.GoodsType == 1)
            {
                result.status = 0;
                result.msg = "库存不足";
                return result;
            }
            if (oldCar != null)
            {
                if (model.GoodsType == 1 && stockInfo.StockNum < Number)
                {
                    result.status = 0;
                    result.msg = "库存不足";
                    return result;
                }
            }
            else
            {
                if (model.GoodsType == 1 && stockInfo.StockNum < Number)
                {
                    result.status = 0;
                    result.msg = "库存不足";
                    return result;
                }
            }

            //判断当前商品是否为下架状态(无需验证是否是会员)
            var goodsShelves = _wx_mall_shelves_goodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == model.Id && p.ShelvesStatus == 1, true);
            // The goods must have an on-shelf record for the company. A missing record, or one
            // with a blank Id, rejects the change.
            if (goodsShelves == null || string.IsNullOrWhiteSpace(goodsShelves.Id))
            {
                result.status = 0;
                result.msg = $"商品[{model.GoodsName}]已下架";
                return result;
            }

            var source = oldCar.DeepCopyByReflect();
            // Number and totalMoney replace the stored values outright; no price check happens
            // here.
            oldCar.Number = Number;
            oldCar.TotalMoney = totalMoney;
            _WxMallShoppingCartRepository.Update(oldCar);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                RemoveCacheList(memId);
            }
            result.msg = string.Format("{0}{1}", I18n.T("修改购物车", "zh_CN"), result.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"));
            CreateLog(source, oldCar, ActionsType.Update, I18n.T("修改购物车", "zh_CN"), result.msg, (byte)result.status);
            return result;
        }
        /// <summary>
        /// 购物车列表 缓存
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<WxMallShoppingCart> GetCacheList(string memId)
        {
            // The key is the lower-cased company code, a fixed segment and memId. For example,
            // CompCode "ABC" with memId "m1" gives "abc:WxMallShoppingCart:m1". On a miss, GetList
            // supplies the rows.
            return LuckCache.CacheInstance.Get<List<WxMallShoppingCart>>(string.Format("{0}:WxMallShoppingCart:{1}", _WorkContext.CompCode.ToLower(), memId), () =>
            {
                return GetList(memId);
            });
        }

        /// <summary>
        /// 删除所有缓存
        /// </summary>
        public void RemoveAllCacheList()
        {
            // Targets the company key ending in All. Per-member entries are removed with
            // RemoveCacheList.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxMallShoppingCart:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 删除购物车缓存
        /// </summary>
        /// <param name="memId"></param>
        public void RemoveCacheList(string memId)
        {
            // Must build exactly the same key as GetCacheList, so that the removal hits the entry
            // that was read.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxMallShoppingCart:{1}", _WorkContext.CompCode.ToLower(), memId));
        }

        private List<WxMallShoppingCart> GetList(string memId)
        {
            // Returns every row for the member in the current company. It serves as the cache
            // factory for GetCacheList.
            return _WxMallShoppingCartRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId, null, false);
        }
        /// <summary>
        /// 购物车列表
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        private List<WxMallShoppingCart> GetMemShoppingCartList(string memId)
        {
            StringBuilder sql = new StringBuilder();
            // The inner join to shelf records keeps only cart rows whose goods are on the shelf.
            // Unlike GetShopingCartInfo, this query does not filter on goods deletion.
            sql.Append(@"select a.* from wx_mall_shopping_cart a INNER JOIN wx_mall_shelves_goods b ON a.GoodsID=b.GoodsID AND a.CompID = b.CompID ");
            sql.AppendFormat(@" where a.CompID = {0} and b.ShelvesStatus=1 and a.MemID='{1}'", _WorkContext.CompID, EscapeSqlValue(memId));
            return _GarvetraDapperHelper.Instance.Get<WxMallShoppingCart>(sql.ToString());
        }

        /// <summary>
        /// 转义SQL字符串值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Null passes through unchanged, and AppendFormat then writes nothing between the
            // quotes.
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled because MySQL treats them as escapes inside string literals
            // by default. Each single quote is also doubled, so a'b becomes a''b.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
