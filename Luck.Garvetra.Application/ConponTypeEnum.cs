namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Category of a coupon: 1 cash voucher, 2 discount, 3 spend-and-save.
    /// </summary>
    public enum ConponTypeEnum
    {
        Vouchers = 1,
        Discount = 2,
        CouponOfFull = 3
    }
}
