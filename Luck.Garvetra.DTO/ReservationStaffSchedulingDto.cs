namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 点击选择技师弹出的可选员工列表
    /// </summary>
    public class ReservationStaffSchedulingDto
    {
        /// <summary>
        /// 排班ID
        /// </summary>
        public string ScheduId { get; set; }
        /// <summary>
        /// 公司代码
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 岗位ID
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 岗位名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 班组ID
        /// </summary>
        public string GroupID { get; set; }
        /// <summary>
        /// 班组名称
        /// </summary>
        public string GroupName { get; set; }
    }
}
