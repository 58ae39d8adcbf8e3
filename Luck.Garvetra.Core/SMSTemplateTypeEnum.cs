namespace Luck.Garvetra.Core
{
    /// <summary>A message template TempType: 0 an SMS template (kept by the system, audited), 1 a WeChat template.</summary>
    public enum SMSTemplateTypeEnum
    {
        System = 0,
        WeChat = 1
    }
}
