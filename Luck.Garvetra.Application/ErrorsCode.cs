namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The result codes of Lan/zh_CN.config (area, module and code, two digits each) as constants:
    /// V plus the code.
    /// </summary>
    public static class ErrorsCode
    {
        /// <summary>The common codes (area 00).</summary>
        public static class Msg
        {
            public const string V000000 = "000000";
            public const string V009901 = "009901";
            public const string V009902 = "009902";
            public const string V009903 = "009903";
            public const string V009905 = "009905";
        }

        /// <summary>The codes of the API areas.</summary>
        public static class API
        {
            public const string V009901 = "009901";
            public const string V210010 = "210010";
            public const string V210102 = "210102";
            public const string V210106 = "210106";
            public const string V210107 = "210107";
            public const string V210108 = "210108";
            public const string V210109 = "210109";
            public const string V210110 = "210110";
            public const string V300916 = "300916";
        }
    }
}
