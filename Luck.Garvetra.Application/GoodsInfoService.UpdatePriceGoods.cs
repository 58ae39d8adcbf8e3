/*
 * Builds the goods list and the pre-check for a batch price change, both scoped to the company and
 * gift flag taken from _WorkContext. GetGoodsListByPagedForUpPrice and GetCheckGoods each choose a
 * WHERE fragment. It comes either from a trimmed, escaped keyword or, when IsAdvancedFilter is
 * nonzero, from GetAdvancedFilterConditionsForUpPrice. The fragment is spliced into raw MySQL text
 * and run through MySqlDapperRepository on the read connection. When MShopID differs from ShopID,
 * the listing is narrowed to the current shop. The listing labels each row with a type name, while
 * the check returns a ToResultJson saying whether the matched goods may be repriced.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.TuyaIoT;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.LogStrategy.MySql;
using MySql.Data.MySqlClient;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
  public partial class GoodsInfoService : ServiceBase
  {
    /// <summary>
    /// 获取改价商品
    /// </summary>
    public List<UpdatePricesGoodsDto> GetGoodsListByPagedForUpPrice(GoodsAdvancedFilterDto filterDto, out int total, int IsGift, IDictionary<string, string> parameters, string key = "", int IsAdvancedFilter = 0)
    {
      var CustomFieldsService = new CustomFieldsService(_WorkContext);
      CustomTypeEnum customType;
      if (IsGift == 1)
        customType = CustomTypeEnum.Gift;
      else
        customType = CustomTypeEnum.Goods;
      // Gift and ordinary goods have separate custom field sets. The list is only consumed when
      // the advanced filter path builds its conditions.
      var fields = CustomFieldsService.GetCustomFields(customType, true, true);

      string CompIDD = "";
      string CompIDDz = "";
      string CompIDDC = "";
      string ShopID = "";
      // When MShopID differs from ShopID, four fragments bind the current shop: CompIDD on goods
      // rows, CompIDDz on shop-setting rows, CompIDDC inside the NOT EXISTS probes, and ShopID on
      // the shop-expanded branches. Otherwise only CompIDDC is set, so NOT EXISTS looks for
      // settings belonging to each goods row's own shop.
      if (_WorkContext.MShopID != _WorkContext.ShopID)
      { CompIDD = " AND g.ShopID='" + _WorkContext.ShopID + "'"; CompIDDz = " AND h.ShopID='" + _WorkContext.ShopID + "'"; CompIDDC = " AND ShopID='" + _WorkContext.ShopID + "'"; ShopID = " AND sh.ID='" + _WorkContext.ShopID + "'"; }
      else CompIDDC = " AND ShopID=g.ShopID";
      // Slots are positional: {0} sqlCon4, {1} CompIDD, {2} CompIDDz, {3} CompIDDC, {4} orderBy,
      // {5} sqlCon2, {6} sqlCon24, {7} sqlCon42, {8} ShopID. For SellingPriceType 1 goods, rows
      // come from stored shop settings, from the goods' own spec or base price where no setting
      // exists, and from each active, undeleted shop paired with goods lacking a setting there.
      // SellingPriceType 0 goods list their spec or base price. UNION drops identical rows, and
      // FOUND_ROWS() then returns the count matched by the SQL_CALC_FOUND_ROWS query.
      string sqllist = @"SELECT SQL_CALC_FOUND_ROWS * FROM(
SELECT
		g.Id as GoodsID,		
		s.Id as SpecsID,
        h.Id as ShopSettingID,
		g.GoodsCode,
		s.SpecsNo,
		s.SpecsDetail,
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
		LEFT JOIN tbl_goods g ON g.Id=h.GoodsID and g.ShopID=h.GoodsShopID
	  Left JOIN tbl_goods_specs s on s.GoodsID=g.Id and s.Id=h.SpecsID
left join tbl_shop sh on sh.Id=h.ShopID
	WHERE
		1 = 1 
		And g.SellingPriceType=1
		AND g.GoodsType != 3
		AND g.IsDelete = 0{2}{5} 		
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
	  Left JOIN tbl_goods_specs s on s.GoodsID=g.Id
left join tbl_shop sh on sh.Id=g.ShopID
	WHERE
		1 = 1 
		And g.SellingPriceType=1
		AND g.SpecsType = 1
		AND g.GoodsType != 3
		AND NOT EXISTS (select 1 from tbl_goods_shopsetting where GoodsID=g.Id{3})
		AND g.IsDelete = 0{1}{5} 		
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
left join tbl_shop sh on sh.Id=g.ShopID
	WHERE
		1 = 1 
		And g.SellingPriceType=1
		AND g.SpecsType = 0
		AND g.GoodsType != 3
	    AND NOT EXISTS (select 1 from tbl_goods_specs where GoodsID=g.Id)
	    AND NOT EXISTS (select 1 from tbl_goods_shopsetting where GoodsID=g.Id{3})
		AND g.IsDelete = 0{1}{0} 		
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
		LEFT JOIN tbl_goods g ON s.GoodsID = g.Id
left join tbl_shop sh on sh.Id=g.ShopID
	WHERE
		1 = 1 
		AND g.SpecsType = 1
		And g.SellingPriceType=0
		AND g.GoodsType != 3
		AND g.IsDelete = 0{1}{5}	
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
left join tbl_shop sh on sh.Id=g.ShopID
	WHERE
		1 = 1 
		AND g.SpecsType = 0
		And g.SellingPriceType=0
		AND g.GoodsType != 3
		AND g.IsDelete = 0{1}{0}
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
LEFT JOIN tbl_goods g ON g.Id = p.GoodsID	
WHERE
	1 = 1 
	AND g.SellingPriceType = 1 
	AND g.SpecsType = 1 
	AND g.GoodsType != 3
    AND sh.State=1
    AND sh.IsDelete=0
	AND NOT EXISTS(select 1 from tbl_goods_shopsetting where GoodsID=g.Id and SpecsID=p.Id and ShopID=sh.Id)
    AND g.IsDelete = 0{6}{8}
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
    AND sh.State=1
    AND sh.IsDelete=0
	AND NOT EXISTS(select 1 from tbl_goods_shopsetting where GoodsID=g.Id and ShopID=sh.Id)
    AND g.IsDelete = 0{7}{8}
) t {4};SELECT FOUND_ROWS() as total; ";
      // Four variants exist because the branches alias tables differently. sqlCon4 serves branches
      // without a spec join, sqlCon2 those joining specs as s, sqlCon24 the shop-expanded branch
      // joining specs as p, and sqlCon42 the shop-expanded branch without specs. The last two also
      // bind sh.CompID.
      string sqlCon4 = "";
      string sqlCon2 = "";
      string sqlCon24 = "";
      string sqlCon42 = "";
      if (IsAdvancedFilter == 0)
      {
        // key must not be null, since Trim is called on it. A whitespace-only key counts as empty
        // and leaves only the company and gift conditions.
        if (string.IsNullOrEmpty(key.Trim()))
        {
          sqlCon4 = string.Format(" and g.CompID = {0} AND g.IsGift = {1}", _WorkContext.CompID, IsGift);
          sqlCon2 = string.Format(" and g.CompID = {0} AND g.IsGift = {1}", _WorkContext.CompID, IsGift);
          sqlCon24 = string.Format(" and sh.CompID = {0} and g.CompID = {0} AND g.IsGift = {1}", _WorkContext.CompID, IsGift);
          sqlCon42 = string.Format(" and sh.CompID = {0} and g.CompID = {0} AND g.IsGift = {1}", _WorkContext.CompID, IsGift);
        }
        else
        {
          // The keyword matches GoodsCode or NameCode exactly, GoodsName as a substring, or a
          // secondary code of the same company. It is trimmed and passed through
          // MySqlHelper.EscapeString before being quoted. For example, key " A1 " becomes A1 and
          // matches GoodsName 'XA1Y'.
          sqlCon4 = string.Format(" and g.CompID = {0} AND g.IsGift = {1} AND (g.GoodsCode = '{2}' OR g.NameCode = '{2}' OR "
              + " g.GoodsName LIKE '%{2}%' or g.Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))",
              _WorkContext.CompID, IsGift, MySqlHelper.EscapeString(key.Trim()));
          // Same match as sqlCon4, plus an exact spec number through the s alias, which only
          // exists in branches that join tbl_goods_specs as s.
          sqlCon2 = string.Format(" and g.CompID = {0} AND g.IsGift = {1} AND (s.SpecsNo='{2}' OR g.GoodsCode = '{2}' OR g.NameCode = '{2}' OR "
              + " g.GoodsName LIKE '%{2}%' or g.Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))",
              _WorkContext.CompID, IsGift, MySqlHelper.EscapeString(key.Trim()));
          // Spec number is tested through p, the alias the shop-expanded spec branch uses for
          // tbl_goods_specs.
          sqlCon24 = string.Format(" and sh.CompID = {0} and g.CompID = {0} AND g.IsGift = {1} AND (p.SpecsNo='{2}' OR g.GoodsCode = '{2}' OR g.NameCode = '{2}' OR "
              + " g.GoodsName LIKE '%{2}%' or g.Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))",
              _WorkContext.CompID, IsGift, MySqlHelper.EscapeString(key.Trim()));
          sqlCon42 = string.Format(" and sh.CompID = {0} and g.CompID = {0} AND g.IsGift = {1} AND (g.GoodsCode = '{2}' OR g.NameCode = '{2}' OR "
              + " g.GoodsName LIKE '%{2}%' or g.Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))",
              _WorkContext.CompID, IsGift, MySqlHelper.EscapeString(key.Trim()));
        }
      }
      else
      {
        // The advanced fragment refers only to g columns, so one string fits every branch. The
        // shop-expanded branches additionally restrict sh to the company.
        var strWHere = GetAdvancedFilterConditionsForUpPrice(filterDto, IsGift, parameters, fields);
        sqlCon4 = strWHere;
        sqlCon2 = strWHere;
        sqlCon24 = " and sh.CompID =" + _WorkContext.CompID.ToString() + strWHere;
        sqlCon42 = " and sh.CompID =" + _WorkContext.CompID.ToString() + strWHere;
      }
      // Ordering applies to the derived table t, after all branches are unioned.
      string orderBy = string.Format(" order by GoodsId asc ");
      // Argument order must match the slot numbers in sqllist; swapping two would put conditions
      // on tables the branch does not alias.
      string sql = string.Format(sqllist, sqlCon4.ToString(), CompIDD, CompIDDz, CompIDDC, orderBy, sqlCon2.ToString(), sqlCon24, sqlCon42, ShopID);
      // total receives the count produced by the FOUND_ROWS statement.
      var goodslins = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<UpdatePricesGoodsDto>(sql, out total);
      if (goodslins.Count > 0)
      {
        foreach (var l in goodslins)
        {
          // A null or empty SpecsId is normalized to an empty string, so rows from branches that
          // select NULL never carry null.
          if (l.SpecsId != "" && l.SpecsId != null)
          {
            l.SpecsId = l.SpecsId;
          }
          else
          {
            l.SpecsId = "";
          }
          // ShopSettingID is only filled by the stored-setting branch; all other rows end up with
          // an empty string.
          if (l.ShopSettingID != "" && l.ShopSettingID != null)
          {
            l.ShopSettingID = l.ShopSettingID;
          }
          else
          {
            l.ShopSettingID = "";
          }
          // The checks run in order, so GoodsType wins over SpecsType, which wins over
          // IsWeighable. A GoodsType 1 row with SpecsType 1 and IsWeighable 1 is labelled 多规格, and
          // 普通 is the fallback.
          if (l.GoodsType == 5)
          {
            l.GoodsTypeName = "套餐";

          }
          else if (l.GoodsType == 4)
          {
            l.GoodsTypeName = "计次";
          }
          else if (l.GoodsType == 3)
          {
            l.GoodsTypeName = "计时";
          }
          else if (l.GoodsType == 2)
          {
            l.GoodsTypeName = "服务";
          }
          else if (l.SpecsType == 1)
          {
            l.GoodsTypeName = "多规格";
          }
          else if (l.IsWeighable == 1)
          {
            l.GoodsTypeName = "称重";
          }
          else
          {
            l.GoodsTypeName = "普通";
          }
        }
      }

      return goodslins;
    }
    /// <summary>
    /// 选定
    /// </summary>
    public ToResultJson GetCheckGoods(GoodsAdvancedFilterDto filterDto, int IsGift, IDictionary<string, string> parameters, string key = "", int IsAdvancedFilter = 0)
    {
      // Custom fields are loaded as in the listing so the advanced filter builds the same
      // conditions, and the check covers the same goods the list would show.
      var CustomFieldsService = new CustomFieldsService(_WorkContext);
      CustomTypeEnum customType;
      if (IsGift == 1)
        customType = CustomTypeEnum.Gift;
      else
        customType = CustomTypeEnum.Goods;
      var fields = CustomFieldsService.GetCustomFields(customType, true, true);


      // Grouping by the goods columns collapses the spec join, so each goods item gives one row
      // even when several of its specs match. The LEFT JOIN keeps goods without specs while still
      // allowing s.SpecsNo to be tested.
      string checkSqlFormat = @"select g.Id,g.ShopID,g.GoodsType,g.SellingPriceType from tbl_goods g left join tbl_goods_specs s on s.GoodsID=g.Id where 1=1{0} group by g.Id,g.ShopID,g.GoodsType,g.SellingPriceType";
      string sqlCon2 = "";
      if (IsAdvancedFilter == 0)
      {
        if (string.IsNullOrEmpty(key.Trim()))
        {
          sqlCon2 = string.Format(" and g.CompID = {0} AND g.IsGift = {1}", _WorkContext.CompID, IsGift);
        }
        else
        {
          // Same keyword rule as sqlCon2 in the listing, including exact spec number through s.
          sqlCon2 = string.Format(" and g.CompID = {0} AND g.IsGift = {1} AND (s.SpecsNo='{2}' OR g.GoodsCode = '{2}' OR g.NameCode = '{2}' OR "
              + " g.GoodsName LIKE '%{2}%' or g.Id in (select GoodsId from tbl_goods_secondarycode where SecondaryCode='{2}' and CompID = {0}))",
              _WorkContext.CompID, IsGift, MySqlHelper.EscapeString(key.Trim()));
        }
      }
      else
        sqlCon2 = GetAdvancedFilterConditionsForUpPrice(filterDto, IsGift, parameters, fields);
      string checkSql = string.Format(checkSqlFormat, sqlCon2.ToString());
      var locks = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<UpdatePricesGoodsDto>(checkSql);
      // No match fails with goodsNumbers 0. Only a single match is inspected further; with two or
      // more matches the method returns success without checking GoodsType or shop ownership.
      if (locks.Count == 0)
        return new ToResultJson(0, "009991", "未找到匹配的商品！", new { goodsNumbers = 0 });
      else if (locks.Count == 1)
      {
        foreach (var item in locks)
        {
          if (item.GoodsType == 3)
            return new ToResultJson(0, "009991", "计时商品不能改价！", new { goodsNumbers = 0 });
          // In a context where MShopID differs from ShopID, goods owned by another shop are
          // refused when SellingPriceType is 0. This matches the listing, which builds per-shop
          // rows only for SellingPriceType 1.
          if (_WorkContext.MShopID != _WorkContext.ShopID)
          {
            if (item.ShopID != _WorkContext.ShopID && item.SellingPriceType == 0)
              return new ToResultJson(0, "009991", "此商品暂不支持改价！", new { goodsNumbers = 0 });
          }
        }
      }

      return new ToResultJson(1, "000000", "符合条件");
    }
    #region 辅助方法 
    /// <summary>
    /// 获取改价商品高级查询中的查询条件片段
    /// </summary>
    private string GetAdvancedFilterConditionsForUpPrice(GoodsAdvancedFilterDto filterDto, int IsGift, IDictionary<string, string> parameters, List<CustomFieldsOutputDto> fields)
    {
      // Every piece starts with " and" or " AND", so the result is appended directly after WHERE
      // 1=1 or another condition. The company and gift conditions are always present.
      StringBuilder filterConditions = new StringBuilder();
      filterConditions.AppendFormat(" and g.CompID = {0}", _WorkContext.CompID);
      filterConditions.Append(" AND");
      filterConditions.AppendFormat(" g.IsGift = {0}", IsGift);

      if (!string.IsNullOrEmpty(filterDto.GoodsName))
      {
        filterConditions.AppendFormat(" and (g.GoodsName LIKE '%{0}%' OR g.GoodsCode  LIKE '%{0}%' OR g.NameCode  LIKE '%{0}%')", MySqlHelper.EscapeString(filterDto.GoodsName));
      }
      // An empty value or "0" means no category filter.
      if (!string.IsNullOrEmpty(filterDto.GoodsClass) && filterDto.GoodsClass != "0")
      {
        // Only direct children of the chosen class are collected, plus the class itself. With
        // class A having children B and C, the clause becomes g.GoodsClass in ('B','C','A');
        // grandchildren are not matched.
        var categoryIdList = _GoodsClassRepository.Get(m => m.ParentID == filterDto.GoodsClass && m.CompID == _WorkContext.CompID, null, true).Select(m => m.Id).ToList();
        categoryIdList.Add(filterDto.GoodsClass);
        filterConditions.AppendFormat(" and g.GoodsClass in ({0})", categoryIdList.Select(id => "'" + MySqlHelper.EscapeString(id ?? "") + "'").Join(","));
      }

      // The filter's GoodsType code differs from the column. 1 means GoodsType 1 goods that are
      // neither weighable nor multi-spec, 2 and 3 match the column directly, 4 selects any
      // weighable goods and 5 any multi-spec goods. Other positive values add nothing.
      if (filterDto.GoodsType > 0)
      {
        if (filterDto.GoodsType == 1)
        {
          filterConditions.AppendFormat(" AND g.GoodsType = {0} AND g.IsWeighable=0 AND g.SpecsType=0 ", filterDto.GoodsType);
        }
        else if (filterDto.GoodsType == 2 || filterDto.GoodsType == 3)
        {
          filterConditions.AppendFormat(" AND g.GoodsType = {0}", filterDto.GoodsType);
        }
        else if (filterDto.GoodsType == 4)
        {
          filterConditions.Append(" AND g.IsWeighable = 1");
        }
        else if (filterDto.GoodsType == 5)
        {
          filterConditions.Append(" AND g.SpecsType = 1");
        }
      }
      if (!string.IsNullOrWhiteSpace(filterDto.MasterID))
      {
        // MasterID is compared with the creator id stored in CreateUid.
        filterConditions.AppendFormat(" and g.CreateUid = '{0}'", MySqlHelper.EscapeString(filterDto.MasterID));
      }
      // Gifts are filtered by ExchangePoint, other goods by Price and MinDiscount. An operator
      // value outside the five cases adds no clause, so the operator also turns each bound on or
      // off.
      if (IsGift == 1)
      {
        switch ((LogicOperators)filterDto.ExchangePoint_Opt)
        {
          case LogicOperators.GreaterThan:
            filterConditions.AppendFormat(" AND g.ExchangePoint > {0}", filterDto.ExchangePoint);
            break;
          case LogicOperators.LessThan:
            filterConditions.AppendFormat(" AND g.ExchangePoint < {0}", filterDto.ExchangePoint);
            break;
          case LogicOperators.EqualTo:
            filterConditions.AppendFormat(" AND g.ExchangePoint = {0}", filterDto.ExchangePoint);
            break;
          case LogicOperators.GreaterThanOrEqualTo:
            filterConditions.AppendFormat(" AND g.ExchangePoint >= {0}", filterDto.ExchangePoint);
            break;
          case LogicOperators.LessThanOrEqualTo:
            filterConditions.AppendFormat(" AND g.ExchangePoint <= {0}", filterDto.ExchangePoint);
            break;
        }
      }
      else
      {
        switch ((LogicOperators)filterDto.Price_Opt)
        {
          case LogicOperators.GreaterThan:
            filterConditions.AppendFormat(" AND g.Price > {0}", filterDto.Price);
            break;
          case LogicOperators.LessThan:
            filterConditions.AppendFormat(" AND g.Price < {0}", filterDto.Price);
            break;
          case LogicOperators.EqualTo:
            filterConditions.AppendFormat(" AND g.Price = {0}", filterDto.Price);
            break;
          case LogicOperators.GreaterThanOrEqualTo:
            filterConditions.AppendFormat(" AND g.Price >= {0}", filterDto.Price);
            break;
          case LogicOperators.LessThanOrEqualTo:
            filterConditions.AppendFormat(" AND g.Price <= {0}", filterDto.Price);
            break;
        }

        // MinDiscount is bounded independently of Price, so both conditions can apply together.
        switch ((LogicOperators)filterDto.MinDiscount_Opt)
        {
          case LogicOperators.GreaterThan:
            filterConditions.AppendFormat(" AND g.MinDiscount > {0}", filterDto.MinDiscount);
            break;
          case LogicOperators.LessThan:
            filterConditions.AppendFormat(" AND g.MinDiscount < {0}", filterDto.MinDiscount);
            break;
          case LogicOperators.EqualTo:
            filterConditions.AppendFormat(" AND g.MinDiscount = {0}", filterDto.MinDiscount);
            break;
          case LogicOperators.GreaterThanOrEqualTo:
            filterConditions.AppendFormat(" AND g.MinDiscount >= {0}", filterDto.MinDiscount);
            break;
          case LogicOperators.LessThanOrEqualTo:
            filterConditions.AppendFormat(" AND g.MinDiscount <= {0}", filterDto.MinDiscount);
            break;
        }
      }

      if (filterDto.CreateTime_BTime.HasValue)
      {
        // Bounds are compared as the numbers ToLongValue produces, which must match how CreateTime
        // is stored.
        filterConditions.AppendFormat(" AND g.CreateTime >= {0}", Convert.ToDateTime(filterDto.CreateTime_BTime).ToLongValue());
      }
      if (filterDto.CreateTime_ETime.HasValue)
      {
        // The end date is moved one day later with a strict <. So when ETime is a midnight date,
        // goods created at any time on that day still match.
        filterConditions.AppendFormat(" AND g.CreateTime < {0}", Convert.ToDateTime(filterDto.CreateTime_ETime).AddDays(1).ToLongValue());
      }

      // Custom-field filtering runs only when parameters has entries. The helper's result is
      // placed inside g.Id in (...), and an empty result leaves the Id unconstrained.
      if (parameters != null && parameters.Any())
      {
        var goodsIdsSql = GetCustomFieldsFilterConditions(parameters, IsGift, fields);
        if (!string.IsNullOrEmpty(goodsIdsSql))
        {
          filterConditions.AppendFormat(" and g.Id in ({0})", goodsIdsSql);
        }
      }

      return filterConditions.ToString();
    }
    #endregion
  }
}
