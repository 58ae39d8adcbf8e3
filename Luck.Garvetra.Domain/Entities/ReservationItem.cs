/*
 * Describes a bookable item of a shop by combining goods fields, room fields and booking limits.
 * The class has no logic, so it does not check rules such as MinAppointmentDuration staying at or
 * below MaxAppointmentDuration.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 预约项目 (tbl_reservation_item).
    /// </summary>
    public class ReservationItem : GarvetraEntityBase
    {
        public int AvailableTimes { get; set; }
        public int BillMode { get; set; }
        public string ClassID { get; set; }
        public string Content { get; set; }
        public decimal DepositAmount { get; set; }
        public int DepositType { get; set; }
        public string GoodsID { get; set; }
        public string GoodsImg { get; set; }
        public string GoodsName { get; set; }
        /// <summary>
        /// These durations and TimeInterval are decimal here, while ReservationSettings declares
        /// its TimeInterval as int.
        /// </summary>
        public decimal MaxAppointmentDuration { get; set; }
        public decimal MinAppointmentDuration { get; set; }
        public decimal Price { get; set; }
        public string RoomID { get; set; }
        public string RoomName { get; set; }
        public string RoomRegionID { get; set; }
        public int ServiceMode { get; set; }
        public int ServiceTimes { get; set; }
        public string ShopID { get; set; }
        public int Sort { get; set; }
        public int State { get; set; }
        public decimal TimeInterval { get; set; }
        public string UsedShopID { get; set; }
    }
}
