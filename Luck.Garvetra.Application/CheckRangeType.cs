namespace Luck.Garvetra.Application
{
    /// <summary>AppType of a WeChat member (tbl_wx_member): 2 mini program.</summary>
    public enum CheckRangeType
    {
        Applet = 2
    }
}
