namespace Luck.Common.RabbitMQ
{
    /// <summary>
    /// 队列类型
    /// </summary>
    public enum QueueType
    {
        /// <summary>
        /// 安卓推送队列
        /// </summary>
        v8android = 0
    }
}
