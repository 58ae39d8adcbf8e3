namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 公众号模板类
    /// </summary>
    public class MPTemplateClass
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模板类名
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
    }
}
