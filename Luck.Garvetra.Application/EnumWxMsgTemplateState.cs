namespace Luck.Garvetra.Application
{
    /// <summary>State of a WeChat message template: 1 in use.</summary>
    public enum EnumWxMsgTemplateState
    {
        Able = 1
    }
}
