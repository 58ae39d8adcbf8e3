namespace Luck.Garvetra.Application
{
    /// <summary>State of a sent coupon: 0 unused, 1 used, 2 partly used, 3 voided by the shop.</summary>
    public enum ConponUseState
    {
        NotUsed = 0,
        HaveUsed = 1,
        PartUsed = 2,
        CannotUsed = 3
    }
}
