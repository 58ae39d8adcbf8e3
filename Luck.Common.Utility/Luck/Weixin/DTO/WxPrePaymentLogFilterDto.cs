/*
 * The optional company, bill type and bill code that a lookup of prepayment logs filters on.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信预支付记录的查询条件（空值不参与筛选）
    /// </summary>
    public class WxPrePaymentLogFilterDto
    {
        public int? CompID { get; set; }
        public int? BillType { get; set; }
        public string BillCode { get; set; }
    }
}
