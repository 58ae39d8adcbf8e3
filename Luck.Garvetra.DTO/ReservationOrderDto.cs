namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单添加,修改
    /// </summary>
    public class ReservationOrderDto
    {
  
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

   
        /// <summary>
        /// 订单编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 预约项目ID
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
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 专柜价
        /// </summary>
        public decimal OldMoney { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 来源：1 小程序 2 公众号 3 APP 4 PC
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public int PaymentType { get; set; }

        /// <summary>
        /// 预约单状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 预约门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 预约日期
        /// </summary>
        public long ResDate { get; set; }

        /// <summary>
        /// 核销码
        /// </summary>
        public string ResCode { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public long VerifiDate { get; set; }

        /// <summary>
        /// 公众号openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// PushDate is a long timestamp, like ResDate and VerifiDate.
        /// </summary>
        public long PushDate { get; set; }
    }
}
