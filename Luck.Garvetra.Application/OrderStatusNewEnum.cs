namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Status of an order (OrderStatusEnum): 4 completed.
    /// </summary>
    public enum OrderStatusNewEnum
    {
        Completed = 4
    }
}
