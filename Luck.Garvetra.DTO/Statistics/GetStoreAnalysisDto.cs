using System.ComponentModel;

namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// Store totals row. Description texts are export column titles. Id has none, so it stays out
    /// of the export. Remaining balance is split into principal and gift, and so is top-up.
    /// </summary>
    public class GetStoreAnalysisDto
    {
        /// <summary>
        /// 门店id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        [Description("店铺名称")]
        public string ShopName { get; set; }
        /// <summary>
        /// 会员总数
        /// </summary>
        [Description("会员总数")]
        public int MemCount { get; set; }
        /// <summary>
        /// 售卡总金额
        /// </summary>
        [Description("售卡总金额")]
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 会员账户剩余总额
        /// </summary>
        [Description("会员账户剩余总额")]
        public decimal MemMoney { get; set; }
        /// <summary>
        /// 会员账户剩余本金
        /// </summary>
        [Description("会员账户剩余本金")]
        public decimal MemCapitalMoney { get; set; }
        /// <summary>
        /// 会员账户剩余赠送
        /// </summary>
        [Description("会员账户剩余赠送")]
        public decimal MemGivenMoney { get; set; }
        /// <summary>
        /// 销售总额
        /// </summary>
        [Description("销售总额")]
        public decimal SaleMoney { get; set; }
        /// <summary>
        /// 充值总额
        /// </summary>
        [Description("充值总额")]
        public decimal TopUpMoney { get; set; }
        /// <summary>
        /// 充值本金
        /// </summary>
        [Description("充值本金")]
        public decimal TopUpCapital { get; set; }
        /// <summary>
        /// 充值赠送
        /// </summary>
        [Description("充值赠送")]
        public decimal TopUpGiven { get; set; }
        /// <summary>
        /// 总收入
        /// </summary>
        [Description("总收入")]
        public decimal IncomeMoney { get; set; }
        /// <summary>
        /// 消费获得积分
        /// </summary>
        [Description("消费获得积分")]
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 礼品兑换积分
        /// </summary>
        [Description("礼品兑换积分")]
        public decimal PointTotalPoint { get; set; }
    }
}
