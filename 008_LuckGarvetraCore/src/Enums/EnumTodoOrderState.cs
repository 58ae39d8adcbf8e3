namespace Luck.Garvetra.Enums
{
    /// <summary>
    /// State of a pending online order (OnlinePayTodoOrder): 0 waiting, 1 paid, then the ends a
    /// cancelled order and a failed third-party payment are written with.
    /// </summary>
    public enum EnumTodoOrderState
    {
        CANCELED = 2,
        THREEFAIL = 3
    }
}
