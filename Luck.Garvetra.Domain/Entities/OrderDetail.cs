/*
 * One line of a consumption order: the goods and spec, the quantity, prices and discounts, points,
 * cost and profit, and write-off state.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 消费订单明细 (tbl_order_detail).
    /// </summary>
    public class OrderDetail : GarvetraCreateEntityBase
    {
        public string BatchCode { get; set; }
        public decimal ClsDiscount { get; set; }
        /// <summary>
        /// ComboDetail is text, so a combo's contents travel with the line as a single string.
        /// </summary>
        public string ComboDetail { get; set; }
        public decimal CouponAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal DiscountPrice { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsID { get; set; }
        public string GoodsName { get; set; }
        /// <summary>
        /// GoodsType uses GoodsTypeEnum's numbers: 1 normal, 2 service, 3 timed, 4 count, 5 set
        /// meal.
        /// </summary>
        public int GoodsType { get; set; }
        public string IndustryObjectID { get; set; }
        public int IsModify { get; set; }
        public int IsPoint { get; set; }
        /// <summary>
        /// IsWriteOff goes with WriteOffCode, WriteOffTime and WriteOffUid, which record the code,
        /// the time and who wrote the line off.
        /// </summary>
        public int IsWriteOff { get; set; }
        public decimal LevelDiscount { get; set; }
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// Number, OverCount and RefundableQty are decimals, so quantities can be fractional.
        /// </summary>
        public decimal Number { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// OrderID and OrderCode are both kept, so the line can be matched by either.
        /// </summary>
        public string OrderID { get; set; }
        public decimal OverCount { get; set; }
        public decimal Point { get; set; }
        public decimal PointPercent { get; set; }
        public decimal Price { get; set; }
        public decimal Profit { get; set; }
        /// <summary>
        /// PurchasePrice is stored beside Price and Profit so profit can be read from the line
        /// itself.
        /// </summary>
        public decimal PurchasePrice { get; set; }
        public decimal RefundableQty { get; set; }
        public decimal Specials { get; set; }
        public string SpecsId { get; set; }
        public string Staff { get; set; }
        public decimal TotalMoney { get; set; }
        public string Unit { get; set; }
        public string WriteOffCode { get; set; }
        public long WriteOffTime { get; set; }
        public string WriteOffUid { get; set; }
    }
}
