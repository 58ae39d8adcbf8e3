namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of a pending online order: 1 the cashier's oil order, 2 the mini program's restaurant
    /// bill, then a WeChat payment page and a member's payment code.
    /// </summary>
    public enum TodoOrderSourceEnum
    {
        WeChat = 3,
        MemCardPayingCode = 4
    }
}
