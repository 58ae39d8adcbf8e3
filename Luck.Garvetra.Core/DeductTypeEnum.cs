namespace Luck.Garvetra.Core
{
    /// <summary>Order type of the fixed deductions (OrderTypeEnum): 4 fixed money, 5 fixed count.</summary>
    public enum DeductTypeEnum
    {
        FixedMoney = 4,
        FixedCountTiming = 5
    }
}
