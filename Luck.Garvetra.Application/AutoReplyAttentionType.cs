namespace Luck.Garvetra.Application
{
    /// <summary>IsAttention of a WeChat auto-reply: 1 the reply sent to a new follower.</summary>
    public enum AutoReplyAttentionType
    {
        Yes = 1
    }
}
