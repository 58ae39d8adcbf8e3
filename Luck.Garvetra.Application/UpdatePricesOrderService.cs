/*
 * Runs a batch price change for goods across a head shop (MShopID) and its branch shops.
 * GetCheckGoods pre-checks the goods that match a keyword and class filter.
 * GetGoodsPageListForUpPrices builds one large UNION query that lists each editable price source
 * as a row: a goods record, a spec, or a per-shop setting. BatchPricesUpdate takes the edited
 * rows, stages an order with one detail per row, and writes each new price to the goods, spec or
 * shop-setting table. All repositories share one unit of work, and a single Commit at the end of
 * BatchPricesUpdate is skipped by any early error return.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Members used here but not declared here (_WorkContext, _UnitOfWork, CreateLog) come from
    /// ServiceBase. Which shop is in scope depends throughout on whether the context ShopID equals
    /// MShopID.
    /// </summary>
    public class UpdatePricesOrderService : ServiceBase
    {
        /// <summary>
        /// Repository fields are built once per service instance over the same unit-of-work
        /// contexts.
        /// </summary>
        private readonly IUpdatePricesOrderRepository _UpdatePricesOrderRepository;
        private readonly IUpdatePricesOrderDetailRepository _UpdatePricesOrderDetailRepository;
        private readonly IGoodsStockRepository _GoodsStockRepository;
        private readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IGoodsShopSettingRepository _GoodsShopSettingRepository;
        private readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;
        public UpdatePricesOrderService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Every repository gets the same write Context and ReadContext from _UnitOfWork. That
            // is why one Commit in BatchPricesUpdate covers the order, its details, goods, specs
            // and shop-setting writes together.
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _UpdatePricesOrderRepository = new UpdatePricesOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _UpdatePricesOrderDetailRepository = new UpdatePricesOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsShopSettingRepository = new GoodsShopSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #region 批量改价服务
        /// <summary>
        /// 批量改价逻辑检查
        /// </summary>
        /// <param name="key"></param>
        /// <param name="classid"></param>
        /// <param name="ShopID"></param>
        /// <returns></returns>
        public ToResultJson GetCheckGoods(string key, string classid, string ShopID)
        {

            // Stays empty when no classid is given. The joined string is then "", and that skips
            // the class filter below.
            List<string> classList = new List<string>();
            if (!string.IsNullOrEmpty(classid))
            {
                // The ids returned by GoodsClassService for classid are joined with commas and
                // used directly inside an IN (...) list.
                classList = new GoodsClassService(_WorkContext).GetByClassId(classid);
            }
            string classidlis = string.Join(",", classList);
            StringBuilder sbWhere = new StringBuilder();
            // The company filter is always applied, so the pre-check only sees goods of the
            // current company.
            sbWhere.AppendFormat(" AND g.CompID={0}", _WorkContext.CompID);

            //关键字筛选
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The key is escaped with MySqlHelper.EscapeString, then matched exactly against
                // spec number, goods code, NameCode or a secondary code, or as a substring of the
                // goods name.
                sbWhere.AppendFormat(" AND (s.SpecsNo='{0}' OR g.GoodsCode='{0}' OR g.GoodsName LIKE '%{0}%' OR g.NameCode='{0}' OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode='{0}'))", global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(key));
            }
            //分类Id筛选
            if (!string.IsNullOrWhiteSpace(classidlis))
            {
                sbWhere.AppendFormat(" AND g.GoodsClass IN ({0})", classidlis);
            }
            // The left join to specs lets a spec-number match find its goods. The GROUP BY folds
            // the rows back to one per goods, so a goods with three matching specs counts once.
            var sql = string.Format(@"select g.Id,g.ShopID,g.GoodsType,g.SellingPriceType from tbl_goods g left join tbl_goods_specs s on s.GoodsID=g.Id where 1=1{0} group by g.Id,g.ShopID,g.GoodsType,g.SellingPriceType", sbWhere);
            var l = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<UpdatePricesGoodsDto>(sql);
            // The count decides the outcome. Zero matches is an error. Exactly one match gets the
            // per-goods checks below. Two or more matches pass straight to success without any
            // per-goods check.
            if (l.Count == 0)
            {
                return new ToResultJson(0, "009991", "未找到匹配的商品！", new { category = 0 });
            }
            else if (l.Count == 1)
            {
                foreach (var item in l)
                {
                    // GoodsType 3 is refused here, in the listing query (GoodsType != 3) and again
                    // in BatchPricesUpdate.
                    if (item.GoodsType == 3)
                    {
                        return new ToResultJson(0, "009991", "计时商品不能改价！", new { category = 0 });
                    }
                    // Checks run only for a branch context (ShopID differs from MShopID). A
                    // head-shop context accepts the single match as is.
                    if (_WorkContext.MShopID != _WorkContext.ShopID)
                    {
                        // With an explicit ShopID, goods owned by that shop pass. Goods owned
                        // elsewhere are refused when SellingPriceType is 0, the unified-price type
                        // that the listing query treats separately.
                        if (!string.IsNullOrWhiteSpace(ShopID))
                        {
                            if (item.ShopID == ShopID)
                            {
                                //允许修改
                            }
                            else
                            {
                                //子门店商品
                                if (item.SellingPriceType == 0)
                                {
                                    return new ToResultJson(0, "009991", "此商品暂不支持改价！", new { category = 0 });
                                }
                            }
                        }
                        else
                        {
                            // Without an explicit ShopID, the context's own shop is used for the
                            // same ownership test.
                            if (item.ShopID != _WorkContext.ShopID)
                            {
                                //子门店商品
                                if (item.SellingPriceType == 0)
                                {
                                    return new ToResultJson(0, "009991", "此商品暂不支持改价！", new { category = 0 });
                                }
                            }
                        }
                    }
                }
            }
            // Category data is only attached to the failure results. Success returns code 000000
            // alone.
            return new ToResultJson(1, "000000", "符合条件");
        }
        /// <summary>
        /// Returns one page of price rows. total is filled from the query's FOUND_ROWS statement,
        /// so it counts all matching rows, not only this page.
        /// </summary>
        public List<UpdatePricesGoodsDto> GetGoodsPageListForUpPrices(int page, int rows, out int total, string key, string classid, string ShopID)
        {
            // Both values are escaped because they are spliced into quoted SQL literals in the
            // filters below.
            if (!string.IsNullOrEmpty(key))
            {
                key = global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(key);
            }
            if (!string.IsNullOrEmpty(ShopID))
            {
                ShopID = global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(ShopID);
            }
            List<string> classList = new List<string>();
            // These fragments feed the per-branch filters. tab_goods restricts h.ShopID,
            // tab_goods_shopsetting restricts g.ShopID, wherelowSellingShopId restricts sh.Id, and
            // whereShopId goes inside the NOT EXISTS checks on tbl_goods_shopsetting.
            string tab_goods_shopsetting = "";
            string tab_goods = "";
            string tab_goods_specs = "";
            string whereShopId = "";
            //券点专用最低门店销售门店
            string wherelowSellingShopId = "";
            // No ShopID with a head-shop context leaves the shops unrestricted. No ShopID with a
            // branch context restricts every branch to the context shop. An explicit ShopID other
            // than MShopID restricts to that shop. An explicit ShopID equal to MShopID restricts
            // only when SoftModuleJson contains the shop-setting module string.
            if (string.IsNullOrEmpty(ShopID))
            {
                if (_WorkContext.MShopID == _WorkContext.ShopID)
                {

                    // With ShopID=g.ShopID, only a shop setting for the goods' own shop hides the
                    // base goods or spec row in the second and third SELECTs.
                    whereShopId = " AND ShopID=g.ShopID";
                }
                else
                {
                    tab_goods_shopsetting = " AND g.ShopID='" + _WorkContext.ShopID + "'";
                    tab_goods = " AND h.ShopID='" + _WorkContext.ShopID + "'";
                    wherelowSellingShopId = " AND sh.Id='" + _WorkContext.ShopID + "'";
                    whereShopId = " AND ShopID='" + _WorkContext.ShopID + "'";
                }
            }
            else
            {
                if (_WorkContext.MShopID != ShopID)
                {
                    tab_goods_shopsetting = " AND g.ShopID='" + ShopID + "'";
                    tab_goods = " AND h.ShopID='" + ShopID + "'";
                    wherelowSellingShopId = " AND sh.Id='" + ShopID + "'";
                    whereShopId = " AND ShopID='" + ShopID + "'";
                }
                else
                {
                    if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
                    {
                        tab_goods_shopsetting = " AND g.ShopID='" + ShopID + "'";
                        tab_goods = " AND h.ShopID='" + ShopID + "'";
                        wherelowSellingShopId = " AND sh.Id='" + ShopID + "'";
                        whereShopId = " AND ShopID='" + ShopID + "'";
                    }
                    else
                    {
                        // Same as the unrestricted head-shop case: no shop restriction, and base
                        // rows are hidden only by a setting of the owning shop.
                        whereShopId = " AND ShopID=g.ShopID";
                    }
                }
            }
            if (!string.IsNullOrEmpty(classid))
            {
                classList = new GoodsClassService(_WorkContext).GetByClassId(classid);
            }
            string classidlis = string.Join(",", classList);



            #region 商品规格门店子门店SQL
            // Seven SELECTs are unioned. (1) Existing shop settings for SellingPriceType 1, with
            // h.Price and ShopSettingID. (2) Spec rows and (3) single-spec goods of type 1 that
            // have no setting matching whereShopId. (4) Spec rows and (5) goods rows of type 0 at
            // their own price. (6) and (7) One row per active shop for type-1 specs or goods that
            // have no setting for that shop. UNION drops identical rows, and SQL_CALC_FOUND_ROWS
            // with FOUND_ROWS() yields the unpaged total.
            string sql = @"SELECT SQL_CALC_FOUND_ROWS * FROM(
SELECT
		g.Id as GoodsID,		
		p.Id as SpecsID,
        h.Id as ShopSettingID,
		g.GoodsCode,
		p.SpecsNo,
		p.SpecsDetail,
		g.GoodsName,
		g.SpecsName,
		h.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		h.ShopID as ShopID,
        sh.ShopName,
		g.Images,
        g.SellingPriceType,
        g.LowSellingPrice,
        g.MaxSellingPrice,
g.MeasureUnit
	FROM tbl_goods_shopsetting h
		LEFT JOIN tbl_goods g ON g.Id=h.GoodsID and g.ShopID=h.GoodsShopID and g.CompID=h.CompID 
	  Left JOIN tbl_goods_specs p on p.GoodsID=g.Id and p.Id=h.SpecsID  and p.CompID=h.CompID 
left join tbl_shop sh on sh.Id=h.ShopID and sh.CompID=h.CompID 
	WHERE
		1 = 1 
		And g.SellingPriceType=1
		AND g.GoodsType != 3
        AND g.IsGift=0
		AND g.IsDelete = 0{0} 		
		UNION
SELECT
		g.Id as GoodsID,		
		s.Id as SpecsID,
        NULL as ShopSettingID,
		g.GoodsCode,
		s.SpecsNo,
		s.SpecsDetail,
		g.GoodsName,
		NULL as SpecsName,
		s.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		g.ShopID as ShopID,
        sh.ShopName,
		g.Images,
        g.SellingPriceType,
        g.LowSellingPrice,
        g.MaxSellingPrice,
g.MeasureUnit
	FROM tbl_goods g 
	  Left JOIN tbl_goods_specs s on s.GoodsID=g.Id and s.CompID=g.CompID 
left join tbl_shop sh on sh.Id=g.ShopID and sh.CompID=g.CompID 
	WHERE
		1 = 1 
		And g.SellingPriceType=1
		AND g.SpecsType = 1
		AND g.GoodsType != 3
        AND g.IsGift=0
		AND NOT EXISTS (select 1 from tbl_goods_shopsetting where GoodsID=g.Id and CompID=g.CompID{3})
		AND g.IsDelete = 0{2}
		UNION
SELECT
		g.Id as GoodsID,		
		NULL as SpecsID,
        NULL as ShopSettingID,
		g.GoodsCode,
		NULL as SpecsNo,
		NULL as SpecsDetail,
		g.GoodsName,
		g.SpecsName,
		g.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		g.ShopID as ShopID,
        sh.ShopName,
		g.Images,
        g.SellingPriceType,
        g.LowSellingPrice,
        g.MaxSellingPrice,
g.MeasureUnit
	FROM tbl_goods g
left join tbl_shop sh on sh.Id=g.ShopID and sh.CompID=g.CompID 
	WHERE
		1 = 1 
		And g.SellingPriceType=1
		AND g.SpecsType = 0
		AND g.GoodsType != 3
        AND g.IsGift=0
	    AND NOT EXISTS (select 1 from tbl_goods_specs where GoodsID=g.Id and CompID=g.CompID)
	    AND NOT EXISTS (select 1 from tbl_goods_shopsetting where GoodsID=g.Id and CompID=g.CompID {3})
		AND g.IsDelete = 0{1} 		
		UNION
SELECT
		g.Id as GoodsID,	
		s.Id as SpecsId,
        NULL as ShopSettingID,
        g.GoodsCode,
		s.SpecsNo as SpecsNo,
		s.SpecsDetail as SpecsDetail,
		g.GoodsName,
		g.SpecsName,
		s.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		g.ShopID as ShopID,
        sh.ShopName,
		g.Images,
        g.SellingPriceType,
        g.LowSellingPrice,
        g.MaxSellingPrice,
g.MeasureUnit
	FROM tbl_goods_specs s
		LEFT JOIN tbl_goods g ON s.GoodsID = g.Id and s.CompID=g.CompID 
left join tbl_shop sh on sh.Id=g.ShopID and sh.CompID=g.CompID 
	WHERE
		1 = 1 
		AND g.SpecsType = 1
		And g.SellingPriceType=0
		AND g.GoodsType != 3
        AND g.IsGift=0
		AND g.IsDelete = 0{2} 	
		UNION				
SELECT
		g.Id as GoodsID,	
		NULL as SpecsId,
        NULL as ShopSettingID,
        g.GoodsCode,
		NULL as SpecsNo,
		NULL as SpecsDetail,
		g.GoodsName,
		g.SpecsName,
		g.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		g.ShopID as ShopID,
        sh.ShopName,
		g.Images,
        g.SellingPriceType,
        g.LowSellingPrice,
        g.MaxSellingPrice,
g.MeasureUnit
	FROM tbl_goods g
left join tbl_shop sh on sh.Id=g.ShopID and sh.CompID=g.CompID 
	WHERE
		1 = 1 
		AND g.SpecsType = 0
		And g.SellingPriceType=0
		AND g.GoodsType != 3
        AND g.IsGift=0
		AND g.IsDelete = 0{1}
UNION
SELECT
	  g.Id as GoodsID,		
		p.Id as SpecsID,
    NULL as ShopSettingID,
		g.GoodsCode,
		p.SpecsNo,
		p.SpecsDetail,
		g.GoodsName,
		g.SpecsName,
		p.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		sh.Id as ShopID,
    sh.ShopName,
		g.Images,
    g.SellingPriceType,
    g.LowSellingPrice,
    g.MaxSellingPrice,
g.MeasureUnit 
FROM tbl_shop sh
inner join tbl_goods_specs p 
LEFT JOIN tbl_goods g ON g.Id = p.GoodsID and g.CompID=p.CompID 	
WHERE
	1 = 1 
	AND g.SellingPriceType = 1 
	AND g.SpecsType = 1 
	AND g.GoodsType != 3
    AND g.IsGift=0
    AND sh.State=1
    AND sh.IsDelete=0
	AND NOT EXISTS(select 1 from tbl_goods_shopsetting where GoodsID=g.Id and SpecsID=p.Id and ShopID=sh.Id and CompID=g.CompID )
    AND g.IsDelete = 0{5}
UNION
SELECT
	  g.Id as GoodsID,		
		NULL as SpecsID,
    NULL as ShopSettingID,
		g.GoodsCode,
		NULL as SpecsNo,
		NULL as SpecsDetail,
		g.GoodsName,
		g.SpecsName,
		g.Price as Price,
		g.GoodsType,
		g.SpecsType,
		g.IsWeighable,
		sh.Id as ShopID,
    sh.ShopName,
		g.Images,
    g.SellingPriceType,
    g.LowSellingPrice,
    g.MaxSellingPrice,
    g.MeasureUnit 
FROM tbl_shop sh
	inner JOIN tbl_goods g
WHERE
	1 = 1 
	AND g.SellingPriceType = 1 
	AND g.SpecsType = 0
	AND g.GoodsType != 3
    AND g.IsGift=0
    AND sh.State=1
    AND sh.IsDelete=0
	AND NOT EXISTS(select 1 from tbl_goods_shopsetting where GoodsID=g.Id and ShopID=sh.Id and CompID=g.CompID)
    AND g.IsDelete = 0{6} 
) t {4};SELECT FOUND_ROWS() as total; ";

            // Fills {0}, the shop-setting SELECT (aliases g, p, h). The key here also matches
            // p.SpecsNo. tab_goods limits which shop's settings appear.
            StringBuilder sbgoodsShopWhere = new StringBuilder();
            sbgoodsShopWhere.AppendFormat(" AND g.CompID={0}", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                sbgoodsShopWhere.AppendFormat(" AND (p.SpecsNo='{0}' OR g.GoodsCode='{0}' OR g.GoodsName LIKE '%{0}%' OR g.NameCode='{0}' OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode='{0}' and CompID={1}))", key, _WorkContext.CompID);
            }

            if (!string.IsNullOrWhiteSpace(classidlis))
            {
                sbgoodsShopWhere.AppendFormat(" AND g.GoodsClass IN ({0})", classidlis);
            }
            sbgoodsShopWhere.AppendFormat(" {0}", tab_goods);

            // Fills {1}, the two single-spec goods SELECTs. The key has no spec-number test
            // because those rows carry no spec. tab_goods_shopsetting limits them to goods owned
            // by the chosen shop.
            StringBuilder sbspecsWhere = new StringBuilder();
            sbspecsWhere.AppendFormat(" AND g.CompID={0} ", _WorkContext.CompID);

            if (!string.IsNullOrWhiteSpace(key))
            {
                sbspecsWhere.AppendFormat(" AND (g.NameCode='{0}' OR g.GoodsName LIKE '%{0}%' OR g.GoodsCode='{0}' OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode='{0}' and CompID={1}))", key, _WorkContext.CompID);

            }
            if (!string.IsNullOrWhiteSpace(classidlis))
            {
                sbspecsWhere.AppendFormat(" AND g.GoodsClass IN ({0})", classidlis);
            }
            sbspecsWhere.AppendFormat(" {0}", tab_goods_shopsetting);

            // Fills {2}, the two SELECTs that read specs through alias s. They keep the
            // spec-number match and the same owner-shop restriction.
            StringBuilder sbgoods_shopsettingJoinWhere = new StringBuilder();
            sbgoods_shopsettingJoinWhere.AppendFormat(" AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                sbgoods_shopsettingJoinWhere.AppendFormat(" AND (s.SpecsNo='{0}' OR g.NameCode='{0}' OR g.GoodsName LIKE '%{0}%' OR g.GoodsCode='{0}' OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode='{0}' and CompID={1}))", key, _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(classidlis))
            {
                sbgoods_shopsettingJoinWhere.AppendFormat(" AND g.GoodsClass IN ({0})", classidlis);
            }
            sbgoods_shopsettingJoinWhere.AppendFormat(" {0}", tab_goods_shopsetting);

            // Fills {5}, the per-shop multi-spec SELECT. In MySQL that branch's INNER JOIN
            // tbl_goods_specs without ON pairs every shop with every spec. This filter and its
            // WHERE narrow the result to the company, the key and class, and the chosen shop via
            // sh.Id.
            StringBuilder sbgoodsShopAndSpecsWhere = new StringBuilder();
            sbgoodsShopAndSpecsWhere.AppendFormat(" AND sh.CompID={0} ", _WorkContext.CompID);
            sbgoodsShopAndSpecsWhere.AppendFormat(" AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                sbgoodsShopAndSpecsWhere.AppendFormat(" AND (p.SpecsNo='{0}' OR g.NameCode='{0}' OR g.GoodsName LIKE '%{0}%' OR g.GoodsCode='{0}' OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode='{0}' and CompID={1}))", key, _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(classidlis))
            {
                sbgoodsShopAndSpecsWhere.AppendFormat(" AND g.GoodsClass IN ({0})", classidlis);
            }
            sbgoodsShopAndSpecsWhere.AppendFormat(" {0}", wherelowSellingShopId);

            // Fills {6}, the per-shop single-spec SELECT, which also joins shops to goods without
            // ON. It uses the same company, key, class and sh.Id limits but no spec-number match.
            StringBuilder sbgoodsShopWithoutSpecsWhere = new StringBuilder();
            sbgoodsShopWithoutSpecsWhere.AppendFormat(" AND sh.CompID={0} ", _WorkContext.CompID);
            sbgoodsShopWithoutSpecsWhere.AppendFormat(" AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                sbgoodsShopWithoutSpecsWhere.AppendFormat(" AND (g.NameCode='{0}' OR g.GoodsName LIKE '%{0}%' OR g.GoodsCode='{0}' OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode='{0}' and CompID={1}))", key, _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(classidlis))
            {
                sbgoodsShopWithoutSpecsWhere.AppendFormat(" AND g.GoodsClass IN ({0})", classidlis);
            }
            sbgoodsShopWithoutSpecsWhere.AppendFormat(" {0}", wherelowSellingShopId);
            // Applied to the outer derived table, so ordering and paging cover all unioned rows.
            // Page 0 and page 1 both start at offset 0. Page 3 with 20 rows gives LIMIT 40, 20.
            string where = string.Format(" order by GoodsId asc LIMIT {0}, {1} ", page == 0 ? 0 : (page - 1) * rows, rows);
            // The argument order maps to placeholders {0}..{6}: goods-shop, specs, shop-setting
            // join, whereShopId, order/limit, per-shop with specs, per-shop without specs.
            var sqlresult = string.Format(sql, sbgoodsShopWhere.ToString(), sbspecsWhere.ToString(), sbgoods_shopsettingJoinWhere.ToString(), whereShopId, where, sbgoodsShopAndSpecsWhere.ToString(), sbgoodsShopWithoutSpecsWhere.ToString());
            var list = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<UpdatePricesGoodsDto>(sqlresult, out total);
            foreach (var item in list)
            {
                // Rows from branches without a spec or setting come back with NULL ids. Null or
                // empty ids end up as "", and other values are kept. BatchPricesUpdate tests
                // ShopSettingID with IsNullOrWhiteSpace.
                if (item.SpecsId != "" && item.SpecsId != null)
                {
                    item.SpecsId = item.SpecsId;
                }
                else
                {
                    item.SpecsId = "";
                }
                if (item.ShopSettingID != "" && item.ShopSettingID != null)
                {
                    item.ShopSettingID = item.ShopSettingID;
                }
                else
                {
                    item.ShopSettingID = "";
                }
                // The first matching rule wins. Meal, Number, Timing and Service are tested before
                // the spec and weighable flags, so a weighable multi-spec goods is labelled as
                // multi-spec.
                if (item.GoodsType == (int)GoodsTypeEnum.Meal)
                {
                    item.GoodsTypeName = "套餐";
                }
                else if (item.GoodsType == (int)GoodsTypeEnum.Number)
                {
                    item.GoodsTypeName = "计次";
                }
                else if (item.GoodsType == (int)GoodsTypeEnum.Timing)
                {
                    item.GoodsTypeName = "计时";
                }
                else if (item.GoodsType == (int)GoodsTypeEnum.Service)
                {
                    item.GoodsTypeName = "服务";
                }
                else if (item.SpecsType == (int)SpecsType.Yes)
                {
                    item.GoodsTypeName = "多规格";
                }
                else if (item.IsWeighable == 1)
                {
                    item.GoodsTypeName = "称重";
                }
                else
                {
                    item.GoodsTypeName = "普通";
                }
            }
            return list;
            #endregion
        }

        /// <summary>
        /// 批量改价
        /// </summary>
        /// <param name="goodsList"></param>
        public ToResultJson BatchPricesUpdate(List<UpdatePricesGoodListDto> goodsList)
        {
            // The context shop is captured once and used for every ownership test in the loop.
            string currentShopId = _WorkContext.ShopID;

            #region 单据生成
            //单据生成
            UpdatePricesOrder model = new UpdatePricesOrder();
            // The order header is staged before any detail. Its BillCode, generated over the write
            // connection string, links each detail to it.
            model.Id = IdWorker.Current.nextId();
            model.BillType = (int)BillTypeEnum.GoodsPriceUpdate;
            model.BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(_WorkContext.ConnectString, BillTypeEnum.GoodsPriceUpdate);
            model.ShopID = currentShopId;
            model.CompID = _WorkContext.CompID;
            model.CreateTime = DateTime.Now.ToLongValue();
            model.Create(_WorkContext.User);
            _UpdatePricesOrderRepository.Create(model);
            #endregion
            #region 单据明细生成
            //单据明细生成
            List<UpdatePricesOrderDetail> detailModel = new List<UpdatePricesOrderDetail>();
            // Each input row becomes one detail sharing the order's BillCode and CreateTime. An
            // empty goodsList still reaches Commit, with only the header staged.
            foreach (var item in goodsList)
            {
                detailModel.Add(new UpdatePricesOrderDetail()
                {
                    Id = IdWorker.Current.nextId(),
                    ManType = (int)BillTypeEnum.GoodsPriceUpdate,
                    BillCode = model.BillCode,
                    BatchCode = "",
                    CompID = _WorkContext.CompID,
                    GoodsCode = item.GoodsCode,
                    GoodsID = item.GoodsID,
                    GoodsName = item.GoodsName,
                    GoodsPrice = item.Price,
                    SpecsId = item.SpecsId,
                    ShopSettingID = item.ShopSettingID,
                    ShopID = item.ShopID,
                    CreateTime = model.CreateTime
                });
            }
            // Each detail is staged before its goods is validated. A later error return leaves
            // earlier staged writes uncommitted because Commit is skipped.
            foreach (var item in detailModel)
            {
                item.Create(_WorkContext.User);
                _UpdatePricesOrderDetailRepository.Create(item);
                //修改商品售价
                var goodsinfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == item.GoodsID, true);
                // Stops the whole batch at the first row whose goods is not found for this
                // company.
                if (goodsinfo == null || string.IsNullOrWhiteSpace(goodsinfo.Id))
                {
                    return new ToResultJson(0, "009905", "商品信息不存在");
                }
                if (goodsinfo.GoodsType == 3)
                {
                    return new ToResultJson(0, "009901", "计时商品【" + goodsinfo.GoodsName + "】不能参与批量改价!");
                }

                // One timestamp per row is used for every ModifyTime and CreateTime written for
                // that row.
                DateTime nowDate = DateTime.Now;
                //查询商品在商城的上架状态
                var mpmallShelvesGoods = _MPMallShelvesGoodsRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsinfo.Id, true);
                // All shop settings of this goods are loaded once per row. Updates below pick one
                // by setting id rather than querying again.
                var goodsShopSettings = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsinfo.Id, null, true).ToList();
                // The range applies only to independent pricing with both bounds above zero. With
                // bounds 10 and 20, a price of 25 or 5 stops the batch, and 15 passes. A zero
                // bound disables the check.
                if (goodsinfo.SellingPriceType == (int)GoodsSellingPriceTypeEnum.Independent && goodsinfo.LowSellingPrice > 0 && goodsinfo.MaxSellingPrice > 0)
                {
                    if (item.GoodsPrice < goodsinfo.LowSellingPrice || item.GoodsPrice > goodsinfo.MaxSellingPrice)
                    {
                        return new ToResultJson(0, "009901", "商品【" + goodsinfo.GoodsName + "】售价设置不在区间范围内[" + goodsinfo.LowSellingPrice + "-" + goodsinfo.MaxSellingPrice + "]！");
                    }
                }
                // Multi-spec goods price at spec or shop-setting level. The else branch handles
                // single-spec goods at goods or shop-setting level.
                if (goodsinfo.SpecsType == (int)SpecsType.Yes)//多规格
                {
                    var goodsspecs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsId == goodsinfo.Id, null, true).ToList();
                    //过滤规格
                    if (goodsspecs == null || !goodsspecs.Any())
                    {
                        return new ToResultJson(0, "009905", "商品规格信息不存在");
                    }
                    if (goodsinfo.SellingPriceType == (int)GoodsSellingPriceTypeEnum.Independent)//独立售价
                    {
                        //修改独立价格
                        if (_WorkContext.MShopID != _WorkContext.ShopID && item.ShopID != currentShopId)
                        {
                            return new ToResultJson(0, "009905", "商品" + item.GoodsName + "不是您门店下的商品，不能改价，请从批量改价单中删除，再进行其他商品的批量改价！");
                        }
                        if (!string.IsNullOrWhiteSpace(item.ShopSettingID))
                        {
                            GoodsShopSetting currentgoods_shopsetting = new GoodsShopSetting();
                            // The setting must match both goods and setting id. A branch user may
                            // only reach a setting of their own shop. A setting whose Id is not
                            // above zero counts as missing.
                            currentgoods_shopsetting = goodsShopSettings.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.Id == item.ShopSettingID.ToLong(0) && (_WorkContext.MShopID == _WorkContext.ShopID || p.ShopID == currentShopId));
                            if (currentgoods_shopsetting != null && currentgoods_shopsetting.Id > 0)
                            {
                                currentgoods_shopsetting.Price = item.GoodsPrice;
                                currentgoods_shopsetting.ModifyTime = nowDate.ToLongValue();
                                currentgoods_shopsetting.ModifyUid = _WorkContext.UID;
                                _GoodsShopSettingRepository.Update(currentgoods_shopsetting);
                            }
                            else
                            {
                                return new ToResultJson(0, "009905", "商品【" + goodsinfo.GoodsName + "】独立售价的价格不存在，数据错误！");
                            }
                        }
                        else
                        {
                            //修改商品规格售价
                            if (goodsinfo.ShopID == item.ShopID)//原始规格，修改
                            {
                                var currentSpecs = goodsspecs.FirstOrDefault(p => p.Id == item.SpecsId);
                                if (currentSpecs == null)
                                {
                                    continue;
                                }
                                currentSpecs.Price = item.GoodsPrice;
                                _GoodsSpecsRepository.Update(currentSpecs);
                            }
                            else//新的子门店商品，新增
                            {
                                // A row for another shop with no setting creates a new shop
                                // setting. It copies the offline shelf flag from the goods and the
                                // online status from the mall record, and keeps GoodsShopID as the
                                // owner shop.
                                GoodsShopSetting GoodsShopModel = new GoodsShopSetting();
                                GoodsShopModel.Id = IdWorker.Current.nextId().ToLong(0);
                                GoodsShopModel.GoodsID = item.GoodsID;
                                GoodsShopModel.SpecsID = item.SpecsId;
                                GoodsShopModel.Price = item.GoodsPrice;
                                GoodsShopModel.IsEnableSpecs = (int)IsEnableSpecsEnum.Active;
                                GoodsShopModel.IsOfflineShelf = goodsinfo.IsShelf;
                                GoodsShopModel.IsOnLineShelf = (int)MPMallShelfEnum.NotShelf;
                                if (mpmallShelvesGoods != null)
                                {
                                    GoodsShopModel.IsOnLineShelf = mpmallShelvesGoods.ShelvesStatus;
                                }
                                GoodsShopModel.GoodsShopID = goodsinfo.ShopID;
                                GoodsShopModel.CreateUid = _WorkContext.UID;
                                GoodsShopModel.CreateTime = nowDate.ToLongValue();
                                GoodsShopModel.ShopID = item.ShopID;
                                GoodsShopModel.CompID = _WorkContext.CompID;
                                _GoodsShopSettingRepository.Create(GoodsShopModel);
                            }
                        }
                    }
                    else//（门店售价同步给子门店--修改规格表的门店数据）
                    {
                        //1、总店修改（同步给子门店同步修改）
                        if (_WorkContext.MShopID == _WorkContext.ShopID)
                        {
                            var currentSpecs = goodsspecs.FirstOrDefault(p => p.Id == item.SpecsId);
                            if (currentSpecs == null)
                            {
                                continue;
                            }
                            currentSpecs.Price = item.GoodsPrice;
                            _GoodsSpecsRepository.Update(currentSpecs);
                        }
                        else//2、门店修改（仅能修改自己门店的商品）
                        {
                            if (currentShopId == goodsinfo.ShopID)
                            {
                                var currentSpecs = goodsspecs.FirstOrDefault(p => p.Id == item.SpecsId);
                                if (currentSpecs == null)
                                {
                                    continue;
                                }
                                currentSpecs.Price = item.GoodsPrice;
                                _GoodsSpecsRepository.Update(currentSpecs);
                            }
                            else
                            {
                                return new ToResultJson(0, "009905", "商品" + item.GoodsName + "不是您门店下的商品，不能改价，请从批量改价单中删除，再进行其他商品的批量改价！");
                            }
                        }
                    }
                }
                else
                {
                    // Single-spec goods follow the same pattern as the multi-spec branch, but the
                    // base price lives on the goods record instead of a spec.
                    if (goodsinfo.SellingPriceType == (int)GoodsSellingPriceTypeEnum.Independent)//独立售价，修改商品的基础信息表里的价格，其他门店从SettingId里面取
                    {
                        if (_WorkContext.MShopID != _WorkContext.ShopID && item.ShopID != currentShopId)
                        {
                            return new ToResultJson(0, "009905", "商品" + item.GoodsName + "不是您门店下的商品，不能改价，请从批量改价单中删除，再进行其他商品的批量改价！");
                        }
                        if (!string.IsNullOrWhiteSpace(item.ShopSettingID))//修改门店表规格表里的销售价
                        {
                            GoodsShopSetting currentgoods_shopsetting = new GoodsShopSetting();
                            // Uses the same lookup rule as the multi-spec case: matching goods and
                            // setting id, plus own-shop ownership for a branch user.
                            currentgoods_shopsetting = goodsShopSettings.FirstOrDefault(p => p.GoodsID == item.GoodsID && p.Id == item.ShopSettingID.ToLong(0) && (_WorkContext.MShopID == _WorkContext.ShopID || p.ShopID == currentShopId));
                            if (currentgoods_shopsetting != null && currentgoods_shopsetting.Id > 0)
                            {
                                currentgoods_shopsetting.Price = item.GoodsPrice;
                                currentgoods_shopsetting.ModifyTime = nowDate.ToLongValue();
                                currentgoods_shopsetting.ModifyUid = _WorkContext.UID;
                                _GoodsShopSettingRepository.Update(currentgoods_shopsetting);
                            }
                            else
                            {
                                return new ToResultJson(0, "009905", "商品" + item.GoodsName + "的独立售价不存在，请先设置独立售价价格！");
                            }
                        }
                        else//修改总店商品信息的价格
                        {
                            // The owning shop's row changes the goods price. Any other shop gets a
                            // new setting whose SpecsID is taken from the row, which the listing
                            // normalises to "" for single-spec goods.
                            if (goodsinfo.ShopID == item.ShopID)
                            {
                                goodsinfo.Price = item.GoodsPrice;
                                goodsinfo.ModifyTime = nowDate.ToLongValue();
                                goodsinfo.ModifyUid = _WorkContext.UID;
                                _GoodsInfoRepository.Update(goodsinfo);
                            }
                            else
                            {
                                GoodsShopSetting GoodsShopModel = new GoodsShopSetting();
                                GoodsShopModel.Id = IdWorker.Current.nextId().ToLong(0);
                                GoodsShopModel.GoodsID = item.GoodsID;
                                GoodsShopModel.SpecsID = item.SpecsId;
                                GoodsShopModel.Price = item.GoodsPrice;
                                GoodsShopModel.IsEnableSpecs = (int)IsEnableSpecsEnum.Active;
                                GoodsShopModel.IsOfflineShelf = goodsinfo.IsShelf;
                                GoodsShopModel.IsOnLineShelf = (int)MPMallShelfEnum.NotShelf;
                                if (mpmallShelvesGoods != null)
                                {
                                    GoodsShopModel.IsOnLineShelf = mpmallShelvesGoods.ShelvesStatus;
                                }
                                GoodsShopModel.GoodsShopID = goodsinfo.ShopID;
                                GoodsShopModel.CreateUid = _WorkContext.UID;
                                GoodsShopModel.CreateTime = nowDate.ToLongValue();
                                GoodsShopModel.ShopID = item.ShopID;
                                GoodsShopModel.CompID = _WorkContext.CompID;
                                _GoodsShopSettingRepository.Create(GoodsShopModel);
                            }
                        }
                    }
                    else//统一售价，修改商品信息售价
                    {
                        // Unified single-spec pricing: the head shop updates any goods price. A
                        // branch may update only goods it owns.
                        if (_WorkContext.MShopID == _WorkContext.ShopID)
                        {
                            goodsinfo.Price = item.GoodsPrice;
                            goodsinfo.ModifyTime = nowDate.ToLongValue();
                            goodsinfo.ModifyUid = _WorkContext.UID;
                            _GoodsInfoRepository.Update(goodsinfo);
                        }
                        else
                        {
                            if (currentShopId == goodsinfo.ShopID)
                            {
                                goodsinfo.Price = item.GoodsPrice;
                                goodsinfo.ModifyTime = nowDate.ToLongValue();
                                goodsinfo.ModifyUid = _WorkContext.UID;
                                _GoodsInfoRepository.Update(goodsinfo);
                            }
                            else
                            {
                                return new ToResultJson(0, "009905", "商品" + item.GoodsName + "不是您门店下的商品，不能改价，请从批量改价单中删除，再进行其他商品的批量改价！");
                            }
                        }
                    }
                }
            }
            #endregion
            #region 操作日志
            // All staged writes are committed together. The log entry records the result as byte 1
            // or 0 whether the commit succeeded or not, and the return code then follows that
            // result.
            int j = _UnitOfWork.Commit() == true ? 1 : 0;
            CreateLog(model.BillCode, null, ActionsType.Update, I18n.T("批量改价", "zh_CN"), "", Convert.ToByte(j));
            if (j > 0)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
            #endregion
        }

        #endregion
    }
}
