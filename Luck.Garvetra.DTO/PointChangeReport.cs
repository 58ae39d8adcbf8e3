/*
 * One row of the member point change report, shaped like MoneyLogReportDto without AccountType. It
 * holds Id, then Description-labelled columns whose point values and time are strings, and a
 * MemDelStatus also marked Ignore.
 */
using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO
{
    public class PointChangeReport
    {
        /// <summary>
        /// As in MoneyLogReportDto, Id has no Description label.
        /// </summary>
        public string Id { get; set; }
        [Description("会员卡号")]
        public string CardID { get; set; }
        [Description("会员姓名")]
        public string CardName { get; set; }

        [Description("初始积分")]
        public string StartPoint { get; set; }
        [Description("变动积分")]
        public string ChangePoint { get; set; }
        [Description("最后积分")]
        public string EndPoint { get; set; }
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
