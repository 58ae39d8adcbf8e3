namespace Luck.Common.Print
{
    /// <summary>
    /// Type of a venue consume order: 1 an order still open (paid in part); above it, settled.
    /// </summary>
    public enum VenessConsumeOrderTypeEnum
    {
        Opening = 1
    }
}
