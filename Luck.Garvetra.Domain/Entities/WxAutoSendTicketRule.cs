using Luck.Common.Core;
using SqlSugar;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信自动发放优惠券规则
    /// </summary>
    public class WxAutoSendTicketRule : EntityBase<string>
    {
        /// <summary>
        /// Every row carries CompID, so lookups by rule should filter on it to keep accounts apart.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 活动类型   1：生日优惠券  2：到店类型  3：开卡优惠券
        /// </summary>
        public int ActivityType { get; set; }
        /// <summary>
        /// ActivityName is free text for display; behaviour follows ActivityType, not this name.
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 发放时间范围
        /// </summary>
        public int SendTimeType { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 会员等级ID  多个逗号拼接
        /// </summary>
        public string MemLevelId { get; set; }
        /// <summary>
        /// 优惠券版本ID
        /// </summary>
        public string CardVolumeID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 距离过生日多少天或者距离上次消费多少天发放优惠券
        /// </summary>
        public int Days { get; set; }
        /// <summary>
        /// 消费范围最小值
        /// </summary>
        public decimal AmountMin { get; set; }
        /// <summary>
        /// 消费范围最大值
        /// </summary>
        public decimal AmountMax { get; set; }
        /// <summary>
        /// CreateTime is a long rather than DateTime, so it holds a numeric timestamp and must be
        /// converted by the caller; the same applies to the other long time fields.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }
}
