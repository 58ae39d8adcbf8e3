namespace Luck.Garvetra.Application
{
    /// <summary>RestaurantStatus of a restaurant order as the table checks read it: 3 checked out at the till, 4 cancelled.</summary>
    public enum EMRestaurantStatus
    {
        收银 = 3,
        取消 = 4
    }
}
