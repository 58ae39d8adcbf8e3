namespace Luck.Garvetra.Data.Enums
{
    /// <summary>IsLimit of a count card or a printed line: 1 limited (MemberCountCard's default).</summary>
    public enum IsLimit
    {
        Limit = 1
    }
}
