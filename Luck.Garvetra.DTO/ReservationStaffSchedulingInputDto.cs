namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 点击选择技师弹出的可选员工列表输入对象
    /// </summary>
    public class ReservationStaffSchedulingInputDto
    {
        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 岗位ID
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 班组ID
        /// </summary>
        public string GroupID { get; set; }
    }
}
