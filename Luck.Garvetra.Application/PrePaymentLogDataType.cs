namespace Luck.Garvetra.Application
{
    /// <summary>
    /// BillType of an advance-payment log: 2 a reservation.
    /// </summary>
    public enum PrePaymentLogDataType
    {
        Reservation = 2
    }
}
