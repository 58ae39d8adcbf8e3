using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单详情输出
    /// </summary>
    public class ReservationOrderInfoOutDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 预约核销码
        /// </summary>
        public string ResCode { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 顾客地址
        /// </summary>
        public string CustomerAddress { get; set; }

        /// <summary>
        /// 预约项目ID
        /// </summary>
        public string ProjectID { get; set; }

        /// <summary>
        /// 项目服务方式
        /// </summary>
        public int ProjectServiceMode { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 技师ID
        /// </summary>
        public string TecID { get; set; }

        /// <summary>
        /// 技师昵称
        /// </summary>
        public string TecNickName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 预约单状态 （1-待应答，2-待服务，4-服务中，8-已完成，9-已撤销，16-已取消，32-超时撤销，64-爽约）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 预约日期
        /// </summary>
        public string ResDate { get; set; }

        /// <summary>
        /// 星期（可预约时间，1,2,3...）
        /// </summary>
        public string ResDateWeeks { get; set; }

        /// <summary>
        /// 是否超时（1-未超时，2-已超时）
        /// </summary>
        public int IsOvertime { get; set; }
        /// <summary>
        /// 计费时长方式（0按项目时长算、1按分钟算）
        /// </summary>
        public int BillMode { get; set; }

        /// <summary>
        /// 服务方式
        /// </summary>
        public int ServiceMode { get; set; }

        /// <summary>
        /// 顾客人数
        /// </summary>
        public int CustomerNum { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 门店电话
        /// </summary>
        public string LinkMobile { get; set; }

        /// <summary>
        /// 门店地址
        /// </summary>
        public string LinkAddress { get; set; }

        /// <summary>
        /// 门店联系人
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 是否支持付款后取消
        /// </summary>
        public int IsAllowCancelAfterPay { get; set; }

        /// <summary>
        /// 预存金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; }

        /// <summary>
        /// 预存记录列表
        /// </summary>
        public List<AdvanceChargeLogsLists> AdvanceChargeLogsList { get; set; }

        /// <summary>
        /// 是否有预存记录
        /// </summary>
        public bool IsAdvanceCharge { get; set; }

        /// <summary>
        /// 剩余时长
        /// </summary>
        public int SurplusDuration { get; set; }

        /// <summary>
        /// 是否开启安全密码
        /// </summary>
        public int IsEnableSecurityPwd { get; set; }

        /// <summary>
        /// 支付规则
        /// </summary>
        public List<DepositPaySettingDto> DepositPaySetting { get; set; }

        /// <summary>
        /// 项目支付价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 支付总价格
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Tells whether the linked member has been deleted; IsExistMember below is a separate
        /// check.
        /// </summary>
        public bool IsDeleteMember { get; set; }

        /// <summary>
        /// 公众号openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 是否存在会员
        /// </summary>
        public bool IsExistMember { get; set; }

    }

    /// <summary>
    /// One prepayment change on a booking; ChangeType gives the direction of the change.
    /// </summary>
    public class AdvanceChargeLogsLists
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 预约单据号码
        /// </summary>
        public string ReservationBillCode { get; set; }

        /// <summary>
        /// 变动金额
        /// </summary>
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// 收银机编号
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// 收银机号名称
        /// </summary>
        public string PaymentCodeName { get; set; }

        /// <summary>
        /// 付款时间
        /// </summary>
        public long PaymentCreateTime { get; set; }

        /// <summary>
        /// 预存变动类型
        /// </summary>
        public int ChangeType { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }
}
