namespace Luck.Garvetra.Application
{
    /// <summary>OrderStatus of tbl_order_payment as the statistics read it: 0 the payment stands, 1 revoked.</summary>
    public enum OrderStatus
    {
        Normal = 0,
        EffectivePayment = 0,
        Revoke = 1
    }
}
