namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;

    /// <summary>
    /// 充值记录表
    /// </summary>
    public class AgentCash 
    {
       /// <summary>
        /// 记录编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 管理员账户
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 已经支付金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 开始现金
        /// </summary>
        public decimal StartNumber { get; set; }

        /// <summary>
        /// 变更现金
        /// </summary>
        public decimal ChangeNumber { get; set; }

        /// <summary>
        /// 结束现金
        /// </summary>
        public decimal EndNumber { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 客服姓名
        /// </summary>
        public string KefuName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

}
