namespace Luck.Garvetra.Application
{
    /// <summary>
    /// AccountType of an oil order or top-up: 1 petrol, 2 diesel, 3 natural gas, 4 given (as AccountTypeEnums).
    /// </summary>
    public enum MemberAccountTypeEnum
    {
        PetrolAccount = 1,
        DieselOilAccount = 2,
        NaturalGasAccount = 3,
        GiveAccount = 4
    }
}
