namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of a payment (tbl_order_payment, 0 standing) and Status of a mall order (the twin OrderStatusEnum).</summary>
    public enum OrderStatus
    {
        Payment = 0,
        PENDINGPAYMENT = 0,
        TOBERECEIVED = 2,
        RECEIVEDGOODS = 3,
        TODEVALUATE = 3,
        COMPLETEDORDER = 4,
        CANCELTHEORDER = 5,
        APPLYFORREFUND = 6
    }
}
