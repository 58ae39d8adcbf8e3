namespace Luck.Garvetra.Application
{
    /// <summary>ActType of an activity (tbl_activity), passed as an int: 3 the new-member gift, 4 the referral gift.</summary>
    public static class ActivityDataSourceType
    {
        public const int MemCardRegsiter = 3;
        public const int AddMemCard = 4;
    }
}
