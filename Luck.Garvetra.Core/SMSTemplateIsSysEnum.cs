namespace Luck.Garvetra.Core
{
    /// <summary>A message template IsSys: 0 own, 1 preset by the system.</summary>
    public enum SMSTemplateIsSysEnum
    {
        NotSys = 0,
        Sys = 1
    }
}
