namespace Luck.Garvetra.Application
{
    /// <summary>Status of a reservation order: 2 cancelled, 3 timed out, 5 and 6 consumed.</summary>
    public enum ReservationStatus
    {
        作废 = 2,
        预约过期 = 3,
        当前消费 = 5,
        完成 = 6
    }
}
