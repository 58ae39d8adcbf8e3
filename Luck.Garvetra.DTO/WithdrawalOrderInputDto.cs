namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 提现单
    /// </summary>
    public class WithdrawalOrderInputDto
    {
        /// <summary>
        /// 微信提现账户ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 提现折扣
        /// </summary>
        public decimal WithdrawPrecent { get; set; }
        /// <summary>
        /// 提现金额
        /// </summary>
        public decimal WithdrawQuota { get; set; }

        /// <summary>
        /// 扣除金额
        /// </summary>
        public decimal DeductQuota { get; set; }
        /// <summary>
        /// 提现密码
        /// </summary>
        public string MemPassword { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }

    /// <summary>
    /// 转账单
    /// </summary>
    public class MoneyTransferInputDto
    {
        /// <summary>
        /// 转出微信提现账户ID
        /// </summary>
        public string ZCMemID { get; set; }
        /// <summary>
        /// 转入微信提现账户ID
        /// </summary>
        public string ZRMemID { get; set; }
        /// <summary>
        /// 转账金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 提现密码
        /// </summary>
        public string MemPassword { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
