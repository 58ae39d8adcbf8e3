namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 冻结记录 (tbl_order_freeze_log): stored value held for a pending online payment (TodoId),
    /// revoked when that payment is refunded.
    /// </summary>
    public class OrderFreezeLog
    {
        public string TodoId { get; set; }
        public int CompID { get; set; }
        public long CreateTime { get; set; }
        public int RevokeState { get; set; }
        public long RevokeTime { get; set; }
    }
}
