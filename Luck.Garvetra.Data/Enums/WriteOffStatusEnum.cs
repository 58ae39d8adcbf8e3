/*
 * Write-off state: 0 none, 1 fully written off, 2 partly.
 */
namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// 核销状态
    /// </summary>
    public enum WriteOffStatusEnum
    {
        No = 0,
        All = 1,
        Partial = 2,
    }
}
