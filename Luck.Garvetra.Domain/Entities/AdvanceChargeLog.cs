/*
 * One deposit row, with its own code, amount and time fields for the payment, for its settlement
 * against an order and for its refund.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 预付款(定金)记录 (tbl_AdvanceChargeLog): deposits of a reservation and their settlement or refund.
    /// </summary>
    public class AdvanceChargeLog : GarvetraCreateEntityBase
    {
        public string BillCode { get; set; }
        public string CancelPaymentCode { get; set; }
        /// <summary>
        /// ChangeType and Status are plain ints, and no enum in this document names their values.
        /// </summary>
        public int ChangeType { get; set; }
        public string DeletePaymentCode { get; set; }
        public string MemID { get; set; }
        public string MemberMoneyID { get; set; }
        public string OutOrderID { get; set; }
        public string PayContent { get; set; }
        /// <summary>
        /// PaymentAmount, SettlementAmount and RefundAmount are separate columns, so one row can
        /// record a deposit through each of its stages.
        /// </summary>
        public decimal PaymentAmount { get; set; }
        public string PaymentCode { get; set; }
        /// <summary>
        /// The creation times are longs, like the CreateTime of the other tables.
        /// </summary>
        public long PaymentCreateTime { get; set; }
        public decimal RefundAmount { get; set; }
        public string RefundCode { get; set; }
        public long RefundCreateTime { get; set; }
        /// <summary>
        /// Links the deposit to the reservation it was taken for.
        /// </summary>
        public string ReservationBillCode { get; set; }
        public string SecondaryCardDetail { get; set; }
        public decimal SettlementAmount { get; set; }
        public string SettlementCode { get; set; }
        public long SettlementCreateTime { get; set; }
        public string SettlementOrderID { get; set; }
        public string SettlementOrderPaymentID { get; set; }
        public string ShopID { get; set; }
        public int Status { get; set; }
    }
}
