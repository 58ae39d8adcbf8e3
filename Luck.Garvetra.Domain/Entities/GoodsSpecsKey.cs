using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品属性名称，如:颜色、尺码、型号...
    /// </summary>
    public class GoodsSpecsKey:GarvetraEntityBase
    {
        /// <summary>
        /// 属性名称，如:颜色
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 属性排序
        /// </summary>
        public Int32 SpecsSort { get; set; }
      

    }
}
