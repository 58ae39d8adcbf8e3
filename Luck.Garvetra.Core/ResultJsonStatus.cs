namespace Luck.Garvetra.Core
{
    /// <summary>The ToResultJson status numbers (1 success, 0 refused or failed) under the name the room callers use.</summary>
    public enum ResultJsonStatus
    {
        Success = StatusCode.Success,
        Error = StatusCode.Error
    }
}
