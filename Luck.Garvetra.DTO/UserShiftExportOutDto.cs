using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工交班返回模型
    /// </summary>
    public class UserShiftExportOutDto
    {

        /// <summary>
        /// 主键Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 交班人名称
        /// </summary>
        [Description("交班人")]
        public string UserName { get; set; }

        /// <summary>
        /// 1.会员卡业绩：开卡笔数
        /// </summary>
        [Description("新增会员")]
        public int OpenCardNum { get; set; }        

        /// <summary>
        /// 会员卡支付总额
        /// </summary>
        [Description("会员卡收入")]
        public string CardTotalIncomeAmount { get; set; }

        /// <summary>
        ///  充值金额
        /// </summary>
        [Description("充值金额")]
        public string TopUpTotalAmount { get; set; }

        /// <summary>
        /// 会员卡充次金额
        /// </summary>
        [Description("充次总额")]
        public string RechargeCountTotalAmount { get; set; }
        
        /// <summary>
        /// 消费总额
        /// </summary>
        [Description("消费总额")]
        public string ConsumeTotalAmount { get; set; }

        /// <summary>
        /// 退货退款总额
        /// </summary>
        [Description("退换货总额")]
        public string ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 综合收入
        /// </summary>
        [Description("综合收入")]
        public string TotalInCome { get; set; }

        /// <summary>
        /// 交班门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        [Description("交班时间")]
        public string TurnOverTime { get; set; }

    }
}
