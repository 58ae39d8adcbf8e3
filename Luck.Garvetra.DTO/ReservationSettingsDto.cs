using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约设置表 Luck_ReservationSettings
    /// </summary>
    public class ReservationSettingsDto
    {
        /// <summary>
        /// 预约设置ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 提前预约天数(返回0为不限天数)
        /// </summary>
        public int WithMostAdvanceDays { get; set; }
        /// <summary>
        /// 最少提前小时预约
        /// </summary>
        public int WithLeastAdvanceHour { get; set; }
        /// <summary>
        /// 可预约次数(只有当开通的计费方式为按次数时)
        /// </summary>
        public int WithMostTimes { get; set; }
        /// <summary>
        /// 是否允许预约后随时取消预约 1-是 0-否
        /// </summary>
        public int IsAllowCancelAfterPay { get; set; }
        /// <summary>
        /// 是否支持聚合支付 1-是 0-否
        /// </summary>
        public int IsPayOther { get; set; }
        /// <summary>
        /// 是否会员卡支付 1-是 0-否
        /// </summary>
        public int IsPayMoney { get; set; }
        /// <summary>
        /// 是否现金支付 1-是 0-否
        /// </summary>
        public int IsPayCash { get; set; }
        /// <summary>
        /// 是否亲友卡可用 1-是 0-否
        /// </summary>
        public int IsSecondaryCard { get; set; }
        /// <summary>
        /// 是否员工到达自动停止支付 1-是 0-否
        /// </summary>
        public int IsArrivalStopPay { get; set; }
        /// <summary>
        /// 服务员是否开启通知 1-是 0-否
        /// </summary>
        public int IsNoticeStaff { get; set; }
        /// <summary>
        /// 预约成功前分钟提醒 1-是 0-否
        /// </summary>
        public int WithAdvanceMinuteToRemind { get; set; }
        /// <summary>
        /// 微信推送通知提醒 1-是 0-否
        /// </summary>
        public int IsWeChatPush { get; set; }
        /// <summary>
        /// 短信推送通知提醒 1-是 0-否
        /// </summary>
        public int IsSmsPush { get; set; }
        /// <summary>
        /// 可预约开始时间
        /// </summary>
        public List<ReservationTimeDto> ReservationTimeList { get; set; }
        /// <summary>
        /// 不可预约时段
        /// </summary>
        public List<NoReservationTimeDto> NoReservationTimeList { get; set; }

        /// <summary>
        /// 是否允许客户指定人员预约
        /// </summary>
        public int IsStaffAppointment { get; set; }

        /// <summary>
        /// //员工称谓（是否允许客户指定员工预约为否,返回会员称谓）
        /// </summary>
        public string StaffAppellation { set; get; }

        /// <summary>
        /// 微信预约界面排版风格
        /// </summary>
        public int TypesettingStyle { get; set; }

        /// <summary>
        /// 预约成功提醒
        /// </summary>
        public int IsSuccessRemind { get; set; }

        /// <summary>
        /// 预约到点前提醒
        /// </summary>
        public int IsToPointRemind { get; set; }
        /// <summary>
        /// 预约订单推送
        /// </summary>
        public int IsOrderNotice { get; set; }
        /// <summary>
        /// 店家短信提醒
        /// </summary>
        public int IsShopSmsRemind { get; set; }

        /// <summary>
        ///  接收提醒手机号
        /// </summary>
        public string RemindPhone { get; set; }

        /// <summary>
        /// 云小票开关
        /// </summary>
        public int IsCloudPrint { get; set; }
        /// <summary>
        /// 云小票
        /// </summary>
        public string EquipmentID { get; set; }
        /// <summary>
        /// 商家ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 失约多少小时取消预约
        /// </summary>
        public int HowHoursCancelReservation { get; set; }
        /// <summary>
        /// 服务项目方式
        /// </summary>
        public int IsAllowNoProject { get; set; }
        /// <summary>
        /// 时间预约间隔
        /// </summary>
        public int TimeInterval { get; set; }
        /// <summary>
        /// 可约次数
        /// </summary>
        public int AvailableTimes { get; set; }

        /// <summary>
        /// banner图
        /// </summary>
        public string Banner { get; set; }
    }
    /// <summary>
    /// 可预约时间区间
    /// </summary> 
    public class ReservationTimeDto
    {
        /// <summary>
        /// 是否启用
        /// </summary>
        public int IsEnable { get; set; }
        /// <summary>
        /// 周期,例如 星期一
        /// </summary>
        public string Cycle { get; set; }
        /// <summary>
        /// 开始时间 例如 2026-03-25 08:15
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 例如 2026-03-25 20:15
        /// </summary>
        public string EndTime { get; set; }
    }
    /// <summary>
    /// 不可预约时段输入对象
    /// </summary>
    public class NoReservationTimeDto
    {
        /// <summary>
        /// 1.全局 2.单个日期
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 不可预约日期(例如2026-03-21)
        /// </summary>
        public string NoBookingDate { get; set; }
        /// <summary>
        /// 不可预约开始时间 必须指定格式HHmm 例如0940 代表 09:40
        /// </summary>
        public string NoBookingSartTime { get; set; }
        /// <summary>
        /// 必须指定格式HHmm 例如1335
        /// </summary>
        public string NoBookingEndTime { get; set; }
    }
}
