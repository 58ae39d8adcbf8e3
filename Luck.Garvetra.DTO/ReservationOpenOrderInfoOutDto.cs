using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 接受预约开单基础对象
    /// </summary>
    public class ReservationOpenOrderInfoOutDto
    {
        /// <summary>
        /// 预约单ID
        /// </summary>
        public string ReservationOrderID { get; set; }
        /// <summary>
        /// 房间ID
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 房间名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 开单操作人
        /// </summary>
        public string OpenStaffID { get; set; }
        /// <summary>
        /// 开单操作人姓名
        /// </summary>
        public string OpenStaffName { get; set; }
        /// <summary>
        /// 是否会员下单,1.是.0否
        /// </summary>
        public int IsMem { get; set; }
        /// <summary>
        /// 会员基本信息
        /// </summary>
        public DaughterCardMemberQuickDto MemberInfo { get; set; }
        /// <summary>
        /// 预约单明细
        /// </summary>
        public List<ReservationOrderItemInfoOutDto> Details { get; set; }
        /// <summary>
        /// 是否删除了会员卡,1.是.0否,不需要传,这个字段小程序不要使用
        /// </summary>
        public bool IsDeleteMember { get; set; } = false;
        /// <summary>
        /// 预存卡次数
        /// </summary>
        public int AdvanceChargeNum { get; set; } = 0;
        /// <summary>
        /// 预存卡的金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; } = 0;
        /// <summary>
        /// 预存卡的消费记录
        /// </summary>
        public List<AdvanceChargeLogsLists> AdvanceChargeLogsList { get; set; }
        /// <summary>
        /// 是否是预存卡
        /// </summary>
        public bool IsAdvanceCharge { get; set; } = false;
        /// <summary>
        /// 剩余时长(按时长收费时返回)
        /// </summary>
        public int SurplusDuration { get; set; } = 0;
        /// <summary>
        /// 是否开启了安全密码,1.是.2否
        /// </summary>
        public int IsEnableSecurityPwd { get; set; } = 0;
        /// <summary>
        /// 订金设置
        /// </summary>
        public List<DepositPaySettingDto> DepositPaySetting { get; set; }
        /// <summary>
        /// 预约项目的价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总计金额
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }
    }
    /// <summary>
    /// One line of a booking opened as a sale. Price is the unit price; IsDiscount uses 1 for
    /// allowed and 2 for not allowed; IsWeighable uses 1 for no and 2 for yes and only applies when
    /// GoodsType is 1; IsEnableGoodsFlavor and SpecsName only apply when SpecsType is 1 or 2.
    /// </summary>
    public class ReservationOrderItemInfoOutDto
    {
        /// <summary>
        /// 行ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 订金行ID
        /// </summary>
        public string detailID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string GoodsClass { get; set; }
        /// <summary>
        /// 父商品分类ID
        /// </summary>
        public string ParentGoodsClassID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 积分加减方式 1.加绝对值。2.累加
        /// </summary>
        public int IsPoint { get; set; }
        /// <summary>
        /// 积分加减数量
        /// </summary>
        public decimal PointType { get; set; }
        /// <summary>
        /// 最低折扣
        /// </summary>
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// 是否折扣 1.允许 2.不允许
        /// </summary>
        public int IsDiscount { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 积分加减
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 商品类型(1.实物,2.服务,3.电子卡,4.水控,5.礼品卡,6.储值卡)
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 是否称重商品 1.否 2.是(GoodsType为1有该字段)
        /// </summary>
        public int IsWeighable { get; set; }
        /// <summary>
        /// 多规格类型(1.标准规格,2.多规格,3.手动输入单品)
        /// </summary>
        public int SpecsType { get; set; }
        /// <summary>
        /// 商品是否允许设置口味:1.否,2.是(SpecsType为1或者2有该字段)
        /// </summary>
        public int IsEnableGoodsFlavor { get; set; }
        /// <summary>
        /// 多规格名称(SpecsType为1或者2有该字段)
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 时价起始金额(GoodsType为实物类型且IsWeighable等于1,即是称重类型)
        /// </summary>
        public decimal TimeGoodsStartPrice { get; set; }
        /// <summary>
        /// 次卡ID
        /// </summary>
        public string MemberCountCardID { get; set; }
        /// <summary>
        /// 项目是否独立占用次数
        /// </summary>
        public bool IsCardCount { get; set; }
    }
    /// <summary>
    /// Booking limits for one project as shown to the customer. MaxAppointmentDuration only has a
    /// value when BillMode is 2 (charged by duration), and ServiceTimes is only filled when
    /// BillMode is 1 (charged by count). DefaultSelectDate is a compact yyyyMMdd string, for
    /// example 20260327.
    /// </summary>
    public class ReservationTimeLimitInfoOutDto
    {
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectID { get; set; }
        /// <summary>
        /// 最短预约时长(单位分钟)
        /// </summary>
        public decimal MinAppointmentDuration { get; set; }
        /// <summary>
        /// 最长预约时长(单位分钟)计费方式为时长（BillMode为2该字段有值）
        /// </summary>
        public decimal MaxAppointmentDuration { get; set; }
        /// <summary>
        /// 计费方式 1.按照次数收费 2.按照时长收费
        /// </summary>
        public int BillMode { get; set; }
        /// <summary>
        /// 服务方式 1.到店 2.上门
        /// </summary>
        public int ServiceMode { get; set; }
        /// <summary>
        /// 预约次数(计费方式为按时长时,不返回这个该字段;计费方式为按次数时,返回这个字段)
        /// </summary>
        public decimal ServiceTimes { get; set; }
        /// <summary>
        /// 默认选中的日期（返回的时间格式为20260327）
        /// </summary>
        public string DefaultSelectDate { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 项目图片地址
        /// </summary>
        public string ProjectImg { get; set; }
        /// <summary>
        /// 项目金额
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 项目单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 联系商家手机号
        /// </summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// 预约设置
        /// </summary>
        public ReservationSettingsInfoOutDto SettingsInfo { get; set; }
        /// <summary>
        /// 预约范围内的技师员工班次排班信息
        /// </summary>
        public ReservationTecSchedulingGroupOutDto TecSchedulingInfo { get; set; }
    }

    /// <summary>
    /// 预约设置输出对象
    /// </summary> 
    public class ReservationSettingsInfoOutDto
    {
        /// <summary>
        /// 提前预约天数(返回0为不限天数)
        /// </summary>
        public int WithMostAdvanceDays { get; set; }
        /// <summary>
        /// 最少提前小时预约
        /// </summary>
        public int WithLeastAdvanceHour { get; set; }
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
        public string StaffAppellation { get; set; }
    }

    /// <summary>
    /// Weekly work flags for a technician, one int per weekday. TechnicianState keeps the same int
    /// form as ReservationTechnicianDto, where 1 is enabled and 2 is disabled.
    /// </summary>
    public class ReservationTecSchedulingGroupOutDto
    {
        public int TechnicianState { get; set; }
        public int MondayIsWork { get; set; }
        public int TuesdayIsWork { get; set; }
        public int WednesdayIsWork { get; set; }
        public int ThursdayIsWork { get; set; }
        public int FridayIsWork { get; set; }
        public int SaturdayIsWork { get; set; }
        public int SundayIsWork { get; set; }
    }
}
