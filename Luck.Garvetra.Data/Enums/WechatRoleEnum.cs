/*
 * Numbers the WeChat roles from 0 for not authorized up to 3 for boss, each with a label.
 */
using Luck.Common.Enum;

namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// 微信角色
    /// </summary>
    public enum WechatRoleEnum
    {
        [Description("未授权")]
        No = 0,

        [Description("员工")]
        Staff = 1,

        [Description("店长")]
        Leader = 2,

        [Description("老板")]
        Boss = 3,
    }
}
