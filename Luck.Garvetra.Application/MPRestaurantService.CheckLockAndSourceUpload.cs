/*
 * Holds two steps of the mini-program restaurant flow. The first looks up a table and its open
 * master order and turns that order's payment state into a lock code for the scanning client. The
 * second rebuilds a paid order from its temp record, uploads the order data to the pay gateway,
 * and logs each attempt, whatever the result.
 */
using Luck.Common;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 餐饮点餐
    /// </summary>
    public partial class MPRestaurantService : BusinessService
    {
        /// <summary>
        /// 检查餐厅是否在点餐中，防止一台多扫
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="openId"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson CheckRestaurantOrderIsLock(string roomId, string openId, string orderId) {            
            // Status starts at 0, so a table with no open master order reports "not locked".
            int status = 0;//0正常状态，不锁定，1需保存才能设置锁定，2别人已锁定，3当前用户锁定不弹出提示
            // The table must belong to the current company and not be deleted. A missing record,
            // or one with a blank Id, stops the check with an error.
            var roomInfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == roomId);
            if (roomInfo == null||string.IsNullOrWhiteSpace(roomInfo.Id))
            {
                return new ToResultJson(0, "009905", "房台信息不存在");
            }
            // UnionOrderId == Id picks the master row of a joined order. The filter keeps only
            // orders with Status 0 or 1 that are neither cashed out nor cancelled, which means an
            // order still being placed at this table.
            var OrderMaster = _RestaurantOrderLogRepository.Find(p=>p.CompID==_WorkContext.CompID&&p.ShopID==_WorkContext.ShopID
            && p.RoomID==roomInfo.Id&&p.OrderFlag==2&&p.UnionOrderId==p.Id&&(p.Status==0||p.Status==1)
            &&p.RestaurantStatus!=(int)EMRestaurantStatus.收银&& p.RestaurantStatus != (int)EMRestaurantStatus.取消);
            if (OrderMaster != null && !string.IsNullOrWhiteSpace(OrderMaster.Id)) {                
                // Example: an open order with Status 0, where the caller passes no orderId, yields
                // 1. The same order with an orderId passed falls to the last branch and yields 0.
                if (OrderMaster.Status == 0&&string.IsNullOrWhiteSpace(orderId))//未付款进入
                {
                    status = 1;
                }
                else if (OrderMaster.Status == 1) {
                    status = 2;
                    // A paid order (Status 1) locks out other users (2). The user who placed it
                    // gets 3, so no prompt is shown.
                    if (openId == OrderMaster.OrderOpenID) {
                        status = 3;
                    }
                }
                else
                {
                    status = 0;
                }
            }
            return new ToResultJson(1, "", "", new { status=status});
        }
        public ToResultJson RestaurantSourceDataUpload(string outTradeNo, long terminal_time, string openID,
            string session_key, string channelTradeNo,string billCode)
        {
            ToResultJson toResult = new ToResultJson();
            // The trade number is escaped before it goes into the SQL text. When no temp order
            // matches, the method returns the untouched result and writes no log.
            var orderData = _GarvetraDapperHelper.Instance.Single<OrderTemp>($"SELECT * FROM tbl_order_temp WHERE  OutTradeNo='{MySql.Data.MySqlClient.MySqlHelper.EscapeString(outTradeNo ?? string.Empty)}'");
            if (orderData != null)
            {
                // The payload is built from the order snapshot stored as JSON in the temp record,
                // not from live order tables.
                MPRestaurantConsumeBillDto consumeOrderInput = JsonConvert.DeserializeObject<MPRestaurantConsumeBillDto>(orderData.OrderInfoJson);
                LuckOrderFoodSourceData sourceData = new LuckOrderFoodSourceData();
                sourceData.merchant_no = orderData.MerchantNo;
                sourceData.terminal_id = orderData.Terminalid;
                sourceData.out_shop_no = consumeOrderInput.ShopID;
                sourceData.openid = openID;
                // Amounts go to the gateway in cents. For example, TotalMoney 50 and DiscountMoney
                // 45 give total 5000, discount 500 and user 4500. The discount is the gap between
                // the total and what the user pays.
                sourceData.total_amount = Convert.ToInt32(consumeOrderInput.Order.TotalMoney * 100);
                sourceData.discount_amount = Convert.ToInt32((consumeOrderInput.Order.TotalMoney - consumeOrderInput.Order.DiscountMoney) * 100);
                sourceData.user_amount = Convert.ToInt32(consumeOrderInput.Order.DiscountMoney * 100);
                sourceData.status = "PAY_SUCCESS";
                string time = StringExtension.NumberToDate(terminal_time.ToString(), "yyyy-MM-dd HH:mm:ss");
                // The +08:00 offset is fixed text in the format string, so it is added whatever
                // the server's time zone is.
                sourceData.pay_time = Convert.ToDateTime(time).ToString("yyyy-MM-ddTHH:mm:ss.fff+08:00");
                sourceData.transaction_id = channelTradeNo;
                sourceData.out_trade_no = orderData.OutTradeNo;
                sourceData.out_order_no = orderData.OutTradeNo;
                sourceData.dish_list = new List<DishListData>();
                var details = consumeOrderInput.Details;
                foreach (var item in details)
                {
                    sourceData.dish_list.Add(new DishListData()
                    {
                        out_dish_no = item.GoodsID,
                        name = item.GoodsName,
                        price = Convert.ToInt32(item.DiscountPrice * 100),
                        unit = "BY_SHARE",
                        count = float.Parse(item.Number.ToString())
                    });
                }
                long timestamp = System.DateTime.Now.ToLongValue();
                sourceData.login_token = session_key;
                sourceData.order_entry = "page/index";
                sourceData.action_time = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff+08:00");
                LuckOrderQueryResult datares = LuckPayUtility.RestaurantOrderDataUpload(sourceData, "pay.lcsw.cn");
                if (datares != null)
                {
                    // Only result code "01" counts as success. If the gateway returns nothing, the
                    // result keeps its initial values, and those are what get logged.
                    if (datares.result_code == "01")
                    {
                        toResult.msg = datares.return_msg;
                        toResult.status = 1;
                        toResult.code = "000000";
                    }
                    else
                    {
                        toResult.code = "990114";
                        toResult.msg = datares.return_msg;
                    }
                }
                // The log records the outcome and message from toResult, so failed and successful
                // uploads are both stored.
                RestaurantOrderUploadLog log = new RestaurantOrderUploadLog()
                {
                    Id = Luck.Garvetra.Core.IdWorker.Current.nextId(),
                    BillCode = billCode,
                    CompID = _WorkContext.CompID,
                    OutTradeNo = outTradeNo,
                    ChannelTradeNo = channelTradeNo,
                    State = toResult.status,
                    ErrorMsg = toResult.msg,
                };
                JsonSerializerSettings jsetting = new JsonSerializerSettings();
                jsetting.NullValueHandling = NullValueHandling.Ignore;//json格式化有null值的属性要去掉，否则导致签名调试失败
                // The logged JSON is serialized with the same null-dropping settings, so it shows
                // the fields as they are signed and sent.
                string upjson = JsonConvert.SerializeObject(sourceData, Formatting.None, jsetting);
                log.UploadJson = upjson;
                _RestaurantOrderUploadLogRepository.Create(log);
                // The log row is only saved by this commit.
                _UnitOfWork.Commit();
            }
            return toResult;
        }
    }
}
