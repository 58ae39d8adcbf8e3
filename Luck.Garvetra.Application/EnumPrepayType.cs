using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>Source of a temporary order paid online in the WeChat public account (OrderSourceEnum.WeChat).</summary>
    public enum EnumPrepayType
    {
        OnLine = (int)OrderSourceEnum.WeChat
    }
}
