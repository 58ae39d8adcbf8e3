namespace Luck.Garvetra.Application
{
    /// <summary>SMS template keys sent by name: HYLLZZTZ the member password reset notice.</summary>
    public enum SMSTemplateType
    {
        HYLLZZTZ
    }
}
