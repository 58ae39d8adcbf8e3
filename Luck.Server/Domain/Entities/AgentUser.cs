namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;

    /// <summary>
    /// 代理商修改用户数量记录
    /// </summary>
    public class AgentUser 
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
        /// 开始用户数
        /// </summary>
        public int StartNumber { get; set; }

        /// <summary>
        /// 变更用户数
        /// </summary>
        public int ChangeNumber { get; set; }

        /// <summary>
        /// 结束用户数
        /// </summary>
        public int EndNumber { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 客户姓名
        /// </summary>
        public string KefuName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

    }

}
