using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商城规格明细
    /// </summary>
    public class GoodsSpecsDetail
    {
        /// <summary>
        /// Links one specification to a key and value pair; SoftNum follows the same ordinal rule
        /// as GoodsSpecsList.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 规格值ID
        /// </summary>
        public string GoodsSpecsID { get; set; }
        /// <summary>
        /// 规格键ID
        /// </summary>
        public string SpecsKeyID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 规格值ID
        /// </summary>
        public string SpecsValueID { get; set; }
        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }

        /// <summary>
        /// 规格存储对应id为1,16 规格值对应16-1=15
        /// </summary>
        public Int32 SoftNum { get; set; }
    }
}
