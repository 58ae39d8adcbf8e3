namespace Luck.Garvetra.Application
{
    /// <summary>
    /// SelfMemLevelUpRule of the system arguments: how a level bought online sets the card's expiry.
    /// </summary>
    public enum MemLevelUpdateRuleEnum
    {
        /// <summary>counted from today</summary>
        BetweenNowDate = 1,
        /// <summary>added to the current expiry</summary>
        NewDayTime = 2,
        /// <summary>added to the current expiry, or from today once it has passed</summary>
        BetweenNowDate_New_OverdueNow = 3
    }
}
