namespace Luck.Garvetra.Application
{
    /// <summary>Status of a mini-program order by the member's order tabs (the twin OrderStatusEnum: 0 unpaid, 2 delivered, 3 received, 4 completed, 5 cancelled, 6 refunding, 7 refunded; 9 a refund turned down).</summary>
    public enum E_NetOrderState
    {
        Wait = 0,
        Delivering = 2,
        Received = 3,
        Rated = 4,
        Cancelled = 5,
        PartRejected = 6,
        Rejected = 7,
        Invalid = 9
    }
}
