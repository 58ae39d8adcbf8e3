using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序-线上售后申请输入Dto
    /// </summary>
    public class MPOrderRefundInputDto
    {
        /// <summary>
        /// 订单主键ID
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 退货原因
        /// </summary>
        public string RefundReason { get; set; }

        /// <summary>
        /// 申请说明
        /// </summary>
        public string RefundRemark { get; set; }

        /// <summary>
        /// 退款订单凭证
        /// </summary>
        public string RefundVoucher { get; set; }
    }

    /// <summary>
    /// 小程序-线上售后申请信息Dto
    /// </summary>
    public class MPOrderRefundInfoDto
    {
        /// <summary>
        /// 订单主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 母单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 邮费
        /// </summary>
        public decimal Postage { get; set; }

        /// <summary>
        /// 优惠券折扣金额
        /// </summary>
        public decimal CouponAmount { get; set; }

        /// <summary>
        /// 退货原因
        /// </summary>
        public string RefundReason { get; set; }

        /// <summary>
        /// 申请说明
        /// </summary>
        public string RefundRemark { get; set; }

        /// <summary>
        /// 退款订单凭证
        /// </summary>
        public string RefundVoucher { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 订单详情List
        /// </summary>
        public List<MPPersonOrderDetailDto> OrderDetailList { get; set; }

        /// <summary>
        /// 退货原因列表
        /// </summary>
        public List<RefundReasonDto> RefundReasons { get; set; }
    }

    /// <summary>
    /// 退货原因
    /// </summary>
    public class RefundReasonDto
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 原因
        /// </summary>
        public string reason { get; set; }
    }
}
