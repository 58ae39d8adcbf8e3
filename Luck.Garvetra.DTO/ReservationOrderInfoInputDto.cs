namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单主表简单输入
    /// </summary>
    public class ReservationOrderInfoInputDto
    {
        /// <summary>
        /// 预约单ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 预约手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 预约人姓名
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// 预约人地址
        /// </summary>
        public string CustomerAddress { get; set; }
        /// <summary>
        /// 电商项目ID
        /// </summary>
        public string ProjectID { get; set; }
        /// <summary>
        /// 服务商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 预约人员ID
        /// </summary>
        public string TecID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 预约时间
        /// </summary>
        public string TimeSlot { get; set; }
        /// <summary>
        /// 预约日期
        /// </summary>
        public long ResDate { get; set; }
        /// <summary>
        /// 计费方式 1.按照次数收费 2.按照时长收费
        /// </summary>
        public int BillMode { get; set; }
        /// <summary>
        /// 服务方式 1.到店 2.上门
        /// </summary>
        public int ServiceMode { get; set; }
        /// <summary>
        /// 微信OpenID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// Number of customers on this booking; an int, so it defaults to 0 when the caller leaves
        /// it out.
        /// </summary>
        public int CustomerNum { get; set; }
        /// <summary>
        /// 前台0,小程序1
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 大V场小程序时,独立会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 支付完成时间
        /// </summary>
        public long PaymentCreateTime { get; set; }
        /// <summary>
        /// 订单应收金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 订单原价格
        /// </summary>
        public decimal OldMoney { get; set; }
        /// <summary>
        /// 下单状态
        /// </summary>
        public int Status { get; set; }
    }
}
