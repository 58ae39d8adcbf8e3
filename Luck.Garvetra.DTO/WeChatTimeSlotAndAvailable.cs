/*
 * Extends the base time slot, which carries its own Available flag, with a separate IsAvailable
 * flag and a list of technician IDs. An info object wraps a list of these slots together with the
 * item, price, technician profile, duration limits and deposit values.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class WeChatTimeSlotAndAvailable : TimeSlotAndAvailable
    {
        /// <summary>
        /// 当前时间段是否可以预约 0不可 1可以
        /// </summary>
        public int IsAvailable { get; set; }

        /// <summary>
        /// Several technician IDs are held per slot here, while the info object carries a single
        /// tecId string.
        /// </summary>
        public List<string> tecIdlist { get; set; }
    }

    public class WeChatTimeSlotAndAvailableInfo
    {
        public string ItemId { get; set; }
        public string ReservationName { get; set; }
        public int ServiceTimes { get; set; }
        public decimal Price { get; set; }
        public string MeasureUnit { get; set; }
        public string Images { get; set; }
        public string LinkMobile { get; set; }
        public string tecId { get; set; }
        // 所有技师员工Id
        public string StaffID { get; set; }
        // 技师头像
        public string Avatar { get; set; }
        public string NickName { get; set; }
        public string TechnicianTitle { get; set; }
        public string Summary { get; set; }
        public string Content { get; set; }
        public decimal MinAppointmentDuration { get; set; }
        public decimal MaxAppointmentDuration { get; set; }
        public int DepositType { get; set; }
        public decimal DepositAmount { get; set; }

        public List<WeChatTimeSlotAndAvailable> TimeSlotList { get; set; }
    }
}
