namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 预约单
    /// </summary>
    public class ReservationOrder: GarvetraRevokeEntityBase
    {
        /// <summary>
        /// 预约单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 客户名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Mobile会员地址
        /// </summary>
        public string CustomerAddress { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectID { get; set; }

        /// <summary>
        /// 项目名
        /// </summary>
        public string GoodsName { get; set; }
       
        /// <summary>
        /// 服务人员ID
        /// </summary>
        public string TecID { get; set; }

        /// <summary>
        /// 应收
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        public decimal OldMoney { get; set; }
       
        /// <summary>
        /// 预约备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 撤单备注
        /// </summary>
        public string RevokeRemark { get; set; }
       
        /// <summary>
        /// 来源 1app 2微信公众号 3微信小程序 4收银台 5pc客户端 6第三方
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 付款方式 1上门服务 2到店服务
        /// </summary>
        public int PaymentType { get; set; }

        /// <summary>
        /// 1预约 2撤单 3到店（已经收银生成消费点）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 预约时段（例如：8:00~9:00 备用）
        /// </summary>
        public string TimeSlot { get; set; }
        /// <summary>
        /// 预约日期
        /// </summary>
        public long ResDate { get; set; }

        /// <summary>
        /// 预约叫号用
        /// </summary>
        public string ResCode { get; set; }
        /// <summary>
        ///  核销日期（创建消费点的）
        /// </summary>
        public long VerifiDate { get; set; }

        /// <summary>
        /// 公众号微信用户ID
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        ///  推送时间
        /// </summary>
        public long PushDate { get; set; }
        /// <summary>
        /// Number of customers in the booking.
        /// </summary>
        public int CustomerNum { get; set; }

        /// <summary>
        /// 开单方式 1单次开单 2包月卡 3疗程卡
        /// </summary>
        public int BillMode { get; set; }

        /// <summary>
        /// 服务方式 1快速洗车 2精洗 3大屁股 4其他
        /// </summary>
        public int ServiceMode { get; set; }

        /// <summary>
        /// 服务类型（是否选择项目）0 非 1是
        /// </summary>
        public int IsNoProject { get; set; }

        /// <summary>
        /// 预约使用储值预支付金额
        /// </summary>
        public decimal AdvanceChargeAmount { get; set; }

        /// <summary>
        /// 专注力人员工
        /// </summary>
        public string CountID { get; set; }

        /// <summary>
        /// 是否更改价格 0未调整 1已调整
        /// </summary>
        public int IsPriceChange { get; set; }
    }
}
