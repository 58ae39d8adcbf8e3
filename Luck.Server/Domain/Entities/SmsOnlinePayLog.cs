using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// Online top-up record for an SMS account. Status starts at 0 and moves to 1 or 2; only a
    /// completed row should add Number messages to the balance.
    /// </summary>
    public class SmsOnlinePayLog : EntityBase
    {
        /// <summary>
        /// 短信账号
        /// </summary>
        public string SmsNumber { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 充值条数
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 充值流水码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 父账号
        /// </summary>
        public string PayAccount { get; set; }

        /// <summary>
        /// 0 进行中 1 已完成 2 充值失败
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        /// 审核人的操作员ID
        /// </summary>
        public int KefuID { get; set; }

        /// <summary>
        /// 审核人的名称
        /// </summary>
        public string KefuName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
