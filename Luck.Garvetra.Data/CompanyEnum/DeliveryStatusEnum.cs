namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>DeliveryStatus of a mall order's receiving way: 1 not sent, 2 sent, 3 received.</summary>
    public enum DeliveryStatusEnum
    {
        Shiped = 2
    }
}
