namespace Luck.Garvetra.Application
{
    /// <summary>Status of an advance-charge log: 0 open, 1 refunded, 2 cancelled or revoked, 3 settled.</summary>
    public enum AdvanceChargeStatusEnum
    {
        Normal = 0,
        Refund = 1,
        Cancel = 2,
        Settlement = 3
    }
}
