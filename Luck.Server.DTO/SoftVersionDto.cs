namespace Luck.Server.DTO
{
    /// <summary>
    /// Base type holding Id and Uid.
    /// </summary>
    public class SoftVersionBaseDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int Uid { get; set; }
    }

    /// <summary>
    /// Adds a version name and two decimal prices; Id and Uid come from the base.
    /// </summary>
    public class SoftVersionInputDto : SoftVersionBaseDto
    {
        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }

        /// <summary>
        /// 对外价格
        /// </summary>
        public decimal OfficialPrice { get; set; }

        /// <summary>
        /// 代理商价格
        /// </summary>
        public decimal AgentPrice { get; set; }

    }
}
