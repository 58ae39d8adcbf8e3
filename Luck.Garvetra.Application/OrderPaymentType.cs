namespace Luck.Garvetra.Application
{
    /// <summary>OrderType of tbl_order_payment: 11 a top-up's payment.</summary>
    public enum OrderPaymentType
    {
        TopUpOrder = 11
    }
}
