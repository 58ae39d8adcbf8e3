namespace Luck.Garvetra.Application
{
    /// <summary>
    /// AppType of a WeChat member: 1 official account, 2 mini program.
    /// </summary>
    public enum EAppType
    {
        微信 = 1
    }
}
