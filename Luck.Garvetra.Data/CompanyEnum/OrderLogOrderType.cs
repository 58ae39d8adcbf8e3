using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>OrderType of the online orders in tbl_order_log: 7 the WeChat mall, 16 the mini-program mall, 17 group buying.</summary>
    public enum OrderLogOrderType
    {
        MallOrder = (int)OrderTypeEnum.WxMallConsume,
        MPMallOrderType = (int)OrderTypeEnum.MpConsume,
        GroupBuyOrderType = (int)OrderTypeEnum.MpGroup
    }
}
