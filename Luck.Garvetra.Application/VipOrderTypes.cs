namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of a pending online order from the member apps: 14 a reservation, 27 an appointment consumption, 28 a beauty app order.
    /// </summary>
    public enum VipOrderTypes
    {
        Reservation = 14,
        AppointmentConsume = 27,
        AppBeauty = 28
    }
}
