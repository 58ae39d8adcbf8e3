/*
 * Lists the temporary orders whose online payment was started but that never became orders, and
 * turns one of them into its real order after the fact. Both methods rely on the same link: the
 * out trade number of a temp order, which a written order's payment row carries in PayContent.
 * GetAbnormalOrderList finds temp orders that lack such a row. OrderSupplement stamps the trade
 * number onto the bill's online payments through SetSupplementPayContent, saves the bill, and then
 * finds the new order through that payment row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Newtonsoft.Json;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// Payment codes whose PayContent a supplement overwrites with the trade number. The list
        /// includes "005", which the consume save's own online list lacks.
        /// </summary>
        private static readonly string[] SupplementOnlinePayCodes = { "010", "020", "005", "021", "200", "300" };

        /// <summary>
        /// 异常订单: the temporary orders whose online payment was begun (an out trade number) but
        /// that were never written as orders (still placed, state 1, and no payment carries the
        /// number), newest first, by bill code or trade number, shop and time; total gets the count.
        /// </summary>
        public List<TempOrderOutputBaseDto> GetAbnormalOrderList(int page, int rows, string filterKey, ref int total, string shopId, long bTime, long eTime)
        {
            var where = new StringBuilder(@" WHERE a.CompID=@CompID AND a.State=1 AND IFNULL(a.OutTradeNo,'')<>''
                AND NOT EXISTS(SELECT 1 FROM tbl_order_payment p WHERE p.CompID=@CompNo AND p.PayContent=a.OutTradeNo)");
            // The company id is passed twice: as text for tbl_order_temp's CompID and as a number
            // for the payment, user and shop tables.
            var args = new DynamicParameters();
            args.Add("CompID", _WorkContext.CompID.ToString());
            args.Add("CompNo", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(filterKey))
            {
                where.Append(" AND (a.BillCode LIKE @Key OR a.OutTradeNo LIKE @Key)");
                args.Add("Key", "%" + filterKey.Trim() + "%");
            }
            if (!string.IsNullOrWhiteSpace(shopId)) { where.Append(" AND a.ShopID=@ShopID"); args.Add("ShopID", shopId); }
            if (bTime > 0) { where.Append(" AND a.CreateTime>=@BTime"); args.Add("BTime", bTime); }
            if (eTime > 0) { where.Append(" AND a.CreateTime<=@ETime"); args.Add("ETime", eTime); }
            // Page is 1-based, and anything below 1 reads as the first page. For example, page 3
            // with 20 rows skips 40.
            args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            args.Add("Rows", rows);
            string from = @" FROM tbl_order_temp a
                LEFT JOIN tbl_user c ON a.MasterID=c.Id AND c.CompID=@CompNo
                LEFT JOIN tbl_shop s ON a.ShopID=s.Id AND s.CompID=@CompNo" + where;
            // Two statements run in one call: the page itself, then a count over the same joins
            // and filter without LIMIT, which GetPaged returns through count.
            string sql = @"SELECT a.Id,a.BillCode,a.CompID,a.OrderType,a.CreateTime,a.OutTradeNo,a.PayType,a.ChannelType,a.MerchantNo,a.Terminalid,a.TerminalTrace,
                a.Source,a.CompCode,a.ShopID,a.MasterID,a.State,a.Money,a.ErrorMsg,c.UserName,s.ShopName"
                + from + " ORDER BY a.CreateTime DESC LIMIT @Skip,@Rows; SELECT COUNT(1)" + from + ";";
            int count;
            var list = _GarvetraDapperHelper.Instance.GetPaged<TempOrderOutputBaseDto>(sql, out count, args);
            total = count;
            return list;
        }

        /// <summary>
        /// 补单 of an Android cashier: the bill it paid online (OrderInfoJson) is written as its
        /// order, the online payments carrying the trade number: 0 (items) and 1 (goods) as a goods
        /// consume, 2 as a top-up, 7 as a count-card recharge. orderGuid gets the order written.
        /// </summary>
        public ToResultJson OrderSupplement(ViceOrderTempDto dto, ChainWorkContext workContext, ref string orderGuid)
        {
            // Strips every backslash and the quotes around embedded object and array strings. A
            // bill stored as JSON text inside JSON, such as "Payments":"[...]", then deserializes
            // as a real list.
            string json = System.Convert.ToString(dto.OrderInfoJson).Replace("\\", "")
                .Replace("\"{", "{").Replace("\"[", "[").Replace("}\"", "}").Replace("]\"", "]");
            ToResultJson result;
            switch (dto.OrderType)
            {
                case 0:
                case 1:
                    var goodsBill = JsonConvert.DeserializeObject<GoodsConsumeBillDto>(json);
                    SetSupplementPayContent(goodsBill.Payments, dto.OutTradeNo);
                    var countCardUseIds = new List<string>();
                    // The 1 marks a supplement. Count cards held in the cache during the save are
                    // released afterwards, whether the save succeeded or not.
                    result = new OrderLogService(workContext).SaveGoodsConsumeOrder(goodsBill, ref countCardUseIds, 1);
                    foreach (var id in countCardUseIds)
                    {
                        LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", workContext.CompCode, id));
                    }
                    break;
                case 2:
                    var topup = JsonConvert.DeserializeObject<TopupBillDto>(json);
                    SetSupplementPayContent(topup.Payments, dto.OutTradeNo);
                    result = new TopUpOrderService(workContext).TopUp(topup, 1);
                    break;
                case 7:
                    var recharge = JsonConvert.DeserializeObject<RechargeCountBillDto>(json);
                    SetSupplementPayContent(recharge.Payments, dto.OutTradeNo);
                    result = new RechargeCountOrderService(workContext).RechargeCount(recharge, 1);
                    break;
                default:
                    // Any other order type is refused before anything is deserialized or staged.
                    return new ToResultJson(0, "009901");
            }
            if (result.status == 1)
            {
                var tradeNo = dto.OutTradeNo;
                // The order just written is found through its payment row, because the trade
                // number stamped above is that row's PayContent. If nothing matches, orderGuid is
                // left empty.
                var payment = _OrderPaymentRepository.Get(p => p.CompID == workContext.CompID && p.PayContent == tradeNo).FirstOrDefault();
                orderGuid = payment == null ? "" : payment.OrderID;
            }
            return result;
        }

        private static void SetSupplementPayContent(List<OrderPaymentDto> payments, string outTradeNo)
        {
            foreach (var item in (payments ?? new List<OrderPaymentDto>()).Where(p => SupplementOnlinePayCodes.Contains(p.PaymentCode)))
            {
                item.PayContent = outTradeNo;
            }
        }
    }
}
