using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Advance charge taken against a reservation order; besides money it can carry card-count
    /// deductions and the party size.
    /// </summary>
    public class ReservationOrderAdvanceChargeDto
    {
        /// <summary>
        /// 预约订单单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// 支付方式编号（现金、立码、支付宝、微信、其他）
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string PayContent { get; set; }
        /// <summary>
        /// 记录变动类型
        /// </summary>
        public int ChangeType { get; set; }
        /// <summary>
        /// 套次数
        /// </summary>
        public  List<DepositCardCountDto> DepositCardCountList { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int CustomerNum { get; set; }
    }

    /// <summary>
    /// One card-count line: which count item (CountID) and how many uses (CountNum) to take from
    /// it.
    /// </summary>
    public class DepositCardCountDto
    {
        /// <summary>
        /// 明细ID
        /// </summary>
        public string CountID { get; set; }
        /// <summary>
        /// 次数
        /// </summary>
        public int CountNum { get; set; }
    }
}
