namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment (0 the payment stands, 1 revoked) and Status of a mall order (the twin OrderStatusEnum).</summary>
    public enum OrderStatus
    {
        Normal = 0,
        EffectivePayment = 0,
        Revoke = 1,
        Payment = 0,
        PENDINGPAYMENT = 0,
        TOBERECEIVED = 2,
        RECEIVEDGOODS = 3,
        TODEVALUATE = 3,
        COMPLETEDORDER = 4,
        CANCELTHEORDER = 5,
        APPLYFORREFUND = 6,
        // a payment just written
        Succ = 0,
        // Status of a restaurant order (tbl_restaurant_order_log): 4 paid, 5 given up, 6 done
        已付款 = 4,
        已取消 = 5,
        已完成 = 6,
    }
}
