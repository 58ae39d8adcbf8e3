namespace Luck.Garvetra.Core
{
    /// <summary>tbl_complist.SystemType of the companies this API serves (3), as the login checks compare it.</summary>
    public static class SystemType
    {
        public const int Sass = 3;
        public const int Store = 3;
        public const int 一代 = 3;
    }
}
