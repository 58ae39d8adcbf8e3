
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序会员充值
    /// </summary>
    public class MpRechargePayDto
    {
        /// <summary>
        /// 用户小程序openID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 门店小程序appID
        /// </summary>
        public string APPID { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 充值订单信息
        /// </summary>
        public MpPayRecMessageDto PayDetail { get; set; }
    }

    /// <summary>
    /// 小程序会员充值
    /// </summary>
    public class WxRechargePayDto
    {
        /// <summary>
        /// 用户小程序openID
        /// </summary>
        public string OpenID { get; set; }
      
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 充值订单信息
        /// </summary>
        public MpPayRecMessageDto PayDetail { get; set; }
    }
    /// <summary>
    /// 充值支付
    /// </summary>
    public class MpPayRecMessageDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 原始金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 实际支付金额
        /// </summary>
        public decimal RealMoney { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveMoney { get; set; }

        /// <summary>
        /// 是否修改金额
        /// </summary>
        public int IsModify { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 充值来源
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 支付信息 
        /// </summary>
        public string PayContent { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public string ActivityId { get; set; }
        /// <summary>
        /// 充值账号类型(0储值余额 1赠送金额 2余额 3赠送余额)
        /// </summary>
        public int AccountType { get; set; }
    }
}
