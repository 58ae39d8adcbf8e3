using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>The order type a mini-program mall order is paid and held under (OrderTypeEnum.MpConsume).</summary>
    public enum EmPayMerchantCodeType
    {
        ShopMallPay = (int)OrderTypeEnum.MpConsume
    }
}
