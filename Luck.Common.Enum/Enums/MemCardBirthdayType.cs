namespace Luck.Common.Enums
{
    /// <summary>BirthdayType of a member card (tbl_member_card), compared as an int: 0 solar, 1 lunar, 3 solar leap month, 4 lunar leap month.</summary>
    public static class MemCardBirthdayType
    {
        public const int BirthdayNongli = 1;
    }
}
