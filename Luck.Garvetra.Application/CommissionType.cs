namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ComissionType of a commission plan: 0 a share of what was paid, 1 by item.
    /// </summary>
    public enum CommissionType
    {
        Proportion = 0,
        Project = 1
    }
}
