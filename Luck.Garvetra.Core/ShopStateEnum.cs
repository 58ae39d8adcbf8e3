namespace Luck.Garvetra.Core
{
    /// <summary>ShopInfo.State: 1 a shop in use (not deleted).</summary>
    public static class ShopStateEnum
    {
        public const int Using = 1;
    }
}
