using Luck.Server.Filter;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 部分配置表转换模型， 如流量来源
    /// </summary>
    public class IDNameModelDto
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

    }

    /// <summary>
    /// 模型次数基础
    /// </summary>
    public class CountInfoModelDto
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public decimal count { get; set; }
    }
}
