using Luck.Garvetra.Core;

namespace Luck.Garvetra.Application
{
    /// <summary>The ToResultJson status numbers (1 success, 0 refused or failed) under the name the article-category callers use.</summary>
    public static class ResultCodeDefine
    {
        public const int Success = StatusCode.Success;
        public const int Fail = StatusCode.Error;
    }
}
