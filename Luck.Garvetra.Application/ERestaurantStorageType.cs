using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>The order type a restaurant order's payment merchant code is looked up by: the restaurant order (OrderTypeEnum.Restaurant).</summary>
    public enum ERestaurantStorageType
    {
        WxMicroMall = (int)OrderTypeEnum.Restaurant
    }
}
