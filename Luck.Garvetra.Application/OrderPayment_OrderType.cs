namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of a payment row (tbl_order_payment): 15 the balance given back for a cancelled reservation (OrderTypeEnum.UnAppointOrder).
    /// </summary>
    public enum OrderPayment_OrderType
    {
        OrderPayment_OrderType15 = 15
    }
}
