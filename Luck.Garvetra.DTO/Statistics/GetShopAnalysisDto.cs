using System.ComponentModel;

namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// 门店统计
    /// </summary>
    public class GetShopAnalysisDto
    {
        /// <summary>
        /// 门店id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店名称")]
        public string ShopName { get; set; }
        /// <summary>
        /// 会员总数
        /// </summary>
        [Description("会员总数")]
        public int MemberNum { get; set; }
        /// <summary>
        /// 新增会员总数
        /// </summary>
        [Description("新增会员总数")]
        public int MemCount { get; set; }
        /// <summary>
        /// 售卡总金额
        /// </summary>
        [Description("售卡总金额")]
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 会员剩余金额
        /// </summary>
        [Description("会员剩余金额")]
        public decimal MemMoney { get; set; }
        /// <summary>
        /// 销售总金额
        /// </summary>
        [Description("销售总金额")]
        public decimal SaleMoney { get; set; }
        /// <summary>
        /// 充值总金额
        /// </summary>
        [Description("充值总金额")]
        public decimal TopUpMoney { get; set; }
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
