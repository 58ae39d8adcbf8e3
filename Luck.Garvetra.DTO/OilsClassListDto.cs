namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品油品分类(分类状态)
    /// </summary>
    public class OilsClassListDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 油品分类编码
        /// </summary>
        public string ClassID { get; set; }
        /// <summary>
        /// 油品分类名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 计量方式
        /// </summary>
        public int LimitLevelWay { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public string LimitLevel { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string LimitLevelName { get; set; }
    }
}
