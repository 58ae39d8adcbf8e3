namespace Luck.Garvetra.Application
{
    /// <summary>The status of a ToResultJson reply as the member-card pieces pass it: 1 success, 0 failure.</summary>
    public static class ResultCode
    {
        public const int Fail = 0;
        public const int ERROR = 0;
        public const int Success = 1;
        public const int SUCCESS = 1;
    }
}
