namespace Luck.Garvetra.Application
{
    /// <summary>Status of an advance-charge log: 0 open, 1 refunded, 2 revoked, 3 settled.</summary>
    public enum AdvanceChargeStatus
    {
        Normal = 0,
        Refund = 1,
        Revoke = 2,
        Settlement = 3
    }
}
