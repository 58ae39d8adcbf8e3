namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ComissionType of a commission plan: 0 by payment method, 1 by item.
    /// </summary>
    public enum ComissionTypeEnum
    {
        Money = 0,
        Project = 1
    }
}
