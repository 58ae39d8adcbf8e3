namespace Luck.Garvetra.DTO.Reservation
{
    /// <summary>
    /// 预约排班组下拉
    /// </summary>
    public class ReservationSchedulingGroupSelDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName { get; set; }

    }

    /// <summary>
    /// Weekly schedule for one group, with one shift slot per weekday. Each day carries a TSID and
    /// a TSName pair, and the name is a display copy that has to be kept in step with the ID when
    /// either changes.
    /// </summary>
    public class ReservationSchedulingGroupDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 周一上班ID
        /// </summary>
        public string MondayTSID { get; set; }

        /// <summary>
        /// 周一上班名称
        /// </summary>
        public string MondayTSName { get; set; }
        /// <summary>
        /// 周二上班ID
        /// </summary>
        public string TuesdayTSID { get; set; }

        /// <summary>
        /// 周二上班名称
        /// </summary>
        public string TuesdayTSName { get; set; }
        /// <summary>
        /// 周三上班ID
        /// </summary>
        public string WednesdayTSID { get; set; }
        /// <summary>
        /// 周三名称
        /// </summary>
        public string WednesdayTSName { get; set; }

        /// <summary>
        /// 周四ID
        /// </summary>
        public string ThursdayTSID { get; set; }

        /// <summary>
        /// 周四名称
        /// </summary>
        public string ThursdayTSName { get; set; }
        /// <summary>
        /// 周五ID
        /// </summary>
        public string FridayTSID { get; set; }

        /// <summary>
        /// 周五名称
        /// </summary>
        public string FridayTSName { get; set; }

        /// <summary>
        /// 周六ID
        /// </summary>
        public string SaturdayTSID { get; set; }

        /// <summary>
        /// 周六名称
        /// </summary>
        public string SaturdayTSName { get; set; }
        /// <summary>
        /// 周日ID
        /// </summary>
        public string SundayTSID { get; set; }

        /// <summary>
        /// 周日名称
        /// </summary>
        public string SundayTSName { get; set; }
    }
}
