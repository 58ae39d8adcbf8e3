namespace Luck.Garvetra.Core
{
    /// <summary>Flag columns (IsCustom, IsUsed): 1 yes, 0 no.</summary>
    public static class CommonEnum
    {
        public const int NO = 0;
        public const int YES = 1;
    }
}
