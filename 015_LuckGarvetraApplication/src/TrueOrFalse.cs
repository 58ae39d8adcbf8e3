namespace Luck.Garvetra.Application
{
    /// <summary>
    /// A 1/0 flag: 1 yes.
    /// </summary>
    public enum TrueOrFalse
    {
        True = 1,
        False = 0
    }
}
