namespace Luck.Garvetra.Core
{
    /// <summary>Plain numbers as the callers name them (IsDelete 0...).</summary>
    public static class LuckConst
    {
        public const int Number_Zero = 0;
        public const int Number_One = 1;
    }
}
