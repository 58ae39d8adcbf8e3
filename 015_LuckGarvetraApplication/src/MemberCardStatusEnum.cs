namespace Luck.Garvetra.Application
{
    /// <summary>State of a member card (tbl_member_card): 0 normal, 1 locked, 2 reported lost (the twin MemberStateEnum).</summary>
    public enum MemberCardStatusEnum
    {
        Normal = 0,
        Lost = 2
    }
}
