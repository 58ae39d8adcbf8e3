namespace Luck.Garvetra.Application
{
    /// <summary>DetailType of a WeChat auto-reply item: 0 text held inline, 1 a picture-and-text material (its id).</summary>
    public enum AutoReplyDetailType
    {
        Text = 0,
        Media = 1
    }
}
