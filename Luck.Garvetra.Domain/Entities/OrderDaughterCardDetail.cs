/*
 * Records which sub-card an order used, with the card's name, mobile and plate number, the
 * IsLimitQuota flag and the quota left in SurplusQuota.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 子卡消费明细 (tbl_order_daughtercard_detail).
    /// </summary>
    public class OrderDaughterCardDetail : GarvetraCreateEntityBase
    {
        public string DauCardID { get; set; }
        public string DauCardName { get; set; }
        public string DauMobile { get; set; }
        public int IsLimitQuota { get; set; }
        public string OrderID { get; set; }
        public string PlateNumber { get; set; }
        public decimal SurplusQuota { get; set; }
    }
}
