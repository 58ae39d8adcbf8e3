namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约订单分页输出
    /// </summary>
    public class ReservationOrderPageOutDto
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
        /// 是否会员（1-非会员，0-会员）
        /// </summary>
        public int IsMem { get; set; }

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
        /// 预约单状态 （1-待应答，2-待服务，11-待付款，12-已付款，4-服务中，8-已完成，9-已撤销，16-已取消，32-超时撤销，64-爽约）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 预约门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 预约门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 预约日期
        /// </summary>
        public string ResDate { get; set; }

        /// <summary>
        /// 星期（可用时间，1,2,3...）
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
        public int ServiceMode { get;set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 门店联系人
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 是否支持付款后取消（1-可以，2-不可以）
        /// </summary>
        public int IsAllowCancelAfterPay { get; set; }

        /// <summary>
        /// 预存金额
        /// </summary>
        public string AdvanceChargeAmount { get; set; }

        /// <summary>
        /// 是否有预存记录
        /// </summary>
        public bool IsAdvanceCharge { get; set; }

        /// <summary>
        /// 顾客人数
        /// </summary>
        public int CustomerNum { get; set; }
        
    }
}
