namespace Luck.Garvetra.Application
{
    /// <summary>Source of a gift-card exchange: 1 scanned in the mini program.</summary>
    public enum WxMemberSendSourceType
    {
        WxApplet = 1
    }
}
