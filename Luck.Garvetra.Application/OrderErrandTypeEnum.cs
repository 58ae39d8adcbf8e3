namespace Luck.Garvetra.Application
{
    /// <summary>OrderType of the payment row a settled deposit leaves on the order: OrderTypeEnum's Deposit (26).</summary>
    public enum OrderErrandTypeEnum
    {
        BalanceUse = 26
    }
}
