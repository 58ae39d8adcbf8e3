using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>The order type a shop's merchant code is looked up for: a card paid for online is a card sale.</summary>
    public enum MerchantCodeConfigFunction
    {
        领卡商户号自定义 = (int)OrderTypeEnum.SellingCard
    }
}
