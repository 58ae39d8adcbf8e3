namespace Luck.Garvetra.Application
{
    /// <summary>RegSource of a member registered through WeChat (MemRegSource.WeixinShopReg).</summary>
    public enum MemberFrom
    {
        WeChat = (int)MemRegSource.WeixinShopReg
    }
}
