namespace Luck.Garvetra.Core
{
    /// <summary>Status numbers: the ToResultJson statuses (1 success, 0 failed), the IsDelete value of a standing row (0) and the flag of a settled order (1).</summary>
    public static class Status
    {
        public const int Success = StatusCode.Success;
        public const int ok = StatusCode.Success;
        public const int Failed = StatusCode.Error;
        public const int Failure = StatusCode.Error;
        public const int error = StatusCode.Error;
        public const int NotDelete = 0;
        public const int CommissionYes = 1;
    }
}
