namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a pending online order whose check failed when it was taken.
    /// </summary>
    public enum TodoOrderStatus
    {
        CheckFailure = 4
    }
}
