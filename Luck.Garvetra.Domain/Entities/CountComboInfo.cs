namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 次数组合商品
    /// </summary>
    public class CountComboInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 组合编码
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 组合名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 组合图片
        /// </summary>
        public string ComboImg { get; set; }

        /// <summary>
        /// 单条价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 次数
        /// </summary>
        public int TotalNum { get; set; }

        /// <summary>
        /// 是否可得积分（1允许，2不允许）
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 得积分规则（前1后2倍数，3单价）
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        ///是否可用（1可用，2不可用）
        /// </summary>
        public int IsEnable { get; set; }
    }
}
