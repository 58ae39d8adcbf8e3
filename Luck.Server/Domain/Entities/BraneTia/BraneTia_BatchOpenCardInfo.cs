namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// 批量开卡信息
    /// </summary>
    public class BraneTia_BatchOpenCardInfo
    {
        /// <summary>
        /// 起始卡号
        /// </summary>
        public string StartCardID { get; set; }

        /// <summary>
        /// 结束卡号
        /// </summary>
        public string EndCardID { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 会员等级Id
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 规则编号
        /// </summary>
        public string RuleNumber { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }
    }
}
