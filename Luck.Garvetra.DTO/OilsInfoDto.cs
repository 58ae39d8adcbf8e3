namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油品分类
    /// </summary>
    public class OilsInfoDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 油品分类名称
        /// </summary>
        public string OilsName { get; set; }
    }
}
