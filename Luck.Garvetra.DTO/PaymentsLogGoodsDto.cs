using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Regular mall checkout. Same header/line/address shape as the group checkout, without the
    /// group link.
    /// </summary>
    public class MPGoodsConsumeBillDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 商城订单消费输入DTO
        /// </summary>
        public MPGoodsConsumeOrderInputDto Order { get; set; }
        /// <summary>
        /// 明细信息
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        public Domain.Entities.MPConsigneeAddress ConsigneeInfo { get; set; }
        /// <summary>
        /// 会员支付密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// API version the caller speaks.
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
    /// <summary>
    /// Mall order header. OpenID is redeclared with new, so code holding a ConsumeOrderInputDto
    /// reference reads the base property, not this one.
    /// </summary>
    public class MPGoodsConsumeOrderInputDto : ConsumeOrderInputDto
    {
        /// <summary>
        /// 会员OpenID
        /// </summary>
        public new string OpenID { get; set; }
        /// <summary>
        /// 订单状态：1=未完成 2=已完成 -1未取消
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 物流方式(1=自提÷ 2=配送)
        /// </summary>
        public int LogisticsWay { get; set; }
        /// <summary>
        /// 配送地址ID
        /// </summary>
        public string ConsigneeID { get; set; }
        /// <summary>
        /// 配送金额
        /// </summary>
        public decimal Postage { get; set; }
        /// <summary>
        /// 自提开始时间
        /// </summary>
        public string WriteOffStartTime { get; set; }
        /// <summary>
        /// 自提结束时间
        /// </summary>
        public string WriteOffEndTime { get; set; }
        /// <summary>
        /// 配送地址地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 配送开始时间
        /// </summary>
        public string DeliveryStartTime { get; set; }
        /// <summary>
        /// 配送结束时间
        /// </summary>
        public string DeliveryEndTime { get; set; }
        /// <summary>
        /// 配送人姓名
        /// </summary>
        public string DeliveryName { get; set; }
        /// <summary>
        /// 配送人手机
        /// </summary>
        public string DeliveryMobile { get; set; }
    }
}
