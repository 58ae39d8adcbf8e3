namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a pending online order (OnlinePayTodoOrder): 0 written and waiting for payment, 6
    /// paid and waiting to be confirmed (the two states a cancel still applies to).
    /// </summary>
    public enum TodoOrderStateEnum
    {
        TodoOrder = 0,
        Free = 0,
        WaitConfirm = 6
    }
}
