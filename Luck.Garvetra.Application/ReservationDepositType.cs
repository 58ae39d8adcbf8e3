namespace Luck.Garvetra.Application
{
    /// <summary>DepositType of a reservation item: 1 a fixed deposit (DepositAmount) is asked instead of the price.</summary>
    public enum ReservationDepositType
    {
        Price = 0,
        Expect = 1
    }
}
