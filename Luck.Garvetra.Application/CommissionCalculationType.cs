namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ComissionType of a commission plan: 0 reckoned on the money, 1 on the count.
    /// </summary>
    public enum CommissionCalculationType
    {
        按金额计算法则 = 0,
        按次计算法则 = 1
    }
}
