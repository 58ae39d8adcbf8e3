namespace Luck.Garvetra.Application
{
    /// <summary>IsAble/IsSystemSMS of an SMS template: 1 on.</summary>
    public enum SMSMsgTempAble
    {
        Open = 1
    }
}
