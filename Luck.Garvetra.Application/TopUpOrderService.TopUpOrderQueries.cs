/*
 * Builds top-up record queries for the current company in _WorkContext. The paged list turns
 * filter fields into a SQL WHERE string, escaping text values with EscapeSql and checking the sort
 * column with IsSafeSortField, then hands the joined query to GetPaged. The detail lookup runs one
 * parameterized query and then adds gift summaries and payment lines from several repositories.
 * Both queries scope every table by CompID.
 */
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Luck.Common.Core;
using Luck.Common.Extensions;
using System.Linq.Expressions;
using System.Text;
using Luck.Weixin.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 充值记录
    /// </summary>
    public partial class TopUpOrderService : BusinessService
    {
        #region "查询"

        /// <summary>
        /// 根据条件获取分页充值记录
        /// </summary>
        public List<TopUpOrderOutputDto> GetTopUpOrderByPaged(int page, int rows, out int total, TopUpOrderFilterDto dto, string sort = "CreateTime", bool isAsc = false)
        {
            // total is set before any work, so the early return in the card search reports zero
            // rows with an empty list.
            total = 0;
            var result = new List<TopUpOrderOutputDto>();
            var condition_product = new StringBuilder();
            // The company and revoke-state clause always comes first, so the string is never empty
            // and later clauses can all start with " AND ".
            condition_product.AppendFormat("CompID = {0} AND RevokeState = {1}", _WorkContext.CompID, dto.RevokeState);

            // A user whose shop differs from the master shop is pinned to their own shop, and
            // dto.ShopID is ignored; only master-shop users can pick a shop.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("ShopID = '{0}'", EscapeSql(_WorkContext.ShopID));
            }
            else if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("ShopID = '{0}'", EscapeSql(dto.ShopID.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(dto.UserID))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("CreateUid = '{0}'", EscapeSql(dto.UserID.Trim()));
            }
            // BTime and ETime are compared directly with CreateTime as numbers; zero means the
            // bound is not set.
            if (dto.BTime != 0)
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("CreateTime>={0}", dto.BTime);
            }
            if (dto.ETime != 0)
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("CreateTime<= {0}", dto.ETime);
            }
            // With no bounds, only records from midnight 30 days back are listed: a call at 15:20
            // uses 00:00 of the day 30 days earlier, converted by ToLongValue.
            if (dto.BTime == 0 && dto.ETime == 0)
            {
                condition_product.AppendFormat(" AND CreateTime>={0}", Convert.ToDateTime(DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd 00:00:00")).ToLongValue());
            }
            if (dto.TotalMoney_Start != null)
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("TotalMoney >= {0}", dto.TotalMoney_Start.Value);
            }
            if (dto.TotalMoney_End != null)
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("TotalMoney <= {0}", dto.TotalMoney_End.Value);
            }
            if (!string.IsNullOrWhiteSpace(dto.Remark))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("Remark like '%{0}%'", EscapeSql(dto.Remark.Trim()));
            }
            // CardID is a free search term tried against card number, mobile and card name. A
            // column is added only when some member card matches on it, and the clauses are ORed.
            // If no column matches, the method returns at once without querying.
            if (!string.IsNullOrEmpty(dto.CardID))
            {
                var conditions = new List<string>();
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == dto.CardID))
                    conditions.Add(string.Format("CardID='{0}'", EscapeSql(dto.CardID)));
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == dto.CardID))
                    conditions.Add(string.Format("Mobile='{0}'", EscapeSql(dto.CardID)));
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardName.Contains(dto.CardID)))
                    conditions.Add(string.Format("CardName like '%{0}%'", EscapeSql(dto.CardID)));
                if (conditions.Count > 0)
                {
                    condition_product.AppendFormat(" AND MemID in (SELECT Id FROM tbl_member_card WHERE CompID = {0} AND ", _WorkContext.CompID);
                    // Several conditions are wrapped in parentheses so the OR stays inside the
                    // subquery's AND. Two hits give "(CardID='x' OR Mobile='x'))", while one hit
                    // is appended bare with just the closing bracket.
                    if (conditions.Count == 1)
                        condition_product.Append(conditions[0] + ")");
                    else
                        condition_product.AppendFormat("({0}))", conditions.ListToString(" OR "));
                }
                else
                    return result;
            }
            if (!string.IsNullOrWhiteSpace(dto.BillCode))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("BillCode = '{0}'", EscapeSql(dto.BillCode.Trim()));
            }
            // The flow number is matched exactly against the PayContent column of tbl_topup_log.
            if (!string.IsNullOrEmpty(dto.FlowNo))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("PayContent = '{0}'", EscapeSql(dto.FlowNo));
            }
            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("MemID = '{0}'", EscapeSql(dto.MemID.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(dto.AccountType))
            {
                condition_product.Append(" AND ");
                condition_product.AppendFormat("AccountType = '{0}'", EscapeSql(dto.AccountType));
            }
            string docondition = "";
            // Because the CompID clause is always present, this branch always runs and docondition
            // is always set.
            if (!string.IsNullOrEmpty(condition_product.ToString()))
            {
                // The filters run in a subquery on tbl_topup_log alone, so their unqualified
                // column names cannot clash with columns from the joined tables.
                docondition = string.Format(" where a.Id IN (SELECT Id FROM tbl_topup_log  where {0}) and a.CompID={1}", condition_product.ToString(), _WorkContext.CompID);
            }
            string orderfield = "";
            // A sort name containing any character other than a letter, digit, underscore or dot
            // falls back to CreateTime. The direction is DESC unless isAsc is true.
            if (!string.IsNullOrEmpty(sort))
                orderfield = string.Format(" 1=1 ORDER BY {0} {1}", IsSafeSortField(sort) ? sort : "CreateTime", isAsc ? "ASC" : "DESC");
            // Each top-up is joined with its member card, creating user and shop. It also joins
            // payment rows that have one of the listed codes and OrderStatus 0. PayContent is
            // shown only for those codes and is otherwise ''. OrderType is fixed at 11 and the
            // whole query is aliased o.
            var strSql = string.Format(@"(SELECT a.*,11 as OrderType,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName,case p.PaymentCode when '020' then p.PayContent when '200' then p.PayContent when '300' then p.PayContent when '010' then p.PayContent  when '021' then p.PayContent else '' end PayContent FROM tbl_topup_log a LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID Left JOIN tbl_order_payment p ON a.CompID = p.CompID AND a.Id = p.OrderId and (p.PaymentCode='020' or p.PaymentCode='010' or p.PaymentCode='021'or p.PaymentCode='200' or p.PaymentCode='300') and p.OrderStatus=0 {0}) o", docondition);
            // The column list names the fields of the wrapped query o that GetPaged maps onto
            // TopUpOrderOutputDto.
            return _GarvetraDapperHelper.Instance.GetPaged<TopUpOrderOutputDto>(page, rows, strSql, orderfield, out total, "Id,BillCode,CreateTime,CardID,CardName,Mobile,Avatar,TotalMoney,RealMoney,UserName,ShopName,Remark,GiveMoney,PayContent,AccountType,OrderType".Split(','));
        }

        /// <summary>
        /// Doubles each backslash and each single quote so a value stays inside its quoted literal,
        /// e.g. it's becomes it''s. Null is passed back unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// True only when every character is a letter, digit, underscore or dot. An empty string
        /// also passes because All is true on an empty sequence.
        /// </summary>
        private static bool IsSafeSortField(string sort)
        {
            return sort.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.');
        }


        /// <summary>
        ///  根据订单ID获取充值记录详情
        /// </summary>
        public TopUpOrderDetailDto GetTopUpOrderByDetail(string orderId)
        {
            // Besides the member, user and shop joins, this query also brings in the revoking
            // user's name and the member level name. Both ids are passed as parameters.
            var alldto = _GarvetraDapperHelper.Instance.Single<TopUpOrderDetailDto>("SELECT a.*,b.CardID,b.CardName,b.Mobile,b.Avatar,c.UserName,d.ShopName,e.UserName AS RevokeUserName,f.LevelName FROM tbl_topup_log a LEFT JOIN tbl_member_card b ON a.MemID = b.Id AND a.CompID = b.CompID LEFT JOIN tbl_user c ON a.CreateUid = c.Id AND a.CompID=c.CompID LEFT JOIN tbl_shop d ON a.ShopID = d.Id AND a.CompID = d.CompID LEFT JOIN tbl_user e ON a.RevokeUid = e.Id LEFT JOIN tbl_member_level f ON b.LevelID = f.Id where a.Id = @id AND a.CompID = @compId", new { id = orderId, compId = _WorkContext.CompID });
            // When no record matches, nothing else runs and null is returned.
            if (alldto != null)
            {
                // 11 is the same OrderType the paged query writes for top-ups.
                alldto.OrderType = 11;
                // The entity is reloaded to get its BillCode, CompID and IsModify. Gift and
                // payment details are filled in only when this load succeeds.
                var orderInfo = _TopUpOrderRepository.Single(p => p.Id == alldto.Id && p.CompID == _WorkContext.CompID);
                if (orderInfo != null)
                {
                    var orderActList = new List<OrderActivityDto>();
                    OrderActivityDto orderActInfo = new OrderActivityDto();
                    var sb = new StringBuilder();
                    // All gift descriptions go into this one OrderActivityDto as a comma-joined
                    // message.
                    orderActInfo.ActTypeName = "优惠活动";
                    // Money logs with change type 6 or 9 on this bill are summed and formatted
                    // with RemoveZeroNum. Logs of 10 and 5 give a total of 15, and "(手动)" is added
                    // when IsModify is 1.
                    if (_MoneyLogRepository.Contains(p => p.CompID == orderInfo.CompID && p.BillCode == orderInfo.BillCode && (p.ChangeType == 6 || p.ChangeType == 9)))
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(",");

                        }
                        sb.AppendFormat("赠送余额{0}元{1}", _MoneyLogRepository.Get(p => p.CompID == orderInfo.CompID && p.BillCode == orderInfo.BillCode && (p.ChangeType == 6 || p.ChangeType == 9)).Sum(p => p.ChangeMoney).RemoveZeroNum(), orderInfo.IsModify == 1 ? "(手动)" : string.Empty);
                    }
                    // Point logs of type 8 on this bill are summed the same way into a
                    // gifted-points phrase.
                    if (_PointLogRepository.Contains(p => p.CompID == orderInfo.CompID && p.BillCode == orderInfo.BillCode&&p.PointType==8))
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(",");

                        }
                        sb.AppendFormat("赠送积分{0}分", _PointLogRepository.Get(p => p.CompID == orderInfo.CompID && p.BillCode == orderInfo.BillCode&&p.PointType==8).Sum(p => p.ChangePoint).RemoveZeroNum());
                    }
                    // Each activity logged on this bill can grant coupons, count items or both,
                    // depending on its flags.
                    var actLogList = _ActivityLogRepository.Get(p => p.BillCode == alldto.BillCode && p.CompID == _WorkContext.CompID);
                    if (actLogList.Any())
                    {
                        foreach (var actlog in actLogList)
                        {
                            var actInfo = _ActivityRepository.Single(p => p.Id == actlog.ActId && p.CompID == _WorkContext.CompID);
                            if (actInfo != null)
                            {
                                if (actInfo.IsGiveConpon == 1)
                                {
                                    // Only untransferred coupon send logs for this activity use
                                    // are counted, grouped by coupon. Each coupon adds its title
                                    // and count, such as three of one coupon giving "Title3张".
                                    foreach (var p in _ConponSendLogRepository.Get(g => g.CompID == actInfo.CompID && g.ActivityUseId == actlog.Id && g.IsTransferred == (int)TransferredType.No).GroupBy(g => g.ConponID))
                                    {
                                        // A coupon that cannot be found is skipped silently.
                                        var saleInfo = new ConponService(_WorkContext).GetByID(p.Key);
                                        if (saleInfo != null)
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append(",");
                                            }
                                            sb.AppendFormat("{0}{1}张", saleInfo.Title, p.Count());
                                        }
                                    }
                                }
                                if (actInfo.IsGiveCountCombo == 1)
                                {
                                    // Count-card rows for the same bill and member are listed.
                                    // TotalNum is cast to int, so any fraction is dropped.
                                    foreach (var p in _MemberCountCardRepository.Get(p => p.CompID == actlog.CompID && p.BillCode == actlog.BillCode && p.MemID == actlog.MemID))
                                    {
                                        var goodInfo = new GoodsInfoService(_WorkContext).GetByID(p.GoodsID, false);
                                        if (goodInfo != null)
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append(",");
                                            }
                                            sb.AppendFormat("计次项目{0}{1}次", goodInfo.GoodsName, (int)p.TotalNum);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    orderActInfo.ActMsg = sb.ToString();
                    // When nothing was granted, ActInfo ends up an empty list rather than holding
                    // one blank message.
                    if (orderActInfo.ActMsg.Length > 0)
                    {
                        orderActList.Add(orderActInfo);
                    }
                    alldto.ActInfo = orderActList;

                    //支付信息
                    var paymentList = _OrderPaymentRepository.Get(p => p.CompID == orderInfo.CompID && p.OrderID == orderInfo.Id && p.OrderType == (int)OrderType.TopUp && p.OrderStatus == (int)PaymentStatus.Normal);
                    // Only normal-status top-up payments for this order are listed, each named
                    // through GetPayType. With none, Payments is left unset.
                    if (paymentList != null && paymentList.Count > 0)
                    {
                        var paymentDtoList = paymentList.Select(p =>
                        new OrderPaymentOutputDto
                        {
                            PaymentName = GetPayType(p.PaymentCode),
                            PayAmount = p.PayAmount
                        }).ToList();
                        alldto.Payments = paymentDtoList;
                    }
                }
            }
            // The result is null if the record was not found, and it has no ActInfo or Payments if
            // the entity reload failed.
            return alldto;
        }

        #endregion
    }
}
