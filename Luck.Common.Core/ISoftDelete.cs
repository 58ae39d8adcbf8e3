namespace Luck.Common.Core
{
    /// <summary>A row that is marked deleted rather than removed.</summary>
    public interface ISoftDelete
    {
        /// <summary>逻辑删除状态 0:未删除 1:已删除</summary>
        int IsDelete { get; set; }
    }
}
