namespace Luck.Garvetra.Application
{
    /// <summary>Status of an order (OrderStatusEnum's numbers): 4 completed, 5 cancelled.</summary>
    public enum EnumOrderStatus
    {
        Unpaid = 0,
        Completed = 4,
        Cancelled = 5
    }
}
