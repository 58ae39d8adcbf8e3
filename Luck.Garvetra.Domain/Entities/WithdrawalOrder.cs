namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 提现单 (tbl_withdrawal_order): stored value paid back to a member.
    /// </summary>
    public class WithdrawalOrder : GarvetraCreateEntityBase
    {
        public string BillCode { get; set; }
        public decimal DeductQuota { get; set; }
        public string MemID { get; set; }
        public int OrderType { get; set; }
        public string ShopID { get; set; }
        public decimal WithdrawPrecent { get; set; }
        public decimal WithdrawQuota { get; set; }
    }
}
