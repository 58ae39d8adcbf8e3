using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>Source of an order: 5 the mini program (OrderSourceEnum.MP).</summary>
    public enum FromSourceEnum
    {
        小程序 = (int)OrderSourceEnum.MP
    }
}
