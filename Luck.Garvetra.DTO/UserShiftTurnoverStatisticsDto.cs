using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工交班查询模型
    /// </summary>
    public class UserShiftTurnoverStatisticsInputDto
    {
        #region 业绩统计-会员卡
        /// <summary>
        /// 1.会员卡业绩：开卡笔数
        /// </summary>
        public int OpenCardNum { get; set; }

        /// <summary>
        /// 开卡明细
        /// </summary>
        public string  OpenCardDetail { get; set; }

        /// <summary>
        /// 新办会员卡支付总额
        /// </summary>
        public decimal SaleCardAmount { get; set; }

        /// <summary>
        /// 续费现金金额
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }

        /// <summary>
        /// 续费刷卡金额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }

        /// <summary>
        /// 散客消费笔数
        /// </summary>
        public int SankeConsumeCount { get; set; }

        /// <summary>
        ///  会员消费笔数
        /// </summary>
        public int MemberConsumeCount { get; set; }

        /// <summary>
        /// 散客消费总额
        /// </summary>
        public decimal SankeConsumeTotalAmount { get; set; }

        /// <summary>
        /// 散客消费表
        /// </summary>
        public string SankeConsumeDetail { get; set; }

        /// <summary>
        /// 会员消费总额
        /// </summary>
        public decimal MemberConsumeTotalAmount { get; set; }

        /// <summary>
        /// 会员消费表
        /// </summary>
        public string MemberConsumeDetail { get; set; }

        /// <summary>
        /// 兑换总额
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值表
        /// </summary>
        public string TopUpDetail { get; set; }

        /// <summary>
        /// 会员卡充次金额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 会员卡表
        /// </summary>
        public string RechargeCountDetail { get; set; }

        /// <summary>
        /// 提现总额
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }

        /// <summary>
        /// 退货退款总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 退换货表
        /// </summary>
        public string ReturnGoodsDetail { get; set; }

        /// <summary>
        /// 综合收入
        /// </summary>
        public decimal TotalInCome { get; set; }

        /// <summary>
        /// 综合表
        /// </summary>
        public string TotalInComeDetail { get; set; }


        #endregion

        /// <summary>
        /// 交班状态（1：交班，0：取消交班）
        /// </summary>
        public int TurnOverStatus { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        public long TurnOverTime { get; set; }
    }

    /// <summary>
    /// 员工交班返回模型
    /// </summary>
    public class UserShiftTurnoverStatisticsOutDto
    {

        /// <summary>
        /// 主键Id
        /// </summary>
        public string  Id { get; set; }

        /// <summary>
        /// 统计时间
        /// </summary>
        public long StatisticalTime { get; set; }

        /// <summary>
        /// 1.会员卡业绩：开卡笔数
        /// </summary>
        public int OpenCardNum { get; set; }

        /// <summary>
        /// 新办会员卡支付总额
        /// </summary>
        public decimal SaleCardAmount { get; set; }


        /// <summary>
        /// 消费总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }

      
        /// <summary>
        /// 消费表
        /// </summary>
        public string ConsumeDetail { get; set; }

        /// <summary>
        /// 优惠表
        /// </summary>
        public string PreferentialDetail { get; set; }

        /// <summary>
        /// 兑换总额
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 充值表
        /// </summary>
        public string TopUpDetail { get; set; }

        /// <summary>
        /// 会员卡充次金额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }

        /// <summary>
        /// 会员卡表
        /// </summary>
        public string RechargeCountDetail { get; set; }

        /// <summary>
        /// 提现总额
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }

        /// <summary>
        /// 退货退款总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }

        /// <summary>
        /// 退换货表
        /// </summary>
        public string ReturnGoodsDetail { get; set; }

        /// <summary>
        /// 综合收入
        /// </summary>
        public decimal TotalInCome { get; set; }

        /// <summary>
        /// 综合表
        /// </summary>
        public string TotalInComeDetail { get; set; }

        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }

        /// <summary>
        /// 充次优惠表
        /// </summary>
        public string RechargeCountPreferentialDetail { get; set; }

        /// <summary>
        /// 交班人名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 交班门店
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 交班时间
        /// </summary>
        public long TurnOverTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 会员卡续费现金
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }

        /// <summary>
        /// 会员卡续费刷卡
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }

        /// <summary>
        /// 新办会员卡表
        /// </summary>
        public string SaleCardDetail { get; set; }

        /// <summary>
        /// 会员卡续费统计
        /// </summary>
        public decimal MemberDelayTotalAmount { get; set; }

        /// <summary>
        /// 会员卡续费表
        /// </summary>
        public string MemberDelayDetail { get; set; }
    }

    /// <summary>
    /// 交班统计查询条件
    /// </summary>
    public class UserShiftFilterDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 用户账号
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 所属门店
        /// </summary>
        public string ShopID { get; set; }
    }
}
