namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;
    /// <summary>
    /// 代理商报警信息
    /// </summary>
    public class AgentNotice 
    {
       /// <summary>
        /// 编号 对应管理员需列表ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 账号 对应管理员列表账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 信息标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 类型  (0 : 最新公告)(1:最新短信公告)(2:最新微信公告)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

}
