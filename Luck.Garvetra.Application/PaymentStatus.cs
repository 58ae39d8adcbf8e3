namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment: 0 while the payment stands.</summary>
    public enum PaymentStatus
    {
        Normal = 0
    }
}
