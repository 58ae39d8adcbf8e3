namespace Luck.Garvetra.Application
{
    /// <summary>
    /// A 1/0 flag: 1 yes.
    /// </summary>
    public enum WhetherEnum
    {
        True = 1
    }
}
