namespace Luck.Garvetra.Domain.Entities
{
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
