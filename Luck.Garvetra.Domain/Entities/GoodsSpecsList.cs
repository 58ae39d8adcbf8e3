using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商城规格明细
    /// </summary>
   public class GoodsSpecsList
    {
        /// <summary>
        /// One key and value pair of a goods item's specification; per the SoftNum comment, with
        /// stored ids 1 and 16 the value maps to 15.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 规格主表ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 规格键ID
        /// </summary>
        public string SpecsKeyID { get; set; }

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
