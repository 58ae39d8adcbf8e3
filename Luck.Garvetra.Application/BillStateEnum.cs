namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a member card (tbl_member_card): 0 in use.
    /// </summary>
    public enum BillStateEnum
    {
        Open = 0
    }
}
