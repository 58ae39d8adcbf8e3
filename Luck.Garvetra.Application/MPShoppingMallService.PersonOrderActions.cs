/*
 * Serves a mini-program customer's personal orders: one method builds a read-only detail view from
 * the order, its detail lines, goods, specs, shop, group-buy, payment, coupon and delivery
 * records, and the others apply single state changes to an order. Each mutating method loads the
 * order scoped to the current company in _WorkContext, checks the order's current Status, changes
 * entities through the repositories, then calls _UnitOfWork.Commit once and maps its boolean into
 * the ToResultJson status, code and message. Refund apply and revoke share the LastStatus field,
 * so a revoke can restore the status held before the apply. The soft delete sets IsDelete, which
 * the detail lookup filters out.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class MPShoppingMallService : BusinessService
    {
        /// <summary>
        /// 小程序查看个人订单详情
        /// </summary>
        /// <param name="orderId">订单标识</param>
        /// <returns></returns>
        public MPPersonOrderLogDetailDto GetPersonOrderDetailInfo(string orderId)
        {
            // The caller may pass either the order Id or its BillCode. Only undeleted mini-program
            // orders of the shop, group-buying or integral-goods types in the current company
            // match.
            var orderInfo = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0
                                  && (p.OrderType == (int)OrderTypeEnum.SHOP || p.OrderType == (int)OrderTypeEnum.GROUPBUYING || p.OrderType == (int)OrderTypeEnum.INTEGRALGOODS)
                                  && (p.Id == orderId || p.BillCode == orderId)
                                  && p.Source == (int)SourceEnum.小程序, true);
            // A missing order yields an empty DTO rather than null, so callers can tell "not
            // found" by the blank Id.
            if (orderInfo == null || string.IsNullOrWhiteSpace(orderInfo.Id))
            {
                return new MPPersonOrderLogDetailDto();
            }

            #region 订单明细(1对n)
            // Detail lines are linked to the order by BillCode, not by the order Id.
            var odList = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == orderInfo.BillCode, null, true);

            // Goods and specs are each fetched in one query for all detail lines, then matched per
            // line in the loop at the end, instead of one lookup per line.
            IEnumerable<string> goodsIds = odList.Select(p => p.GoodsID);
            var goodsList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id), null, true);

            // Lines without a spec are left out, so specsList only holds specs that some line
            // actually references.
            string[] specsIds = odList.Where(p => !string.IsNullOrWhiteSpace(p.SpecsId)).Select(p => p.SpecsId).ToArray();
            var specsList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id), null, true);
            #endregion
            #region 门店信息
            // Loaded up front because the self-pickup branch of the delivery address needs the
            // shop name and contact mobile.
            var shopInfo = _ShopRepository.Single(p => p.Id == orderInfo.ShopID, true);
            #endregion
            #region 订单信息
            var dto = new MPPersonOrderLogDetailDto();
            dto.Id = orderInfo.Id;
            dto.BillCode = orderInfo.BillCode;
            dto.OrderType = orderInfo.OrderType;
            dto.Status = orderInfo.Status;
            // The shown discount excludes SingleAmount. For example, DiscountMoney 50 and
            // SingleAmount 10 give 40.
            dto.DiscountMoney = orderInfo.DiscountMoney - orderInfo.SingleAmount;
            dto.WriteOffStatus = orderInfo.WriteOffStatus;
            dto.LogisticsWay = orderInfo.LogisticsWay;
            dto.Postage = orderInfo.Postage;
            dto.CouponAmount = orderInfo.CouponAmount;
            dto.ZeroAmount = orderInfo.ZeroAmount;
            dto.CreateTime = orderInfo.CreateTime;
            dto.Remark = orderInfo.Remark;
            //拼团信息
            dto.GroupID = "";
            // These defaults stay in place for non-group orders, or when no matching group-buy
            // record exists.
            dto.GroupState = 0;
            if (dto.OrderType == (int)OrderTypeEnum.GROUPBUYING)
            {
                // The buyer's group-buy entry is matched on both BillCode and the order's OpenID.
                var buylog = _MpGroupBuyingLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.OpenID == orderInfo.OpenID, true);
                if (buylog != null && !string.IsNullOrWhiteSpace(buylog.Id))
                {
                    dto.GroupID = buylog.GroupID;
                    var group = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == buylog.GroupID, true);
                    if (group != null)
                    {
                        dto.GroupState = (int)group.GroupState;
                        // Holds the gap between the group's target size and its current members.
                        // For example, GroupNumber 5 and MemberNumber 3 give 2.
                        dto.GroupNumber = group.GroupNumber- group.MemberNumber;
                    }

                }
            }
            #endregion
            #region 支付方式
            // Starts empty and is filled in the loop at the end, so the list is non-null even when
            // the order has no detail lines.
            dto.OrderDetailList = new List<MPPersonOrderDetailDto>();
            // Payments, PayTime and ConponName are only filled once the order is past pending
            // payment and not cancelled; otherwise they keep their defaults.
            if (dto.Status != (int)OrderStatus.PENDINGPAYMENT && dto.Status != (int)OrderStatus.CANCELTHEORDER)
            {
                // Only payment rows in the CONSUME state whose order type matches the order's own
                // type count.
                var payWaylist = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderInfo.Id && p.OrderStatus == (int)OrderPaymentStatusEnum.CONSUME
                        && p.OrderType == orderInfo.OrderType, null, true);

                if (payWaylist != null && payWaylist.Any())
                {
                    var paymentList = payWaylist.Select(p => new OrderPaymentOutputDto()
                    {
                        PaymentName = new BusinessService(_WorkContext).GetPayType(p.PaymentCode),
                        PayAmount = p.PayAmount
                    }).ToList();
                    // PayTime comes from the first returned payment row, so with split payments it
                    // reflects whichever row the repository returns first.
                    dto.PayTime = payWaylist[0].CreateTime;//支付时间
                    dto.Payments = paymentList;
                }
                else if (orderInfo.OrderType == (int)OrderTypeEnum.INTEGRALGOODS)
                {
                    // Integral-goods orders can have no payment rows, so a single points entry is
                    // built from TotalMoney to keep Payments populated.
                    var paymentList = new List<OrderPaymentOutputDto>()
                    {
                        new OrderPaymentOutputDto()
                        {
                            PaymentName = "积分",
                            PayAmount = orderInfo.TotalMoney
                        }
                    };
                    dto.PayTime = orderInfo.CreateTime;//兑换时间
                    dto.Payments = paymentList;
                }

                //优惠券使用详情
                var sqlString = $" select Title as ConponName from tbl_conpon_use_log cul left join tbl_conpon co on cul.CompID=co.CompID and cul.ConponID=co.Id where cul.CompID={_WorkContext.CompID} and cul.OrderID='{MySql.Data.MySqlClient.MySqlHelper.EscapeString(orderInfo.Id)}' ";
                // Reads through the read connection string with Dapper. Each row maps the coupon
                // Title to OrderConponNameDto.ConponName.
                var conponNameList = new Luck.Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).Get<OrderConponNameDto>(sqlString);
                if (conponNameList != null && conponNameList.Any())//优惠券使用详情
                {
                    dto.ConponName = conponNameList;
                }
                else
                {
                    // Assigned explicitly so the client always gets a list, never null, once this
                    // block runs.
                    dto.ConponName = new List<OrderConponNameDto>();
                }

            }
            #endregion

            //配送地址
            var entity = _MPMallOrderReceivingWayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == orderInfo.Id, true);
            // With no receiving-way record, DeliveryAddress is left unset.
            if (entity != null && !string.IsNullOrWhiteSpace(entity.Id))
            {
                var deliveryAddress = new OrderDeliveryAddressDto();
                // Values 0 and 3 share the full postal address. Only 3 adds the delivery time
                // window below.
                if (entity.LogisticsWay == 0 || entity.LogisticsWay == 3)//快递配送
                {
                    deliveryAddress.Name = entity.Name;
                    deliveryAddress.Mobile = entity.Mobile;
                    deliveryAddress.Province = entity.Province;
                    deliveryAddress.City = entity.City;
                    deliveryAddress.Area = entity.Area;
                    deliveryAddress.Address = entity.Address;

                    //同城急送时间
                    if (entity.LogisticsWay == 3)
                    {
                        deliveryAddress.DeliveryStartTime = entity.CityExpressStartTime;
                        deliveryAddress.DeliveryEndTime = entity.CityExpressEndTime;
                    }
                }
                else if (entity.LogisticsWay == 1)//门店自提
                {
                    // Self-pickup blanks the region fields and adds pickup and write-off times,
                    // the pickup code and the shop's name and mobile. Any other LogisticsWay value
                    // still gets an address object, but with nothing filled in.
                    deliveryAddress.Name = entity.Name;
                    deliveryAddress.Mobile = entity.Mobile;
                    deliveryAddress.Province = "";
                    deliveryAddress.City = "";
                    deliveryAddress.Area = "";
                    deliveryAddress.Address = entity.Address;
                    deliveryAddress.ConsignorTime = entity.ConsignorTime;
                    deliveryAddress.WriteOffStartTime = entity.WriteOffStartTime;
                    deliveryAddress.WriteOffEndTime = entity.WriteOffEndTime;
                    deliveryAddress.DeliveryCode = entity.DeliveryCode;
                    deliveryAddress.ShopName = shopInfo.ShopName;
                    deliveryAddress.ShopLinkMobile = shopInfo.LinkMobile;
                }
                dto.DeliveryAddress = deliveryAddress;
            }

            #region 填充明细
            // Each detail line becomes one output row, in the order the repository returned them.
            foreach (var itm in odList)
            {
                #region 查找商品
                GoodsSpecs specInfo = null;
                if (!string.IsNullOrWhiteSpace(itm.SpecsId))
                {
                    specInfo = specsList.FirstOrDefault(s => s.Id == itm.SpecsId);
                }
                // The matching goods row supplies the Id, code and images, while the name, prices
                // and quantity come from the detail line itself.
                GoodsInfo goodsInfo = goodsList.Find(p => p.Id == itm.GoodsID);
                #endregion
                #region 封装数据
                var orderDetailDto = new MPPersonOrderDetailDto();
                orderDetailDto.GoodsID = goodsInfo.Id;
                orderDetailDto.GoodsType = itm.GoodsType;
                orderDetailDto.GoodsCode = goodsInfo.GoodsCode;
                orderDetailDto.GoodsName = itm.GoodsName;
                orderDetailDto.Images = goodsInfo.Images;
                orderDetailDto.DiscountPrice = itm.DiscountPrice;
                orderDetailDto.DiscountAmount = itm.DiscountAmount;
                orderDetailDto.Number = itm.Number;
                // Defaults to the goods' own SpecsName (null becomes ""). A line whose spec row
                // was found overrides it with the formatted SpecsDetail.
                orderDetailDto.SpecsName = goodsInfo.SpecsName == null ? "" : goodsInfo.SpecsName;
                if (specInfo != null)
                {
                    orderDetailDto.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specInfo.SpecsDetail);
                }
                #endregion
                dto.OrderDetailList.Add(orderDetailDto);
            }
            #endregion

            return dto;
        }

        /// <summary>
        /// 确认收货,取消订单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateOrderStatus(MpOrderStatusDto dto)
        {
            // Starts with status 0, and only a successful commit flips it to 1.
            ToResultJson resultJson = new ToResultJson(0, "");

            #region 订单信息
            // Found by Id and company only, without a source or deleted filter.
            var info = _OrderLogRepository.Find(p => p.Id == dto.Id && p.CompID == _WorkContext.CompID);
            if (info == null)
            {
                resultJson.msg = "订单信息不存在";
                resultJson.code = "990061";
                return resultJson;
            }

            // Only two changes are allowed: TOBERECEIVED to RECEIVEDGOODS (confirm receipt) and
            // PENDINGPAYMENT to CANCELTHEORDER (cancel). Any other requested status is rejected
            // before anything is written.
            if (dto.Status == (int)OrderStatus.RECEIVEDGOODS)
            {
                if (info.Status != (int)OrderStatus.TOBERECEIVED)
                {
                    return new ToResultJson(0, "009905", "订单状态异常，不可确认收货");
                }
            }
            else if (dto.Status == (int)OrderStatus.CANCELTHEORDER)
            {
                if (info.Status != (int)OrderStatus.PENDINGPAYMENT)
                {
                    return new ToResultJson(0, "009905", "订单状态异常，不可取消订单");
                }
            }
            else
            {
                return new ToResultJson(0, "009905", "订单状态异常");
            }
            // By this point, dto.Status is one of the two accepted values, so each switch below
            // always sets a message.
            info.Status = (int)dto.Status;
            _OrderLogRepository.Update(info);
            // The commit result alone decides success; the code and message below are picked from
            // it and the requested status.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                switch (dto.Status)
                {
                    case (int)OrderStatus.RECEIVEDGOODS:
                        resultJson.msg = "收货成功";
                        break;
                    case (int)OrderStatus.CANCELTHEORDER:
                        resultJson.msg = "取消订单成功";
                        break;
                }
            }
            else
            {
                resultJson.code = "999999";
                switch (dto.Status)
                {
                    case (int)OrderStatus.RECEIVEDGOODS:
                        resultJson.msg = "收货失败，请重试";
                        break;
                    case (int)OrderStatus.CANCELTHEORDER:
                        resultJson.msg = "取消订单失败，请重试";
                        break;
                }
            }
            #endregion
            return resultJson;
        }

        /// <summary>
        /// 保存评价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveEvaluate(MPEvaluateLogInputDto dto)
        {
            // Completing the order and writing its evaluation rows go through one Commit, so a
            // failed commit leaves the order unchanged.
            ToResultJson resultJson = new ToResultJson(0, "");
            #region 检查订单
            var order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.OrderID, true);
            if (order == null)
            {
                return new ToResultJson(0, "151302");
            }
            // Evaluation is only accepted while the order awaits one, which also stops a second
            // evaluation of the same order.
            if (order.Status != (int)OrderStatus.TODEVALUATE)
            {
                return new ToResultJson(0, "151304");
            }
            // The status is updated before the loop, so an empty GoodsEvaluate list still
            // completes the order without writing any evaluation rows.
            order.Status = (int)OrderStatus.COMPLETEDORDER;
            _OrderLogRepository.Update(order);
            #endregion
            #region 评价
            // Taken once, so every evaluation row from this call shares the same CreateTime.
            long nowLongDate = System.DateTime.Now.ToLongValue();
            foreach (var item in dto.GoodsEvaluate)
            {
                // One row per evaluated goods item. Content, score and images are per item, while
                // ServiceAttitude and LogisticsService are copied from the order-level input onto
                // every row.
                var entity = new MPEvaluateLog();
                entity.Id = IdWorker.Current.nextId();
                entity.BillCode = order.BillCode;
                entity.Content = item.Content;
                entity.OverallScore = item.OverallScore;
                entity.ServiceAttitude = dto.ServiceAttitude;
                entity.LogisticsService = dto.LogisticsService;
                entity.OpenID = dto.OpenID;
                entity.CreateTime = nowLongDate;
                entity.GoodsID = item.GoodsID;
                entity.CompID = _WorkContext.CompID;
                entity.EvaluateImgs = item.EvaluateImgs;
                _MPEvaluateLogRepository.Create(entity);
            }
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            #endregion
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                resultJson.msg = "评价成功";
            }
            else
            {
                resultJson.code = "999999";
                resultJson.msg = "评价失败";
            }

            return resultJson;
        }

        /// <summary>
        /// 延迟收货
        /// </summary>
        /// <param name="orderId">订单标识</param>
        /// <param name="openId">会员OpenId</param>
        /// <returns></returns>
        public ToResultJson DelayDelivery(string orderId, string openId)
        {
            // Allows each buyer one delay per order. The MpDelayDeliveryLog row written here is
            // what blocks a second request.
            ToResultJson resultJson = new ToResultJson(0, "");
            #region 订单信息
            // The lookup also requires the OpenID to match, so only the buyer's own order is
            // found.
            var orderInfo = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.OpenID == openId, true);

            if (orderInfo == null)
            {
                return new ToResultJson(0, "990061");
            }
            if (orderInfo.Status != (int)OrderStatus.TOBERECEIVED)
            {
                return new ToResultJson(0, "009905", "订单状态异常，不可延长收货");
            }
            // An existing delay log for this BillCode and OpenID means the delay was already used.
            var dayInfo = _MpDelayDeliveryLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == orderInfo.BillCode && p.OpenID == openId, true);
            if (dayInfo != null)
            {
                return new ToResultJson(0, "990062");
            }

            var orderReceive = _MPMallOrderReceivingWayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == orderInfo.Id, true);
            if (orderReceive == null)
            {
                return new ToResultJson(0, "990066");
            }
            // A zero DeliveryTime is left as it is, but the delay log is still written, which
            // blocks any later delay for this order.
            if (orderReceive.DeliveryTime != 0)
            {
                // DeliveryTime holds a 14-digit number laid out as year, month, day, hour, minute,
                // second. The inserts turn it into "yyyy-MM-dd HH:mm:ss" so Convert.ToDateTime can
                // parse it, then seven days are added and ToLongValue converts the result back to
                // a number.
                orderReceive.DeliveryTime = System.Convert.ToDateTime(orderReceive.DeliveryTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")).AddDays(7).ToLongValue();
                _MPMallOrderReceivingWayRepository.Update(orderReceive);
            }
            var mpDeliveryDay = new MpDelayDeliveryLog()
            {
                Id = IdWorker.Current.nextId(),
                BillCode = orderInfo.BillCode,
                OpenID = openId,
                CreateTime = System.DateTime.Now.ToLongValue(),
                CompID = _WorkContext.CompID
            };
            // Written in the same commit as the extended DeliveryTime.
            _MpDelayDeliveryLogRepository.Create(mpDeliveryDay);
            #endregion
            // Success requires the commit to succeed.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                resultJson.msg = "延长收货成功";
            }
            else
            {
                resultJson.code = "999999";
                resultJson.msg = "延长收货失败";
            }
            return resultJson;
        }

        /// <summary>
        /// 删除小程序订单
        /// </summary>
        /// <param name="orderId">订单Id</param>
        /// <returns></returns>
        public ToResultJson DelOrderLog(string orderId)
        {
            // Built with the parameterless constructor, so its status is only set by the commit
            // result below.
            ToResultJson resultJson = new ToResultJson();
            // Matched by Id and company only, so an order that is already deleted is found again
            // and marked once more.
            var orderInfo = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId, true);
            if (orderInfo == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // A soft delete: the row stays, but GetPersonOrderDetailInfo requires IsDelete == 0
            // and no longer returns it.
            orderInfo.IsDelete = (int)Common.IsDelStatus.已删除;
            _OrderLogRepository.Update(orderInfo);

            // Failure uses code 009902 here, unlike the 999999 used by the status, evaluation and
            // delay methods.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                resultJson.msg = "删除订单成功";
            }
            else
            {
                resultJson.code = "009902";
                resultJson.msg = "删除订单失败";
            }
            return resultJson;
        }

        /// <summary>
        /// 小程序订单退款申请
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson OrderRefundApply(MPOrderRefundInputDto inputDto)
        {
            ToResultJson resultJson = new ToResultJson();
            var orderInfo = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.OrderID, true);
            if (orderInfo == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            // Refunds are only accepted from the raw status values 1 and 8.
            if (orderInfo.Status != 1 && orderInfo.Status != 8)
            {
                return new ToResultJson(0, "009905", "订单状态异常，不可申请退款");
            }

            // The current status is saved before it is overwritten, because OrderRefundRevoke
            // restores it from LastStatus.
            orderInfo.LastStatus = orderInfo.Status;
            orderInfo.Status = (int)OrderStatus.APPLYFORREFUND;
            orderInfo.RefundReason = inputDto.RefundReason;
            orderInfo.RefundRemark = inputDto.RefundRemark;
            orderInfo.RefundVoucher = inputDto.RefundVoucher;
            // Records when the refund was requested, and OrderRefundRevoke resets it to 0.
            orderInfo.RefundTime = System.DateTime.Now.ToLongValue();
            _OrderLogRepository.Update(orderInfo);
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                resultJson.msg = "退款申请提交成功";
            }
            else
            {
                resultJson.code = "009902";
                resultJson.msg = "退款申请提交失败";
            }
            return resultJson;
        }

        /// <summary>
        /// 小程序撤销订单退款申请
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson OrderRefundRevoke(string orderId)
        {
            // Only reverses an apply made by OrderRefundApply, which is why it insists on
            // APPLYFORREFUND.
            ToResultJson resultJson = new ToResultJson();
            var orderInfo = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId, true);
            if (orderInfo == null)
            {
                return new ToResultJson(0, "009905", "订单信息不存在");
            }
            if (orderInfo.Status != (int)OrderStatus.APPLYFORREFUND)
            {
                return new ToResultJson(0, "009905", "订单状态异常，不可撤销退款申请");
            }

            // Returns the order to its pre-refund status. For example, an order applied from
            // status 8 goes back to 8, and LastStatus is cleared to 0.
            orderInfo.Status = orderInfo.LastStatus;
            orderInfo.LastStatus = 0;
            // Clearing the refund fields leaves no trace of the withdrawn request, and a later
            // apply writes them all fresh.
            orderInfo.RefundReason = string.Empty;
            orderInfo.RefundRemark = string.Empty;
            orderInfo.RefundVoucher = string.Empty;
            orderInfo.RefundTime = 0;
            _OrderLogRepository.Update(orderInfo);
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                resultJson.code = "000000";
                resultJson.msg = "撤销退款申请成功";
            }
            else
            {
                resultJson.code = "009902";
                resultJson.msg = "撤销退款申请失败";
            }
            return resultJson;
        }
    }
}
