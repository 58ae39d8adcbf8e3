using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Report
{
    /// <summary>
    /// Recharge statistics for the restaurant applet home page; the counts are ints and the amounts
    /// are decimals.
    /// </summary>
    public class RestaurantAppletRechargeDto
    {
        /// <summary>
        /// 总充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }


        /// <summary>
        /// 会员充值次数
        /// </summary>
        public int MemberTopUpCount { get; set; }

        /// <summary>
        /// 消费详情
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }

        /// <summary>
        /// 总充值赠送金额
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }

        /// <summary>
        /// 会员消耗次数
        /// </summary>
        public int MemberRechargeNum { get; set; }
        /// <summary>
        /// 散客消耗次数
        /// </summary>
        public int SankeRechargeNum { get; set; }
        /// <summary>
        /// 充值总次数
        /// </summary>
        public int RechargeTotalNum { get; set; }


        /// <summary>
        /// 当月充值金额
        /// </summary>
        public decimal MonthRechargeTotalAmount { get; set; }
    }
}
