namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员卡充值查询条件类
    /// </summary>
    public class MemCardOrderFilterDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long BTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 充值金额Start  
        /// </summary>
        public decimal? CardMoney_Start { get; set; }

        /// <summary>
        /// 充值金额End
        /// </summary>
        public decimal? CardMoney_End { get; set; }

        /// <summary>
        /// 充值备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        ///  0：查询正常订单，1：查询撤销订单(默认查询正常)
        /// </summary>
        public int RevokeState { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 循环单号
        /// </summary>
        public string FlowNo { get; set; }
    }
}
