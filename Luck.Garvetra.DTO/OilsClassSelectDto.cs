namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 加油商品油品分类(分类状态)
    /// </summary>
    public class OilsClassSelectDto
    {
        /// <summary>
        /// 油品分类编码
        /// </summary>
        public string ClassID { get; set; }
        /// <summary>
        /// 油品分类名称
        /// </summary>
        public string ClassName { get; set; }
    }
}
