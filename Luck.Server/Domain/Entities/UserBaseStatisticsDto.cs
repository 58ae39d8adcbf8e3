namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 员工统计返回对象
    /// </summary>
    public class UserBaseStatisticsDto
    {
        /// <summary>
        /// 员工Id
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount { get; set; }
    }
}
