namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// 油位 状态枚举
    /// 0维修
    /// 1空闲
    /// 2使用
    /// 3等待清理
    /// </summary>
    public enum VenueStatusEnum
    {
        /// <summary>
        /// Values are implicit, so Repair is 0, Free 1, Use 2 and Clear 3, matching the summary.
        /// Inserting a member shifts every later value.
        /// </summary>
        Repair,
        Free,
        Use,
        Clear
    }
}
