/*
 * Serves goods data to the mall front end: goods class lists, either flat and optionally filtered
 * by parent or grouped two levels deep, and a paged goods list. The constructor builds
 * repositories over the unit of work's write and read contexts. The methods here instead read
 * through other services and a Dapper repository on the read connection string. GetGoodsPage
 * builds a MySQL query from the work context's company and shop, the on-shelf goods ids and the
 * chosen class, and runs it with a found-rows count. When an OpenID and AppID are given, it then
 * reprices each row from shop settings and member discount rules.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Luck.Server.DTO;

namespace Luck.Garvetra.Application
{
    public partial class MPShoppingMallService : BusinessService
    {
        /// <summary>
        /// Each repository is created in the constructor from the unit of work's Context and
        /// ReadContext.
        /// </summary>
        private readonly IMPMallShelvesGoodsInfoRepository _MPMallShelvesGoodsInfoRepository;
        private readonly IMPEvaluateLogRepository _MPEvaluateLogRepository;
        private readonly IMPFreightRulesTemplateRepository _MPFreightRulesTemplateRepository;
        private readonly IMpDelayDeliveryLogRepository _MpDelayDeliveryLogRepository;
        private readonly IMpMallOrderSettingRepository _MpMallOrderSettingRepository;
        private readonly IMpHomeSettingGoodRepository _MpHomeSettingGoodRepository;
        private readonly IPointLogRepository _IPointLogRepository;

        /// <summary>
        /// The base constructor must run first, because the repository lines read _UnitOfWork after
        /// it.
        /// </summary>
        public MPShoppingMallService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MPMallShelvesGoodsInfoRepository = new MPMallShelvesGoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPEvaluateLogRepository = new MPEvaluateLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPFreightRulesTemplateRepository = new MPFreightRulesTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpDelayDeliveryLogRepository = new MpDelayDeliveryLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpMallOrderSettingRepository = new MpMallOrderSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingGoodRepository = new MpHomeSettingGoodRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IPointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 商城商品相关

        /// <summary>
        /// 获取商品一级分类列表
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public List<MpGoodsClassDto> GetGoodsClassList(string parentID)
        {
            var allGoodsClasslist = new List<GoodsClass>();
            // Only a company whose CompSysType is SaaSBrand limits classes to those of MShopID; a
            // null compInfo takes the unfiltered branch.
            var compInfo = new CompService().GetCompInfoByID(_WorkContext.CompID);
            if (compInfo != null && compInfo.CompSysType == (int)CompSysType.SaaSBrand)
            {
                allGoodsClasslist = new GoodsClassService(_WorkContext).GetAll(false).Where(x => x.ShelvesStatus == 1 && x.ShopID == _WorkContext.MShopID).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            }
            else
            {
                allGoodsClasslist = new GoodsClassService(_WorkContext).GetAll(false).Where(x => x.ShelvesStatus == 1).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            }
            // A blank or whitespace parentID returns every on-shelf class; otherwise only direct
            // children of that parent are kept, so parentID "0" yields the top-level classes.
            if (!string.IsNullOrWhiteSpace(parentID))
            {
                allGoodsClasslist = allGoodsClasslist.Where(p => p.ParentID == parentID).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            }
            // Only Id, ClassName and ParentID reach the DTO.
            return allGoodsClasslist.Select(p => new MpGoodsClassDto() { Id = p.Id, ClassName = p.ClassName, ParentID = p.ParentID }).ToList();
        }

        /// <summary>
        /// 获取所有商品分类列表
        /// </summary>
        /// <returns></returns>
        public List<MpAllGoodsClassDto> GetAllGoodsClassList()
        {
            // Unlike GetGoodsClassList, no SaaSBrand shop filter is applied here.
            var list = new GoodsClassService(_WorkContext).GetAll(false).Where(x => x.ShelvesStatus == 1).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            if (list == null || !list.Any())
            {
                return new List<MpAllGoodsClassDto>();
            }
            // Roots are classes whose ParentID is exactly "0", so a class with a null or blank
            // parent is not listed as a root, and grandchildren of a root never appear.
            var data = list.Where(p => p.ParentID == "0").Select(p => new MpAllGoodsClassDto() { Id = p.Id, ClassName = p.ClassName, SubGoodsClassList = new List<MpGoodsClassDto>() }).ToList();
            if (data != null && data.Count > 0)
            {
                foreach (var item in data)
                {
                    // Children keep the Sort DESC, CreateTime DESC order of list.
                    var subList = list.Where(p => p.ParentID == item.Id).ToList();
                    if (subList != null && subList.Any())
                    {
                        foreach (var subItem in subList)
                        {
                            item.SubGoodsClassList.Add(new MpGoodsClassDto() { Id = subItem.Id, ClassName = subItem.ClassName, ParentID = subItem.ParentID });
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 获取分页商品信息
        /// </summary>
        /// <returns></returns>
        public List<MPGoodsListInfoDto> GetGoodsPage(int page, int rows, out int total, MPGoodsListFilterDto inputDto)
        {
            var strSql = new StringBuilder();
            strSql.Append($@" select * from ( ");
            strSql.Append($@" SELECT t.Id,t.GoodsCode,t.GoodsName,t.GoodsClass,t.Price,IFNULL(sg.GoodImage1,'') Images,t.IsPoint,t.PointType,t.MinDiscount,t.IsDiscount,t.MeasureUnit, ");
            strSql.Append($@" t.Specials,IFNULL(SUM(s.StockNum),0) as StockNum,t.GoodsType,t.IsWeighable,t.SpecsType,t.SpecsList,t.SpecsName,t.SellingPriceType, ");
            // ParentClassID is the class's own id for goods in a top-level class and its parent id
            // otherwise; the outer query sorts on it after Sort.
            strSql.Append($@" (case c.ParentID when '0' then c.Id else c.ParentID end) ParentClassID,t.Sort,t.SalesCount SalesVolume,t.IsEnableGoodsFlavor ");
            strSql.Append($@" from tbl_goods t  ");
            strSql.Append($@" LEFT JOIN mp_mall_shelves_goods_info sg on t.Id=sg.GoodsID and t.CompID=sg.CompID ");
            strSql.Append($@" LEFT JOIN tbl_goods_class c on t.GoodsClass=c.Id and t.CompID=c.CompID ");
            // The stock join is limited to the current ShopID, so SUM(StockNum) counts only this
            // shop's stock, and goods with no stock rows get 0 through IFNULL.
            strSql.Append($@" LEFT JOIN tbl_goods_stock s on t.Id=s.GoodsID and t.CompID=s.CompID and s.ShopID='{_WorkContext.ShopID}' ");
            strSql.Append($@" where t.IsDelete=0  and t.IsGift=0 and t.CompID={_WorkContext.CompID} ");
            //商城商品
            strSql.Append($@" and t.GoodsType in(1,2) and t.IsWeighable=0 ");
            //后台设置商品共用，只查自己门店的商品
            var sysArgInfo = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            if (_WorkContext.CompSysType == (int)CompSysType.SaaSBrand)
            {
                // SaaSBrand goods must belong to this shop or MShopID and have a shelf row with a
                // non-empty ShopId; because NULL fails the comparison, goods with no shelf row
                // drop out despite the LEFT JOIN.
                strSql.Append($@" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}') and sg.ShopId!=''");
            }
            else if (sysArgInfo != null && sysArgInfo.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                // Reached only when goods are not shared between shops and the current shop is not
                // MShopID.
                strSql.Append($@" and (t.ShopID='{_WorkContext.ShopID}' or t.ShopID='{_WorkContext.MShopID}')");
            }
            // With no on-shelf mall goods the method returns an empty page with total 0 before any
            // query runs.
            var onlinegoodsids = new GoodsInfoService(_WorkContext).GetOnShelfGoodsIds(sysArgInfo, (int)OnlineGoodsType.Mall);
            if (onlinegoodsids != null && onlinegoodsids.Any())
            {
                strSql.Append($@" and t.Id in('{onlinegoodsids.Join("','")}') ");
            }
            else
            {
                total = 0;
                return new List<MPGoodsListInfoDto>();
            }

            if (!string.IsNullOrEmpty(inputDto.ClassID))
            {
                var classlist = new GoodsClassService(_WorkContext).GetAll(false);
                // An unknown or off-shelf class also yields an empty page with total 0.
                if (classlist.Any(p => p.Id == inputDto.ClassID && p.ShelvesStatus == 1))
                {
                    var classinfo = classlist.FirstOrDefault(p => p.Id == inputDto.ClassID && p.ShelvesStatus == 1);
                    // A top-level class (blank or "0" parent) expands to itself plus its on-shelf
                    // direct children, e.g. class A with children B and C gives in('A','B','C'); a
                    // child class matches only itself.
                    if (string.IsNullOrWhiteSpace(classinfo.ParentID) || classinfo.ParentID == "0")
                    {
                        var classids = classlist.Where(p => (p.Id == classinfo.Id || p.ParentID == classinfo.Id) && p.ShelvesStatus == 1).Select(p => p.Id).ToList().Join("','");
                        strSql.Append($@" AND c.Id in('{classids}') ");
                    }
                    else
                    {
                        strSql.Append($@" AND c.Id='{inputDto.ClassID}' ");
                    }
                }
                else
                {
                    total = 0;
                    return new List<MPGoodsListInfoDto>();
                }
            }
            else
            {
                // Without a class filter, goods are limited to on-shelf classes, so goods whose
                // class is off shelf or missing fall out as c.Id is NULL; if no class is on shelf,
                // no class condition is added.
                var allclassids = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.ShelvesStatus == 1).Select(p => p.Id).ToList();
                if (allclassids != null && allclassids.Any())
                {
                    var classids = allclassids.Join("','");
                    strSql.Append($@"  AND c.Id in ('{classids}') ");
                }
            }

            // The key matches GoodsCode or NameCode exactly or GoodsName as a substring; its
            // values are bound from queryParam rather than written into the SQL.
            if (!string.IsNullOrEmpty(inputDto.Key))
            {
                strSql.Append($@" and (t.GoodsCode=@Key or t.NameCode=@Key or t.GoodsName like @KeyLike ");
                // A secondary code may map to more than one goods id; any of them matches.
                strSql.Append($@" or t.Id in (select GoodsID from tbl_goods_secondarycode where SecondaryCode=@Key))");
            }

            // Grouping is needed because SUM runs over several stock rows per goods; sg.GoodImage1
            // is grouped too since it is selected.
            strSql.Append(" GROUP BY t.Id ,sg.GoodImage1 ");
            strSql.Append(") tb Order BY tb.Sort DESC,tb.ParentClassID ");
            // Page 0 and page 1 both start at offset 0; page 3 with 20 rows gives LIMIT 40,20.
            string limitSql = string.Format(" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // SQL_CALC_FOUND_ROWS lets the following FOUND_ROWS() report the row count without the
            // LIMIT, which GetPaged returns as total.
            var selectQuery = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + strSql + ") tbl " + limitSql + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // KeyLike wraps the key in % signs for a contains match on GoodsName.
            var queryParam = new { Key = inputDto.Key, KeyLike = "%" + inputDto.Key + "%" };
            var query = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGoodsListInfoDto>(selectQuery, out total, queryParam);
            // Repricing runs only with both OpenID and AppID and a non-empty page; otherwise Price
            // and Specials stay as stored in tbl_goods.
            if (!string.IsNullOrWhiteSpace(inputDto.OpenID) && !string.IsNullOrWhiteSpace(inputDto.AppID) && query != null && query.Any())
            {
                var wxNemService = new WxMemberService(_WorkContext);
                var wxMemCardInfo = wxNemService.GetMPMemberLevel(inputDto.OpenID, inputDto.AppID);
                var discountrules = new List<ClassDiscountRulesModel>();
                // A rule string of "null" is treated like an empty one, leaving discountrules
                // empty.
                if (wxMemCardInfo != null && !string.IsNullOrWhiteSpace(wxMemCardInfo.ClassDiscountRules) && wxMemCardInfo.ClassDiscountRules != "null")
                {
                    discountrules = wxMemCardInfo.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                }
                var goodsids = query.Select(p => p.Id).ToList();
                // Specs for every goods on the page are loaded in one call and filtered per item
                // below.
                var specsList = new GoodsSpecsService(_WorkContext).GetGoodsSpecsByIds(goodsids);
                foreach (var item in query)
                {
                    // For single-spec goods, price and specials are adjusted by the shop settings
                    // through the ref arguments before the member price is computed.
                    if (item.SpecsType == 0)
                    {
                        decimal price1 = item.Price;
                        int singprice1 = 1;
                        decimal specials1 = item.Specials;
                        new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(item.Id, null, item.SellingPriceType, ref price1, ref specials1, ref singprice1);
                        item.Price = price1;
                        if (wxMemCardInfo != null)
                        {
                            item.Specials = wxNemService.GetMemDiscountPrice(discountrules, wxMemCardInfo, item.GoodsClass, price1, item.IsDiscount, specials1, item.MinDiscount);
                        }
                        else
                        {
                            // Without a member card, Specials equals the shop-adjusted price.
                            item.Specials = price1;
                        }
                    }
                    else
                    {
                        // Only undeleted specs of this company and goods count as SKUs.
                        var skulist = specsList.Where(p => p.GoodsId == item.Id && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
                        decimal curprice = item.Price;
                        // If the goods has no SKU, curprice keeps the goods price and curvipprice
                        // stays 0 when passed to the member discount.
                        decimal curvipprice = 0;
                        if (skulist.Any())
                        {
                            // The cheapest SKU sets the shown price, e.g. SKUs at 12.00 and 9.50
                            // show 9.50 after shop adjustment.
                            var defaultsku = skulist.OrderBy(p => p.Price).FirstOrDefault();
                            decimal skuprice = defaultsku.Price;
                            int skusingprice = 1;
                            decimal skuspecials = defaultsku.Specials;
                            new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(item.Id, defaultsku.Id, item.SellingPriceType, ref skuprice, ref skuspecials, ref skusingprice);
                            item.Price = skuprice;
                            curprice = skuprice;
                            curvipprice = skuspecials;
                        }
                        if (wxMemCardInfo != null)
                        {
                            item.Specials = wxNemService.GetMemDiscountPrice(discountrules, wxMemCardInfo, item.GoodsClass, curprice, item.IsDiscount, curvipprice, item.MinDiscount);
                        }
                        else
                        {
                            // Without a member card, Specials equals the shown price.
                            item.Specials = curprice;
                        }
                    }
                }
            }
            return query;
        }
        #endregion

    }
}
