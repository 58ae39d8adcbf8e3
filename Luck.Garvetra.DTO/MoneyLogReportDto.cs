/*
 * One row of the member balance change report. Every column except Id carries a Description
 * attribute with its Chinese label. The amounts and the time are already strings, so any
 * formatting happens before the row is built.
 */
using System.ComponentModel;
using Luck.Common.Core;
using Luck.Common.Extensions;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员余额变动统计
    /// </summary>
    public class MoneyLogReportDto
    {
        /// <summary>
        /// Id has no Description, unlike the report columns after it.
        /// </summary>
        public string Id { get; set; }
        [Description("会员卡号")]
        public string CardID { get; set; }
        [Description("会员姓名")]
        public string CardName { get; set; }

        [Description("变动账户")]
        public string AccountType { get; set; }
        [Description("初始余额")]
        public string StartMoney { get; set; }
        [Description("变动余额")]
        public string ChangeMoney { get; set; }
        [Description("最后余额")]
        public string EndMoney { get; set; }
        [Description("变动内容")]
        public string ChangeInfo { get; set; }
        [Description("操作员")]
        public string UserName { get; set; }
        [Description("门店")]
        public string ShopName { get; set; }
        [Description("变动时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 会员删除状态（0：未删除 1：已删除）
        /// </summary>
        [Description("会员删除状态")]
        [Ignore]
        public int MemDelStatus { get; set; }
    }
}
