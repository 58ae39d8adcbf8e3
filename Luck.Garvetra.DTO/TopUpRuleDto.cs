namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 充值规则
    /// </summary>
    public class TopUpRuleDto
    {
        /// <summary>
        /// 规则备注名
        /// </summary>
        public string RuleRemark { get; set; }

        /// <summary>
        /// 赠送比例
        /// </summary>
        public string RulePercent { get; set; }

        /// <summary>
        /// 固定金额
        /// </summary>
        public decimal RuleMoney { get; set; }
    }
}
