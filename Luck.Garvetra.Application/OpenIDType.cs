namespace Luck.Garvetra.Application
{
    /// <summary>AppType of a wx_member row looked up for an openid: 0 the official account (the company's AuthorizerAppID) the micro mall runs on.</summary>
    public enum OpenIDType
    {
        MicroMallMem = 0
    }
}
