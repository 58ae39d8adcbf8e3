namespace Luck.Garvetra.Application
{
    /// <summary>The 1/0 flags of the tables and replies: 1 yes, 0 no.</summary>
    public enum BoolEnum
    {
        否 = 0,
        FALSE = 0,
        是 = 1,
        TRUE = 1
    }
}
