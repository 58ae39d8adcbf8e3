namespace Luck.Garvetra.Application
{
    /// <summary>The states of a sent coupon.</summary>
    public static class CuponEnums
    {
        /// <summary>State of a sent coupon: 0 usable, 1 used, 2 partly used, 3 voided by the shop.</summary>
        public enum CuponState
        {
            CanUse = 0,
            Used = 1,
            PartUsed = 2,
            Invalid = 3
        }
    }
}
