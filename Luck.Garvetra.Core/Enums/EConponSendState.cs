namespace Luck.Garvetra.Enums
{
    /// <summary>State of a sent coupon: 0 unused, 1 used up, 2 partly used, 3 voided.</summary>
    public enum EConponSendState
    {
        未使用 = 0,
        已核销 = 1,
        已消费 = 2,
        已失效 = 3
    }
}
