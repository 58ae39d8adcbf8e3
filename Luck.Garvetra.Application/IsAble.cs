namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsAble of an SMS template: 1 on.
    /// </summary>
    public enum IsAble
    {
        Open = 1
    }
}
