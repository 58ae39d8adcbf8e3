namespace Luck.Garvetra.Core
{
    /// <summary>
    /// The status numbers of a ToResultJson reply, as the services set them: success is 1,
    /// a refused or failed operation 0.
    /// </summary>
    public static class StatusCode
    {
        public const int OK = 1;
        public const int Success = 1;
        public const int ERROR = 0;
        public const int Error = 0;
    }
}
