namespace Luck.Garvetra.Core
{
    /// <summary>
    /// LuckEnumUtil.ConvertToDesc in the form the services call it, on the enum value itself.
    /// </summary>
    public static class LuckEnumUtilExtension
    {
        public static string ConvertToDesc(this System.Enum v)
        {
            return LuckEnumUtil.ConvertToDesc(v);
        }
    }
}
