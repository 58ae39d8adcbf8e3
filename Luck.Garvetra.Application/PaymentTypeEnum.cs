namespace Luck.Garvetra.Application
{
    /// <summary>
    /// PaymentType of a reservation paid at the cashier: 2 at the shop.
    /// </summary>
    public enum PaymentTypeEnum
    {
        XJZF = 2
    }
}
