/*
 * Holds the header of a recharge-count order. It derives from GarvetraRevokeEntityBase rather than
 * the create base, and keeps revoke text in RevokeRemark apart from the ordinary Remark.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 次卡充次单 (tbl_recharge_count_log).
    /// </summary>
    public class RechargeCountOrder : GarvetraRevokeEntityBase
    {
        public decimal ActivityAmount { get; set; }
        public string BillCode { get; set; }
        public decimal CouponAmount { get; set; }
        public decimal CurrentMoney { get; set; }
        public decimal CurrentPoint { get; set; }
        public decimal DiscountMoney { get; set; }
        public string MemID { get; set; }
        public decimal Profit { get; set; }
        public string Remark { get; set; }
        public string RevokeRemark { get; set; }
        public string ShopID { get; set; }
        public decimal SingleAmount { get; set; }
        public int Source { get; set; }
        /// <summary>
        /// TotalCount, TotalNum, TotalMoney and TotalPoint are stored separately, and nothing in
        /// this class keeps them in step with the detail rows.
        /// </summary>
        public decimal TotalCount { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TotalNum { get; set; }
        public decimal TotalPoint { get; set; }
        public decimal ZeroAmount { get; set; }
    }
}
