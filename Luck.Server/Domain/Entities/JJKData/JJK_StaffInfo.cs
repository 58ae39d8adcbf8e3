/*
 * Holds one staff member's profile for a company and shop, with byte flags IsReg, IsSales, IsPay,
 * IsCount and IsDelete. No constructor sets defaults, so strings start null and flags zero.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 职员资料
    /// </summary>
    public class JJK_StaffInfo
    {
        public string Id { get; set; }
        public string ClassID { get; set; }
        public string ClassName { get; set; }
        public string StaffName { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Address { get; set; }
        public byte IsReg { get; set; }
        public byte IsSales { get; set; }
        public byte IsPay { get; set; }
        public byte IsCount { get; set; }
        /// <summary>
        /// IsDelete is a byte flag kept on the row; this class does nothing with it itself.
        /// </summary>
        public byte IsDelete { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
        public byte Sex { get; set; }
        public string MasterImage { get; set; }
        public int Star { get; set; }
        public string Describe { get; set; }
        public string OnlineUserKey { get; set; }
        public string PositionID { get; set; }
        /// <summary>
        /// IsReservation and PositionStatus are ints, unlike the byte flags above.
        /// </summary>
        public int IsReservation { get; set; }
        public int PositionStatus { get; set; }
        public string CreateTime { get; set; }
        public string MicroLetterID { get; set; }
    }
}
