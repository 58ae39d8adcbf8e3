namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油枪(分类状态)
    /// </summary>
    public class OilsGunDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilsGunNumber { get; set; }
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 油枪状态
        /// </summary>
        public int State { get; set; }
    }
    /// <summary>
    /// 油枪
    /// </summary>
    public class OilGunReportSelectDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilsGunNumber { get; set; }
    }
    /// <summary>
    /// 油枪(商品分类状态)
    /// </summary>
    public class OilsGunGoodDto: OilsGunDto
    {
        /// <summary>
        /// 商品状态
        /// </summary>
        public int OilGoodState { get; set; }
    }
    /// <summary>
    /// 油枪(分类状态)
    /// </summary>
    public class OilsGunStateDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 油枪状态
        /// </summary>
        public int State { get; set; }
    }
    /// <summary>
    /// 油枪(分类状态)
    /// </summary>
    public class OilsGunListDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilsGunNumber { get; set; }
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 油枪状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
        /// <summary>
        /// 商品状态
        /// </summary>
        public int OilGoodState { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
    }
    /// <summary>
    /// 油枪(分类状态)
    /// </summary>
    public class OilsGunOrderList
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilsGunNumber { get; set; }
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 加油商品分类ID
        /// </summary>
        public string OilGoodClassID { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
        /// <summary>
        /// 加油商品名称单价
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 折扣ID
        /// </summary>
        public string LevelID { get; set; }
    }
}
