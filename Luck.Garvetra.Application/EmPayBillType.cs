using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>The source a mall order's temporary order is held under: the mini program (OrderSourceEnum.MP).</summary>
    public enum EmPayBillType
    {
        ShopMallPayTemp = (int)OrderSourceEnum.MP
    }
}
