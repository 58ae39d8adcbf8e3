using System.ComponentModel;

namespace Luck.Garvetra.DTO.Statistics
{
    /// <summary>
    /// Fuel sales per product and store. PriceAvg is PayMoney divided by Number, e.g. 700 over 100
    /// gives 7.
    /// </summary>
    public class OilsSaleData
    {
        /// <summary>
        /// 油品名称
        /// </summary>
        [Description("油品名称")]
        public string OilsName { get; set; }
        /// <summary>
        /// 销售数量
        /// </summary>
        [Description("销售数量")]
        public decimal Number { get; set; }
        /// <summary>
        /// 销售总额
        /// </summary>
        [Description("销售总额")]
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 实收总额
        /// </summary>
        [Description("实收总额")]
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 实收平均单价
        /// </summary>
        [Description("实收平均单价")]
        public decimal PriceAvg { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店名称")]
        public string ShopName { get; set; }
    }
}
