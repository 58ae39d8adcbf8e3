namespace Luck.Garvetra.Application
{
    /// <summary>ReplyType of a WeChat auto-reply: 0 every item (the legacy replies moved over), 1 one item at random.</summary>
    public enum AutoReplyType
    {
        Randow = 1
    }
}
