namespace Luck.Garvetra.Application
{
    /// <summary>AccountType of a top-up order: 0 the card's own money, 1 the given-money account.</summary>
    public enum TopUpAccountTypeEnum
    {
        本金 = 0,
        赠金 = 1
    }
}
