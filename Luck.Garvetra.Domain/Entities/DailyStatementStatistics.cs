using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 账目统计表
    /// </summary>	
    public class DailyStatementStatistics : EntityBase<string>
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 操作门店唯一UID
        /// </summary>
        public string OperatorUid { get; set; }
        /// <summary>
        /// 统计开始日期
        /// </summary>
        public long StatisticalDate { get; set; }
        /// <summary>
        /// 开卡数量
        /// </summary>
        public int OpenCardNum { get; set; }
        /// <summary>
        /// 开卡人次详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string OpenCardDetail { get; set; }
        /// <summary>
        /// 销卡总金额
        /// </summary>
        public decimal SaleCardAmount { get; set; }
        /// <summary>
        /// 会员挂账总现金余额
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }
        /// <summary>
        /// 会员挂账总赠送金额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }
        /// <summary>
        /// 散客次数
        /// </summary>
        public int SankeConsumeCount { get; set; }
        /// <summary>
        /// 会员次数
        /// </summary>
        public int MemberConsumeCount { get; set; }
        /// <summary>
        /// 散客总消费
        /// </summary>
        public decimal SankeConsumeTotalAmount { get; set; }
        /// <summary>
        /// 散客消费详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string SankeConsumeDetail { get; set; }
        /// <summary>
        /// 会员总消费
        /// </summary>
        public decimal MemberConsumeTotalAmount { get; set; }
        /// <summary>
        /// 会员消费详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string MemberConsumeDetail { get; set; }
        /// <summary>
        /// 积分兑换商品兑换消费总积分
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }
        /// <summary>
        /// 会员充值总金额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }
        /// <summary>
        /// 会员充值次数
        /// </summary>
        public int MemberTopUpCount { get; set; }
        /// <summary>
        /// 会员充值详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string TopUpDetail { get; set; }
        /// <summary>
        /// 会员充次
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }
        /// <summary>
        /// 会员充次次数
        /// </summary>
        public int MemberRechargeCount { get; set; }
        /// <summary>
        /// 会员充次详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string RechargeCountDetail { get; set; }
        /// <summary>
        /// 部分提现
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }
        /// <summary>
        /// 退赠
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }
        /// <summary>
        /// 退赠详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string ReturnGoodsDetail { get; set; }
        /// <summary>
        /// 总营业额
        /// </summary>
        public decimal TotalInCome { get; set; }
        /// <summary>
        /// 总营业额详情 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string TotalInComeDetail { get; set; }
        /// <summary>
        /// 散客优惠统计 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string SankePreferentialDetail { get; set; }
        /// <summary>
        /// 会单优惠统计 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string MemberPreferentialDetail { get; set; }
        /// <summary>
        /// 会员充值赠送金额
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }
        /// <summary>
        /// 会员充次优惠统计 [tradeNUM:"交易流水号",memName:"会员名",cardNum:"卡号",cardState:"卡状态"]
        /// </summary>
        public string RechargeCountPreferentialDetail { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public DailyStatementStatistics()
        {
        }
        #endregion
    }
}
