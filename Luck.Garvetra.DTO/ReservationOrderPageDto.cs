namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单分页输出
    /// </summary>
    public class ReservationOrderPageDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 会员手机
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 顾客姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 预约项目
        /// </summary>
        public string GoodsName { get; set; }
      
        /// <summary>
        /// 预约单状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 预约日期
        /// </summary>
        public long ResDate { get; set; }

        /// <summary>
        /// 预约时段
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 服务方式
        /// </summary>
        public int ServiceMode { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// Verification code the customer shows when the booking is used.
        /// </summary>
        public string ResCode { get; set; }

        /// <summary>
        /// 付款方式 （1-不需要支付，2-支付定金，3-支付全款）
        /// </summary>
        public int PaymentType { get; set; }

        /// <summary>
        /// 是否支持退订 （1-可以，2-不可以）
        /// </summary>
        public int RevokeState { get; set; }
    }
}
