namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One payment transaction log row; amounts, fee and times are strings, so they are shown
    /// already formatted.
    /// </summary>
    public class PaymentTransactionRecordDto
    {
        /// <summary>
        /// 交易流水主键
        /// </summary>
        public string QuickPayLogID { get; set; }

        /// <summary>
        /// 结算单据Id
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 结算单据类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 结算单据编码
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 交易流水编号
        /// </summary>
        public string FlowNo{ get; set; }

        /// <summary>
        /// 支付平台appid
        /// </summary>
        public string CientID { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店名
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 交易金额
        /// </summary>
        public string StrAmmount { get; set; }

        /// <summary>
        /// 交易支付类型编码
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// 平台手续费
        /// </summary>
        public string PayFee { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        public string PayTime { get; set; }

        /// <summary>
        /// 提交时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 交易状态
        /// </summary>
        public string ReturnCode { get; set; }

        /// <summary>
        /// 交易描述信息
        /// </summary>
        public string DescInfo { get; set; }

        /// <summary>
        /// 交易失败错误码
        /// </summary>
        public string DetailErrorCode { get; set; }

        /// <summary>
        /// 交易失败描述信息
        /// </summary>
        public string DetailErrorDesc { get; set; }

        /// <summary>
        /// 交易异常标识 0 正常 1 异常
        /// </summary>
        public int OperateType { get; set; }
    }
}
