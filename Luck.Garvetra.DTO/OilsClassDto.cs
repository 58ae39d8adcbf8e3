namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品油品分类(分类状态)
    /// </summary>
    public class OilsClassDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 计量方式
        /// </summary>
        public int LimitLevelWay { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public string LimitLevel { get; set; }
    }
}
