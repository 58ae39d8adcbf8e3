namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Status of a collective restaurant order: 1 while a member holds it for payment (locked), 0
    /// again when the payment is given up.
    /// </summary>
    public enum RestaurantStatus
    {
        USZDForKW = 1
    }
}
