namespace Luck.Garvetra.Application
{
    /// <summary>State of a member card (tbl_member_card): 0 normal, 1 reported lost, 2 cancelled, 3 disabled (the MemCard entity's).</summary>
    public enum MemberCardStatusEnum
    {
        Normal = 0,
        Lost = 1
    }
}
