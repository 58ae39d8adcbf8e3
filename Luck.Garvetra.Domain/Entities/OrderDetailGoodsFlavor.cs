/*
 * Flavour choices of one order line, stored as JSON text and keyed by order, line and goods ids.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单商品口味 (tbl_order_detail_goodsflavor).
    /// </summary>
    public class OrderDetailGoodsFlavor : GarvetraCreateEntityBase
    {
        public string GoodsFlavorJson { get; set; }
        public string GoodsID { get; set; }
        public string OrderDetailID { get; set; }
        public string OrderID { get; set; }
    }
}
