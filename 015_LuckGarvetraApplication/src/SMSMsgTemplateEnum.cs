namespace Luck.Garvetra.Application
{
    /// <summary>IsAble of an SMS template: 1 enabled.</summary>
    public enum SMSMsgTemplateEnum
    {
        启用 = 1
    }
}
