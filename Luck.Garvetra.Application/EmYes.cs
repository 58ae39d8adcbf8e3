namespace Luck.Garvetra.Application
{
    /// <summary>A 1/0 column: 0 no, 1 yes.</summary>
    public enum EmYes
    {
        NO = 0,
        YES = 1
    }
}
