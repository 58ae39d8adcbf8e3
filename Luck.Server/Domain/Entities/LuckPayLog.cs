namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 支付日志
    /// </summary>
    public class LuckPayLog : EntityBase
    {


        /// <summary>
        /// 支付类型(ALIPAY:支付宝 WECHAT:微信)
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// 通道类型(alipay:支付宝 tenpay:微信)
        /// </summary>
        public string ChannelType { get; set; }

        /// <summary>
        /// 结果编码(00000一支付成功)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 结果说明
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 交易订单号
        /// </summary>
        public string FlowNo { get; set; }

        /// <summary>
        /// 交易单金额
        /// </summary>
        public string Ammount { get; set; }

        /// <summary>
        /// 支付宝/微信流水号
        /// </summary>
        public string ChannelFlowNo { get; set; }

        /// <summary>
        /// 支付通道返回结果
        /// </summary>
        public string ResultCode { get; set; }

        /// <summary>
        /// 支付通道返回结果
        /// </summary>
        public string ReturnMsg { get; set; }

        /// <summary>
        /// 终端编码(软件提供方提供)
        /// </summary>
        public string TerminalID { get; set; }

        /// <summary>
        /// 商家编码
        /// </summary>
        public string CientID { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string OrderNum { get; set; }

        /// <summary>
        /// 支付码
        /// </summary>
        public string PayCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 支付手段(0:未知 1:APP 2:条码 3:公众号 4:小程序 5:刷卡 6:扫码)
        /// </summary>
        public int PaySource { get; set; }

    }
}
