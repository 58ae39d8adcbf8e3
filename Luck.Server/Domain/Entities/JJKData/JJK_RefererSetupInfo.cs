namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 奖金推荐人数设置
    /// </summary>
    public class JJK_RefererSetupInfo
    {
        /// <summary>
        ///主键ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 一级返现
        /// </summary>
        public decimal Level1 { get; set; }
        /// <summary>
        /// 二级返现
        /// </summary>
        public decimal Level2 { get; set; }
        /// <summary>
        /// 三级返现
        /// </summary>
        public decimal Level3 { get; set; }
        /// <summary>
        /// 四级返现
        /// </summary>
        public decimal Level4 { get; set; }
        /// <summary>
        /// 五级返现
        /// </summary>
        public decimal Level5 { get; set; }
        /// <summary>
        /// 六级返现
        /// </summary>
        public decimal Level6 { get; set; }
        /// <summary>
        /// 七级返现
        /// </summary>
        public decimal Level7 { get; set; }
        /// <summary>
        /// 八级返现
        /// </summary>
        public decimal Level8 { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 无等级推荐人级差级别上限
        /// </summary>
        public int CkLevel { get; set; }
        /// <summary>
        /// 支付宝推荐人获得奖金方式（0微信1代付宝红包）
        /// </summary>
        public byte Recommendedway { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
    }
}
