namespace Luck.Garvetra.Application
{
    /// <summary>The balance a money change goes to (UpdateMemberMoney's accountType): 0 money, 1 petrol, 2 diesel, 3 natural gas, 4 given.</summary>
    public enum AccountTypeEnums
    {
        Money = 0,
        GasAccount = 1,
        DieselAccount = 2,
        NaturalGasAccount = 3,
        GivenAccount = 4
    }
}
