namespace Luck.Garvetra.Application
{
    /// <summary>
    /// AccountType of a temporary order's account log: 0 balance, 1 petrol, 2 diesel, 3 natural gas, 4 given (as AccountTypeEnums), 5 points.
    /// </summary>
    public enum AccountTypeEnum
    {
        BalanceAccount = 0,
        PetrolMoneyAccount = 1,
        GasMoneyAccount = 2,
        NaturalGasMoneyAccount = 3,
        PresentAccount = 4,
        ScoreAccount = 5
    }
}
