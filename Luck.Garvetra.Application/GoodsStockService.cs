/*
 * Serves stock and goods lookups for one company and shop. It builds MySQL text and runs it
 * through Dapper-based repositories on the read connection, with a few entity-repository reads
 * alongside. Most queries UNION two branches: multi-spec goods reached through tbl_goods_specs,
 * and single-spec goods read straight from tbl_goods, each with its own WHERE fragment. Company
 * and shop come from _WorkContext on every call. Paged methods pair SQL_CALC_FOUND_ROWS with a
 * trailing SELECT FOUND_ROWS() in the same batch to fill the out total. The export method does not
 * query; it stores finished SQL in a pending task log entry.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Keeps no state between calls beyond the repositories and helper created in the constructor;
    /// every query method rebuilds its SQL from the current _WorkContext.
    /// </summary>
    public class GoodsStockService : ServiceBase
    {
        /// <summary>
        /// Entity repositories used for the LINQ-based reads: single stock rows, spec rows, spec
        /// details and per-shop goods settings. All are created in the constructor against the same
        /// unit of work.
        /// </summary>
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsStockRepository _GoodsStockRepository;
        private readonly ISysConsumeConfigRepository _SysConsumeConfigRepository;
        private readonly IGoodsSpecsDetailRepository _GoodsSpecsDetailRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IGoodsShopSettingRepository _GoodsShopSettingRepository;
        /// <summary>
        /// Dapper helper bound to the read connection. Only the tag print listing queries through
        /// it; the other SQL methods each open their own MySqlDapperRepository.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public GoodsStockService(ChainWorkContext _WorkContext)
          : base(_WorkContext)
        {
            // Each repository receives both the write context and the read context of the base
            // class's unit of work, so all of them work against the same pair of contexts.
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysConsumeConfigRepository = new SysConsumeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsDetailRepository = new GoodsSpecsDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsShopSettingRepository = new GoodsShopSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The helper is fixed to MySQL and the read connection string, matching the
            // MySQL-specific SQL (IFNULL, CONCAT, FOUND_ROWS, SQL_CALC_FOUND_ROWS) used
            // throughout.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// Looks up goods that already have a stock row in the current shop, unpaged. The first
        /// UNION branch walks spec rows joined to their stock and goods; the second takes
        /// single-spec goods joined to stock by goods id. In the spec branch the key matches spec
        /// number, goods code, name substring or secondary code. In the single-spec branch it
        /// matches only goods code or secondary code, so a name fragment finds multi-spec goods
        /// only.
        /// </summary>
        public List<SpecsGoodsDto> GetModelByKey(string key)
        {
            Dictionary<string, object> paras = new Dictionary<string, object>();
            // strWhere1 targets the spec branch (aliases p, g, s) and strWhere2 the single-spec
            // branch; they are spliced into {0} and {1} below. Filtering on g.GoodsType in the
            // spec branch also drops specs whose goods row failed the join condition g.SpecsType =
            // 1, because the g columns are then NULL.
            var strWhere1 = $" AND p.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0 AND p.IsDelete=0";
            var strWhere2 = $" AND g.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0";
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere1 += " AND ((p.SpecsNo = @key OR g.GoodsCode = @key OR g.GoodsName LIKE CONCAT('%', @key, '%') ) OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                strWhere2 += " AND (g.GoodsCode = @key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                // Both branches read the same @key parameter, so one dictionary entry serves the
                // whole statement.
                paras.AddOrReplace("key", key);
            }
            // Putting s.ShopID and s.Id IS NOT NULL in WHERE rather than in the join turns the
            // stock LEFT JOINs into inner matches. Goods or specs without a stock row for this
            // shop are dropped.
            strWhere1 += string.Format(" AND s.ShopID = '{0}'", _WorkContext.ShopID);
            strWhere2 += string.Format(" AND s.ShopID = '{0}'", _WorkContext.ShopID);
            strWhere1 += " AND s.Id IS NOT NULL";
            strWhere2 += " AND s.Id IS NOT NULL";
            // The two branches emit the same column list. The spec branch fills PXPrice from the
            // spec and leaves GXPrice NULL, and the single-spec branch does the reverse, so a
            // row's price sits in whichever column is non-null. UNION rather than UNION ALL
            // removes identical rows.
            var sql = string.Format(@"SELECT s.Id,g.Id GoodsID,g.GoodsCode,p.Id 
SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,IFNULL(s.StockNum,0) StockNum,NULL 
SpecsName,IFNULL( s.AveragePrice,0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images FROM tbl_goods_specs p LEFT JOIN 
tbl_goods_stock s ON s.SpecsId = p.Id and s.CompID = p.CompID LEFT JOIN tbl_goods g ON p.GoodsID = g.Id and p.CompID = g.CompID AND g.SpecsType = 1 
WHERE 1 = 1  {0}   
UNION 
SELECT s.Id,g.Id GoodsID,g.GoodsCode,NULL SpecsId, NULL SpecsNo,NULL SpecsDetail, g.GoodsName,g.XPrice GXPrice, NULL
PXPrice,s.StockNum,g.SpecsName,IFNULL(s.AveragePrice, 0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images FROM tbl_goods g LEFT JOIN tbl_goods_stock s ON s.GoodsID = g.Id and s.CompID = g.CompID WHERE 1=1 AND g.SpecsType = 0 {1}", strWhere1, strWhere2);
            // A fresh repository on the read connection string is created for each call.
            var Repository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return Repository.Get<SpecsGoodsDto>(sql, paras);
        }
        
        /// <summary>
        /// Same query as GetModelByKey, plus a stock condition that keeps only rows whose stock in
        /// the current shop is above zero. Goods with nothing on hand are therefore never returned.
        /// </summary>
        public List<SpecsGoodsDto> GetModelByKeyForAllocation(string key)
        {
            Dictionary<string, object> paras = new Dictionary<string, object>();
            var strWhere1 = $" AND p.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0 AND p.IsDelete=0";
            var strWhere2 = $" AND g.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0";
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere1 += " AND ((p.SpecsNo = @key OR g.GoodsCode = @key OR g.GoodsName LIKE CONCAT('%', @key, '%') ) OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                strWhere2 += " AND (g.GoodsCode = @key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                paras.AddOrReplace("key", key);
            }
            strWhere1 += string.Format(" AND s.ShopID = '{0}'", _WorkContext.ShopID);
            strWhere2 += string.Format(" AND s.ShopID = '{0}'", _WorkContext.ShopID);
            // StockNum > 0 also excludes NULL stock, which the s.Id IS NOT NULL check has already
            // ruled out.
            strWhere1 += " AND s.Id IS NOT NULL and s.StockNum>0";
            strWhere2 += " AND s.Id IS NOT NULL and s.StockNum>0";
            var sql = string.Format(@"SELECT s.Id,g.Id GoodsID,g.GoodsCode,p.Id 
SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,IFNULL(s.StockNum,0) StockNum,NULL 
SpecsName,IFNULL( s.AveragePrice,0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images FROM tbl_goods_specs p LEFT JOIN 
tbl_goods_stock s ON s.SpecsId = p.Id and s.CompID = p.CompID LEFT JOIN tbl_goods g ON p.GoodsID = g.Id AND p.CompID = g.CompID AND g.SpecsType = 1 
WHERE 1 = 1  {0}   
UNION 
SELECT s.Id,g.Id GoodsID,g.GoodsCode,NULL SpecsId, NULL SpecsNo,NULL SpecsDetail, g.GoodsName,g.XPrice GXPrice, NULL
PXPrice,s.StockNum,g.SpecsName,IFNULL(s.AveragePrice, 0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images FROM tbl_goods g LEFT JOIN tbl_goods_stock s ON s.GoodsID = g.Id and s.CompID = g.CompID WHERE 1=1 AND g.SpecsType = 0 {1}", strWhere1, strWhere2);
            var Repository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return Repository.Get<SpecsGoodsDto>(sql, paras);
        }
      
        /// <summary>
        /// Paged form of the stock lookup for the current shop, with an optional goods class
        /// filter. Unlike GetModelByKey, the key also matches NameCode and, in the single-spec
        /// branch, name substrings. The total returned through out is the row count of the whole
        /// UNION before LIMIT.
        /// </summary>
        public List<SpecsGoodsDto> GetGoodsPageList(int page, int rows, out int total, string key,string classid)
        {
            List<string> goodClassIds = new List<string> { };
            if (!string.IsNullOrEmpty(classid))
            {
                // GetByClassId supplies the class ids used for the class filter. With no classid
                // the list stays empty and no class condition is added.
                goodClassIds = new GoodsClassService(_WorkContext).GetByClassId(classid);
            }
            // Joining with "','" and wrapping the result in IN ('...') yields a quoted list: ids a
            // and b give IN ('a','b'). An empty list joins to an empty string, which the
            // IsNullOrWhiteSpace checks below use to skip the filter.
            string goodClassIdsLoByOp = string.Join("','", goodClassIds);
            // The union is wrapped as derived table t so the LIMIT in {2} pages the combined
            // result. SQL_CALC_FOUND_ROWS on that outer SELECT lets the trailing SELECT
            // FOUND_ROWS() report the unpaged count as a second result.
            var sql = @"SELECT SQL_CALC_FOUND_ROWS * FROM(
SELECT s.Id,g.Id GoodsID,g.GoodsCode,p.Id SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,IFNULL(s.StockNum,0) StockNum,NULL SpecsName,IFNULL( s.AveragePrice,0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods_specs p
LEFT JOIN tbl_goods_stock s ON s.SpecsId=p.Id and s.CompID=p.CompID 
LEFT JOIN tbl_goods g ON p.GoodsID=g.Id and p.CompID=g.CompID AND g.SpecsType=1
WHERE 1=1 {0}
UNION
SELECT s.Id,g.Id GoodsID,g.GoodsCode,NULL SpecsId,NULL SpecsNo,NULL SpecsDetail,g.GoodsName,g.XPrice GXPrice,NULL PXPrice,s.StockNum,g.SpecsName,IFNULL( s.AveragePrice,0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods g
LEFT JOIN tbl_goods_stock s ON s.GoodsID= g.Id and s.CompID=g.CompID 
WHERE 1=1  AND g.SpecsType=0  {1}
) t {2};SELECT FOUND_ROWS() as total; ";
            var strWhere1 = new StringBuilder();
            Dictionary<string, object> paras = new Dictionary<string, object>();
            strWhere1.AppendFormat("AND g.GoodsType=1 AND g.IsDelete=0 AND p.CompID={0}  AND p.IsDelete=0", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere1.Append(" AND (p.SpecsNo=@key OR g.GoodsCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.NameCode=@key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                paras.AddOrReplace("key", key);
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere1.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            strWhere1.AppendFormat(" AND s.ShopID='{0}' ", _WorkContext.ShopID);
            strWhere1.Append(" AND s.Id IS NOT NULL");

            var strWhere2 = new StringBuilder();
            strWhere2.AppendFormat(" AND g.GoodsType=1 AND g.IsDelete=0 AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere2.Append(" AND (g.NameCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.GoodsCode=@key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                // AddOrReplace keeps this second add from colliding with the entry already made
                // for the first branch.
                paras.AddOrReplace("key", key);
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere2.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            strWhere2.AppendFormat(" AND s.ShopID='{0}' ", _WorkContext.ShopID);
            strWhere2.Append(" AND s.Id IS NOT NULL");
            // Page numbers start at 1, and page 0 is treated like page 1. For page 3 with 20 rows
            // the clause is LIMIT 40, 20.
            string limit = string.Format(" LIMIT {0}, {1} ", page == 0 ? 0 : (page - 1) * rows, rows);
            // Slot {0} takes the spec-branch filter, {1} the single-spec filter and {2} the LIMIT
            // clause; this order must match the placeholders in sql.
            string pagersql = string.Format(sql, strWhere1.ToString(), strWhere2.ToString(), limit);
            var Repository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            // The batch's second statement supplies the count that comes back through total.
            return Repository.GetPaged<SpecsGoodsDto>(pagersql, out total, paras);
        }

        /// <summary>
        /// Allocation variant of GetGoodsPageList in which both branches also require s.StockNum
        /// &gt; 0. Pages contain only goods with positive stock in the current shop, and total
        /// counts only those rows.
        /// </summary>
        public List<SpecsGoodsDto> GetGoodsPageListForAllocation(int page, int rows, out int total, string key, string classid)
        {
            List<string> goodClassIds = new List<string> { };
            if (!string.IsNullOrEmpty(classid))
            {
                goodClassIds = new GoodsClassService(_WorkContext).GetByClassId(classid);
            }
            string goodClassIdsLoByOp = string.Join("','", goodClassIds);
            var sql = @"SELECT SQL_CALC_FOUND_ROWS * FROM(
SELECT s.Id,g.Id GoodsID,g.GoodsCode,p.Id SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,IFNULL(s.StockNum,0) StockNum,NULL SpecsName,IFNULL( s.AveragePrice,0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods_specs p
LEFT JOIN tbl_goods_stock s ON s.SpecsId=p.Id and s.CompID=p.CompID 
LEFT JOIN tbl_goods g ON p.GoodsID=g.Id and p.CompID=g.CompID AND g.SpecsType=1
WHERE 1=1 {0}
UNION
SELECT s.Id,g.Id GoodsID,g.GoodsCode,NULL SpecsId,NULL SpecsNo,NULL SpecsDetail,g.GoodsName,g.XPrice GXPrice,NULL PXPrice,s.StockNum,g.SpecsName,IFNULL( s.AveragePrice,0) AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods g
LEFT JOIN tbl_goods_stock s ON s.GoodsID= g.Id and s.CompID= g.CompID 
WHERE 1=1  AND g.SpecsType=0  {1}
) t {2};SELECT FOUND_ROWS() as total; ";
            var strWhere1 = new StringBuilder();
            Dictionary<string, object> paras = new Dictionary<string, object>();
            strWhere1.AppendFormat("AND g.GoodsType=1 AND s.StockNum>0 AND g.IsDelete=0 AND p.CompID={0}  AND p.IsDelete=0", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere1.Append(" AND (p.SpecsNo=@key OR g.GoodsCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.NameCode=@key OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                paras.AddOrReplace("key", key);
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere1.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            strWhere1.AppendFormat(" AND s.ShopID='{0}' ", _WorkContext.ShopID);
            strWhere1.Append(" AND s.Id IS NOT NULL");

            var strWhere2 = new StringBuilder();
            strWhere2.AppendFormat(" AND g.GoodsType=1 AND s.StockNum>0 AND g.IsDelete=0 AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere2.Append(" AND (g.NameCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.GoodsCode=@key OR g.Id IN (SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                paras.AddOrReplace("key", key);
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere2.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            strWhere2.AppendFormat(" AND s.ShopID='{0}' ", _WorkContext.ShopID);
            strWhere2.Append(" AND s.Id IS NOT NULL");
            string limit = string.Format(" LIMIT {0}, {1} ", page == 0 ? 0 : (page - 1) * rows, rows);
            string pagersql = string.Format(sql, strWhere1.ToString(), strWhere2.ToString(), limit);
            var Repository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            return Repository.GetPaged<SpecsGoodsDto>(pagersql, out total, paras);
        }

        /// <summary>
        /// Lists goods that can be received into stock, whether or not any stock row exists yet.
        /// The spec branch has no stock join, and the single-spec branch joins stock without
        /// filtering on it. Neither select list carries stock columns, so the UNION collapses the
        /// repeated rows that a goods with stock rows in several shops would produce. No Id column
        /// is selected, so the DTO's Id keeps its default.
        /// </summary>
        public List<SpecsGoodsDto> GetModelByStockIn(string key)
        {
            Dictionary<string, object> paras = new Dictionary<string, object>();
            var strWhere1 = $" AND p.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0 AND p.IsDelete=0";
            var strWhere2 = $" AND g.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0";
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere1 += " AND ((p.SpecsNo = @key OR g.GoodsCode = @key OR g.GoodsName LIKE CONCAT('%', @key, '%') ) OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                strWhere2 += " AND (g.GoodsCode = @key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                paras.AddOrReplace("key", key);
            }
            // GetCacheByCompID(false) reads the company's settings. When they are missing, the
            // shop restriction below is skipped and goods of every shop are listed.
            var setModel = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            // When goods are not shared between shops and the caller is not in MShopID, only goods
            // owned by the current shop or by MShopID are offered. In MShopID itself, or when
            // sharing is on, goods of every shop in the company are listed.
            if (setModel != null && setModel.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID!=_WorkContext.MShopID)
            {
                strWhere1 += string.Format(" AND g.ShopID in ('{0}','{1}')", _WorkContext.ShopID,_WorkContext.MShopID);
                strWhere2 += string.Format(" AND g.ShopID in ('{0}','{1}')", _WorkContext.ShopID, _WorkContext.MShopID);
            }
            // Both branches select the same twelve columns in the same order, which UNION needs to
            // line them up.
            var sql = string.Format(@"SELECT g.Id GoodsID,g.GoodsCode,p.Id SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,NULL SpecsName,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods_specs p 
LEFT JOIN tbl_goods g ON p.GoodsID = g.Id AND p.CompID = g.CompID AND g.SpecsType = 1 
WHERE 1 = 1  {0}   
UNION 
SELECT g.Id GoodsID,g.GoodsCode,NULL as SpecsId, NULL as SpecsNo,NULL as SpecsDetail, g.GoodsName,g.XPrice GXPrice, NULL as PXPrice,g.SpecsName,g.IsWeighable,g.MeasureUnit,g.Images  
FROM tbl_goods g 
LEFT JOIN tbl_goods_stock s ON s.GoodsID = g.Id and s.CompID = g.CompID   
WHERE 1=1 AND g.SpecsType = 0 {1}", strWhere1, strWhere2);

            var Repository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return Repository.Get<SpecsGoodsDto>(sql, paras);
        }

        /// <summary>
        /// Variant of GetModelByStockIn that also accepts a comma-separated list of goods ids
        /// instead of a search key, with the same shop-ownership rule.
        /// </summary>
        public List<SpecsGoodsDto> GetGoodsModelByStockIn(string key)
        {
            // A lone comma carries no ids, so an empty list is returned without querying.
            if (key== ",")
            {
                return new List<SpecsGoodsDto>();
            }

            Dictionary<string, object> paras = new Dictionary<string, object>();
            var strWhere1 = $" AND p.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0 AND p.IsDelete=0";
            var strWhere2 = $" AND g.CompID ={_WorkContext.CompID} AND g.GoodsType=1 AND g.IsDelete=0";
            if (!string.IsNullOrWhiteSpace(key))
            {
                // Any comma switches to id-list mode. The last character is dropped
                // unconditionally before splitting, so the list is expected to end with a comma.
                // For example, "a, 'b'," becomes "a, 'b'", which yields ids a and b after trimming
                // spaces and single quotes.
                if (key.IndexOf(",")>-1)
                {
                    var ids = key.Substring(0, key.Length - 1).Split(',');
                    var idNames = new List<string>();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Each id becomes its own parameter, @id0, @id1 and so on, so the values
                        // stay out of the SQL text. The same names are reused in both branches.
                        paras.AddOrReplace("id" + i, ids[i].Trim().Trim('\''));
                        idNames.Add("@id" + i);
                    }
                    strWhere1 += string.Format(" AND g.Id IN({0})", string.Join(",", idNames)) ;
                    strWhere2 += string.Format(" AND  g.Id IN({0})", string.Join(",", idNames));
                }
                else
                {
                    // Without a comma the key is a search term, matched the same way as in
                    // GetModelByKey.
                    strWhere1 += " AND ((p.SpecsNo = @key OR g.GoodsCode = @key OR g.GoodsName LIKE CONCAT('%', @key, '%') ) OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                    strWhere2 += " AND (g.GoodsCode = @key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))";
                    paras.AddOrReplace("key", key);
                }
            }
            var setModel = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            if (setModel != null && setModel.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                strWhere1 += string.Format(" AND g.ShopID in ('{0}','{1}')", _WorkContext.ShopID, _WorkContext.MShopID);
                strWhere2 += string.Format(" AND g.ShopID in ('{0}','{1}')", _WorkContext.ShopID, _WorkContext.MShopID);
            }

            var sql = string.Format(@"SELECT g.Id GoodsID,g.GoodsCode,p.Id SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,NULL SpecsName,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods_specs p 
LEFT JOIN tbl_goods g ON p.GoodsID = g.Id AND p.CompID = g.CompID AND g.SpecsType = 1 
WHERE 1 = 1  {0}   
UNION 
SELECT g.Id GoodsID,g.GoodsCode,NULL as SpecsId, NULL as SpecsNo,NULL as SpecsDetail, g.GoodsName,g.XPrice GXPrice, NULL as PXPrice,g.SpecsName,g.IsWeighable,g.MeasureUnit,g.Images  
FROM tbl_goods g 
LEFT JOIN tbl_goods_stock s ON s.GoodsID = g.Id and s.CompID = g.CompID   
WHERE 1=1 AND g.SpecsType = 0 {1}", strWhere1, strWhere2);

            var Repository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return Repository.Get<SpecsGoodsDto>(sql, paras);
        }
        
        /// <summary>
        /// Paged list of goods available for stock-in, with key and class filters. No stock table
        /// is joined, so goods without any stock still appear. The key matches NameCode and name
        /// substrings in both branches.
        /// </summary>
        public List<SpecsGoodsDto> GetGoodsPageListByStockIn(int page, int rows, out int total, string key, string classid)
        {
            List<string> goodClassIds = new List<string> { };
            if (!string.IsNullOrEmpty(classid))
            {
                goodClassIds = new GoodsClassService(_WorkContext).GetByClassId(classid);
            }
            string goodClassIdsLoByOp = string.Join("','", goodClassIds);
            var sql = @"SELECT SQL_CALC_FOUND_ROWS * FROM(
SELECT g.Id GoodsID,g.GoodsCode,p.Id SpecsId,p.SpecsNo,p.SpecsDetail,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,NULL SpecsName,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods_specs p
LEFT JOIN tbl_goods g ON p.GoodsID=g.Id and p.CompID=g.CompID AND g.SpecsType=1
WHERE 1=1 {0}
UNION
SELECT g.Id GoodsID,g.GoodsCode,NULL SpecsId,NULL SpecsNo,NULL SpecsDetail,g.GoodsName,g.XPrice GXPrice,NULL PXPrice,g.SpecsName,g.IsWeighable,g.MeasureUnit,g.Images
FROM tbl_goods g
WHERE 1=1  AND g.SpecsType=0  {1}
) t {2};SELECT FOUND_ROWS() as total; ";
            // Settings are read once and drive the same shop restriction in both filter builders
            // below.
            var setModel = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            var strWhere1 = new StringBuilder();
            Dictionary<string, object> paras = new Dictionary<string, object>();
            strWhere1.AppendFormat("AND g.GoodsType=1 AND g.IsDelete=0 AND p.CompID={0}  AND p.IsDelete=0", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere1.Append(" AND (p.SpecsNo=@key OR g.GoodsCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.NameCode=@key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                paras.AddOrReplace("key", key);
            }
            if (setModel != null && setModel.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                strWhere1.AppendFormat(" AND g.ShopID in ('{0}','{1}')",_WorkContext.ShopID, _WorkContext.MShopID);
               
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere1.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }

            var strWhere2 = new StringBuilder();
            strWhere2.AppendFormat(" AND g.GoodsType=1 AND g.IsDelete=0 AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                strWhere2.Append(" AND (g.NameCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.GoodsCode=@key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                paras.AddOrReplace("key", key);
            }
            if (setModel != null && setModel.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                strWhere2.AppendFormat(" AND g.ShopID in ('{0}','{1}')", _WorkContext.ShopID,_WorkContext.MShopID);
              
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere2.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            // Paging follows the same offset rule as GetGoodsPageList, and the placeholders fill
            // in the same order.
            string limit = string.Format(" LIMIT {0}, {1} ", page == 0 ? 0 : (page - 1) * rows, rows);
            string pagersql = string.Format(sql, strWhere1.ToString(), strWhere2.ToString(), limit);
            var Repository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            return Repository.GetPaged<SpecsGoodsDto>(pagersql, out total, paras);
        }

        /// <summary>
        /// Returns one page of stock rows plus totals over every matching row. The query starts
        /// from tbl_goods_stock, so each stock row (per shop and per spec) is one result row, and
        /// goods without stock rows never appear. A non-empty key overrides the searchModel filters
        /// entirely. The same filter text and parameters feed both the paged list query and the
        /// unpaged sum query, keeping the totals in line with the list.
        /// </summary>
        public GoodsStockPageDto GoodsStockPage(int page, int rows, out int total, SearchStockDto searchModel, string shopId, string key = "")
        {
            // Placeholders: {0} receives SQL_CALC_FOUND_ROWS, {1} the company id, {2} the filter
            // fragment and {3} the LIMIT clause with the FOUND_ROWS statement. The spec condition
            // lets single-spec goods through whatever the joined spec row is, while multi-spec
            // goods need a non-deleted spec.
            var sqlList = @" SELECT {0}  g.Id ,g.GoodsCode,g.GoodsName,g.SpecsName,g.Images,g.IsGift,g.IsWeighable,g.GoodsType,g.SpecsType,s.ShopID,IFNULL( s.StockNum,0) AS StockNum , IFNULL( s.AveragePrice,0) AS AveragePrice,p.SpecsNo,p.SpecsDetail FROM `tbl_goods_stock` s LEFT JOIN `tbl_goods` g ON g.Id=s.GoodsID and g.CompId=s.CompId LEFT JOIN tbl_goods_specs p ON p.Id=s.SpecsId  and p.CompId=s.CompId WHERE g.IsDelete=0 AND ((g.SpecsType=1 AND p.IsDelete=0 ) or (g.SpecsType=0 AND 1=1)) AND g.CompId = {1} AND g.GoodsType =1 {2} {3} ";
            // TotalNum sums quantities, and TotalPrice sums quantity times average cost per row.
            // For example, rows of 3 at 2.50 and 4 at 1.00 give TotalNum 7 and TotalPrice 11.50.
            // There is no LIMIT, so the totals cover every matching row, not just the page.
            var sqlSum = @"SELECT Sum(StockNum) AS TotalNum,Sum(AveragePrice * StockNum) AS TotalPrice FROM `tbl_goods_stock` s LEFT JOIN `tbl_goods` g ON g.Id=s.GoodsID and g.CompId=s.CompId LEFT JOIN tbl_goods_specs p ON p.Id=s.SpecsId  and p.CompId=s.CompId WHERE g.IsDelete=0 AND ((g.SpecsType=1 AND p.IsDelete=0 ) or (g.SpecsType=0 AND 1=1)) AND g.CompId = {0}  AND g.GoodsType =1 {1} ";
            StringBuilder sb = new StringBuilder();
            DynamicParameters parameters = new DynamicParameters();
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                // With no shopId the list spans all shops of the company.
                sb.AppendFormat(" AND s.shopId=@shopId ");
                parameters.Add("shopId", shopId);
            }
            if (!string.IsNullOrWhiteSpace(key))
            {

                // Unlike the key searches above, NameCode is a substring match here, and secondary
                // codes are not consulted.
                sb.AppendFormat(" AND ( g.GoodsCode= @key or g.GoodsName like CONCAT('%', @key, '%') or g.NameCode  like CONCAT('%', @key, '%') or p.SpecsNo=@key) ");
                parameters.Add("key", key);
            }
            else if (searchModel != null)
            {
                if (!string.IsNullOrWhiteSpace(searchModel.GoodsClass))
                {
                    // Matches the chosen class and its direct children only; deeper descendants
                    // are not included.
                    sb.AppendFormat(" AND (g.GoodsClass = @GoodsClass or g.GoodsClass in (select Id from tbl_goods_class where ParentID=@GoodsClass and IsDelete=0)) ");
                    parameters.Add("GoodsClass", searchModel.GoodsClass);
                }

                if (!string.IsNullOrWhiteSpace(searchModel.GoodsName))
                {
                    sb.AppendFormat(" AND g.GoodsName like CONCAT('%', @GoodsName, '%') ");
                    parameters.Add("GoodsName", searchModel.GoodsName);
                }

                // LogicStockNum picks the comparison: 1 is >, 2 is <, 3 is =, 4 is >=, 5 is <=.
                // Any other value adds no condition, though the parameter is still bound.
                if (searchModel.StockNum != null)
                {
                    if (searchModel.LogicStockNum == 1)
                    {
                        sb.AppendFormat(" AND s.StockNum > @StockNum ");
                    }
                    if (searchModel.LogicStockNum == 2)
                    {
                        sb.AppendFormat(" AND s.StockNum < @StockNum ");
                    }
                    if (searchModel.LogicStockNum == 3)
                    {
                        sb.AppendFormat(" AND s.StockNum = @StockNum ");
                    }
                    if (searchModel.LogicStockNum == 4)
                    {
                        sb.AppendFormat(" AND s.StockNum >= @StockNum ");
                    }
                    if (searchModel.LogicStockNum == 5)
                    {
                        sb.AppendFormat(" AND s.StockNum <= @StockNum ");
                    }
                    parameters.Add("StockNum", searchModel.StockNum);
                }

                // AveragePrice uses the same 1 to 5 operator codes as LogicStockNum, with the same
                // behaviour for other values.
                if (searchModel.AveragePrice != null)
                {
                    if (searchModel.LogicAveragePrice == 1)
                    {
                        sb.AppendFormat(" AND AveragePrice > @AveragePrice ");
                    }
                    if (searchModel.LogicAveragePrice == 2)
                    {
                        sb.AppendFormat(" AND AveragePrice < @AveragePrice ");
                    }
                    if (searchModel.LogicAveragePrice == 3)
                    {
                        sb.AppendFormat(" AND AveragePrice = @AveragePrice ");
                    }
                    if (searchModel.LogicAveragePrice == 4)
                    {
                        sb.AppendFormat(" AND AveragePrice >= @AveragePrice ");
                    }
                    if (searchModel.LogicAveragePrice == 5)
                    {
                        sb.AppendFormat(" AND AveragePrice <= @AveragePrice ");
                    }
                    parameters.Add("AveragePrice", searchModel.AveragePrice);
                }

                // Filter values are offset by one from the stored flag: 1, 2 and 3 select isgift
                // 0, 1 and 2, and 0 means no filter.
                if (searchModel.IsGift != 0)
                {
                    if (searchModel.IsGift == 1)
                    {
                        sb.AppendFormat(" and g.isgift=0 "); //普通
                    }
                    if (searchModel.IsGift == 2)
                    {
                        sb.AppendFormat(" and g.isgift=1 "); //礼品
                    }
                    if (searchModel.IsGift == 3)
                    {
                        sb.AppendFormat(" and g.isgift=2 "); //赠品
                    }
                }

                // These codes are listing categories rather than the GoodsType column: only 1 also
                // checks g.GoodsType, and the rest test gift, weighable or spec flags. They
                // combine with the IsGift filter, so contradictory choices return no rows.
                if (searchModel.GoodsType != 0)
                {
                    if (searchModel.GoodsType == 1)
                    {
                        sb.AppendFormat(" and g.isgift=0 and g.GoodsType=1 and g.IsWeighable=0 and g.SpecsType=0 "); //普通
                    }
                    if (searchModel.GoodsType == 2)
                    {
                        sb.AppendFormat(" and g.isgift=1 "); //礼品
                    }
                    if (searchModel.GoodsType == 3)
                    {
                        sb.AppendFormat(" and g.isgift=0 and g.IsWeighable=1 "); //称重
                    }
                    if (searchModel.GoodsType == 4)
                    {
                        sb.AppendFormat(" and g.isgift=0 and g.SpecsType=1 "); //多规格
                    }
                    if (searchModel.GoodsType == 5)
                    {
                        sb.AppendFormat(" and g.isgift=2 "); //赠品
                    }
                }
            }
            // The LIMIT clause carries the FOUND_ROWS statement with it, so the list query becomes
            // a two-statement batch.
            string limit = string.Format(" LIMIT {0}, {1}  ; SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);

            var sqlList1 = string.Format(sqlList, "SQL_CALC_FOUND_ROWS", _WorkContext.CompID, sb.ToString(), limit);

            var sqlList2 = string.Format(sqlSum, _WorkContext.CompID, sb.ToString());

            var repository = new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString);
            // The sum query later reuses this parameters object, since its text holds the same
            // named parameters.
            List<GoodsStockListDto> goodsList = repository.GetPaged<GoodsStockListDto>(sqlList1, out total, parameters);
            // Assigns a display label to each row by the first matching rule: gift flags first,
            // then GoodsType 5 down to 2, then multi-spec, then weighable, otherwise the default.
            // A goods that is both weighable and multi-spec is therefore labelled as multi-spec.
            foreach (var model in goodsList)
            {
                if (model.IsGift == 1)
                {
                    model.GoodsTypeName = "礼品";
                }
                else if (model.IsGift == 2)
                {
                    model.GoodsTypeName = "赠品";
                }
                else if (model.GoodsType == 5)
                {
                    model.GoodsTypeName = "套餐";
                }
                else if (model.GoodsType == 4)
                {
                    model.GoodsTypeName = "计次";
                }
                else if (model.GoodsType == 3)
                {
                    model.GoodsTypeName = "计时";
                }
                else if (model.GoodsType == 2)
                {
                    model.GoodsTypeName = "服务";
                }
                else if (model.SpecsType == 1)
                {
                    model.GoodsTypeName = "多规格";
                }
                else if (model.IsWeighable == 1)
                {
                    model.GoodsTypeName = "称重";
                }
                else
                {
                    model.GoodsTypeName = "普通";
                }
            }
            GoodsStockListTotal total2 = new GoodsStockListTotal
            {
                TotalNum = 0,
                TotalPrice = 0
            };
            // The sum query runs only when the list found rows; otherwise the zeroed totals above
            // are returned without a second query.
            if (total > 0)
            {
                total2 = repository.Single<GoodsStockListTotal>(sqlList2, parameters);
            }
            return new GoodsStockPageDto
            {
                List = goodsList,
                SumTotal = total2
            };
        }

        /// <summary>
        /// Queues a stock export instead of running it. The finished SQL, with every filter value
        /// written into the text, is saved as a pending export task for later execution, so values
        /// are embedded as literals rather than bound. Filters mirror GoodsStockPage, but there is
        /// no paging, and the result is whatever DoTaskLogService.Add returns.
        /// </summary>
        public ToResultJson StockExport_Plan(SearchStockDto searchModel, string shopId, string key = "")
        {
            var sqlList = @" SELECT   g.Id ,g.GoodsCode,g.GoodsName,g.NameCode,g.GoodsClass,s.ShopID,g.IsGift,g.IsWeighable,g.GoodsType,g.SpecsType,IFNULL( s.StockNum,0) AS StockNum , IFNULL( s.AveragePrice,0) AS AveragePrice,g.SpecsName,p.SpecsNo,p.SpecsDetail FROM `tbl_goods_stock` s LEFT JOIN `tbl_goods` g ON g.Id=s.GoodsID and g.CompID=s.CompID LEFT JOIN tbl_goods_specs p ON p.Id=s.SpecsId and p.CompID=s.CompID WHERE g.IsDelete=0 AND ((g.SpecsType=1 AND p.IsDelete=0 ) or (g.SpecsType=0 AND 1=1)) and g.CompId = {0}  AND g.GoodsType =1 {1} ";
            // Doubles backslashes and single quotes so a value can sit inside a quoted MySQL
            // literal; it's becomes it''s.
            Func<string, string> escape = v => v.Replace("\\", "\\\\").Replace("'", "''");
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(shopId))
            {
                sb.AppendFormat(" AND s.shopId= '{0}' ", escape(shopId));
            }
            if (!string.IsNullOrWhiteSpace(key))
            {

                // The key is escaped once per placeholder; {1} is reused for the name, NameCode
                // and spec number matches.
                sb.AppendFormat(" AND ( g.GoodsCode= '{0}' or g.GoodsName like '%{1}%' or g.NameCode  like '%{1}%' or p.SpecsNo='{1}') ", escape(key), escape(key));
            }
            else
            {
                // Unlike GoodsStockPage, searchModel is dereferenced here without a null check, so
                // it must be supplied whenever key is empty.
                if (!string.IsNullOrWhiteSpace(searchModel.GoodsClass))
                {
                    sb.AppendFormat(" AND (g.GoodsClass = '{0}' or g.GoodsClass in (select Id from tbl_goods_class where ParentID='{0}' and IsDelete=0)) ", escape(searchModel.GoodsClass));
                }

                if (!string.IsNullOrWhiteSpace(searchModel.GoodsName))
                {
                    sb.AppendFormat(" AND g.GoodsName like '%{0}%' ", escape(searchModel.GoodsName));
                }

                // Numbers are formatted straight into the SQL, using the same 1 to 5 operator
                // codes as GoodsStockPage.
                if (searchModel.StockNum != null)
                {
                    if (searchModel.LogicStockNum == 1)
                    {
                        sb.AppendFormat(" AND s.StockNum > {0} ", searchModel.StockNum);
                    }
                    if (searchModel.LogicStockNum == 2)
                    {
                        sb.AppendFormat(" AND s.StockNum < {0} ", searchModel.StockNum);
                    }
                    if (searchModel.LogicStockNum == 3)
                    {
                        sb.AppendFormat(" AND s.StockNum = {0} ", searchModel.StockNum);
                    }
                    if (searchModel.LogicStockNum == 4)
                    {
                        sb.AppendFormat(" AND s.StockNum >= {0} ", searchModel.StockNum);
                    }
                    if (searchModel.LogicStockNum == 5)
                    {
                        sb.AppendFormat(" AND s.StockNum <= {0} ", searchModel.StockNum);
                    }
                }

                if (searchModel.AveragePrice != null)
                {
                    if (searchModel.LogicAveragePrice == 1)
                    {
                        sb.AppendFormat(" AND AveragePrice > {0} ", searchModel.AveragePrice);
                    }
                    if (searchModel.LogicAveragePrice == 2)
                    {
                        sb.AppendFormat(" AND AveragePrice < {0} ", searchModel.AveragePrice);
                    }
                    if (searchModel.LogicAveragePrice == 3)
                    {
                        sb.AppendFormat(" AND AveragePrice = {0} ", searchModel.AveragePrice);
                    }
                    if (searchModel.LogicAveragePrice == 4)
                    {
                        sb.AppendFormat(" AND AveragePrice >= {0} ", searchModel.AveragePrice);
                    }
                    if (searchModel.LogicAveragePrice == 5)
                    {
                        sb.AppendFormat(" AND AveragePrice <= {0} ", searchModel.AveragePrice);
                    }
                }

                if (searchModel.IsGift != 0)
                {
                    if (searchModel.IsGift == 1)
                    {
                        sb.AppendFormat(" and g.isgift=0 "); //普通
                    }
                    if (searchModel.IsGift == 2)
                    {
                        sb.AppendFormat(" and g.isgift=1 "); //礼品
                    }
                    if (searchModel.IsGift == 3)
                    {
                        sb.AppendFormat(" and g.isgift=2 "); //赠品
                    }
                }

                if (searchModel.GoodsType != 0)
                {
                    if (searchModel.GoodsType == 1)
                    {
                        sb.AppendFormat("and g.isgift=0 and g.GoodsType=1 and g.IsWeighable=0 and g.SpecsType=0 "); //普通
                    }
                    if (searchModel.GoodsType == 2)
                    {
                        sb.AppendFormat("and g.isgift=1"); //礼品
                    }
                    if (searchModel.GoodsType == 3)
                    {
                        sb.AppendFormat("and g.isgift=0 and g.IsWeighable=1"); //称重
                    }
                    if (searchModel.GoodsType == 4)
                    {
                        sb.AppendFormat("and g.isgift=0 and g.SpecsType=1"); //多规格
                    }
                    if (searchModel.GoodsType == 5)
                    {
                        sb.AppendFormat("and g.isgift=2"); //赠品
                    }
                }
            }

            // Subheader text for the export: a label followed by today's date as year, month and
            // day.
            string ChildCloumns = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
            // Only the company id and the filter fragment are formatted in. There is no LIMIT, so
            // the export covers every matching row.
            var str = string.Format(sqlList, _WorkContext.CompID, sb.ToString());
            // TaskType Export with state Pending marks the entry for later processing. MainCloumns
            // holds the SQL, and ReportType and TaskName record the report kind.
            return new DoTaskLogService(_WorkContext).Add(new Domain.Entities.DoTaskLog
            {
                MainCloumns = str,
                ChildCloumns = ChildCloumns,
                TaskType = (int)DoTaskType.Export,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskReportTypeEnum.Type3.ConvertToDesc() + "导出",
                ReportType = (byte)TaskReportTypeEnum.Type3
            });

        }

        /// <summary>
        /// Finds the stock row of a goods in one shop and copies selected fields into a DTO. When
        /// none exists, an empty DTO is returned rather than null, so callers must inspect its
        /// fields to tell the cases apart.
        /// </summary>
        public GoodsStockDto GetById(string goodsId, string shopId)
        {
            var model = _GoodsStockRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == shopId && x.GoodsID == goodsId);
            var dto = new GoodsStockDto();
            if (model != null)
            {
                dto.Id = model.Id;
                dto.GoodsID = model.GoodsID;
                dto.GoodsCode = model.GoodsCode;
                dto.GoodsName = model.GoodsName;
                dto.StockNum = model.StockNum;
                dto.AveragePrice = model.AveragePrice;
                dto.ShopID = model.ShopID;
            }

            return dto;
        }
        /// <summary>
        /// Returns the goods' stock rows across all shops of the company, one DTO per row, or an
        /// empty list when there are none.
        /// </summary>
        public List<GoodsStockDto> GetById(string goodsId)
        {
            var models = _GoodsStockRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsID == goodsId);
            var dtos = new List<GoodsStockDto>();
            if (models != null && models.Count > 0)
            {
                foreach (var model in models)
                {
                    var dto = new GoodsStockDto();
                    dto.Id = model.Id;
                    dto.GoodsID = model.GoodsID;
                    dto.GoodsCode = model.GoodsCode;
                    dto.GoodsName = model.GoodsName;
                    dto.StockNum = model.StockNum;
                    dto.AveragePrice = model.AveragePrice;
                    dto.ShopID = model.ShopID;
                    dtos.Add(dto);
                }
            }

            return dtos;
        }
       
        /// <summary>
        /// Checks whether a spec value of a goods still has stock. The value id maps to spec detail
        /// rows, then to the goods' non-deleted specs carrying that value, then to stock rows of
        /// those specs in any shop. A positive quantity gives status 1 with the stock list. Stock
        /// rows all at zero or below give status 0, code 009902 and no data. No stock rows at all
        /// give status 0, the same code, and the spec list with StockNum -1.
        /// </summary>
        public ToResultJson CheckStock(string GoodsId, string key, string value)
        {
            List<GoodsSpecsDetail> specValues = _GoodsSpecsDetailRepository.Get(m => m.CompID == _WorkContext.CompID && m.SpecsValueID == value);
            var specLists = specValues.Select(m => m.GoodsSpecsID);
            // Only non-deleted specs of this goods that carry the chosen value are kept. specIds
            // is materialised because two later filters reuse it.
            var specs = _GoodsSpecsRepository.Get(m => m.CompID == _WorkContext.CompID && m.GoodsId.Equals(GoodsId) && specLists.Contains(m.Id) && m.IsDelete == 0);
            var specIds = specs.Select(m => m.Id).ToList();

            // Shop is not filtered, so stock anywhere in the company counts. The first ToList ends
            // the query before rows are mapped to DTOs.
            List<GoodsStockDto> stocks = _GoodsStockRepository.GetAll(true).Where(m => m.GoodsID.Equals(GoodsId)&& m.CompID == _WorkContext.CompID&& specIds.Contains(m.SpecsId)).ToList().Select(model => new GoodsStockDto
            {
                Id = model.Id,
                GoodsID = model.GoodsID,
                GoodsCode = model.GoodsCode,
                GoodsName = model.GoodsName,
                StockNum = model.StockNum,
                AveragePrice = model.AveragePrice,
                ShopID = model.ShopID,
            }).ToList();
            if (stocks != null && stocks.Count > 0)
            {
                bool flag = false;
                // One positive quantity in any shop is enough to report stock.
                foreach (var item in stocks)
                {
                    if ((item.StockNum) > 0)
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    return new ToResultJson { status = 1, code = "000000", data = stocks };
                }
                return new ToResultJson { status = 0, code = "009902" };
            }
            else
            {
                // With no stock rows at all, the response carries the matching specs themselves
                // instead of stock.
                List<SpecsListDto> specificationTempletItemList = new List<SpecsListDto>();
                // Details of all matched specs are loaded once and split per spec in the loop
                // below.
                var detailList = _GoodsSpecsDetailRepository.GetAll(true).Where(m => specIds.Contains(m.GoodsSpecsID)).ToList();
                foreach (var item in specs)
                {
                    var specItem = new SpecsListDto();
                    specItem.Id = item.Id;
                    specItem.SpecsNo = item.SpecsNo;
                    specItem.XPrice = item.XPrice;
                    specItem.Price = item.Price;
                    specItem.Specials = item.Specials;
                    //这里判断规格值的数量
                    var details = detailList.Where(m => m.GoodsSpecsID == item.Id).OrderBy(m => m.SoftNum).ToList();

                    // Up to three key/value pairs are copied in SoftNum order; any further details
                    // are ignored.
                    if (details.Count > 0)
                    {
                        specItem.SpecsKeyID1 = details[0].SpecsKeyID;
                        specItem.SpecsValueID1 = details[0].SpecsValueID;
                    }
                    if (details.Count > 1)
                    {
                        specItem.SpecsKeyID2 = details[1].SpecsKeyID;
                        specItem.SpecsValueID2 = details[1].SpecsValueID;
                    }
                    if (details.Count > 2)
                    {
                        specItem.SpecsKeyID3 = details[2].SpecsKeyID;
                        specItem.SpecsValueID3 = details[2].SpecsValueID;
                    }
                    // -1 marks these entries as having no stock record, distinct from a real zero
                    // quantity.
                    specItem.StockNum = -1;
                    specificationTempletItemList.Add(specItem);
                }
                return new ToResultJson { status = 0, code = "009902", data = specificationTempletItemList };
            }
        }

        /// <summary>
        /// Returns a deferred query over the company's stock rows; nothing runs until the caller
        /// enumerates it.
        /// </summary>
        public IQueryable<GoodsStock> GetAll()
        {
            return _GoodsStockRepository.GetAll(false).Where(m => m.CompID == _WorkContext.CompID);
        }
       
        /// <summary>
        /// Lists goods for tag printing with sale prices rather than costs. Every live goods and
        /// spec of the company is listed, subject to key, class and shop-ownership filters, and
        /// stock is joined only for the current shop. After paging, each row's price is refined:
        /// multi-spec rows take their spec price, and goods owned by another shop may take a
        /// per-shop price from goods shop settings.
        /// </summary>
        public List<TagPrintGoodsDto> GetTagPrintGoodsList(int page, int rows, out int total, TagPrintSearchGoodsDto dto)
        {
            List<string> goodClassIds = new List<string> { };
            if (!string.IsNullOrEmpty(dto.classid))
            {
                goodClassIds = new GoodsClassService(_WorkContext).GetByClassId(dto.classid);
            }
            string goodClassIdsLoByOp = string.Join("','", goodClassIds);
            // The shop filter in {3} sits inside the stock join conditions, not in WHERE, so goods
            // without stock in this shop are kept. Their StockNum is 0 in the spec branch and NULL
            // in the single-spec branch. The AveragePrice column carries the sale price p.Price or
            // g.Price, and Id is the spec id for spec rows and the goods id otherwise.
            var sql = @"SELECT SQL_CALC_FOUND_ROWS * FROM(
SELECT p.Id,g.Id GoodsID,g.GoodsCode,p.Id SpecsId,p.SpecsNo,p.SpecsDetail,g.SpecsType,g.GoodsName,NULL GXPrice,p.XPrice PXPrice,IFNULL(s.StockNum,0) StockNum,NULL SpecsName,p.Price AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images,c.ClassName,g.ShopID,g.SellingPriceType,o.ShopName
FROM tbl_goods_specs p
LEFT JOIN tbl_goods_stock s ON s.SpecsId=p.Id and s.CompId=p.CompId {3} 
LEFT JOIN tbl_goods g ON p.GoodsID=g.Id AND g.SpecsType=1 and p.CompId=g.CompId 
LEFT JOIN tbl_goods_class c ON g.GoodsClass=c.Id and g.CompId=c.CompId 
LEFT JOIN tbl_shop o ON g.ShopID=o.Id and g.CompId=o.CompId 
WHERE 1=1 {0}
UNION
SELECT g.Id,g.Id GoodsID,g.GoodsCode,NULL SpecsId,NULL SpecsNo,NULL SpecsDetail,g.SpecsType,g.GoodsName,g.XPrice GXPrice,NULL PXPrice,s.StockNum,g.SpecsName,g.Price AS AveragePrice,g.IsWeighable,g.MeasureUnit,g.Images,c.ClassName,g.ShopID,g.SellingPriceType,o.ShopName
FROM tbl_goods g
LEFT JOIN tbl_goods_stock s ON s.GoodsID= g.Id and s.CompId= g.CompId {3} 
LEFT JOIN tbl_goods_class c ON g.GoodsClass=c.Id and g.CompId=c.CompId 
LEFT JOIN tbl_shop o ON g.ShopID=o.Id and g.CompId=o.CompId 
WHERE 1=1  AND g.SpecsType=0  {1}
) t {2};SELECT FOUND_ROWS() as total; ";
            var setModel = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            var strWhere1 = new StringBuilder();
            Dictionary<string, object> paras = new Dictionary<string, object>();
            strWhere1.AppendFormat("AND g.GoodsType=1 AND g.IsDelete=0 AND p.CompID={0}  AND p.IsDelete=0", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.key))
            {
                strWhere1.Append(" AND (p.SpecsNo=@key OR g.GoodsCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.NameCode=@key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key))");
                paras.AddOrReplace("key", dto.key);
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere1.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            // Same ownership rule as the stock-in queries, written as an OR of the two shops.
            if (setModel != null && setModel.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                strWhere1.AppendFormat(" AND (g.ShopID= '{0}' OR g.ShopID = '{1}')",_WorkContext.MShopID,_WorkContext.ShopID);
            }
            // Drops spec rows whose goods failed the join, such as specs attached to a goods not
            // marked multi-spec.
            strWhere1.Append(" AND g.Id IS NOT NULL");

            var strWhere2 = new StringBuilder();
            strWhere2.AppendFormat(" AND g.GoodsType=1 AND g.IsDelete=0 AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.key))
            {
                // Here the secondary code lookup is also restricted to the current company.
                strWhere2.AppendFormat(" AND (g.NameCode=@key OR g.GoodsName LIKE CONCAT('%', @key, '%') OR g.GoodsCode=@key OR g.Id IN(SELECT GoodsId FROM tbl_goods_secondarycode WHERE SecondaryCode=@key and CompId={0}))", _WorkContext.CompID);
                paras.AddOrReplace("key", dto.key);
            }
            if (!string.IsNullOrWhiteSpace(goodClassIdsLoByOp))
            {
                strWhere2.AppendFormat(" AND g.GoodsClass IN ('{0}')", goodClassIdsLoByOp);
            }
            if (setModel != null && setModel.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                strWhere2.AppendFormat(" AND (g.ShopID= '{0}' OR g.ShopID = '{1}')", _WorkContext.MShopID, _WorkContext.ShopID);
            }
            strWhere2.Append(" AND g.Id IS NOT NULL");
            string limit = string.Format(" LIMIT {0}, {1} ", page == 0 ? 0 : (page - 1) * rows, rows);
            // Placed in the join conditions through slot {3}, so each branch joins only this
            // shop's stock.
            string shopId = string.Format(" AND s.ShopID='{0}' ", _WorkContext.ShopID);
            string pagersql = string.Format(sql, strWhere1.ToString(), strWhere2.ToString(), limit, shopId);
            // Runs through the shared read-connection helper; total receives the unpaged count.
            var list= _GarvetraDapperHelper.Instance.GetPaged<TagPrintGoodsDto>(pagersql, out total, paras);
            if (list.Count > 0)
            {
                // Shop settings for the page's goods are fetched in one query for the current shop
                // and then matched per row below.
                var goodsIdsArr = list.Select(p => p.GoodsID).ToList();
                var goodsSettingList = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && goodsIdsArr.Contains(p.GoodsID));
                foreach (var item in list)
                {
                    // AveragePrice arrives as text; it is parsed as a decimal, passed through
                    // RemoveZero and stored back before any override below.
                    item.AveragePrice = decimal.Parse(item.AveragePrice).RemoveZero();
                    // For multi-spec rows the spec is re-read by id, one query per row, and its
                    // Price replaces the listed value. Ordering by Price only matters if several
                    // specs match.
                    if (item.SpecsType == 1)
                    {
                        var specsInfos = _GoodsSpecsRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsId == item.GoodsID && x.IsDelete == 0 && x.Id== item.SpecsId).OrderBy(x => x.Price).ToList();
                        if (specsInfos != null && specsInfos.Count > 0)
                        {
                            item.AveragePrice = specsInfos[0].Price.RemoveZero();
                        }
                    }
                    // A per-shop price applies only to goods owned by another shop that have a
                    // settings row here for the same spec, and only when the goods shop setting
                    // module is enabled and SellingPriceType is 1. The first matching setting
                    // wins.
                    if (item.ShopID != _WorkContext.ShopID && goodsSettingList.Any(p => p.GoodsID == item.GoodsID))
                    {
                        var goodsSetting = goodsSettingList.Where(p => p.GoodsID == item.GoodsID && p.SpecsID == item.SpecsId).ToList();
                        if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting") && item.SellingPriceType == 1 && goodsSetting != null && goodsSetting.Count > 0)
                        {
                            item.AveragePrice = goodsSetting.FirstOrDefault().Price.RemoveZero();
                        }
                    }
                }
            }
            return list;
        }
    }
}
