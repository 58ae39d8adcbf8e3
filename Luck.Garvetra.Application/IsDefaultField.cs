namespace Luck.Garvetra.Application
{
    /// <summary>IsDefault of a consignee address (tbl_mp_consignee_address): 1 the member's default address, 0 not.</summary>
    public enum IsDefaultField
    {
        IsDefault_0 = 0,
        IsDefault_1 = 1
    }
}
