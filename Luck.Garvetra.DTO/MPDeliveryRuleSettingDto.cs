/*
 * Carries one delivery rule setting: integer flags for self pickup, express, free and city
 * delivery, and decimal amounts for the free threshold, range, money and fee.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 配送规则设置
    /// </summary>
    public class MPDeliveryRuleSettingDto
    {
        public string Id { get; set; }
        public int IsSelfTaking { get; set; }
        public int IsExpressDelivery { get; set; }
        public int IsFree { get; set; }
        public decimal FreeMinlimit { get; set; }
        public int IsCityDelivery { get; set; }
        public decimal RangeDelivery { get; set; }
        public decimal DeliveryMoney { get; set; }
        public decimal DeliveryFee { get; set; }
        /// <summary>
        /// Start and end times are plain strings, so their format is set by whoever fills them.
        /// </summary>
        public string SelStartTime { get; set; }
        public string SelEndTime { get; set; }
        public string CityStartTime { get; set; }
        public string CityEndTime { get; set; }
    }
}
