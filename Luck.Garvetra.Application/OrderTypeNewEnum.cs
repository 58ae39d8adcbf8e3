namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of a payment row: 11 a top-up, 25 a coupon bought with WeChat pay (OrderTypeEnum).
    /// </summary>
    public enum OrderTypeNewEnum
    {
        储值卡订单 = 11,
        支付领券订单 = 25
    }
}
