namespace Luck.Garvetra.Application
{
    /// <summary>Source of the opening-balance top-up order by registration source (0 from 0, 3 from 1/3, 4 from 2/4, 5 from 5, 1 from 6, 2 from 7).</summary>
    public enum RelationSource
    {
        后台注册 = 0,
        移动开卡 = 1,
        展示卡绑定 = 2,
        POS注册 = 3,
        微信注册 = 4,
        会员审核 = 5
    }
}
