namespace Luck.Garvetra.Application
{
    /// <summary>State of a WeChat push template: 1 in use.</summary>
    public enum MsgTempState
    {
        Used = 1,
        Show = Used
    }
}
