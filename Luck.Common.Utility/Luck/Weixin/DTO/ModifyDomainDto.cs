using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 设置小程序服务器域名的请求体
    /// </summary>
    public class ModifyDomainDto
    {
        /// <summary>
        /// action selects the operation that is applied with the four domain lists.
        /// </summary>
        public string action { get; set; }
        public List<string> requestdomain { get; set; }
        public List<string> wsrequestdomain { get; set; }
        public List<string> uploaddomain { get; set; }
        public List<string> downloaddomain { get; set; }
    }
}
