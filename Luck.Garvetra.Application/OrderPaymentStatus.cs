namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment: 0 while the payment stands (paid).</summary>
    public enum OrderPaymentStatus
    {
        Pay = 0,
        Normal = 0
    }
}
