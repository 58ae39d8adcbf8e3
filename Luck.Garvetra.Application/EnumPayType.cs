using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// What a WeChat public-account payment pays for: the order type its merchant code and temporary
    /// order are kept under (11 a member top-up, 7 a WeChat mall order), and the pre-payment log's
    /// BillType of a mall order (4, which the payment callback books as a WeChat mall purchase).
    /// </summary>
    public enum EnumPayType
    {
        会员充值 = (int)OrderTypeEnum.TopUp,
        会员商城 = (int)OrderTypeEnum.WxMallConsume,
        会员微商城 = 4
    }
}
