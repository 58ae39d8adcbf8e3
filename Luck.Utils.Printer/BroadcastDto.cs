using System.Collections.Generic;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 云播报数据参数模型
    /// </summary>
    public class BroadcastDto
    {
        /// <summary>
        /// 播报类型，8-充值，9-消费
        /// </summary>
        public int BroadcastType { get; set; }

        /// <summary>
        /// The service response data is passed back unchanged as result.data.
        /// </summary>
        public string CallContent { get; set; }

        /// <summary>
        /// 支付集合
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payment { get; set; }

        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilGunNum { get; set; }
    }
}
