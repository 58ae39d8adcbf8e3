/*
 * Handles the consumer side of restaurant orders: showing an order's items for payment, cancelling
 * a pending order, and returning call-number information. Every repository query here filters by
 * _WorkContext.CompID. Each method returns a ToResultJson with status 1 and code "000000" on
 * success, or status 0 with an error code. The detail view loads the order's ordinary lines, timed
 * lines, goods, specs and flavors in bulk, then joins them in memory. Cancellation marks two
 * linked records, commits them together, then clears the room cache and writes a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using System.Data;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Utility;
using Luck.Garvetra.Domain;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public partial class MPRestaurantService : BusinessService
    {

        #region 消费端
        /// <summary>
        /// 查询订单
        /// </summary>
        /// <param name="billcode"></param>
        /// <returns></returns>
        public ToResultJson FindRestaurantPayOrderDetail(string billcode)
        {
            // The order is looked up by bill code. A missing record and one with a blank Id are
            // both treated as not found.
            var ims = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == billcode);
            if (ims == null || string.IsNullOrWhiteSpace(ims.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");

            }

            // Both line queries use ims.OrderId, the linked order's key, not the log record's own
            // Id.
            var ordedetail = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == ims.OrderId);
            var ordergoodsttimedetail = _OrderGoodsTimeDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == ims.OrderId);

            var tgoodsIds = ordergoodsttimedetail.Select(p => p.GoodsID).ToArray();

            var goodsIds = ordedetail.Select(p => p.GoodsID).ToArray();
            // One query covers goods for both ordinary and timed lines. Deleted goods are
            // excluded, so lines pointing at them are dropped by the continue statements below.
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (goodsIds.Contains(p.Id) || tgoodsIds.Contains(p.Id)));

            // Blank spec ids are left out so the specs query only matches real ids.
            var specsIds = ordedetail.Where(p => !string.IsNullOrEmpty(p.SpecsId)).Select(p => p.SpecsId).ToArray();
            var specsList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));
            var goodsFlavors = _OrderDetailGoodsFlavorRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == ims.OrderId);

            var details = new List<MPRestaurantPayGoodsOutDto>();
            foreach (var item in ordedetail)
            {
                GoodsSpecs gims = null;
                var gmodel = new MPRestaurantPayGoodsOutDto();
                var gItem = goods.FirstOrDefault(p => p.Id == item.GoodsID);
                if (gItem == null)
                {
                    // Lines whose goods were not loaded are skipped rather than failing the whole
                    // response.
                    continue;
                }
                gmodel.GoodsID = gItem.Id;
                gmodel.GoodsType = gItem.GoodsType;
                gmodel.GoodsCode = gItem.GoodsCode;
                gmodel.GoodsName = gItem.GoodsName;
                gmodel.Images = gItem.Images;
                gmodel.MeasureUnit = gItem.MeasureUnit;
                gmodel.SpecsID = item.SpecsId;
                // Starts with the goods' own specs name, or "" when it is null. The steps below
                // may replace it.
                gmodel.SpecsName = gItem.SpecsName == null ? "" : gItem.SpecsName;
                gmodel.DiscountPrice = item.DiscountPrice;
                gmodel.Number = item.Number;
                gmodel.TotalMoney = item.TotalMoney;

                // SpecsName can be overwritten twice. A matching spec record replaces it with the
                // spec detail text. A flavor record for this line then replaces that again, so
                // flavor text wins when both exist.
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    gims = specsList.FirstOrDefault(s => s.Id == item.SpecsId);
                    if (gims != null)
                    {
                        gmodel.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(gims.SpecsDetail);
                    }
                }
                if (goodsFlavors != null && goodsFlavors.Any() && goodsFlavors.Any(x => x.OrderDetailID == item.Id))
                {
                    // Only the first flavor record for this detail line is used.
                    var flavormodel = goodsFlavors.Find(x => x.OrderDetailID == item.Id);
                    if (flavormodel != null)
                    {
                        gmodel.SpecsName = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(flavormodel.GoodsFlavorJson, false);
                    }
                }
                details.Add(gmodel);
            }

            //计时商品
            foreach (var item in ordergoodsttimedetail)
            {
                var gmodel = new MPRestaurantPayGoodsOutDto();
                var gItem = goods.FirstOrDefault(p => p.Id == item.GoodsID);
                if (gItem == null)
                {
                    continue;
                }
                gmodel.GoodsID = gItem.Id;
                gmodel.GoodsType = gItem.GoodsType;
                gmodel.GoodsCode = gItem.GoodsCode;
                gmodel.GoodsName = gItem.GoodsName;
                gmodel.Images = gItem.Images;
                gmodel.MeasureUnit = gItem.MeasureUnit;
                // Timed lines have no spec and count as one unit. Both price and total take the
                // line's DiscountMoney.
                gmodel.SpecsID = "";
                gmodel.SpecsName = gItem.SpecsName == null ? "" : gItem.SpecsName;
                gmodel.DiscountPrice = item.DiscountMoney;
                gmodel.Number = 1;
                gmodel.TotalMoney = item.DiscountMoney;

                // The numeric start and end values go through NumberToDate into a date string and
                // are then parsed back. A value that yields an unparseable string makes
                // DateTime.Parse throw.
                var goodStartTime = DateTime.Parse(item.StartTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                var goodEndTime = DateTime.Parse(item.EndTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));

                // The int cast drops partial minutes, so 90.7 minutes becomes 90.
                var minutes = (decimal)(int)(goodEndTime.Subtract(goodStartTime).TotalMinutes);

                var txt = "";
                // Worked cases: 45 gives "45分钟", 150 gives 2 hours and 30 minutes as "2小时30分钟",
                // and 120 gives "2小时" with no minute part. A negative span also takes this branch.
                if (minutes < 60)
                {
                    txt = minutes.ToString() + "分钟";
                }
                else
                {
                    decimal hours = Math.Floor(minutes / 60);
                    decimal mins = Math.Floor(minutes % 60);
                    txt = hours.ToString() + "小时" + (mins > 0 ? mins.ToString() + "分钟" : "");
                }
                gmodel.ChargingDuration = txt;

                details.Add(gmodel);
            }

            // The DTO's DeskNo is filled from the order's RoomID, and DeskName from the order's
            // DeskNo.
            var model = new MPRestaurantOrderPayOutDto
            {
                OrderID = ims.Id,
                BillCode = ims.BillCode,
                OrderFlag = ims.OrderFlag,
                Details = details,
                CallNo=ims.CallNo,
                DeskNo=ims.RoomID,
                DeskName=ims.DeskNo
            };

            return new ToResultJson(1, "000000", "", model);
        }

        /// <summary>
        /// 消费端取消未结订单（待餐厅确认）
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public ToResultJson CancelRestaurantOrder(string orderid)
        {
            //获取当前订单信息
            var rorder = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderid);
            if (rorder == null || string.IsNullOrWhiteSpace(rorder.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // Only orders whose Status and RestaurantStatus are both 0 can be cancelled.
            if (rorder.Status != 0 || rorder.RestaurantStatus != 0)
            {
                return new ToResultJson(0, "500013", "当前订单状态不能进行取消订单操作");
            }
            // The linked order record must exist, because its status is changed together with the
            // restaurant record.
            var xorder = _OrderLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == rorder.OrderId);
            if (xorder == null || string.IsNullOrWhiteSpace(xorder.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            RoomInfo roomInfo = null;
            // The room is checked only when the order has a RoomID. A missing room aborts before
            // any record is changed.
            if (!string.IsNullOrWhiteSpace(xorder.RoomID))
            {
                roomInfo = _RoomInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == xorder.RoomID);
                if (roomInfo == null || string.IsNullOrWhiteSpace(roomInfo.Id))
                {
                    return new ToResultJson(0, "009905", "房台信息不存在");
                }
            }
            // OrderFlag 2 orders are refused with code 500103 and no message. No update has
            // happened yet at this point.
            if (rorder.OrderFlag == 2)
            {
                return new ToResultJson(0, "500103");
            }
            //取消订单 修改状态 未结-已取消
            rorder.Status = (byte)RestaurantOrderStatusEnum.Status_5;
            _RestaurantOrderLogRepository.Update(rorder);
            xorder.Status = (byte)RestaurantOrderStatusEnum.Status_5;
            _OrderLogRepository.Update(xorder);

            var flag = _UnitOfWork.Commit();
            var result = new ToResultJson(0, "");
            // The result status comes directly from whether the commit succeeded.
            result.status = flag ? 1 : 0;
            if (result.status == 1)
            {
                result.code = "000000";
                result.msg = "取消成功";
                // 取消的时候 需要把房台缓存移除
                if (roomInfo != null && !string.IsNullOrWhiteSpace(roomInfo.Id))
                {
                    // The room cache is cleared only after a successful commit, and only for
                    // orders tied to a room.
                    new RoomInfoService(_WorkContext).RemoveCacheList();
                }
            }
            else
            {
                result.code = "009902";
                result.msg = "取消失败";
            }
            string memo = "小程序扫码点餐订单" + result.msg;

            // A log entry is written on both success and failure, carrying the result status.
            CreateLog(null, rorder, ActionsType.Cancel, I18n.T("取消小程序扫码点餐订单"), memo, (byte)result.status);
            return result;
        }

        /// <summary>
        /// 消费端-已结订单-获取叫号信息
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public ToResultJson RestaurantCallNo(string OrderId)
        {
            // Starts as a success with no data. If no call info, matching equipment or config
            // applies, the caller gets success with data unset.
            var b = new ToResultJson(1, "000000", "操作成功");
            string orderJson = string.Empty, equipIsId = string.Empty; //待打印的厨打小票 json
            List<PrintInfoDto> guestList = new List<PrintInfoDto>();
            //1.获取订单信息
            var order = _RestaurantOrderLogRepository.Find(it => it.CompID == _WorkContext.CompID && it.Id == OrderId);
            if (order == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // Pattern 0 is chosen when OrderFlag is 0, and 1 for any other flag. It selects which
            // restaurant config supplies the call info.
            int Pattern = (order.OrderFlag != 0 ? 1 : 0);//堂食餐饮模式 0
            var configlist = new RestaurantConfigService(_WorkContext).GetAllList(false);
            var configModel = configlist.FirstOrDefault(it => it.Pattern == Pattern);
            if (configModel != null && !string.IsNullOrWhiteSpace(configModel.CallInfo))
            {
                // CallInfo is stored as JSON and converted to the list of print entries.
                guestList = configModel.CallInfo.ToList<PrintInfoDto>();
            }
            if (guestList != null && guestList.Any())
            {
                // 获取所有打印小票
                var equipptsList = new RestaurantEquipmentService(_WorkContext).GetAllList("").Where(it => it.Classify == 2).ToList();
                if (equipptsList != null && equipptsList.Any())
                {
                    // The configured template is formatted with the order's call number.
                    string CloudPrintUrl = Configs.AppSettingsValue("RestaurantForCallModule", "");
                    CloudPrintUrl = string.Format(CloudPrintUrl, order.CallNo);
                    //2.查询打印机设置表
                    foreach (var item in guestList)
                    {
                        // For each entry: a match to listed equipment sets data to the formatted
                        // URL, but only while no "100000" entry has been seen. An unmatched
                        // "100000" entry sets data to the entry itself and blocks later URL
                        // assignments. For entries [printer A, "100000", printer B], data ends as
                        // the "100000" entry.
                        var equipment = equipptsList.FirstOrDefault(it => it.Id == item.equipmentid);
                        if (equipment != null)
                        {
                            // 保证这次请求的时候 的参数是最后配置的执行
                            if (string.IsNullOrWhiteSpace(equipIsId))
                            {
                                b.data = CloudPrintUrl;
                            }
                        }
                        else if (item.equipmentid == "100000")
                        {
                            //厨打模块jobId
                            equipIsId = item.equipmentid;
                            b.data = item;
                        }
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// 消费端-成功下单的订单-核对订单信息-叫号小票打印信息
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson OperateRestaurantOrderCallNo(string orderId)
        {
            #region 1.获取订单信息
            var outmodel = _RestaurantOrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (outmodel == null || string.IsNullOrWhiteSpace(outmodel.Id))
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // The same template as the call-number lookup is used here. Orders with OrderFlag 0
            // are formatted with CallNo, and all other orders with DeskNo.
            string orderJson = Configs.AppSettingsValue("RestaurantForCallModule", "");
            if (outmodel.OrderFlag == 0)
            {
                orderJson = string.Format(orderJson, outmodel.CallNo);
            }
            else
            {
                orderJson = string.Format(orderJson, outmodel.DeskNo);
            }
            #endregion
            // The formatted string is returned as the result data.
            return new ToResultJson(1, "000000", "", orderJson);
        }
        #endregion
    }
}
