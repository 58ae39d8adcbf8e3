/*
 * Holds a stored-value top-up order. ActivityGiveMoney, GiveMoney and TopUpRuleGiveMoney are
 * separate decimals beside RealMoney and TotalMoney, and nothing in this class adds them up.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 储值充值单 (tbl_topup_log).
    /// </summary>
    public class TopUpOrder : GarvetraRevokeEntityBase
    {
        public int AccountType { get; set; }
        public decimal ActivityGiveMoney { get; set; }
        public string BillCode { get; set; }
        public decimal CurrentMoney { get; set; }
        public decimal CurrentPoint { get; set; }
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// IsModify is an int flag, not a bool.
        /// </summary>
        public int IsModify { get; set; }
        public string MemID { get; set; }
        public decimal RealMoney { get; set; }
        public string Remark { get; set; }
        public string RevokeRemark { get; set; }
        public string ShopID { get; set; }
        public int Source { get; set; }
        public decimal TopUpRuleGiveMoney { get; set; }
        public decimal TotalMoney { get; set; }
    }
}
