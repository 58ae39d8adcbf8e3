namespace Luck.Garvetra.Application
{
    /// <summary>DiscountWay of a coupon whose amount is each send record's Quota: 2 (a random amount per member).</summary>
    public enum ConponDiscount
    {
        CONPON = 2
    }
}
