namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员余额变动统计
    /// </summary>
    public class WxMoneyLogReportDto
    {
        /// <summary>
        /// 余额变动
        /// </summary>
        public decimal ChangeMoney { get; set; }
        /// <summary>
        /// 变动单号
        /// </summary>
        public string ChangeInfo { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 账户类型 0余额账户,1返利账户,2订金账户
        /// </summary>
        public int AccountType { get; set; }
    }
}
