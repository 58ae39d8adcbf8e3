using System.ComponentModel;

namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// Per-card recharge row; Id is the card record, while MemId links back to the member.
    /// </summary>
    public class GetMemberAnalysisDto
    {
        /// <summary>
        /// 会员卡表ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店名称")]
        public string ShopName { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 累计充值金额
        /// </summary>
        [Description("累计充值金额")]
        public decimal CZmoney { get; set; }
        /// <summary>
        /// 剩余充值金额
        /// </summary>
        [Description("剩余充值金额")]
        public decimal SYCZmoney { get; set; }
        /// <summary>
        /// 充值赠送金额
        /// </summary>
        [Description("充值赠送金额")]
        public decimal CZZYMoney { get; set; }
        /// <summary>
        /// 剩余充值赠送金额
        /// </summary>
        [Description("剩余充值赠送金额")]
        public decimal SYCZZYMoney { get; set; }
    }

    /// <summary>
    /// Same as GetMemberAnalysisDto but without Id and MemId, so the export has no internal keys.
    /// The column order follows the property order.
    /// </summary>
    public class GetMemberAnalysisExportDto
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店名称")]
        public string ShopName { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 累计充值金额
        /// </summary>
        [Description("累计充值金额")]
        public decimal CZmoney { get; set; }
        /// <summary>
        /// 剩余充值金额
        /// </summary>
        [Description("剩余充值金额")]
        public decimal SYCZmoney { get; set; }
        /// <summary>
        /// 充值赠送金额
        /// </summary>
        [Description("充值赠送金额")]
        public decimal CZZYMoney { get; set; }
        /// <summary>
        /// 剩余充值赠送金额
        /// </summary>
        [Description("剩余充值赠送金额")]
        public decimal SYCZZYMoney { get; set; }
    }
}
