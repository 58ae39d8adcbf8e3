namespace Luck.Garvetra.Application
{
    /// <summary>ValidType of a card-swipe points rule (tbl_member_swingcard_setting): 1 always, 2 between its start and end (the values SaveSwingCardSetting accepts).</summary>
    public enum ValidType
    {
        LongUse = 1,
        Date = 2
    }
}
