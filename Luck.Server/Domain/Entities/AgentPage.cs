namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    /// <summary>
    /// 代理商后台主页小部件
    /// </summary>
    public class AgentPage 
    {
        /// <summary>
        /// 编号 对应管理员表ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 账号 管理员账户
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 右部  json格式
        /// </summary>
        public string HomeRight { get; set; }

        /// <summary>
        /// 意见反馈 json格式
        /// </summary>
        public string Idea { get; set; }

        /// <summary>
        /// 在线充值 json格式
        /// </summary>
        public string Online { get; set; }

        /// <summary>
        /// 购买短信 json格式
        /// </summary>
        public string Sms { get; set; }

        /// <summary>
        /// 帮助中心  json格式
        /// </summary>
        public string Help { get; set; }

        /// <summary>
        /// 最新资讯  json格式
        /// </summary>
        public string Notice { get; set; }
    }

}
