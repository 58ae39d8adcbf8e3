using Luck.Common.Core;
using System.Collections.Generic;
using System.Security.Policy;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序端条码支付订单保存
    /// </summary>
    public class MpQuickPayInputDto
    {
        /// <summary>
        /// 订单支付方式集合
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }
        
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        
        /// <summary>
        /// 订单实收金额
        /// </summary>
        public decimal OrderTotalMoney { get; set; }
       
        /// <summary>
        /// 订单优惠金额
        /// </summary>
        public decimal OrderDiscountMoney { get; set; }
      
        /// <summary>
        /// 微信支付
        /// </summary>
        public decimal PayWeChat { get; set; }
     
        /// <summary>
        /// 积分支付
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 活动ID
        /// </summary>
        public string ActivityId { get; set; }
      
        /// <summary>
        /// 支付密码
        /// </summary>
        public string MemberPwd { get; set; }
        
        /// <summary>
        /// 随机订单号
        /// </summary>
        public string OutTradeNo { get; set; }
        
        /// <summary>
        /// 用户小程序openID
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 门店小程序appID
        /// </summary>
        public string APPID { get; set; }
      
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 小程序产生的订单下单时间
        /// </summary>
        public long CreateTime { get; set; }
    }
}
