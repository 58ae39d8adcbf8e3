namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    ///     小程序首页商品维护
    /// </summary>
    public  class MpHomeSettingGood
    {
        /// <summary>
        /// 主键编号
        /// </summary>        
        public string Id { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>        
        public string GoodsID { get; set; }

        /// <summary>
        /// 公司标识
        /// </summary>        
        public int CompID { get; set; }
    }
}
