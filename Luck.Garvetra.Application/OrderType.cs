namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of the payment and card-sale rows under the statistics' names. The numbers are
    /// those of OrderTypeEnum; the refund statistics' SQL twin leaves out payment types
    /// 11, 12, 905, 19, 23, 20, 24, 25 where the LINQ copy names Card ... GroupBuySuccessDistribution,
    /// and counts returns for types other than 3 and 13 (CashRegister, WeChatRefund).
    /// </summary>
    public enum OrderType
    {
        CashRegister = 3,
        WeChatRefund = 13,
        Card = 11,
        TopUp = 11,
        TopUp_Order = 11,
        RechargeCoupon = 12,
        ScoreOrder = 905,
        WeChatCommodity = 19,
        DelayMemCard = 19,
        TYPE_LXSH = 19,
        IntelligenceData = 23,
        TYPE_YDZF = 23,
        GroupBuyOrderType = 20,
        SellingCardOrder = 20,
        SCOrder_PerformCard = 20,
        BuyMemCard = 20,
        TYPE_NEW = 20,
        GroupBuyRefundOrderType = 24,
        GroupBuySuccessDistributionOrderType = 25,
        // an order or a payment under the names other services use: 22 a restaurant order
        // (OrderTypeEnum.Restaurant), 14 a reservation paid (AppointOrder)
        点餐单 = 22,
        ReservationOrder = 14,
        // a WeChat mall order, sent or picked up in the shop (LogisticsWay tells them apart): 7 (OrderTypeEnum.WxMallConsume)
        WxMallDeliver = 7,
        WxMallPickup = 7
    }
}
