using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Mini-program standalone payment. It carries only the order header and, unlike OilsOrderDto,
    /// no item lines.
    /// </summary>
    public class MPIndependentPayOrderDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 订单总数据
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// 交易密码
        /// </summary>
        public string MemberPwd { get; set; }

        /// <summary>
        /// 母卡会员ID
        /// </summary>
        public string Masterid { get; set; }

        /// <summary>
        /// 自助预充值单ID
        /// </summary>
        public string SelfpayId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }


    }

    /// <summary>
    /// Public mini-program payment wrapper; PayDetail is the order placed after payment, and
    /// SelfpayId and ShopId repeat values that PayDetail also holds.
    /// </summary>
    public class MPIndependentPayPublicOrderDto
    {
        /// <summary>
        /// OpenID
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 操作金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 成功后的操作金额
        /// </summary>
        public MPIndependentPayOrderDto PayDetail { get; set; }

        /// <summary>
        /// 预充值ID
        /// </summary>
        public string TopupId { get; set; }

        /// <summary>
        /// 支付方式Code
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 自助扫码付ID
        /// </summary>
        public string SelfpayId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }


        /// <summary>
        /// 母卡会员ID
        /// </summary>
        public string MasterId { get; set; }


    }


}
