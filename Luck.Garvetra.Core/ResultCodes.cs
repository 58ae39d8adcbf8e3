namespace Luck.Garvetra.Core
{
    /// <summary>The ToResultJson statuses (Success 1, Defeated 0) and the reply codes, under the names the scheduling and template callers use.</summary>
    public static class ResultCodes
    {
        public const int Success = StatusCode.Success;
        public const int Defeated = StatusCode.Error;
        public const string _000000 = "000000";
        public const string _009901 = "009901";
        public const string _009902 = "009902";
        public const string Save_ERROR_009902 = "009902";
        public const string _140001 = "140001";
        public const string _140301 = "140301";
        public const string _140302 = "140302";
    }
}
