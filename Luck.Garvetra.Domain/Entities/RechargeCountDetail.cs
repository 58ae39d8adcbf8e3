/*
 * Carries one count-card line as plain properties: prices and amounts are decimals and flags are
 * ints. Nothing here derives one value from another, so TotalMoney, Profit and the discount fields
 * hold whatever the code that builds the row sets.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 充次明细 (tbl_recharge_count_detail): one count-card line of a recharge-count order.
    /// </summary>
    public class RechargeCountDetail : GarvetraCreateEntityBase
    {
        public string BillCode { get; set; }
        public string ComboDetail { get; set; }
        public decimal CouponAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal DiscountPrice { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsID { get; set; }
        public string GoodsName { get; set; }
        public int IsCombo { get; set; }
        public int IsLimit { get; set; }
        public int IsPoint { get; set; }
        public decimal Number { get; set; }
        public string OrderID { get; set; }
        /// <summary>
        /// PassDate is a long, unlike the int flags and decimal amounts around it, so it holds a
        /// numeric value rather than a DateTime.
        /// </summary>
        public long PassDate { get; set; }
        public decimal Point { get; set; }
        public decimal PointPercent { get; set; }
        public decimal Profit { get; set; }
        public decimal PurchasePrice { get; set; }
        public string Staff { get; set; }
        public decimal TotalMoney { get; set; }
    }
}
