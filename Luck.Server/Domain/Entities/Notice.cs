namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    /// <summary>
    /// 公告信息
    /// </summary>
    public class Notice : EntityBase
    {


        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 声明者
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 发送组织ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 发送代理商ID
        /// </summary>
        public string AgentAccount { get; set; }

        /// <summary>
        /// 是否顶置
        /// </summary>
        public int IsTop { get; set; }

        /// <summary>
        /// 是否开机弹出
        /// </summary>
        public int IsPopUp { get; set; }

    }
}
