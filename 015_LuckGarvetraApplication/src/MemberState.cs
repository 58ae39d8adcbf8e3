namespace Luck.Garvetra.Application
{
    /// <summary>State of a member card (tbl_member_card): 0 normal, 1 locked, 2 reported lost, 3 not yet activated.</summary>
    public enum MemberState
    {
        Normal = 0,
        Lock = 1,
        NoActive = 3,
        NotActivated = 3
    }
}
