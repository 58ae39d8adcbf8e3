namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Quick-consume request. ShopID is also used to decide whether the takeaway order number is
    /// synced for display on the WeChat side. The Iot fields carry the receipt-printing switch and
    /// the device, token and Alipay user that it needs.
    /// </summary>
    public class QuickConsumeBillDto:ConsumeBillBaseDto
    {
        /// <summary>
        /// 订单
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 微信openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 是否同步微信端显示外卖服务（判断sys_shopingredients中r_openid是否有'waimai'字符，显示才能存入订单号）
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 管理用户Id 外卖中name为masterId
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// 自助支付ID
        /// </summary>
        public string SelfpayId { get; set; }

        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }

        /// <summary>
        /// 美容师ID
        /// </summary>
        public string DaughterID { get; set; }

        /// <summary>
        /// 是否开启小票小票打印
        /// </summary>
        public string IotReceiptSend { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string IotDeviceID { get; set; }

        /// <summary>
        /// 动态参数
        /// </summary>
        public string IotFtoken { get; set; }

        /// <summary>
        /// 支付宝id
        /// </summary>
        public string IotAlipayUID { get; set; }
    }
}
