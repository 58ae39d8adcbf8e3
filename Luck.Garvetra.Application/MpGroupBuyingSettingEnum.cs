namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a group-buy setting: 0 closed, then ended.
    /// </summary>
    public enum MpGroupBuyingSettingEnum
    {
        failure = 0,
        end = 2
    }
}
