namespace Luck.Common.RabbitMQ
{
    /// <summary>
    /// 交换机类型
    /// </summary>
    public enum ExchangeNameType
    {
        /// <summary>
        /// 安卓推送交换机
        /// </summary>
        androidpush = 0
    }
}
