namespace Luck.Garvetra.Core
{
    /// <summary>Order type of the fixed deductions (OrderTypeEnum): 4 fixed money, 5 fixed count.</summary>
    public static class DeductTypeEnum
    {
        public const int FixedMoney = 4;
        public const int FixedСountTiming = 5;
    }
}
