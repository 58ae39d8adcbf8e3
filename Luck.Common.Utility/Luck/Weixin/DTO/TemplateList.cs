using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 获取公众号已添加模板列表的返回
    /// </summary>
    public class TemplateList
    {
        /// <summary>
        /// template_list stays null when the reply carries no such key.
        /// </summary>
        public List<TemplateListInfo> template_list { get; set; }
    }
}
