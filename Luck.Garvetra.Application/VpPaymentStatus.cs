namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment: 0 standing, 1 refunded (the SQL twin reads OrderStatus=1).</summary>
    public enum VpPaymentStatus
    {
        Normal = 0,
        Refunding = 1
    }
}
