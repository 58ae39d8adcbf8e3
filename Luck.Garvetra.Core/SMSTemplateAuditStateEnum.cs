namespace Luck.Garvetra.Core
{
    /// <summary>An SMS template audit request State: 0 pending.</summary>
    public enum SMSTemplateAuditStateEnum
    {
        Pending = 0
    }
}
