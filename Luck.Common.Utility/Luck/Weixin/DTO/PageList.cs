using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 获取小程序页面配置的返回
    /// </summary>
    public class PageList
    {
        public int errcode { get; set; }
        /// <summary>
        /// page_list stays null when the reply carries no such key.
        /// </summary>
        public List<string> page_list { get; set; }
    }
}
