namespace Luck.Garvetra.Application
{
    /// <summary>IsLimit of a count-card line: 1 the counts may not be shared.</summary>
    public enum IsLimit
    {
        Limit = 1,
        不可共享 = 1
    }
}
