namespace Luck.Garvetra.Domain.Enums
{
    /// <summary>The IsDelete flag of the tables: 0 kept, 1 deleted.</summary>
    public enum IsDeleteStatus
    {
        Not = 0
    }
}
