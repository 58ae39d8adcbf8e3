namespace Luck.Garvetra.Core
{
    /// <summary>tbl_complist.CompStatus under the tools-login names: 1 normal, 0 not usable.</summary>
    public static class CompStats
    {
        public const int Normal = 1;
        public const int UnNormal = 0;
    }
}
