using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序商品开单
    /// </summary>
    public class WxGoodsConsumeBillDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 开单信息
        /// </summary>
        public WxGoodsConsumeOrderInputDto Order { get; set; }
        /// <summary>
        /// 开单明细
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// 消费记录会员密码
        /// </summary>
        public string MemberPwd { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }

    /// <summary>
    /// 小程序商品开单
    /// </summary>
    public class WxGoodsConsumeOrderInputDto: ConsumeOrderInputDto
    {
        /// <summary>
        /// 0=下单,1=已付款,2=已发货
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 0=自提,1=邮寄
        /// </summary>
        public int LogisticsWay { get; set; }

        /// <summary>
        /// 收货人信息
        /// </summary>
        public string ConsigneeID { get; set; }

        /// <summary>
        /// 邮费
        /// </summary>
        public decimal Postage { get; set; }
    }
}
