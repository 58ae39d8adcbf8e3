namespace Luck.Garvetra.Application
{
    /// <summary>Status of a restaurant order and its order: 5 cancelled (the lists skip it).</summary>
    public enum RestaurantOrderStatusEnum
    {
        Status_5 = 5
    }
}
