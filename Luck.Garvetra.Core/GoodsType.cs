namespace Luck.Garvetra.Core
{
    /// <summary>A goods row's GoodsType, the numbers of the order detail goods types.</summary>
    public enum GoodsType
    {
        General = 1,
        Service = 2,
        Timing = 3,
        Count = 4,
        Combo = 5,
        Material = 6,
        // a reservation item is a service, a bookable room a timed goods
        ReservationItem = Service,
        RoomType = Timing
    }
}
