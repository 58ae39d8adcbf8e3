namespace Luck.Garvetra.Core
{
    /// <summary>ShopInfo.IsMasterShop: 1 the head shop.</summary>
    public enum IsMasterShopEnum
    {
        Yes = 1
    }
}
