namespace Luck.Garvetra.Application
{
    /// <summary>GetConpunWay of the coupons a sign-in gives: 2, as the other activity gifts (0 is the shop's own sending, which prepares SMS notices).</summary>
    public enum ConponSendSourceType
    {
        SIGNSEND = 2
    }
}
