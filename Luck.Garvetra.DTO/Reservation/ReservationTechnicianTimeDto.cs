using Luck.Common.Core;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Reservation
{
    /// <summary>
    /// Reservation service summary together with the technicians who can be booked for it.
    /// </summary>
    public class ReservationTechnicianTimeDto
    {


        /// <summary>
        /// 预约服务名称
        /// </summary>
        public string ReservationName { get; set; }

        /// <summary>
        /// 服务时长(分钟）
        /// </summary>
        public int ServiceTimes { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 计价单位
        /// </summary>
        public string MeasureUnit { get; set; }


        /// <summary>
        /// 封面图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 客服电话
        /// </summary>
        public string LinkMobile { get; set; }

        /// <summary>
        /// 押金类型 0免押，1固定金额，2消费金额
        /// </summary>
        public int DepositType { get; set; }

        /// <summary>
        /// 押金金额
        /// </summary>
        public decimal DepositAmount { get; set; }


        /// <summary>
        /// 技师时间
        /// </summary>
        public List<RTechnicianDto> ReservationTechnicianList { get; set; }
    }





    /// <summary>
    /// 上班技师
    /// </summary>
    public class RTechnicianDto
    {
        /// <summary>
        /// 技师ID
        /// </summary>
        public string tecId { get; set; }
        /// <summary>
        /// 培训师ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 小名
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 技师职称
        /// </summary>
        public string TechnicianTitle { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 介绍
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 技师时间
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 班别ID
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 班别名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 技师名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 可约
        /// </summary>
        public int Available { get; set; }

    }

    /// <summary>
    /// Adds the technician ID to the inherited hour and minute window, so each row ties one window
    /// to one technician.
    /// </summary>
    public class ReservationTechTimeDto : ReservationSettingTimeDto
    {
        /// <summary>
        /// 技师ID
        /// </summary>
        public string tecId { get; set; }
    }
}
