namespace Luck.Garvetra.Application
{
    /// <summary>DiscountWay of a coupon: 1 a fixed amount off, 2 a random amount, 3 goods.</summary>
    public enum DiscountMode
    {
        金额抵扣 = 1
    }
}
