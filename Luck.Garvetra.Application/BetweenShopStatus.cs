namespace Luck.Garvetra.Application
{
    /// <summary>CloseBetweenShop of the company settings: 1 members stay in their own shop.</summary>
    public enum BetweenShopStatus
    {
        Open = 1
    }
}
