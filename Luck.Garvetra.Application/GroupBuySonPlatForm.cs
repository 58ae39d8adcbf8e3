namespace Luck.Garvetra.Application
{
    /// <summary>auth_plat of a group-buy voucher: 1, 4 and 6 are Meituan's, 3 Douyin (as the literal copies of the statistics read them).</summary>
    public enum GroupBuySonPlatForm
    {
        Meituan = 1,
        Douyin = 3,
        MeituanShop = 4,
        Meituancoupon = 6
    }
}
