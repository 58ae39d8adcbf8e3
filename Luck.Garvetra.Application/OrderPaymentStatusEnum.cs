namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderStatus of tbl_order_payment: 0 while the payment stands (an online payment is written
    /// with 0 before the payer confirms it, and the payment services look it up by that 0).
    /// </summary>
    public enum OrderPaymentStatusEnum
    {
        Unpaid = 0,
        CONSUME = 0
    }
}
