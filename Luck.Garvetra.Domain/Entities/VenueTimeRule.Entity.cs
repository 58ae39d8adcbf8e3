using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Venue time-billing rule; PointWay uses the same codes 1 to 4 as
    /// OrderVenueDetail.ChargesType.
    /// </summary>
    public class VenueTimeRule : GarvetraEntityBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 起始分钟点
        /// </summary>
        public int StartMinutes { get; set; }

        /// <summary>
        /// 最低计费单位分钟
        /// </summary>
        public int MinCalculateMinutes { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 会员价格
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 计算方式 1小时计费、2不足1小时30分钟按30分钟计费，超过1小时30分钟按1小时计费、3不足半小时按半小时计费，超30分钟、1小时……、4不足1小时按1小时收费，超1小时按1小时收费
        /// </summary>
        public int PointWay { get; set; }

        /// <summary>
        /// 赠送时常：0分钟
        /// </summary>
        public decimal WithPointValue { get; set; }

        /// <summary>
        /// 消费时段
        /// </summary>
        public string SpecialTimeSlot { get; set; }

        /// <summary>
        /// 最小包场消费金额  打烊价
        /// </summary>
        public decimal LimitMinAmount { get; set; }

        /// <summary>
        /// 最大包场消费金额  开台价
        /// </summary>
        public decimal LimitMaxAmount { get; set; }

        /// <summary>
        /// 最小包场会员消费金额
        /// </summary>
        public decimal LimitMinMemberAmount { get; set; }

        /// <summary>
        /// 最大包场会员消费金额
        /// </summary>
        public decimal LimitMaxMemberAmount { get; set; }
    }
}
