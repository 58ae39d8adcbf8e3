namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of an order: 5 the mini program, 6 the restaurant.
    /// </summary>
    public enum OrderInputSourceType
    {
        MiniEFilter = 5,
        Restaurant = 6
    }
}
