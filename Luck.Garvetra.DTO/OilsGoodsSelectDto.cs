namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品(分类状态)
    /// </summary>
    public class OilsGoodsSelectDto
    {
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
       
        /// <summary>
        ///  状态
        /// </summary>
        public int State { get; set; }
    }
    /// <summary>
    /// 查询加油商品(分类状态)
    /// </summary>
    public class OilsGoodsSelect
    {
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
        /// <summary>
        /// 加油枪ID
        /// </summary>
        public string OilID { get; set; }
        /// <summary>
        ///  状态
        /// </summary>
        public int State { get; set; }
    }
    /// <summary>
    /// 加油商品选中商品的单价查询(分类状态)
    /// </summary>
    public class OilsGoodsClassSelectDto
    {
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 油品分类ID
        /// </summary>
        public string ClassID { get; set; }
    }
    /// <summary>
    /// 加油消费折扣加油商品查询
    /// </summary>
    public class OilGoodsReportSelectDto
    {
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 加油商品名称
        /// </summary>
        public string OilGoodName { get; set; }
    }
}
