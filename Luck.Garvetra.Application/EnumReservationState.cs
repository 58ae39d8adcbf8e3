namespace Luck.Garvetra.Application
{
    /// <summary>State of a reservation item: 0 in use, 1 stopped.</summary>
    public enum EnumReservationState
    {
        Enable = 0,
        Disable = 1
    }
}
