/*
 * One quota change of a sub-card within an order.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 子卡消费记录 (tbl_order_daughtercard_log).
    /// </summary>
    public class OrderDaughterCardLog : GarvetraCreateEntityBase
    {
        public string BillCode { get; set; }
        public string ChangeInfo { get; set; }
        /// <summary>
        /// ChangeQuota is the amount of the change, StartQuota and EndQuota the balance around it.
        /// ChangeType and ChangeInfo tell what kind of change it was.
        /// </summary>
        public decimal ChangeQuota { get; set; }
        public int ChangeType { get; set; }
        public string DauCardID { get; set; }
        public string DauCardName { get; set; }
        public string DauID { get; set; }
        public string DauMobile { get; set; }
        public decimal EndQuota { get; set; }
        /// <summary>
        /// IsLimitQuota is an int flag, kept on each change row as well as on the detail row.
        /// </summary>
        public int IsLimitQuota { get; set; }
        public string OrderID { get; set; }
        public string PlateNumber { get; set; }
        public string ShopID { get; set; }
        public decimal StartQuota { get; set; }
    }
}
