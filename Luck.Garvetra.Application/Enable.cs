namespace Luck.Garvetra.Application
{
    /// <summary>Enable flag of a goods unit: 0 no, 1 yes.</summary>
    public enum Enable
    {
        N = 0,
        Y = 1
    }
}
