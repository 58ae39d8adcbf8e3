namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of a reservation order paid online: 4 the cashier, 6 a third party (the member card).
    /// </summary>
    public enum ReservationSourceEnum
    {
        ERP = 4,
        DigitalMembershipCard = 6
    }
}
