/*
 * Describes one SMS account. It holds the number and password, per-channel signature strings, the
 * balance, recipient contact details, the agent account, the operator who opened it, state and
 * flags, and a creation time.
 */
using System;

namespace Luck.Server.Domain.Entities
{
    public class SmsInfo
    {
        public int ID { get; set; }

        //短信通用设置
        public string SmsNumber { get; set; }

        public string SmsPassword { get; set; }

        /// <summary>
        /// These are six signature slots, one per event or advertising channel, named the same way
        /// as ServerDefault's gallery fields.
        /// </summary>
        public string Gallery_Event_10086 { get; set; }

        public string Gallery_Event_10010 { get; set; }

        public string Gallery_Event_10000 { get; set; }

        public string Gallery_AD_10086 { get; set; }

        public string Gallery_AD_10010 { get; set; }

        public string Gallery_AD_10000 { get; set; }

        //短信余额
        public int Balance { get; set; }

        //接收人姓名
        public string UserTitle { get; set; }

        public string UserName { get; set; }

        public string UserAddress { get; set; }

        public string UserTel { get; set; }

        public string UserEmail { get; set; }

        public string UserSign { get; set; }

        public string UserDesc { get; set; }

        //代理账号
        public string AgentAccount { get; set; }

        public int KefuID { get; set; } //操作员ID，人工开通短信账户 开通者

        public string KefuName { get; set; } //操作员名称

        public int State { get; set; } //0 系统科技使用

        /// <summary>
        /// IsCustom is a byte flag, and its values are not defined here.
        /// </summary>
        public byte IsCustom { get; set; }

        /// <summary>
        /// CreateTime is a DateTime here, unlike the long times used by SmsHis and SmsTimed.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 1 短信客户端 0 客户关系管理系统
        /// </summary>
        public int Client { get; set; }

        /// <summary>
        /// 赠送条数
        /// </summary>
        public int GivingSMS { get; set; }
    }
}
