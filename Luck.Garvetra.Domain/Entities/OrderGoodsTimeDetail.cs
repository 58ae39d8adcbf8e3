/*
 * A timed-goods entry of an order. Unlike most entities here, it declares its own long Id and
 * audit fields instead of a shared base.
 */
namespace Luck.Garvetra.Domain.Entities
{
    public class OrderGoodsTimeDetail
    {
        public long Id { get; set; }
        public string CreateUid { get; set; }
        public long CreateTime { get; set; }
        public int CompID { get; set; }
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// StartTime, EndTime and OrderCreateTime are longs like CreateTime;
        /// OrderGoodsTimePriceTime rows point back to this row through its Id.
        /// </summary>
        public long EndTime { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsID { get; set; }
        public string GoodsName { get; set; }
        public int GoodsType { get; set; }
        public long OrderCreateTime { get; set; }
        public string OrderID { get; set; }
        public decimal RefundableQty { get; set; }
        public string Staff { get; set; }
        public long StartTime { get; set; }
    }
}
