namespace Luck.Garvetra.Application
{
    /// <summary>AppType of a member's WeChat binding (wx_member): 1 the official account.</summary>
    public enum AppletsType
    {
        System = (int)EAppType.微信
    }
}
