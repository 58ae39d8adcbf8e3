namespace Luck.Garvetra.Core
{
    /// <summary>ShopInfo.IsMasterShop: 1 the head shop.</summary>
    public static class IsMasterShopEnum
    {
        public const int Yes = 1;
    }
}
