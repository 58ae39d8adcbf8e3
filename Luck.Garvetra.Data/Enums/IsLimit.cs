namespace Luck.Garvetra.Data.Enums
{
    /// <summary>IsLimit of a count card or a printed line: 1 limited (MemberCountCard's default).</summary>
    public enum IsLimit
    {
        Limit = 1,
        // the same, as the registration piece names it: the counts may not be shared
        不可共享 = 1
    }
}
