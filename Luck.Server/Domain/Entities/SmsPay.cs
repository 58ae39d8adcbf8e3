/*
 * Records one SMS top-up: the account, the amount paid, the message count it buys, the payment
 * method, the agent account, the operator name and a DateTime creation time.
 */
using System;

namespace Luck.Server.Domain.Entities
{
    public class SmsPay
    {
        public int ID { get; set; }

        public string SmsNumber { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 可充值短信条数
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 充值方式
        /// </summary>
        public int PayType { get; set; }

        /// <summary>
        /// 代理账号
        /// </summary>
        public string AgentAccount { get; set; }

        /// <summary>
        /// Only the operator name is stored here, with no id as in SmsInfo's KefuID.
        /// </summary>
        public string KefuName { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
