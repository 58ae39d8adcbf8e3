using System.Runtime.Serialization;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 副商户订单信息 临时存储
    /// </summary>
    [DataContract]
    public class ViceOrderTempDto
    {
        /// <summary>
        /// 订单类型（0：项目消费，1：商品消费，2：会员卡充值，3：欠款增加,7:购次)
        /// </summary>
        [DataMember]
        public int OrderType { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        [DataMember]
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 公司编码
        /// </summary>
        [DataMember]
        public string CompCode { get; set; }
        /// <summary>
        /// 订单信息
        /// </summary>
        [DataMember]
        public object OrderInfoJson { get; set; }
        /// <summary>
        ///主系统账户
        /// </summary>
        [DataMember]
        public string MasterAccount { get; set; }
        /// <summary>
        /// 副 机器编号
        /// </summary>
        [DataMember]
        public string SN{ get; set; }
        /// <summary>
        /// 设备二维码内容
        /// </summary>
        [DataMember]
        public string machine { get; set; }
    }
}
