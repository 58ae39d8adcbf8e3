namespace Luck.Garvetra.Data.Enums
{
    /// <summary>The PassDate a printed line carries when no count-card expiry applies to it (-1, as the ticket builders set it).</summary>
    public enum PassDateType
    {
        OnlyUseTodayPerDay = -1
    }
}
