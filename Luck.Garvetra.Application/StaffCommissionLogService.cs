/*
 * Builds MySQL text for staff commission queries by appending filter fragments to strings. The
 * text is then either run through _GarvetraDapperLogHelper or stored in a DoTaskLog, so that an
 * export task can run it later. Caller text such as shop, staff and order codes goes through
 * EscapeSql and is wrapped in single quotes, while company ids, type codes and time bounds go in
 * as numbers or quoted numbers. Paged methods either hand GetPaged a derived table plus a
 * condition string, or send one statement with SQL_CALC_FOUND_ROWS and LIMIT followed by SELECT
 * FOUND_ROWS() for the total. Methods that take a search DTO use the work context's ShopID in
 * place of the requested shop when MShopID differs from ShopID.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Weixin.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Queries, totals and export tasks for staff commission records. Every query is limited to the
    /// company in the work context.
    /// </summary>
    public class StaffCommissionLogService : ServiceBase
    {
        #region 构造函数

        /// <summary>
        /// Backs GetListByOrderCode, the one lookup in this class done through the repository
        /// rather than through raw SQL text.
        /// </summary>
        private readonly IStaffCommissionLogRepository _StaffCommissionLogRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private GarvetraDapperHelper _GarvetraDapperLogHelper;

        /// <summary>
        /// Entity Framework is used for simple lookups. Both Dapper helpers use read connection
        /// strings, and the reports here use the log one.
        /// </summary>
        public StaffCommissionLogService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The base constructor has already run by this point, so _UnitOfWork and _WorkContext
            // are ready. Both its Context and its ReadContext are handed to the repository.
            _StaffCommissionLogRepository = new StaffCommissionLogRepository<Luck.Garvetra.Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            // Each service instance builds its own helpers from the connection strings present
            // when it is constructed, and every later query uses those strings.
            _GarvetraDapperLogHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadLogConnectString);
        }

        #endregion 构造函数

        #region 方法
        /// <summary>
        /// 根据单号获取提成记录
        /// </summary>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public List<StaffCommissionLog> GetListByOrderCode(string billCode)
        {
            // Limited to the current company, so the same order code in another company is not
            // returned.
            return _StaffCommissionLogRepository.Get(p => p.OrderCode == billCode && p.CompID == _WorkContext.CompID).ToList();
        }

        /// <summary>
        /// 分页查询提成记录表
        /// </summary>
        /// <param name="page">页索引</param>
        /// <param name="rows">页大小</param>
        /// <param name="records">总记录数</param>
        /// <param name="shopID">门店ID</param>
        /// <param name="staffName">员工姓名</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="sort">排序字段</param>
        /// <param name="isAsc">排序方式</param>
        /// <returns>查询结果</returns>
        public List<StaffCommissionLogOutputDto> PageList(int page, int rows, out int records, string shopID, string staffName, DateTime? beginDate, DateTime? endDate, byte staffType, string sort = "CreateTime", bool isAsc = false)
        {
            // The condition starts with the company clause, so each later fragment is added with a
            // leading " AND " and no WHERE keyword. GetPaged receives the finished text as the
            // condition applied to table o.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat("CompID = {0}", _WorkContext.CompID);

            //门店
            if (shopID != "0" && !string.IsNullOrEmpty(shopID))
            {
                // An empty or null shopID, or "0", leaves the shop unrestricted. A null shopID
                // passes the first test but fails the second, so it never reaches EscapeSql.
                strSql.Append(" AND ");
                strSql.AppendFormat("ShopID = '{0}'", EscapeSql(shopID));
            }

            //员工姓名
            if (!staffName.Equals("0"))
            {
                // "0" is the no-filter value for staffName. A null staffName throws at Equals
                // before any SQL is built. An empty one becomes LIKE '%%', which matches every
                // non-null name.
                strSql.Append(" AND ");
                // EscapeSql handles quotes and backslashes but not % or _, so those characters in
                // staffName still act as LIKE wildcards. For example, "a_b" also matches "axb".
                strSql.AppendFormat("StaffName like '%{0}%'", EscapeSql(staffName));
            }

            //开始时间
            if (beginDate != null)
            {
                strSql.Append(" AND ");
                // This report compares CreateTime with the full long value of the dates, so the
                // time of day in beginDate is kept rather than truncated.
                strSql.AppendFormat("CreateTime>={0}", Convert.ToDateTime(beginDate).ToLongValue());
            }

            //结束时间
            if (endDate != null)
            {
                strSql.Append(" AND ");
                // The bound is exclusive, and no day is added here, unlike the other reports.
                strSql.AppendFormat("CreateTime< {0}", Convert.ToDateTime(endDate).ToLongValue());
            }

            //销售类型
            if (staffType > 0)
            {
                strSql.Append(" AND ");
                // A staffType of 0 means every type. Any other value goes into the text as a bare
                // number from 1 to 255, with no quotes.
                strSql.AppendFormat("StaffType = {0}", staffType);
            }

            // sort is placed in the SQL as a bare column name and cannot be escaped, so only word
            // characters are accepted. Any other value drops the ORDER BY altogether.
            if (!string.IsNullOrEmpty(sort) && Regex.IsMatch(sort, @"^\w+$"))
            {
                // The ORDER BY is placed at the end of the condition text rather than passed
                // separately. With the defaults, sort "CreateTime" and isAsc false, the text ends
                // in " ORDER BY CreateTime DESC", so the largest CreateTime comes first.
                strSql.AppendFormat(" ORDER BY {0} {1}", sort, isAsc ? "ASC" : "DESC");
            }

            // The derived table o joins each log row to its staff row on both CompID and StaffID,
            // so StaffName and ClassID come from tbl_staff. A log row whose staff row does not
            // exist drops out of this inner join. Column names in the condition, such as ShopID
            // and StaffType, refer to the columns this subquery exposes.
            string table = @"(select a.Id,a.StaffID,b.StaffName,b.ClassID,a.StaffType,a.OrderCode,a.Remark,a.CreateTime,a.CompID,a.ShopID,a.CreateUid,a.Point,a.GoodsID,a.LevelID,a.Money,a.Other,a.Project from tbl_staff_commission_log a inner join tbl_staff b on a.CompID=b.CompID and a.StaffID = b.Id) o";
            // Commission is computed as the sum of the four commission parts, Money + Point +
            // Other + Project.
            return _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionLogOutputDto>(page, rows, table, strSql.ToString(), out records, "StaffID,StaffName,ClassID,StaffType,OrderCode,Remark,CreateTime,ShopID,CreateUid,Point,GoodsID,LevelID,Money,Other,Project,(Money + Point + Other + Project) AS Commission".Split(','));
        }

        /// <summary>
        /// Pages per-staff totals for the shop, staff, department, date and type filters. Each row
        /// gives a staff member's summed commission and a count of their type 1 rows.
        /// </summary>
        public List<StaffCommissionLogEmployeeDto> EmployeePageList(int page, int rows, out int records, string shopID, string staffId, DateTime? beginDate, DateTime? endDate, byte staffType, string department, string sort = "CardNumber", bool isAsc = false)
        {
            StringBuilder strSql = new StringBuilder();
            // The a. and b. prefixes are needed because this condition is placed inside the
            // grouped subquery below, where a is the commission log and b the staff table. The
            // outer paging query only sees the grouped columns.
            strSql.AppendFormat("a.CompID = {0}", _WorkContext.CompID);

            //门店
            if (shopID != "0" && !string.IsNullOrEmpty(shopID))
            {
                strSql.Append(" AND ");
                // Same shop rule as PageList: "0", empty or null means all shops.
                strSql.AppendFormat("a.ShopID = '{0}'", EscapeSql(shopID));
            }

            //员工
            if (!string.IsNullOrWhiteSpace(staffId))
            {
                strSql.Append(" AND ");
                // b.Id equals a.StaffID through the join, so this narrows the result to one staff
                // member's rows. A blank or whitespace-only staffId adds no filter.
                strSql.AppendFormat("b.Id = '{0}'", EscapeSql(staffId));
            }

            //部门
            if (!string.IsNullOrEmpty(department))
            {
                // This fragment brings its own leading " and ", unlike the Append(" AND ") pairs
                // around it. It compares with the ClassID stored on the commission row, not with
                // the staff member's current class.
                strSql.AppendFormat(" and a.ClassID= '{0}' ", EscapeSql(department));
            }

            //开始时间
            if (beginDate != null)
            {
                strSql.Append(" AND ");
                // The day value is multiplied by 1000000 so it lines up with CreateTime values
                // that carry six more digits, which puts the range at the start of the day.
                strSql.AppendFormat("a.CreateTime>={0}", Convert.ToDateTime(beginDate).ToShortValue() * 1000000);
            }

            //结束时间
            if (endDate != null)
            {
                strSql.Append(" AND ");
                // The end date is moved one day on and compared with "<", so every record on the
                // end date itself is included.
                strSql.AppendFormat("a.CreateTime< {0}", Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000);
            }

            //销售类型
            if (staffType > 0)
            {
                strSql.Append(" AND ");
                strSql.AppendFormat("a.StaffType = {0}", staffType);
            }

            StringBuilder strSqlTable = new StringBuilder();
            // Groups by StaffID, StaffName, ClassName and ShopID, so a staff member whose rows
            // span two shops gets two rows. ShopName comes from a correlated lookup for each
            // group. The LEFT JOIN on tbl_staff_class keeps groups that have no class match and
            // gives them a null ClassName. CardNumber adds 1 for each type 1 row, so three type 1
            // rows and two type 2 rows give 3.
            strSqlTable.AppendFormat(
                "(SELECT a.StaffID,b.StaffName,SUM(a.Money + a.Point + a.Other + a.Project) AS Commission,c.ClassName,(SELECT\td.ShopName FROM\ttbl_shop d WHERE d.Id = a.ShopID) AS ShopName,a.ShopID,SUM(CASE\tWHEN a.StaffType = 1 THEN\t1\tELSE 0 END) CardNumber FROM\ttbl_staff_commission_log a INNER JOIN tbl_staff b ON a.StaffID = b.Id\tAND a.CompID = b.CompID\tLEFT JOIN tbl_staff_class c ON a.ClassID = c.Id\tAND a.CompID = c.CompID\tWHERE\t{0}\tGROUP BY a.StaffID,b.StaffName,c.ClassName,a.ShopID) o", strSql.ToString());

            // The filter is embedded in the derived table, so the outer where is empty and every
            // column is selected.
            return _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionLogEmployeeDto>(page, rows, strSqlTable.ToString(), string.Empty, out records, new string[] { "*" });
        }
        #endregion 方法

        #region 员工移动版数据汇总
        /// <summary>
        /// 从tbl_staff_commission_log中获取统计汇总
        /// </summary>
        /// <param name="shopID">门店</param>
        /// <param name="department">部门</param>
        /// <param name="staff">员工</param>
        /// <param name="staffType">员工类型:1充次，2充值，3售卡，4快速销售5：商品，6计次，7套餐，8油品</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public List<StaffCommissionLogStaffTop3Dto> GetByStaffName(string shopID, string department, string staff, byte staffType, DateTime? beginDate, DateTime? endDate)
        {
            // The comma join with its link in the WHERE acts as an inner join, so log rows with no
            // staff record are left out of the ranking.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select a.StaffName,sum(b.Money+b.Point+b.Other+b.Project) AS Commission from tbl_staff a ,tbl_staff_commission_log b");
            // The company is checked on the log side only; tbl_staff is matched on Id alone.
            strSql.Append(" where b.StaffID=a.Id  and b.CompID =" + _WorkContext.CompID.ToString() + "  ");
            if (!string.IsNullOrEmpty(shopID) && shopID != "0")
            {
                // Same shop rule as the paged reports: "0", empty or null means all shops.
                strSql.Append(string.Format(" and b.ShopID = '{0}'", EscapeSql(shopID)));
            }
            if (!string.IsNullOrEmpty(department))
            {
                // department is matched against the ClassID stored on each log row.
                strSql.Append(string.Format(" and b.ClassID= '{0}' ", EscapeSql(department)));
            }
            if (!string.IsNullOrEmpty(staff))
            {
                // a.Id is the staff table's id and equals b.StaffID through the join, so this
                // keeps one staff member's rows.
                strSql.Append(string.Format(" and a.Id = '{0}' ", EscapeSql(staff)));
            }
            if (staffType != 0)
            {
                // A non-zero staffType narrows the result to that single type. There is no way to
                // pass several types at once.
                strSql.Append(string.Format(" and  b.StaffType= {0} ", staffType));
            }
            if (beginDate != null)
            {
                // Inclusive start: shifting by 1000000 compares against the first moment of the
                // begin day.
                strSql.Append(string.Format(" and b.CreateTime>={0}", (Convert.ToDateTime(beginDate).ToShortValue() * 1000000)));
            }
            if (endDate != null)
            {
                // AddDays(1) with a strict "<" makes the whole end day count.
                strSql.Append(string.Format(" and b.CreateTime< {0}", (Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000)));
            }
            // Only the top three, by summed commission.
            strSql.Append(" group by a.staffname,a.Id order by sum(b.Money+b.Point+b.Other+b.Project) desc  LIMIT 3 ");
            // Returns at most three rows, or fewer when fewer staff have matching rows. Grouping
            // by both name and Id keeps two staff members with the same name apart.
            return _GarvetraDapperLogHelper.Instance.Get<StaffCommissionLogStaffTop3Dto>(strSql.ToString());
        }

        /// <summary>
        /// 从tbl_staff_commission_log中获取综合统计汇总
        /// </summary>
        /// <param name="shopID">门店</param>
        /// <param name="department">部门</param>
        /// <param name="staff">员工</param>
        /// <param name="staffType">员工类型：1充次，2充值，3售卡，4快速销售5：商品，6计次，7套餐，8油品</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public List<StaffCommissionLogStaffClassTop3Dto> GetByClassID(string shopID, string department, string staff, byte staffType, DateTime? beginDate, DateTime? endDate)
        {
            // Ranks departments using the same filters as GetByStaffName, but the rows are grouped
            // by the ClassID stored on the log.
            StringBuilder strSql = new StringBuilder();
            // The class name is a scalar lookup on the id alone. A ClassID with no class row gives
            // a null name, but its commission still counts toward the group.
            strSql.Append(" SELECT (select c.ClassName from tbl_staff_class c WHERE c.id = b.ClassID) ClassName, ");
            strSql.Append(" SUM(b.Money+b.Point+b.Other+b.Project) AS Commission  ");
            // Here the company is checked on the staff table a rather than on the log, as
            // GetByStaffName does. The log rows are tied to the company only through their staff
            // record.
            strSql.Append(" FROM tbl_staff a ,tbl_staff_commission_log b WHERE b.StaffID=a.Id  AND a.CompID = " + _WorkContext.CompID.ToString());

            if (!string.IsNullOrEmpty(shopID) && shopID != "0")
            {
                strSql.Append(string.Format(" and b.ShopID = '{0}'", EscapeSql(shopID)));
            }
            if (!string.IsNullOrEmpty(department))
            {
                strSql.Append(string.Format(" and b.ClassID= '{0}' ", EscapeSql(department)));
            }
            if (!string.IsNullOrEmpty(staff))
            {
                strSql.Append(string.Format(" and a.Id = '{0}' ", EscapeSql(staff)));
            }
            if (staffType != 0)
            {
                strSql.Append(string.Format(" and  b.StaffType= {0} ", staffType));
            }
            if (beginDate != null)
            {
                // The start is the first moment of beginDate, the same day-based bound that the
                // other summaries in this region use.
                strSql.Append(string.Format(" and b.CreateTime>={0}", (Convert.ToDateTime(beginDate).ToShortValue() * 1000000)));
            }
            if (endDate != null)
            {
                strSql.Append(string.Format(" and b.CreateTime< {0}", (Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000)));
            }
            // The top three departments by summed commission. ClassName is looked up per group.
            strSql.Append(" GROUP BY b.classID ORDER BY sum(b.Money+b.Point+b.Other+b.Project) DESC LIMIT 3 ");
            // LIMIT follows the ORDER BY, so the three rows returned are the departments with the
            // highest totals.
            return _GarvetraDapperLogHelper.Instance.Get<StaffCommissionLogStaffClassTop3Dto>(strSql.ToString());
        }

        /// <summary>
        /// 不分组统计总收款
        /// </summary>
        /// <param name="shopID">门店</param>
        /// <param name="department">部门</param>
        /// <param name="staff">员工</param>
        /// <param name="staffType">员工类型：1充次，2充值，3售卡，4快速销售5：商品，6计次，7套餐，8油品</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public decimal GetTotalRoyalty(string shopID, string department, string staff, byte staffType, DateTime? beginDate, DateTime? endDate)
        {
            // Returns one total with no grouping, using GetByClassID's filters, including its
            // company check on the staff table.
            StringBuilder strSql = new StringBuilder();
            // IFNULL returns 0 rather than NULL when no rows match, so reading a decimal does not
            // fail.
            strSql.Append(" SELECT IFNULL(SUM(b.Money+b.Point+b.Other+b.Project),0) AS Commission ");
            // The comma join leaves out log rows whose StaffID has no staff record, so this total
            // can be lower than a plain sum over the log.
            strSql.Append(" FROM tbl_staff a ,tbl_staff_commission_log b WHERE b.StaffID=a.Id AND a.CompID =" + _WorkContext.CompID.ToString());
            if (!string.IsNullOrEmpty(shopID) && shopID != "0")
            {
                strSql.Append(string.Format(" and b.ShopID = '{0}'", EscapeSql(shopID)));
            }
            if (!string.IsNullOrEmpty(department))
            {
                strSql.Append(string.Format(" and b.ClassID= '{0}' ", EscapeSql(department)));
            }
            if (!string.IsNullOrEmpty(staff))
            {
                strSql.Append(string.Format(" and a.Id = '{0}' ", EscapeSql(staff)));
            }
            if (staffType != 0)
            {
                strSql.Append(string.Format(" and  b.StaffType= {0} ", staffType));
            }
            if (beginDate != null)
            {
                strSql.Append(string.Format(" and b.CreateTime>={0}", (Convert.ToDateTime(beginDate).ToShortValue() * 1000000)));
            }
            if (endDate != null)
            {
                strSql.Append(string.Format(" and b.CreateTime< {0}", (Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000)));
            }

            // Because of IFNULL, the scalar is 0 when nothing matches, for example when the staff
            // id belongs to no one in this company.
            return _GarvetraDapperLogHelper.Instance.Single<decimal>(strSql.ToString());
        }

        /// <summary>
        /// 根据订单号获取信息
        /// </summary>
        /// <param name="shopID">门店</param>
        /// <param name="department">部门</param>
        /// <param name="staff">员工</param>
        /// <param name="staffType">员工类型：1充次，2充值，3售卡，4快速销售5：商品，6计次，7套餐，8油品</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public List<StaffCommissionLogByOrderCodeDto> GetByOrderCode(string shopID, string department, string staff, byte staffType, DateTime? beginDate, DateTime? endDate, int page, int rows, out int records)
        {
            // The parenthesis opened here is closed by the GROUP BY fragment at the end. Every
            // filter must be appended between the two so that it lands inside the derived table o.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" (SELECT StaffID,StaffName,OrderCode,SUM(Money+Point+Other+Project) AS Commission, ");
            // StaffName is read from the log row itself because no staff table is joined here. For
            // the same reason, the columns carry no alias prefix.
            strSql.Append(" StaffType,Remark,CreateTime from tbl_staff_commission_log where CompID =" + _WorkContext.CompID.ToString());
            if (!string.IsNullOrEmpty(shopID) && shopID != "0")
            {
                strSql.Append(string.Format(" and ShopID = '{0}'", EscapeSql(shopID)));
            }
            if (!string.IsNullOrEmpty(department))
            {
                strSql.Append(string.Format(" and ClassID= '{0}' ", EscapeSql(department)));
            }
            if (!string.IsNullOrEmpty(staff))
            {
                // staff is matched against the log's StaffID directly, since there is no staff
                // join.
                strSql.Append(string.Format(" and StaffID = '{0}' ", EscapeSql(staff)));
            }
            if (staffType != 0)
            {
                strSql.Append(string.Format(" and  StaffType= {0} ", staffType));
            }
            if (beginDate != null)
            {
                strSql.Append(string.Format(" and CreateTime>={0}", (Convert.ToDateTime(beginDate).ToShortValue() * 1000000)));
            }
            if (endDate != null)
            {
                strSql.Append(string.Format(" and CreateTime< {0}", (Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000)));
            }
            // One row per staff member per order, with the commission parts summed.
            strSql.Append(" GROUP BY OrderCode,StaffID) o ");
            // StaffType, Remark and CreateTime are outside the GROUP BY, so for an order with
            // several rows per staff member MySQL returns them from one of those rows. The empty
            // where string leaves all filtering to the derived table.
            return _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionLogByOrderCodeDto>(page, rows, strSql.ToString(), string.Empty, out records, ("StaffID,StaffName,OrderCode,Commission,StaffType,Remark,CreateTime").Split(','));
        }

        /// <summary>
        /// 根据订单获取条数是否大于1，来判断是否是提成汇总
        /// </summary>
        /// <param name="shopID">门店</param>
        /// <param name="department">部门</param>
        /// <param name="staff">员工</param>
        /// <param name="staffType">员工类型：1充次，2充值，3售卡，4快速销售5：商品，6计次，7套餐，8油品</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public List<StaffCommissionLogByCommissionDto> GetCommission(string shopID, string department, string staff, byte staffType, DateTime? beginDate, DateTime? endDate, string orderCode)
        {
            // Each log row yields one line with its four commission parts, newest first. There is
            // no grouping, staff join or paging.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select Money,Point,Other,Project from tbl_staff_commission_log where CompID =" + _WorkContext.CompID.ToString() + " ");
            if (!string.IsNullOrEmpty(shopID) && shopID != "0")
            {
                strSql.Append(string.Format(" and ShopID = '{0}'", EscapeSql(shopID)));
            }
            if (!string.IsNullOrEmpty(department))
            {
                strSql.Append(string.Format(" and ClassID= '{0}' ", EscapeSql(department)));
            }
            if (!string.IsNullOrEmpty(staff))
            {
                strSql.Append(string.Format(" and StaffId = '{0}' ", EscapeSql(staff)));
            }
            if (staffType != 0)
            {
                strSql.Append(string.Format(" and  StaffType= {0} ", staffType));
            }
            if (beginDate != null)
            {
                strSql.Append(string.Format(" and CreateTime>={0}", (Convert.ToDateTime(beginDate).ToShortValue() * 1000000)));
            }
            if (endDate != null)
            {
                strSql.Append(string.Format(" and CreateTime< {0}", (Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000)));
            }
            // orderCode is escaped and quoted like the other text filters. An empty one leaves
            // every order in the range.
            if (!string.IsNullOrEmpty(orderCode))
            {
                strSql.Append(string.Format(" and  OrderCode= '{0}' ", EscapeSql(orderCode)));
            }
            strSql.Append(" order by CreateTime desc ");
            // The result holds only Money, Point, Other and Project for each row, so a caller adds
            // them up itself. An empty list means no row matched.
            return _GarvetraDapperLogHelper.Instance.Get<StaffCommissionLogByCommissionDto>(strSql.ToString());
        }

        /// <summary>
        /// 获取会员卡信息
        /// </summary>
        /// <param name="shopID">门店</param>
        /// <param name="department">部门</param>
        /// <param name="staff">员工</param>
        /// <param name="staffType">员工类型：1充次，2充值，3售卡，4快速销售5：商品，6计次，7套餐，8油品</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public List<StaffCommissionLogByMemCardInfoDto> GetMemCardInfo(string shopID, string department, string staff, byte staffType, DateTime? beginDate, DateTime? endDate, int page, int rows, out int records)
        {
            // Lists member cards, not commission rows. tbl_member_card is the outer table, and the
            // commission log only decides which cards appear.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" (select CardID,CardName,b.LevelName ,e.Money,e.Point,CardMoney ");
            // The LEFT JOINs keep a card that has no level or account row, leaving LevelName,
            // Money or Point null. The account row is matched on MemID against the card's Id.
            strSql.AppendFormat(" from tbl_member_card a LEFT JOIN tbl_member_level b ON a.LevelID = b.Id LEFT JOIN tbl_member_account e ON a.Id=e.MemID where a.CompID ={0} ", _WorkContext.CompID);
            // Only cards whose CardID appears as the order code of a type 1 commission row are
            // listed.
            strSql.AppendFormat(" and a.CardID in (select c.OrderCode from tbl_staff_commission_log c where c.StaffType=1 and c.CompID ={0}", _WorkContext.CompID);
            // Every filter from here narrows the IN subquery over the log c. Shop, department,
            // staff and time therefore refer to the commission row, not to the card.
            if (!string.IsNullOrEmpty(shopID) && shopID != "0")
            {
                strSql.Append(string.Format(" and c.ShopID = '{0}'", EscapeSql(shopID)));
            }
            if (!string.IsNullOrEmpty(department))
            {
                strSql.Append(string.Format(" and c.ClassID= '{0}' ", EscapeSql(department)));
            }
            if (!string.IsNullOrEmpty(staff))
            {
                strSql.Append(string.Format(" and c.StaffId = '{0}' ", EscapeSql(staff)));
            }
            if (staffType != 0)
            {
                // The subquery already requires StaffType=1, so any other non-zero staffType
                // leaves it empty, and the result with it.
                strSql.Append(string.Format(" and  c.StaffType= {0} ", staffType));
            }
            if (beginDate != null)
            {
                strSql.Append(string.Format(" and c.CreateTime>={0}", (Convert.ToDateTime(beginDate).ToShortValue() * 1000000)));
            }
            if (endDate != null)
            {
                strSql.Append(string.Format(" and c.CreateTime< {0}", (Convert.ToDateTime(endDate).AddDays(1).ToShortValue() * 1000000)));
            }
            // Closes both the IN subquery and the derived table o. These two parentheses must
            // match the ones opened above, or the statement does not parse.
            strSql.Append(" )) o ");
            // "*" takes every column of o: CardID, CardName, LevelName, Money, Point and
            // CardMoney.
            return _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionLogByMemCardInfoDto>(page, rows, strSql.ToString(), string.Empty, out records, new string[] { "*" });
        }
        #endregion

        #region APP员工提成销售
        /// <summary>
        /// 获取总销售业绩
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public StaffCommissionTotalOutParamDto GetTotalStaffCommissionData(StaffAchievementSearchDto dto)
        {
            // A user who is not on the chain head shop is limited to their own shop, whatever
            // ShopId the caller sent.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            // Five filter strings are built side by side because the queries below use different
            // aliases. sqlWhere is for the unaliased commission log, whereSql for the order log l,
            // sqlGoodsWhere for the top-up log u, sqlCardWhere for the recharge-count log c and
            // sqlWhereCount for the card-selling log d.
            string sqlWhere = string.Empty;
            string whereSql = string.Empty;
            string sqlGoodsWhere = string.Empty;
            string sqlCardWhere = string.Empty;
            string sqlWhereCount = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                // Shop and staff filters reach only the commission log. The sale logs are tied to
                // it through the order code and get only the time bounds.
                sqlWhere += " and ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }
            if (dto.StartTime > 0)
            {
                // A StartTime or EndTime of 0 or less adds no bound. Positive values go in
                // unchanged, in the same numeric form as CreateTime.
                sqlWhere += " and CreateTime>=" + dto.StartTime.ToString();
                // The bounds are repeated under each sale log's alias, so a sale only adds to
                // SalesMoney when the sale itself also falls in the period, not just its
                // commission row.
                whereSql += " and l.CreateTime>=" + dto.StartTime.ToString();
                sqlGoodsWhere += " and u.CreateTime>=" + dto.StartTime.ToString();
                sqlCardWhere += " and c.CreateTime>=" + dto.StartTime.ToString();
                sqlWhereCount += " and d.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                // Both bounds are inclusive here, unlike the day-based summaries above, which
                // compare with < against the next day.
                sqlWhere += " and CreateTime<=" + dto.EndTime.ToString();
                whereSql += " and l.CreateTime<=" + dto.EndTime.ToString();
                sqlGoodsWhere += " and u.CreateTime<=" + dto.EndTime.ToString();
                sqlCardWhere += " and c.CreateTime<=" + dto.EndTime.ToString();
                sqlWhereCount += " and d.CreateTime<=" + dto.EndTime.ToString();
            }
            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += " and StaffID='" + EscapeSql(dto.StaffId) + "'";
            }

            // Fields that are not set below keep their initial values, for instance when a ranking
            // query finds no row.
            StaffCommissionTotalOutParamDto outDto = new StaffCommissionTotalOutParamDto();
            string sqlTotal = string.Empty;
            string sqlTotalMoney = string.Empty;
            string baseSql = string.Empty;
            // ComissionType picks which StaffType values count and which sale log supplies
            // SalesMoney. A value outside 0 to 11 leaves all three SQL strings empty.
            switch (dto.ComissionType)
            {
                #region 提成汇总
                // Each ranking first sums commission per staff member (or per class) and per
                // order. It then left-joins the sale log that matches the row's StaffType:
                // card-selling for 1, top-up for 2, recharge-count for 3 and 9, and order log for
                // 4 to 8, 10 and 11. Summing per order first adds the order-log amount once per
                // staff member per order. SalesMoney adds the four joined amounts with nulls
                // counted as 0, and LIMIT 0,1 keeps the top seller, with commission breaking ties.
                case 0:
                    // The total counts only rows that have both a staff id and an order code. The
                    // same filter is used in the ranking queries so the figures agree.
                    sqlTotal = string.Format("SELECT IFNULL(SUM(Point+Money+Other+Project),0) as TotalCommission from tbl_staff_commission_log where CompID={0} and StaffID!='' and OrderCode !='' {1}", _WorkContext.CompID, sqlWhere);
                    //个人
                    sqlTotalMoney = string.Format(@"SELECT s.StaffName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.StaffID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,(IFNULL(SUM(o.DiscountMoney),0)+IFNULL(SUM(u.TotalMoney),0)+IFNULL(SUM(c.DiscountMoney),0)+IFNULL(SUM(d.CardMoney),0))as TotalSaleMoney FROM (
SELECT StaffID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffID!='' and OrderCode !='' {1} GROUP BY StaffID,OrderCode) m 
LEFT JOIN (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_detail d on d.CompID= l.CompID and d.OrderCode=l.BillCode where IsResting=1 and l.CompID={0} and l.RevokeState=0 and `Status` not in (0,5,7) {2} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where IsResting=1 and l.CompID={0} and l.RevokeState=0 and `Status` not in (0,5,7) {2} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode and (m.StaffType=4 or m.StaffType=5 OR m.StaffType=6 OR m.StaffType=7 OR m.StaffType=8 OR m.StaffType=10 OR m.StaffType=11)
LEFT JOIN tbl_topup_log  u on m.OrderCode=u.BillCode and m.CompID=u.CompID and m.StaffType=2  and u.RevokeState=0 {3} 
LEFT JOIN tbl_recharge_count_log  c on m.OrderCode=c.BillCode and m.CompID=c.CompID and (m.StaffType=3 or m.StaffType=9) and c.RevokeState=0 {4} 
LEFT JOIN tbl_member_sellingcard_log d on m.OrderCode=d.BillCode and m.CompID=d.CompID and m.StaffType=1 and d.RevokeState=0 {5} GROUP BY m.StaffID)as tb 
LEFT JOIN tbl_staff s on tb.StaffID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
    _WorkContext.CompID, sqlWhere, whereSql, sqlGoodsWhere, sqlCardWhere, sqlWhereCount);
                    //部门
                    baseSql = string.Format(@"SELECT s.ClassName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.ClassID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,(IFNULL(SUM(o.DiscountMoney),0)+IFNULL(SUM(u.TotalMoney),0)+IFNULL(SUM(c.DiscountMoney),0)+IFNULL(SUM(d.CardMoney),0))as TotalSaleMoney FROM (
SELECT ClassID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffID!='' and OrderCode !='' {1} GROUP BY ClassID,OrderCode) m 
LEFT JOIN (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l Left JOIN tbl_order_detail d on d.CompID= l.CompID and d.OrderCode=l.BillCode where IsResting=1 and l.CompID={0} and l.RevokeState=0 and `Status` not in (0,5,7) {2} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where IsResting=1 and l.CompID={0} and l.RevokeState=0 and `Status` not in (0,5,7) {2} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode and (m.StaffType=4 or m.StaffType=5 OR m.StaffType=6 OR m.StaffType=7 OR m.StaffType=8 OR m.StaffType=10 OR m.StaffType=11) 
LEFT JOIN tbl_topup_log  u on m.OrderCode=u.BillCode and m.CompID=u.CompID and m.StaffType=2  and u.RevokeState=0 {3}  
LEFT JOIN tbl_recharge_count_log  c on m.OrderCode=c.BillCode and m.CompID=c.CompID and (m.StaffType=3 or m.StaffType=9) and c.RevokeState=0 {4} 
LEFT JOIN tbl_member_sellingcard_log d on m.OrderCode=d.BillCode and m.CompID=d.CompID and m.StaffType=1 and d.RevokeState=0 {5} GROUP BY m.ClassID)as tb 
LEFT JOIN tbl_staff_class s on tb.ClassID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
    _WorkContext.CompID, sqlWhere, whereSql, sqlGoodsWhere, sqlCardWhere, sqlWhereCount);
                    // sqlTotalMoney ranks staff and takes the name from tbl_staff, while baseSql
                    // ranks classes and takes ClassName from tbl_staff_class. Both use the same
                    // filter strings, so they cover the same period and shop.
                    break;
                #endregion 提成汇总

                #region 办卡类型
                // Card sales only: StaffType 1 rows, with SalesMoney taken from the card-selling
                // log's CardMoney, bounded by sqlWhereCount and requiring RevokeState 0. The staff
                // ranking groups by StaffID, StaffType and OrderCode. With StaffType fixed at 1,
                // that gives the same groups as StaffID and OrderCode alone.
                case 1:
                    sqlTotal = string.Format("SELECT IFNULL(SUM(Point+Money+Other+Project),0) as TotalCommission from tbl_staff_commission_log where StaffType=1 and StaffID!='' and OrderCode !='' and CompID={0} {1}", _WorkContext.CompID, sqlWhere);
                    //个人
                    sqlTotalMoney = string.Format(@"SELECT s.StaffName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.StaffID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(d.CardMoney),0) as TotalSaleMoney FROM (
SELECT StaffID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where  StaffType=1 and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY StaffID,StaffType,OrderCode) m 
LEFT JOIN tbl_member_sellingcard_log d on m.OrderCode=d.BillCode and m.CompID=d.CompID and d.RevokeState=0 {2} GROUP BY m.StaffID)as tb 
LEFT JOIN tbl_staff s on tb.StaffID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
      _WorkContext.CompID, sqlWhere, sqlWhereCount);

                    //部门
                    baseSql = string.Format(@"SELECT s.ClassName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.ClassID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(d.CardMoney),0) as TotalSaleMoney FROM (
SELECT ClassID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where  StaffType=1 and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY ClassID,OrderCode) m 
LEFT JOIN tbl_member_sellingcard_log d on m.OrderCode=d.BillCode and m.CompID=d.CompID and d.RevokeState=0 {2}  GROUP BY m.ClassID)as tb 
LEFT JOIN tbl_staff_class s on tb.ClassID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
 _WorkContext.CompID, sqlWhere, sqlWhereCount);
                    break;
                #endregion 办卡类型

                #region 会员充值
                // Top-ups only: StaffType 2 rows, with SalesMoney taken from the top-up log's
                // TotalMoney and its time bounded through sqlGoodsWhere. A commission row whose
                // top-up is revoked, or falls outside the range, still adds its commission but no
                // sales, because the LEFT JOIN leaves TotalMoney null.
                case 2:
                    sqlTotal = string.Format("SELECT IFNULL(SUM(Point+Money+Other+Project),0) as TotalCommission from tbl_staff_commission_log where StaffType=2 and StaffID!='' and OrderCode !='' and CompID={0} {1}", _WorkContext.CompID, sqlWhere);
                    //个人
                    sqlTotalMoney = string.Format(@"SELECT s.StaffName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.StaffID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(u.TotalMoney),0) as TotalSaleMoney FROM (
SELECT StaffID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where  StaffType=2 and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY StaffID,StaffType,OrderCode) m 
LEFT JOIN tbl_topup_log  u on m.OrderCode=u.BillCode and m.CompID=u.CompID and u.RevokeState=0 {2} GROUP BY m.StaffID)as tb 
LEFT JOIN tbl_staff s on tb.StaffID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
    _WorkContext.CompID, sqlWhere, sqlGoodsWhere);

                    //部门
                    baseSql = string.Format(@"SELECT s.ClassName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.ClassID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(u.TotalMoney),0) as TotalSaleMoney FROM (
SELECT ClassID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where  StaffType=2 and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY ClassID,OrderCode) m 
LEFT JOIN tbl_topup_log  u on m.OrderCode=u.BillCode and m.CompID=u.CompID  and u.RevokeState=0 {2} GROUP BY m.ClassID)as tb 
LEFT JOIN tbl_staff_class s on tb.ClassID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
    _WorkContext.CompID, sqlWhere, sqlGoodsWhere);
                    break;
                #endregion 会员充值

                #region 充次办卡
                // Types 3 and 9 are counted together and both read DiscountMoney from the
                // recharge-count log, bounded through sqlCardWhere. The total and both rankings
                // use the same StaffType test.
                case 3:
                    sqlTotal = string.Format("SELECT IFNULL(SUM(Point+Money+Other+Project),0) as TotalCommission from tbl_staff_commission_log where (StaffType=3 or StaffType=9) and StaffID!='' and OrderCode !='' and CompID={0} {1}", _WorkContext.CompID, sqlWhere);
                    //个人
                    sqlTotalMoney = string.Format(@"SELECT s.StaffName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.StaffID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(c.DiscountMoney),0) as TotalSaleMoney FROM (
SELECT StaffID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where (StaffType=3 or StaffType=9) and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY StaffID,OrderCode) m 
LEFT JOIN tbl_recharge_count_log  c on m.OrderCode=c.BillCode and m.CompID=c.CompID and c.RevokeState=0 {2} GROUP BY m.StaffID)as tb 
LEFT JOIN tbl_staff s on tb.StaffID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
    _WorkContext.CompID, sqlWhere, sqlCardWhere);

                    //部门
                    baseSql = string.Format(@"SELECT s.ClassName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.ClassID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(c.DiscountMoney),0) as TotalSaleMoney FROM (
SELECT ClassID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where (StaffType=3 or StaffType=9) and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY ClassID,OrderCode) m 
LEFT JOIN tbl_recharge_count_log  c on m.OrderCode=c.BillCode and m.CompID=c.CompID and c.RevokeState=0 {2} GROUP BY m.ClassID)as tb 
LEFT JOIN tbl_staff_class s on tb.ClassID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
 _WorkContext.CompID, sqlWhere, sqlCardWhere);
                    break;
                #endregion 充次办卡

                #region 快速消费、商品、计次、套餐、油品、场馆、房台
                // In the order-log subquery, each detail row contributes one of three amounts. It
                // gives TotalMoney when RefundableQty equals Number, the order's DiscountMoney
                // when OrderType is not 2, 22 or 9, and otherwise TotalMoney per unit times
                // RefundableQty. Example: Number 4, TotalMoney 40 and RefundableQty 3 on a type 2
                // order give 40 / 4 * 3 = 30. Timed-goods rows add DiscountMoney times
                // RefundableQty through UNION ALL, and the outer sum merges both parts by
                // BillCode. Only orders with IsResting 1, RevokeState 0 and Status outside 0, 5
                // and 7 count.
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                // Case 9 falls into this branch, so its total counts StaffType 9 on its own, while
                // case 3 counts types 3 and 9 together.
                case 9:
                case 10:
                case 11:
                    // The single commission type is passed as an IN list containing one value.
                    sqlTotal = string.Format("SELECT IFNULL(SUM(Point+Money+Other+Project),0) as TotalCommission from tbl_staff_commission_log where StaffType in ({2}) and StaffID!='' and OrderCode !='' and CompID={0} {1}", _WorkContext.CompID, sqlWhere, string.Format("{0}", dto.ComissionType));
                    //个人
                    sqlTotalMoney = string.Format(@"SELECT s.StaffName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.StaffID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(o.DiscountMoney),0) as TotalSaleMoney FROM (
SELECT StaffID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where  StaffType in ({2}) and StaffID!='' and OrderCode !='' and  CompID={0} {1} GROUP BY StaffID,OrderCode) m 
LEFT JOIN (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l Left JOIN tbl_order_detail d on d.CompID= l.CompID and d.OrderCode=l.BillCode where l.CompId={0} and IsResting=1 and l.RevokeState=0 and `Status` not in (0,5,7) {3} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where l.CompId={0} and IsResting=1 and l.RevokeState=0 and `Status` not in (0,5,7) {3} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode and (m.StaffType=4 or m.StaffType=5 OR m.StaffType=6 OR m.StaffType=7 OR m.StaffType=8 OR m.StaffType=10 OR m.StaffType=11) GROUP BY m.StaffID) as tb 
LEFT JOIN tbl_staff s on tb.StaffID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
    _WorkContext.CompID, sqlWhere, string.Format("{0}", dto.ComissionType), whereSql);

                    //部门
                    baseSql = string.Format(@"SELECT s.ClassName as Name,TotalCommission as CommissionMeony,TotalSaleMoney as SalesMoney from (SELECT m.ClassID, m.CompID,SUM(m.CommissionMoney)as TotalCommission,IFNULL(SUM(o.DiscountMoney),0) as TotalSaleMoney FROM (
SELECT ClassID,StaffType,CreateTime,OrderCode,CompID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where  StaffType in ({2}) and StaffID!='' and OrderCode !=''  and  CompID={0} {1} GROUP BY ClassID,OrderCode) m 
LEFT JOIN (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l Left JOIN tbl_order_detail d on d.CompID= l.CompID and d.OrderCode=l.BillCode where l.CompID={0} and IsResting=1 and l.RevokeState=0 and `Status` not in (0,5,7) {3} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where l.CompID={0} and IsResting=1 and l.RevokeState=0 and `Status` not in (0,5,7) {3} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode and (m.StaffType=4 or m.StaffType=5 OR m.StaffType=6 OR m.StaffType=7 OR m.StaffType=8 OR m.StaffType=10 OR m.StaffType=11) GROUP BY m.ClassID) as tb 
LEFT JOIN tbl_staff_class s on tb.ClassID=s.Id and tb.CompID=s.CompID ORDER BY  TotalSaleMoney DESC,TotalCommission DESC LIMIT 0,1",
      _WorkContext.CompID, sqlWhere, string.Format("{0}", dto.ComissionType), whereSql);
                    break;
                    #endregion 快速消费、商品、计次、套餐、油品、场馆、房台
            }
            // Three separate queries are run: the overall commission total, the top staff member
            // and the top department.
            outDto.TotalCommission = _GarvetraDapperLogHelper.Instance.Single<decimal>(sqlTotal);
            // When Single yields null, TopOneSalesStaff is left as it was when outDto was
            // constructed instead of being overwritten.
            var topOneSales = _GarvetraDapperLogHelper.Instance.Single<TopOneSalesStaffDto>(sqlTotalMoney);
            if (topOneSales != null)
            {
                outDto.TopOneSalesStaff = topOneSales;
            }
            var topOneTeam = _GarvetraDapperLogHelper.Instance.Single<TopOneSalesStaffDto>(baseSql);
            if (topOneSales != null)
            {
                outDto.TopOneSalesTeam = topOneTeam;
            }
            return outDto;
        }

        /// <summary>
        /// 获取销售明细
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<StaffCommissionOutParamDto> GetStaffCommissionLogPage(int page, int rows, StaffAchievementSearchDto dto, out int total)
        {
            // Set before the SQL is built. GetPaged assigns it again from the count the second
            // statement returns.
            total = 0;
            //关于连锁门店相关数据权限问题:必须连锁管理员才行去获取该信息(非连锁管理员只能获取自己门店员工)
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            // sqlWhere narrows the commission log, staffSqlWhere narrows the staff list f that
            // every result row is right-joined to, and whereSql bounds the CreateTime of each sale
            // log. The sale logs are all aliased l in the queries below.
            string sqlWhere = string.Empty;
            string whereSql = string.Empty;
            string staffSqlWhere = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                sqlWhere += " and ShopID = '" + EscapeSql(dto.ShopId) + "'";
                // Shop and staff are written into both strings, so the staff list only shows
                // matching staff, even those with no sales in the range.
                staffSqlWhere += " and f.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += string.Format(" and StaffID='{0}'", EscapeSql(dto.StaffId));
                // Filters the staff list by Id, so the right join does not bring in everyone else
                // with zero figures.
                staffSqlWhere += string.Format(" and f.Id='{0}'", EscapeSql(dto.StaffId));
            }

            if (dto.StartTime > 0)
            {
                sqlWhere += " and CreateTime>=" + dto.StartTime.ToString();
                //登入离职的员工查询
                staffSqlWhere += string.Format(" or (f.IsDelete=1 and f.DeleteTime>={0} {1} {2})", dto.StartTime, !string.IsNullOrEmpty(dto.StaffId) ? string.Format(" and f.Id='{0}'", EscapeSql(dto.StaffId)) : "", !string.IsNullOrEmpty(dto.ShopId) ? " and f.ShopID = '" + EscapeSql(dto.ShopId) + "'" : "");
                whereSql += " and l.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                sqlWhere += " and CreateTime<=" + dto.EndTime.ToString();
                // EndTime bounds the commission log and the sale logs, but not the deletion time.
                // Someone deleted after EndTime is still listed, with zeros if they had no sales.
                whereSql += " and l.CreateTime<=" + dto.EndTime.ToString();
            }
            string sql = string.Empty;
            // A ComissionType outside 0 to 11 leaves sql empty, and that empty text is still
            // passed to GetPaged.
            switch (dto.ComissionType)
            {
                #region 提成汇总
                // Each union block gives one row per staff member with SaleMoney, CommissionMoney
                // and OpenCardCount, and the outer query adds the blocks up per staff member. For
                // example, 100 in top-ups and 150 in goods sales give SaleMoney 250. Only the card
                // block counts orders. It uses an INNER JOIN, so card commissions whose sale is
                // absent or revoked add nothing there, while the other blocks keep their
                // commission through LEFT JOIN. Staff with equal SaleMoney are ordered by name.
                case 0:
                    // SQL_CALC_FOUND_ROWS with the trailing FOUND_ROWS() gives the total without
                    // the LIMIT. The RIGHT JOIN on staff keeps staff who have no sales, shown as
                    // zeros through IFNULL. Page 0 is treated as page 1; page 3 with 20 rows gives
                    // an offset of 40.
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffID as Id, s.StaffName,s.ClassName,s.ShopName,IFNULL(SUM(SaleMoney),0)as SaleMoney,IFNULL(SUM(CommissionMoney),0)as CommissionMoney,IFNULL(SUM(OpenCardCount),0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT m.OrderCode,m.CompID,m.StaffID,m.ShopID,DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and (StaffType=4 or StaffType=5 OR StaffType=6 OR StaffType=7 OR StaffType=8 OR StaffType=10 OR StaffType=11) and OrderCode !='' {1}  GROUP BY StaffID,OrderCode) m left join (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_detail d on d.CompID=l.CompID and d.OrderCode=l.BillCode where l.CompID= {0} and l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {5} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where l.CompID= {0} and l.IsResting=1 and l.RevokeState=0 and  l.`Status` NOT IN (0, 5, 7) {5} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode) as tb GROUP BY tb.StaffID
UNION ALL
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.TotalMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.TotalMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=2 and OrderCode !='' {1} GROUP BY StaffID,OrderCode) m LEFT JOIN  tbl_topup_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {5}) as tb GROUP BY tb.StaffID
UNION ALL
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and (StaffType=3 or StaffType=9) and OrderCode !=''  {1}  GROUP BY StaffID,OrderCode) m LEFT JOIN  tbl_recharge_count_log l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {5}) as tb GROUP BY tb.StaffID
UNION ALL
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.CardMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,COUNT(OrderCode)  as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.CardMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=1 and OrderCode !=''  {1}  GROUP BY StaffID,OrderCode) m INNER JOIN tbl_member_sellingcard_log l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {5}) as tb GROUP BY tb.StaffID)as tmp 
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 {4}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
                        _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows, staffSqlWhere, whereSql);
                    break;
                #endregion 提成汇总

                #region 办卡类型
                case 1:
                    // The INNER JOIN to the card-selling log drops commission rows whose card sale
                    // was revoked. OpenCardCount counts the orders that remain.
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffID as Id, s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
SELECT tb.StaffID,tb.ShopID,IFNULL(SUM(tb.CardMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,COUNT(OrderCode)  as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.CardMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=1 and OrderCode !=''  {1}  GROUP BY StaffID,OrderCode) m INNER JOIN tbl_member_sellingcard_log l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {5}) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 {4}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
                            _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows, staffSqlWhere, whereSql);
                    break;
                #endregion 办卡类型

                #region 会员充值
                // Top-ups only: SaleMoney is the top-up log's TotalMoney and OpenCardCount is the
                // literal 0. The outer IFNULL therefore only matters for staff with no rows at
                // all.
                case 2:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffID as Id, s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.TotalMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.TotalMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=2 and OrderCode !='' {1} GROUP BY StaffID,OrderCode) m LEFT JOIN tbl_topup_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {5}) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 {4}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
                        _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows, staffSqlWhere, whereSql);
                    break;
                #endregion 会员充值

                #region 充次办卡
                // Types 3 and 9 share this block and read DiscountMoney from the recharge-count
                // log. Staff with no such sales still appear, with zeros, through the right join.
                case 3:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffID as Id, s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and (StaffType=3 or StaffType=9) and OrderCode !=''  {1} GROUP BY StaffID,OrderCode) m LEFT JOIN tbl_recharge_count_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {5}) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0  {4}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
                        _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows, staffSqlWhere, whereSql);
                    break;
                #endregion 充次办卡

                #region 快速消费、商品、计次、套餐、油品、场馆、房台、充次套餐
                // Here {4} holds the requested type, {5} staffSqlWhere and {6} whereSql. This
                // placeholder order differs from case 0, so the argument list and the text must be
                // changed together.
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffID as Id, s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType in ({4}) and OrderCode !='' {1}  GROUP BY StaffID,OrderCode) m left join (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_detail d on d.CompID=l.CompID and d.OrderCode=l.BillCode where l.CompID= {0} and l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {6} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where l.CompID= {0} and l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {6} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 {5}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
                    _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows, string.Format("{0}", dto.ComissionType), staffSqlWhere, whereSql);
                    break;
                    #endregion 快速消费、商品、计次、套餐、油品、场馆、房台、充次套餐
            }
            return _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionOutParamDto>(sql, out total);
        }

        /// <summary>
        /// 业绩统计导出
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportStaffCommissionLog_Plan(StaffAchievementSearchDto dto, string date)
        {
            //关于连锁门店相关数据权限问题:必须连锁管理员才行去获取该信息(非连锁管理员只能获取自己门店员工)
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            // The names here map differently from GetStaffCommissionLogPage: sqlWhere is the
            // commission log, whereSql the staff list f, and sqlCardWhere the sale logs l.
            string sqlWhere = string.Empty;
            string whereSql = string.Empty;
            string sqlCardWhere = string.Empty;


            // A non-empty dataLimitShopIdList takes precedence over ShopId, even after ShopId was
            // set from the work context above.
            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                // The whole list is escaped before it is split, so each id is already safe to
                // quote. For example, "s1,s2" becomes ShopID in ('s1','s2').
                string[] strShopIdList = EscapeSql(dto.dataLimitShopIdList).Split(',');
                sqlWhere += string.Format(" and ShopID in ('{0}') ", string.Join("','", strShopIdList));
                // The same list also narrows the staff list, so staff of other shops are not
                // right-joined in with zeros.
                whereSql += string.Format(" and f.ShopID in ('{0}') ", string.Join("','", strShopIdList));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                sqlWhere += " and ShopID = '" + EscapeSql(dto.ShopId) + "'";
                // A single shop filters both the log and the staff list, escaped and quoted the
                // same way in both.
                whereSql += " and f.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += string.Format(" and StaffID='{0}'", EscapeSql(dto.StaffId));
                whereSql += string.Format(" and f.Id='{0}'", EscapeSql(dto.StaffId));
            }

            if (dto.StartTime > 0)
            {
                sqlWhere += " and CreateTime>=" + dto.StartTime.ToString();
                //离职员工登入查询相关处理
                whereSql += string.Format(" or (f.IsDelete=1 and f.DeleteTime>={0} {1} {2})", dto.StartTime, !string.IsNullOrEmpty(dto.StaffId) ? string.Format(" and f.Id='{0}'", EscapeSql(dto.StaffId)) : "", !string.IsNullOrEmpty(dto.ShopId) ? " and f.ShopID = '" + EscapeSql(dto.ShopId) + "'" : "");
                // sqlCardWhere gets both bounds and is inserted into every sale-log subquery of
                // the chosen case.
                sqlCardWhere += " and l.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                sqlWhere += " and CreateTime<=" + dto.EndTime.ToString();
                // The end bound is inclusive, like the start bound.
                sqlCardWhere += " and l.CreateTime<=" + dto.EndTime.ToString();
            }
            string sql = string.Empty;
            switch (dto.ComissionType)
            {
                #region 提成汇总
                // Same layout as the paged summary, but with no LIMIT or FOUND_ROWS, no Id column,
                // and f.CompID added to the staff list. The stored task therefore returns every
                // staff row of the company that passes the filters.
                case 0:
                    sql = string.Format(@"SELECT s.StaffName,s.ClassName,s.ShopName,IFNULL(SUM(SaleMoney),0)as SaleMoney,IFNULL(SUM(CommissionMoney),0)as CommissionMoney,IFNULL(SUM(OpenCardCount),0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and (StaffType=4 or StaffType=5 OR StaffType=6 OR StaffType=7 OR StaffType=8 OR StaffType=10 OR StaffType=11) and OrderCode !=''  {1} GROUP BY StaffID,OrderCode) m left join (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_detail d on l.CompID=d.CompID and l.BillCode=d.OrderCode where l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {3} and l.CompID= {0} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {3} and l.CompID= {0} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode) as tb GROUP BY tb.StaffID
UNION ALL
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.TotalMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.TotalMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=2 and OrderCode !='' {1} GROUP BY StaffID,OrderCode) m LEFT JOIN  tbl_topup_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {3}) as tb GROUP BY tb.StaffID
UNION ALL
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and (StaffType=3 or StaffType=9) and OrderCode !=''  {1}  GROUP BY StaffID,OrderCode) m LEFT JOIN  tbl_recharge_count_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {3}) as tb GROUP BY tb.StaffID
UNION ALL
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.CardMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,COUNT(OrderCode)  as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.CardMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=1 and OrderCode !='' {1}  GROUP BY StaffID,OrderCode) m INNER JOIN tbl_member_sellingcard_log l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {3}) as tb GROUP BY tb.StaffID)as tmp 
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 and f.CompID={0} {2}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc",
                          _WorkContext.CompID, sqlWhere, whereSql, sqlCardWhere);
                    break;
                #endregion

                #region 办卡类型
                // This and the later cases keep SQL_CALC_FOUND_ROWS although no FOUND_ROWS()
                // follows it. The keyword does not change the rows returned.
                case 1:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
SELECT tb.StaffID,tb.ShopID,IFNULL(SUM(tb.CardMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,COUNT(OrderCode)  as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.CardMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=1 and OrderCode !='' {1} GROUP BY StaffID,OrderCode) m INNER JOIN tbl_member_sellingcard_log l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {3}) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 and f.CompID={0} {2}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc",
                           _WorkContext.CompID, sqlWhere, whereSql, sqlCardWhere);
                    break;
                #endregion 办卡类型

                #region 会员充值
                // Top-up variant: {3} bounds the top-up log's CreateTime, and OpenCardCount stays
                // at 0.
                case 2:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.TotalMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.TotalMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType=2 and OrderCode !='' {1}  GROUP BY StaffID,OrderCode) m LEFT JOIN  tbl_topup_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {3}) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 and f.CompID={0} {2}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc",
                          _WorkContext.CompID, sqlWhere, whereSql, sqlCardWhere);
                    break;
                #endregion 会员充值

                #region 充次办卡
                // Types 3 and 9 again read the recharge-count log together.
                case 3:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT  m.OrderCode,m.CompID,m.StaffID,m.ShopID,l.DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and (StaffType=3 or StaffType=9) and OrderCode !='' {1} GROUP BY StaffID,OrderCode) m LEFT JOIN  tbl_recharge_count_log  l on m.CompID=l.CompID and m.OrderCode=l.BillCode and l.RevokeState=0 {3}) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 and f.CompID={0} {2}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc",
                          _WorkContext.CompID, sqlWhere, whereSql, sqlCardWhere);
                    break;
                #endregion 充次办卡

                #region 快速消费、商品、计次、套餐、油品、场馆、房台、充次套餐
                // {2} is the single requested type, {3} the staff-list filter and {4} the sale-log
                // bounds, following the order of the argument list.
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,s.ClassName,s.ShopName,IFNULL(SaleMoney,0)as SaleMoney,IFNULL(CommissionMoney,0)as CommissionMoney,IFNULL(OpenCardCount,0)as OpenCardCount from (
select tb.StaffID,tb.ShopID,IFNULL(SUM(tb.DiscountMoney),0)as SaleMoney,IFNULL(SUM(tb.CommissionMoney),0) as CommissionMoney,0 as OpenCardCount
from (SELECT m.OrderCode,m.CompID,m.StaffID,m.ShopID,DiscountMoney,m.CommissionMoney FROM (SELECT OrderCode,CompID,StaffID,ShopID,SUM(Point+Money+Other+Project)as CommissionMoney from tbl_staff_commission_log where CompID={0} and StaffType in ({2})  and OrderCode !='' {1}  GROUP BY StaffID,OrderCode) m left join (select sum(DiscountMoney) as DiscountMoney,BillCode,CompID from (select sum(CASE WHEN d.RefundableQty=d.Number THEN d.TotalMoney WHEN l.OrderType not in(2,22,9) THEN l.DiscountMoney ELSE IFNULL((d.TotalMoney/d.Number)*d.RefundableQty,0) END) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_detail d on l.CompID=d.CompID and l.BillCode=d.OrderCode where l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {4} and l.CompID={0} GROUP BY l.BillCode,l.CompID Union all select sum(IFNULL(dt.DiscountMoney*dt.RefundableQty,0)) as DiscountMoney,l.BillCode,l.CompID from tbl_order_log l LEFT JOIN tbl_order_goodstime_detail dt on dt.CompID= l.CompID and dt.OrderCode=l.BillCode where l.IsResting=1 and l.RevokeState=0 and l.`Status` NOT IN (0, 5, 7) {4} and l.CompID={0} GROUP BY l.BillCode,l.CompID) al GROUP BY BillCode,CompID) o on m.OrderCode=o.BillCode ) as tb GROUP BY tb.StaffID) as tmp  
RIGHT JOIN (SELECT f.CompID,f.Id as StaffID,f.StaffName,c.Id as ClassID,c.ClassName,s.ShopName from tbl_staff f 
LEFT JOIN tbl_staff_class c on f.ClassID=c.Id and f.CompID=c.CompID 
LEFT JOIN tbl_shop s on f.ShopID=s.Id and f.CompID=s.CompID
where f.IsDelete=0 and f.CompID={0} {3}
 )as s ON s.StaffID=tmp.StaffID where s.CompID={0}  GROUP BY s.StaffID,s.ClassID ORDER BY tmp.SaleMoney DESC,s.StaffName asc ",
                       _WorkContext.CompID, sqlWhere, string.Format("{0}", dto.ComissionType), whereSql, sqlCardWhere);
                    break;
                    #endregion 快速消费、商品、计次、套餐、油品、场馆、房台、充次套餐
            }
            // Exports do not run the query here. The SQL text is stored as a task with the export
            // date, and the report is built when the task is executed.
            DoTaskLog tLog = new DoTaskLog
            {
                //查询主内容
                MainCloumns = sql,
                //查询子内容
                ChildCloumns = date,
                //任务类型（1：导出，2：导入）
                TaskType = (byte)TaskTypeEnum.Daochu,
                //任务状态（1：执行中，2：执行完毕，3：任务报废）
                TaskState = (byte)TaskStateEnum.Zhixingzhong,
                //任务名称
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.Daochuyejitongjibaobiao) + "导出",
                //任务报表类型
                ReportType = (int)TaskReportTypeEnum.Daochuyejitongjibaobiao
            };
            // The result of queuing the export task is returned to the caller.
            return new DoTaskLogService(_WorkContext).Add(tLog);
        }

        /// <summary>
        /// 业绩记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<StaffCommissionDetailDto> GetStaffCommissionDetailListPage(int page, int rows, StaffAchievementSearchDto dto, out int total)
        {
            //关于连锁门店相关数据权限问题:必须连锁管理员才行去获取该信息(非连锁管理员只能获取自己门店员工)
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            // Shop and time filters carry the l prefix, the log's alias in the query below.
            // StaffID and StaffType are written without a prefix.
            string sqlWhere = string.Empty;
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                sqlWhere += " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += string.Format(" and StaffID='{0}'", EscapeSql(dto.StaffId));
            }
            if (dto.StartTime > 0)
            {
                // Both bounds are inclusive and use the raw numeric form of CreateTime.
                sqlWhere += " and l.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                sqlWhere += " and l.CreateTime<=" + dto.EndTime.ToString();
            }
            // ComissionType is a plain StaffType match here, so 3 does not bring in 9 as it does
            // in the summary reports. A value of 0 or less lists all types.
            if (dto.ComissionType > 0)
            {
                sqlWhere += " and StaffType=" + dto.ComissionType.ToString();
            }

            // A LEFT JOIN to staff keeps commission rows whose staff record is missing. Unknown
            // types are labelled by the ELSE branch.
            string sql = string.Format(@" SELECT SQL_CALC_FOUND_ROWS f.StaffName,OrderCode,(Point+Money+Other+Project)as TotalCommissionMoney,Point,Money,Other,Project,l.Remark,(CASE StaffType when 1 then '售卡提成' when 2 THEN '充值提成' when 3 THEN '充次提成' when 4 THEN '快速消费' when 5 THEN '商品提成' when 6 THEN '计次消费提成' when 7 THEN '套餐消费提成' when 8 THEN '油品消费提成' when 9 THEN '充次套餐提成' when 10 THEN '场馆消费提成' when 11 THEN '房台消费提成' ELSE '未定义' END) as StaffType,l.CreateTime FROM tbl_staff_commission_log l LEFT JOIN tbl_staff f on l.StaffID=f.Id and l.CompID=f.CompID where l.CompID={0} and  l.OrderCode!='' and l.StaffID!='' {1} ORDER BY l.CreateTime DESC  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
                _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows);

            total = 0;
            // Each page holds single log rows, newest first. The fixed conditions leave out rows
            // without an order code or a staff id.
            return _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionDetailDto>(sql, out total);
        }

        /// <summary>
        /// 业绩记录导出
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportStaffCommissionDetail_Plan(StaffAchievementSearchDto dto, string date)
        {
            //关于连锁门店相关数据权限问题:必须连锁管理员才行去获取该信息(非连锁管理员只能获取自己门店员工)
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            string sqlWhere = string.Empty;

            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                string[] strShopIdList = EscapeSql(dto.dataLimitShopIdList).Split(',');
                // A comma list of shop ids becomes a quoted IN list. This takes priority over the
                // single ShopId filter.
                sqlWhere += string.Format(" and l.ShopID in ('{0}') ", string.Join("','", strShopIdList));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                sqlWhere += " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += string.Format(" and StaffID='{0}'", EscapeSql(dto.StaffId));
            }
            if (dto.StartTime > 0)
            {
                sqlWhere += " and l.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                sqlWhere += " and l.CreateTime<=" + dto.EndTime.ToString();
            }
            if (dto.ComissionType > 0)
            {
                sqlWhere += " and StaffType=" + dto.ComissionType.ToString();
            }

            // Same columns and labels as the paged detail query, but without SQL_CALC_FOUND_ROWS
            // or LIMIT, so the task receives every matching row.
            string sql = string.Format(@"SELECT  f.StaffName,OrderCode,(Point+Money+Other+Project)as TotalCommissionMoney,Point,Money,Other,Project,l.Remark,(CASE StaffType when 1 then '售卡提成' when 2 THEN '充值提成' when 3 THEN '充次提成' when 4 THEN '快速消费' when 5 THEN '商品提成' when 6 THEN '计次消费提成' when 7 THEN '套餐消费提成' when 8 THEN '油品消费提成' when 9 THEN '充次套餐提成' when 10 THEN '场馆消费提成' when 11 THEN '房台消费提成' ELSE '未定义' END) as StaffType,l.CreateTime FROM tbl_staff_commission_log l LEFT JOIN tbl_staff f on l.StaffID=f.Id and l.CompID=f.CompID where l.CompID={0} and  l.OrderCode!='' and l.StaffID!='' {1} ORDER BY l.CreateTime DESC ",
                            _WorkContext.CompID, sqlWhere);

            // The task name and ReportType both come from DaochuChegnJingjiTongJibaobiao, so
            // changing the report kind means changing both.
            DoTaskLog tLog = new DoTaskLog
            {
                //查询主内容
                MainCloumns = sql,
                //查询子内容
                ChildCloumns = date,
                //任务类型（1：导出，2：导入）
                TaskType = (byte)TaskTypeEnum.Daochu,
                //任务状态（1：执行中，2：执行完毕，3：任务报废）
                TaskState = (byte)TaskStateEnum.Zhixingzhong,
                //任务名称
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.DaochuChegnJingjiTongJibaobiao) + "导出",
                //任务报表类型
                ReportType = (int)TaskReportTypeEnum.DaochuChegnJingjiTongJibaobiao
            };
            // No query runs in this method; the caller gets whatever DoTaskLogService.Add returns.
            return new DoTaskLogService(_WorkContext).Add(tLog);
        }

        /// <summary>
        /// 业绩记录_会员卡
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<SalesCardDetailDto> GetSalesCardDetailListPage(int page, int rows, StaffAchievementSearchDto dto, out int total)
        {
            //关于连锁门店相关数据权限问题:必须连锁管理员才行去获取该信息(非连锁管理员只能获取自己门店员工)
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            string sqlWhere = string.Empty;

            if (!string.IsNullOrEmpty(dto.dataLimitShopIdList))
            {
                // The data-limit shop list overrides dto.ShopId when both are present.
                string[] strShopIdList = EscapeSql(dto.dataLimitShopIdList).Split(',');
                // This branch spells the column l.ShopId and the other branch l.ShopID. MySQL
                // column names are not case-sensitive, so both refer to the same column.
                sqlWhere += string.Format(" and l.ShopId in ('{0}') ", string.Join("','", strShopIdList));
            }
            else if (!string.IsNullOrEmpty(dto.ShopId))
            {
                sqlWhere += " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += string.Format(" and StaffID='{0}'", EscapeSql(dto.StaffId));
            }
            if (dto.StartTime > 0)
            {
                sqlWhere += " and l.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                sqlWhere += " and l.CreateTime<=" + dto.EndTime.ToString();
            }

            // Card details are reached through the selling log and then the member card. Unmatched
            // joins leave those columns null.
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS m.CardID,m.CardName,v.LevelName,a.Money,a.Point,s.CardMoney,(l.Point+l.Money+l.Other+l.Project) as CommissionMoney,m.CreateTime from tbl_staff_commission_log l LEFT JOIN tbl_member_sellingcard_log s on l.CompID=s.CompID and l.OrderCode=s.BillCode LEFT JOIN tbl_member_card m on s.CompID=m.CompID and s.MemID=m.Id LEFT JOIN tbl_member_level v on m.CompID=v.CompID and m.LevelID=v.Id LEFT JOIN tbl_member_account a on m.CompID=a.CompID and m.Id=a.MemID  where l.CompID={0} and l.StaffType=1 and  l.OrderCode!='' and l.StaffID!='' {1} ORDER BY l.CreateTime DESC  LIMIT {2},{3}; SELECT FOUND_ROWS() as total;",
            _WorkContext.CompID, sqlWhere, page == 0 ? 0 : (page - 1) * rows, rows);

            total = 0;
            // The CreateTime returned is the member card's, while the ordering and the time
            // filters use the commission row's. A card that cannot be matched through the joins
            // leaves that column null.
            return _GarvetraDapperLogHelper.Instance.GetPaged<SalesCardDetailDto>(sql, out total);
        }

        /// <summary>
        /// 业绩记录_会员卡导出
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportSalesCardDetail_Plan(StaffAchievementSearchDto dto, string date)
        {
            //关于连锁门店相关数据权限问题:必须连锁管理员才行去获取该信息(非连锁管理员只能获取自己门店员工)
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                dto.ShopId = _WorkContext.ShopID;
            }
            string sqlWhere = string.Empty;
            // sqlWhereCard bounds the card's own CreateTime and is placed in the ON clause of the
            // member-card join. A card outside the range therefore blanks its columns instead of
            // removing the commission row.
            string sqlWhereCard = string.Empty;
            // This export has no dataLimitShopIdList branch; only ShopId narrows the shop.
            if (!string.IsNullOrEmpty(dto.ShopId))
            {
                sqlWhere += " and l.ShopID = '" + EscapeSql(dto.ShopId) + "'";
            }

            if (!string.IsNullOrEmpty(dto.StaffId))
            {
                sqlWhere += string.Format(" and StaffID='{0}'", EscapeSql(dto.StaffId));
            }
            if (dto.StartTime > 0)
            {
                sqlWhere += " and l.CreateTime>=" + dto.StartTime.ToString();
                sqlWhereCard += " and m.CreateTime>=" + dto.StartTime.ToString();
            }
            if (dto.EndTime > 0)
            {
                sqlWhere += " and l.CreateTime<=" + dto.EndTime.ToString();
                sqlWhereCard += " and m.CreateTime<=" + dto.EndTime.ToString();
            }

            // Unlike the paged card list, this query also applies the card's time range, inside
            // the join.
            string sql = string.Format(@"SELECT  m.CardID,m.CardName,v.LevelName,a.Money,a.Point,s.CardMoney,(l.Point+l.Money+l.Other+l.Project) as CommissionMoney,m.CreateTime from tbl_staff_commission_log l LEFT JOIN tbl_member_sellingcard_log s on l.CompID=s.CompID and l.OrderCode=s.BillCode LEFT JOIN tbl_member_card m on s.CompID=m.CompID and s.MemID=m.Id {2} LEFT JOIN tbl_member_level v on m.CompID=v.CompID and m.LevelID=v.Id LEFT JOIN tbl_member_account a on m.CompID=a.CompID and m.Id=a.MemID where l.CompID={0} and l.StaffType=1 and  l.OrderCode!='' and l.StaffID!='' {1} ORDER BY l.CreateTime DESC ",
                            _WorkContext.CompID, sqlWhere, sqlWhereCard);

            DoTaskLog tLog = new DoTaskLog
            {
                //查询主内容
                MainCloumns = sql,
                //查询子内容
                ChildCloumns = date,
                //任务类型（1：导出，2：导入）
                TaskType = (byte)TaskTypeEnum.Daochu,
                //任务状态（1：执行中，2：执行完毕，3：任务报废）
                TaskState = (byte)TaskStateEnum.Zhixingzhong,
                //任务名称
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.DaochuChegnJingjiKaTongJibaobiao) + "导出",
                //任务报表类型
                ReportType = (int)TaskReportTypeEnum.DaochuChegnJingjiKaTongJibaobiao
            };
            return new DoTaskLogService(_WorkContext).Add(tLog);
        }
        #endregion

        #region 新的员工提成记录
        /// <summary>
        /// Pages commission per order and staff member together with the amount of the matching
        /// sale, then turns the raw values into display strings.
        /// </summary>
        public List<StaffCommissionReportDto> GetStaffCommissionLogReportPage(int page, int rows, out int total, StaffCommissionReportSearchDto inputDto)
        {
            total = 0;
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                // STime and ETime are inserted without quotes and both bounds are inclusive. A
                // value of 0 adds no bound.
                sbWhereSql.AppendFormat(" AND c.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                // StaffType is compared with a quoted number, which MySQL converts for the
                // comparison.
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            // Non-head-shop users are pinned to their own ShopID, and any inputDto.ShopId is
            // ignored.
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                // The requested shop only applies for a head-shop user, after escaping.
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                // BillCode narrows the result to one order. The GROUP BY still splits that order
                // into one row per staff member.
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            sbWhereSql.AppendFormat(" AND c.CompID={0} ", this._WorkContext.CompID);
            // The GROUP BY is appended to the where text, so it must stay after every filter and
            // before ORDER BY.
            sbWhereSql.AppendFormat(" GROUP BY c.OrderCode,c.StaffID ");
            // Page 2 with 20 rows gives LIMIT 20, 20. Page 0 and page 1 both start at 0.
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // DiscountMoney takes CardMoney from the card-selling log for type 1, TotalMoney from
            // the top-up log for type 2, DiscountMoney from the recharge-count log for types 3 and
            // 9, and the order log's DiscountMoney for anything else. All of these logs are
            // left-joined on order code and company, so a row with no match gives null. tbl_staff
            // is joined on Id alone here.
            string strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,SUM(c.Money+c.Point+c.Other+c.Project) Money,c.OrderCode,c.StaffType,h.ShopName,c.CreateTime,c.Remark,Case c.StaffType when 1 then m.CardMoney when 2 then t.TotalMoney when 3 then r.DiscountMoney when 9 then r.DiscountMoney else o.DiscountMoney end  DiscountMoney 
FROM tbl_staff_commission_log c
LEFT JOIN tbl_staff s ON s.Id=c.StaffID LEFT JOIN tbl_shop h ON h.Id=c.ShopID and h.CompId=c.CompId LEFT JOIN tbl_order_log o ON o.BillCode=c.OrderCode and o.CompId=c.CompId 
LEFT JOIN tbl_member_sellingcard_log m ON m.BillCode=c.OrderCode and m.CompId=c.CompId 
LEFT JOIN tbl_topup_log t ON t.BillCode=c.OrderCode and t.CompId=c.CompId 
LEFT JOIN tbl_recharge_count_log r ON r.BillCode=c.OrderCode and r.CompId=c.CompId WHERE 1=1 {0} {1}; SELECT FOUND_ROWS() as total;", sbWhereSql.ToString(), sbLimit);
            // The count behind total is of grouped rows, one per order and staff member, not of
            // log rows.
            List<StaffCommissionReportDto> lstRst = _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionReportDto>(strSql.ToString(), out total);
            // Money and DiscountMoney arrive as strings and are rewritten with two decimals, so
            // 12.5 becomes "12.50".
            if (lstRst != null && lstRst.Count > 0)
            {
                foreach (var item in lstRst)
                {
                    // Convert.ToDecimal turns a null Money into 0, so such a row shows "0.00".
                    item.Money = Convert.ToDecimal(item.Money).ToString("#0.00");
                    // DiscountMoney is null when none of the joined logs match, and it is shown as
                    // "0".
                    item.DiscountMoney = string.IsNullOrEmpty(item.DiscountMoney) ? "0" : Convert.ToDecimal(item.DiscountMoney).ToString("#0.00");
                    int staffTypeInt = 0;
                    // A StaffType that cannot be parsed stays 0 before it is turned into a
                    // description.
                    int.TryParse(item.StaffType, out staffTypeInt);
                    // The number is cast to ComissionModel, and its description replaces the
                    // numeric code in StaffType, so the caller sees text instead of the code.
                    item.StaffType = LuckEnumUtil.ConvertToDesc((ComissionModel)staffTypeInt);
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // CreateTime comes back as a 14-digit number string. Each Insert index
                        // counts the separators already added, so positions 4, 7, 10, 13 and 16
                        // turn the digits into "yyyy-MM-dd HH:mm:ss". A value shorter than 16
                        // characters makes Insert throw.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }
            return lstRst;
        }

        /// <summary>
        /// Gives one commission total for the same filters as GetStaffCommissionLogReportPage, with
        /// no grouping or paging.
        /// </summary>
        public SumOrderGoodsDto GetSumStaffCommissionLogInfo(StaffCommissionReportSearchDto inputDto)
        {
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            sbWhereSql.AppendFormat(" AND c.CompID={0} ", this._WorkContext.CompID);
            string strSql = string.Format(@"SELECT SUM(c.Money+c.Point+c.Other+c.Project) AS sumTotalMoney
FROM tbl_staff_commission_log c
LEFT JOIN tbl_staff s ON s.Id=c.StaffID LEFT JOIN tbl_shop h ON h.Id=c.ShopID and h.CompId=c.CompId WHERE 1=1 {0} ; ", sbWhereSql.ToString());
            // Single maps the one row to SumOrderGoodsDto, whose sumTotalMoney holds the sum as
            // text.
            SumOrderGoodsDto sumDto = _GarvetraDapperLogHelper.Instance.Single<SumOrderGoodsDto>(strSql.ToString());
            // A null sum, when no rows match, is converted to 0 and shown as "0.00".
            sumDto.sumTotalMoney = Convert.ToDecimal(sumDto.sumTotalMoney).ToString("#0.00");
            return sumDto;
        }

        /// <summary>
        /// Builds the same query as GetStaffCommissionLogReportPage without SQL_CALC_FOUND_ROWS or
        /// LIMIT, with the staff join also matched on company. It queues the query as an export
        /// task instead of running it.
        /// </summary>
        public ToResultJson ExportStaffCommissionLogReportList_Plan(StaffCommissionReportSearchDto inputDto, String date)
        {
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            sbWhereSql.AppendFormat(" AND c.CompID={0} ", this._WorkContext.CompID);
            // The GROUP BY comes before the ORDER BY in sbLimit, giving one export row per order
            // and staff member.
            sbWhereSql.AppendFormat(" GROUP BY c.OrderCode,c.StaffID ");
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  ");
            string strSql = string.Format(@"SELECT s.StaffName,SUM(c.Money+c.Point+c.Other+c.Project) Money,c.OrderCode,c.StaffType,h.ShopName,c.CreateTime,c.Remark,Case c.StaffType when 1 then m.CardMoney when 2 then t.TotalMoney when 3 then r.DiscountMoney when 9 then r.DiscountMoney else o.DiscountMoney end  DiscountMoney
 FROM tbl_staff_commission_log c
LEFT JOIN tbl_staff s ON s.Id=c.StaffID and c.CompID=s.CompID LEFT JOIN tbl_shop h ON h.Id=c.ShopID and h.CompId=c.CompId LEFT JOIN tbl_order_log o ON o.BillCode=c.OrderCode and o.CompId=c.CompId 
LEFT JOIN tbl_member_sellingcard_log m ON m.BillCode=c.OrderCode and m.CompId=c.CompId 
LEFT JOIN tbl_topup_log t ON t.BillCode=c.OrderCode and t.CompId=c.CompId 
LEFT JOIN tbl_recharge_count_log r ON r.BillCode=c.OrderCode and r.CompId=c.CompId WHERE 1=1 {0} {1}; ", sbWhereSql.ToString(), sbLimit);
            // The task holds the raw SQL and the caller's date text. The two-decimal and type-name
            // formatting of the paged method is not applied to it.
            DoTaskLog tLog = new DoTaskLog
            {
                //查询主内容
                MainCloumns = strSql,
                //查询子内容
                ChildCloumns = date,
                //任务类型（1：导出，2：导入）
                TaskType = (byte)TaskTypeEnum.Daochu,
                //任务状态（1：执行中，2：执行完毕，3：任务报废）
                TaskState = (byte)TaskStateEnum.Zhixingzhong,
                //任务名称
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.DaochuYuangongTichengtongji) + "导出",
                //任务报表类型
                ReportType = (int)TaskReportTypeEnum.DaochuYuangongTichengtongji
            };
            return new DoTaskLogService(_WorkContext).Add(tLog);
        }

        /// <summary>
        /// Unlike GetStaffCommissionLogReportPage, rows are not grouped: each log row is one line
        /// with its own four-part total.
        /// </summary>
        public List<StaffCommissionReportDto> GetCommissionReportList(int page, int rows, out int total, StaffCommissionReportSearchDto inputDto)
        {
            total = 0;
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                // This method quotes the time bounds and the company id, while the grouped report
                // inserts them as bare numbers.
                sbWhereSql.AppendFormat(" AND c.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            sbWhereSql.AppendFormat(" AND c.CompID='{0}' ", this._WorkContext.CompID);
            // Same offset rule as the grouped report: page 3 with 10 rows gives LIMIT 20, 10.
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            string strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,(c.Money+c.Point+c.Other+c.Project) Money,c.OrderCode,c.StaffType,h.ShopName,c.CreateTime,c.Remark,Case c.StaffType when 1 then m.CardMoney when 2 then t.TotalMoney when 3 then r.DiscountMoney when 9 then r.DiscountMoney else o.DiscountMoney end  DiscountMoney 
FROM tbl_staff_commission_log c
LEFT JOIN tbl_staff s ON s.Id=c.StaffID LEFT JOIN tbl_shop h ON h.Id=c.ShopID and h.CompId=c.CompId LEFT JOIN tbl_order_log o ON o.BillCode=c.OrderCode and o.CompId=c.CompId 
LEFT JOIN tbl_member_sellingcard_log m ON m.BillCode=c.OrderCode and m.CompId=c.CompId 
LEFT JOIN tbl_topup_log t ON t.BillCode=c.OrderCode and t.CompId=c.CompId 
LEFT JOIN tbl_recharge_count_log r ON r.BillCode=c.OrderCode and r.CompId=c.CompId WHERE 1=1 {0} {1}; SELECT FOUND_ROWS() as total;", sbWhereSql.ToString(), sbLimit);
            // Nothing is grouped here, so the count behind total is a count of log rows.
            List<StaffCommissionReportDto> lstRst = _GarvetraDapperLogHelper.Instance.GetPaged<StaffCommissionReportDto>(strSql.ToString(), out total);
            if (lstRst != null && lstRst.Count > 0)
            {
                foreach (var item in lstRst)
                {
                    // Same formatting as the grouped report, applied to a single row's total.
                    item.Money = Convert.ToDecimal(item.Money).ToString("#0.00");
                    item.DiscountMoney = string.IsNullOrEmpty(item.DiscountMoney) ? "0" : Convert.ToDecimal(item.DiscountMoney).ToString("#0.00");
                    int staffTypeInt = 0;
                    int.TryParse(item.StaffType, out staffTypeInt);
                    item.StaffType = LuckEnumUtil.ConvertToDesc((ComissionModel)staffTypeInt);
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // Same digit-to-text layout as the other report. Insert positions 4, 7,
                        // 10, 13 and 16 allow for the separators added before them, so a 14-digit
                        // value becomes "yyyy-MM-dd HH:mm:ss".
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }
            return lstRst;
        }

        /// <summary>
        /// Returns whole log rows for one order through raw SQL on the log connection, while
        /// GetListByOrderCode goes through the repository.
        /// </summary>
        public List<StaffCommissionLog> GetCommissionReportList(string OrderCode)
        {
            StringBuilder sbWhereSql = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(OrderCode))
            {
                sbWhereSql.AppendFormat(" AND OrderCode='{0}' ", EscapeSql(OrderCode));
            }
            // The company filter is always added, so an empty OrderCode returns every row for the
            // company.
            sbWhereSql.AppendFormat(" AND CompID='{0}' ", this._WorkContext.CompID);

            string strSql = string.Format(@"SELECT * FROM tbl_staff_commission_log WHERE 1=1 {0};", sbWhereSql.ToString());
            return _GarvetraDapperLogHelper.Instance.Get<StaffCommissionLog>(strSql.ToString());
        }

        /// <summary>
        /// Sum counterpart of the ungrouped GetCommissionReportList, with the same quoted time
        /// bounds and company id.
        /// </summary>
        public SumOrderGoodsDto GetSumStaffCommInfo(StaffCommissionReportSearchDto inputDto)
        {
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            sbWhereSql.AppendFormat(" AND c.CompID='{0}' ", this._WorkContext.CompID);
            string strSql = string.Format(@"SELECT SUM(c.Money+c.Point+c.Other+c.Project) AS sumTotalMoney
FROM tbl_staff_commission_log c
LEFT JOIN tbl_staff s ON s.Id=c.StaffID LEFT JOIN tbl_shop h ON h.Id=c.ShopID and h.CompId=c.CompId WHERE 1=1 {0} ; ", sbWhereSql.ToString());
            SumOrderGoodsDto sumDto = _GarvetraDapperLogHelper.Instance.Single<SumOrderGoodsDto>(strSql.ToString());
            // No matching rows gives a null sum, which is formatted as "0.00".
            sumDto.sumTotalMoney = Convert.ToDecimal(sumDto.sumTotalMoney).ToString("#0.00");
            return sumDto;
        }

        /// <summary>
        /// Queues the ungrouped report's SQL without paging, with the staff join also matched on
        /// company.
        /// </summary>
        public ToResultJson ExportCommissionReportList_Plan(StaffCommissionReportSearchDto inputDto, String date)
        {
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            sbWhereSql.AppendFormat(" AND c.CompID='{0}' ", this._WorkContext.CompID);
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  ");
            string strSql = string.Format(@"SELECT s.StaffName,(c.Money+c.Point+c.Other+c.Project) Money,c.OrderCode,c.StaffType,h.ShopName,c.CreateTime,c.Remark,Case c.StaffType when 1 then m.CardMoney when 2 then t.TotalMoney when 3 then r.DiscountMoney when 9 then r.DiscountMoney else o.DiscountMoney end  DiscountMoney
 FROM tbl_staff_commission_log c
LEFT JOIN tbl_staff s ON s.Id=c.StaffID and c.CompID=s.CompID LEFT JOIN tbl_shop h ON h.Id=c.ShopID and h.CompId=c.CompId LEFT JOIN tbl_order_log o ON o.BillCode=c.OrderCode and o.CompId=c.CompId 
LEFT JOIN tbl_member_sellingcard_log m ON m.BillCode=c.OrderCode and m.CompId=c.CompId 
LEFT JOIN tbl_topup_log t ON t.BillCode=c.OrderCode and t.CompId=c.CompId 
LEFT JOIN tbl_recharge_count_log r ON r.BillCode=c.OrderCode and r.CompId=c.CompId WHERE 1=1 {0} {1}; ", sbWhereSql.ToString(), sbLimit);
            DoTaskLog tLog = new DoTaskLog
            {
                //查询主内容
                MainCloumns = strSql,
                //查询子内容
                ChildCloumns = date,
                //任务类型（1：导出，2：导入）
                TaskType = (byte)TaskTypeEnum.Daochu,
                //任务状态（1：执行中，2：执行完毕，3：任务报废）
                TaskState = (byte)TaskStateEnum.Zhixingzhong,
                //任务名称
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.Tichengmingxibiao) + "导出",
                //任务报表类型
                ReportType = (int)TaskReportTypeEnum.Tichengmingxibiao
            };
            return new DoTaskLogService(_WorkContext).Add(tLog);
        }
        #endregion 新的员工提成记录

        #region 员工商品销售记录
        /// <summary>
        /// Pages item-level commission rows with the item's name, quantity and sale amount. It then
        /// formats the values and fills in oil names and timed quantities in memory.
        /// </summary>
        public List<StaffGoodsDetailReportDto> StaffGoodsDetailPageList(int page, int rows, out int total, StaffCommissionReportSearchDto inputDto)
        {
            total = 0;
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                // BillCode narrows the result to one order's item rows.
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (inputDto.GoodsType > 0)
            {
                // The UI goods type codes map to stored columns. 8 selects GoodsType 7, 6 selects
                // weighable goods, 7 selects goods with specs, and 1 selects plain goods that are
                // neither weighable nor have specs.
                if (inputDto.GoodsType == 8)
                {
                    sbWhereSql.Append(" AND g.GoodsType=7");
                }
                else if (inputDto.GoodsType == 6)
                {
                    sbWhereSql.Append(" AND g.IsWeighable=1");
                }
                else if (inputDto.GoodsType == 7)
                {
                    sbWhereSql.Append(" AND g.SpecsType=1");
                }
                else if (inputDto.GoodsType == 1)
                {
                    sbWhereSql.AppendFormat(" AND g.GoodsType='{0}' AND g.IsWeighable=0 AND g.SpecsType=0", (int)inputDto.GoodsType);
                }
                else
                {
                    // Any other code is compared with g.GoodsType directly. Since g is
                    // left-joined, any goods-type filter drops rows with no tbl_goods match, such
                    // as combo or room items.
                    sbWhereSql.AppendFormat(" AND g.GoodsType='{0}' ", inputDto.GoodsType);
                }
            }
            sbWhereSql.AppendFormat(" AND c.CompID='{0}' ", this._WorkContext.CompID);
            // Page 3 with 10 rows gives LIMIT 20, 10; page 0 and page 1 both start at 0.
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // Sale types 1, 2 and 4 are excluded, so only item-level commissions are listed. For
            // type 8 the goods id is returned as is; otherwise the name comes from the count
            // combo, goods, combo or room tables.
            string strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS s.StaffName,(c.Money+c.Point+c.Other+c.Project) Money,c.OrderCode,c.CreateTime,c.Remark,
                                        (CASE			
			WHEN c.StaffType = 8 THEN c.GoodsID 		
			ELSE
		      CASE			
				   WHEN c.StaffType = 9 THEN (SELECT ComboName FROM tbl_count_combo WHERE id = c.goodsid) 				
				   ELSE
			           CASE WHEN (SELECT GoodsName FROM tbl_goods WHERE id = c.goodsid) IS NULL AND (SELECT ComboName FROM tbl_combo WHERE id = c.goodsid)  IS NULL THEN (SELECT room_name FROM tbl_new_room WHERE id = c.goodsid)
							ELSE
			                    CASE
                                    WHEN (SELECT GoodsName FROM tbl_goods WHERE id = c.goodsid) IS NULL THEN (SELECT ComboName FROM tbl_combo WHERE id = c.goodsid)				               
					                ELSE (SELECT GoodsName FROM tbl_goods WHERE id = c.goodsid) 
								    END
				            END 
				   END
			END) GoodsName,
                                        CONVERT((case when c.StaffType=8 then c.GoodsID else case when c.StaffType=9 then (select IsDelete from tbl_count_combo where id=c.goodsid) else case when (select IsDelete from tbl_goods where id=c.goodsid) is null then (select IsDelete from tbl_combo where id=c.goodsid) else (select IsDelete from tbl_goods where id=c.goodsid) end end end),SIGNED) ProDelStatus,c.StaffType,Case c.StaffType when 3 then r.DiscountMoney when 9 then r.DiscountMoney else o.DiscountMoney end  DiscountMoney,g.GoodsType, case when cd.Number is not null then cd.Number else d.Number end as Number,dt.StartTime,dt.EndTime
                                         FROM tbl_staff_commission_log c
                                         LEFT JOIN tbl_staff s ON s.Id=c.StaffID LEFT JOIN tbl_order_log o ON o.BillCode=c.OrderCode and o.CompId=c.CompId LEFT JOIN tbl_order_detail d ON d.Id=c.OrderDetailID and d.CompId=c.CompId LEFT JOIN tbl_order_goodstime_detail dt ON dt.Id=c.OrderDetailID and dt.CompId=c.CompId LEFT JOIN tbl_recharge_count_detail cd ON cd.Id=c.OrderDetailID and cd.CompId=c.CompId LEFT JOIN tbl_goods g ON g.Id=c.GoodsID and g.CompId=c.CompId LEFT JOIN tbl_recharge_count_log r ON r.BillCode=c.OrderCode and r.CompId=c.CompId WHERE 1=1 and c.StaffType not in (1,2,4) {0} {1}; SELECT FOUND_ROWS() as total;", sbWhereSql.ToString(), sbLimit);
            // In the query above, Number is the recharge-count detail's value when present and
            // otherwise the order detail's, both matched on c.OrderDetailID. DiscountMoney comes
            // from the recharge-count log for types 3 and 9 and from the order log otherwise.
            // ProDelStatus is the matched IsDelete converted to a signed number.
            List<StaffGoodsDetailReportDto> lstRst = _GarvetraDapperLogHelper.Instance.GetPaged<StaffGoodsDetailReportDto>(strSql.ToString(), out total);
            if (lstRst != null && lstRst.Count > 0)
            {
                // The oil list is loaded once, and only when there are rows, rather than once per
                // row.
                var oilList = new OilsService().GetOilGoodAll(false);
                foreach (var item in lstRst)
                {
                    item.Money = Convert.ToDecimal(item.Money).ToString("#0.00");
                    // Unlike the commission reports, a null DiscountMoney goes through
                    // Convert.ToDecimal here and shows "0.00", not "0".
                    item.DiscountMoney = Convert.ToDecimal(item.DiscountMoney).ToString("#0.00");
                    if (item.StaffType == "8")
                    {
                        // For StaffType 8 the query returns the raw GoodsID in the GoodsName
                        // column. The name is resolved here from the oil list and becomes null
                        // when no oil matches that id.
                        item.GoodsName = oilList != null && oilList.Any() ? oilList.FirstOrDefault(it => it.Id == item.GoodsName)?.OilsName : "";
                        // Status follows only whether any oil records exist, not whether the
                        // matched oil is deleted.
                        item.ProDelStatus = oilList != null && oilList.Any() ? 0 : 1;
                    }
                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // Turns the numeric CreateTime into "yyyy-MM-dd HH:mm:ss". Each index
                        // already counts the characters inserted before it.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                    // Only rows of the LeibieLvYuan goods type that have a StartTime get their
                    // Number recounted. All other rows keep the quantity from the detail tables.
                    if (item.GoodsType == (byte)GoodsTypeEnum.LeibieLvYuan && !string.IsNullOrEmpty(item.StartTime))
                    {
                        var sTime = DateTime.Parse(item.StartTime.NumberToDate("yyyy-MM-dd HH:mm:00"));
                        var eTime = DateTime.Parse(item.EndTime.NumberToDate("yyyy-MM-dd HH:mm:00"));
                        // For this goods type, Number is replaced by the minutes between start and
                        // end. Seconds are forced to 00 first, so 10:00:40 to 11:30:10 counts as
                        // 90 minutes.
                        item.Number = (int)(eTime.Subtract(sTime).TotalMinutes);
                    }
                }
            }
            return lstRst;
        }

        /// <summary>
        /// Totals commission and quantity for the goods report's filters by loading every matching
        /// row, without paging.
        /// </summary>
        public SumOrderGoodsDto GetSumStaffGoodsDetailInfo(StaffCommissionReportSearchDto inputDto)
        {
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (inputDto.GoodsType > 0)
            {
                if (inputDto.GoodsType == 8)
                {
                    sbWhereSql.Append(" AND g.GoodsType=7");
                }
                else if (inputDto.GoodsType == 6)
                {
                    sbWhereSql.Append(" AND g.IsWeighable=1");
                }
                else if (inputDto.GoodsType == 7)
                {
                    sbWhereSql.Append(" AND g.SpecsType=1");
                }
                else if (inputDto.GoodsType == 1)
                {
                    sbWhereSql.AppendFormat(" AND g.GoodsType='{0}' AND g.IsWeighable=0 AND g.SpecsType=0", (int)inputDto.GoodsType);
                }
                else
                {
                    sbWhereSql.AppendFormat(" AND g.GoodsType='{0}' ", inputDto.GoodsType);
                }
            }
            sbWhereSql.AppendFormat(" AND c.CompID='{0}' ", this._WorkContext.CompID);
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  ");
            // Selects only the columns the totals need, and keeps the same StaffType exclusion as
            // the paged list.
            string strSql = string.Format(@"SELECT (c.Money+c.Point+c.Other+c.Project) AS Money,g.GoodsType, case when cd.Number is not null then cd.Number else d.Number end as Number,dt.StartTime,dt.EndTime
                                        FROM tbl_staff_commission_log c
                                        LEFT JOIN tbl_staff s ON s.Id=c.StaffID LEFT JOIN tbl_order_detail d ON d.Id=c.OrderDetailID and d.CompId=c.CompId LEFT JOIN tbl_order_goodstime_detail dt ON dt.Id=c.OrderDetailID and dt.CompId=c.CompId LEFT JOIN tbl_recharge_count_detail cd ON cd.Id=c.OrderDetailID and cd.CompId=c.CompId LEFT JOIN tbl_goods g ON g.Id=c.GoodsID and g.CompId=c.CompId  WHERE 1=1 and c.StaffType not in (1,2,4) {0} {1}; ", sbWhereSql.ToString(), sbLimit);
            List<StaffGoodsDetailReportDto> lstRst = _GarvetraDapperLogHelper.Instance.Get<StaffGoodsDetailReportDto>(strSql.ToString());
            // The sum is taken in memory because the minute-based quantity cannot be summed in
            // SQL.
            SumOrderGoodsDto sumDto = new SumOrderGoodsDto() { };
            decimal Money = 0;
            int number = 0;
            // Money arrives as text; Convert.ToDecimal gives 0 for null.
            foreach (var item in lstRst)
            {
                Money += Convert.ToDecimal(item.Money);
                if (item.GoodsType == (byte)GoodsTypeEnum.LeibieLvYuan && !string.IsNullOrEmpty(item.StartTime))
                {
                    var sTime = DateTime.Parse(item.StartTime.NumberToDate("yyyy-MM-dd HH:mm:00"));
                    var eTime = DateTime.Parse(item.EndTime.NumberToDate("yyyy-MM-dd HH:mm:00"));
                    // Same minute count as the paged list, so that sumNumber agrees with the
                    // Number shown on each row for this goods type.
                    item.Number = (int)(eTime.Subtract(sTime).TotalMinutes);
                }
                // Adds each row's quantity, or its minutes for timed goods. Rows with Number 3 and
                // 2 plus a 90-minute row give sumNumber "95".
                number += item.Number;
            }
            sumDto.sumNumber = number.ToString();
            // 10^2 = 100, the scale factor for keeping two decimal places.
            decimal one = Convert.ToDecimal(Math.Pow(10, 2));
            decimal pro = Money;
            // Cuts the total to two decimals instead of rounding. With 100 as the factor, 12.349
            // gives 12 + floor(34.9)/100 = 12.34. For a negative total, Floor rounds the fraction
            // down, so -1.235 gives -1 + floor(-23.5)/100 = -1.24.
            sumDto.sumTotalMoney = (Math.Truncate(pro) + Math.Floor((pro - Math.Truncate(pro)) * one) / one).ToString();//截取两位小数
            return sumDto;
        }

        /// <summary>
        /// Queues the goods report's SQL without paging. The query has no ProDelStatus column, and
        /// it keeps the raw GoodsID for type 8 and the numeric CreateTime, because the in-memory
        /// conversions of the paged method are not run.
        /// </summary>
        public ToResultJson ExportStaffGoodsDetailList_Plan(StaffCommissionReportSearchDto inputDto, String date)
        {
            StringBuilder sbWhereSql = new StringBuilder();
            if (inputDto.STime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhereSql.AppendFormat(" AND c.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhereSql.AppendFormat(" AND c.OrderCode='{0}' ", EscapeSql(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                sbWhereSql.AppendFormat(" AND c.StaffId='{0}' ", EscapeSql(inputDto.StaffId));
            }
            if (inputDto.ComissionType > 0)
            {
                sbWhereSql.AppendFormat(" AND c.StaffType='{0}' ", inputDto.ComissionType);
            }
            if (this._WorkContext.MShopID != this._WorkContext.ShopID)
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", this._WorkContext.ShopID);
            }
            else if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
            {
                sbWhereSql.AppendFormat(" AND c.ShopId='{0}' ", EscapeSql(inputDto.ShopId));
            }
            if (inputDto.GoodsType > 0)
            {
                if (inputDto.GoodsType == 8)
                {
                    sbWhereSql.Append(" AND g.GoodsType=7");
                }
                else if (inputDto.GoodsType == 6)
                {
                    sbWhereSql.Append(" AND g.IsWeighable=1");
                }
                else if (inputDto.GoodsType == 7)
                {
                    sbWhereSql.Append(" AND g.SpecsType=1");
                }
                else if (inputDto.GoodsType == 1)
                {
                    sbWhereSql.AppendFormat(" AND g.GoodsType='{0}' AND g.IsWeighable=0 AND g.SpecsType=0", (int)inputDto.GoodsType);
                }
                else
                {
                    sbWhereSql.AppendFormat(" AND g.GoodsType='{0}' ", inputDto.GoodsType);
                }
            }
            sbWhereSql.AppendFormat(" AND c.CompID='{0}' ", this._WorkContext.CompID);
            string sbLimit = string.Format(@" ORDER BY c.CreateTime desc  ");
            string strSql = string.Format(@"SELECT s.StaffName,(c.Money+c.Point+c.Other+c.Project) Money,c.OrderCode,c.CreateTime,c.Remark,
                                        (CASE			
			WHEN c.StaffType = 8 THEN c.GoodsID 		
			ELSE
		      CASE			
				   WHEN c.StaffType = 9 THEN (SELECT ComboName FROM tbl_count_combo WHERE id = c.goodsid) 				
				   ELSE
			           CASE WHEN (SELECT GoodsName FROM tbl_goods WHERE id = c.goodsid) IS NULL AND (SELECT ComboName FROM tbl_combo WHERE id = c.goodsid)  IS NULL THEN (SELECT room_name FROM tbl_new_room WHERE id = c.goodsid)
							ELSE
			                    CASE
                                    WHEN (SELECT GoodsName FROM tbl_goods WHERE id = c.goodsid) IS NULL THEN (SELECT ComboName FROM tbl_combo WHERE id = c.goodsid)				               
					                ELSE (SELECT GoodsName FROM tbl_goods WHERE id = c.goodsid) 
								    END
				            END 
				   END
			END) GoodsName,c.StaffType,Case c.StaffType when 3 then r.DiscountMoney when 9 then r.DiscountMoney else o.DiscountMoney end  DiscountMoney,g.GoodsType, case when cd.Number is not null then cd.Number else d.Number end as Number,dt.StartTime,dt.EndTime
                                        FROM tbl_staff_commission_log c
                                        LEFT JOIN tbl_staff s ON s.Id=c.StaffID and s.CompID=c.CompID LEFT JOIN tbl_order_log o ON o.BillCode=c.OrderCode and o.CompId=c.CompId LEFT JOIN tbl_order_detail d ON d.Id=c.OrderDetailID and d.CompId=c.CompId LEFT JOIN tbl_order_goodstime_detail dt ON dt.Id=c.OrderDetailID and dt.CompId=c.CompId LEFT JOIN tbl_recharge_count_detail cd ON cd.Id=c.OrderDetailID and cd.CompId=c.CompId LEFT JOIN tbl_goods g ON g.Id=c.GoodsID and g.CompId=c.CompId LEFT JOIN tbl_recharge_count_log r ON r.BillCode=c.OrderCode and r.CompId=c.CompId WHERE 1=1 and c.StaffType not in (1,2,4) {0} {1}; ", sbWhereSql.ToString(), sbLimit);
            DoTaskLog tLog = new DoTaskLog
            {
                //查询主内容
                MainCloumns = strSql,
                //查询子内容
                ChildCloumns = date,
                //任务类型（1：导出，2：导入）
                TaskType = (byte)TaskTypeEnum.Daochu,
                //任务状态（1：执行中，2：执行完毕，3：任务报废）
                TaskState = (byte)TaskStateEnum.Zhixingzhong,
                //任务名称
                TaskName = LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.Yuangongshangpinshoujijilubiao) + "导出",
                //任务报表类型
                ReportType = (int)TaskReportTypeEnum.Yuangongshangpinshoujijilubiao
            };
            return new DoTaskLogService(_WorkContext).Add(tLog);
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 转义拼入SQL字符串常量中的值
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSql(string value)
        {
            // Only for values placed inside single-quoted SQL literals. Backslashes are doubled
            // first so that the quote doubling that follows is not undone by a preceding
            // backslash. Null passes through unchanged.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
        #endregion
    }
}
