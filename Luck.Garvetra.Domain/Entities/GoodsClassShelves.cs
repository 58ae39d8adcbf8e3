namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 门店分类货架
    /// </summary>
    public class GoodsClassShelves:GarvetraEntityBase
    {
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string ClsId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get;set;}

        /// <summary>
        /// 排序
        /// </summary>
        public int SortNum { get; set; }

        /// <summary>
        /// 是否上架（1是，2否）
        /// </summary>
        public int IsShelf { get; set; }

        /// <summary>
        /// 上架状态（1是，2否）
        /// </summary>
        public int ShelvesStatus { get; set; }

        /// <summary>
        /// 是否自已设置上下架状态（1是，2否）
        /// </summary>
        public int IsOwnSetup { get; set; }

    }
}
