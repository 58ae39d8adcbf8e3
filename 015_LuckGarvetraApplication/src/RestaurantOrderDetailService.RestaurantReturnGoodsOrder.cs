using System;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class RestaurantOrderDetailService
    {
        /// <summary>
        /// 餐饮退货: dishes returned from a paid restaurant order become a return order (bill code
        /// of a return, the sales order's code as its source) with one line of the dish and one
        /// payment of the money refunded: online (010, 020, 200, 300) back through the payment
        /// channel, balance (002) back to the member; the points the dishes earned go back, the
        /// sales line can be returned that much less, and ordinary goods go back to stock. The rows
        /// are staged on this service's unit of work; the caller commits them.
        /// </summary>
        public ToResultJson RestaurantReturnGoodsOrder(ReturnGoodsBillDto inputDto)
        {
            var orderId = inputDto.OrderID;
            var order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            if (order == null)
            {
                return new ToResultJson(0, "300006");
            }
            if (order.RevokeState == 1)
            {
                return new ToResultJson(0, "300007");
            }
            var goodsId = inputDto.GoodsID;
            var source = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.GoodsID == goodsId)
                .OrderByDescending(p => p.RefundableQty).FirstOrDefault();
            if (source == null || source.RefundableQty < inputDto.Number)
            {
                return new ToResultJson(0, "000001", I18n.T("退菜数量超过可退数量"));
            }
            var memId = order.MemID;
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            var account = member == null ? null : _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (account == null)
            {
                return new ToResultJson(0, "300002");
            }

            var returnOrder = new OrderLog();
            returnOrder.Create(_WorkContext.User);
            returnOrder.Id = IdWorker.Current.nextId();
            returnOrder.CompID = _WorkContext.CompID;
            returnOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(returnOrder.Id, BillTypeEnum.OrderLogReturn);
            returnOrder.SourceBillCode = order.BillCode;
            returnOrder.OrderType = (int)OrderTypeEnum.ReturnGoods;
            returnOrder.MemID = order.MemID;
            returnOrder.ShopID = order.ShopID;
            returnOrder.RoomID = order.RoomID;
            returnOrder.OpenID = order.OpenID;
            returnOrder.IsResting = OrderLog.IsRestingEnum.无;
            returnOrder.Status = (int)OrderStatusEnum.Completed;
            returnOrder.TotalMoney = inputDto.TotalMoney;
            returnOrder.DiscountMoney = inputDto.TotalMoney;
            returnOrder.TotalNum = inputDto.Number;
            returnOrder.Remark = I18n.T("餐饮退菜");

            var onlineCodes = new[] { "010", "020", "200", "300" };
            if (onlineCodes.Contains(inputDto.PaymentCode) && inputDto.TotalMoney > 0)
            {
                var paid = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.OrderStatus == 0)
                    .FirstOrDefault(p => onlineCodes.Contains(p.PaymentCode));
                if (paid == null)
                {
                    return new ToResultJson(0, "300904");
                }
                var merchant = new ShopMerchantCodeService(_WorkContext).GetRefundMerchatInfo(paid.PayContent);
                var refund = Refund(merchant, paid.PayContent, Convert.ToInt32(inputDto.TotalMoney * 100).ToString(), paid.PaymentCode, paid.CreateTime);
                if (refund.status != 1)
                {
                    return new ToResultJson(0, "300907", refund.msg);
                }
                inputDto.PaymentCode = paid.PaymentCode;
            }
            else if (inputDto.PaymentCode == "002")
            {
                UpdateMemberMoney(returnOrder, account, MoneyChangeTypeEnum.Returned, inputDto.TotalMoney, I18n.T("餐饮退菜退还余额"));
            }

            var detail = new OrderDetail();
            detail.InjectFrom(source);
            detail.Id = IdWorker.Current.nextId();
            detail.OrderID = returnOrder.Id;
            detail.OrderCode = returnOrder.BillCode;
            detail.CreateTime = returnOrder.CreateTime;
            detail.Number = inputDto.Number;
            detail.TotalMoney = inputDto.TotalMoney;
            detail.RefundableQty = 0;
            detail.Point = source.Number == 0 ? 0 : CommonUtil.Precision(source.Point * inputDto.Number / source.Number, SysArguments.PointPrecision);
            detail.Profit = source.Number == 0 ? 0 : source.Profit * inputDto.Number / source.Number;
            _OrderDetailRepository.Create(detail);
            source.RefundableQty -= inputDto.Number;
            _OrderDetailRepository.Update(source);
            returnOrder.TotalPoint = detail.Point;
            if (member.CardID != "0000" && detail.Point > 0)
            {
                UpdateMemberPoint(returnOrder, account, PointChangeTypeEnum.Returned, detail.Point * -1, I18n.T("餐饮退菜扣减积分"));
            }

            if (source.GoodsType == (int)OrderDetailGoodsTypeEnum.Ordinary)
            {
                var shopId = order.ShopID;
                var specsId = string.IsNullOrWhiteSpace(source.SpecsId) ? null : source.SpecsId;
                var stock = _GoodsStockRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == shopId && p.GoodsID == goodsId && (specsId == null || p.SpecsId == specsId));
                if (stock != null)
                {
                    var log = new GoodsStockChangeLog
                    {
                        Id = IdWorker.Current.nextId(),
                        BillCode = returnOrder.BillCode,
                        BatchCode = "0",
                        ActionType = (int)StockChangeTypeEnum.ReturnGoodsInto,
                        GoodsID = source.GoodsID,
                        GoodsCode = source.GoodsCode,
                        GoodsName = source.GoodsName,
                        OldQty = stock.StockNum,
                        ChangeQty = inputDto.Number,
                        NewQty = stock.StockNum + inputDto.Number,
                        ShopID = shopId,
                        ChangeShopID = shopId,
                        SpecsId = specsId,
                        Remark = I18n.T("餐饮退菜入库")
                    };
                    stock.StockNum = log.NewQty;
                    log.Create(_WorkContext.User);
                    _GoodsStockChangeLogRepository.Create(log);
                    _GoodsStockRepository.Update(stock);
                }
            }

            var payment = new OrderPayment
            {
                Id = IdWorker.Current.nextId(),
                OrderID = returnOrder.Id,
                OrderType = returnOrder.OrderType,
                OrderTime = returnOrder.CreateTime,
                OrderStatus = 0,
                PaymentCode = inputDto.PaymentCode,
                PayAmount = inputDto.TotalMoney,
                ShopID = returnOrder.ShopID,
                MemID = returnOrder.MemID,
                CompID = _WorkContext.CompID
            };
            payment.Create(_WorkContext.User);
            _OrderPaymentRepository.Create(payment);

            returnOrder.CurrentMoney = account.Money;
            returnOrder.CurrentPoint = account.Point;
            _MemberAccountRepository.Update(account);
            _OrderLogRepository.Create(returnOrder);
            return new ToResultJson(1, "000000") { extend = returnOrder.BillCode };
        }
    }
}
