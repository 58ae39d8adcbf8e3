namespace Luck.Garvetra.Enums
{
    /// <summary>The order types a coupon is checked for: 31 the write-off of goods with an exchange coupon (a number no other order type uses).</summary>
    public enum EConsumeSettleType
    {
        商品核销 = 31
    }
}
