namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;

    /// <summary>
    /// 代理商发送短信支付表
    /// </summary>
    public class AgentSms 
    {
         /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 管理员账号
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 支付短信条数
        /// </summary>
        public int PayNumber { get; set; }

        /// <summary>
        /// 客服名字
        /// </summary>
        public string KefuName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Info { get; set; }

        /// <summary>
        /// 起始短信数
        /// </summary>
        public int StartNumber { get; set; }

        /// <summary>
        /// 结束短信数
        /// </summary>
        public int EndNumber { get; set; }
    }
}
