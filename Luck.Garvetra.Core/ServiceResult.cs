namespace Luck.Garvetra.Core
{
    /// <summary>The ToResultJson status numbers under the names the reservation services use.</summary>
    public static class ServiceResult
    {
        public const int Success = StatusCode.Success;
        public const int Failed = StatusCode.Error;
    }
}
