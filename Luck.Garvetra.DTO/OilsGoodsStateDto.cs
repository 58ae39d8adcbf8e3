namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品(分类状态)
    /// </summary>
    public class OilsGoodsStateDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 加油商品状态
        /// </summary>
        public int State { get; set; }
    }
}
