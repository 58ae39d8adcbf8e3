using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Reservation confirmation data shown before the order is placed: slot, price, service, room,
    /// deposit options and the shop's booking settings. TotalAmount is carried separately, not
    /// computed here.
    /// </summary>
    public class ConfirmOrderInfo
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        public long ResDate { get; set; }
        /// <summary>
        /// 时间段
        /// </summary>
        public string TimeSlot { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        public decimal Duration { get; set; }
        /// <summary>
        /// 预约单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int CustomerNum { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// 客户地址
        /// </summary>
        public string CustomerAddress { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectID { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 技师ID
        /// </summary>
        public string TecID { get; set; }
        /// <summary>
        /// 服务方式
        /// </summary>
        public int ServiceMode { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassID { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        public string RoomRegionID { get; set; }
        /// <summary>
        /// 房间ID
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 房间名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 区域名称
        /// </summary>
        public string RegionName { get; set; }
        /// <summary>
        /// Customer nickname.
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 预约金类型
        /// </summary>
        public int DepositType { get; set; }
        /// <summary>
        /// 预约金金额
        /// </summary>
        public decimal DepositAmount { get; set; }
        /// <summary>
        /// 预付款创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 时长剩余分钟数
        /// </summary>
        public int SurplusDuration { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 预约赠送设置
        /// </summary>
        public List<DepositPaySettingDto> DepositPaySetting { get; set; }

        /// <summary>
        /// 选技师预约
        /// </summary>
        public int IsStaffAppointment { get; set; }

        /// <summary>
        /// 技师称谓
        /// </summary>
        public string StaffAppellation { get; set; }

        /// <summary>
        /// 挂号单模式
        /// </summary>
        public int BillMode { get; set; }
        /// <summary>
        /// 是否启用安全密码 0 否 1 是
        /// </summary>
        public int IsEnableSecurityPwd { get; set; }

        /// <summary>
        /// 间隔时间;1为系统时间截取，2为自定义时间
        /// </summary>
        public decimal TimeInterval { get; set; }
    }

    /// <summary>
    /// Request to check an account payment: the member pays Money and TimeCardQty uses from a time
    /// card.
    /// </summary>
    public class VerificationAccountPayDto
    {
        /// <summary>
        /// Payer's OpenId.
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// Member being charged.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// Amount to take from the balance.
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// Time-card uses to deduct.
        /// </summary>
        public int TimeCardQty { get; set; }
    }
}
