namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of an advance payment: 2 a reservation.
    /// </summary>
    public enum ESource
    {
        预约 = 2
    }
}
