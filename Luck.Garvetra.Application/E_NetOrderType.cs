using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>OrderType of a mini-program order (tbl_order_log): 16 mall, 17 group buying, 8 points goods.</summary>
    public enum E_NetOrderType
    {
        Shopping = (int)OrderTypeEnum.MpConsume,
        GroupBuy = (int)OrderTypeEnum.MpGroup,
        ApplyGroupBuy = (int)OrderTypeEnum.WxRedeemGift
    }
}
