namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 计次卡项目
    /// </summary>
    public class BraneTia_MemLevelCount : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 赠送次数
        /// </summary>
        public decimal Qty { get; set; }
        #endregion

        #region 关联字段
        #endregion
    }
}
