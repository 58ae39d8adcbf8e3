/*
 * Holds an order Id with the trade number, pay type, terminal trace and merchant code that a
 * modified order carries.
 */
using System;
using System.Runtime.Serialization;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Order临时类
    /// </summary>
    [DataContract]
    [Serializable]
    public class OrderTempModifyDto
    {
        /// <summary>
        /// Under DataContract only members marked DataMember are serialized, so each property here
        /// needs this attribute to survive a round trip.
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        ///  商户订单号(修改订单存在值)
        /// </summary>
        [DataMember]
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 微信,支付宝(修改订单存在值)
        /// </summary>
        [DataMember]
        public string PayType { get; set; }
        /// <summary>
        /// 终端设备号(商户系统自己定义的门店号，终端号)(修改订单存在值)
        /// </summary>
        [DataMember]
        public string TerminalTrace { get; set; }
        /// <summary>
        /// 快钱支付ID(修改订单存在值)
        /// </summary>
        [DataMember]
        public string ShopMerchantCodeID { get; set; }


    }
}
