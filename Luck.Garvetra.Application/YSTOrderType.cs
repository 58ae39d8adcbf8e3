namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of the temporary order of an online deposit, with OrderTypeEnum's numbers:
    /// a reservation deposit (AppointmentDeposit, 27), a deposit (Deposit, 26).
    /// </summary>
    public enum YSTOrderType
    {
        CreateRefund = 26,
        CreateAdvance = 27
    }
}
