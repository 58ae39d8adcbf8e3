namespace Luck.Garvetra.Core
{
    /// <summary>The reservation order Status values that hold a technician: 0 waiting to be paid or confirmed, 1 booked, 3 booked and unpaid.</summary>
    public enum ReservationState
    {
        ToBeConfirmed = 0,
        ToBeUsed = 1,
        ToBeAssigned = 3
    }
}
