/*
 * Holds one member row's ID, card number, name and a message, each labelled with a Description
 * attribute for display or export.
 */
using Luck.Common.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Remark carries the error text: its Description label reads error message, not remark as its
    /// summary says.
    /// </summary>
    public class MemberBatchDataErrDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        [System.ComponentModel.Description("会员ID")]
        public string MemID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }

        /// <summary>
        /// 会员卡名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Description("错误信息")]
        public string Remark { get; set; }



    }
}
