namespace Luck.Garvetra.Application
{
    /// <summary>Sex of a member card (tbl_member_card): 0 none, 1 male, 2 female.</summary>
    public enum EnumSexType
    {
        Men = 1,
        Women = 2
    }
}
