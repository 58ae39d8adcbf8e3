namespace Luck.Garvetra.Application
{
    /// <summary>
    /// RestaurantStatus of a restaurant order (tbl_restaurant_order_log) as RestaurantService sets
    /// it: 1 accepted, 2 ready, 3 withdrawn (its dishes refunded), 4 refused, 5 a collective order
    /// parked while its add-on orders still hold dishes; delivering and picked up follow.
    /// </summary>
    public enum RestaurantOrderStatus
    {
        制作中 = 1,
        备餐中 = 2,
        Refund = 3,
        SKCancel = 4,
        派送中 = 6,
        已取餐 = 7
    }
}
