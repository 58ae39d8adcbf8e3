/*
 * One row of the swing-card report. Each column carries a Description attribute whose Chinese text
 * is its display label, readable through reflection. Point is an integer and CreateTime is already
 * a string.
 */
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员刷卡统计
    /// </summary>
    public class MemberSwingCardLogReportDto
    {
        [Description("会员卡号")]
        public string CardID { get; set; }
        [Description("会员名称")]
        public string CardName { get; set; }
        [Description("刷卡积分")]
        public int Point { get; set; }
        [Description("刷卡时间")]
        public string CreateTime { get; set; }
        [Description("操作员")]
        public string UserName { get; set; }
        [Description("刷卡门店")]
        public string ShopName { get; set; }
    }
}
