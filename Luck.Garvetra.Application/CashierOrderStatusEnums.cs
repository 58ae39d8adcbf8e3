namespace Luck.Garvetra.Application
{
    /// <summary>Status of a restaurant order: 4 checked out.</summary>
    public enum CashierOrderStatusEnums
    {
        Completed = 4
    }
}
