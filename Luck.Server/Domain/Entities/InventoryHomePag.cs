using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 虚拟库存信息--总详情接口返回对象
    /// </summary>
    public class InventoryHomePag 
    { 
        #region 显示结果
        /// <summary>
        /// 商品分类
        /// </summary>
        public string CategoryNumbe { get; set; }
        /// <summary>
        /// 商品种类
        /// </summary>
        public string GoodsNumber { get; set; } 
        /// <summary>
        /// 库存成本
        /// </summary>
        public decimal SumAveragePrice { get; set; }
        #endregion
    }
}
