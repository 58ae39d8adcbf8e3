namespace Luck.Garvetra.Application
{
    /// <summary>A 1/0 switch: 1 on.</summary>
    public enum SwitchEnum
    {
        NO = 0,
        YES = 1
    }
}
