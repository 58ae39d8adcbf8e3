using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品分类
    /// </summary>
    public class GoodsClass : GarvetraEntityBase
    {
        /// <summary>
        /// New categories start on shelf, with both the shelf flag and the status set to 1 (yes),
        /// since 2 means no.
        /// </summary>
        public GoodsClass()
        {
            // Flags use 1 for yes and 2 for no, so the default of 0 would match neither value.
            this.IsShelf = 1;
            this.ShelvesStatus = 1;
        }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 父节点ID
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 父节点列表
        /// </summary>
        public string ParentList { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public Int32 Sort { get; set; }

        /// <summary>
        /// 是否上架（1是，2否）
        /// </summary>
        public int IsShelf { get; set; }

        /// <summary>
        /// 上架状态（1是，2否）
        /// </summary>
        public int ShelvesStatus { get; set; }

    }
}
