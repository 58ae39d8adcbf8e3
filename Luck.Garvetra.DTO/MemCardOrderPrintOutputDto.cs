using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员卡充值订单返回值类（小票打印）
    /// </summary>
    public class MemCardOrderPrintOutputDto
    {
        /// <summary>
        /// 订单流水号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal CardMoney { get; set; }

        /// <summary>
        /// 订单支付信息集合
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
    }
}
