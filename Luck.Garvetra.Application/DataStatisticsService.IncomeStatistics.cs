/*
 * Computes income-side figures for the statistics service over an inclusive CreateTime window from
 * _ST to _ET. The queries here filter on the current company from _WorkContext and can be narrowed
 * by shop and by creating user. Each query method collects predicate expressions, hands them to a
 * repository, and sums or groups the rows it gets back. The performance method also adds group-buy
 * voucher income read through a raw SQL query. Payment-code names come from the dictionary built
 * by GetPaymentsDic, which callers pass into the income methods, and ConsumeAndReturnToUnion
 * merges two ConsumeDetail lists into per-code sales, refund and net totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using System.Linq.Expressions;
using System.Text;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Server.DTO;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {
        /// <summary>
        /// 消费和退款合并
        /// </summary>
        /// <param name="listOne"></param>
        /// <param name="listTwo"></param>
        /// <returns></returns>
        private List<ConsumeAndReturnDetail> ConsumeAndReturnToUnion(List<ConsumeDetail> listOne, List<ConsumeDetail> listTwo)
        {
            // Null inputs are treated as empty lists, so with both null the result is an empty
            // list rather than an exception.
            if (listOne == null)
            {
                listOne = new List<ConsumeDetail>();
            }
            if (listTwo == null)
            {
                listTwo = new List<ConsumeDetail>();
            }
            // The items of listTwo are appended to listOne itself, so a non-null list passed as
            // listOne is changed for the caller as well.
            listOne.AddRange(listTwo);
            // Rows are grouped by the code and name pair; positive amounts sum into sales, zero or
            // negative ones into refund, and amount is the net. Example: for one code with 100, 50
            // and -30, sales is 150, refund is -30 and amount is 120.
            return listOne.GroupBy(p => new { p.code, p.name }).Select(p => new ConsumeAndReturnDetail()
            {
                code = p.Key.code,
                name = p.Key.name,
                sales = p.Where(o => o.amount > 0).Sum(o => o.amount),
                refund = p.Where(o => o.amount <= 0).Sum(o => o.amount),
                amount = p.Sum(o => o.amount)
            }).ToList();
        }
        /// <summary>
        /// 获取积分兑换的总金额
        /// </summary>
        /// <param name="_ST"></param>
        /// <param name="_ET"></param>
        /// <param name="shopId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private decimal GetRedeemTotalPointByDate(Int64 _ST, Int64 _ET, string shopId, string userId)
        {
            // Stays 0 when no order matches, so an empty window yields zero rather than an error.
            decimal res = 0;
            // The list collects the filters handed to the repository; the shop and user filters
            // are added only for non-empty arguments, so null or empty means no narrowing.
            List<Expression<Func<OrderLog, bool>>> exps = new List<Expression<Func<OrderLog, bool>>>();
            exps.Add(p => p.CompID == _WorkContext.CompID && p.RevokeState == 0);
            //截止时间
            exps.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            //单子消费类型 ：6积分兑换积分
            //单子消费类型 ：8积分兑换优惠券
            exps.Add(p => p.OrderType == 6 || p.OrderType == 8);
            if (!string.IsNullOrEmpty(shopId))
            {
                exps.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                exps.Add(p => p.CreateUid == userId);
            }
            var orders = _OrderLogRepository.Get(exps);
            if (orders.Any())
            {
                // The result is the sum of DiscountMoney over the matching orders, not a count of
                // points.
                res = orders.Sum(p => p.DiscountMoney);
            }
            return res;
        }
        /// <summary>
        /// 获取提现的总金额
        /// </summary>
        /// <param name="_ST"></param>
        /// <param name="_ET"></param>
        /// <param name="shopId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private decimal GetWithdrawalCashTotalAmountByDate(Int64 _ST, Int64 _ET, string shopId, string userId)
        {
            decimal res = 0;
            // Mirrors the redeem total with the same company, window, shop and user filters, but
            // over withdrawal orders and summing DeductQuota; 0 when nothing matches.
            List<Expression<Func<WithdrawalOrder, bool>>> exps = new List<Expression<Func<WithdrawalOrder, bool>>>();
            exps.Add(p => p.CompID == _WorkContext.CompID);
            //截止时间
            exps.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            //支付记录类型;0余额支付 1佣金提现 
            exps.Add(p => p.OrderType == 1);
            if (!string.IsNullOrEmpty(shopId))
            {
                exps.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                exps.Add(p => p.CreateUid == userId);
            }
            var orders = _WithdrawalOrderRepository.Get(exps);
            if (orders.Any())
            {
                res = orders.Sum(p => p.DeductQuota);
            }
            return res;
        }
        /// <summary>
        /// Builds the performance income for the window: payment rows grouped by PaymentCode, plus
        /// group-buy voucher income added both to the total and as extra detail rows. payments maps
        /// a payment code to its display name.
        /// </summary>
        private DailyTotalInComeStatisticsDto GetPerformanceTotalInComeByDate(Int64 _ST, Int64 _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            DailyTotalInComeStatisticsDto totalInComeRes = new DailyTotalInComeStatisticsDto();
            List<Expression<Func<OrderPayment, bool>>> exps = new List<Expression<Func<OrderPayment, bool>>>();
            exps.Add(p => p.CompID == _WorkContext.CompID);
            //截止时间
            exps.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            // Payments with any of these six codes are left out of the income;
            // GetUserShiftTotalInComeByDate excludes the same codes except "011".
            exps.Add(p => p.PaymentCode != "002" && p.PaymentCode != "003" && p.PaymentCode != "006" && p.PaymentCode != "007" && p.PaymentCode != "008" && p.PaymentCode != "011");
            // With only a shop given, payments are attributed through that shop's staff, matching
            // CreateUid against their ids; only a shop with no staff falls back to ShopID. When
            // userId is given, the shop argument is ignored and only the user filter applies.
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                string[] shopMasterIds = (from p in new MasterService(_WorkContext).GetAll(true)
                                          where p.ShopID == shopId
                                          select p.Id).ToArray();
                if (shopMasterIds.Count() > 0)
                {
                    exps.Add(p => shopMasterIds.Contains(p.CreateUid));
                }
                else
                {
                    exps.Add(p => p.ShopID == shopId);
                }
            }
            if (!string.IsNullOrEmpty(userId))
            {
                exps.Add(p => p.CreateUid == userId);
            }
            var orders = _OrderPaymentRepository.Get(exps);
            if (orders.Any())
            {
                // TotalInCome and TotalInComeDetail are set only when payments exist; otherwise
                // they keep the DTO defaults, which is why the voucher section checks the detail
                // list for null.
                totalInComeRes.TotalInCome = orders.Sum(p => p.PayAmount);
                // One detail row per PaymentCode; a code missing from payments gets an empty name
                // instead of a lookup failure.
                totalInComeRes.TotalInComeDetail = orders.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail()
                {
                    code = p.Key,
                    name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                    amount = p.Sum(o => o.PayAmount),
                }).ToList();
            }

            #region 组合业务-卡券用户返回收款信息
            // Voucher rows with check_status=0 in the same company and inclusive window are read
            // by raw SQL, and the shop and user narrowing below follows the same rules as the
            // payment query.
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("select * from tbl_group_buy_vouchers_detail where check_status=0 and compId='{0}' and create_time>={1} and create_time<={2}", _WorkContext.CompID, _ST, _ET);
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                string[] shopMasterIds = (from p in new MasterService(_WorkContext).GetAll(true)
                                          where p.ShopID == shopId
                                          select p.Id).ToArray();
                if (shopMasterIds.Count() > 0)
                {
                    string ids = string.Empty;
                    // Empty staff ids are skipped and each remaining id is escaped and quoted,
                    // giving text such as 'a','b', whose trailing comma the Substring then
                    // removes.
                    foreach (var id in shopMasterIds)
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            ids += "'" + EscapeSqlValue(id) + "',";
                        }
                    }
                    ids = ids.Substring(0, ids.Length - 1);
                    builder.AppendFormat(" and create_uid in ({0})", ids);
                }
                else
                {
                    builder.AppendFormat(" and shop_id='{0}'", EscapeSqlValue(shopId));
                }
            }
            if (!string.IsNullOrEmpty(userId))
            {
                builder.AppendFormat(" and create_uid='{0}'", EscapeSqlValue(userId));
            }
            var vouchers = _GarvetraDapperHelper.Instance.Get<GroupBuyVouchersDetail>(builder.ToString());
            if (vouchers != null && vouchers.Any())
            {
                // All voucher income is added to the total, whatever its auth_plat value.
                totalInComeRes.TotalInCome += vouchers.Sum(p => p.coupon_income);
                if (totalInComeRes.TotalInComeDetail == null)
                {
                    totalInComeRes.TotalInComeDetail = new List<ConsumeDetail>();
                }
                // auth_plat values 1, 4 and 6 are folded into one detail row with code "1", and
                // value 3 gets a row with code "3". Rows with other values count toward
                // TotalInCome but appear in no detail row, so the detail amounts can then sum to
                // less than the total.
                var meiTuanVoucher = vouchers.Where(p => p.auth_plat == 1 || p.auth_plat == 4 || p.auth_plat == 6).ToList();
                if (meiTuanVoucher != null && meiTuanVoucher.Any())
                {
                    ConsumeDetail detail = new ConsumeDetail
                    {
                        code = "1",
                        name = "美团券收入",
                        amount = meiTuanVoucher.Sum(p => p.coupon_income)
                    };
                    totalInComeRes.TotalInComeDetail.Add(detail);
                }
                var douYinVouchers = vouchers.Where(p => p.auth_plat == 3).ToList();
                if (douYinVouchers != null && douYinVouchers.Any())
                {
                    ConsumeDetail detail = new ConsumeDetail
                    {
                        code = "3",
                        name = "抖音券收入",
                        amount = douYinVouchers.Sum(p => p.coupon_income)
                    };
                    totalInComeRes.TotalInComeDetail.Add(detail);
                }
            }
            #endregion
            return totalInComeRes;
        }
        /// <summary>
        /// Same payment grouping as the performance method, but order type 7 is excluded, the
        /// excluded codes omit "011", the shop filter matches ShopID directly instead of going
        /// through shop staff, and no voucher income is added.
        /// </summary>
        private DailyTotalInComeStatisticsDto GetUserShiftTotalInComeByDate(Int64 _ST, Int64 _ET, string shopId, string userId, Dictionary<string, string> payments)
        {
            DailyTotalInComeStatisticsDto totalInComeRes = new DailyTotalInComeStatisticsDto();
            List<Expression<Func<OrderPayment, bool>>> exps = new List<Expression<Func<OrderPayment, bool>>>();
            exps.Add(p => p.CompID == _WorkContext.CompID);
            //截止时间
            exps.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            //单子消费类型 ：7卡券核销
            exps.Add(p => p.OrderType != 7);
            exps.Add(p => p.PaymentCode != "002" && p.PaymentCode != "003" && p.PaymentCode != "006" && p.PaymentCode != "007" && p.PaymentCode != "008");
            if (!string.IsNullOrEmpty(shopId))
            {
                exps.Add(p => p.ShopID == shopId);
            }
            if (!string.IsNullOrEmpty(userId))
            {
                exps.Add(p => p.CreateUid == userId);
            }
            var orders = _OrderPaymentRepository.Get(exps);
            if (orders.Any())
            {
                totalInComeRes.TotalInCome = orders.Sum(p => p.PayAmount);
                totalInComeRes.TotalInComeDetail = orders.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail()
                {
                    code = p.Key,
                    name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                    amount = p.Sum(o => o.PayAmount),
                }).ToList();
            }
            return totalInComeRes;
        }
        /// <summary>
        /// 获取支付方式
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetPaymentsDic()
        {
            //获取支付方式
            var paymentList = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            // ToDictionary throws if two payment types share a PaymentCode; these keys are what
            // the income methods use to name grouped codes.
            return paymentList.ToDictionary(p => p.PaymentCode, p => p.PaymentName);
        }
        /// <summary>
        /// 获取退款数据
        /// </summary>
        /// <param name="_ST"></param>
        /// <param name="_ET"></param>
        /// <param name="shopId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private List<OrderPayment> GetRefundPayMent(Int64 _ST, Int64 _ET, string shopId, string userId)
        {
            // Only rows with OrderStatus 1 in the company and inclusive window are fetched;
            // AsEnumerable makes the shop and user narrowing below run in memory on those rows.
            var paymentList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderStatus == 1 && p.CreateTime >= _ST && p.CreateTime <= _ET).AsEnumerable();
            // Refunds are narrowed by shop staff when the shop has staff; with no staff they
            // fall back to the ShopID filter.
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                string[] shopMasterIds = (from p in (new MasterService(_WorkContext)).GetAll(true)
                                          where p.ShopID == shopId
                                          select p.Id).ToArray();
                if (shopMasterIds.Count() > 0)
                {
                    paymentList = paymentList.Where(p => shopMasterIds.Contains(p.CreateUid));
                }
                else
                {
                    paymentList = paymentList.Where(p => p.ShopID == shopId);
                }
            }
            // With a userId the shop branch above is skipped, so only rows created by that user
            // remain.
            if (!string.IsNullOrEmpty(userId))
            {
                paymentList = paymentList.Where(p => p.CreateUid == userId);
            }
            // ToList materializes the filtered rows so the caller receives a fixed list.
            return paymentList.ToList();
        }
    }
}
