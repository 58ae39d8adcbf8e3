namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商品分类表
    /// </summary>
    public class BraneTia_GoodsClass : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 上级分类ID
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 上级分类列表
        /// </summary> 
        public string ParentList { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        #endregion
    }
}
