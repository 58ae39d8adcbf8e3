namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油卡消费小票使用
    /// </summary>
    public class OilsOrderDetailPrintOutputDto
    {
        /// <summary>
        /// 商品类型(0-交易项目;3-油品)
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品单位
        /// </summary>
        public string MeasureUnit { get; set; }

        /// <summary>
        /// Pump nozzle number, printed on oil-card receipts and carried as text, so leading zeros
        /// stay as entered.
        /// </summary>
        public string OilGunNum { get; set; }

        /// <summary>
        /// Promotion text for this line, shown on the receipt as given.
        /// </summary>
        public string ActivityInfo { get; set; }
    }
}
