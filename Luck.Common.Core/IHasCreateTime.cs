namespace Luck.Common.Core
{
    /// <summary>
    /// The timestamp digits are packed into a long, so numeric order follows time order.
    /// </summary>
    public interface IHasCreateTime
    {
        /// <summary>创建时间 yyyyMMddHHmmss</summary>
        long CreateTime { get; set; }
    }
}
