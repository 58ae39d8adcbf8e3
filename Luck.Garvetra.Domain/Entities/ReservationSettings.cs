/*
 * Holds a shop's booking settings. Each on/off option is an int field whose name starts with Is,
 * each limit is an int, and the time texts are strings that this class does not parse.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 预约设置 (tbl_reservation_settings) of a shop.
    /// </summary>
    public class ReservationSettings : GarvetraCreateEntityBase
    {
        /// <summary>
        /// ReservationItem also declares an int AvailableTimes; the two properties are separate
        /// columns.
        /// </summary>
        public int AvailableTimes { get; set; }
        public string Banner { get; set; }
        public string EquipmentID { get; set; }
        public int HowHoursCancelReservation { get; set; }
        public int IsAllowCancelAfterPay { get; set; }
        public int IsAllowNoProject { get; set; }
        public int IsArrivalStopPay { get; set; }
        public int IsCloudPrint { get; set; }
        public int IsNoticeStaff { get; set; }
        public int IsOrderNotice { get; set; }
        public int IsPayCash { get; set; }
        public int IsPayMoney { get; set; }
        public int IsPayOther { get; set; }
        public int IsSecondaryCard { get; set; }
        public int IsShopSmsRemind { get; set; }
        public int IsSmsPush { get; set; }
        public int IsStaffAppointment { get; set; }
        public int IsSuccessRemind { get; set; }
        public int IsToPointRemind { get; set; }
        public int IsWeChatPush { get; set; }
        /// <summary>
        /// NoReservationTime and ReservationTime are plain strings, so the format inside them
        /// depends entirely on the code that writes and reads them.
        /// </summary>
        public string NoReservationTime { get; set; }
        public string RemindPhone { get; set; }
        public string ReservationTime { get; set; }
        public string ShopID { get; set; }
        public string StaffAppellation { get; set; }
        /// <summary>
        /// TimeInterval is an int here but a decimal on ReservationItem, so copying a value between
        /// the two needs a conversion.
        /// </summary>
        public int TimeInterval { get; set; }
        public int TypesettingStyle { get; set; }
        public int WithAdvanceMinuteToRemind { get; set; }
        public int WithLeastAdvanceHour { get; set; }
        public int WithMostAdvanceDays { get; set; }
        public int WithMostTimes { get; set; }
    }
}
