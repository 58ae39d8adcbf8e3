using System.ComponentModel;

namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// Header totals for member analysis: member count plus summed balance, spend and top-ups.
    /// </summary>
    public class MemAnalysisHeadDataDto
    {
        /// <summary>
        /// 会员数量
        /// </summary>
        public int MemCount { get; set; }
        /// <summary>
        /// 会员账户余额
        /// </summary>
        public decimal MemSurplusMoney { get; set; }
        /// <summary>
        /// 会员消费金额
        /// </summary>
        public decimal MemConsumeMoney { get; set; }
        /// <summary>
        /// 会员充值总额
        /// </summary>
        public decimal MemTopUpTotalMoney { get; set; }
    }
    /// <summary>
    /// Member name and amount pair, for a per-member spend chart.
    /// </summary>
    public class MemConsumeMoneyDto
    {
        public string CardName { get; set; }
        public decimal Money { get; set; }
    }
    /// <summary>
    /// One member row on screen; MemDelStatus is carried for display logic and has no place in the
    /// export type.
    /// </summary>
    public class MemAnalysisTableDataDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 会员账户金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 汽油账户余额
        /// </summary>
        public decimal PetrolMoney { get; set; }
        /// <summary>
        /// 柴油账户余额
        /// </summary>
        public decimal DieselOilMoney { get; set; }
        /// <summary>
        /// 天然气账户余额
        /// </summary>
        public decimal NaturalGasMoney { get; set; }
        /// <summary>
        /// 会员消费金额
        /// </summary>
        public decimal ConsumeMoney { get; set; }
        /// <summary>
        /// 会员充值金额
        /// </summary>
        public decimal TopUpMoney { get; set; }
        public int MemDelStatus { get; set; }
    }

    /// <summary>
    /// Export twin of the table row. Each Description text becomes the column title, so changing
    /// one renames a spreadsheet column. Only Id has no title. ShopName is headed 店铺名称 even though
    /// its summary reads 门店名称.
    /// </summary>
    public class ExportMemAnalysisTableDataDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        [Description("会员名称")]
        public string CardName { get; set; }
        /// <summary>
        /// 会员电话
        /// </summary>
        [Description("会员电话")]
        public string Mobile { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        [Description("会员等级")]
        public string LevelName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("店铺名称")]
        public string ShopName { get; set; }
        /// <summary>
        /// 会员账户金额
        /// </summary>
        [Description("会员账户金额")]
        public decimal Money { get; set; }
        /// <summary>
        /// 汽油账户余额
        /// </summary>
        [Description("汽油账户余额")]
        public decimal PetrolMoney { get; set; }
        /// <summary>
        /// 柴油账户余额
        /// </summary>
        [Description("柴油账户余额")]
        public decimal DieselOilMoney { get; set; }
        /// <summary>
        /// 天然气账户余额
        /// </summary>
        [Description("天然气账户余额")]
        public decimal NaturalGasMoney { get; set; }
        /// <summary>
        /// 会员消费金额
        /// </summary>
        [Description("会员消费金额")]
        public decimal ConsumeMoney { get; set; }
        /// <summary>
        /// 会员充值金额
        /// </summary>
        [Description("会员充值金额")]
        public decimal TopUpMoney { get; set; }
    }
}
