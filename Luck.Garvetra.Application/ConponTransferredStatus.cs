namespace Luck.Garvetra.Application
{
    /// <summary>IsTransferred of a sent coupon: 1 once it was handed to another member.</summary>
    public enum ConponTransferredStatus
    {
        NotTransferred = 0,
        Transferred = 1
    }
}
