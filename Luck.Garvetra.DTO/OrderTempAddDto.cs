using System;
using System.Runtime.Serialization;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Order临时类
    /// </summary>
    [DataContract]
    [Serializable]
    public class OrderTempAddDto
    {

        /// <summary>
        /// 订单类型（0：项目消费，1：商品消费，2：会员卡充值，3：欠款增加,7:购次)
        /// </summary>
        [DataMember]
        public int OrderType { get; set; }

        /// <summary>
        /// 订单数据
        /// </summary>
        [DataMember]
        public object Data { get; set; }

    }
}
