namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单活动记录
    /// </summary>
    public class OrderActivityDto
    {
        /// <summary>
        /// 参与活动的类型名称
        /// </summary>
        public string ActTypeName { get; set; }

        /// <summary>
        /// 参会消息
        /// </summary>
        public string ActMsg { get; set; }
    }

    /// <summary>
    /// 订单活动记录实体
    /// </summary>
    public class OrderActivityLogDto
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public string ActivityId { get; set; }
    }
}
