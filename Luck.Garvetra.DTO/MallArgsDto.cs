namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 系统参数返回对象
    /// </summary>
    public class MallArgsDto
    {
        /// <summary>
        /// 金额精度
        /// </summary>
        public int MoneyPrecision { get; set; }

        /// <summary>
        /// 积分精度
        /// </summary>
        public int PointPrecision { get; set; }
        /// <summary>
        /// 是否开启了安全(0关闭,1开启)
        /// </summary>
        public int IsEnableSecurityPwd { get; set; }
    }
}
