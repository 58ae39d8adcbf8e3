/*
 * Holds a technician's booking profile tied to a staff id. Projects is a single string rather than
 * a collection, and TechnicianState is a bare int.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 预约技师 (tbl_reservation_technician).
    /// </summary>
    public class ReservationTechnician : GarvetraEntityBase
    {
        public string Avatar { get; set; }
        public string Content { get; set; }
        public string NickName { get; set; }
        public string Projects { get; set; }
        public string ShopID { get; set; }
        public string StaffID { get; set; }
        public string Summary { get; set; }
        public int TechnicianState { get; set; }
        public string TechnicianTitle { get; set; }
    }
}
