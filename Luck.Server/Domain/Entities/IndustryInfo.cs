namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 行业信息
    /// </summary>
    public class IndustryInfo
    {
        /// <summary>
        /// 行业ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 行业名称
        /// </summary>
        public string Industry { get; set; }
    }
}
