namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of a payment row (tbl_order_payment): 15 a reservation's payment.
    /// </summary>
    public enum OrderPayment_OrderType
    {
        OrderPayment_OrderType15 = 15
    }
}
