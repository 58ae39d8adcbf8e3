namespace Luck.Garvetra.Application
{
    /// <summary>
    /// MatchModel of a WeChat auto-reply (wx_autoreply), the numbers of the legacy reply messages'
    /// matchModel: 1 the keyword equals the text, 2 the text contains it; whole (3) is above both.
    /// </summary>
    public enum AutoReplyMatchModelType
    {
        equal = 1,
        contain = 2,
        whole = 3
    }
}
