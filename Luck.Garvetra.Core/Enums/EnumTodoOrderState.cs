namespace Luck.Garvetra.Enums
{
    /// <summary>
    /// State of a pending online order (OnlinePayTodoOrder): 0 waiting, 1 paid, 3 the order made
    /// and its ticket issued (QueryPayByBarcodePay, OilsOrderService read it so), then the ends a
    /// cancelled order and a failed third-party payment are written with, which read as failures.
    /// </summary>
    public enum EnumTodoOrderState
    {
        CANCELED = 2,
        THREEFAIL = 5
    }
}
