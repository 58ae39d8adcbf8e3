namespace Luck.Garvetra.Application
{
    /// <summary>Status of an order: 0 unpaid, 5 cancelled, 7 refunded (the order states the goods reports leave out).</summary>
    public enum BillStatus
    {
        Undone = 0,
        Cancel = 5,
        Invalid = 7
    }
}
