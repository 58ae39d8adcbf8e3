namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Kind of a payment (OrderPaymentDto.PayWay, from its payment code): 1 cash, 2 the member's balance, 3 points.
    /// </summary>
    public enum PayWayEnum
    {
        现金 = 1,
        电子钱包 = 2,
        积分支付 = 3
    }
}
