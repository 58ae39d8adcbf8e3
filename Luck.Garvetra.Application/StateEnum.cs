namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of an oil product: 1 enabled.
    /// </summary>
    public enum StateEnum
    {
        Normal = 1
    }
}
