namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 查询当前支付状态输入参数模型
    /// </summary>
    public class QueryAliPayResultDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }

    }
}
