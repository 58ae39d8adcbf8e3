namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Status of a reservation order: 1 booked, 2 withdrawn (given up), 3 arrived.
    /// </summary>
    public enum EReservationOrderStatus
    {
        弃单 = 2,
        已到店 = 3,
        已完成 = 3
    }
}
