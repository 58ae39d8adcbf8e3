/*
 * Carries reservation time data only: start and end split into separate hour and minute ints with
 * availability flags, and a string-bounded slot pair.
 */
namespace Luck.Garvetra.DTO.Reservation
{
    public class ReservationSettingTimeDto
    {
        /// <summary>
        /// No range checks here; hours and minutes are stored as given.
        /// </summary>
        public int StarHourTime { get; set; }

        public int StarMinuteTime { get; set; }
        public int EndHourTime { get; set; }

        public int EndMinuteTime { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public int IsAvailable { get; set; }

        /// <summary>
        /// 可约
        /// </summary>
        public int Available { get; set; }
    }

    public class TimeSlotListDto
    {
        /// <summary>
        /// 开始时间段
        /// </summary>
        public string StarTimeSlot { get; set; }

        /// <summary>
        /// 结束时间段
        /// </summary>
        public string EndTimeSlot { get; set; }
    }

}
