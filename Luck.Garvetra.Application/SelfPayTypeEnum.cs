namespace Luck.Garvetra.Application
{
    /// <summary>
    /// QRCodeType of a self-pay code: 0 the member account code.
    /// </summary>
    public enum SelfPayTypeEnum
    {
        OilMemberConsumption = 0
    }
}
