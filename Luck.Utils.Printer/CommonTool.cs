/*
 * Static, stateless helpers turn order data into ticket text. GetGoodsName labels a goods line by
 * its GoodsType, GetGoodsNameNOType, an extension method, adds only the spec name, and
 * OrderTypeConvertTicketType picks the TicketTypeEnum for an order type.
 */
using Luck.Garvetra.Data.Enums;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// No fields are kept, so each helper depends only on its argument and calls can happen in any
    /// order.
    /// </summary>
    public static class CommonTool
    {
        /// <summary>
        /// 返回商品名/服务名/时长名(商品服务，商品套餐，计时计次等类型的根据类型带出扩展信息，普通带规格)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static string GetGoodsName(OrderDetailPrintOutputDto dto)
        {
            string goodsName = string.Empty;
            // GoodsType is an int compared against GoodsTypeEnum casts. Service, Time, Count and
            // SetMeal get a fixed type label and ignore SpecsName, e.g. GoodsName "Wash" with
            // Service gives "Wash(服务)".
            switch (dto.GoodsType)
            {
                //商品为服务商品
                case (int)GoodsTypeEnum.Service:
                    goodsName = $"{dto.GoodsName}(服务)";
                    break;
                //商品为计时
                case (int)GoodsTypeEnum.Time:
                    goodsName = $"{dto.GoodsName}(计时)";
                    break;
                //商品为计次
                case (int)GoodsTypeEnum.Count:
                    goodsName = $"{dto.GoodsName}(计次)";
                    break;
                //商品为套餐
                case (int)GoodsTypeEnum.SetMeal:
                    goodsName = $"{dto.GoodsName}(套餐)";
                    break;
                //商品为普通
                case (int)GoodsTypeEnum.Normal:
                // Normal and every unmatched GoodsType value land here. A non-empty spec outranks
                // the weighable flag: SpecsName "500ml" gives "Cola(500ml)" even if IsWeighable is
                // 1. With no spec, IsWeighable 1 gives "Cola(称重)" and anything else gives
                // "Cola(普通)". A null GoodsName interpolates as empty, giving e.g. "(普通)".
                default:
                    if (!string.IsNullOrEmpty(dto.SpecsName))
                        goodsName = $"{dto.GoodsName}({dto.SpecsName})";
                    else if(dto.IsWeighable == 1)
                        goodsName = $"{dto.GoodsName}(称重)";
                    else goodsName = $"{dto.GoodsName}(普通)";
                    break;
            }
            return goodsName;
        }
        /// <summary>
        /// 返回商品名/服务名/时长名(商品服务，商品套餐，计时计次不带类型，普通带规格名)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static string GetGoodsNameNOType(this OrderDetailPrintOutputDto dto)
        {
            // Called as dto.GetGoodsNameNOType(). A null or empty SpecsName returns GoodsName as
            // is, possibly null; otherwise the result looks like "Cola(500ml)", with no type
            // label.
            string goodsName = dto.GoodsName;
            if (!string.IsNullOrEmpty(dto.SpecsName)) { goodsName = $"{dto.GoodsName}({dto.SpecsName})"; }
            return goodsName;
        }

        /// <summary>
        /// 订单类型转换--小票类型
        /// </summary>
        /// <param name="orderType"></param>
        /// <returns></returns>
        public static TicketTypeEnum OrderTypeConvertTicketType(OrderTypeEnum orderType)
        {
            // Any order type not assigned below returns default(TicketTypeEnum), the enum's zero
            // value.
            TicketTypeEnum value = default(TicketTypeEnum);
            switch (orderType)
            {
                //快速消费
                case OrderTypeEnum.Quick:
                    value = TicketTypeEnum.QuickConsume;
                    break;
                //商品消费
                case OrderTypeEnum.Goods:
                    value = TicketTypeEnum.GoodsConsume;
                    break;
                // 休息卡消费
                case OrderTypeEnum.ConsumeRest:
                    value = TicketTypeEnum.ConsumeResting;
                    break;
                //退货
                case OrderTypeEnum.GoodsReturn:
                // GoodsReturn and GoodsRefund share one ticket type, so returns and refunds print
                // alike.
                case OrderTypeEnum.GoodsRefund:
                    value = TicketTypeEnum.ReturnGoods;
                    break;
                //快速计时
                case OrderTypeEnum.QuickTime:
                    // QuickTime reuses the QuickConsume ticket, while QuickCount below has its own
                    // TicketTypeEnum.QuickCount.
                    value = TicketTypeEnum.QuickConsume;
                    break;
                //快速计次
                case OrderTypeEnum.QuickCount:
                    value = TicketTypeEnum.QuickCount;
                    break;
                //兑换礼品
                case OrderTypeEnum.Gift:
                    value = TicketTypeEnum.RedeemGift;
                    break;
                //客如云
                case OrderTypeEnum.KeRuYun:
                // KeRuYun and Eos orders both become OnlineOrder.
                case OrderTypeEnum.Eos:
                    value = TicketTypeEnum.OnlineOrder;
                    break;
                //场地
                case OrderTypeEnum.Venue:
                    //普通
                    value = TicketTypeEnum.VenueConsume;
                    break;
                // OilGun orders use the OilsConsume ticket type.
                case OrderTypeEnum.OilGun:
                    value = TicketTypeEnum.OilsConsume;
                    break;
                //充值
                case OrderTypeEnum.TopUp:
                    value = TicketTypeEnum.TopUp;
                    break;
                //充次
                case OrderTypeEnum.RechargeCount:
                    value = TicketTypeEnum.RechargeCount;
                    break;
                //小程序消费
                case OrderTypeEnum.MpConsume:
                    value = TicketTypeEnum.MpConsume;
                    break;
                //小程序拼团
                case OrderTypeEnum.MpGroup:
                    value = TicketTypeEnum.MpGroup;
                    break;
                //快速支付
                case OrderTypeEnum.QuickPay:
                    value = TicketTypeEnum.QuickPay;
                    break;
                //储值卡延期
                case OrderTypeEnum.MemberDelay:
                    value = TicketTypeEnum.MemberDelay;
                    break;
                //卖卡
                case OrderTypeEnum.SellingCard:
                    value = TicketTypeEnum.SellingCard;
                    break;
                //会员自助
                case OrderTypeEnum.SelfPay:
                    value = TicketTypeEnum.SelfPay;
                    break;
                //餐饮
                case OrderTypeEnum.Restaurant:
                    value = TicketTypeEnum.Restaurant;
                    break;
                ///////////9系扩展/////////
                //账户积分调整
                case OrderTypeEnum.PointAdjust:
                    value = TicketTypeEnum.PointAdjust;
                    break;
                //储值卡延期
                case OrderTypeEnum.MemberDelayAdd:
                    // MemberDelayAdd maps to the same MemberDelay ticket as
                    // OrderTypeEnum.MemberDelay above, so the two cannot be told apart once
                    // converted.
                    value = TicketTypeEnum.MemberDelay;
                    break;
                //会员余额取出
                case OrderTypeEnum.MemberMoneyWithdrawal:
                    value = TicketTypeEnum.MemberMoneyWithdrawal;
                    break;
                //会员间转账
                case OrderTypeEnum.MoneyTransfer:
                    value = TicketTypeEnum.MoneyTransfer;
                    break;
                //场地--押金订单
                case OrderTypeEnum.VenueDeposit:
                    value = TicketTypeEnum.VenueDeposit;
                    break;
                //场地--寄存订单
                case OrderTypeEnum.VenuePledge:
                    // VenuePledge becomes VenueInventory; the member names differ between the two
                    // enums.
                    value = TicketTypeEnum.VenueInventory;
                    break;
                case OrderTypeEnum.ShiftTurnOver:
                    value = TicketTypeEnum.ShiftTurnOver;
                    break;
                /////////9系///////
                /////////11系///////
                //品牌会员等级提升
                case OrderTypeEnum.MemLevelUp:
                    value = TicketTypeEnum.MemLevelUp;
                    break;
                case OrderTypeEnum.BrandMemberDel:
                    break;
                case OrderTypeEnum.TopUpSchoolCard:
                    break;
                case OrderTypeEnum.CheckInAccountCharge:
                    break;
                case OrderTypeEnum.AggregatePay:
                    break;
                    /////////11系///////
            }
            // The mapping is many-to-one, so the order type cannot be recovered from the returned
            // ticket type.
            return value;
        }
    }
}
