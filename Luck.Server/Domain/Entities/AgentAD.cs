namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;

    /// <summary>
    /// 代理商广告设置 用于系统广告
    /// </summary>
    public class AgentAD 
    {

        /// <summary>
        /// 编号 对应管理员列表ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 账号 管理员账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 广告提示(标题)
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 广告链接地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 广告文字消息滚动效果 红色 (1,"red") 绿色(2,"green") 紫色(3,"purple")
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

}
