namespace Luck.Garvetra.Core
{
    /// <summary>The ToResultJson status numbers (1 success, 0 refused or failed) under the name the scheduling callers use.</summary>
    public static class ResultType
    {
        public const int Success = StatusCode.Success;
        public const int Fail = StatusCode.Error;
        public const int Failed = StatusCode.Error;
        public const int otherFail = StatusCode.Error;
        public const int success = StatusCode.Success;
    }
}
