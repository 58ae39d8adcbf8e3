/*
 * Holds one line of a restaurant order as a flat record: the goods ordered with their names and
 * classes, the money and point settings for that line, the buyer and shop identifiers, and keys
 * back to the order records it belongs to. It has no behaviour of its own; every member is a plain
 * settable property.
 */
namespace Luck.Garvetra.DTO.Restaurant
{
    public class RestaurantOrderDetailDto
    {
        public string Id { get; set; }
        public string OrderID { get; set; }
        public string OrderCode { get; set; }
        public decimal Price { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal Point { get; set; }
        /// <summary>
        /// CompID is an int while ShopID and MemID are strings, so identifiers in this record are
        /// not all of one type.
        /// </summary>
        public int CompID { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Quanity { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsID { get; set; }
        public decimal Profit { get; set; }
        /// <summary>
        /// IsPoint, IsPay and IsDiscount are ints rather than bools, so the code that fills them
        /// decides which numbers mean yes.
        /// </summary>
        public int IsPoint { get; set; }
        public decimal PointPercent { get; set; }
        public int IsPay { get; set; }
        public string ShopID { get; set; }
        /// <summary>
        /// CreateTime, like AddFoodTime below, is a long number rather than a DateTime; the code
        /// that fills it sets its unit and origin.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 加菜时间
        /// </summary>
        public long AddFoodTime { get; set; }
        /// <summary>
        /// RefundedQty is a decimal like Quanity, so part of a line's quantity can be recorded as
        /// refunded.
        /// </summary>
        public decimal RefundedQty { get; set; }
        public string Openid { get; set; }
        public string NickName { get; set; }
        public string Images { get; set; }
        public string GoodsName { get; set; }
        public string GoodsClass { get; set; }
        public string ParentGoodsClass { get; set; }
        public decimal PointType { get; set; }
        public decimal MinDiscount { get; set; }
        public int IsDiscount { get; set; }
        public decimal Specials { get; set; }
        public int SpecsType { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品单价
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 拥塞订单明细表
        /// </summary>
        public string RestaurantUnionOrderId { get; set; }
        /// <summary>
        /// 餐厅订单明细表
        /// </summary>
        public string RestaurantOrderId { get; set; }
    }
}
