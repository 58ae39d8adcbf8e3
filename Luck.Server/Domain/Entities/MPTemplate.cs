namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 公众号模板
    /// </summary>
    public class MPTemplate
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模板类ID
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 模板URL
        /// </summary>
        public string TemplateUrl { get; set; }

        /// <summary>
        /// 模板图片URL
        /// </summary>
        public string ImgUrl { get; set; }
        
        /// <summary>
        /// 使用数量
        /// </summary>
        public int UseNum { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
    }
}
