namespace Luck.Garvetra.Application
{
    /// <summary>A 1/0 switch.</summary>
    public enum TrueOrFalse
    {
        False = 0,
        True = 1,
    /// <summary>
    /// A 1/0 flag: 1 yes.
    /// </summary>
    }
}
