namespace Luck.Garvetra.Application
{
    /// <summary>LimitShopWay of an activity: 1 every shop (2 the shops in LimitShop).</summary>
    public enum Activity_LimitShopWayEnum
    {
        All = 1
    }
}
