namespace Luck.Garvetra.Core
{
    /// <summary>The ToResultJson status numbers under the names the oil services use.</summary>
    public static class StatusCodeTypes
    {
        public const int Success = StatusCode.Success;
        public const int Error = StatusCode.Error;
    }
}
