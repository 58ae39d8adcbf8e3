namespace Luck.Garvetra.Application
{
    /// <summary>IsPermanent of a value-added service grant: 0 with an expiry date, 1 permanent; 2 and 3 the same for one shop's grant.</summary>
    public enum IsPermanentType
    {
        ClosedNo = 0,
        ClosedYes = 1,
        ClosedMore = 2,
        ClosedDiscount = 3
    }
}
