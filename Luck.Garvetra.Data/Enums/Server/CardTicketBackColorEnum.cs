using System.ComponentModel;

namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// 卡纯背景色
    /// </summary>
    public enum CardTicketBackColorEnum
    {
        /// <summary>
        /// 微信绿
        /// </summary>
        [Description("#63b359")]
        Color010,
        /// <summary>
        /// 苹果绿
        /// </summary>
        [Description("#2c9f67")]
        Color020,
        /// <summary>
        /// 天蓝
        /// </summary>
        [Description("#509fc9")]
        Color030,
        /// <summary>
        /// 海蓝
        /// </summary>
        [Description("#5885cf")]
        Color040,
        /// <summary>
        /// 宝石蓝
        /// </summary>
        [Description("#9062c0")]
        Color050,
        /// <summary>
        /// 复古黄
        /// </summary>
        [Description("#d09a45")]
        Color060,
        /// <summary>
        /// 闪光黄
        /// </summary>
        [Description("#e4b138")]
        Color070,
        /// <summary>
        /// 活力橙
        /// </summary>
        [Description("#ee903c")]
        Color080,
        /// <summary>
        /// 明亮橙
        /// </summary>
        [Description("#f08500")]
        Color081,
        /// <summary>
        /// 幸运黄
        /// </summary>
        [Description("#a9d92d")]
        Color082,
        /// <summary>
        /// 冷灰色
        /// </summary>
        [Description("#dd6549")]
        Color090,
        /// <summary>
        /// 大地色
        /// </summary>
        [Description("#cc463d")]
        Color100,
        /// <summary>
        /// 洋红色
        /// </summary>
        [Description("#cf3e36")]
        Color101,
        /// <summary>
        /// 午夜黑
        /// </summary>
        [Description("#5E6671")]
        Color102
    }

}
