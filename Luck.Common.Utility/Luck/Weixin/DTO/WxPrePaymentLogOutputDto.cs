/*
 * One prepayment record as read back: the trade number, the company and bill it belongs to, the
 * member and OpenID, the amount as a decimal, and a Detail text.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信预支付记录（tbl_v8_wxmall_prepayment_log 的一行）
    /// </summary>
    public class WxPrePaymentLogOutputDto
    {
        public int Id { get; set; }
        public int CompID { get; set; }
        public string OutTradeNo { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }
        public string MemID { get; set; }
        public string OpenID { get; set; }
        public decimal PayMoney { get; set; }
        public string Detail { get; set; }
    }
}
