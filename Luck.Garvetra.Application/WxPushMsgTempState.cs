namespace Luck.Garvetra.Application
{
    /// <summary>State of a WeChat push template: 1 shown (in use).</summary>
    public enum WxPushMsgTempState
    {
        Show = 1
    }
}
