namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Kind of a payment (OrderPaymentDto.PayType, from its payment code): 1 cash, 2 WeChat, 3
    /// Alipay, 4 bank card, 5 points, 6 any other way.
    /// </summary>
    public enum PayTypeEnum
    {
        Cash = 1,
        WeiXinPay = 2,
        Alipay = 3,
        UnionPay = 4,
        Point = 5,
        OfflineService = 6
    }
}
