namespace Luck.Garvetra.Application
{
    /// <summary>WriteOffState of a game reward line: 1 not yet redeemed, 2 redeemed.</summary>
    public enum MarketingMemNumState
    {
        待核销 = 1,
        已核销 = 2
    }
}
