namespace Luck.Garvetra.Application
{
    /// <summary>The reply codes of the WeChat member service, named after their numbers.</summary>
    public static class ErrorCascade
    {
        public const string T000000 = "000000";
        public const string T009901 = "009901";
        public const string T009902 = "009902";
        public const string T009905 = "009905";
        public const string T210005 = "210005";
        public const string T300916 = "300916";
    }
}
