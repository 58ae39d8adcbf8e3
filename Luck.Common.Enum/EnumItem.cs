namespace Luck.Common.Enum
{
    /// <summary>
    /// 枚举实体
    /// </summary>
    public class EnumItem
    {
        /// <summary>
        /// 枚举值
        /// </summary>
        public long Value { get; set; }
        /// <summary>
        /// 描述键
        /// </summary>
        public string DescKey { get; set; }
    }
}
