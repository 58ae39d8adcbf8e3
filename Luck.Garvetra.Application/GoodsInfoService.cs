/*
 * Serves goods lists and stock lookups for mall pages, stocktaking and service-item selection,
 * scoped to the current company (and sometimes shop) in the work context. The constructor builds
 * every repository over the unit of work's write and read contexts, and two Dapper helpers over
 * the read and write connection strings. The mall methods build raw MySQL text: they join goods to
 * per-shop stock and shelf status, add optional class, name and shop filters, and pick an ORDER BY
 * from a string code. Each value except the company id passes through EscapeSqlValue before it is
 * put inside quotes. The stocktake and service methods go through the repositories instead, and
 * narrow to the current or main shop when goods are not shared between shops.
 */
using EmitMapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Dapper;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 
    /// 商品信息服务类
    /// 
    /// </summary>
    public partial class GoodsInfoService: ServiceBase
    {
        /// <summary>
        /// Each repository field is assigned once in the constructor and shares the same
        /// unit-of-work contexts, so work done through different repositories belongs to the same
        /// unit of work.
        /// </summary>
        private readonly IGoodsInfoRepository _GoodsInfoRepository;

        private readonly ICustomFieldValueRepository _CustomFieldValueRepository;

        private readonly IComboInfoRepository _ComboGoodsRepository;

        private readonly IOrderLogRepository _OrderLogRepository;

        private readonly IOrderDetailRepository _OrderDetailRepository;

        private readonly IComboDetailRepository _ComboDetailRepository;

        private readonly CustomFieldsService _CustomFieldsService;

        private readonly IReservationItemRepository _ReservationItemRepository;

        private readonly IMemberLevelRepository _MemberLevelRepository;

        private readonly IMemberCountCardRepository _MemberCountCardRepository;

        private readonly IGoodsStockRepository _GoodsStockRepository;

        private readonly IInventoryOrderRepository _InventoryOrderRepository;

        private readonly IInventoryOrderDetailRepository _InventoryOrderDetailRepository;

        private readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;

        private readonly IGoodsSecondaryCodeRepository _GoodsSecondaryCodeRepository;

        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;

        private readonly IGoodsSpecsDetailRepository _GoodsSpecsDetailRepository;

        private readonly IGoodsSpecsListRepository _GoodsSpecsListRepository;

        private readonly IGoodsSpecsValueRepository _GoodsSpecsValueRepository;

        private readonly IGoodsSpecsKeyRepository _GoodsSpecsKeyRepository;

        private readonly IMpHomeSettingGoodRepository _IMpHomeSettingGoodRepository;

        private readonly IGoodsClassRepository _GoodsClassRepository;

        private readonly IMPMallShelvesGoodsInfoRepository _MPMallShelvesGoodsInfoRepository;

        private readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;

        private readonly IOrderGoodsTimeDetailRepository _OrderGoodsTimeDetailRepository;

        /// <summary>
        /// Dapper helper bound to the read connection string; the field below it is the same helper
        /// type bound to the write connection string.
        /// </summary>
        private readonly GarvetraDapperHelper _GarvetraDapperHelper;

        private readonly GarvetraDapperHelper _GarvetraWrriteDapperHelper;

        private readonly IMemCardRepository _MemCardRepository;

        private readonly IMemberAccountRepository _MemberAccountRepository;

        private readonly ICountComboInfoRepository _CountComboInfoRepository;

        private readonly ICountComboDetailRepository _CountComboDetailRepository;

        private readonly IGoodsTimeRuleRepository _GoodsTimeRuleRepository;

        private readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;

        private readonly IGoodsFlavorRepository _GoodsFlavorRepository;

        private readonly IGoodsFlavorValueRepository _GoodsFlavorValueRepository;

        private readonly IMarketingGiftCardGiftRepository _MarketingGiftCardGiftRepository;

        private readonly IGoodsShopSettingRepository _GoodsShopSettingRepository;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public GoodsInfoService(ChainWorkContext _WorkContext) 
            : base(_WorkContext)
        {
            // Every repository gets both the writable Context and the ReadContext from the unit of
            // work, so each one can choose which context serves its queries.
            this._GoodsInfoRepository = new Luck.Garvetra.Domain.Repository.GoodsInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._CustomFieldValueRepository = new Luck.Garvetra.Domain.Repository.CustomFieldValueRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ComboGoodsRepository = new Luck.Garvetra.Domain.Repository.ComboInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderLogRepository = new Luck.Garvetra.Domain.Repository.OrderLogRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderDetailRepository = new Luck.Garvetra.Domain.Repository.OrderDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ComboDetailRepository = new Luck.Garvetra.Domain.Repository.ComboDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ReservationItemRepository = new Luck.Garvetra.Domain.Repository.ReservationItemRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberLevelRepository = new Luck.Garvetra.Domain.Repository.MemberLevelRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberCountCardRepository = new Luck.Garvetra.Domain.Repository.MemberCountCardRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsStockRepository = new Luck.Garvetra.Domain.Repository.GoodsStockRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._InventoryOrderRepository = new Luck.Garvetra.Domain.Repository.InventoryOrderRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._InventoryOrderDetailRepository = new Luck.Garvetra.Domain.Repository.InventoryOrderDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsStockChangeLogRepository = new Luck.Garvetra.Domain.Repository.GoodsStockChangeLogRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSecondaryCodeRepository = new Luck.Garvetra.Domain.Repository.GoodsSecondaryCodeRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsRepository = new Luck.Garvetra.Domain.Repository.GoodsSpecsRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsDetailRepository = new Luck.Garvetra.Domain.Repository.GoodsSpecsDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsListRepository = new Luck.Garvetra.Domain.Repository.GoodsSpecsListRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsKeyRepository = new Luck.Garvetra.Domain.Repository.GoodsSpecsKeyRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsValueRepository = new Luck.Garvetra.Domain.Repository.GoodsSpecsValueRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._IMpHomeSettingGoodRepository = new Luck.Garvetra.Domain.Repository.MpHomeSettingGoodRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsClassRepository = new Luck.Garvetra.Domain.Repository.GoodsClassRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MPMallShelvesGoodsInfoRepository = new Luck.Garvetra.Domain.Repository.MPMallShelvesGoodsInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderVenueDetailRepository = new Luck.Garvetra.Domain.Repository.OrderVenueDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderGoodsTimeDetailRepository = new Luck.Garvetra.Domain.Repository.OrderGoodsTimeDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The custom fields service is built from the same work context, so it sees the same
            // company and shop scope as this service.
            this._CustomFieldsService = new CustomFieldsService(_WorkContext);
            this._MemCardRepository = new Luck.Garvetra.Domain.Repository.MemCardRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberAccountRepository = new Luck.Garvetra.Domain.Repository.MemberAccountRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._CountComboInfoRepository = new Luck.Garvetra.Domain.Repository.CountComboInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._CountComboDetailRepository = new Luck.Garvetra.Domain.Repository.CountComboDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsTimeRuleRepository = new Luck.Garvetra.Domain.GoodsTimeRuleRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MPMallShelvesGoodsRepository = new Luck.Garvetra.Domain.Repository.MPMallShelvesGoodsRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsFlavorRepository = new Luck.Garvetra.Domain.Repository.GoodsFlavorRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsFlavorValueRepository = new Luck.Garvetra.Domain.Repository.GoodsFlavorValueRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MarketingGiftCardGiftRepository = new Luck.Garvetra.Domain.Repository.MarketingGiftCardGiftRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsShopSettingRepository = new Luck.Garvetra.Domain.Repository.GoodsShopSettingRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Both helpers target MySQL and differ only in connection string: ReadConnectString
            // here and ConnectString for the "Wrrite" helper.
            _GarvetraDapperHelper = new Luck.Garvetra.Domain.GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraWrriteDapperHelper = new Luck.Garvetra.Domain.GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
        }

        /// <summary>
        /// wx商品列表
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="OrderType">1、排序号排序   2、销量排序</param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<WxGoodsListDto> WxGoodsList(string shopId, string OrderType, string key = "", string goodsClass = "")
        {
            // Builds one SELECT for shelved, non-gift, non-deleted goods of the company and
            // returns each row with its stock count for the given shop.
            StringBuilder builder = new StringBuilder();
            // IFNULL turns a missing stock row into 0, so goods with no stock record still appear
            // with StockNum 0 rather than NULL.
            builder.Append("  SELECT g.* ,IFNULL(s.StockNum,0) AS  StockNum ");
            builder.Append(" FROM  tbl_goods g LEFT JOIN tbl_goods_stock  s ");
            // The join matches on both goods id and shop id, so only the stock row of the goods'
            // own shop is read and stock held by other shops is ignored.
            builder.Append(" ON g.Id = s.GoodsID AND g.ShopId = s.ShopId  ");
            // The inner join drops any goods that has no row in wx_mall_shelves_goods with
            // ShelvesStatus 1, so only shelved goods are listed.
            builder.Append("   INNER JOIN wx_mall_shelves_goods w ON w.GoodsID = g.Id AND w.ShelvesStatus =1  ");
            // The company id is taken from the work context and placed in the text without
            // EscapeSqlValue, unlike the caller-supplied values below.
            builder.AppendFormat(" WHERE IsGift = 0 AND IsDelete=0 AND  g.CompId = '{0}' ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(goodsClass))
            {
                // Looks the class up in the collection that GoodsClassService.Tree() returns, so
                // the lookup only finds a class that sits directly in that collection.
                var t = new GoodsClassService(_WorkContext).Tree().Find(x => x.Id == goodsClass);
                if (t != null)
                {
                    //包含子级
                    if (t.Item.Count > 0)
                    {
                        // Only the Ids of t.Item are collected, one level down. Example: class "A"
                        // with items "B" and "C" yields IN ('B','C','A'), with each id escaped and
                        // quoted.
                        var list = t.Item.Select(x => x.Id).ToList();
                        list.Add(goodsClass);
                        var classIds = string.Join(",", list.Select(x => "'" + EscapeSqlValue(x) + "'"));
                        builder.AppendFormat(" AND g.GoodsClass in ({0}) ", classIds);
                    }
                    else
                    {
                        builder.AppendFormat(" AND g.GoodsClass = '{0}' ", EscapeSqlValue(goodsClass));
                    }
                }
                else
                {
                    // A class id that is not found in the tree is still used as an exact match, so
                    // the filter is never silently dropped.
                    builder.AppendFormat(" AND g.GoodsClass = '{0}' ", EscapeSqlValue(goodsClass));
                }
            }
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The key is escaped and wrapped in % on both sides, giving a contains match on
                // the goods name.
                builder.AppendFormat(" AND g.GoodsName like '%{0}%' ", EscapeSqlValue(key));
            }
            // The shop filter always applies, and only goods types 1 and 2 are listed.
            builder.AppendFormat(" AND  g.ShopId  = '{0}' AND ( GoodsType =1 OR GoodsType =2 ) ", EscapeSqlValue(shopId));
            // OrderType "1" sorts by the Sort column and then newest first, "2" sorts by
            // TotalNumber descending, and any other value, including null, falls back to newest
            // first.
            if (OrderType == "1")
            {
                builder.Append(" ORDER BY g.Sort,g.CreateTime desc");
            }
            else if (OrderType == "2")
            {
                builder.AppendFormat(" ORDER BY TotalNumber desc");
            }
            else
            {
                builder.AppendFormat(" ORDER BY g.CreateTime desc");
            }

            // A new MySqlDapperRepository on the read connection runs the finished text and maps
            // each row to WxGoodsListDto.
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<WxGoodsListDto>(builder.ToString());

        }

        /// <summary>
        /// wx上架商品列表(积分商品)
        /// </summary>
        /// <returns></returns>
        public List<WxGoodsListDto> WxGiftList(string shopId, string OrderType, string key = "")
        {
            // Lists points-exchange goods (IsGift = 1) that are shelved in mp_mall_shelves_goods,
            // with stock and sales count defaulted to 0 when they are missing.
            StringBuilder builder = new StringBuilder();
            builder.Append(" SELECT g.* ,IFNULL(s.StockNum,0) AS  StockNum,IFNULL(g.SalesCount,0) AS TotalNumber ");
            builder.Append(" from tbl_goods g LEFT JOIN mp_mall_shelves_goods m on g.Id=m.GoodsID  ");
            builder.Append(" left join tbl_goods_stock s on g.Id=s.GoodsID and g.ShopID=s.ShopID ");
            // Because the WHERE clause requires m.ShelvesStatus = 1, a goods with no shelf row
            // gets a NULL status and is filtered out even though the join is a LEFT JOIN.
            builder.AppendFormat(" where IsGift=1 and m.ShelvesStatus=1 and IsDelete=0 AND g.CompId = '{0}' ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                builder.AppendFormat(" AND g.GoodsName like '%{0}%' ", EscapeSqlValue(key));
            }
            // Goods of type 1 are kept only when StockNum is positive, while type 2 goods are kept
            // whatever their stock.
            builder.AppendFormat(" AND  g.ShopId  = '{0}' AND ((GoodsType =1 AND StockNum>0) OR GoodsType=2 ) ", EscapeSqlValue(shopId));
            // Codes "1" to "4" choose sort order, Sort, sales, newest and points descending; every
            // other value sorts by ExchangePoint ascending.
            if (OrderType == "1")
            {
                builder.Append(" ORDER BY g.Sort,g.CreateTime desc");
            }
            else if (OrderType == "2")
            {
                builder.AppendFormat(" ORDER BY TotalNumber desc");
            }
            else if (OrderType == "3")
            {
                builder.AppendFormat(" ORDER BY g.CreateTime desc");
            }
            else if (OrderType == "4")
            {
                builder.AppendFormat(" ORDER BY ExchangePoint desc");
            }
            else
            {
                builder.AppendFormat(" ORDER BY ExchangePoint asc");
            }

            return new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<WxGoodsListDto>(builder.ToString());

        }

        /// <summary>
        /// Paged form of WxGiftList with the same filters and sort codes. It also returns the total
        /// number of matching rows through total.
        /// </summary>
        public List<WxGoodsListDto> WxGiftListPage(int page, int pageSize, out int total, string shopId, string OrderType, string key = "")
        {
            StringBuilder builder = new StringBuilder();
            // SQL_CALC_FOUND_ROWS makes MySQL count every row the query would match if it had no
            // LIMIT, which FOUND_ROWS() then reads back.
            builder.Append(" SELECT SQL_CALC_FOUND_ROWS g.* ,IFNULL(s.StockNum,0) AS  StockNum,IFNULL(g.SalesCount,0) AS TotalNumber from tbl_goods g");
            builder.Append(" left JOIN mp_mall_shelves_goods m on g.Id=m.GoodsID  ");
            builder.Append(" left join tbl_goods_stock s on g.Id=s.GoodsID and g.ShopID=s.ShopID ");
            builder.AppendFormat(" where IsGift=1 and m.ShelvesStatus=1 and IsDelete=0 AND g.CompId = '{0}' ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                builder.AppendFormat(" AND g.GoodsName like '%{0}%' ", EscapeSqlValue(key));
            }
            builder.AppendFormat(" AND  g.ShopId  = '{0}' AND ((GoodsType =1 AND StockNum>0) OR GoodsType=2 ) ", EscapeSqlValue(shopId));
            if (OrderType == "1")
            {
                builder.Append(" ORDER BY g.Sort,g.CreateTime desc");
            }
            else if (OrderType == "2")
            {
                builder.AppendFormat(" ORDER BY TotalNumber desc");
            }
            else if (OrderType == "3")
            {
                builder.AppendFormat(" ORDER BY g.CreateTime desc");
            }
            else if (OrderType == "4")
            {
                builder.AppendFormat(" ORDER BY ExchangePoint desc");
            }
            else
            {
                builder.AppendFormat(" ORDER BY ExchangePoint asc");
            }
            // page is 1-based: page 3 with pageSize 20 gives LIMIT 40,20, which skips 40 rows and
            // returns up to 20.
            builder.AppendFormat(" LIMIT " + (page - 1) * pageSize + "," + pageSize);

            // The second statement is placed in the same command text so that it runs right after
            // the paged SELECT, and FOUND_ROWS() reports that query's unlimited count.
            builder.AppendFormat(" ;SELECT FOUND_ROWS() as total;");

            // GetPaged receives the two-statement text and fills total. The null argument is
            // passed as its last parameter.
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<WxGoodsListDto>(builder.ToString(), out total, null);

        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        public List<GoodsInfo> GetCheckBatchGoodsList(int type)
        {

            // Loads all non-deleted goods of type 1 for the company. Any shop narrowing is then
            // done in memory on this list.
            var data = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.GoodsType == 1);
            //盘点盘盈
            if (type == 14)
            {
                var sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();
                // The narrowing applies only when goods are not shared between shops
                // (GoodsIsSharedBetweenShop == 0) and the current shop is not the main shop; a
                // missing settings record leaves the list unnarrowed.
                if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {
                    // Keeps goods owned by the current shop or by the main shop, so a branch still
                    // sees main-shop goods.
                    data = data.Where(p => p.ShopID == _WorkContext.ShopID || p.ShopID == _WorkContext.MShopID).ToList();
                }
            }
            return data;
        }

        /// <summary>
        /// 获取关联规格的商品列表
        /// </summary>
        /// <returns></returns>
        public List<GoodsSpecs> GetCheckBatchGoodsSpecsList()
        {
            // Returns the company's non-deleted specs that have a non-empty SpecsNo; specs without
            // a number are left out.
            return _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && !string.IsNullOrEmpty(p.SpecsNo));
        }

        /// <summary>
        /// 获取商品库存信息
        /// </summary>
        /// <param name="goodsId"></param>
        /// <param name="specsId"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public GoodsStock FindCheckBatchGoodsStock(string goodsId, string specsId, string shopId = "")
        {
            // An empty or whitespace shopId means the current shop from the work context;
            // otherwise the given shop is used.
            if (string.IsNullOrWhiteSpace(shopId))
            {
                // A spec id narrows the match to that spec's stock row. Without one, the lookup
                // matches on goods and shop only, so any stock row of that goods in the shop can
                // be returned.
                if (!string.IsNullOrWhiteSpace(specsId))
                {
                    return _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == goodsId && x.SpecsId == specsId);

                }
                return _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == goodsId);
            }
            if (!string.IsNullOrWhiteSpace(specsId))
            {
                return _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == shopId && x.GoodsID == goodsId && x.SpecsId == specsId);

            }
            return _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == shopId && x.GoodsID == goodsId);

        }

        /// <summary>
        /// 获取基础服务项目
        /// </summary>
        /// <returns></returns>
        public List<BaseGoodsInfoDto> GetBaseServiceGoods()
        {
            // Fetches the company's shelved, non-gift, non-deleted goods of type 2 and orders them
            // by Sort and then newest first; the in-memory filter below keeps that order.
            var datayList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0 && p.GoodsType == 2 && p.IsShelf == 1, null, true).OrderBy(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            var sysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // Uses the same sharing rule as the stocktake list: when goods are not shared and the
            // current shop is not the main shop, only current-shop and main-shop items remain.
            if (sysArgumentsDto != null && sysArgumentsDto.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                datayList = datayList.Where(p => p.ShopID == _WorkContext.ShopID || p.ShopID == _WorkContext.MShopID).ToList();
            }
            // Projects each item to its id, name and code only.
            return datayList.Select(x => new BaseGoodsInfoDto() { Id = x.Id, GoodsName = x.GoodsName, GoodsCode = x.GoodsCode }).ToList();
        }

        /// <summary>
        /// Escapes a value with MySqlHelper.EscapeString so that it can be placed between single
        /// quotes in the SQL text; null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
