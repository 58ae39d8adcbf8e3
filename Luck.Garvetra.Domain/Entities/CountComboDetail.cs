using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 次数组合商品明细
    /// </summary>
    public class CountComboDetail
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 组合商品ID
        /// </summary>
        public string ComboID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }

        /// <summary>
        /// 有效值
        /// </summary>
        public int EffectiveValue { get; set; }

        /// <summary>
        /// 有效期类型（1天，2月，3年）
        /// </summary>
        public int EffectiveType { get; set; }

        #region 通用字段

        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public string ShopID { get; set; }

        #endregion
    }
}
