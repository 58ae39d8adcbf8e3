using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Venue settings per store. RrueMin is in seconds and BackMin in minutes, so convert before
    /// comparing them.
    /// </summary>
    public class VenueSetting
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 开启场地结束提示
        /// </summary>
        public byte IsOpenNotice { get; set; }

        /// <summary>
        /// 开台留位时间(秒)
        /// </summary>
        public int RrueMin { get; set; }

        /// <summary>
        /// 下班前键盘打烊时间(分)
        /// </summary>
        public int BackMin { get; set; }

        /// <summary>
        /// 是否开启前台优先收银
        /// </summary>
        public byte IsFirstPay { get; set; }

        /// <summary>
        /// 场次包含开台时间
        /// </summary>
        public byte IsContain { get; set; }

        /// <summary>
        /// 是否开启自动开台：0否，1是
        /// </summary>
        public int IsAutoOpen { get; set; }

        /// <summary>
        /// 是否开启自动关台：0否，1是
        /// </summary>
        public int IsAutoClose { get; set; }

        /// <summary>
        /// 关台延时时间
        /// </summary>
        public int CloseDelayTime { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 所属门店
        /// </summary>
        public string ShopID { get; set; }
    }
}
