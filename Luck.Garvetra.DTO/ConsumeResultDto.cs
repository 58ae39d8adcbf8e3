using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油卡消费返回值类
    /// </summary>
    public class ConsumeResultDto
    {
        /// <summary>
        /// 唯一标识（用于打印小票）
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 流水号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 消费类型（0：项目消费，1：商品消费，2：会员卡充值，3：欠款增加，4：油卡消费）
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 消费时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 支付总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 支付方式列表
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
