/*
 * Holds a shift group in which each of the seven weekdays has its own pair of strings, a shift id
 * and a shift name; the class computes nothing.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 排班组 (tbl_reservation_scheduling_group): the shift of each weekday.
    /// </summary>
    public class ReservationSchedulingGroup : GarvetraEntityBase
    {
        /// <summary>
        /// The properties are in alphabetical order rather than weekday order, so Friday's pair
        /// comes first and Monday's fourth.
        /// </summary>
        public string FridayTSID { get; set; }
        public string FridayTSName { get; set; }
        public string GroupName { get; set; }
        public string MondayTSID { get; set; }
        public string MondayTSName { get; set; }
        public string SaturdayTSID { get; set; }
        public string SaturdayTSName { get; set; }
        public string ShopID { get; set; }
        public string SundayTSID { get; set; }
        public string SundayTSName { get; set; }
        public string ThursdayTSID { get; set; }
        public string ThursdayTSName { get; set; }
        public string TuesdayTSID { get; set; }
        public string TuesdayTSName { get; set; }
        public string WednesdayTSID { get; set; }
        public string WednesdayTSName { get; set; }
    }
}
