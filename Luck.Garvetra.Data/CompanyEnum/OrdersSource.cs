using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>Source of an order (OrderSourceEnum's numbers): 5 the WeChat mini program.</summary>
    public enum OrdersSource
    {
        WeChatSmartProgram = (int)OrderSourceEnum.MP
    }
}
