namespace Luck.Garvetra.Application
{
    /// <summary>IsTransferred of a sent coupon: 0 not passed on to another member.</summary>
    public enum TransferredType
    {
        No = 0
    }
}
