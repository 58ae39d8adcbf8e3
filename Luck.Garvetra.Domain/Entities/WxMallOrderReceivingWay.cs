using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城订单收货方式信息表
    /// </summary>
    public class WxMallOrderReceivingWay : EntityBase<string>
    {
        /// <summary>
        /// OrderID and BillCode both identify the order, so keep them consistent when either
        /// changes.
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// BillCode can be used for lookup alongside OrderID.
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 收货地址ID
        /// </summary>
        public string ConsigneeID { get; set; }
        /// <summary>
        /// 快递编号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 快递名称
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 快递编码
        /// </summary>
        public string ExpressCode { get; set; }
        /// <summary>
        /// 发货状态 1 未发货 2已发货 3 已收货
        /// </summary>
        public int DeliveryStatus { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        public long DeliveryTime { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public string DeliveryUid { get; set; }
        /// <summary>
        /// 提醒发货次数
        /// </summary>
        public int RemindCount { get; set; }

        /// <summary>
        /// 提醒发货时间
        /// </summary>
        public long RemindTime { get; set; }

        /// <summary>
        /// CompID scopes the shipping row to one account.
        /// </summary>
        public int CompID { get; set; }

    }
}
