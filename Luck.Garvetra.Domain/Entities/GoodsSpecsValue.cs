using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品属性名称值，如:颜色:红色，颜色:黄色
    /// 属性值中不能包含@@、|&#124;、{{和}}符号
    /// </summary>
    public class GoodsSpecsValue:GarvetraEntityBase
    {
        /// <summary>
        /// 属性名称id
        /// </summary>
        public string SpecsId { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 属性值，如红色
        /// </summary>
        public string SpecsValue { get; set; }

        /// <summary>
        /// 属性排序
        /// </summary>
        public Int32 SpecsSort { get; set; }
     

    }
}
