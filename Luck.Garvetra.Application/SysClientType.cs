namespace Luck.Garvetra.Application
{
    /// <summary>AppType of a WeChat member (tbl_wx_member): 1 official account.</summary>
    public enum SysClientType
    {
        WeChat = 1
    }
}
