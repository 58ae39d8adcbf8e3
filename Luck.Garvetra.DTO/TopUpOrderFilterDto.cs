/*
 * Filter for top-up orders, with a time range, codes, ids, a revoke state, and an optional money
 * range whose nullable bounds can be left unset.
 */
namespace Luck.Garvetra.DTO
{
    public class TopUpOrderFilterDto
    {
        public long BTime { get; set; }
        public long ETime { get; set; }
        public string BillCode { get; set; }

        public string CardID { get; set; }

        /// <summary>
        /// Null means the lower money bound is not set; the upper bound below works the same way.
        /// </summary>
        public decimal? TotalMoney_Start { get; set; }

        public decimal? TotalMoney_End { get; set; }

        public string Remark { get; set; }

        public int RevokeState { get; set; }
        public string ShopID { get; set; }
        public string UserID { get; set; }

        public string MemID { get; set; }
        public string FlowNo { get; set; }
        public string AccountType { get; set; }
    }
}
