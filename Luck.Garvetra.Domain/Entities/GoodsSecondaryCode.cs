using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Extra barcodes for a goods item; one goods id can have many rows, each with its own string
    /// id.
    /// </summary>
    public class GoodsSecondaryCode
    {
        public string Id { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsId { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public string SecondaryCode { get; set; }
        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }
    }
}
