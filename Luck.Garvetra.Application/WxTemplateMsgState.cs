namespace Luck.Garvetra.Application
{
    /// <summary>State of a WeChat template message: 1 in use.</summary>
    public enum WxTemplateMsgState
    {
        正常 = 1
    }
}
