namespace Luck.Garvetra.Application
{
    /// <summary>The kind of reply the message service builds: -1 text, 1 picture-and-text (news).</summary>
    public enum ReplyMsgType
    {
        Image = 1
    }
}
