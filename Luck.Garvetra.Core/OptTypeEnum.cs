namespace Luck.Garvetra.Core
{
    /// <summary>ShopManagerUpdateDto.OptType, the change the manage center asks for on a shop.</summary>
    public static class OptTypeEnum
    {
        public const int ExpTime = 1;
        public const int OperatorNum = 2;
        public const int KDPaySign = 3;
        public const int State = 4;
        public const int UpdateShopDalayTime = 5;
        public const int InitShopOil = 6;
    }
}
