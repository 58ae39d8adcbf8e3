namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment as the statistics read it: 0 the payment stands, 1 revoked.</summary>
    public enum OrderStatus
    {
        Normal = 0,
        EffectivePayment = 0,
        Revoke = 1,
        // a payment just written
        Succ = 0,
        // Status of a restaurant order (tbl_restaurant_order_log): 4 paid, 5 given up, 6 done
        已付款 = 4,
        已取消 = 5,
        已完成 = 6
    }
}
