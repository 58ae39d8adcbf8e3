namespace Luck.Garvetra.Application
{
    /// <summary>State of a sent coupon (tbl_conpon_send_log): 0 unused, 2 unused and not yet unfrozen; the two the member may still use.</summary>
    public enum ConponSendStateEnum
    {
        NoUse = 0,
        NoUnfreeze = 2
    }
}
