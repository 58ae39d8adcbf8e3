namespace Luck.Server.Application
{
    /// <summary>
    /// 支付宝小程序广告展示状态（tbl_complist.IsShowAD：0 不展示，1 展示，2 24小时不展示）
    /// </summary>
    public static class AlipayAppletAdIsShow
    {
        public const int No = 0;
        public const int Yes = 1;
        public const int NotShow = 2;
    }
}
