namespace Luck.Garvetra.Enums
{
    /// <summary>
    /// RevokeState of an order's freeze log (tbl_order_freeze_log): 1 once the frozen payments were given back.
    /// </summary>
    public enum EnumRevokeState
    {
        Success = 1
    }
}
