namespace Luck.Garvetra.Application
{
    /// <summary>BillType of a pre-payment log: 4 a mall order (the payment callback matches 4).</summary>
    public enum EmPrePayBillType
    {
        MallOrder = 4
    }
}
