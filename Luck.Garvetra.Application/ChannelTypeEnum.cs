using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>Source of an order: 4 WeChat (OrderSourceEnum.WeChat).</summary>
    public enum ChannelTypeEnum
    {
        微信 = (int)OrderSourceEnum.WeChat
    }
}
