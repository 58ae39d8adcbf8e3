/*
 * Lists, shelves and assigns freight templates to the goods a company sells through its WeChat
 * mall. Reads go through Dapper SQL, and writes go through repositories that share the base
 * class's unit of work. Both list methods build a condition-and-order string and a derived table,
 * then pass them with the paging arguments to GetPaged; the customer-facing list then replaces
 * each item's Specials with a member-specific price. Both write methods queue creates and updates,
 * commit once, clear the company's cached shelf records only when the commit succeeds, and log the
 * outcome either way.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Luck.Garvetra.DTO.WeChat;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Every company and shop id used in the queries comes from the ChainWorkContext given to the
    /// constructor, not from method parameters, apart from the input ShopID used in
    /// SettingFreightTemplate's lookup.
    /// </summary>
    public class WxMallShelvesGoodsService : ServiceBase
    {
        private readonly IWxMallShelvesGoodsRepository _wx_mall_shelves_goodsRepository;
        private readonly IWxFreightRulesTemplateRepository _WxFreightRulesTemplateRepository;//运费模板
        private readonly IWxMemberRepository _Wx_memberRepository;//微信会员
        /// <summary>
        /// Built on the read connection string, so both list queries and
        /// GetShelvesGoodsFreightTemplate read outside the unit of work that the write methods
        /// commit.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public WxMallShelvesGoodsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // All three repositories get the same write and read contexts from _UnitOfWork, so
            // their queued changes are saved by the single Commit call in each write method.
            _wx_mall_shelves_goodsRepository = new WxMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxFreightRulesTemplateRepository = new WxFreightRulesTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _Wx_memberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            // The MySql database type matches the MySQL-specific EscapeString, backtick quoting
            // and IFNULL used in the queries below.
            GarvetraDapperHelper GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperHelper = GarvetraDapperHelper;
        }

        /// <summary>
        /// 获取商城商品列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="filterDto"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<WxMallShelversGoodsOutputDto> GetMallGoodsByPage(int page, int rows, out int total, WxMallShelvesGoodsFilterDto filterDto
           , string sort, bool isAsc = false)
        {
            StringBuilder sqlWhere = new StringBuilder();
            // With " 1=1 " in place, each later condition can start with AND whether or not a
            // filter was added, and the string is never empty when only ORDER BY follows.
            sqlWhere.Append(" 1=1 ");

            // When the name is empty or IsSafeSqlString rejects it, the filter is simply left out
            // rather than raising an error, so all goods are listed.
            if (!string.IsNullOrEmpty(filterDto.GoodsName) && SecureHelper.IsSafeSqlString(filterDto.GoodsName))
            {
                // The escaped text goes into three LIKE patterns; for example "tea" matches any
                // row whose code, name or name code contains "tea".
                string goodsName = MySql.Data.MySqlClient.MySqlHelper.EscapeString(filterDto.GoodsName);
                sqlWhere.Append(" AND ");
                sqlWhere.AppendFormat("(GoodsCode like N'%{0}%' or GoodsName like N'%{0}%' or NameCode like N'%{0}%')", goodsName);
            }
            // GetSortColumn turns the caller's sort name into a real output-DTO column, and
            // unknown names give null. Both that lookup and IsSafeSqlString on the raw text must
            // pass, or the default order is used.
            string sortColumn = string.IsNullOrEmpty(sort) ? null : GetSortColumn(sort);
            if (sortColumn != null && SecureHelper.IsSafeSqlString(sort))
            {
                // isAsc defaults to false, so a known column with no direction given sorts
                // descending.
                sqlWhere.AppendFormat(" ORDER BY {0} {1}", sortColumn, isAsc ? "ASC" : "DESC");
            }
            else
            {
                sqlWhere.Append(" ORDER BY `Sort` DESC,CreateTime DESC");
            }

            // The derived table holds the current company and shop's goods that are not deleted,
            // not gifts, not weighable, single-spec and of type 1 or 2. It is left-joined to shelf
            // records and freight templates, so goods never shelved still appear, with
            // ShelvesStatus 0 and empty template fields.
            string tables = $@"(SELECT a.Id,a.GoodsCode,a.GoodsName,a.NameCode,a.GoodsClass,a.GoodsType,a.Price,a.Images,a.IsGift,a.ExchangePoint,a.Specials,a.MinDiscount,a.IsShelf,a.IsDiscount,a.Sort,a.MeasureUnit,a.CreateTime,c.TemplateName,c.FreightTemplate,c.UniformTemplateFee,c.ServiceArea,IFNULL(b.ShelvesStatus,0)ShelvesStatus  from tbl_goods a  LEFT JOIN wx_mall_shelves_goods b ON a.Id=b.GoodsID and a.ShopID=b.ShopID and a.CompId=b.CompId LEFT JOIN wx_freight_rules_template c ON b.FreightTemplateID = c.Id and b.CompId = c.CompId WHERE a.CompID={_WorkContext.CompID} AND a.ShopID='{_WorkContext.MShopID}'
 AND  a.IsDelete=0 and a.IsGift=0 and a.IsWeighable=0 and a.SpecsType=0 and (a.GoodsType=1 or a.GoodsType=2))t";

            // GetPaged sets total through the out parameter and returns only the requested page.
            return _GarvetraDapperHelper.Instance.GetPaged<WxMallShelversGoodsOutputDto>(page, rows, tables, sqlWhere.ToString(), out total);
        }


        /// <summary>
        /// 获取商城货品页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="openId"></param>
        /// <param name="filterDto"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<WxMallShelversGoodsOutputDto> GetMallGoodsPageList(int page, int rows, out int total, string openId
          , WxMallShelvesGoodsFilterDto filterDto, string sort, bool isAsc = false)
        {
            StringBuilder sqlWhere = new StringBuilder();
            sqlWhere.Append(" 1=1 ");
            // Unlike the management list, only shelved goods (ShelvesStatus=1) are returned. These
            // conditions refer to columns of the derived table t built below.
            sqlWhere.Append($" AND CompID={_WorkContext.CompID} AND IsDelete=0 AND IsGift=0 AND ShelvesStatus=1 and (GoodsType=1 or GoodsType=2)");

            if (!string.IsNullOrEmpty(filterDto.GoodsName) && SecureHelper.IsSafeSqlString(filterDto.GoodsName))
            {
                string goodsName = MySql.Data.MySqlClient.MySqlHelper.EscapeString(filterDto.GoodsName);
                sqlWhere.Append($" AND (GoodsCode like N'%{goodsName}%' or GoodsName like N'%{goodsName}%' or NameCode like N'%{goodsName}%')");
            }
            string sortColumn = string.IsNullOrEmpty(sort) ? null : GetSortColumn(sort);
            if (sortColumn != null && SecureHelper.IsSafeSqlString(sort))
            {
                sqlWhere.Append($" ORDER BY {sortColumn} {(isAsc ? "ASC" : "DESC")}");
            }
            else
            {
                sqlWhere.Append(" ORDER BY `Sort` DESC,CreateTime DESC");
            }

            // The inner join keeps only goods that have a shelf record for the context's shop, and
            // SalesCount is exposed as Number.
            string tables = $@"(SELECT mg.ShelvesStatus,g.Id,g.GoodsName,g.GoodsCode,g.GoodsClass,g.NameCode,g.Price,g.GoodsType,g.Images, g.Specials,g.IsDiscount,g.MinDiscount,g.CompID,g.IsDelete,g.IsGift,g.IsShelf,g.CreateTime,g.SalesCount Number,g.Sort,g.MeasureUnit FROM wx_mall_shelves_goods mg INNER JOIN tbl_goods g ON mg.GoodsID=g.Id AND mg.CompID=g.CompID AND mg.shopId='{_WorkContext.MShopID}' ORDER BY g.Sort DESC,g.CreateTime DESC)t";

            List<WxMallShelversGoodsOutputDto> list = _GarvetraDapperHelper.Instance.GetPaged<WxMallShelversGoodsOutputDto>(page, rows, tables, sqlWhere.ToString(), out total).ToList();

            WxMemberService wxMemberService = new WxMemberService(_WorkContext);
            // A null member is handled below as a non-member.
            var member = wxMemberService.GetWxMemberLevel(openId);
            List<ClassDiscountRulesModel> classDiscountRulesModels = new List<ClassDiscountRulesModel>();
            // The stored text "null" is treated like an empty value, which leaves the rule list
            // empty.
            if (member != null && !string.IsNullOrWhiteSpace(member.ClassDiscountRules) && member.ClassDiscountRules != "null")
            {
                // The class rules are parsed once here instead of once per item in the loop.
                classDiscountRulesModels = member.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
            }
            if (list != null)
            {
                foreach (var item in list)
                {
                    if (member != null)
                    {
                        // Specials is overwritten with the member's price, worked out from the
                        // class rules, the member, the goods class, the list price, the discount
                        // flag, the current special price and the minimum discount.
                        item.Specials = wxMemberService.GetMemDiscountPrice(classDiscountRulesModels, member, item.GoodsClass, item.Price, item.IsDiscount, item.Specials, item.MinDiscount);
                    }
                    else
                    {
                        // A visitor who is not a member sees the list price as Specials, and any
                        // stored special price is dropped.
                        item.Specials = item.Price;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 增加商城商品
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveWxMallShelvesGoods(WxMallShelvesGoodsInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            List<WxMallShelvesGoods> logData = new List<WxMallShelvesGoods>();
            // The cached list holds every shelf record of the company, so each goods id is matched
            // in memory instead of with a query.
            var entitys =  GetCacheList();

            // Each goods id is looked up first; an id with no goods record is skipped and does not
            // appear in the log.
            inputDto.GoodsIDs.ForEach(goodsid =>
            {
                var goodsinfo = new GoodsInfoService(_WorkContext).GetByID(goodsid);
                if (goodsinfo != null)
                {
                    // The match uses the work-context shop, the same shop a new record takes, so a
                    // repeated save updates the existing record.
                    var wx_mall_shelves_goodsInfo = entitys.FirstOrDefault(p => p.GoodsID == goodsid && p.ShopID == _WorkContext.ShopID);
                    if (wx_mall_shelves_goodsInfo == null)
                    {
                        wx_mall_shelves_goodsInfo = new WxMallShelvesGoods();
                        wx_mall_shelves_goodsInfo.Create(_WorkContext.User);
                        wx_mall_shelves_goodsInfo.Id = IdWorker.Current.nextId();
                        wx_mall_shelves_goodsInfo.GoodsID = goodsid;
                        wx_mall_shelves_goodsInfo.ShopID = _WorkContext.ShopID;
                        // The first save always shelves the goods (status 1), whatever
                        // inputDto.ShelvesStatus says; only later saves apply the requested
                        // status.
                        wx_mall_shelves_goodsInfo.ShelvesStatus = 1;
                        _wx_mall_shelves_goodsRepository.Create(wx_mall_shelves_goodsInfo);
                    }
                    else
                    {
                        wx_mall_shelves_goodsInfo.ShelvesStatus = inputDto.ShelvesStatus;
                        wx_mall_shelves_goodsInfo.Modify(_WorkContext.User);
                        _wx_mall_shelves_goodsRepository.Update(wx_mall_shelves_goodsInfo);
                    }
                    logData.Add(wx_mall_shelves_goodsInfo);
                }

            });
            // Status is 1 when the commit succeeds and 0 otherwise.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // The cache is cleared only after success, so the next GetCacheList reloads from
                // the repository and includes the new records.
                RemoveCacheList();
            }
            // The log is written whether or not the commit succeeded; it carries the records that
            // were attempted and the commit status.
            CreateLog(null, logData, ActionsType.Modify, I18n.T("商品上下架"), "", (byte)result.status);

            return result;
        }

        /// <summary>
        /// 设置商品统一运费模板
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SettingFreightTemplate(WxMallShelvesGoodsFreightTemplateDto inputDto)
        {
            ToResultJson result = new ToResultJson();

            inputDto.GoodsIDs.ForEach(goodsid =>
            {
                var goodsinfo = new GoodsInfoService(_WorkContext).GetByID(goodsid);
                if (goodsinfo != null)
                {
                    // An existing shelf record is looked up by company, goods and the ShopID given
                    // in the input.
                    var wx_mall_shelves_goodsInfo = _wx_mall_shelves_goodsRepository.Find(x => x.CompID == _WorkContext.CompID && x.GoodsID == goodsinfo.Id && x.ShopID == inputDto.ShopID);
                    if (wx_mall_shelves_goodsInfo == null)
                    {
                        wx_mall_shelves_goodsInfo = new WxMallShelvesGoods();
                        wx_mall_shelves_goodsInfo.Id = IdWorker.Current.nextId();

                        // An empty FreightTemplateID means a uniform fee. A new type-1 template
                        // named after the goods is created with inputDto.Price as its fee, one
                        // template per goods.
                        if (string.IsNullOrEmpty(inputDto.FreightTemplateID))
                        {
                            var wxFreightRulesTemplate = new WxFreightRulesTemplate();
                            wxFreightRulesTemplate.Id = IdWorker.Current.nextId();
                            wxFreightRulesTemplate.TemplateName = $"{goodsinfo.GoodsName}的统一模板";
                            wxFreightRulesTemplate.UniformTemplateFee = inputDto.Price;
                            wxFreightRulesTemplate.CompID = _WorkContext.CompID;
                            wxFreightRulesTemplate.FreightTemplate = 1;
                            wxFreightRulesTemplate.CreateTime = DateTime.Now.ToLongValue();
                            wxFreightRulesTemplate.ServiceArea = "";
                            _WxFreightRulesTemplateRepository.Create(wxFreightRulesTemplate);
                            wx_mall_shelves_goodsInfo.FreightTemplateID = wxFreightRulesTemplate.Id;
                        }
                        else
                        {
                            wx_mall_shelves_goodsInfo.FreightTemplateID = inputDto.FreightTemplateID;
                        }
                        wx_mall_shelves_goodsInfo.GoodsID = goodsinfo.Id;
                        wx_mall_shelves_goodsInfo.ShopID = _WorkContext.ShopID;
                        // Unlike SaveWxMallShelvesGoods, this path sets no ShelvesStatus on the
                        // new record.
                        wx_mall_shelves_goodsInfo.Create(_WorkContext.User);
                        _wx_mall_shelves_goodsRepository.Create(wx_mall_shelves_goodsInfo);
                    }
                    else
                    {
                        //获取统一运费模板
                        WxFreightRulesTemplate wxFreightRulesTemplate = _WxFreightRulesTemplateRepository.Find(p => p.Id == wx_mall_shelves_goodsInfo.FreightTemplateID && p.FreightTemplate == 1);
                        // The previous template is deleted only if it is a uniform (type 1) one
                        // like those this method creates; templates of other types are kept.
                        if (wxFreightRulesTemplate != null)
                        {
                            //删除
                            _WxFreightRulesTemplateRepository.Delete(wxFreightRulesTemplate);
                        }
                        // Because the old uniform template is deleted before the new one is
                        // created, setting a uniform fee again gives the goods a fresh template id
                        // each time.
                        if (string.IsNullOrEmpty(inputDto.FreightTemplateID))
                        {
                            wxFreightRulesTemplate = new WxFreightRulesTemplate();
                            wxFreightRulesTemplate.Id = IdWorker.Current.nextId();
                            wxFreightRulesTemplate.TemplateName = $"{goodsinfo.GoodsName}的统一模板";
                            wxFreightRulesTemplate.UniformTemplateFee = inputDto.Price;
                            wxFreightRulesTemplate.CompID = _WorkContext.CompID;
                            wxFreightRulesTemplate.FreightTemplate = 1;
                            wxFreightRulesTemplate.CreateTime = DateTime.Now.ToLongValue();
                            wxFreightRulesTemplate.ServiceArea = "";
                            _WxFreightRulesTemplateRepository.Create(wxFreightRulesTemplate);

                            wx_mall_shelves_goodsInfo.FreightTemplateID = wxFreightRulesTemplate.Id;
                        }
                        else
                        {
                            wx_mall_shelves_goodsInfo.FreightTemplateID = inputDto.FreightTemplateID;
                        }
                        wx_mall_shelves_goodsInfo.Modify(_WorkContext.User);
                        _wx_mall_shelves_goodsRepository.Update(wx_mall_shelves_goodsInfo);
                    }
                }
            });

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            // Unlike the shelving log, this log records the input DTO rather than the changed
            // entities, and it too is written on failure.
            CreateLog(null, inputDto, ActionsType.Modify, I18n.T("设置运费模板"), "", (byte)result.status);

            return result;
        }


        /// <summary>
        /// 获取本地缓存
        /// </summary>
        /// <returns></returns>
        public List<WxMallShelvesGoods> GetCacheList()
        {
            // The key uses the lowercased company code; for example code "ABC" gives
            // "abc:WxMallShelvesGoods:All". The factory loads all of the company's shelf records
            // only when the key is missing.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxMallShelvesGoods:All", () =>
            {
                return _wx_mall_shelves_goodsRepository.Get(p =>
                             p.CompID == _WorkContext.CompID);
            });
        }

        /// <summary>
        /// 移除本地缓存
        /// </summary>
        /// <returns></returns>
        public void RemoveCacheList()
        {
            // This must use the same key as GetCacheList, or saves would leave stale records in
            // the cache.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxMallShelvesGoods:All");
        }


        /// <summary>
        /// Returns the freight template id, goods name and goods id for each shelf record of the
        /// current company and shop. Because the WHERE clause requires g.IsDelete=0, records whose
        /// goods have no match or are deleted drop out despite the LEFT JOIN.
        /// </summary>
        public List<WxMallShelvesGoodsFreightTemplatePayDto> GetShelvesGoodsFreightTemplate()
        {
            string sql = $@" SELECT m.FreightTemplateID,g.GoodsName,g.Id FROM  wx_mall_shelves_goods m LEFT JOIN tbl_goods g ON m.GoodsID=g.Id and m.CompID=g.CompID
   WHERE m.CompID={_WorkContext.CompID} and m.ShopID={_WorkContext.MShopID} and g.IsDelete=0";

            return _GarvetraDapperHelper.Instance.Get<WxMallShelvesGoodsFreightTemplatePayDto>(sql)
              ;
        }

        /// <summary>
        /// Looks up public instance properties of the output DTO, ignoring case and outer spaces,
        /// and returns the declared name in backticks; for example " price" gives "`Price`".
        /// </summary>
        private static string GetSortColumn(string sort)
        {
            PropertyInfo property = typeof(WxMallShelversGoodsOutputDto).GetProperty(sort.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property == null ? null : $"`{property.Name}`";
        }
    }
}
