namespace Luck.Garvetra.Application
{
    /// <summary>ValidType of a card-swipe points rule (tbl_member_swingcard_setting): 0 always, 1 between its start and end.</summary>
    public enum ValidType
    {
        LongUse = 0,
        Date = 1
    }
}
