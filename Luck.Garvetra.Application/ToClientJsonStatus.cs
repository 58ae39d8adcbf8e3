using Luck.Garvetra.Core;

namespace Luck.Garvetra.Application
{
    /// <summary>The ToClientJson status numbers (1 success, 0 failed) under the name the SMS helper uses.</summary>
    public enum ToClientJsonStatus
    {
        Success = StatusCode.Success,
        Error = StatusCode.Error
    }
}
