using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 获取代码模板列表的返回
    /// </summary>
    public class GetTemplateListMsg
    {
        public int errcode { get; set; }
        /// <summary>
        /// template_list stays null when the reply carries no such key.
        /// </summary>
        public List<TemplateInfo> template_list { get; set; }
    }
}
