namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;
    /// <summary>
    /// 代理商竞业者账户修改记录
    /// </summary>
    public class AgentJYZUser 
    {

        /// <summary>
        /// 记录编号
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 代理商账户
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 已经支付的金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 开始账户数
        /// </summary>
        public int StartNumber { get; set; }

        /// <summary>
        /// 变更账户数量
        /// </summary>
        public int ChangeNumber { get; set; }

        /// <summary>
        /// 结束账户数
        /// </summary>
        public int EndNumber { get; set; }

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
