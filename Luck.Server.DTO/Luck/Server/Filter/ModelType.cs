namespace Luck.Server.Filter
{
    /// <summary>
    /// 筛选值转换的目标类型
    /// </summary>
    public enum ModelType
    {
        /// <summary>
        /// 日期转时间戳
        /// </summary>
        TIMESTAMP
    }
}
