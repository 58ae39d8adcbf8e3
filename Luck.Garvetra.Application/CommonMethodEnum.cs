namespace Luck.Garvetra.Application
{
    /// <summary>GetConpunWay of the coupons a mini-program sign-in gives (ConponSendSourceType.SIGNSEND).</summary>
    public enum CommonMethodEnum
    {
        MpSignGiveCommon = (int)ConponSendSourceType.SIGNSEND
    }
}
