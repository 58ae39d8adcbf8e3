namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 预支付日志
    /// </summary>
    public class PrePaymentLog : EntityBase
    {

        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID
        {
            // Merchant id for this pre-payment order.
            get;
            set;
        }

        /// <summary>
        /// 商户订单号
        /// </summary>
        public string OutTradeNo
        {
            // The merchant order number; it must match the one sent to the payment channel.
            get;
            set;
        }

        /// <summary>
        /// 订单类型 1短信充值
        /// </summary>
        public int BillType
        {
            // BillType 1 means an SMS top-up.
            get;
            set;
        }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID
        {
            get;
            set;
        }

        /// <summary>
        /// 用户openid
        /// </summary>
        public string OpenID
        {
            get;
            set;
        }

        /// <summary>
        /// 订单价格(元)
        /// </summary>
        public string PayMoney
        {
            // Price in yuan, stored as a string, so parse it before doing arithmetic.
            get;
            set;
        }

        /// <summary>
        /// 商品详情
        /// </summary>
        public string Detail
        {
            get;
            set;
        }
    }
}
