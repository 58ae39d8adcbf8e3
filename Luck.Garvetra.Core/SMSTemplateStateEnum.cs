namespace Luck.Garvetra.Core
{
    /// <summary>A message template State: 0 waiting for audit, 1 audited.</summary>
    public enum SMSTemplateStateEnum
    {
        AwaitAudit = 0,
        Audited = 1
    }
}
