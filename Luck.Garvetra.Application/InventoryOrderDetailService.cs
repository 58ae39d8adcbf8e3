/*
 * Serves inventory-order detail lookups and several report queries, all scoped to the company and
 * shop held in the injected ChainWorkContext. GetDetailListByCode reads through the repositories
 * built in the constructor. The report methods assemble MySQL text from search DTO fields, pass
 * text fields such as codes and names through EscapeSql, and run it through the shared Dapper
 * helper. There are three report families: inbound order details, allot orders with BillType 1,
 * and ManType 2/3/32 stock adjustments. Each family repeats the same filter-building steps in a
 * list method, a totals or export method, and a _Plan method, so a filter change must be copied to
 * every method of that family to keep lists, totals and exports in agreement. The _Plan methods do
 * not execute their SQL; they place it in a DoTaskLog record handed to DoTaskLogService.Add.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Relies on ServiceBase for _WorkContext (CompID, ShopID, MShopID, RolePermissions,
    /// ReadConnectString) and _UnitOfWork, so each instance is bound to the context it was
    /// constructed with and every query below filters by that context's company.
    /// </summary>
    public class InventoryOrderDetailService:ServiceBase
    {

        /// <summary>
        /// Created once per service instance and shared by every report method; all raw SQL in this
        /// class goes through its Instance, against the connection string taken from
        /// ReadConnectString.
        /// </summary>
        GarvetraDapperHelper _GarvetraDapperHelper;



        /// <summary>
        /// 入库单明细DAL层
        /// </summary>
        private readonly IInventoryOrderDetailRepository _InventoryOrderDetailRepository;
        /// <summary>
        /// Used only by GetDetailListByCode to resolve the spec row referenced by each detail's
        /// SpecsId.
        /// </summary>
        protected readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        /// <summary>
        /// 商品DAL层
        /// </summary>
        private readonly IGoodsInfoRepository _GoodsInfoRepository;


        /// <summary>
        /// 入库单明细业务实例化
        /// </summary>
        /// <param name="_WorkContext"></param>
        public InventoryOrderDetailService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The database type has to be MySql because the report SQL uses backtick quoting,
            // IFNULL, SQL_CALC_FOUND_ROWS with FOUND_ROWS(), and the LIMIT offset, count form.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, this._WorkContext.ReadConnectString);

            // All three repositories receive the same _UnitOfWork.Context and ReadContext objects,
            // so they work against the same context instances as one another.
            this._InventoryOrderDetailRepository = new InventoryOrderDetailRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsRepository = new GoodsSpecsRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsInfoRepository = new GoodsInfoRepository<Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles each backslash and then each single quote, so O'Ne\x becomes O''Ne\\x; null
            // passes through as null. Callers place the result inside single-quoted SQL literals.
            // It does not touch % or _, so those still act as wildcards inside the LIKE patterns
            // below.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public List<InventoryReturnOrderDetailDto> GetDetailListByCode(int page, int rows, out int total, string billCode)
        {
            // Result list in the order of the paged details; stays empty when the bill has no
            // details or the page is past the end.
            List<InventoryReturnOrderDetailDto> model = new List<InventoryReturnOrderDetailDto>();
            total = 0;
            // Details are matched on both the bill code and the current company, so the same bill
            // code under another company is not returned.
            var _Detaillists = _InventoryOrderDetailRepository.Get(p => p.BillCode == billCode && p.CompID == _WorkContext.CompID);
            // total counts every matching detail before paging, letting the caller compute the
            // page count independently of the rows returned.
            total = _Detaillists.Count();
            // Page 2 with rows 10 skips 10 and takes 10. For page 0 the count is negative, and
            // LINQ Skip with a count of zero or less starts from the first element, so page 0
            // returns the same rows as page 1.
            _Detaillists = _Detaillists.Skip((page - 1) * rows).Take(rows).ToList();
            // Ids are collected from the current page only, so the two lookups below fetch just
            // the goods and specs that this page needs.
            List<string> ids = _Detaillists.Select(m => m.SpecsId).ToList();
            List<string> goodIds = _Detaillists.Select(m => m.GoodsID).ToList();
            // Goods are matched by id alone, while the spec lookup on the next line also requires
            // the current CompID.
            var _goodList = _GoodsInfoRepository.Get(m => goodIds.Contains(m.Id));//查询商品
            var _goodsSpecsList=  _GoodsSpecsRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.Id));//查询规格信息
            foreach (var item in _Detaillists)
            {
                InventoryReturnOrderDetailDto dto = new InventoryReturnOrderDetailDto();
                dto.GoodsID = item.GoodsID;
                dto.GoodsCode = item.GoodsCode;
                dto.GoodsName = item.GoodsName;
                dto.Number = item.Number;
                // Users whose permissions include the xprice entry see the purchase price;
                // everyone else gets the literal "*" in place of the number.
                if (_WorkContext.RolePermissions.Contains("inventory.manager.stock.xprice"))
                {
                    // Two fixed decimals, e.g. 12.5 becomes "12.50".
                    dto.GoodsPrice = item.GoodsPrice.ToString("f2");
                }
                else
                {
                    dto.GoodsPrice = "*";
                }
               
                // Every row starts as a single item ("单品") with the goods' SpecsName; these values
                // are replaced only when a spec row is found below.
                dto.SpecsDetail = "";
                // SingleOrDefault returns null when no goods row has this GoodsID, and the
                // property access then throws NullReferenceException; two goods rows with the same
                // id make it throw InvalidOperationException.
                dto.SpecsName = _goodList.SingleOrDefault(x => x.Id == item.GoodsID).SpecsName;
                dto.SpecsNo = "";
                dto.SpecsType = "单品";
                dto.ProDelStatus = _goodList.SingleOrDefault(it => it.Id == item.GoodsID).IsDelete;
                // A null result means the detail's SpecsId matched no spec of this company, so the
                // single-item defaults set above are kept.
                var dt = _goodsSpecsList.SingleOrDefault(x => x.Id == item.SpecsId);
                if (dt!=null)
                {
                    dto.SpecsNo = dt.SpecsNo;
                    dto.SpecsType = "多规格";
                    string str = "";
                    if (!string.IsNullOrWhiteSpace(dt.SpecsDetail))
                    {
                        // SpecsDetail holds a JSON array of GoodsSpecsDetailDto; malformed JSON
                        // makes Newtonsoft throw and aborts the whole page.
                        List<GoodsSpecsDetailDto> detailDtos = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(dt.SpecsDetail);
                        if (detailDtos != null && detailDtos.Count > 0)
                        {
                            foreach (GoodsSpecsDetailDto detailDto in detailDtos)
                            {
                                // Each value name is followed by a comma, so
                                // [{SpecsValueName:"Red"},{SpecsValueName:"XL"}] builds "Red,XL,".
                                str += detailDto.SpecsValueName + ",";
                            }
                        }
                        // Removes the trailing comma ("Red,XL,"→"Red,XL"). A JSON "[]" leaves str
                        // empty, so SpecsName becomes "" rather than keeping the goods' name.
                        dto.SpecsName = str.TrimEnd(',');
                    }
                }
                model.Add(dto);
            }
            return model;
        }


        /// <summary>
        /// 获取入库报表列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<InventoryReportDto> GetInventoryReportList(int page, int rows, out int total, InventoryReportSearchDto inputDto)
        {
            // Set first because an out parameter must be assigned; GetPaged overwrites it with the
            // real count.
            total = 0;
            // Every fragment begins with " AND", so they can follow the fixed "WHERE 1=1" in any
            // combination, including none.
            StringBuilder subWhere = new StringBuilder();
            if (inputDto.STime > 0)
            {
                // STime and ETime are numeric; 0 or less means that bound is not applied. Both
                // bounds are inclusive, and each value is written inside quotes.
                subWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                // Filters on the goods code copied onto the detail row (d.GoodsCode), not on the
                // goods table.
                subWhere.AppendFormat(" AND d.GoodsCode='{0}'", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                // Substring match: the escaped name is wrapped as '%name%'.
                subWhere.AppendFormat(" AND d.GoodsName LIKE '%{0}%'", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND d.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            // ManType 0 or more filters on that exact value; -1 or lower shows both ManType 0 and
            // 4 rows, the same two types that GetInventSumInfo splits into in and out totals.
            if (inputDto.ManType > -1 )
            {
                subWhere.AppendFormat(" AND d.ManType='{0}' ", inputDto.ManType);
            }
            else
            {
                subWhere.Append(" AND d.ManType in(0,4) ");
            }
            // Uses IsNullOrEmpty, unlike the other text filters, so a SpecsNo made only of spaces
            // still adds a condition.
            if (!string.IsNullOrEmpty(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(" AND sp.SpecsNo='{0}' ", EscapeSql(inputDto.SpecsNo));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SupplierID))
            {
                subWhere.AppendFormat(" AND o.SupplierID='{0}' ", EscapeSql(inputDto.SupplierID));
            }

            //数据权限将跟传递过来的门店ID进行匹配
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                // The list is escaped as a whole and then split on commas, e.g. "A,B" becomes
                // d.ShopId in ('A','B'). Spaces are not trimmed, so "A, B" yields ' B'.
                string[] shopArr = EscapeSql(inputDto.dataLimitShopIdList).Split(',');
                subWhere.AppendFormat(" and d.ShopId in ('{0}') ", string.Join("','", shopArr));
            }
            else
            {
                // Without a data-limit list, a context whose ShopID equals MShopID may pick any
                // shop or none (all shops); any other context is pinned to its own ShopID and
                // inputDto.ShopId is ignored.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                    {
                        subWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                    }
                }
                else
                {
                    subWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
                }
            }
            // The company condition is appended last and unconditionally, so every variant of the
            // query is limited to the current CompID.
            subWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            //  分页排序语句
            string subSortPage = string.Format(" ORDER BY d.CreateTime desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);


            // SQL_CALC_FOUND_ROWS makes the second statement, SELECT FOUND_ROWS(), return the row
            // count as if there were no LIMIT. Paging uses LIMIT offset, rows with offset
            // (page-1)*rows, e.g. page 3 and rows 20 give LIMIT 40, 20, and page 0 is treated as
            // offset 0. Each join also matches CompID, so no other company's supplier, user, spec,
            // goods or shop is joined.
            string _strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS d.BillCode,d.BatchCode,s.`Name` AS SupplierName,g.GoodsCode,g.GoodsName,d.Number,d.GoodsPrice,u.UserName,p.ShopName,o.Remark,d.CreateTime,g.SpecsName,g.SpecsType,sp.SpecsNo,sp.SpecsDetail,g.IsDelete ProDelStatus
FROM tbl_inventory_order_detail d
LEFT JOIN tbl_inventory_order o ON o.BillCode=d.BillCode and o.CompId=d.CompID 
LEFT JOIN tbl_supplier s ON s.Id=o.SupplierID and s.CompId=o.CompID 
LEFT JOIN tbl_user u ON u.Id=o.CreateUid and u.CompId=o.CompID 
LEFT JOIN tbl_goods_specs sp ON sp.Id=d.SpecsId and sp.CompId=d.CompID 
LEFT JOIN tbl_goods g ON g.id=d.GoodsID and g.CompId=d.CompID 
LEFT JOIN tbl_shop p ON p.Id=d.ShopID and p.CompId=d.CompID  WHERE 1=1  {0} {1};  SELECT FOUND_ROWS() as total;", subWhere.ToString(), subSortPage);
            // GetPaged receives both statements and fills total; rows come back newest first
            // because of ORDER BY d.CreateTime desc.
            var datalist = this._GarvetraDapperHelper.Instance.GetPaged<InventoryReportDto>(_strSql, out total);
            // A null or empty result is returned unchanged, with no formatting applied.
            if (datalist != null && datalist.Count > 0)
            {
                foreach (var dt in datalist)
                {
                    // Number is shown with three decimals and price with two, e.g. 2.5 becomes
                    // "2.500" and 3 becomes "3.00"; a null string converts to 0.
                    dt.Number = Convert.ToDecimal(dt.Number).ToString("#0.000");
                    dt.GoodsPrice = Convert.ToDecimal(dt.GoodsPrice).ToString("#0.00");
                    if (!string.IsNullOrWhiteSpace(dt.CreateTime))
                    {
                        // Expects a compact digit string and inserts separators step by step:
                        // "12345678901234" becomes "1234-56-78 90:12:34". Each Insert index counts
                        // the separators already added. A value shorter than 12 characters throws
                        // ArgumentOutOfRangeException.
                        dt.CreateTime = dt.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                    if (!string.IsNullOrEmpty(dt.SpecsType))
                    {
                        // Only SpecsType "1" is treated as multi-spec; any other non-empty value
                        // becomes "单品", and a null or empty SpecsType is left as it is.
                        if (dt.SpecsType.Equals("1"))
                        {
                            dt.SpecsType = "多规格";
                            string str = "";
                            if (!string.IsNullOrEmpty(dt.SpecsDetail))
                            {
                                List<GoodsSpecsDetailDto> detailDtos = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(dt.SpecsDetail);
                                if (detailDtos != null && detailDtos.Count > 0)
                                {
                                    foreach (GoodsSpecsDetailDto detailDto in detailDtos)
                                    {
                                        str += detailDto.SpecsValueName + ",";
                                    }
                                }
                                // Assigned inside the SpecsDetail check, so a multi-spec row with
                                // empty SpecsDetail keeps the goods' SpecsName.
                                dt.SpecsName = str.TrimEnd(',');
                            }
                        }
                        else
                        {
                            dt.SpecsType = "单品";
                        }
                    }
                }
            }
            return datalist;
        }

        /// <summary>
        /// 入库统计信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public SumInventOrderDto GetInventSumInfo(InventoryReportSearchDto inputDto)
        {

            // Applies exactly the filters of GetInventoryReportList. The totals match the list
            // only while both methods build the same conditions.
            System.Text.StringBuilder subWhere = new System.Text.StringBuilder();
            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                subWhere.AppendFormat(" AND d.GoodsCode='{0}'", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(" AND d.GoodsName LIKE '%{0}%'", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND d.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (inputDto.ManType > -1)
            {
                subWhere.AppendFormat(" AND d.ManType='{0}' ", inputDto.ManType);
            }
            else
            {
                subWhere.Append(" AND d.ManType in(0,4) ");
            }
            if (!string.IsNullOrEmpty(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(" AND sp.SpecsNo='{0}' ", EscapeSql(inputDto.SpecsNo));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SupplierID))
            {
                subWhere.AppendFormat(" AND o.SupplierID='{0}' ", EscapeSql(inputDto.SupplierID));
            }

            //数据权限将跟传递过来的门店ID进行匹配
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] shopArr = EscapeSql(inputDto.dataLimitShopIdList).Split(',');
                subWhere.AppendFormat(" AND d.ShopId in ('{0}') ", string.Join("','", shopArr));
            }
            else
            {
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                    {
                        subWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                    }
                }
                else
                {
                    subWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
                }
            }
            subWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            // The inner query marks each row as inbound (ManType 0) or outbound (ManType 4); the
            // other CASE arm stays NULL, and SUM skips NULLs. Rows (ManType 0, Number 2, price
            // 5.5) and (4, 1, 3) give totalInNumber 2, totalInPrice 11, totalOutNumber 1,
            // totalOutPrice 3. IFNULL makes a missing number or price count as 0 in the amounts.
            string _strSql = string.Format(@"SELECT SUM(InNumber) AS totalInNumber,SUM(InPrice) AS totalInPrice,SUM(OutNumber) AS totalOutNumber,SUM(OutPrice) AS totalOutPrice FROM (SELECT 
CASE d.ManType	WHEN 0 	THEN d.Number END AS InNumber,
CASE d.ManType	WHEN 0 	THEN IFNULL(d.Number,0) * IFNULL( d.GoodsPrice,0) END AS InPrice,
CASE d.ManType 	WHEN 4 	THEN d.Number END AS OutNumber,
CASE d.ManType	WHEN 4 	THEN IFNULL(d.Number,0) * IFNULL( d.GoodsPrice,0) END AS OutPrice
FROM tbl_inventory_order_detail d
LEFT JOIN tbl_inventory_order o ON o.BillCode=d.BillCode and o.CompId=d.CompID 
LEFT JOIN tbl_supplier s ON s.Id=o.SupplierID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid
LEFT JOIN tbl_goods_specs sp ON sp.Id=d.SpecsId
LEFT JOIN tbl_goods g ON g.id=d.GoodsID
LEFT JOIN tbl_shop p ON p.Id=d.ShopID
WHERE 1=1 {0})t ; ", subWhere.ToString());
            // An aggregate without GROUP BY returns exactly one row, so a record is read even when
            // no detail matches; its sums are then NULL.
            var data = this._GarvetraDapperHelper.Instance.Single<SumInventOrderDto>(_strSql);
            // A NULL sum converts to 0 and is shown as "0.00". These totals use two decimals,
            // whereas the list shows quantities with three.
            data.totalInNumber = Convert.ToDecimal(data.totalInNumber).ToString("#0.00");
            data.totalOutNumber = Convert.ToDecimal(data.totalOutNumber).ToString("#0.00");
            data.totalInPrice = Convert.ToDecimal(data.totalInPrice).ToString("#0.00");
            data.totalOutPrice = Convert.ToDecimal(data.totalOutPrice).ToString("#0.00");
            return data;
        }

        /// <summary>
        /// 导出计划
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportInventoryReportList_Plan(InventoryReportSearchDto inputDto, string date)
        {
            // Same filters as GetInventoryReportList, so the exported set matches what the list
            // shows across all pages.
            System.Text.StringBuilder subWhere = new System.Text.StringBuilder();
            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                subWhere.AppendFormat(" AND d.GoodsCode='{0}'", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(" AND d.GoodsName LIKE '%{0}%'", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND d.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (inputDto.ManType > -1)
            {
                subWhere.AppendFormat(" AND d.ManType='{0}' ", inputDto.ManType);
            }
            else
            {
                subWhere.Append(" AND d.ManType in(0,4) ");
            }
            if (!string.IsNullOrEmpty(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(" AND sp.SpecsNo='{0}' ", EscapeSql(inputDto.SpecsNo));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SupplierID))
            {
                subWhere.AppendFormat(" AND o.SupplierID='{0}' ", EscapeSql(inputDto.SupplierID));
            }

            //数据权限将跟传递过来的门店ID进行匹配
            if (!string.IsNullOrEmpty(inputDto.dataLimitShopIdList))
            {
                string[] shopArr = EscapeSql(inputDto.dataLimitShopIdList).Split(',');
                subWhere.AppendFormat(" AND d.ShopId in ('{0}') ", string.Join("','", shopArr));
            }
            else
            {
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                    {
                        subWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                    }
                }
                else
                {
                    subWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
                }
            }
            subWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            //  分页排序语句
            string subSortPage = string.Format(" ORDER BY d.CreateTime desc ");
            // There is no LIMIT or SQL_CALC_FOUND_ROWS because the whole result set is exported.
            // Unlike the list query, this one selects d.GoodsCode and d.GoodsName from the detail
            // row and also returns d.ManType.
            string _strSql = string.Format(@"SELECT d.BillCode,d.BatchCode,s.`Name` AS SupplierName,d.GoodsCode,d.GoodsName,d.Number,d.GoodsPrice,u.UserName,p.ShopName,o.Remark,d.CreateTime,g.SpecsName,g.SpecsType,sp.SpecsNo,sp.SpecsDetail,d.ManType,g.IsDelete ProDelStatus
FROM tbl_inventory_order_detail d
LEFT JOIN tbl_inventory_order o ON o.BillCode=d.BillCode and o.CompID=d.CompID
LEFT JOIN tbl_supplier s ON s.Id=o.SupplierID and s.CompID=d.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid and u.CompID=d.CompID
LEFT JOIN tbl_goods_specs sp ON sp.Id=d.SpecsId and sp.CompID=d.CompID
LEFT JOIN tbl_goods g ON g.id=d.GoodsID and g.CompID=d.CompID
LEFT JOIN tbl_shop p ON p.Id=d.ShopID and p.CompID=d.CompID WHERE 1=1 {0} {1}; ", subWhere.ToString(), subSortPage);
            // The SQL text is stored in MainCloumns and the caller's date string in ChildCloumns.
            // The task starts in the working state, and its name is the enum description followed
            // by "导出".
            var task = new DoTaskLog()
            {
                MainCloumns = _strSql,
                ChildCloumns = date,
                TaskType = (int)TaskTypeEnum.task,
                TaskState = (int)TaskStateEnum.state_working,
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.InventoryReportExport) + "导出",
                ReportType = (int)(TaskReportTypeEnum.InventoryReportExport)
            };
            // The query is not executed here; the return value is whatever DoTaskLogService.Add
            // returns for the new task record.
            return new DoTaskLogService(this._WorkContext).Add(task);
        }

        /// <summary>
        /// 获取调拨报表列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<AllotReportDto> GetAllotReportList(int page, int rows, out int total, AllotReportSearchDto inputDto)
        {
            // Reports allot orders at order level (tbl_inventory_order o), not at detail level, so
            // all time, number and shop conditions apply to o.
            total = 0;
            StringBuilder subWhere = new StringBuilder();
            if (inputDto.STime > 0)
            {
                // Unlike the inventory report, the time bounds are written without quotes; both
                // bounds are inclusive, and 0 or less leaves that bound open.
                subWhere.AppendFormat(" AND o.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND o.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                // Matches any order that has at least one detail with this goods code. The
                // subquery itself does not filter by company, but the outer o.CompID condition
                // keeps only this company's orders.
                subWhere.AppendFormat(@"  AND o.BillCode in (SELECT BillCode FROM tbl_inventory_order_detail WHERE GoodsCode='{0}')", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in (SELECT BillCode FROM tbl_inventory_order_detail WHERE GoodsName LIKE '%{0}%')", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SpecsNo))
            {
                // Only details with ManType 1 of the current company count here. The CompID is
                // inserted unquoted, while elsewhere it is quoted.
                subWhere.AppendFormat(@"  AND o.BillCode in(SELECT BillCode FROM tbl_inventory_order_detail od,tbl_goods_specs gs WHERE od.SpecsId=gs.Id and od.CompID=gs.CompID and od.ManType=1 and gs.SpecsNo='{0}' and od.CompID={1} )", EscapeSql(inputDto.SpecsNo), _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND o.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SNumber))
            {
                // SNumber and ENumber arrive as text and are parsed with Convert.ToDecimal, which
                // throws FormatException on non-numeric input; the bounds on o.Number are
                // inclusive.
                subWhere.AppendFormat(" AND o.Number>={0} ", Convert.ToDecimal(inputDto.SNumber));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.ENumber))
            {
                subWhere.AppendFormat(" AND o.Number<={0} ", Convert.ToDecimal(inputDto.ENumber));
            }

            //数据权限将跟传递过来的门店ID进行匹配
            if (string.IsNullOrWhiteSpace(inputDto.InShopId) && string.IsNullOrWhiteSpace(inputDto.OutShopId)
                && string.IsNullOrWhiteSpace(inputDto.dataLimitInShopIdList) && string.IsNullOrWhiteSpace(inputDto.dataLimitOutShopIdList))
            {

                // This branch runs when none of the four shop inputs is given. A context whose
                // ShopID equals MShopID sees every allot order of the company; any other shop sees
                // orders where it is either the receiving or the sending shop.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    subWhere.AppendFormat(" AND (o.InShop='{0}' OR o.OutShop='{1}') ", _WorkContext.ShopID, _WorkContext.ShopID);
                }
            }
            else if (!string.IsNullOrEmpty(inputDto.dataLimitInShopIdList) || !string.IsNullOrEmpty(inputDto.dataLimitOutShopIdList))
            {
                // This branch runs when either data-limit list is non-empty. It takes priority
                // over InShopId and OutShopId, which are then ignored even when set. A list made
                // only of spaces still enters this branch, but the whitespace checks inside skip
                // it, so no shop condition is added from it.
                if (!string.IsNullOrWhiteSpace(inputDto.dataLimitInShopIdList))
                {
                    string[] shopINArr = EscapeSql(inputDto.dataLimitInShopIdList).Split(',');
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.InShop in ('{0}') ", string.Join("','", shopINArr));
                    }
                    else 
                    {
                        // Outside the MShopID context, restricting the receiving shops also pins
                        // the sending shop to the current shop.
                        subWhere.AppendFormat(" AND o.InShop in ('{0}')  AND o.OutShop='{1}' ", string.Join("','", shopINArr),  _WorkContext.ShopID);
                    }
                } 
                if (!string.IsNullOrWhiteSpace(inputDto.dataLimitOutShopIdList))
                {
                    string[] shopOutArr = EscapeSql(inputDto.dataLimitOutShopIdList).Split(',');
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.OutShop in ('{0}')  ", string.Join("','", shopOutArr));
                    }
                    else
                    {
                        // If a non-MShopID context passes both lists, both pairs are ANDed: InShop
                        // in list1 AND OutShop=S AND InShop=S AND OutShop in list2. Only orders
                        // where S is in both lists can match.
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop in ('{1}')  ", _WorkContext.ShopID, string.Join("','", shopOutArr));
                    }
                }
            }
            else
            {
                // Explicit shop choice. A non-MShopID context always becomes the opposite side of
                // the chosen shop, and setting both InShopId and OutShopId narrows further to
                // orders between exactly those two shops and its own.
                if (!string.IsNullOrWhiteSpace(inputDto.InShopId))
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' ", EscapeSql(inputDto.InShopId));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop='{1}' ", EscapeSql(inputDto.InShopId), _WorkContext.ShopID);
                    }
                }
                if (!string.IsNullOrWhiteSpace(inputDto.OutShopId))
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.OutShop='{0}' ", EscapeSql(inputDto.OutShopId));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop='{1}' ", _WorkContext.ShopID, EscapeSql(inputDto.OutShopId));
                    }
                }
            }

            // Company filter on the order row, appended whatever the branch.
            subWhere.AppendFormat(" AND o.CompID='{0}' ", _WorkContext.CompID);
            //  分页排序语句
            string subSortPage = string.Format(" ORDER BY o.CreateTime desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // BillType=1 restricts the query to allot orders. The shop joins only translate InShop
            // and OutShop ids to shop names for display. LIMIT and FOUND_ROWS work as in
            // GetInventoryReportList, e.g. page 2 and rows 15 give LIMIT 15, 15.
            string _strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS o.BillCode,si.ShopName AS InShop,so.ShopName AS OutShop,o.Number,o.Remark,o.CreateTime
FROM tbl_inventory_order o
LEFT JOIN tbl_shop si on si.Id=o.InShop
LEFT JOIN tbl_shop so ON so.Id=o.OutShop WHERE 1=1 AND BillType=1 {0} {1};  SELECT FOUND_ROWS() as total;", subWhere.ToString(), subSortPage);

            // total is filled from the FOUND_ROWS statement.
            var datalist = this._GarvetraDapperHelper.Instance.GetPaged<AllotReportDto>(_strSql, out total);
            if (datalist != null && datalist.Count > 0)
            {
                foreach (var dt in datalist)
                {
                    if (!string.IsNullOrWhiteSpace(dt.CreateTime))
                    {
                        // Same compact-time formatting as the inventory report; a value shorter
                        // than 12 characters throws.
                        dt.CreateTime = dt.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }
            return datalist;
        }

        /// <summary>
        /// 调拨统计信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public SumInventOrderDto GetAllotSumInfo(AllotReportSearchDto inputDto)
        {
            // Builds the same conditions as GetAllotReportList, so the sum covers the same orders
            // as the list.
            System.Text.StringBuilder subWhere = new System.Text.StringBuilder();
            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND o.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND o.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in (SELECT BillCode FROM tbl_inventory_order_detail WHERE GoodsCode='{0}')", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in (SELECT BillCode FROM tbl_inventory_order_detail WHERE GoodsName LIKE '%{0}%')", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in(SELECT BillCode FROM tbl_inventory_order_detail od,tbl_goods_specs gs WHERE od.SpecsId=gs.Id and od.CompID=gs.CompID and od.ManType=1 and gs.SpecsNo='{0}' and od.CompID={1} )", EscapeSql(inputDto.SpecsNo), _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND o.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SNumber))
            {
                subWhere.AppendFormat(" AND o.Number>={0} ", Convert.ToDecimal(inputDto.SNumber));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.ENumber))
            {
                subWhere.AppendFormat(" AND o.Number<={0} ", Convert.ToDecimal(inputDto.ENumber));
            }

            //数据权限将跟传递过来的门店ID进行匹配
            if (string.IsNullOrWhiteSpace(inputDto.InShopId) && string.IsNullOrWhiteSpace(inputDto.OutShopId)
                && string.IsNullOrWhiteSpace(inputDto.dataLimitInShopIdList) && string.IsNullOrWhiteSpace(inputDto.dataLimitOutShopIdList))
            {

                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    subWhere.AppendFormat(" AND (o.InShop='{0}' OR o.OutShop='{1}') ", _WorkContext.ShopID, _WorkContext.ShopID);
                }
            }
            else if (!string.IsNullOrEmpty(inputDto.dataLimitInShopIdList) || !string.IsNullOrEmpty(inputDto.dataLimitOutShopIdList))
            {
                if (!string.IsNullOrWhiteSpace(inputDto.dataLimitInShopIdList))
                {
                    string[] shopINArr = EscapeSql(inputDto.dataLimitInShopIdList).Split(',');
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.InShop in ('{0}') ", string.Join("','", shopINArr));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop in ('{0}')  AND o.OutShop='{1}' ", string.Join("','", shopINArr), _WorkContext.ShopID);
                    }
                }
                if (!string.IsNullOrWhiteSpace(inputDto.dataLimitOutShopIdList))
                {
                    string[] outArr = EscapeSql(inputDto.dataLimitOutShopIdList).Split(',');
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.OutShop in ('{0}')  ", string.Join("','", outArr));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop in ('{1}')  ", _WorkContext.ShopID, string.Join("','", outArr));
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(inputDto.InShopId))
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' ", EscapeSql(inputDto.InShopId));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop='{1}' ", EscapeSql(inputDto.InShopId), _WorkContext.ShopID);
                    }
                }
                if (!string.IsNullOrWhiteSpace(inputDto.OutShopId))
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.OutShop='{0}' ", EscapeSql(inputDto.OutShopId));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop='{1}' ", _WorkContext.ShopID, EscapeSql(inputDto.OutShopId));
                    }
                }
            }

            subWhere.AppendFormat(" AND o.CompID='{0}' ", _WorkContext.CompID);
            // Only totalInNumber is selected, so the other SumInventOrderDto fields stay at their
            // defaults.
            string _strSql = string.Format(@"SELECT SUM(o.Number) AS totalInNumber
FROM tbl_inventory_order o
LEFT JOIN tbl_shop si on si.Id=o.InShop
LEFT JOIN tbl_shop so ON so.Id=o.OutShop WHERE 1=1 AND BillType=1 {0}; ", subWhere.ToString());
            // The aggregate always yields one row; with no matching orders SUM returns NULL.
            var data = this._GarvetraDapperHelper.Instance.Single<SumInventOrderDto>(_strSql);
            // A NULL sum converts to 0 before RemoveZero is applied.
            data.totalInNumber = Convert.ToDecimal(data.totalInNumber).RemoveZero();
            return data;
        }


        /// <summary>
        /// 导出计划
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="Detail"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportAllotReportList_Plan(AllotReportSearchDto inputDto, string Detail, string date)
        {
            // Same filters as GetAllotReportList, with one difference: the goods code and goods
            // name subqueries here are also limited to the current CompID.
            System.Text.StringBuilder subWhere = new System.Text.StringBuilder();
            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND o.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND o.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in (SELECT BillCode FROM tbl_inventory_order_detail WHERE GoodsCode='{0}' and CompID={1})", EscapeSql(inputDto.GoodsCode),_WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in (SELECT BillCode FROM tbl_inventory_order_detail WHERE GoodsName LIKE '%{0}%' and CompID={1})", EscapeSql(inputDto.GoodsName),_WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(@"  AND o.BillCode in(SELECT BillCode FROM tbl_inventory_order_detail od,tbl_goods_specs gs WHERE od.SpecsId=gs.Id and od.CompID=gs.CompID and od.ManType=1 and gs.SpecsNo='{0}' and od.CompID={1} )", EscapeSql(inputDto.SpecsNo), _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND o.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.SNumber))
            {
                subWhere.AppendFormat(" AND o.Number>={0} ", Convert.ToDecimal(inputDto.SNumber));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.ENumber))
            {
                subWhere.AppendFormat(" AND o.Number<={0} ", Convert.ToDecimal(inputDto.ENumber));
            }

            //数据权限将跟传递过来的门店ID进行匹配
            if (string.IsNullOrWhiteSpace(inputDto.InShopId) && string.IsNullOrWhiteSpace(inputDto.OutShopId)
                && string.IsNullOrWhiteSpace(inputDto.dataLimitInShopIdList) && string.IsNullOrWhiteSpace(inputDto.dataLimitOutShopIdList))
            {

                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    subWhere.AppendFormat(" AND (o.InShop='{0}' OR o.OutShop='{1}') ", _WorkContext.ShopID, _WorkContext.ShopID);
                }
            }
            else if (!string.IsNullOrEmpty(inputDto.dataLimitInShopIdList) || !string.IsNullOrEmpty(inputDto.dataLimitOutShopIdList))
            {
                if (!string.IsNullOrWhiteSpace(inputDto.dataLimitInShopIdList))
                {
                    string[] shopINArr = EscapeSql(inputDto.dataLimitInShopIdList).Split(',');
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.InShop in ('{0}') ", string.Join("','", shopINArr));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop in ('{0}')  AND o.OutShop='{1}' ", string.Join("','", shopINArr), _WorkContext.ShopID);
                    }
                }
                if (!string.IsNullOrWhiteSpace(inputDto.dataLimitOutShopIdList))
                {
                    string[] outArr = EscapeSql(inputDto.dataLimitOutShopIdList).Split(',');
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.OutShop in ('{0}')  ", string.Join("','", outArr));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop in ('{1}')  ", _WorkContext.ShopID, string.Join("','", outArr));
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(inputDto.InShopId))
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' ", EscapeSql(inputDto.InShopId));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop='{1}' ", EscapeSql(inputDto.InShopId), _WorkContext.ShopID);
                    }
                }
                if (!string.IsNullOrWhiteSpace(inputDto.OutShopId))
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        subWhere.AppendFormat(" AND o.OutShop='{0}' ", EscapeSql(inputDto.OutShopId));
                    }
                    else
                    {
                        subWhere.AppendFormat(" AND o.InShop='{0}' AND o.OutShop='{1}' ", _WorkContext.ShopID, EscapeSql(inputDto.OutShopId));
                    }
                }
            }

            subWhere.AppendFormat(" AND o.CompID='{0}' ", _WorkContext.CompID);
            //  分页排序语句
            string subSortPage = string.Format(" ORDER BY o.CreateTime desc ");
            // The SQL has no LIMIT, because the full result is exported; here the shop joins also
            // match CompID.
            string _strSql = string.Format(@"SELECT o.BillCode,si.ShopName AS InShop,so.ShopName AS OutShop,o.Number,o.Remark,o.CreateTime
FROM tbl_inventory_order o
LEFT JOIN tbl_shop si on si.Id=o.InShop and si.CompID=o.CompID
LEFT JOIN tbl_shop so ON so.Id=o.OutShop and so.CompID=o.CompID WHERE 1=1 AND BillType=1 {0} {1}; ", subWhere.ToString(), subSortPage);
            // Built like the inventory export task. The only additions are the allot report type
            // and IsExportDetail.
            var task = new DoTaskLog()
            {
                MainCloumns = _strSql,
                ChildCloumns = date,
                IsExportDetail = Detail.Equals("true") ? 1 :0,
                TaskType = (int)TaskTypeEnum.task,
                TaskState = (int)TaskStateEnum.state_working,
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.AllotReportExport) + "导出",
                 ReportType =  (int)(TaskReportTypeEnum.AllotReportExport)
            };
            // The query is stored in the task, not run; the Add result is returned to the caller.
            return new DoTaskLogService(this._WorkContext).Add(task);
        }


        /// <summary>
        /// 获取进销存报表列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<StockInventReportDto> GetStockInventReportList(int page, int rows, out int total, StockInventSearchDto inputDto)
        {
            // The stock adjustment list covers only details with ManType 2, 3 or 32, each joined
            // to its bill, goods, stock-change log, user, spec and shop.
            total = 0;
            StringBuilder subWhere = new StringBuilder();

            // Inclusive numeric bounds on d.CreateTime, quoted; 0 or less means open.
            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                // Filters on the goods table's code and name (g), not on the copies stored in the
                // detail row.
                subWhere.AppendFormat(" AND g.GoodsCode='{0}'", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(" AND g.GoodsName LIKE '%{0}%'", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND d.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrEmpty(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(" AND sp.SpecsNo='{0}' ", EscapeSql(inputDto.SpecsNo));
            }
            // Same shop rule as the inventory report, but with no data-limit list: a context whose
            // ShopID equals MShopID may choose a shop, and any other context is pinned to its own
            // ShopID.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    subWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                }
            }
            else
            {
                subWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
            }
            // Blank or "0" keeps all three adjustment types; any other value, e.g. "3", narrows to
            // that single ManType within the fixed IN (2,3,32).
            if (!string.IsNullOrWhiteSpace(inputDto.InventoryType) && !inputDto.InventoryType.Equals("0"))
            {
                subWhere.AppendFormat(" AND d.ManType='{0}' ", EscapeSql(inputDto.InventoryType));
            }
            subWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            //  分页排序语句
            string subSortPage = string.Format(" ORDER BY d.CreateTime desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);


            // The WHERE clause fixes ManType to 2, 3 or 32, and the CASE names them 报损, 报溢 and 正常.
            // ProfitLossAmount is Number multiplied by GoodsPrice in SQL. The stock-change-log
            // join matches on bill, goods and spec, so several matching log rows repeat the detail
            // row once per log entry. The joins here do not compare CompID.
            string _strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS d.BillCode,d.ManType,g.GoodsCode,g.GoodsName,d.GoodsPrice,d.Number,g.Price,s.OldQty,s.NewQty,u.UserName,p.ShopName,d.CreateTime,g.SpecsName,g.SpecsType,sp.SpecsNo,sp.SpecsDetail,g.IsDelete ProDelStatus,o.Remark,case when ManType=2 then '报损'  when ManType=3 then '报溢' when ManType=32 then '正常' end AS 'InventoryType',d.Number*d.GoodsPrice as 'ProfitLossAmount' 
FROM tbl_inventory_order_detail d
LEFT JOIN tbl_inventory_order o ON o.BillCode=d.BillCode AND o.BillType in(2,3,32)
LEFT JOIN tbl_goods g ON g.Id=d.GoodsID
LEFT JOIN tbl_goods_stock_change_log s ON d.BillCode=s.BillCode AND s.GoodsID=d.GoodsID AND s.SpecsId=d.SpecsId
LEFT JOIN tbl_user u ON u.Id=o.CreateUid
LEFT JOIN tbl_goods_specs sp ON sp.Id=d.SpecsId
LEFT JOIN tbl_shop p ON p.Id=d.ShopID
WHERE d.ManType in(2,3,32) {0} {1};  SELECT FOUND_ROWS() as total;", subWhere.ToString(), subSortPage);
            // total comes from FOUND_ROWS, so it counts joined rows, including any rows repeated
            // by the log join.
            var datalist = this._GarvetraDapperHelper.Instance.GetPaged<StockInventReportDto>(_strSql, out total);
            if (datalist != null && datalist.Count > 0)
            {
                foreach (var dt in datalist)
                {
                    // dt.ManType is never null here, because the WHERE clause admits only 2, 3 and
                    // 32.
                    if (dt.ManType.Equals("2"))
                    {
                        dt.ManType = "报损";
                        // For 报损 the quantity stays in Number with three decimals, and OutNumber
                        // is "0".
                        dt.OutNumber = "0";
                        dt.Number = Convert.ToDecimal(dt.Number).ToString("#0.000");
                    }
                    else if (dt.ManType.Equals("3"))
                    {
                        dt.ManType = "报溢";
                        // For 报溢 the quantity moves to OutNumber, and Number becomes "0".
                        dt.OutNumber = Convert.ToDecimal(dt.Number).ToString("#0.000");
                        dt.Number = "0";
                    }
                    else if (dt.ManType.Equals("32"))
                    {
                        // For 正常 rows both quantity columns are shown as "0".
                        dt.ManType = "正常";
                        dt.OutNumber = "0";
                        dt.Number = "0";
                    }
                    // GoodsPrice comes from the detail and Price from the goods row; both are
                    // shown with two decimals, and NULL becomes "0.00".
                    dt.GoodsPrice = Convert.ToDecimal(dt.GoodsPrice).ToString("f2");
                    dt.Price = Convert.ToDecimal(dt.Price).ToString("f2");
                    dt.OldQty = Convert.ToDecimal(dt.OldQty).ToString("#0.000");
                    dt.NewQty = Convert.ToDecimal(dt.NewQty).ToString("#0.000");
                    dt.ProfitLossAmount = Convert.ToDecimal(dt.ProfitLossAmount).ToString("f2");
                    // The decimal is parsed back from the two-decimal string, so it is already
                    // rounded: a product of 8.3325 becomes "8.33" and then 8.33.
                    dt.ProfitLossAmountX = Convert.ToDecimal(dt.ProfitLossAmount);
                    if (!string.IsNullOrWhiteSpace(dt.CreateTime))
                    {
                        dt.CreateTime = dt.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                    if (!string.IsNullOrEmpty(dt.SpecsType))
                    {
                        if (dt.SpecsType.Equals("1"))
                        {
                            dt.SpecsType = "多规格";
                            string str = "";
                            if (!string.IsNullOrWhiteSpace(dt.SpecsDetail))
                            {
                                List<GoodsSpecsDetailDto> detailDtos = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(dt.SpecsDetail);
                                if (detailDtos != null && detailDtos.Count > 0)
                                {
                                    foreach (GoodsSpecsDetailDto detailDto in detailDtos)
                                    {
                                        str += detailDto.SpecsValueName + ",";
                                    }
                                }
                            }
                            // This assignment sits outside the SpecsDetail check, so a multi-spec
                            // row with empty SpecsDetail gets an empty SpecsName here; the
                            // inventory report and the stock export keep the goods' name instead.
                            dt.SpecsName = str.TrimEnd(',');
                        }
                        else
                        {
                            dt.SpecsType = "单品";
                        }
                    }
                }
            }
            return datalist;
        }


        /// <summary>
        /// 获取进销存报表列表
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<StockInventReportDto> ExportStockInventReportList(StockInventSearchDto inputDto)
        {
            // Same filters as GetStockInventReportList, returning every row for a direct export
            // instead of a page.
            StringBuilder subWhere = new StringBuilder();

            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                subWhere.AppendFormat(" AND g.GoodsCode='{0}'", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(" AND g.GoodsName LIKE '%{0}%'", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND d.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrEmpty(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(" AND sp.SpecsNo='{0}' ", EscapeSql(inputDto.SpecsNo));
            }
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    subWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                }
            }
            else
            {
                subWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.InventoryType) && !inputDto.InventoryType.Equals("0"))
            {
                subWhere.AppendFormat(" AND d.ManType='{0}' ", EscapeSql(inputDto.InventoryType));
            }
            subWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            //  导出全部数据
            string subSortPage = string.Format(" ORDER BY d.CreateTime desc ");

            string _strSql = string.Format(@"SELECT d.BillCode,d.ManType,g.GoodsCode,g.GoodsName,d.GoodsPrice,d.Number,g.Price,s.OldQty,s.NewQty,u.UserName,p.ShopName,d.CreateTime,g.SpecsName,g.SpecsType,sp.SpecsNo,sp.SpecsDetail,g.IsDelete ProDelStatus,o.Remark,case when ManType=2 then '报损'  when ManType=3 then '报溢' when ManType=32 then '正常' end AS 'InventoryType',d.Number*d.GoodsPrice as 'ProfitLossAmount' 
FROM tbl_inventory_order_detail d
LEFT JOIN tbl_inventory_order o ON o.BillCode=d.BillCode AND o.BillType in(2,3,32)
LEFT JOIN tbl_goods g ON g.Id=d.GoodsID
LEFT JOIN tbl_goods_stock_change_log s ON d.BillCode=s.BillCode AND s.GoodsID=d.GoodsID AND s.SpecsId=d.SpecsId
LEFT JOIN tbl_user u ON u.Id=o.CreateUid
LEFT JOIN tbl_goods_specs sp ON sp.Id=d.SpecsId
LEFT JOIN tbl_shop p ON p.Id=d.ShopID
WHERE d.ManType in(2,3,32) {0} {1}; ", subWhere.ToString(), subSortPage);
            // Get runs the single statement without paging or a total, so the whole matching set
            // is loaded into memory.
            var datalist = this._GarvetraDapperHelper.Instance.Get<StockInventReportDto>(_strSql);
            if (datalist != null && datalist.Count > 0)
            {
                foreach (var dt in datalist)
                {
                    if (dt.ManType.Equals("2"))
                    {
                        dt.ManType = "报损";
                        dt.OutNumber = "0";
                        dt.Number = Convert.ToDecimal(dt.Number).ToString("#0.000");
                        // NumberX is parsed from the three-decimal string, e.g. 1.23456 is shown
                        // as "1.235" and stored as 1.235.
                        dt.NumberX = Convert.ToDecimal(dt.Number);
                    }
                    else if (dt.ManType.Equals("3") )
                    {
                        dt.ManType = "报溢";
                        dt.OutNumber = Convert.ToDecimal(dt.Number).ToString("#0.000");
                        // OutNumberX is read from Number before Number is reset to "0" on the next
                        // line; swapping those two lines would make it 0.
                        dt.OutNumberX = Convert.ToDecimal(dt.Number);
                        dt.Number = "0";
                    }
                    else if (dt.ManType.Equals("32") )
                    {
                        dt.ManType = "正常";
                        dt.OutNumber = "0";
                        dt.Number = "0";
                    }
                    // In the export the purchase price is masked with "*" for users without the
                    // xprice permission, as in GetDetailListByCode. ProfitLossAmount below is
                    // still formatted from the SQL product.
                    if (_WorkContext.RolePermissions.Contains("inventory.manager.stock.xprice"))
                    {
                        dt.GoodsPrice = Convert.ToDecimal(dt.GoodsPrice).ToString("f2");
                    }
                    else
                    {
                        dt.GoodsPrice = "*";
                    }
                    dt.Price = Convert.ToDecimal(dt.Price).ToString("f2");
                    dt.OldQty = Convert.ToDecimal(dt.OldQty).ToString("#0.000");
                    dt.NewQty = Convert.ToDecimal(dt.NewQty).ToString("#0.000");
                    dt.ProfitLossAmount = Convert.ToDecimal(dt.ProfitLossAmount).ToString("f2");
                    // Parsed from the two-decimal string, so it carries the same rounding as the
                    // displayed amount.
                    dt.ProfitLossAmountX = Convert.ToDecimal(dt.ProfitLossAmount);
                    if (!string.IsNullOrWhiteSpace(dt.CreateTime))
                    {
                        dt.CreateTime = dt.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                    if (!string.IsNullOrEmpty(dt.SpecsType))
                    {
                        if (dt.SpecsType.Equals("1"))
                        {
                            dt.SpecsType = "多规格";
                            string str = "";
                            if (!string.IsNullOrWhiteSpace(dt.SpecsDetail))
                            {
                                List<GoodsSpecsDetailDto> detailDtos = JsonConvert.DeserializeObject<List<GoodsSpecsDetailDto>>(dt.SpecsDetail);
                                if (detailDtos != null && detailDtos.Count > 0)
                                {
                                    foreach (GoodsSpecsDetailDto detailDto in detailDtos)
                                    {
                                        str += detailDto.SpecsValueName + ",";
                                    }
                                }
                                // Here the assignment is inside the SpecsDetail check, so an empty
                                // SpecsDetail keeps the goods' SpecsName.
                                dt.SpecsName = str.TrimEnd(',');
                            }
                        }
                        else
                        {
                            dt.SpecsType = "单品";
                        }
                    }
                }
            }
            return datalist;
        }

        /// <summary>
        /// 进销存 多报损 多报溢 --导出计划
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportStockInventReportList_Plan(StockInventSearchDto inputDto, string date)
        {
            // Repeats the filters of GetStockInventReportList, so the planned export selects the
            // same adjustment rows.
            System.Text.StringBuilder subWhere = new System.Text.StringBuilder();
            if (inputDto.STime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                subWhere.AppendFormat(" AND d.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                subWhere.AppendFormat(" AND g.GoodsCode='{0}'", EscapeSql(inputDto.GoodsCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsName))
            {
                subWhere.AppendFormat(" AND g.GoodsName LIKE '%{0}%'", EscapeSql(inputDto.GoodsName));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                subWhere.AppendFormat(" AND d.BillCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrEmpty(inputDto.SpecsNo))
            {
                subWhere.AppendFormat(" AND sp.SpecsNo='{0}' ", EscapeSql(inputDto.SpecsNo));
            }
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    subWhere.AppendFormat(" AND d.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
                }
            }
            else
            {
                subWhere.AppendFormat(" AND d.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.InventoryType) && !inputDto.InventoryType.Equals("0"))
            {
                subWhere.AppendFormat(" AND d.ManType='{0}' ", EscapeSql(inputDto.InventoryType));
            }
            subWhere.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);
            //  分页排序语句
            string subSortPage = string.Format(" ORDER BY d.CreateTime desc ");

            // Differs from the direct export in that every join also matches CompID, and goods
            // code and name are taken from the detail row (d) rather than the goods table.
            string _strSql = string.Format(@"SELECT d.BillCode,d.ManType,d.GoodsCode,d.GoodsName,d.GoodsPrice,d.Number,g.Price,s.OldQty,s.NewQty,u.UserName,p.ShopName,d.CreateTime,g.SpecsName,g.SpecsType,sp.SpecsNo,sp.SpecsDetail,g.IsDelete ProDelStatus,o.Remark,case when ManType=2 then '报损'  when ManType=3 then '报溢' when ManType=32 then '正常' end AS 'InventoryType',d.Number*d.GoodsPrice as 'ProfitLossAmount' 
FROM tbl_inventory_order_detail d
LEFT JOIN tbl_inventory_order o ON o.BillCode=d.BillCode AND o.BillType in(2,3,32) and o.CompID=d.CompID
LEFT JOIN tbl_goods g ON g.Id=d.GoodsID and g.CompID=d.CompID
LEFT JOIN tbl_goods_stock_change_log s ON d.BillCode=s.BillCode AND s.GoodsID=d.GoodsID AND s.SpecsId=d.SpecsId and s.CompID=d.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid and u.CompID=d.CompID
LEFT JOIN tbl_goods_specs sp ON sp.Id=d.SpecsId and sp.CompID=d.CompID
LEFT JOIN tbl_shop p ON p.Id=d.ShopID and p.CompID=d.CompID
WHERE d.ManType in(2,3,32) {0} {1}; ", subWhere.ToString(), subSortPage);
            // The query text goes into MainCloumns and the caller's date into ChildCloumns, with
            // the stock report type and the working state.
            var task = new DoTaskLog()
            {
                MainCloumns = _strSql,
                ChildCloumns = date,
                TaskType = (int)TaskTypeEnum.task,
                TaskState = (int)TaskStateEnum.state_working,
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.StockInventReportExport) + "导出",
                ReportType = (int)(TaskReportTypeEnum.StockInventReportExport)
            };
            // The task record is handed to DoTaskLogService.Add, and its result is returned
            // without the SQL being executed here.
            return new DoTaskLogService(this._WorkContext).Add(task);
        }
    }
}
