/*
 * One order header: who and where, amounts, discounts and points, type, source and status,
 * delivery and refund data, and resting and write-off state. The nested classes give int constants
 * to compare IsResting and Status with.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 消费订单 (tbl_order_log): checkout, mall and restaurant orders.
    /// </summary>
    public class OrderLog : GarvetraRevokeEntityBase
    {
        public decimal ActivityAmount { get; set; }
        public decimal AdvanceChargeAmount { get; set; }
        public long AuditTime { get; set; }
        public string BillCode { get; set; }
        public decimal CouponAmount { get; set; }
        public decimal CurrentMoney { get; set; }
        public decimal CurrentOilMoney { get; set; }
        public decimal CurrentPoint { get; set; }
        public string DaughterID { get; set; }
        /// <summary>
        /// DeliveryTime is the only nullable column here, so an order not yet delivered can read
        /// null instead of 0.
        /// </summary>
        public long? DeliveryTime { get; set; }
        public string DeliveryUid { get; set; }
        public decimal DiscountMoney { get; set; }
        public string HandCode { get; set; }
        /// <summary>
        /// 0 standing, 1 deleted, as IsDeleteEnum numbers it.
        /// </summary>
        public int IsDelete { get; set; }
        /// <summary>
        /// 0 while the order rests, 1 once it is checked out, matching OrderLogStatusEnum and
        /// IsRestingEnum.
        /// </summary>
        public int IsResting { get; set; }
        public int LastStatus { get; set; }
        public int LogisticsWay { get; set; }
        public string MemID { get; set; }
        public string OpenID { get; set; }
        public string OpenStaffID { get; set; }
        public int OpenType { get; set; }
        /// <summary>
        /// Online orders use 7 for the WeChat mall, 16 for the mini-program mall and 17 for group
        /// buying, as OrderLogOrderType lists them.
        /// </summary>
        public int OrderType { get; set; }
        public string PlateNumber { get; set; }
        public decimal Postage { get; set; }
        public decimal Profit { get; set; }
        public string RefundReason { get; set; }
        public string RefundRemark { get; set; }
        public long RefundTime { get; set; }
        public string RefundVoucher { get; set; }
        public string Remark { get; set; }
        public string RevokeRemark { get; set; }
        public string RoomID { get; set; }
        public string RoomName { get; set; }
        public string ShopID { get; set; }
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 5 marks an order from the WeChat mini program, per OrdersSource.
        /// </summary>
        public int Source { get; set; }
        public string SourceBillCode { get; set; }
        /// <summary>
        /// Online orders take OnlineOrderStatus's numbers, for example 0 unpaid, 1 paid, 5
        /// cancelled, 7 refunded, 10 a refund waiting for the shop.
        /// </summary>
        public int Status { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TotalNum { get; set; }
        public decimal TotalPoint { get; set; }
        public string WaterBillCode { get; set; }
        /// <summary>
        /// 0 nothing written off, 2 partly written off, per WriteOffStatus.
        /// </summary>
        public int WriteOffStatus { get; set; }
        public decimal ZeroAmount { get; set; }

        /// <summary>IsResting of an order, as the int column is compared: 0 resting, 1 checked out (无: not resting).</summary>
        public static class IsRestingEnum
        {
            public const int 挂单 = 0;
            /// <summary>
            /// 无 names the checked-out value 1, the opposite of 挂单; it does not mean a missing
            /// value.
            /// </summary>
            public const int 无 = 1;
        }

        /// <summary>Status of an order, as the int column is compared: 5 cancelled.</summary>
        public static class StatusEnum
        {
            /// <summary>
            /// Equals OrderStatusEnum.Cancelled, the value OnlineOrderStatus.CancelOrder uses.
            /// </summary>
            public const int 已取消 = 5;
        }
    }
}
