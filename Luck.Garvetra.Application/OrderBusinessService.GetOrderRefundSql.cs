/*
 * Builds the SQL text that reverses an order's holds when the order is refunded, and returns it as
 * a list of statements without running them. The first statement marks the freeze log for the
 * to-do id as revoked. Payment amounts are then added back to the member account columns that
 * match each payment code. Used coupons are looked up through their send logs and coupon
 * definitions to decide how each send log is restored. All string values pass through
 * EscapeRefundSqlValue before being placed inside quotes.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService : BusinessService
    {
        private List<string> GetOrderRefundSql(List<OrderPaymentDto> payments, List<OrderUseConponDto> conpons, List<ConsumeOrderDetailInputDto> orderDetail, string memId, string todoId)
        {
            List<string> sqls = new List<string>();

            // This statement is added whether or not any payment or coupon follows, so the
            // returned list always has at least one entry.
            sqls.Add(string.Format(@"update tbl_order_freeze_log set RevokeState=1,RevokeTime={1} where TodoId='{0}'", EscapeRefundSqlValue(todoId), DateTime.Now.ToLongValue()));

            // For each code only the first matching payment is used, so a second payment with the
            // same code is ignored, and a zero or negative amount adds no statement.
            if (payments != null && payments.Any())
            {
                //余额
                if (payments.Any(p => p.PaymentCode == "002"))
                {
                    if (payments.Where(p => p.PaymentCode == "002").FirstOrDefault().PayAmount > 0)
                    {
                        sqls.Add(string.Format(@"UPDATE tbl_member_account SET Money=Money+{0} WHERE MemID='{1}' AND CompID={2}", payments.Where(p => p.PaymentCode == "002").FirstOrDefault().PayAmount, EscapeRefundSqlValue(memId), _WorkContext.CompID));
                    }
                }

                //汽油
                if (payments.Any(p => p.PaymentCode == "006"))
                {
                    if (payments.Where(p => p.PaymentCode == "006").FirstOrDefault().PayAmount > 0)
                    {
                        sqls.Add(string.Format(@"UPDATE tbl_member_account SET PetrolMoney=PetrolMoney+{0} WHERE MemID='{1}' AND CompID={2}", payments.Where(p => p.PaymentCode == "006").FirstOrDefault().PayAmount, EscapeRefundSqlValue(memId), _WorkContext.CompID));
                    }
                }
                //柴油
                if (payments.Any(p => p.PaymentCode == "007"))
                {
                    if (payments.Where(p => p.PaymentCode == "007").FirstOrDefault().PayAmount > 0)
                    {
                        sqls.Add(string.Format(@"UPDATE tbl_member_account SET DieselOilMoney=DieselOilMoney+{0} WHERE MemID='{1}' AND CompID={2}", payments.Where(p => p.PaymentCode == "007").FirstOrDefault().PayAmount, EscapeRefundSqlValue(memId), _WorkContext.CompID));
                    }
                }
                //天然气
                if (payments.Any(p => p.PaymentCode == "008"))
                {
                    if (payments.Where(p => p.PaymentCode == "008").FirstOrDefault().PayAmount > 0)
                    {
                        sqls.Add(string.Format(@"UPDATE tbl_member_account SET NaturalGasMoney=NaturalGasMoney+{0} WHERE MemID='{1}' AND CompID={2}", payments.Where(p => p.PaymentCode == "008").FirstOrDefault().PayAmount, EscapeRefundSqlValue(memId), _WorkContext.CompID));
                    }
                }
                //积分
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    if (payments.Where(p => p.PaymentCode == "003").FirstOrDefault().PayAmount > 0)
                    {
                        // The guard checks PayAmount but the value added to Point is PayContent
                        // parsed as a decimal with the invariant culture, so "12.5" adds 12.5;
                        // non-numeric content makes Convert.ToDecimal throw and no list is
                        // returned.
                        sqls.Add(string.Format(@"UPDATE tbl_member_account SET Point=Point+{0} WHERE MemID='{1}' AND CompID={2}", Convert.ToDecimal(payments.Where(p => p.PaymentCode == "003").FirstOrDefault().PayContent, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), EscapeRefundSqlValue(memId), _WorkContext.CompID));
                    }
                }
            }

            if (conpons != null && conpons.Any())
            {
                // Each send id is escaped and quoted, so ids a and b become 'a','b' for the IN
                // list.
                string conponIds = string.Join(",", conpons.Select(p => "'" + EscapeRefundSqlValue(p.ConponSendId) + "'"));
                List<ConponSendLog> couponSendLogList = _GarvetraDapperHelper.Instance.Get<ConponSendLog>(string.Format(@"SELECT * FROM tbl_conpon_send_log WHERE  Id in ({0}) AND CompID={1}", conponIds, _WorkContext.CompID));

                List<ConponInfo> conponInfos = new List<ConponInfo>();

                // With no matching send logs the coupon list stays empty and the loop below adds
                // nothing.
                if (couponSendLogList.Any())
                {
                    string sendLogIds = string.Join(",", couponSendLogList.Select(p => "'" + EscapeRefundSqlValue(p.ConponID) + "'"));
                    conponInfos = _GarvetraDapperHelper.Instance.Get<ConponInfo>(string.Format(@"SELECT * FROM tbl_conpon WHERE Id IN ({0}) AND CompID={1}", sendLogIds, _WorkContext.CompID));
                }

                // A coupon whose send log or coupon definition was not found, or whose category is
                // not 1, 2 or 6, is skipped with no statement.
                foreach (var item in conpons)
                {
                    var sendLog = couponSendLogList.Find(p => p.Id == item.ConponSendId);
                    if (sendLog != null)
                    {
                        var conpon = conponInfos.Find(p => p.Id == sendLog.ConponID);
                        if (conpon != null)
                        {
                            //--代金券
                            if (conpon.Category == 2)
                            {
                                // Category 2 only resets state and use time; no quota is returned.
                                sqls.Add(string.Format(@"UPDATE tbl_conpon_send_log set State=0,UseTime=0 WHERE Id='{0}' AND CompID={1}", EscapeRefundSqlValue(item.ConponSendId), _WorkContext.CompID));
                            }
                            else if (conpon.Category == 1 || conpon.Category == 6)
                            {
                                // When IsAllowManyTimesUse is 0, the send log goes back to state 0
                                // and the coupon amount is added back to its quota.
                                if (conpon.IsAllowManyTimesUse == 0)
                                {
                                    sqls.Add(string.Format(@"UPDATE tbl_conpon_send_log set State=0,UseTime=0,Quota=Quota+{2} WHERE Id='{0}' AND CompID={1}", EscapeRefundSqlValue(item.ConponSendId), _WorkContext.CompID, item.CouponAmount));
                                }
                                else
                                {
                                    // This query runs once per coupon in this branch and reads the
                                    // newest use log as it is before any of the returned
                                    // statements run.
                                    var conponUseLog = _GarvetraDapperHelper.Instance.Get<ConponUseLog>(string.Format(@"SELECT * FROM tbl_conpon_use_log WHERE ConponSendID='{0}' AND CompID={1} ORDER BY CreateTime DESC", EscapeRefundSqlValue(item.ConponSendId), _WorkContext.CompID)).FirstOrDefault();
                                    //剩余金额
                                    if (conponUseLog != null)
                                    {
                                        // State is set to 2 and UseTime takes the newest use log's
                                        // CreateTime, while the coupon amount is still added back
                                        // to the quota.
                                        sqls.Add(string.Format(@"UPDATE tbl_conpon_send_log set State=2,UseTime={3},Quota=Quota+{2} WHERE Id='{0}' AND CompID={1}", EscapeRefundSqlValue(item.ConponSendId), _WorkContext.CompID, item.CouponAmount, conponUseLog.CreateTime));
                                    }
                                    else
                                    {
                                        // With no use log at all, UseTime is set to 0 but state 2
                                        // is kept.
                                        sqls.Add(string.Format(@"UPDATE tbl_conpon_send_log set State=2,UseTime=0,Quota=Quota+{2} WHERE Id='{0}' AND CompID={1}", EscapeRefundSqlValue(item.ConponSendId), _WorkContext.CompID, item.CouponAmount));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Statements come back in the order they were added: freeze log first, then account
            // credits, then coupon updates.
            return sqls;
        }

        /// <summary>
        /// Escapes a value for use inside single quotes in the statements above; null is passed
        /// through, and string.Format then writes it as an empty string.
        /// </summary>
        private static string EscapeRefundSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled and then each single quote is doubled, so a\b becomes a\\b
            // and O'Neil becomes O''Neil.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
