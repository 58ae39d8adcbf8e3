namespace Luck.Garvetra.Application
{
    /// <summary>IsAllowWechatShow of a coupon: 1 shown on WeChat.</summary>
    public enum ConponShowType
    {
        是 = 1
    }
}
