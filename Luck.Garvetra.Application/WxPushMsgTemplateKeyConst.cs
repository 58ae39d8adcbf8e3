namespace Luck.Garvetra.Application
{
    /// <summary>TempKey of the WeChat push templates that the template list leaves out, or shows only with the
    /// member-reminder (HYDQTX) or reservation (YYCGTZ, YYJJDSTZ) module.</summary>
    public static class WxPushMsgTemplateKeyConst
    {
        public const string HYDQTX = "HYDQTX";
        public const string HYTKTZ = "HYTKTZ";
        public const string YEBZTX = "YEBZTX";
        public const string HYPCTX = "HYPCTX";
        public const string HYXXQRTZ = "HYXXQRTZ";
        public const string YYCGTZ = "YYCGTZ";
        public const string YYJJDSTZ = "YYJJDSTZ";
    }
}
