using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 场馆组合条
    /// </summary>
    public class VenueCombo: GarvetraEntityBase
    {
        /// <summary>
        /// 活动名
        /// </summary>
        public string ActName { get; set; }

        /// <summary>
        /// 生效限制: 1天,2周,3月
        /// </summary>
        public int ValidType { get; set; }

        /// <summary>
        /// 生效开始时间
        /// </summary>
        public long ValidStartTime { get; set; }

        /// <summary>
        /// 生效结束时间
        /// </summary>
        public long ValidEndTime { get; set; }

        /// <summary>
        /// 生效限制，支持某几天生效
        /// </summary>
        public string ValidDays { get; set; }

        /// <summary>
        /// 场馆区域ID
        /// </summary>
        public string RegionId { get; set; }

        /// <summary>
        /// 场馆号集合
        /// </summary>
        public string VenueIds { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        public decimal MemPrice { get; set; }

        /// <summary>
        /// 扣的时长，分钟
        /// </summary>
        public int UseTime { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        public string ShopID { get; set; }
    }
}
