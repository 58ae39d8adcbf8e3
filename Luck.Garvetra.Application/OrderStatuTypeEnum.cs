namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment as the count-card report reads it: 0 while the payment stands.</summary>
    public enum OrderStatuTypeEnum
    {
        NoPay = 0
    }
}
