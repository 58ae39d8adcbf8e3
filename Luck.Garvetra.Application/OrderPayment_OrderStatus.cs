namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderStatus of a payment row (tbl_order_payment): 1 paid.
    /// </summary>
    public enum OrderPayment_OrderStatus
    {
        OrderPayment_OrderStatus1 = 1
    }
}
