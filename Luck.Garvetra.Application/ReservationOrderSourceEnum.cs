namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of a reservation: 3 the mini program.
    /// </summary>
    public enum ReservationOrderSourceEnum
    {
        微信小程序 = 3
    }
}
