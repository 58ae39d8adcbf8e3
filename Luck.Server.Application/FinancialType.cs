/*
 * Names the two order-type numbers, 11 and 12, that count as recharge.
 */
namespace Luck.Server.Application
{
    /// <summary>
    /// 支付分流时的订单类型：充值类订单走门店自己的商户号
    /// </summary>
    public enum FinancialType
    {
        Recharge = 11,
        RechargeByPay = 12
    }
}
