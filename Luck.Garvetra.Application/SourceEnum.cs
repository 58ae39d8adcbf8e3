using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>Source of an order: 5 the mini program.</summary>
    public enum SourceEnum
    {
        小程序 = (int)OrderSourceEnum.MP
    }
}
