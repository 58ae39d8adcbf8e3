namespace Luck.Garvetra.Data.Enums
{
    /// <summary>An order's IsResting: 0 while it rests (open, unpaid), 1 once checked out.</summary>
    public enum OrderLogStatusEnum
    {
        挂单 = 0,
        结账 = 1
    }
}
