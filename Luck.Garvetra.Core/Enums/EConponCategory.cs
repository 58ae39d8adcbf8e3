namespace Luck.Garvetra.Enums
{
    /// <summary>Category of a coupon: 1 cash, 2 discount, 3 goods exchange.</summary>
    public enum EConponCategory
    {
        现金券 = 1,
        折扣券 = 2,
        兑换券 = 3
    }
}
