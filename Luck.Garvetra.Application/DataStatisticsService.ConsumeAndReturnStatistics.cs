/*
 * Builds daily consumption and return figures for one company over an inclusive CreateTime range,
 * optionally narrowed to one shop and one operator. Consumption figures come from raw SQL run
 * through the Dapper helper: an aggregate over resting order logs, a per-payment-code sum, and
 * group-buy voucher totals for two platforms appended as extra rows. Returns have a
 * repository-based version and an SQL version; both filter payments by status and order type and
 * map payment codes to display names through the supplied dictionary. searchType selects the
 * order-type rule: 1 keeps only rejected orders, 2 adds Rejected to the default exclusions, and
 * any other value applies the default exclusions. ConsumeToUnion merges two detail lists by code
 * and name, and EscapeSqlValue prepares strings that are spliced into SQL literals.
 */
using Luck.Garvetra.Domain;
using Luck.Common.Utility;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Garvetra.Data;
using Luck.Garvetra.Core;
using Luck.Common.Core;
using Dapper;
using System.Text;
namespace Luck.Garvetra.Application
{
    public partial class DataStatisticsService : ServiceBase
    {
        /// <summary>
        /// Totals order activity for the range in three steps: an aggregate query fills counts and
        /// amounts, a second query sums payments by code, and for searchType 0 or 2 voucher income
        /// rows are appended. shopId and userId narrow every query when they are non-empty. When
        /// the aggregate query yields no row, the counts and amounts in the returned DTO keep their
        /// defaults.
        /// </summary>
        private DailyConsumeStatisticsDto GetNewDailyConsumeStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments, int searchType = 0)
        {
            DailyConsumeStatisticsDto returnModel = new DailyConsumeStatisticsDto();
            #region 会员充值时的已消费金额
            // The Id of the company's card whose CardID is "0000" is placed into the aggregate SQL
            // below. Orders whose MemID equals it count toward SankeConsumeNum, and every other
            // non-revoked order is grouped by its own MemID.
            MemCard memCard = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            #endregion

            //准备订单查询语句
            StringBuilder sbWhere = new StringBuilder();
            // sbWhere is shared by the aggregate query and the payment subquery, so both see the
            // same order-type, shop and operator conditions. Each clause starts with " and "
            // because it is appended after existing WHERE conditions.
            if (searchType == 1) {
                sbWhere.AppendFormat(" and a.OrderType={0}",(int)VpOrderType.Rejected);
            }
            else if (searchType == 2) {
                sbWhere.AppendFormat(" and a.OrderType!={0} and a.OrderType!={1} and a.OrderType!={2} and a.OrderType!={3} and a.OrderType!={4} ", (int)VpOrderType.WeChatRefund, (int)VpOrderType.Refund, (int)VpOrderType.Transfer,
                    (int)VpOrderType.CashingWriteOff, (int)VpOrderType.Rejected);
            } else
            { sbWhere.AppendFormat(" and OrderType!={0} and OrderType!={1} and OrderType!={2} and OrderType!={3} ", (int)VpOrderType.WeChatRefund, (int)VpOrderType.Refund,
                (int)VpOrderType.Transfer, (int)VpOrderType.CashingWriteOff);
            }
          

            // The values are escaped and wrapped in single quotes because they are spliced into
            // the SQL text rather than bound as parameters.
            if (!string.IsNullOrEmpty(shopId))
            {
                sbWhere.AppendFormat(" and a.ShopID='{0}'", EscapeSqlValue(shopId));
            }

            if (!string.IsNullOrEmpty(userId))
            {  
                sbWhere.AppendFormat(" and a.CreateUid='{0}'", EscapeSqlValue(userId));
            }



            #region 会员创造累计金额
            string CardSql = string.Empty;
            // The inner query groups resting orders by MemberConsumeMemID, which is the MemID for
            // non-revoked orders of other members and '0' otherwise; the outer query sums the
            // groups. Counting the groups whose key is not '0' gives the number of distinct
            // members. For example, non-revoked orders from members A, A and B, plus card-0000 or
            // revoked orders, yield MemberConsumeNum 2. Preferential amounts include only
            // non-revoked orders without a SourceBillCode, and all of them except ZeroAmount also
            // skip OrderType 3. ConsumeTotalAmount is DiscountMoney minus the four preferential
            // columns, taken over every order in the range.
            CardSql = string.Format(
                       @"select SUM(tbl.ConsumeCount) as ConsumeCount,
                                              SUM(tbl.PostageTotalAmount) as PostageTotalAmount,
                                              SUM(tbl.ConsumeTotalAmount) as ConsumeTotalAmount,
                                              SUM(tbl.ActivityAmount) as ActivityAmount,
                                              SUM(tbl.SingleAmount) as SingleAmount,
                                              SUM(tbl.ZeroAmount) as ZeroAmount,
                                              SUM(tbl.CouponAmount) as CouponAmount,
                                              SUM(tbl.DiscountAmount) as DiscountAmount,
                                              SUM(tbl.SankeConsumeNum) as SankeConsumeNum,
                                              Sum(IF(tbl.MemberConsumeMemID='0',0,1)) as MemberConsumeNum
                                              from (select count(a.Id) as ConsumeCount,
                                              SUM(a.Postage) as PostageTotalAmount,
                                              SUM(a.DiscountMoney-a.ActivityAmount-a.SingleAmount-a.ZeroAmount-a.CouponAmount) as ConsumeTotalAmount,
                                              Sum(IF((a.SourceBillCode is  null or a.SourceBillCode ='') and OrderType<>3 and RevokeState=0,a.ActivityAmount,0)) as ActivityAmount,
                                              Sum(IF((a.SourceBillCode is  null or a.SourceBillCode ='') and OrderType<>3 and RevokeState=0,a.SingleAmount,0)) as SingleAmount,
                                              Sum(IF((a.SourceBillCode is  null or a.SourceBillCode ='') and RevokeState=0,a.ZeroAmount,0)) as ZeroAmount,
                                              Sum(IF((a.SourceBillCode is  null or a.SourceBillCode ='') and OrderType<>3 and RevokeState=0,a.CouponAmount,0)) as CouponAmount,
                                              Sum(IF((a.SourceBillCode is  null or a.SourceBillCode ='') and OrderType<>3 and RevokeState=0,(a.TotalMoney-a.DiscountMoney),0)) as DiscountAmount,
                                              SUM(IF(RevokeState=0 and MemID='{0}',1,0)) as SankeConsumeNum,
                                              Count(IF(RevokeState=0 and MemID<>'{0}',1,0)) as MemberConsumeNum,
                                              IF(RevokeState=0 and MemID<>'{0}',MemID,'0') as MemberConsumeMemID
                                              from tbl_order_log a
                                              where a.CompID={1} and a.IsResting=1
                                              and a.CreateTime>={2} and a.CreateTime<={3} {4} 
                                              group by MemberConsumeMemID) as tbl;", memCard.Id,_WorkContext.CompID, _ST, _ET, sbWhere.ToString());

            NewDailyConsumeStatisticsDto cardModel = _GarvetraDapperHelper.Instance.Single<NewDailyConsumeStatisticsDto>(CardSql);
            // Only a non-null row is copied into returnModel, and its five preferential amounts
            // are regrouped under PreferentialDetail.
            if (cardModel != null)
            {
                returnModel.ConsumeCount = cardModel.ConsumeCount;
                returnModel.PostageTotalAmount = cardModel.PostageTotalAmount;
                returnModel.PreferentialDetail = new PreferentialData() {
                    ActivityAmount= cardModel.ActivityAmount,
                    SingleAmount= cardModel.SingleAmount,
                    ZeroAmount= cardModel.ZeroAmount,
                    CouponAmount= cardModel.CouponAmount,
                    DiscountAmount= cardModel.DiscountAmount,
                };
                returnModel.ConsumeTotalAmount = cardModel.ConsumeTotalAmount;
                returnModel.SankeConsumeNum = cardModel.SankeConsumeNum;
                returnModel.MemberConsumeNum = cardModel.MemberConsumeNum;
            }
            #endregion

            #region 支付方式明细
            //统计不同支付方式的消费合计
            //返回[{code:000,amount:0000}]
            string PaySql = string.Format(@"SELECT
	                                              p.PaymentCode as code,SUM(p.PayAmount) as amount	 
                                                  FROM
	                                              tbl_order_payment p
	                                              where p.CompID={0}
	                                              and p.OrderStatus=0 
                                                  and p.OrderID in (
	                                              select a.Id from tbl_order_log a where a.CompID={0} and a.CreateTime>={1} 
                                                  and a.CreateTime<={2} and a.IsResting=1 {3})
	                                              group by p.PaymentCode", _WorkContext.CompID, _ST, _ET, sbWhere.ToString());

            #endregion

            // PaySql sums the amounts of payments with OrderStatus 0 per PaymentCode, limited to
            // orders chosen by the same range and sbWhere filter as the aggregate query. For
            // example, two orders paying 30 and 20 under one code give a single row for that code
            // with amount 50.
            List<ConsumeDetail> consumeDetail = _GarvetraDapperHelper.Instance.Get<ConsumeDetail>(PaySql);

            // Each row is rebuilt with a display name from payments; a code missing from the
            // dictionary gets an empty name instead of causing a lookup failure.
            returnModel.ConsumeDetail = consumeDetail.Select(p => new ConsumeDetail
            {
                code = p.code,
                name = payments.Keys.Contains(p.code) ? payments[p.code] : "",
                amount = p.amount,
            }).ToList();

            #region 新增统计前端美团券消费信息
            // Voucher income is added only when rejected-only orders were not requested. The
            // voucher query filters on the voucher's own create_time, create_uid and shop_id, not
            // on the order's fields. It keeps only check_status 0 vouchers that are tied to an
            // order of the same company.
            if (searchType == 0 || searchType == 2)
            {
                string sql = $"SELECT p.* FROM tbl_group_buy_vouchers_detail p INNER JOIN tbl_order_log d " +
                             $"ON d.Id = p.order_id WHERE d.CompID={_WorkContext.CompID} and p.check_status=0 and p.compId='{_WorkContext.CompID}' and p.order_id != '' and p.order_id is not null and p.create_time >= {_ST} and p.create_time <={_ET} {(string.IsNullOrWhiteSpace(userId) ? "" : "and p.create_uid ='" + EscapeSqlValue(userId) + "'")} {(string.IsNullOrWhiteSpace(shopId) ? "" : "and p.shop_id ='" + EscapeSqlValue(shopId) + "'")}";
                var voucherList = _GarvetraDapperHelper.Instance.Get<GroupBuyVouchersDetail>(sql);
                if (voucherList != null && voucherList.Any())
                {
                    if (returnModel.ConsumeDetail == null)
                    {
                        returnModel.ConsumeDetail = new List<ConsumeDetail>();
                    }

                    #region 美团平台
                    // The three Meituan platform values are summed into one row with code "1", and
                    // Douyin vouchers get code "3". These rows are appended beside the payment
                    // rows and are not merged with any payment row that has the same code.
                    List<GroupBuyVouchersDetail> listMeituan = voucherList.Where(p => p.auth_plat == (int)GroupBuySonPlatForm.Meituan || p.auth_plat == (int)GroupBuySonPlatForm.MeituanShop || p.auth_plat == (int)GroupBuySonPlatForm.Meituancoupon).ToList();
                    if (listMeituan != null && listMeituan.Any())
                    {
                        ConsumeDetail meituan = new ConsumeDetail()
                        {
                            code = "1",
                            name = "美团券核销总额",
                            amount = listMeituan.Sum(p => p.coupon_income),
                        };
                        returnModel.ConsumeDetail.Add(meituan);
                    }
                    #endregion

                    #region 抖音平台
                    List<GroupBuyVouchersDetail> listDouyin = voucherList.Where(p => p.auth_plat == (int)GroupBuySonPlatForm.Douyin).ToList();
                    if (listDouyin != null && listDouyin.Any())
                    {
                        ConsumeDetail douyin = new ConsumeDetail()
                        {
                            code = "3",
                            name = "抖音券核销总额",
                            amount = listDouyin.Sum(p => p.coupon_income),
                        };
                        returnModel.ConsumeDetail.Add(douyin);
                    }
                    #endregion
                }
            }
            #endregion

            return returnModel;
        }

        /// <summary>
        /// Counts revoked resting orders in the range using the same order-type, shop and operator
        /// rules as the SQL in GetNewDailyConsumeStatisticsByDate, but expressed as a list of
        /// expressions for the repository. The repository returns the full OrderLog list and the
        /// count is taken in memory; a null or empty result gives 0.
        /// </summary>
        private int GetDailyConsumeReturnStatisticsByDateCount(long _ST, long _ET, string shopId, string userId, int searchType = 0)
        {
            int returnCount = 0;

            List<Expression<Func<OrderLog, bool>>> whereList = new List<Expression<Func<OrderLog, bool>>>();
            whereList.Add(p => p.CompID == _WorkContext.CompID);
            // Only orders with RevokeState 1 are counted here. The consume aggregate, by contrast,
            // reads both revoked and non-revoked orders and checks RevokeState column by column.
            whereList.Add(p => p.IsResting == 1 && p.RevokeState == 1);

            if (searchType == 1)
            {
                whereList.Add(p => p.OrderType == (int)VpOrderType.Rejected);
            }
            else if (searchType == 2)
            {
                whereList.Add(p => p.OrderType != (int)VpOrderType.WeChatRefund && p.OrderType != (int)VpOrderType.Refund && p.OrderType != (int)VpOrderType.Transfer &&
                p.OrderType != (int)VpOrderType.CashingWriteOff && p.OrderType != (int)VpOrderType.Rejected);
            }
            else
            {
                whereList.Add(p => p.OrderType != (int)VpOrderType.WeChatRefund && p.OrderType != (int)VpOrderType.Refund &&
                p.OrderType != (int)VpOrderType.Transfer && p.OrderType != (int)VpOrderType.CashingWriteOff);
            }

            // Both CreateTime bounds are inclusive, matching the SQL queries.
            whereList.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            if (!string.IsNullOrEmpty(shopId))
            {
                whereList.Add(p => p.ShopID == shopId);
            }

            if (!string.IsNullOrEmpty(userId))
            {
                whereList.Add(p => p.CreateUid == userId);
            }

            List<OrderLog> orderLogs = _OrderLogRepository.Get(whereList);

            if (orderLogs != null && orderLogs.Any())
            {
                returnCount = orderLogs.Count();
            }

            return returnCount;
        }

        /// <summary>
        /// Builds refund totals from OrderPayment rows in Refunding status through the repository.
        /// Rows are grouped by PaymentCode for the detail list and summed for the total. The count
        /// is the number of distinct OrderIDs, leaving out CashRegister and WeChatRefund payments.
        /// </summary>
        private DailyConsumeReturnStatisticsDto GetDailyConsumeReturnStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments, int searchType = 0)
        {
            DailyConsumeReturnStatisticsDto returnModel = new DailyConsumeReturnStatisticsDto();

            #region 退货支付方式明细
            //退单不计数 单统计支付明细

            List<Expression<Func<OrderPayment, bool>>> whereList = new List<Expression<Func<OrderPayment, bool>>>();
            whereList.Add(p => p.CompID == _WorkContext.CompID);
            whereList.Add(p => p.OrderStatus == (int)VpPaymentStatus.Refunding);
            // These exclusions apply before and regardless of the searchType rule. They remove
            // payment rows of the card, coupon recharge, score, commodity, data and group-buy
            // order types.
            whereList.Add(p => p.OrderType != (int)OrderType.Card && p.OrderType != (int)OrderType.RechargeCoupon && p.OrderType != (int)OrderType.ScoreOrder
            && p.OrderType != (int)OrderType.WeChatCommodity && p.OrderType != (int)OrderType.IntelligenceData && p.OrderType != (int)OrderType.GroupBuyOrderType
            && p.OrderType != (int)OrderType.GroupBuyRefundOrderType && p.OrderType != (int)OrderType.GroupBuySuccessDistributionOrderType);

            if (searchType == 1)
            {
                whereList.Add(p => p.OrderType == (int)VpOrderType.Rejected);
            }
            else if (searchType == 2)
            {
                whereList.Add(p => p.OrderType != (int)VpOrderType.WeChatRefund && p.OrderType != (int)VpOrderType.Transfer && p.OrderType != 15 && p.OrderType != (int)VpOrderType.Rejected);
            }
            else
            {
                whereList.Add(p => p.OrderType != (int)VpOrderType.WeChatRefund && p.OrderType != (int)VpOrderType.Transfer && p.OrderType != 15);
            }
            whereList.Add(p => p.CreateTime >= _ST && p.CreateTime <= _ET);
            // A shop filter is used only when no operator is given. It matches payments created by
            // any master of that shop, and falls back to the payment's ShopID when the shop has no
            // masters.
            if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {
                string[] shopMasterIds = new MasterService(_WorkContext).GetAll(true).Where(p => p.ShopID == shopId).Select(p => p.Id).ToArray();
                if (shopMasterIds != null && shopMasterIds.Any())
                {
                    // The expression captures shopMasterIds, so the repository receives a Contains
                    // test over that array.
                    whereList.Add(p => shopMasterIds.Contains(p.CreateUid));
                }
                else
                {
                    whereList.Add(p => p.ShopID == shopId);
                }
            }

            if (!string.IsNullOrEmpty(userId))
            {
                whereList.Add(p => p.CreateUid == userId);
            }
            List<OrderPayment> orderPayments = new List<OrderPayment>();
            orderPayments = _OrderPaymentRepository.Get(whereList);

            if (orderPayments != null && orderPayments.Any())
            {
                // ReturnGoodsDetail is left unset when nothing matched. A code missing from
                // payments gets an empty name.
                returnModel.ReturnGoodsDetail = orderPayments.GroupBy(p => p.PaymentCode).Select(p => new ConsumeDetail()
                {
                    code = p.Key,
                    name = payments.Keys.Contains(p.Key) ? payments[p.Key] : "",
                    amount = p.Sum(o => o.PayAmount)
                }).ToList();
            }

            // Summing an empty list gives 0, so the total is set even when ReturnGoodsDetail is
            // not.
            returnModel.ReturnGoodsTotalAmount = orderPayments.Sum(p => p.PayAmount);

            var orderpaymentExt = orderPayments.Where(p => p.OrderType != (int)OrderType.CashRegister && p.OrderType != (int)OrderType.WeChatRefund);
            if (orderpaymentExt != null && orderpaymentExt.Any())
            {
                // Grouping by OrderID counts each order once even when it was refunded through
                // several payment codes. For example, order X paid back by cash and by card, plus
                // order Y, gives 2.
                returnModel.ReturnGoodsCount = orderpaymentExt.GroupBy(o => o.OrderID).Count();
            }
            #endregion
            return returnModel;
        }

        /// <summary>
        /// SQL counterpart of GetDailyConsumeReturnStatisticsByDate. It reads payments with
        /// OrderStatus 1 through one grouped query and fills the detail list, total and count only
        /// when rows come back. Its fixed order-type exclusions are written as numeric literals in
        /// the query, and its shop filter uses GetAll(false) and text matching on the master IDs.
        /// </summary>
        private DailyConsumeReturnStatisticsDto GetNewDailyConsumeReturnStatisticsByDate(long _ST, long _ET, string shopId, string userId, Dictionary<string, string> payments, int searchType = 0)
        {
            DailyConsumeReturnStatisticsDto returnModel = new DailyConsumeReturnStatisticsDto();

            #region 退货支付方式明细

            StringBuilder sbWhere = new StringBuilder();

            if (searchType == 1)
            {
                // These conditions are unqualified because the query reads only tbl_order_payment.
                sbWhere.AppendFormat(" and OrderType={0}", (int)VpOrderType.Rejected);
            }
            else if (searchType == 2)
            {
                sbWhere.AppendFormat(" and OrderType!={0} and OrderType!={1} and OrderType!={2} and OrderType!={3} ", (int)VpOrderType.WeChatRefund,
                   (int)VpOrderType.Transfer, 15, (int)VpOrderType.Rejected);
            }
            else
            {
                sbWhere.AppendFormat(" and OrderType!={0} and OrderType!={1} and OrderType!={2} ", (int)VpOrderType.WeChatRefund,
                   (int)VpOrderType.Transfer, 15);
            }

            // An operator filter takes precedence. The shop filter goes through the shop's masters
            // and is applied only when there is no operator. If the shop has no masters, it
            // falls back to the payment's ShopID.
            if (!string.IsNullOrEmpty(userId))
            {
                sbWhere.AppendFormat(" and CreateUid='{0}'", EscapeSqlValue(userId));
            }
            else if (!string.IsNullOrEmpty(shopId) && string.IsNullOrEmpty(userId))
            {

                // The shop's masters are found by ShopID, and only their Ids are kept.
                string[] shopMasterIds = new MasterService(_WorkContext).GetAll(false).Where(p => p.ShopID == shopId).Select(p => p.Id).ToArray();
                if (shopMasterIds != null && shopMasterIds.Any())
                {
                    string ids = string.Join(",", shopMasterIds);
                    // The master IDs are joined with commas, and LOCATE returns the position of
                    // CreateUid within that text, which is nonzero when found. For example, IDs m1
                    // and m2 give 'm1,m2', and CreateUid m2 matches at position 4.
                    sbWhere.AppendFormat(" and locate(CreateUid,'{0}')", EscapeSqlValue(ids.Trim()));
                }
                else
                {
                    // Here the shop ID is bound as the @shopId parameter supplied with the query
                    // below, instead of being spliced into the text.
                    sbWhere.Append(" and ShopID=@shopId");
                }
            }
            // The inner query makes one row per PaymentCode and OrderID, holding that order's
            // refunded amount for the code and how many of its rows have an OrderType outside 3
            // and 13. The outer query sums both values per code. Because counting happens per
            // code, an order refunded through two codes adds to the ReturnGoodsCount of both
            // codes.
            string PaySql = string.Format(@"select tbl.`code`,SUM( tbl.amount ) AS amount,
                                                 sum(tbl.ReturnGoodsCount) as ReturnGoodsCount from (SELECT
	                                              p.PaymentCode as 'code',SUM(p.PayAmount) as amount,Count(IF(OrderType not in (3,13),1,NULL)) as ReturnGoodsCount		 
                                                  FROM
	                                              tbl_order_payment p
	                                              where p.CompID={0}
	                                              and p.OrderStatus=1 {1}
                                                  and CreateTime>={2} and CreateTime<={3} and p.OrderType not in (11,12,905,19,23,20,24,25)  
	                                              group by p.PaymentCode,p.OrderID) as tbl 
	                                              group by tbl.`code`;", _WorkContext.CompID, sbWhere.ToString(), _ST, _ET);


            #endregion
            // The anonymous object always supplies shopId, but the SQL refers to it only when the
            // fallback shop clause was appended.
            List<NewReturnConsumeDetail> consumeDetail = _GarvetraDapperHelper.Instance.Get<NewReturnConsumeDetail>(PaySql, new { shopId });
            if (consumeDetail.Count > 0)
            {
                returnModel.ReturnGoodsDetail = consumeDetail.Select(p => new ConsumeDetail()
                {
                    code = p.code,
                    name = payments.Keys.Contains(p.code) ? payments[p.code] : "",
                    amount = p.amount
                }).ToList();

                // The total is derived from the mapped detail rows, so it equals the sum over all
                // codes. With no rows, the detail, total and count all keep their DTO defaults.
                returnModel.ReturnGoodsTotalAmount = returnModel.ReturnGoodsDetail.Sum(p => p.amount);
                // ReturnGoodsCount adds up the per-code counts; for example, codes with counts 2
                // and 1 give 3.
                returnModel.ReturnGoodsCount = consumeDetail.Sum(s => s.ReturnGoodsCount);
            }
            return returnModel;
        }

        /// <summary>
        /// 获取两个ListJoin 关联返回总和
        /// </summary>
        /// <param name="listOne"></param>
        /// <param name="listTwo"></param>
        /// <returns></returns>
        private List<ConsumeDetail> ConsumeToUnion(List<ConsumeDetail> listOne, List<ConsumeDetail> listTwo)
        {
            // Null inputs are treated as empty lists, so the result is never null.
            if (listOne == null)
            {
                listOne = new List<ConsumeDetail>();
            }

            if (listTwo == null)
            {
                listTwo = new List<ConsumeDetail>();
            }

            // AddRange appends into listOne itself, so a non-null list passed by the caller is
            // changed as well as being used for the result.
            listOne.AddRange(listTwo);
            // Rows merge only when both code and name match, and their amounts are added. For
            // example, {1, Cash, 10}, {1, Cash, 5} and {2, Card, 3} give {1, Cash, 15} and {2,
            // Card, 3}. The same code under two different names stays as two rows.
            return listOne.GroupBy(p => new { p.code, p.name }).Select(p =>
            {
                return new ConsumeDetail()
                {
                    code = p.Key.code,
                    name = p.Key.name,
                    amount = p.Sum(o => o.amount),
                };
            }).ToList();
        }

        /// <summary>
        /// Prepares a string for placement inside a single-quoted SQL literal. Backslashes are
        /// doubled first, then each single quote is doubled; for example, a'b\c becomes a''b\\c. A
        /// null input is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
