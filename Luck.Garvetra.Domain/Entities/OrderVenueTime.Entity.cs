using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// One priced time segment of a venue session, linked by VenueDetailID; it has no EntityBase
    /// parent, so Id is declared here.
    /// </summary>
    public class OrderVenueTime 
    {
        /// <summary>
        /// Primary key of the segment.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 台位的开台ID
        /// </summary>
        public string VenueDetailID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 收费单价
        /// </summary>
        public decimal Price { get; set; }
       
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 是否会员价消费时段  1是 0 否
        /// </summary>
        public int IsUseMem       { get; set; }

        /// <summary>
        /// 收费金额
        /// </summary>
        public decimal TotalPrice { get; set; }

        /// <summary>
        /// 优惠折扣金额
        /// </summary>
        public decimal TotalSpecials { get; set; }

        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 最小包场消费金额
        /// </summary>
        public decimal LimitMinAmount { get; set; }

        /// <summary>
        /// 最大包场消费金额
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

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
    }
}
