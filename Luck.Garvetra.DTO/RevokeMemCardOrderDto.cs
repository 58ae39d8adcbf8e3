using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 撤销会员卡充值输入类
    /// </summary>
    public class RevokeMemCardOrderDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 撤销密码
        /// </summary>
        public string RevokePwd { get; set; }

        /// <summary>
        /// 撤销支付的方式编号
        /// </summary>
        public string PaymentCode { get; set; }
    }
}
