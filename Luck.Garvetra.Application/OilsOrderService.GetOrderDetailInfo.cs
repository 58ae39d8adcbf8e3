/*
 * Looks up one fuel order for the current company and returns its summary inside a result object.
 * The order is found by id, or else through a flow number. A payment record with status 0 either
 * points straight at the order or at a top-up, whose amount is kept before the linked payment is
 * followed. With no payment record, a to-do order in a separate MySQL store is matched by bill
 * code.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.CacheStrategy;
using Luck.Garvetra.LogStrategy;
using Luck.Common.Utility;
using System.Data.Entity;
using Luck.Garvetra.CacheStrategy.Redis;
using System.Web;
using Luck.Common.Couponsync;
using Luck.Common.Redis;
using Luck.Garvetra.SMS;
using System.Configuration;
using Luck.Server.DTO;
using Luck.Server.Domain;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public partial class OilsOrderService : BusinessService
    {
        /// <summary>
        /// 查询油品订单信息
        /// </summary>
        /// <param name="orderId">订单ID</param>
        /// <param name="flowNo">流水号</param>
        /// <returns></returns>
        public ToResultJson GetOrderDetailInfo(string orderId, string flowNo)
        {
            // The result starts with code 1 and an empty DTO, so an order that is never found
            // still returns code 1 with empty data.
            ToResultJson resultJson = new ToResultJson(1, "");
            SelfOilsOrderDetailDto resultDto = new SelfOilsOrderDetailDto();
            //订单
            OrderLog orderLog = new OrderLog();
            // Stays 0 unless the flow number leads to a top-up record.
            decimal topupMoney = 0;
            if (!string.IsNullOrEmpty(orderId))
            {
                // A non-empty orderId takes priority, and flowNo is then ignored.
                orderLog = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId, true);
            }
            else
            {
                OrderPayment payInfo = _OrderPaymentRepository.Find(p => p.PayContent == flowNo && p.OrderStatus == 0 && p.CompID == _WorkContext.CompID);
                if (payInfo != null)
                {
                    // Payment types 10 and 21 link straight to the order log; any other type is
                    // handled as a top-up payment.
                    if (payInfo.OrderType == 10 || payInfo.OrderType == 21)
                    {
                        orderLog = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == payInfo.OrderID, true);
                    }
                    else
                    {
                        var topup = _TopUpOrderRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == payInfo.OrderID, true);
                        if (topup != null)
                        {
                            topupMoney = topup.TotalMoney;
                        }
                        List<int> orderTypes = new List<int> { 10, 21 };
                        // Follows the type 10 or 21 payment whose IndustryObjectID is the top-up
                        // payment's id. payInfo is overwritten, so the top-up payment is no longer
                        // held after this line.
                        payInfo = _OrderPaymentRepository.Find(p => p.IndustryObjectID == payInfo.Id && p.CompID == _WorkContext.CompID && orderTypes.Contains(p.OrderType));
                        //加油充值订单
                        if (payInfo != null && !string.IsNullOrWhiteSpace(payInfo.IndustryObjectID))
                        {
                            orderLog = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == payInfo.OrderID, true);
                        }
                    }

                }
                else
                {
                    var todoMySql = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySql, ConfigurationManager.ConnectionStrings["TodoOrderWriteConnStr"].ConnectionString);
                    // Only rows with State 3 match. The flow number is compared with OutTradeNo
                    // after null becomes an empty string and the value is escaped with
                    // MySqlHelper.EscapeString.
                    var orderTemp = todoMySql.Instance.Single<TodoOrder>(string.Format("SELECT * FROM tbl_todo_order_info WHERE  OutTradeNo='{0}' and State=3", MySqlHelper.EscapeString(flowNo ?? string.Empty)));
                    if (orderTemp != null)
                    {
                        orderLog = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == orderTemp.BillCode, true);
                    }
                }
            }
            // Any lookup above may yield no order; the empty DTO is then returned.
            if (orderLog != null)
            {
                //卡项信息
                string goodsInfo = string.Empty;
                var goods = _OilsOrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderLog.Id, null, true);
                if (goods != null && goods.Any())
                {
                    // Only the first detail line's goods name is reported, in the order the
                    // repository returns them.
                    goodsInfo = goods.FirstOrDefault().GoodsName;
                }
                //店铺信息
                var shop = _ShopRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == orderLog.ShopID);
                Master msater = _MasterRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == orderLog.CreateUid);
                // PayMoney is DiscountMoney minus the activity, single, zero and coupon amounts,
                // e.g. 200 - 10 - 5 - 0.5 - 20 = 164.5. MemberId is blank when MemID equals the
                // company id, and missing shop or user records fall back to fixed names.
                resultDto = new SelfOilsOrderDetailDto()
                {
                    BillCode = orderLog.BillCode,
                    CreateTime = orderLog.CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss"),
                    MemberId = orderLog.MemID == orderLog.CompID.ToString() ? "" : orderLog.MemID,
                    PayMoney = orderLog.DiscountMoney - orderLog.ActivityAmount - orderLog.SingleAmount - orderLog.ZeroAmount - orderLog.CouponAmount,
                    TopupMoney = topupMoney,
                    ShopName = shop == null ? "总店" : shop.ShopName,
                    UserName = msater == null ? "管理员" : string.IsNullOrWhiteSpace(msater.UserName) ? msater.UserAccount : msater.UserName,
                    Goods = goodsInfo,
                    OrderType = orderLog.OrderType,
                };
            }
            resultJson.data = resultDto;
            return resultJson;
        }
    }
}
