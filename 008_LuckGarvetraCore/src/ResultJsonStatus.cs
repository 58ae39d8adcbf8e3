namespace Luck.Garvetra.Core
{
    /// <summary>The ToResultJson status numbers (1 success, 0 refused or failed) under the name the room callers use.</summary>
    public static class ResultJsonStatus
    {
        public const int Success = StatusCode.Success;
        public const int Error = StatusCode.Error;
    }
}
