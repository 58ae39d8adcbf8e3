namespace Luck.Garvetra.Data.Enums
{
    /// <summary>AccountType of a top-up (the account it fills): 1 petrol, 2 diesel, 3 natural gas, 4 the gift balance (0 the balance).</summary>
    public enum TopupAccountTypeEnum
    {
        PetrolMoney = 1,
        DieselOilMoney = 2,
        NaturalGasMoney = 3,
        GiveMoney = 4
    }
}
