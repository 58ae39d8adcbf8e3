namespace Luck.Garvetra.Core
{
    /// <summary>Reply codes of Lan/zh_CN.config under the names the venue actions use; errorCode_0 is the success code.</summary>
    public static class ConstCodeService
    {
        public const string errorCode_0 = "000000";
        public const string errorCode_009001 = "009001";
        public const string errorCode_009901 = "009901";
        public const string errorCode_350004 = "350004";
        public const string errorCode_350005 = "350005";
        public const string errorCode_900102 = "900102";
        public const string errorCode_990003 = "990003";
    }
}
