using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Order as shown on the payment page. TotalMoney is quantity times unit price in yuan. For
    /// example, 3 at 12.50 gives 37.50.
    /// </summary>
    public class MPMallOrderPayDto
    {
        /// <summary>
        /// Order key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 金额，订单总数量*商品单价  元为单位
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 订单优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 优惠券金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 积分总消耗
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// One line per goods/specification in the order.
        /// </summary>
        public List<MPMallOrderDetailPayDto> OrderDetail { get; set; }
        /// <summary>
        /// 商城订单单笔总金额
        /// </summary>
        public decimal SingleAmount { get; set; }
    }
}
