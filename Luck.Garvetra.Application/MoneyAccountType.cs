namespace Luck.Garvetra.Application
{
    /// <summary>AccountType of a balance log (tbl_money_log), as the marketing game hands it on to the balance-change record: the card's balance account or one of its other money accounts.</summary>
    public enum MoneyAccountType
    {
    }
}
