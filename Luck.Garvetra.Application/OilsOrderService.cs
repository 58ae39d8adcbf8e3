/*
 * Builds the oil sales and oil giveaway reports for the current company by composing raw MySQL
 * text and running it. Each report method turns the search DTO into a string of " AND ..."
 * conditions, passing text inputs through SqlSafe. It always limits rows to the context's CompID,
 * and to the context's own shop unless ShopID equals MShopID. The paged and summary sales methods
 * share one filter set and one join chain, then reformat amounts as two-decimal strings and derive
 * rebate, preferential and pay totals per row. The export method stores the unpaged SQL in a task
 * log instead of running it, and the giveaway method fills shop and user names in memory.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;


namespace Luck.Garvetra.Application
{
    ///<summary>
    /// 油品订单 应用层服务
    ///</summary>
    public partial class OilsOrderService : BusinessService
    {
        /// <summary>
        /// The repositories are created once in the constructor and all share the unit of work's
        /// write and read contexts.
        /// </summary>
        private readonly IOilsOrderRepository _OilsOrderRepository;
        private readonly ITopUpOrderRepository _TopUpOrderRepository;
        private readonly ISelfPayRepository _ISelfPayRepository;

        ///<summary>
        /// 通过工作单元确定数据链接
        ///</summary>
        public OilsOrderService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Each repository receives both _UnitOfWork.Context and _UnitOfWork.ReadContext, so
            // they work against the same connections that the base service's unit of work holds.
            _OilsOrderRepository = new OilsOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ISelfPayRepository = new SelfPayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string SqlSafe(string value)
        {
            // A null input comes back as null, and any other value goes through
            // MySqlHelper.EscapeString, which escapes quotes and backslashes. Callers wrap the
            // result in single quotes inside the SQL text, so it must be used only inside a quoted
            // literal.
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        #region 油品销售报表
        /// <summary>
        /// 获取油品销售分页数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<OrderOilsReportDto> GetOilsReportList(int page, int rows, out int total, OrderOilReportSearchDto inputDto)
        {
            // The out parameter is set first so that it has a value even if the query helper
            // returns nothing; GetPaged overwrites it with the FOUND_ROWS result.
            total = 0;

            StringBuilder sb = new StringBuilder();

            // Time bounds apply only when positive, so a value of 0 means no bound; they are
            // compared against o.CreateTime as quoted numbers.
            if (inputDto.STime > 0)
            {
                sb.AppendFormat(" AND o.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sb.AppendFormat(" AND o.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // One search box matches an exact card number, an exact mobile number or any part
                // of the card holder's name; the same escaped value fills all three {0} slots.
                sb.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%')", SqlSafe(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sb.AppendFormat(" AND o.BillCode='{0}' ", SqlSafe(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsClassID))
            {
                sb.AppendFormat(" AND i.OilsClassID='{0}' ", SqlSafe(inputDto.OilsClassID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsID))
            {
                sb.AppendFormat(" AND i.OilsID ='{0}' ", SqlSafe(inputDto.OilsID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsGunID))
            {
                sb.AppendFormat(" AND i.OilGunID ='{0}' ", SqlSafe(inputDto.OilsGunID));
            }
            // Any non-empty CustomerType other than "0" is treated the same way: "0" keeps rows
            // whose CardID is not '0000', and every other value keeps only rows whose CardID is
            // '0000'.
            if (!string.IsNullOrEmpty(inputDto.CustomerType))
            {
                if (inputDto.CustomerType.Equals("0"))
                {
                    sb.Append(" AND m.CardID<>'0000'");
                }
                else
                {
                    sb.Append(" AND m.CardID='0000'");
                }
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel))
            {
                sb.AppendFormat(" AND m.LevelID='{0}' ", SqlSafe(inputDto.MemLevel));
            }

            // When the current shop is the main shop, the caller may choose a shop or leave it
            // blank to see all shops. Any other shop is always forced to its own ShopID, whatever
            // inputDto.ShopId says.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sb.AppendFormat(" AND o.ShopId='{0}' ", SqlSafe(inputDto.ShopId));
                }
            }
            else
            {
                sb.AppendFormat(" AND o.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                sb.AppendFormat(" AND o.CreateUid='{0}' ", SqlSafe(inputDto.MasterId));
            }
            // The payment filter keeps orders that have at least one payment row with the given
            // code in this company, using a subquery so the detail join does not multiply rows per
            // payment.
            if (!string.IsNullOrWhiteSpace(inputDto.PaymentCode))
            {
                sb.AppendFormat(" AND o.Id in (select OrderID from tbl_order_payment op where op.PaymentCode='{0}' and op.CompID={1}) ", SqlSafe(inputDto.PaymentCode), _WorkContext.CompID);
            }

            // The company condition is always appended last, so even an empty search is scoped to
            // the current CompID.
            sb.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            // The offset is (page - 1) * rows, and page 0 is treated like page 1. For example,
            // page 3 with 20 rows gives LIMIT 40, 20, while page 0 or 1 gives LIMIT 0, 20.
            string strLimit = string.Format(" ORDER BY o.CreateTime desc " +
                    " LIMIT {0}, {1} " +
                    " ", page == 0 ? 0 : (page - 1) * rows, rows);
            // One row is produced per order detail line, so an order with several oil lines
            // appears once per line. The fixed conditions keep only orders with IsResting=1,
            // RevokeState=0, OrderType=10 and a Status outside 0, 5 and 7. SQL_CALC_FOUND_ROWS
            // together with the trailing SELECT FOUND_ROWS() returns the unpaged match count next
            // to the page.
            string strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS o.Id,o.BillCode,m.CardID,m.CardName,i.OilsClassName,i.GoodsName,d.DiscountPrice,d.Number,u.UserName,s.ShopName,o.CreateTime,m.IsDelete MemDelStatus,o.PlateNumber,i.OilGunNum,o.DiscountMoney,o.TotalMoney,o.ActivityAmount,o.CouponAmount,o.ZeroAmount,o.SingleAmount
FROM tbl_order_detail d
LEFT JOIN tbl_order_oils_detail i ON d.IndustryObjectID=i.Id and d.CompID=i.CompID 
LEFT JOIN tbl_order_log o ON d.OrderID=o.id and d.CompID=o.CompID  
LEFT JOIN tbl_member_card m ON o.MemID=m.Id and o.CompID=m.CompID 
LEFT JOIN tbl_user u ON u.Id=o.CreateUid and u.CompID=o.CompID 
LEFT JOIN tbl_shop s ON s.Id=o.ShopID and s.CompID=o.CompID WHERE 1=1 AND o.IsResting=1 AND o.Status NOT IN(0,5,7) AND o.RevokeState=0  AND o.OrderType=10  {0} {1}; SELECT FOUND_ROWS() as total;", sb.ToString(), strLimit);

            // GetPaged reads the page rows and the second result set's total into the out
            // parameter.
            List<OrderOilsReportDto> result = _GarvetraDapperHelper.Instance.GetPaged<OrderOilsReportDto>(strSql, out total);
            if (result != null && result.Count > 0)
            {
                foreach (var item in result)
                {
                    // These string fields are reparsed and rewritten as "#0.00", so 7.1 becomes
                    // "7.10". A null string becomes "0.00" because Convert.ToDecimal returns 0 for
                    // a null string.
                    item.DiscountPrice = Convert.ToDecimal(item.DiscountPrice).ToString("#0.00");
                    item.Number = Convert.ToDecimal(item.Number).ToString("#0.00");
                    item.TotalMoney = Convert.ToDecimal(item.TotalMoney).ToString("#0.00");
                    // The decimal amounts are rounded to two places by formatting with "#0.00" and
                    // parsing the text back.
                    item.ActivityAmount = decimal.Parse(item.ActivityAmount.ToString("#0.00"));
                    item.CouponAmount = decimal.Parse(item.CouponAmount.ToString("#0.00"));
                    item.ZeroAmount = decimal.Parse(item.ZeroAmount.ToString("#0.00"));
                    item.SingleAmount = decimal.Parse(item.SingleAmount.ToString("#0.00"));
                    // The rebate is the gap between list total and discounted total. For example,
                    // TotalMoney 100 and DiscountMoney 90 give RebateMoney "10.00".
                    decimal rebateMoney = Convert.ToDecimal(item.TotalMoney) - Convert.ToDecimal(item.DiscountMoney);
                    item.RebateMoney = rebateMoney.ToString("#0.00");
                    // Preferential is the sum of the four rounded reduction amounts. For example,
                    // activity 5, coupon 3, zero 0.5 and single 0 give "8.50".
                    item.Preferential = (item.ActivityAmount + item.CouponAmount + item.ZeroAmount + item.SingleAmount).ToString("#0.00");
                    // PayMoney is DiscountMoney minus Preferential. With the numbers above it is
                    // 90 - 8.50 = "81.50". It depends on Preferential already being set on the
                    // line before.
                    item.PayMoney = (decimal.Parse(item.DiscountMoney) - decimal.Parse(item.Preferential)).ToString("#0.00");

                    if (!string.IsNullOrWhiteSpace(item.CreateTime))
                    {
                        // CreateTime is stored as a 14-digit number string and is split into date
                        // and time parts by inserting separators left to right; each index
                        // accounts for the characters already inserted. For example,
                        // "12345678901234" becomes "1234-56-78 90:12:34".
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }


                    #region 支付明细
                    // Payments starts empty, so an order without payment records reports "" rather
                    // than null.
                    item.Payments = "";
                    // Payment records are loaded per report row, matched on order id, the same
                    // order type and the current company.
                    List<OrderPayment> selfPaymentRecordList = _OrderPaymentRepository.Get(m => m.OrderID == item.Id && m.OrderType == 10 && m.CompID == _WorkContext.CompID);
                    CustomPaymentTypeService customPaymentTypeService = new CustomPaymentTypeService(_WorkContext);
                    if (selfPaymentRecordList != null && selfPaymentRecordList.Count > 0)
                    {
                        List<string> paymentsList = new List<string>();
                        foreach (var p in selfPaymentRecordList)
                        {
                            // Zero or negative payment lines are skipped, so they never appear in
                            // the summary text.
                            if (p.PayAmount <= 0)
                            {
                                continue;
                            }
                            // Fixed codes map to built-in labels; the amount is placed inside the
                            // text passed to I18n.T with "zh_CN".
                            if (p.PaymentCode == "001")
                            {
                                paymentsList.Add(I18n.T("现金：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "002")
                            {
                                paymentsList.Add(I18n.T("余额：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "003")
                            {
                                paymentsList.Add(I18n.T("积分：" + p.PayAmount.ToString("#0.00") + "元", "zh_CN"));
                            }
                            else if (p.PaymentCode == "004")
                            {
                                paymentsList.Add(I18n.T("银行卡：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "010")
                            {
                                paymentsList.Add(I18n.T("微信：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "020")
                            {
                                paymentsList.Add(I18n.T("支付宝：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "200")
                            {
                                paymentsList.Add(I18n.T("数字人民币：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "300")
                            {
                                paymentsList.Add(I18n.T("一卡通：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else if (p.PaymentCode == "999")
                            {
                                paymentsList.Add(I18n.T("优惠券：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                            }
                            else
                            {
                                //查询自定义支付方式
                                PaymentTypeDto customPaymentType = customPaymentTypeService.AllPaymentList(false).Where(x => x.PaymentCode == p.PaymentCode).FirstOrDefault();
                                // A code with no built-in label is looked up first in
                                // AllPaymentList(false) and then in AllPaymentList(true). A code
                                // found in neither list is left out of the text.
                                if (customPaymentType != null && !string.IsNullOrEmpty(customPaymentType.PaymentCode))
                                {
                                    paymentsList.Add(I18n.T(customPaymentType.PaymentName + "：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                                }
                                else
                                {
                                    PaymentTypeDto customeryModifyCardType = customPaymentTypeService.AllPaymentList(true).Where(x => x.PaymentCode == p.PaymentCode).FirstOrDefault();
                                    if (customeryModifyCardType != null && !string.IsNullOrEmpty(customeryModifyCardType.PaymentCode))
                                    {
                                        paymentsList.Add(I18n.T(customeryModifyCardType.PaymentName + "：￥" + p.PayAmount.ToString("#0.00"), "zh_CN"));
                                    }
                                }
                            }
                        }
                        // The labelled amounts are joined with a full-width semicolon, such as
                        // "现金：￥10.00；微信：￥5.00".
                        item.Payments = paymentsList.Join("；");
                    }
                    #endregion
                }
            }
            // The result may be null if the helper returns null, and the formatting loop runs only
            // for a non-empty list.
            return result;
        }

        /// <summary>
        /// 获取油品销售汇总列表信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<OrderOilsReportDto> GetOilsSumInfo(OrderOilReportSearchDto inputDto)
        {
            // The filters are built the same way as in GetOilsReportList, so a given search
            // selects the same detail rows here without paging.
            StringBuilder sb = new StringBuilder();

            if (inputDto.STime > 0)
            {
                sb.AppendFormat(" AND o.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sb.AppendFormat(" AND o.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                sb.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%')", SqlSafe(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sb.AppendFormat(" AND o.BillCode='{0}' ", SqlSafe(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsClassID))
            {
                sb.AppendFormat(" AND i.OilsClassID='{0}' ", SqlSafe(inputDto.OilsClassID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsID))
            {
                sb.AppendFormat(" AND i.OilsID ='{0}' ", SqlSafe(inputDto.OilsID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsGunID))
            {
                sb.AppendFormat(" AND i.OilGunID ='{0}' ", SqlSafe(inputDto.OilsGunID));
            }
            if (!string.IsNullOrEmpty(inputDto.CustomerType))
            {
                if (inputDto.CustomerType.Equals("0"))
                {
                    sb.Append(" AND m.CardID<>'0000'");
                }
                else
                {
                    sb.Append(" AND m.CardID='0000'");
                }
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel))
            {
                sb.AppendFormat(" AND m.LevelID='{0}' ", SqlSafe(inputDto.MemLevel));
            }

            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sb.AppendFormat(" AND o.ShopId='{0}' ", SqlSafe(inputDto.ShopId));
                }
            }
            else
            {
                sb.AppendFormat(" AND o.ShopId='{0}' ", _WorkContext.ShopID);
            }

            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                sb.AppendFormat(" AND o.CreateUid='{0}' ", SqlSafe(inputDto.MasterId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PaymentCode))
            {
                sb.AppendFormat(" AND o.Id in (select OrderID from tbl_order_payment op where op.PaymentCode='{0}' and op.CompID={1}) ", SqlSafe(inputDto.PaymentCode), _WorkContext.CompID);
            }

            sb.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            // Only the amount columns and the quantity are selected, one row per order detail
            // line, and no ORDER BY or LIMIT is applied. An order with several oil lines therefore
            // repeats its order-level amounts on each row.
            string strSql = string.Format(@"SELECT o.TotalMoney,o.DiscountMoney,o.ActivityAmount,o.SingleAmount,o.ZeroAmount,o.CouponAmount,d.Number
FROM tbl_order_detail d
LEFT JOIN tbl_order_oils_detail i ON d.IndustryObjectID=i.Id and d.CompID=i.CompID 
LEFT JOIN tbl_order_log o ON d.OrderID=o.id and d.CompID=o.CompID 
LEFT JOIN tbl_member_card m ON o.MemID=m.Id and o.CompID=m.CompID 
LEFT JOIN tbl_user u ON u.Id=o.CreateUid and u.CompID=o.CompID 
LEFT JOIN tbl_shop s ON s.Id=o.ShopID and s.CompID=o.CompID  WHERE 1=1 AND o.IsResting=1 AND o.Status NOT IN(0,5,7) AND o.RevokeState=0  AND o.OrderType=10 {0} ; ", sb.ToString());

            // Get returns every matching row with no total count.
            List<OrderOilsReportDto> result = _GarvetraDapperHelper.Instance.Get<OrderOilsReportDto>(strSql);
            if (result != null && result.Count > 0)
            {
                foreach (var item in result)
                {
                    // DiscountMoney is also normalized here, so the decimal.Parse of it below
                    // reads a "#0.00" string.
                    item.TotalMoney = Convert.ToDecimal(item.TotalMoney).ToString("#0.00");
                    item.DiscountMoney = Convert.ToDecimal(item.DiscountMoney).ToString("#0.00");
                    item.ActivityAmount = decimal.Parse(item.ActivityAmount.ToString("#0.00"));
                    item.CouponAmount = decimal.Parse(item.CouponAmount.ToString("#0.00"));
                    item.ZeroAmount = decimal.Parse(item.ZeroAmount.ToString("#0.00"));
                    item.SingleAmount = decimal.Parse(item.SingleAmount.ToString("#0.00"));
                    // Rebate, preferential and pay amounts follow the same arithmetic as the paged
                    // list. For example, total 100, discounted 90 and reductions of 8.50 give a
                    // rebate of "10.00" and pay of "81.50".
                    decimal rebateMoney = Convert.ToDecimal(item.TotalMoney) - Convert.ToDecimal(item.DiscountMoney);
                    item.RebateMoney = rebateMoney.ToString("#0.00");
                    item.Preferential = (item.ActivityAmount + item.CouponAmount + item.ZeroAmount + item.SingleAmount).ToString("#0.00");
                    item.PayMoney = (decimal.Parse(item.DiscountMoney) - decimal.Parse(item.Preferential)).ToString("#0.00");
                }
            }
            return result;
        }

        /// <summary>
        /// 创建导出油品销售报表任务
        /// </summary>
        /// <param name="inputDto">参数</param>
        /// <param name="date">表列头信息</param>
        /// <returns></returns>
        public ToResultJson ExportOilsReportList_Plan(OrderOilReportSearchDto inputDto, string date)
        {

            #region sql
            // The condition block repeats the paged list's filters so that an export covers the
            // same rows the user sees, across all pages.
            StringBuilder sb = new StringBuilder();

            if (inputDto.STime > 0)
            {
                sb.AppendFormat(" AND o.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sb.AppendFormat(" AND o.CreateTime<='{0}' ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                sb.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%')", SqlSafe(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sb.AppendFormat(" AND o.BillCode='{0}' ", SqlSafe(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsClassID))
            {
                sb.AppendFormat(" AND i.OilsClassID='{0}' ", SqlSafe(inputDto.OilsClassID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsID))
            {
                sb.AppendFormat(" AND i.OilsID ='{0}' ", SqlSafe(inputDto.OilsID));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.OilsGunID))
            {
                sb.AppendFormat(" AND i.OilGunID ='{0}' ", SqlSafe(inputDto.OilsGunID));
            }
            if (!string.IsNullOrEmpty(inputDto.CustomerType))
            {
                if (inputDto.CustomerType.Equals("0"))
                {
                    sb.Append(" AND m.CardID<>'0000'");
                }
                else
                {
                    sb.Append(" AND m.CardID='0000'");
                }
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MemLevel))
            {
                sb.AppendFormat(" AND m.LevelID='{0}' ", SqlSafe(inputDto.MemLevel));
            }

            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sb.AppendFormat(" AND o.ShopId='{0}' ", SqlSafe(inputDto.ShopId));
                }
            }
            else
            {
                sb.AppendFormat(" AND o.ShopId='{0}' ", _WorkContext.ShopID);
            }

            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                sb.AppendFormat(" AND o.CreateUid='{0}' ", SqlSafe(inputDto.MasterId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.PaymentCode))
            {
                sb.AppendFormat(" AND o.Id in (select OrderID from tbl_order_payment op where op.PaymentCode='{0}' and op.CompID={1}) ", SqlSafe(inputDto.PaymentCode), _WorkContext.CompID);
            }

            sb.AppendFormat(" AND d.CompID='{0}' ", _WorkContext.CompID);

            // Only the ordering is kept, with no LIMIT, so the stored query returns every matching
            // row newest first.
            string fianlLimit = string.Format(@" ORDER BY o.CreateTime desc " + " ");
            // This select omits MemDelStatus and joins every table on d.CompID. Because the WHERE
            // clause requires o to exist, those joins match the same company as the paged query.
            string strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS o.Id,o.BillCode,m.CardID,m.CardName,i.OilsClassName,i.GoodsName,d.DiscountPrice,d.Number,u.UserName,s.ShopName,o.CreateTime,o.PlateNumber,i.OilGunNum,o.DiscountMoney,o.TotalMoney,o.ActivityAmount,o.CouponAmount,o.ZeroAmount,o.SingleAmount
FROM tbl_order_detail d
LEFT JOIN tbl_order_oils_detail i ON d.IndustryObjectID=i.Id and i.CompID=d.CompID
LEFT JOIN tbl_order_log o ON d.OrderID=o.id and o.CompID=d.CompID
LEFT JOIN tbl_member_card m ON o.MemID=m.Id and m.CompID=d.CompID
LEFT JOIN tbl_user u ON u.Id=o.CreateUid and u.CompID=d.CompID
LEFT JOIN tbl_shop s ON s.Id=o.ShopID and s.CompID=d.CompID WHERE 1=1 AND o.IsResting=1 AND o.Status NOT IN(0,5,7) AND o.RevokeState=0  AND o.OrderType=10 {0} {1}; ", sb.ToString(), fianlLimit);
            #endregion

            #region 新建任务
            // The SQL text goes into MainCloumns and the column header data from the date
            // parameter goes into ChildCloumns. The task is created as an export in the waiting
            // state, and the query is not run here.
            var taskLog = new DoTaskLogService(_WorkContext);
            var createTaskLogResult = taskLog.Add(new DoTaskLog()
            {
                MainCloumns = strSql,
                ChildCloumns = date,
                TaskType = (int)DoTaskTypeEnum.导出,
                TaskState = (int)TaskStateEnum.待执行,
                TaskName = TaskReportTypeEnum.油品销售报表.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.油品销售报表
            });

            #endregion
            // The caller receives whatever DoTaskLogService.Add reports about creating the task.
            return createTaskLogResult;
        }

        #endregion

        #region 油品赠送报表
        /// <summary>
        /// 油品赠送报表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行数</param>
        /// <param name="total">总数</param>
        /// <param name="inputDto">搜索信息</param>
        /// <returns></returns>
        public List<OilGiveawayLogReportDto> GetOilGiveawayLogReportPageList(int page, int rows, out int total, OilGiveawayLogSearchDto inputDto)
        {
            // The out total defaults to 0, and GetPaged replaces it with the FOUND_ROWS count.
            total = 0;
            StringBuilder sb = new StringBuilder();

            // Unlike the sales reports, the giveaway time bounds are written unquoted against
            // gg.CreateTime, and a value of 0 again means no bound.
            if (inputDto.STime > 0)
            {
                sb.AppendFormat(" AND gg.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sb.AppendFormat(" AND gg.CreateTime<={0} ", inputDto.ETime);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // The member search matches card number, mobile, OutCardID or plate number
                // exactly, or any part of the card holder's name.
                sb.AppendFormat(" AND (mc.CardID='{0}' OR mc.Mobile='{0}' OR mc.OutCardID='{0}' OR mc.PlateNumber='{0}' OR mc.CardName LIKE '%{0}%')", SqlSafe(inputDto.CardId));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sb.AppendFormat(" AND gg.BillCode='{0}' ", SqlSafe(inputDto.BillCode));
            }
            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                sb.AppendFormat(" AND (gg.GoodsCode='{0}' OR gg.GoodsName LIKE '%{0}%')", SqlSafe(inputDto.GoodsCode));
            }
            // GoodsType filters only when positive; the select below turns 1 and 2 into labels and
            // any other value into '其他'.
            if (inputDto.GoodsType > 0)
            {
                sb.AppendFormat(" AND gg.GoodsType={0}", inputDto.GoodsType);

            }


            // Shop scoping follows the sales reports: the main shop may pick a shop or none, and
            // any other shop is limited to its own ShopID.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sb.AppendFormat(" AND gg.ShopId='{0}' ", SqlSafe(inputDto.ShopId));
                }
            }
            else
            {
                sb.AppendFormat(" AND gg.ShopId='{0}' ", _WorkContext.ShopID);
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                sb.AppendFormat(" AND gg.CreateUid='{0}' ", SqlSafe(inputDto.MasterId));
            }
            #region sql
            // Paging uses the same offset rule, so page 2 with 10 rows gives LIMIT 10, 10.
            string strLimit = string.Format(" ORDER BY gg.CreateTime desc " +
                    " LIMIT {0}, {1} " +
                    " ", page == 0 ? 0 : (page - 1) * rows, rows);
            // The company filter sits directly in the WHERE clause before the optional conditions.
            // The member join is a LEFT JOIN, so giveaways without a matching card still appear,
            // with empty card fields.
            string strSql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS gg.BillCode,mc.CardID,mc.CardName,gg.GoodsCode,gg.GoodsName,gg.ShopID,gg.CreateUid,CASE WHEN gg.GoodsType = 1 THEN '普通商品' WHEN gg.GoodsType = 2 THEN '服务商品' ELSE '其他' END as  GoodsType,gg.GiveawayNum,gg.CreateTime
from tbl_goods_giveaway_log gg LEFT JOIN tbl_member_card mc on gg.CompID=mc.CompID and gg.MemID=mc.Id 
 where gg.CompID={0} {1} {2}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, sb.ToString(), strLimit);
            #endregion
            // This query runs on a new repository opened with the context's read connection string
            // rather than the shared Dapper helper.
            var result = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<OilGiveawayLogReportDto>(strSql, out total);
            // A null or empty result returns a new empty list, so callers never receive null and
            // the shop and user lookups are skipped.
            if (result?.Any() != true)
            {
                return new List<OilGiveawayLogReportDto>();
            }
            // The shop and user lists are loaded once and matched in memory for every row, which
            // avoids extra joins in the SQL.
            var shops = new ShopInfoService(_WorkContext).BaseList();
            var users = new MasterService(_WorkContext).BaseList("");
            // Each row gets the ShopName and UserName of the first match by id, or an empty string
            // when the shop or user is not in the list.
            result.ForEach(p =>
            {
                var entity = shops.FirstOrDefault(o => o.Id == p.ShopID);
                p.ShopName = entity != null ? entity.ShopName : "";
                var secEntity = users.FirstOrDefault(o => o.Id == p.CreateUid);
                p.UserName = secEntity != null ? secEntity.UserName : "";
            });

            // The list holds at most rows items and is ordered newest first, as set by the SQL.
            return result;
        }

        #endregion
    }
}
