namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 第三方平台代码模板库中的一个模板
    /// </summary>
    public class TemplateInfo
    {
        public string template_id { get; set; }
        public string user_version { get; set; }
        public string user_desc { get; set; }
        /// <summary>
        /// create_time is a long, unlike the string times in other DTOs.
        /// </summary>
        public long create_time { get; set; }
    }
}
