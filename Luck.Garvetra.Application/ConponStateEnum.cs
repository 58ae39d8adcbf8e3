namespace Luck.Garvetra.Application
{
    /// <summary>State of a sent coupon: 0 unused, 1 used, 2 partly used, 3 voided by the shop.</summary>
    public enum ConponStateEnum
    {
        未使用 = 0,
        已使用 = 1,
        部分使用 = 2,
        已作废 = 3
    }
}
