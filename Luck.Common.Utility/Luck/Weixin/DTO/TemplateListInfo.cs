namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 公众号模板库中的一个模板
    /// </summary>
    public class TemplateListInfo
    {
        public string template_id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// content is the template text exactly as returned.
        /// </summary>
        public string content { get; set; }
    }
}
