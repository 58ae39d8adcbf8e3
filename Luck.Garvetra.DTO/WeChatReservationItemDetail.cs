/*
 * Adds the price, measure unit, goods type and price type (1 fixed, 2 time-based) to the inherited
 * reservation item, for the reservation item detail view.
 */
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    public class WeChatReservationItemDetail : ReservationItem
    {
        // 价格
        public decimal Price { get; set; }
        // 单位
        public string MeasureUnit { get; set; }
        // 商品类型(1.实物,2.服务,3.电子卡,4.水控,5.礼品卡,6.储值卡)
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品项目价格类型(1.固定 2.时价)
        /// </summary>
        public int SellingPriceType { get; set; }
    }
}
